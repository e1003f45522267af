namespace Zalnodor.Utility
{
	/// <summary>
	/// What FileUtil.GetVolumeInfo reads about a volume.
	/// </summary>
	public class VolumeInfo
	{
		/// <summary>Root directory the values were read for, e.g. "C:\".</summary>
		public string rootDir;
		public string volumeName;
		public uint volumeSerial;
		public uint maxComponentLength;
		/// <summary>File system flags (FILE_CASE_SENSITIVE_SEARCH etc.).</summary>
		public uint fileSystemOption;
		/// <summary>e.g. "NTFS" or "FAT32".</summary>
		public string fileSystemName;
	}
}
