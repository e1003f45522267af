using System.Runtime.InteropServices;

namespace Zalnodor.Music.File
{
	/// <summary>
	/// Audio sample entry (mp4a, drms, alac) after its box header: 28 bytes, read big-endian.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct Mp4a
	{
		public uint reserved0;
		public ushort reserved1;
		public ushort data_reference_index;
		public uint version_revision;
		public uint vendor;
		public ushort channelcount;
		public ushort samplesize;
		public ushort pre_defined;
		public ushort reserved2;
		/// <summary>16.16 fixed point.</summary>
		public uint sample_rate;
	}
}
