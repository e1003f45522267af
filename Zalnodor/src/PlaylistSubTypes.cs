namespace Zalnodor
{
    /// <summary>
    /// Sub kind of a playlist: Normal for static playlists; a Dynamic playlist is updated live or
    /// keeps the songs selected when it was made (WithoutLiveUpdate, also named NoLiveUpdate).
    /// </summary>
    public enum PlaylistSubTypes
    {
        None,
        Normal,
        WithLiveUpdate,
        WithoutLiveUpdate,
        NoLiveUpdate = WithoutLiveUpdate,
    }
}
