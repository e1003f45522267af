using System.Data;

namespace Zalnodor.Music.Database
{
    /// <summary>
    /// Maps a source song row to its folder and file name on a target and compares or copies
    /// rows for synchronization.
    /// </summary>
    public interface ISongFilePathTransrator
    {
        string CnvTargetFolder(DataRow rSrc);
        string CnvTargetFile(DataRow rSrc);
        RowCompResult Comp(DataRow rDst, DataRow rSrc);
        void SyncCopy(DataRow rDst, DataRow rSrc);
    }
}
