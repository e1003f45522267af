using System.IO;

namespace Zalnodor.Music.File.Sync
{
    /// <summary>
    /// The target has no room left. Count and Size are the files (and their bytes) of the sync record
    /// as it stood when the space ran out.
    /// </summary>
    public class DiskFullException : IOException
    {
        public readonly long Count;
        public readonly long Size;

        public DiskFullException(long count, long size)
            : base("There is not enough free space on the target device.")
        {
            Count = count;
            Size = size;
        }
    }
}
