namespace Zalnodor.Music.Database
{
    /// <summary>
    /// Which songs a snapshot holds: a target (0 = library) and a playlist of it. An empty
    /// playlist name means all songs, a tab all videos.
    /// </summary>
    public interface ISongSelectParams
    {
        uint TargetDevice { get; set; }
        string PlaylistName { get; set; }
    }
}
