namespace Zalnodor.Music.Types
{
    /// <summary>
    /// Lookup result stored per artist/album name; 0 (unset) is neither value.
    /// </summary>
    public enum AmgArtistStatus
    {
        FINISHED = 1,
        NO_DATA = 2,
    }
}
