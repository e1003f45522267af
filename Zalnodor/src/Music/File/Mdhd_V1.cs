using System.Runtime.InteropServices;

namespace Zalnodor.Music.File
{
	/// <summary>
	/// Media header box version 1 (64-bit times) after its version and flags.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct Mdhd_V1
	{
		public ulong creation_time;
		public ulong modification_time;
		public uint timescale;
		public ulong duration;
	}
}
