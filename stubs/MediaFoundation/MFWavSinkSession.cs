// Stands in for a Media Foundation media session that plays a file's media source into the WAV sink (MFWavSink):
// it decodes the file's sound to PCM of the asked format for real, handing on to Debian's ffmpeg (libavcodec), and
// writes it to the sink's byte stream as the WAV sink does: the data after the 44-byte header room, then the header
// at offset 0, then it closes the byte stream. The session runs on its own thread, as a media session does.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Zalnodor.Utility.MediaFoundation
{
	public sealed class MFWavSinkSession : IDisposable
	{
		private const int WAV_HEADER_SIZE = 44;
		private readonly Process _decoder;
		private readonly IMFByteStream _sink;
		private readonly Thread _thread;
		private readonly int _rate, _bits, _channels;

		/// <summary>Starts decoding url to PCM (rate Hz, bits 8/16/24/32, channels) into sink.</summary>
		/// <exception cref="IOException">The decoder can't be started.</exception>
		public MFWavSinkSession(string url, int rate, int bits, int channels, IMFByteStream sink)
		{
			string format = (bits == 8) ? "u8" : string.Format("s{0}le", bits);
			// The library's paths have backslashes, which MONO_IOMAP maps for the program's own file access but
			// not for another process: ffmpeg is given the path of this machine.
			url = url.Replace('\\', Path.DirectorySeparatorChar);
			ProcessStartInfo info = new ProcessStartInfo("ffmpeg", string.Format(
				"-v error -nostdin -i \"{0}\" -vn -map 0:a:0 -f {1} -acodec pcm_{1} -ar {2} -ac {3} -",
				url.Replace("\"", "\\\""), format, rate, channels));
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			info.RedirectStandardError = true;
			info.CreateNoWindow = true;
			_sink = sink;
			_rate = rate;
			_bits = bits;
			_channels = channels;
			try
			{
				_decoder = Process.Start(info);
			}
			catch (Exception e)
			{
				throw new IOException("Media Foundation stand-in: ffmpeg can't be started", e);
			}
			_decoder.ErrorDataReceived += (s, a) => { };
			_decoder.BeginErrorReadLine();
			_thread = new Thread(run);
			_thread.IsBackground = true;
			_thread.Name = "MFWavSinkSession";
			_thread.Start();
		}

		private void run()
		{
			try
			{
				_sink.Seek(MF.BYTESTREAM_SEEK_ORIGIN.msoBegin, WAV_HEADER_SIZE, 0);
				Stream pcm = _decoder.StandardOutput.BaseStream;
				byte[] buffer = new byte[65536];
				int n;
				long size = 0;
				while ((n = pcm.Read(buffer, 0, buffer.Length)) > 0)
				{
					_sink.Write(buffer, (uint)n);
					size += n;
				}
				_sink.Seek(MF.BYTESTREAM_SEEK_ORIGIN.msoBegin, 0, 0);
				_sink.Write(header(size), WAV_HEADER_SIZE);
			}
			catch (Exception)
			{
				// The sink was closed or the decoder ended: the session ends.
			}
			finally
			{
				try
				{
					_sink.Close();
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>The 44-byte header of a PCM WAV file of the session's format holding size bytes of data.</summary>
		private byte[] header(long size)
		{
			MemoryStream header = new MemoryStream(WAV_HEADER_SIZE);
			BinaryWriter w = new BinaryWriter(header);
			w.Write("RIFF".ToCharArray());
			w.Write((uint)(36 + size));
			w.Write("WAVEfmt ".ToCharArray());
			w.Write(16);
			w.Write((short)1);
			w.Write((short)_channels);
			w.Write(_rate);
			w.Write(_rate * _channels * _bits / 8);
			w.Write((short)(_channels * _bits / 8));
			w.Write((short)_bits);
			w.Write("data".ToCharArray());
			w.Write((uint)size);
			return header.ToArray();
		}

		/// <summary>Stops the session: the decoder ends and the sink is closed.</summary>
		public void Dispose()
		{
			try
			{
				if (!_decoder.HasExited)
				{
					_decoder.Kill();
				}
			}
			catch (Exception)
			{
			}
			_thread.Join();
			_decoder.Dispose();
		}
	}
}
