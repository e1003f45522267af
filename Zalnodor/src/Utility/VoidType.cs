namespace Zalnodor.Utility
{
    /// <summary>
    /// Value type without data, for dictionaries used as sets.
    /// </summary>
    public struct VoidType
    {
        public static readonly VoidType Value = new VoidType();
    }
}
