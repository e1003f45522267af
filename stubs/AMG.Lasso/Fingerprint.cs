// Stand-in for AMG.Lasso.Fingerprint of the AMG Lasso SDK (AMG.Lasso.dll): an acoustic fingerprint computed from
// the PCM the caller hands over one second at a time, plus the tag hints sent with a track lookup.
using System;
using System.Globalization;
using System.Text;
using System.Xml;

namespace AMG.Lasso
{
	public class Fingerprint
	{
		/// <summary>Returns the next second of PCM after skipping skipTime milliseconds (0: no skip).</summary>
		public delegate byte[] GetSamplesDelegate(int skipTime);

		const int Seconds = 30, FrameLen = 4096, Bands = 33;

		public string Album { get; set; }
		public string Artist { get; set; }
		public string Song { get; set; }
		public string ReleaseDate { get; set; }
		public string FileName { get; set; }
		public int TrackNumber { get; set; }
		public int Bitrate { get; set; }

		/// <summary>One 32-bit sub-fingerprint per frame.</summary>
		internal uint[] Code;
		internal int Duration;

		/// <summary>
		/// Reads up to 30 s (after the first 10 s of songs longer than a minute). Each frame of 4096 mono samples gives
		/// 32 bits: the sign of the change, from the previous frame, of the energy difference of neighbouring bands
		/// (33 bands, 300 Hz to 2 kHz, log-spaced).
		/// </summary>
		public static Fingerprint Generate(int duration, int bytesPerSample, int sampleRate, int channels, GetSamplesDelegate getSamples)
		{
			if (bytesPerSample != 2 || channels < 1 || sampleRate <= 0 || getSamples == null) throw new ArgumentException("16-bit PCM expected");
			int skip = duration > 60000 ? 10000 : 0;
			int seconds = Math.Min(Seconds, (duration - skip) / 1000);
			if (seconds < 1) throw new ArgumentException("Too short for a fingerprint");

			var mono = new float[seconds * sampleRate];
			int n = 0;
			for (int s = 0; s < seconds; s++)
			{
				byte[] buf = getSamples(s == 0 ? skip : 0);
				if (buf == null) break;
				for (int i = 0; i + 2 * channels <= buf.Length && n < mono.Length; i += 2 * channels)
				{
					int v = 0;
					for (int c = 0; c < channels; c++) v += BitConverter.ToInt16(buf, i + 2 * c);
					mono[n++] = v / (32768f * channels);
				}
			}

			var coef = new double[Bands];
			for (int b = 0; b < Bands; b++)
			{
				double f = 300 * Math.Pow(2000.0 / 300, b / (double)(Bands - 1));
				coef[b] = 2 * Math.Cos(2 * Math.PI * f / sampleRate);
			}
			int frames = n / FrameLen;
			var code = new uint[Math.Max(0, frames - 1)];
			var prev = new double[Bands];
			for (int fr = 0; fr < frames; fr++)
			{
				var e = new double[Bands];
				for (int b = 0; b < Bands; b++)
				{
					double s1 = 0, s2 = 0; // Goertzel
					for (int i = fr * FrameLen, end = i + FrameLen; i < end; i++)
					{
						double s0 = mono[i] + coef[b] * s1 - s2;
						s2 = s1; s1 = s0;
					}
					e[b] = s1 * s1 + s2 * s2 - coef[b] * s1 * s2;
				}
				if (fr > 0)
				{
					uint bits = 0;
					for (int b = 0; b < Bands - 1; b++)
						if ((e[b] - e[b + 1]) - (prev[b] - prev[b + 1]) > 0) bits |= 1u << b;
					code[fr - 1] = bits;
				}
				prev = e;
			}
			return new Fingerprint { Code = code, Duration = duration };
		}

		internal void Write(XmlWriter w)
		{
			var sb = new StringBuilder(Code.Length * 8);
			foreach (uint c in Code) sb.Append(c.ToString("x8", CultureInfo.InvariantCulture));
			w.WriteStartElement("fingerprint");
			w.WriteAttributeString("duration", Duration.ToString(CultureInfo.InvariantCulture));
			w.WriteString(sb.ToString());
			w.WriteEndElement();
			w.WriteElementString("song", Song ?? string.Empty);
			w.WriteElementString("artist", Artist ?? string.Empty);
			w.WriteElementString("album", Album ?? string.Empty);
			w.WriteElementString("releaseDate", ReleaseDate ?? string.Empty);
			w.WriteElementString("trackNumber", TrackNumber.ToString(CultureInfo.InvariantCulture));
			w.WriteElementString("fileName", FileName ?? string.Empty);
			w.WriteElementString("bitrate", Bitrate.ToString(CultureInfo.InvariantCulture));
		}
	}
}
