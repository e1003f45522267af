namespace Zalnodor
{
    /// <summary>
    /// Icon of a playlist in the library tree: Playlist for a static playlist, AutoPlaylist for a smart
    /// (dynamic) playlist.
    /// </summary>
    public enum TreeViewPlaylistIcon
    {
        Playlist,
        AutoPlaylist,
    }
}
