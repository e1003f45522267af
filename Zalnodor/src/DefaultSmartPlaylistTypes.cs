namespace Zalnodor
{
    /// <summary>
    /// Smart playlists the program can make for a new target.
    /// </summary>
    public enum DefaultSmartPlaylistTypes
    {
        LatestResisteredSongs,
        LatestReleasedSongs,
        FavariteSongs,
        NotSynchronizedSongs,
    }
}
