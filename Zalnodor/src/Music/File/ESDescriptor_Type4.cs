using System.Runtime.InteropServices;

namespace Zalnodor.Music.File
{
	/// <summary>
	/// DecoderConfigDescriptor (tag 0x04) body up to the bitrates: 13 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct ESDescriptor_Type4
	{
		public byte objectTypeIndication;
		public byte streamType;
		public byte bufferSizeDB0;
		public byte bufferSizeDB1;
		public byte bufferSizeDB2;
		public uint maxBitrate;
		public uint avgBitrate;
	}
}
