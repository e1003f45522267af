using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace SounDecoder
{
	/// <summary>
	/// Provides the base class for decoders.
	/// </summary>
	public abstract class SoundDecoder : IDisposable
	{
		SoundFormat format;
		long length;

		/// <summary>
		/// Attempts to read the header, and to open the decoder.
		/// </summary>
		/// <exception cref="NotSupportedException">The stream does not support seeking.</exception>
		/// <exception cref="InvalidDataException">The stream contains invalid data.</exception>
		/// <exception cref="EndOfStreamException">The end of the stream is reached before opening the decoder.</exception>
		/// <exception cref="ObjectDisposedException">The object has already been disposed.</exception>
		public abstract void Open();

		/// <summary>
		/// Gets or sets the current position in the raw ([rarely] compressed) PCM-encoded stream.
		/// </summary>
		/// <exception cref="InvalidOperationException">The decoder is not opened.</exception>
		/// <exception cref="EndOfStreamException">The specified position is beyond the end of the stream.</exception>
		/// <exception cref="ObjectDisposedException">The object has already been disposed.</exception>
		public abstract long Position { get; set; }

		/// <summary>
		/// Reads buffers.
		/// </summary>
		/// <param name="data">The target sound data buffer.</param>
		/// <param name="offset">An byte offset within the specified buffer.</param>
		/// <param name="length">How many bytes of data to read from the stream.</param>
		/// <returns>How many bytes has actually read.</returns>
		/// <exception cref="ArgumentNullException"><b>data</b> is null.</exception>
		/// <exception cref="ArgumentException">An element of <b>data</b> is not a primitive value array.</exception>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="offset"/> or <paramref name="length"/> is less than zero.</exception>
		/// <exception cref="ArgumentException">The sum of <paramref name="offset"/> and <paramref name="length"/> is greater than the buffer length.</exception>
		/// <exception cref="InvalidOperationException">The decoder is not opened.</exception>
		/// <exception cref="ObjectDisposedException">The object has already been disposed.</exception>
		public abstract int Read(Array data, int offset, int length);

		/// <summary>
		/// Initializes a new instance of the <see cref="SoundDecoder"/> class.
		/// </summary>
		/// <param name="source">A stream contains binary-encoded sound data to read.</param>
		/// <exception cref="ArgumentNullException"><paramref name="source"/> is null.</exception>
		protected SoundDecoder(Stream source)
		{
			if (source == null) throw new ArgumentNullException();

			Disposed = false;
			// The base stream is wrapped with Stream.Synchronized, so BaseStream is the wrapper
			// rather than the stream passed in. Every seek and read that goes through it is
			// serialized by one lock.
			BaseStream = Stream.Synchronized(source);
		}

		/// <summary>
		/// Finalizes an instance of the <see cref="SoundDecoder"/> class.
		/// </summary>
		~SoundDecoder()
		{
			// The finalizer passes false, so it never touches BaseStream, which may already have
			// been finalized.
			Dispose(false);
		}

		/// <summary>
		/// Gets a value indicating whether the decoder is opened.
		/// </summary>
		public bool Opened { get; protected set; }

		/// <summary>
		/// Gets a value indicating whether the object is disposed.
		/// </summary>
		public bool Disposed { get; private set; }

		/// <summary>
		/// Releases all resources used by the current instance.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Releases the unmanaged resources used by the <see cref="SoundDecoder"/> and optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		protected virtual void Dispose(bool disposing)
		{
			// A second Dispose does nothing, so disposing a decoder that a Sound has already
			// disposed is harmless.
			if (Disposed) return;
			if (disposing)
			{
				this.BaseStream.Dispose();
			}

			// BaseStream is null after disposal on both paths. An override should use it before
			// calling base.Dispose.
			BaseStream = null;
			Disposed = true;
		}

		/// <summary>
		/// Gets the reference of the stream which is specified in the constructor.
		/// </summary>
		public Stream BaseStream { get; private set; }

		/// <summary>
		/// Gets the sound format.
		/// </summary>
		/// <exception cref="InvalidOperationException">The decoder is not opened.</exception>
		/// <exception cref="ObjectDisposedException">The object has already been disposed.</exception>
		public SoundFormat Format
		{
			get
			{
				// Opened is checked before Disposed and is never cleared. A disposed decoder that
				// was opened throws ObjectDisposedException, while one never opened throws
				// InvalidOperationException.
				if (!Opened) throw new InvalidOperationException();
				if (Disposed) throw new ObjectDisposedException("this");

				return format;
			}
			protected set
			{
				// The setter does no checks. Subclasses are expected to assign it while opening.
				format = value;
			}
		}

		/// <summary>
		/// Gets the length of raw (uncompressed and PCM-encoded) data.
		/// </summary>
		/// <exception cref="InvalidOperationException">The decoder is not opened.</exception>
		/// <exception cref="ObjectDisposedException">The object has already been disposed.</exception>
		public long Length
		{
			get
			{
				if (!Opened) throw new InvalidOperationException();
				if (Disposed) throw new ObjectDisposedException("this");

				return length;
			}
			protected set
			{
				length = value;
			}
		}

		/// <summary>
		/// Get all raw audio data.
		/// </summary>
		/// <param name="type">A type must be a base type of <b>SoundDecoder.Format.BitsPerSample</b>.</param>
		/// <returns>The array of the styped value which contains all raw audio data.</returns>
		/// <exception cref="InvalidOperationException">The decoder is not opened or the data size is too large.</exception>
		/// <exception cref="ObjectDisposedException">The object has already been disposed.</exception>
		/// <remarks>
		/// If the specified type is larger than the type of the data,
		/// data will be enlarged by 0 (unsigned) or its valid sign (signed) .
		/// If it is smaller, the data will be cut.
		/// If the length of the data is not divisible by the length of the type,
		/// the rest will be left.
		/// If the length of the data is larger than 2GB, you cannot use this method.
		/// You must read every 2GB of data by calling <see cref="Read"/> method.
		/// </remarks>
		public Array ReadEntireData(Type type)
		{
			if (!Opened) throw new InvalidOperationException();
			if (Disposed) throw new ObjectDisposedException("this");

			Array result;
			// Length counts blocks, so it is scaled by BlockAlign to get bytes. For example,
			// 16-bit stereo has BlockAlign 4, and Length 44100 gives 176400 bytes.
			var bytes = Format.BlockAlign * Length;
			// A single array read is limited to int.MaxValue bytes.
			if (bytes > int.MaxValue) throw new InvalidOperationException();

			// The element count drops any remainder. For example, 7 bytes read as 2-byte elements
			// give 3 elements.
			result = Array.CreateInstance(type, (int)(bytes / Marshal.SizeOf(type)));
			// Rewinding makes the result start at the first sample, whatever the earlier position
			// was.
			this.Position = 0;
			// The length argument is a byte count, not an element count.
			this.Read(result, 0, (int)bytes);

			return result;
		}

		/// <summary>
		/// Identifies the type of the sound file and returns a decoder.
		/// </summary>
		/// <param name="source">A stream contains binary-encoded sound data to read.</param>
		/// <returns>
		/// On success, the new instance of the class which inherits <see cref="SoundDecoder"/> class.
		/// It depends on the specified stream.
		/// </returns>
		/// <exception cref="ArgumentNullException"><paramref name="source"/> is null.</exception>
		/// <exception cref="NotSupportedException">The stream does not support seeking.</exception>
		/// <exception cref="InvalidDataException">The stream contains invalid data.</exception>
		/// <exception cref="EndOfStreamException">The end of the stream is reached before opening the decoder.</exception>
		/// <exception cref="ObjectDisposedException">The object has already been disposed.</exception>
		public static SoundDecoder Identify(Stream source)
		{
			var encoding = Encoding.ASCII;
			var buffer = new byte[6];

			if (source == null) throw new ArgumentNullException();

			// Setting Position needs a seekable stream and throws NotSupportedException otherwise.
			// The decoders returned below are not opened, so the caller must call Open.
			source.Position = 0;
			source.Read(buffer, 0, 4);
			var str = encoding.GetString(buffer, 0, 4);
			if (str == "RIFF")
			{
				// Bytes 8 to 11 of a RIFF file hold the form type.
				source.Position = 8;
				source.Read(buffer, 0, buffer.Length);
				str = encoding.GetString(buffer, 0, 4);
				if (str == "WAVE")
				{
					// wave
					source.Position = 20;
					source.Read(buffer, 0, 2);
					// Tag 1, stored little-endian, is integer PCM. Any other tag falls through to
					// the checks at the end.
					if (buffer[0] == 0x01 && buffer[1] == 0)
					{
						return new WaveLpcmDecoder(source);
					}
				}
			}
			else if (str == "OggS")
			{
				// An Ogg page header is 27 bytes. With a one-entry segment table the first packet
				// starts at 28, and its name starts after the packet-type byte at 29.
				source.Position = 29;
				source.Read(buffer, 0, buffer.Length);
				// All six bytes are compared here, but only four for the FLAC case.
				str = encoding.GetString(buffer);
				if (str == "vorbis")
				{
					return new OggVorbisDecoder(source);
				}
				else
				{
					str = encoding.GetString(buffer, 0, 4);
					if (str == "FLAC")
					{
						// ogg-flac
						return new OggFlacDecoder(source);
					}
				}
			}
			else if (str == "fLaC")
			{
				// flac
				return new NativeFlacDecoder(source);
			}

			// mp3
			str = encoding.GetString(buffer, 0, 3);
			// For files that match none of the signatures above, the buffer still holds the first
			// bytes of the file. So only MP3 files that begin with an ID3v2 tag are recognized.
			if (str == "ID3")
			{
				return new MpegAudioDecoder(source);
			}

			// Anything unrecognized, including RIFF files with a non-PCM tag, ends here.
			throw new InvalidDataException();
		}
	}
}
