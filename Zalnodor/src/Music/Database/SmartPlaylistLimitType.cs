namespace Zalnodor.Music.Database
{
    /// <summary>
    /// Unit of the limit of a smart playlist.
    /// </summary>
    public enum SmartPlaylistLimitType
    {
        None,
        Songs,
        Minutes,
        Hours,
        MegaBytes,
        GigaBytes,
    }
}
