namespace Zalnodor.Music.Database
{
    /// <summary>
    /// Why a song cannot be synchronized to a target.
    /// </summary>
    public enum UnsuportedReason
    {
        UnsupportedFileFormat = 1,
    }
}
