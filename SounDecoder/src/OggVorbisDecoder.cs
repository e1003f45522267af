using System;
using System.Linq;
using System.IO;
using System.Runtime.InteropServices;

namespace SounDecoder
{
    /// <summary>
    /// Represents an Xiph.Org ogg vorbis audio file decoder.
    /// </summary>
    public class OggVorbisDecoder : SoundDecoder
    {
        /// <summary>
        /// Gets the sample precision of this <see cref="OggVorbisDecoder">OggVorbisDecoder</see> in bits per sample.
        /// </summary>
        public const int BitsPerSample = 16;


        /// <summary>
        /// initialize when constructing, release when disposing.
        /// </summary>
        private BinaryReader binaryReader;

        /// <summary>
        /// initialize when opening, release when closing.
        /// </summary>
        protected IntPtr OggVorbisFile;

        /// <summary>
        /// initialize when constructing, release when disposing.
        /// </summary>
        protected object DecoderLock;

        /// <summary>
        /// initialize when opening, release when closing.
        /// </summary>
        protected GCHandle DecoderHandle;

        // preserve callback handles of this instance to avoid being recycled by GC
        private Helper.ReadFunction readCallback;
        private Helper.SeekFunction  seekCallback;
        private Helper.TellFunction  tellCallback;


        /// <summary>
        /// Initialize a new instance for the specified <see cref="Stream">Stream</see>.
        /// </summary>
        /// <param name="source">the <see cref="Stream">Stream</see> containing OggVorbis audio data to be decoded.</param>
        public OggVorbisDecoder(Stream source)
            : base(source)
        {
            // The lock is created before the stream checks, so it exists even if the constructor
            // throws.
            this.DecoderLock = new object();

            // Seeking by sample needs a readable and seekable stream. A stream without either
            // capability is rejected before any reader is created.
            if (!source.CanRead || !source.CanSeek)
                throw new InvalidDataException();

            this.binaryReader = new BinaryReader(base.BaseStream);
        }


        protected override void Dispose(bool disposing)
        {
            if (Disposed)
                return;

            // Native state exists only after opening. The order is fixed: the vorbis file is
            // cleared first, its native allocation deleted next, and the GCHandle freed last.
            if (Opened)
            {
                Helper.Clear(this.OggVorbisFile);
                Helper.DeleteOggVorbisFile(this.OggVorbisFile);
                this.DecoderHandle.Free();
            }

            // The managed reader is closed only on an explicit dispose. During finalization it may
            // already have been collected.
            if (disposing)
            {
                this.binaryReader.Close();
            }
            this.binaryReader = null;
            this.OggVorbisFile = IntPtr.Zero;
            this.DecoderLock = null;

            base.Dispose(disposing);
        }


        /// <summary>
        /// Opens the native vorbis file over the base stream and reads its format and length.
        /// </summary>
        public override void Open()
        {
            lock (this.DecoderLock)
            {
                if (this.Opened)
                    return;
                if (this.Disposed)   throw new ObjectDisposedException("this");

                base.BaseStream.Position = 0;

                if ((this.OggVorbisFile = Helper.NewOggVorbisFile()) == IntPtr.Zero)
                    throw new OutOfMemoryException();
                this.DecoderHandle = GCHandle.Alloc(this);

                try
                {
                    var callbacks = new Helper.OggVorbisCallbacks
                    {
                        ReadCallback = this.readCallback = Helper.ReadCallback,
                        SeekCallback = this.seekCallback = Helper.SeekCallback,
                        TellCallback = this.tellCallback = Helper.TellCallback,
                    };
                    if (Helper.TestCallbacks((IntPtr)this.DecoderHandle, this.OggVorbisFile, IntPtr.Zero, 0, callbacks) != 0)
                        throw new InvalidDataException();

                    try
                    {
                        if (Helper.TestOpen(this.OggVorbisFile) != 0)
                            throw new InvalidDataException();

                        var info = (Helper.VorbisInfo)Marshal.PtrToStructure(Helper.Information(this.OggVorbisFile, -1), typeof(Helper.VorbisInfo));
                        long total = Helper.PCMTotal(this.OggVorbisFile, -1);
                        if (total <= 0)
                            throw new InvalidDataException();

                        this.Format = new SoundFormat { Channels = (short)info.Channels, SamplesPerSecond = info.Rate, BitsPerSample = BitsPerSample };
                        this.Length = total;
                        this.Opened = true;
                    }
                    catch (Exception)
                    {
                        Helper.Clear(this.OggVorbisFile);
                        throw;
                    }
                }
                catch (Exception)
                {
                    Helper.DeleteOggVorbisFile(this.OggVorbisFile);
                    this.DecoderHandle.Free();
                    throw;
                }
            }
        }


