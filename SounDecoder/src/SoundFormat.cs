/*
 * Describes an audio layout by channel count, sample rate and bits per sample, deriving frame size
 * and byte rate from them; equality and hashing use only the three stored values.
 */
namespace SounDecoder {
	public struct SoundFormat : System.IEquatable<SoundFormat> {
		public short Channels { get; set; }
		public int SamplesPerSecond { get; set; }
		/// <summary>
		/// For example, a block of 4 bytes at 44100 samples per second gives 176400.
		/// </summary>
		public int BytesPerSecond { get { return BlockAlign * this.SamplesPerSecond; } }
		/// <summary>
		/// Integer division truncates: 2 channels of 16 bits give 4, but 1 channel of 12 bits gives
		/// 1.
		/// </summary>
		public short BlockAlign { get { return (short)(this.Channels * this.BitsPerSample / 8); } }
		public short BitsPerSample { get; set; }

		public static bool operator == (SoundFormat u, SoundFormat v) { return u.Equals (v); }
		public static bool operator != (SoundFormat u, SoundFormat v) { return !u.Equals (v); }

		public bool Equals (SoundFormat other) {
			return this.Channels == other.Channels
			    && this.SamplesPerSecond == other.SamplesPerSecond
			    && this.BitsPerSample == other.BitsPerSample;
		}
		public override bool Equals (object obj) {
			if (!(obj is SoundFormat))
				return false;
			return this.Equals ((SoundFormat)obj);
		}
		public override int GetHashCode () {
			return this.Channels.GetHashCode ()
			     ^ this.SamplesPerSecond.GetHashCode ()
			     ^ this.BitsPerSample.GetHashCode ();
		}
	}
}
