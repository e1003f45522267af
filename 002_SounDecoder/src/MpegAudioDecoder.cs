using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.InteropServices;

namespace SounDecoder
{
    public partial class MpegAudioDecoder : SoundDecoder
    {
        /// <summary>
        /// Wraps BaseStream; the read callback pulls the compressed bytes through this reader, so
        /// it must stay open while the decoder is opened.
        /// </summary>
        private BinaryReader binaryReader;
        /// <summary>
        /// Current position in sample frames (blocks), not bytes; Read advances it by bytes read
        /// divided by BlockAlign.
        /// </summary>
        private long position;

        protected IntPtr Mpg123Handle;
        protected object DecoderLock;
        protected GCHandle DecoderHandle;

        /// <summary>
        /// Held in fields so the delegates passed to the native library are not collected while it
        /// can still call them.
        /// </summary>
        private Helper.ReadFunction readCallback;
        private Helper.SeekFunction seekCallback;

        public MpegAudioDecoder(Stream source) : base(source)
        {
            DecoderLock = new object();
            // The native reader calls back for both reads and seeks, so a stream lacking either
            // cannot be decoded.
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
            // A missing native library is swallowed here so the type still loads; later native
            // calls will fail instead.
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
            // The native handle and the GCHandle passed to it as file descriptor exist only once
            // opened, so they are released only then.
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

        private static void CurrentDomain_ProcessExit(object sender, EventArgs e)
        {
            Helper.Exit();
        }
    }
}
