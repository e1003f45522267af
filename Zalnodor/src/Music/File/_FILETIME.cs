using System.Runtime.InteropServices;

namespace Zalnodor.Music.File
{
	/// <summary>
	/// COM FILETIME as used inside tagSTATSTG: 100-ns intervals since 1601-01-01 UTC, split in two.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct _FILETIME
	{
		public uint dwLowDateTime;
		public uint dwHighDateTime;
	}
}
