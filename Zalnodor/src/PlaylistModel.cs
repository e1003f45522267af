namespace Zalnodor
{
    /// <summary>
    /// A playlist of a TargetModel.
    /// </summary>
    public class PlaylistModel
    {
        public enum EnumKind
        {
            Static,
            /// <summary>A smart playlist.</summary>
            Dynamic,
        }

        public string Name { get; set; }
        public EnumKind Kind { get; set; }
    }
}
