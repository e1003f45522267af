using System.Runtime.InteropServices;

namespace Zalnodor.Music.File
{
	/// <summary>
	/// Media header box version 0 after its version and flags.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct Mdhd_V0
	{
		public uint creation_time;
		public uint modification_time;
		public uint timescale;
		public uint duration;
	}
}
