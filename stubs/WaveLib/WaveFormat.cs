// Stand-in for WaveLib.WaveFormat (WaveLib by Ianier Munoz, the Windows waveOut wrapper the
// Yeti sources use): the PCM format fields the code reads.
using System;

namespace WaveLib
{
	[Serializable]
	public class WaveFormat
	{
		public short nChannels;
		public int nSamplesPerSec;
		public short wBitsPerSample;

		public WaveFormat(int rate, int bits, int channels)
		{
			nSamplesPerSec = rate;
			wBitsPerSample = (short)bits;
			nChannels = (short)channels;
		}
	}
}
