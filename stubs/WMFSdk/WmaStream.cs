// Stand-in for Yeti.WMFSdk.WmaStream (a Stream of PCM decoded by the Windows Media Format SDK
// reader). Format comes from the file's headers through TagLib#; the PCM comes from
// SounDecoder (mp3 through mpg123, wav, flac). No decoder for WMA is at hand here, so reading a
// .wma throws. PCM of another rate, bits or channels, which the SDK reader converts to, comes from
// the Media Foundation stand-in's ffmpeg decode (MFPCMStream).
using System;
using System.IO;
using WaveLib;

namespace Yeti.WMFSdk
{
	public class WmaStream : Stream
	{
		private readonly string m_FileName;
		private Stream m_Source;
		private SounDecoder.SoundDecoder m_Decoder;
		private WaveFormat m_Convert;
		private long m_Position;

		public WmaStream(string fileName) : this(fileName, null)
		{
		}

		public WmaStream(string fileName, WaveFormat outputFormat)
		{
			m_FileName = fileName;
			using (TagLib.File file = TagLib.File.Create(fileName))
			{
				TagLib.Properties p = file.Properties;
				Format = new WaveFormat(p.AudioSampleRate, p.BitsPerSample == 0 ? 16 : p.BitsPerSample, p.AudioChannels);
			}
			if (outputFormat != null && (outputFormat.nSamplesPerSec != Format.nSamplesPerSec
				|| outputFormat.wBitsPerSample != Format.wBitsPerSample || outputFormat.nChannels != Format.nChannels))
				Format = m_Convert = outputFormat;
		}

		public WaveFormat Format { get; private set; }

		public override int Read(byte[] buffer, int offset, int count)
		{
			if (m_Source == null && m_Convert != null)
				m_Source = new Zalnodor.Music.File.MediaFoundation.MFPCMStream(m_FileName, m_Convert.nSamplesPerSec, m_Convert.wBitsPerSample, m_Convert.nChannels);
			if (m_Decoder == null && m_Convert == null)
			{
				m_Source = File.OpenRead(m_FileName);
				m_Decoder = Path.GetExtension(m_FileName).ToLowerInvariant() == ".mp3"
					? new SounDecoder.MpegAudioDecoder(m_Source) : SounDecoder.SoundDecoder.Identify(m_Source);
				m_Decoder.Open();
			}
			int read = m_Convert != null ? m_Source.Read(buffer, offset, count) : m_Decoder.Read(buffer, offset, count);
			m_Position += read;
			return read;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_Decoder != null) m_Decoder.Dispose();
				if (m_Source != null) m_Source.Dispose();
				m_Decoder = null;
				m_Source = null;
			}
			base.Dispose(disposing);
		}

		public override bool CanRead { get { return true; } }
		public override bool CanSeek { get { return false; } }
		public override bool CanWrite { get { return false; } }
		public override long Length { get { throw new NotSupportedException(); } }
		public override long Position { get { return m_Position; } set { throw new NotSupportedException(); } }
		public override void Flush() { }
		public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
		public override void SetLength(long value) { throw new NotSupportedException(); }
		public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
	}
}
