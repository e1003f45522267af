/*
 * Tests the SounDecoder library on one generated tone. A class fixture runs sox, flac, lame and
 * oggenc to write the same half-second stereo tone as WAV, FLAC, Ogg FLAC, MP3 and Vorbis files in
 * a fresh temp folder, and keeps the WAV's raw samples. Each test opens a file through
 * SoundDecoder.Identify and then Open, and checks format, length, reads, seeking and SoundPart
 * ranges. Lossless files must match the samples exactly, while lossy ones are checked only for
 * length and loudness. All tests in the class share the fixture, which deletes its folder when
 * disposed.
 */
using System;
using System.Diagnostics;
using System.IO;
using SounDecoder;
using SounDecoder.Sounds;
using Xunit;

namespace Zalnodor.Tests.SounDecoderTests
{
	/// <summary>
	/// A 0.5 s stereo 16-bit 44.1 kHz tone, made once with sox and encoded with flac, lame and oggenc.
	/// </summary>
	public sealed class ToneFiles : IDisposable
	{
		/// <summary>
		/// Frames is 0.5 s at 44100 Hz; with two channels the sample count is Frames * 2.
		/// </summary>
		public const int Rate = 44100, Frames = 22050;
		/// <summary>
		/// The GUID in the folder name keeps concurrent runs from sharing files.
		/// </summary>
		public readonly string Dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "zal-tone-" + Guid.NewGuid().ToString("N"));
		public readonly short[] Pcm;

		public ToneFiles()
		{
			Directory.CreateDirectory(Dir);
			Run("sox", "-n -r 44100 -c 2 -b 16 tone.wav synth 0.5 sine 440 sine 660");
			Run("flac", "-s -f -o tone.flac tone.wav");
			Run("flac", "-s -f --ogg -o tone.oga tone.wav");
			Run("lame", "--quiet --add-id3v2 --tt Tone tone.wav tone.mp3");
			Run("oggenc", "-Q -o tone.ogg tone.wav");
			byte[] wav = File.ReadAllBytes(Path("tone.wav"));
			Pcm = new short[Frames * 2];
			// Takes the last 22050 * 2 * 2 = 88200 bytes of the WAV as interleaved 16-bit samples,
			// which holds only while the data chunk is the file's last chunk.
			Buffer.BlockCopy(wav, wav.Length - Pcm.Length * 2, Pcm, 0, Pcm.Length * 2);
		}

		public string Path(string name) { return System.IO.Path.Combine(Dir, name); }

		void Run(string file, string args)
		{
			// Running in Dir makes the relative names in the arguments resolve there; a tool that
			// exits non-zero fails the fixture.
			var p = Process.Start(new ProcessStartInfo(file, args) { WorkingDirectory = Dir, UseShellExecute = false });
			p.WaitForExit();
			Assert.Equal(0, p.ExitCode);
		}