        /// <summary>
        /// Gets or sets the position in the audio data in the number of samples.
        /// </summary>
        public override long Position
        {
            get
            {
                if (!this.Opened)
                    throw new InvalidOperationException();
                // Opened is checked before Disposed, so a decoder disposed without ever opening
                // throws InvalidOperationException.
                if (this.Disposed)   throw new ObjectDisposedException("this");

                long result;
                lock (this.DecoderLock)
                {
                    result = Helper.PCMTell(this.OggVorbisFile);
                }
                // A negative value from ov_pcm_tell signals a native error.
                if (result < 0) throw new InvalidOperationException();

                return result;
            }
            set
            {
                if (!this.Opened)
                    throw new InvalidOperationException();
                if (this.Disposed)   throw new ObjectDisposedException("this");
                // Length itself is an accepted position, meaning the end of the data.
                if (value < 0 || value > this.Length)
                    throw new ArgumentOutOfRangeException();

                lock (this.DecoderLock)
                {
                    if (Helper.PCMSeek(this.OggVorbisFile, value) < 0)
                        throw new InvalidOperationException();
                }
            }
        }

        /// <summary>
        /// Reads a sequence of samples from the current <see cref="OggVorbisDecoder">OggVorbisDecoder</see> and advances
        /// the current position within the audio data by the number of samples read.
        /// </summary>
        /// <param name="data">the buffer containing samples read.</param>
        /// <param name="offset">the zero-based byte offset in <paramref name="data"/> at which to begin storing the
        /// data read from the current <see cref="OggVorbisDecoder">OggVorbisDecoder</see>.</param>
        /// <param name="length">the number of bytes to read.</param>
        /// <returns>
        /// The total number of bytes read.<br />
        /// If the number of bytes requested is available in the current position, the total number of bytes read
        /// will be numerically equal to the number of bytes requested; otherwise, the total number of bytes read will
        /// be less than the number of bytes requested. If the total number of bytes read is zero, this method has
        /// reached the end of the <see cref="OggVorbisDecoder">OggVorbisDecoder</see>.
        /// </returns>
        /// <exception cref="System.ObjectDisposedException">The <see cref="OggVorbisDecoder">OggVorbisDecoder</see> instance has
        /// been disposed.</exception>
        /// <exception cref="System.ArgumentNullException"><paramref name="data"/> is null.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException"><paramref name="offset"/> or
        /// <paramref name="length"/> is a negative value.</exception>
        /// <exception cref="System.ArgumentException"><paramref name="offset"/> or <paramref name="length"/> is not a
        /// multiple of the number of bytes per block.</exception>
        /// <exception cref="System.InvalidOperationException">The <see cref="OggVorbisDecoder">OggVorbisDecoder</see> has not been opened.<b>-or-</b>
        /// An error occurred while decoding.</exception>
        public override int Read(Array data, int offset, int length)
        {
            if (!this.Opened)
                throw new InvalidOperationException();
            if (this.Disposed)   throw new ObjectDisposedException("this");
            if (data == null)
                throw new ArgumentNullException();
            if (offset < 0 || length < 0)
                throw new ArgumentOutOfRangeException();
            if ((long)offset + length > data.LongLength * Marshal.SizeOf(data.GetType().GetElementType()))
                throw new ArgumentException();

            // Every read must cover whole blocks of all channels. With 2 channels at 16 bits,
            // BlockAlign is 4, so offset and length must be multiples of 4.
            short blockAlign; {
                var format = this.Format;
                blockAlign = format.BlockAlign;
            }

            if (offset % blockAlign != 0 || length % blockAlign != 0)
                throw new ArgumentException();
            
            // maxLength = (allSamples - samplesDecoded) * blockAlign
            long maxLength = (this.Length - this.Position) * blockAlign;
            // truncated length, int.MaxValue is too big, so it will never occur
            if (length > maxLength)  length = (int)maxLength;
            
            // This covers a request for zero bytes and reading at the end of the data. In both
            // cases nothing is pinned or decoded.
            if (length == 0)
                return 0;

            // get prepared to copy data from unmanaged memory to managed array
            GCHandle dataHandle = GCHandle.Alloc(data, GCHandleType.Pinned);

            // The buffer stays pinned until the finally block, because the native decoder writes
            // straight into it.
            try
            {
                lock (this.DecoderLock)
                {
                    IntPtr oggVorbisFile = this.OggVorbisFile;

                    int pointer               = offset;
                    int lengthNeedsCopyInByte = length;

                    var elementType         = data.GetType().GetElementType();
                    var elementSizeInBytes = Marshal.SizeOf(elementType);

                    do
                    {
                        int length2;
                        // This writes little-endian (0), 16-bit (2), signed (1) samples. The byte
                        // offset is turned into an element index because data can be any element
                        // type.
                        int result = Helper.Decode(oggVorbisFile, Marshal.UnsafeAddrOfPinnedArrayElement(data, pointer / elementSizeInBytes), lengthNeedsCopyInByte, 0, 2, 1, out length2);

                        if (result < 0)
                            throw new InvalidOperationException();
                        // A result of 0 means end of stream. The loop stops, and the shortfall is
                        // subtracted from the length returned.
                        if (result == 0)
                            break;

                        // ov_read can return fewer bytes than asked for, so decoding repeats until
                        // the request is filled.
                        lengthNeedsCopyInByte -= result;
                        pointer               += result;
                    }
                    while (lengthNeedsCopyInByte > 0);
                    
                    // The returned count leaves out bytes that were requested but never decoded.
                    length -= lengthNeedsCopyInByte;
                }
            }
            finally
            {
                // copy from unmanaged memory to managed array finished
                // release it
                dataHandle.Free();
            }

            return length;
        }

