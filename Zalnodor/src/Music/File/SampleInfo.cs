namespace Zalnodor.Music.File
{
	/// <summary>
	/// MP4 トラックのサンプル情報
	/// </summary>
	public class SampleInfo
	{
		/// <summary>Sample entry type: "mp4a", "drms" or "alac".</summary>
		public string sample_type;
		public int ch;
		public int bits;
		public uint sample_rate;
		/// <summary>Units per second of the track's media header.</summary>
		public uint timescale;
		/// <summary>Duration in seconds.</summary>
		public double fine_duration;
		/// <summary>Bits per second from the decoder config descriptor.</summary>
		public uint max_bitrate;
		public uint avg_bitrate;
	}
}
