namespace Zalnodor.Music.Database.DAP.DapBuilder
{
    /// <summary>
    /// Identifies a track across the builder's tables and playlists; implementations are used as
    /// dictionary keys, so they define Equals and GetHashCode by the ID they carry.
    /// </summary>
    public interface ITrackID
    {
    }
}