        /// <summary>
        /// Helper structures and methods.
        /// </summary>
        protected static class Helper
        {
            // Test functions

            // oggVorbisFile: OggVorbis_File *
            // callbacks: ov_callbacks
            [DllImport("SDHOggVorbis.dll", EntryPoint = "ov_test_callbacks")]
            public static extern int TestCallbacks(IntPtr dataSource, IntPtr oggVorbisFile, IntPtr initial, int initialBytes, OggVorbisCallbacks callbacks);

            // oggVorbisFile: OggVorbis_File *
            [DllImport("SDHOggVorbis.dll", EntryPoint = "ov_test_open")]
            public static extern int TestOpen(IntPtr oggVorbisFile);

            // oggVorbisFile: OggVorbis_File *
            [DllImport("SDHOggVorbis.dll", EntryPoint = "ov_clear")]
            public static extern int Clear(IntPtr oggVorbisFile);

            // pcm total
            // oggVorbisFile: OggVorbis_File *
            [DllImport("SDHOggVorbis.dll", EntryPoint = "ov_pcm_total")]
            public static extern long PCMTotal(IntPtr oggVorbisFile, int bitStream);

            // pcm tell
            // oggVorbisFile: OggVorbis_File *
            [DllImport("SDHOggVorbis.dll", EntryPoint = "ov_pcm_tell")]
            public static extern long PCMTell(IntPtr oggVorbisFile);

            // pcm seek
            // oggVorbisFile: OggVorbis_File *
            [DllImport("SDHOggVorbis.dll", EntryPoint = "ov_pcm_seek")]
            public static extern int PCMSeek(IntPtr oggVorbisFile, long position);

            // information
            // oggVorbisFile: OggVorbis_File *
            [DllImport("SDHOggVorbis.dll", EntryPoint = "ov_info")]
            public static extern IntPtr Information(IntPtr oggVorbisFile, int bitStream);

            // decode
            // oggVorbisFile: OggVorbis_File *
            [DllImport("SDHOggVorbis.dll", EntryPoint = "ov_read")]
            public static extern int Decode(IntPtr oggVorbisFile, IntPtr destination, int length, int bigEndian, int wordSize, int signed, out int bitStream);


            // Helper functions

            [DllImport("SDHOggVorbis.dll", EntryPoint = "NewOggVorbisFile")]
            public static extern IntPtr NewOggVorbisFile();

            /// <summary>
            /// This releases the native OggVorbis_File allocation. Dispose calls it only after
            /// Clear.
            /// </summary>
            [DllImport("SDHOggVorbis.dll", EntryPoint = "DeleteOggVorbisFile")]
            public static extern void DeleteOggVorbisFile(IntPtr oggVorbisFile);
            

            /// <summary>
            /// This flag reports the read callback's success or failure to the native side, because
            /// a return value of 0 alone cannot separate an error from end of file.
            /// </summary>
            [DllImport("SDHOggVorbis.dll", EntryPoint = "SetError")]
            public static extern void SetError(int errorOccurred);


            // delegates