		public void Dispose() { Directory.Delete(Dir, true); }
	}

	public class DecoderTests : IClassFixture<ToneFiles>
	{
		readonly ToneFiles tone;
		public DecoderTests(ToneFiles tone) { this.tone = tone; }

		SoundDecoder Open(string name)
		{
			// Identify chooses the decoder class from the stream, and Open must come before
			// Format, Length or Position are read.
			var decoder = SoundDecoder.Identify(File.OpenRead(tone.Path(name)));
			decoder.Open();
			return decoder;
		}

		[Theory]
		[InlineData("tone.wav", typeof(WaveLpcmDecoder))]
		[InlineData("tone.flac", typeof(NativeFlacDecoder))]
		[InlineData("tone.oga", typeof(OggFlacDecoder))]
		public void LosslessDecodersGiveTheSamples(string name, Type decoderType)
		{
			using (var decoder = Open(name))
			{
				Assert.IsType(decoderType, decoder);
				Assert.Equal(new SoundFormat { Channels = 2, SamplesPerSecond = ToneFiles.Rate, BitsPerSample = 16 }, decoder.Format);
				Assert.Equal(ToneFiles.Frames, decoder.Length);
				Assert.Equal(tone.Pcm, (short[])decoder.ReadEntireData(typeof(short)));
			}
		}

		[Fact]
		public void WaveSkipsThePadByteAfterAnOddSizedChunk()
		{
			// tone.wav with a 5-byte LIST chunk and its pad byte before the data chunk
			byte[] plain = File.ReadAllBytes(tone.Path("tone.wav"));
			// ASCII decoding gives one char per byte, so the string index is the byte offset of
			// the data chunk's ID.
			int data = System.Text.Encoding.ASCII.GetString(plain).IndexOf("data");
			var wav = new MemoryStream();
			wav.Write(plain, 0, data);
			wav.Write(System.Text.Encoding.ASCII.GetBytes("LIST"), 0, 4);
			wav.Write(BitConverter.GetBytes(5), 0, 4);
			// Five body bytes plus one pad byte, because a RIFF chunk with an odd size is padded
			// to an even length.
			wav.Write(new byte[6], 0, 6);
			wav.Write(plain, data, plain.Length - data);
			byte[] bytes = wav.ToArray();
			// Rewrites the RIFF size at offset 4 as file length minus the 8-byte header, so the 14
			// inserted bytes are counted.
			BitConverter.GetBytes(bytes.Length - 8).CopyTo(bytes, 4);
			using (var decoder = SoundDecoder.Identify(new MemoryStream(bytes)))
			{
				decoder.Open();
				Assert.Equal(ToneFiles.Frames, decoder.Length);
				Assert.Equal(tone.Pcm, (short[])decoder.ReadEntireData(typeof(short)));
			}
		}

		[Theory]
		[InlineData("tone.mp3", typeof(MpegAudioDecoder))]
		[InlineData("tone.ogg", typeof(OggVorbisDecoder))]
		public void LossyDecodersGiveTheTone(string name, Type decoderType)
		{
			using (var decoder = Open(name))
			{
				Assert.IsType(decoderType, decoder);
				Assert.Equal(2, decoder.Format.Channels);
				Assert.Equal(ToneFiles.Rate, decoder.Format.SamplesPerSecond);
				// Lossy encoders add leading and trailing frames, so up to 2304 frames beyond
				// 22050 are accepted.
				Assert.InRange(decoder.Length, ToneFiles.Frames, ToneFiles.Frames + 2 * 1152);
				var pcm = new short[decoder.Length * 2];
				// Read counts bytes: Length frames * 2 channels * 2 bytes each.
				Assert.Equal(pcm.Length * 2, decoder.Read(pcm, 0, pcm.Length * 2));
				Assert.Equal(decoder.Length, decoder.Position);
				// The decoded tone has the loudness of the original (two sines, about 0.7 of full scale).
				Assert.InRange(Peak(pcm, pcm.Length / 4, pcm.Length / 2), Peak(tone.Pcm, 0, tone.Pcm.Length) * 0.8, 32767);
				Assert.Equal(0, decoder.Read(pcm, 0, 4));
			}
		}

		static int Peak(short[] pcm, int from, int count)
		{
			int peak = 0;
			for (int i = from; i < from + count; i++) peak = Math.Max(peak, Math.Abs((int)pcm[i]));
			return peak;
		}

		[Theory]
		[InlineData("tone.wav")]
		[InlineData("tone.flac")]
		[InlineData("tone.mp3")]
		[InlineData("tone.ogg")]
		public void PositionSeeks(string name)
		{
			using (var decoder = Open(name))
			{
				var head = new short[200];
				// Position is in frames: frame 10000 is sample 20000, and 400 bytes (100 frames)
				// move it to 10100.
				decoder.Position = 10000;
				Assert.Equal(10000, decoder.Position);
				Assert.Equal(400, decoder.Read(head, 0, 400));
				Assert.Equal(10100, decoder.Position);
				// Seek accuracy on lossy files is checked by Position alone, not sample for
				// sample.
				if (name.EndsWith(".wav") || name.EndsWith(".flac"))
					Assert.Equal(new ArraySegment<short>(tone.Pcm, 20000, 200), new ArraySegment<short>(head));
				Assert.Throws<ArgumentOutOfRangeException>(() => decoder.Position = decoder.Length + 1);
				// 3 bytes is not a whole frame of 4 bytes, so Read refuses it.
				Assert.Throws<ArgumentException>(() => decoder.Read(head, 0, 3));
			}
		}

		[Fact]
		public void SoundPartCoversASubRange()
		{
			using (var decoder = Open("tone.flac"))
			{
				// Frames 1000 up to 1100 give Length 100, which are interleaved samples 2000 to
				// 2199.
				var part = new SoundPart(decoder, 1000, 1100);
				Assert.False(part.IsWhole);
				Assert.Equal(100, part.Length);
				var samples = new short[part.Length * 2];
				decoder.Position = part.Start;
				decoder.Read(samples, 0, samples.Length * 2);
				Assert.Equal(new ArraySegment<short>(tone.Pcm, 2000, 200), new ArraySegment<short>(samples));
				Assert.Equal(decoder.Length + 1, new SoundPart(decoder).End);
				Assert.Throws<ArgumentOutOfRangeException>(() => new SoundPart(decoder, 10, 5));
			}
		}

		[Fact]
		public void UnusableStreamsAreRefused()
		{
			Assert.Throws<ArgumentNullException>(() => SoundDecoder.Identify(null));
			// 64 zero bytes match no known header.
			Assert.Throws<InvalidDataException>(() => SoundDecoder.Identify(new MemoryStream(new byte[64])));
			// An anonymous pipe cannot seek, and Identify refuses such a stream.
			using (var pipe = new System.IO.Pipes.AnonymousPipeServerStream())
				Assert.Throws<NotSupportedException>(() => SoundDecoder.Identify(pipe));
			// A file whose header names a decoder but whose data is garbage fails on Open.
			var bad = new byte[512];
			// The header alone passes Identify, so the zeros after it fail only in Open, and
			// Position still throws afterwards.
			System.Text.Encoding.ASCII.GetBytes("fLaC").CopyTo(bad, 0);
			var decoder = SoundDecoder.Identify(new MemoryStream(bad));
			Assert.Throws<InvalidDataException>(() => decoder.Open());
			Assert.Throws<InvalidOperationException>(() => decoder.Position);
		}
	}
}
