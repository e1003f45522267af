namespace Zalnodor.Music.Types
{
    /// <summary>
    /// Lookup state of a track (_AMG_TRK_STS); an unset value reads as NOT_YET.
    /// </summary>
    public enum AmgTrackStatus
    {
        NOT_YET = 0,
        URI_NOT_FOUND = 1,
    }
}