            public delegate uint ReadFunction(IntPtr destination, uint size, uint count, IntPtr dataSource);
            // whence: 0 -> SEEK_SET, 1 -> SEEK_CUR, 2 -> SEEK_END
            public delegate int  SeekFunction(IntPtr dataSource, long offset, int whence);
            /// <summary>
            /// There is no close callback stored with the others, so closing the stream stays with
            /// Dispose.
            /// </summary>
            public delegate int  CloseFunction(IntPtr dataSource);
            public delegate int  TellFunction(IntPtr dataSource);

            /// <summary>
            /// The field order must match ov_callbacks in the native library: read, seek, close,
            /// tell.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
            public struct OggVorbisCallbacks
            {
                public ReadFunction  ReadCallback;
                public SeekFunction  SeekCallback;
                public CloseFunction CloseCallback;
                public TellFunction  TellCallback;
            }

            // structures

            [StructLayout(LayoutKind.Sequential)]
            public struct VorbisInfo
            {
                /// <summary>
                /// The field order and types must match vorbis_info. Reordering these fields would
                /// misread the native memory.
                /// </summary>
                public int          Version;
                public int          Channels;
                public int          Rate;
                public int          BitrateUpper;
                public int          BitrateNominal;
                public int          BitrateLower;
                public int          BitrateWindow;
                public IntPtr       CodecSetup;
            }


            // callbacks

            public static uint ReadCallback(IntPtr destination, uint size, uint count, IntPtr dataSource)
            {
                // A return of 0 means both end of file and error. SetError tells the two apart.
                const uint ErrorFlag = 0;

                byte[] data = null;

                // prevent overflow
                if ((ulong)size * (ulong)count > int.MaxValue)
                {
                    // A request larger than a managed array can hold is reported as an error
                    // instead of being truncated.
                    SetError(1);
                    return ErrorFlag;
                }

                try
                {
                    // dataSource is the GCHandle created at open time. It must stay allocated
                    // while the native decoder can call back.
                    var dataHandle = (GCHandle)dataSource;
                    var decoder = (OggVorbisDecoder)(dataHandle.Target);

                    var bytes = (int)(size * count);

                    data = decoder.binaryReader.ReadBytes(bytes);

                    if (data.Length > 0)
                        Marshal.Copy(data, 0, destination, data.Length);
                    // `ReadBytes` method never returns null value, so there is no need to check nil

                    // IOException may be thrown by ReadBytes method
                    SetError(0);
                    // A short count, including 0 at the end of the stream, is returned without an
                    // error flag.
                    return (uint)data.Length;
                }
                catch (Exception)
                {
                    SetError(1);
                    return ErrorFlag;
                }
            }

            public static int SeekCallback(IntPtr dataSource, long offset, int whence)
            {
                // The handle is converted before the try, so a bad handle throws out of the
                // callback instead of returning -1.
                var dataHandle = (GCHandle)dataSource;
                var decoder    = (OggVorbisDecoder)(dataHandle.Target);

                var stream = decoder.BaseStream;

                try
                {
                    // whence: 0 -> SEEK_SET, 1 -> SEEK_CUR, 2 -> SEEK_END
                    switch (whence)
                    {
                        // Offsets in cases 1 and 2 are relative and can be negative. A resulting
                        // position below 0 throws, which the catch turns into -1.
                        case 0:
                            stream.Position = offset;
                            break;
                        case 1:
                            stream.Position += offset;
                            break;
                        case 2:
                            stream.Position = stream.Length + offset;
                            break;
                        // An unknown whence value fails without moving the stream.
                        default:
                            return -1;
                    }
                    // ArgumentOutOfRangeException will be thrown from here if move stream pointer
                    // to a point is out of the range [0, SomeLargeNumber]

                    return 0;
                }
                catch (Exception)
                {
                }

                return -1;
            }

            /// <summary>
            /// This returns int, so positions past Int32.MaxValue are reported as -1 rather than
            /// wrapped around.
            /// </summary>
            public static int TellCallback(IntPtr dataSource)
            {
                var dataHandle = (GCHandle)dataSource;
                var decoder    = (OggVorbisDecoder)(dataHandle.Target);

                var stream = decoder.BaseStream;

                var position = (long)0;

                // return -1 for error
                // because this callback does not produce internal data,
                // there is no need to report error via SetError method.

                try
                {
                    position = stream.Position;
                    if (position > Int32.MaxValue)
                        return -1;
                }
                catch (Exception)
                {
                    return -1;
                }

                return (Int32)position;
            }
        }
    }
}
