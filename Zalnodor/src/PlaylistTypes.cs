namespace Zalnodor
{
    /// <summary>
    /// Kind of a playlist: Static holds its songs, Dynamic is a smart playlist.
    /// </summary>
    public enum PlaylistTypes
    {
        None,
        Static,
        Dynamic,
    }
}
