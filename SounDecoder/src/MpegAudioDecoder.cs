/*
 * Sets up and tears down the native decoder behind MpegAudioDecoder. The constructor only checks
 * and wraps the source stream. Open creates the native handle, registers the managed read and seek
 * callbacks, checks the output format and measures the length. Only then does it set Opened, which
 * Position and Read require. Dispose releases what Open built, and the static constructor
 * initializes the native library once, with a matching Exit on process exit.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.InteropServices;

namespace SounDecoder
{
    public partial class MpegAudioDecoder : SoundDecoder
    {
        /// <summary>
        /// Shared by ReadCallback for every native read; closing it in Dispose also closes the
        /// wrapped stream.
        /// </summary>
        private BinaryReader binaryReader;
        /// <summary>
        /// Current offset in sample frames, kept up to date by the Position setter and by Read.
        /// </summary>
        private long position;

        protected IntPtr Mpg123Handle;
        protected object DecoderLock;
        protected GCHandle DecoderHandle;

        /// <summary>
        /// Held in fields so the delegates stay reachable for the garbage collector while native
        /// code keeps their function pointers.
        /// </summary>
        private Helper.ReadFunction readCallback;
        private Helper.SeekFunction seekCallback;

        /// <summary>
        /// A seekable source is required because the native reader may jump through SeekCallback
        /// and Open rewinds the stream. Unreadable or non-seekable sources are refused with
        /// InvalidDataException.
        /// </summary>
        public MpegAudioDecoder(Stream source) : base(source)
        {
            DecoderLock = new object();
            if(!source.CanRead || !source.CanSeek)
            {
                throw new InvalidDataException();
            }
            binaryReader = new BinaryReader(BaseStream);
            position = 0;
        }

        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
        static MpegAudioDecoder()
        {
            // If the native library is missing, the DllNotFoundException is swallowed here and
            // ProcessExit is not hooked. The same error then surfaces on the first later native
            // call, such as in Open.
            try
            {
                Helper.Initialize();
                AppDomain.CurrentDomain.ProcessExit += CurrentDomain_ProcessExit;
            }
            catch(DllNotFoundException)
            {
            }
        }

        protected override void Dispose(bool disposing)
        {
            if(Disposed)
            {
                return;
            }
            // The native handle and GCHandle exist only after a successful Open, since a failing
            // Open releases them itself.
            if(Opened)
            {
                Helper.Close(Mpg123Handle);
                Helper.Delete(Mpg123Handle);
                DecoderHandle.Free();
            }
            if(disposing)
            {
                binaryReader.Close();
            }
            binaryReader = null;
            Mpg123Handle = IntPtr.Zero;
            DecoderLock = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Whence values of the native seek, as in C stdio.
        /// </summary>
        protected const int SEEK_SET = 0;
        protected const int SEEK_CUR = 1;
        protected const int SEEK_END = 2;

        /// <summary>
        /// Mpg123's encoding code for signed 16-bit samples, the only output Read handles.
        /// </summary>
        private const int EncodingSigned16 = 0xD0;

        public override void Open()
        {
            lock(DecoderLock)
            {
                if(Opened)
                {
                    return;
                }
                if(Disposed)
                {
                    throw new ObjectDisposedException("this");
                }
                BaseStream.Position = 0;
                Helper.Errors error;
                if((Mpg123Handle = Helper.New(null, out error)) == IntPtr.Zero)
                {
                    throw new OutOfMemoryException();
                }
                // A normal, unpinned handle whose pointer becomes the descriptor passed to Open,
                // which lets the static callbacks find this instance.
                DecoderHandle = GCHandle.Alloc(this);
                try
                {
                    // Short-circuit order matters: the native open is attempted only after the
                    // reader was replaced successfully.
                    if(Helper.ReplaceReader(Mpg123Handle, readCallback = Helper.ReadCallback, seekCallback = Helper.SeekCallback) != Helper.Errors.OK
                        || Helper.Open(Mpg123Handle, (IntPtr)DecoderHandle) != Helper.Errors.OK)
                    {
                        throw new InvalidDataException();
                    }
                    try
                    {
                        int rate, channels, encoding;
                        // Scan runs before Length is read. Any non-OK result, or an encoding other
                        // than signed 16-bit, rejects the stream.
                        if(Helper.GetFormat(Mpg123Handle, out rate, out channels, out encoding) != Helper.Errors.OK
                            || encoding != EncodingSigned16 || Helper.Scan(Mpg123Handle) != Helper.Errors.OK)
                        {
                            throw new InvalidDataException();
                        }
                        int length = Helper.Length(Mpg123Handle);
                        // A zero or negative length, including an error return, rejects the
                        // stream.
                        if(length <= 0)
                        {
                            throw new InvalidDataException();
                        }
                        Format = new SoundFormat { Channels = (short)channels, SamplesPerSecond = rate, BitsPerSample = 16 };
                        Length = length;
                        position = 0;
                        Opened = true;
                    }
                    catch(Exception)
                    {
                        // Closes the opened native stream, then rethrows to the outer handler,
                        // which deletes the handle and frees the GCHandle. A failed Open therefore
                        // leaves Opened false.
                        Helper.Close(Mpg123Handle);
                        throw;
                    }
                }
                catch(Exception)
                {
                    Helper.Delete(Mpg123Handle);
                    DecoderHandle.Free();
                    throw;
                }
            }
        }

        private static void CurrentDomain_ProcessExit(object sender, EventArgs e)
        {
            Helper.Exit();
        }
    }
}
