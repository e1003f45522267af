namespace Zalnodor.Music.Database
{
    /// <summary>
    /// Limits for playlists of one target.
    /// </summary>
    public static class PlaylistDefines
    {
        /// <summary>
        /// Playlists per target; a device database holds at most 99 playlists.
        /// </summary>
        public const int MaxPlaylistAllowLimit = 99;

        /// <summary>
        /// Songs per playlist.
        /// </summary>
        public const int MaxPlaylistSongAllowLimit = Const.MaxPlaylistSongAllowLimit;
    }
}
