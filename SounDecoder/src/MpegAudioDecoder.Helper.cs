/*
 * Binds the native MPEG decoding library and supplies the two callbacks through which that library
 * pulls its input from a managed stream. The extern methods map onto native entry points and
 * report status through the Errors codes. After ReplaceReader registers ReadCallback and
 * SeekCallback, the native side calls them with the opaque pointer given to Open. Each callback
 * turns that pointer back into the owning MpegAudioDecoder via GCHandle to reach its BinaryReader
 * or BaseStream. Both callbacks catch every exception and answer with Errors.Error, so no managed
 * exception crosses into native code.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;

namespace SounDecoder
{
    partial class MpegAudioDecoder
    {
        protected static class Helper
        {
            /// <summary>
            /// Names for the integer status codes the native functions return; the callers in this
            /// class treat only OK, and in Read also Done, as success.
            /// </summary>
            public enum Errors
            {
                Done = -12, NewFormat = -11, NeedMore = -10, Error = -1, OK = 0,
                BadOutformat = 1, BadChannel = 2, BadRate = 3, Error16to8Table = 4,
                BadParameterId = 5, BadBuffer = 6, OutOfMemory = 7, NotInitialized = 8, BadDecoder = 9,
                BadHandle = 10, NoBuffer = 11, BadRva = 12, NoGapless = 13, NoSpace = 14,
                BadTypes = 15, BadBand = 16, ErrorNull = 17, ErrorReader = 18, NoSeekFromEnd = 19,
                BadWhence = 20, NoTimeout = 21, BadFile = 22, NoSeek = 23, NoReader = 24,
                BadParameterHandle = 25, BadIndexParameter = 26, OutOfSynchronization = 27, ResynchronizationFailure = 28, No8bit = 29,
                BadAlign = 30, NullBuffer = 31, NoRelativeSeek = 32, NullPointer = 33, BadKey = 34,
                NoIndex = 35, IndexFail = 36, BadDecoderSetup = 37, MissingFeature = 38,
            }
            /// <summary>
            /// Signatures the native reader calls; fileDescriptor carries the GCHandle pointer
            /// passed to Open, not an operating-system file descriptor.
            /// </summary>
            public delegate int ReadFunction(IntPtr fileDescriptor, IntPtr destination, uint size);
            public delegate int SeekFunction(IntPtr fileDescriptor, int offset, int whence);

            /// <summary>
            /// SuppressUnmanagedCodeSecurity skips the runtime's security stack walk on each native
            /// call, and every binding below carries it.
            /// </summary>
            [SuppressUnmanagedCodeSecurity]
            [DllImport("SDHMPEGAudio.dll", EntryPoint = "mpg123_init")]
            public static extern Errors Initialize();
            [SuppressUnmanagedCodeSecurity]
            [DllImport("SDHMPEGAudio.dll", EntryPoint = "mpg123_exit")]
            public static extern void Exit();
            /// <summary>
            /// Open passes null for the decoder name and treats an IntPtr.Zero result as failure.
            /// </summary>
            [SuppressUnmanagedCodeSecurity]
            [DllImport("SDHMPEGAudio.dll", EntryPoint = "mpg123_new")]
            public static extern IntPtr New(
                [MarshalAs(UnmanagedType.LPStr)] string decoder,
                [Out] out Errors error);
            [SuppressUnmanagedCodeSecurity]
            [DllImport("SDHMPEGAudio.dll", EntryPoint = "mpg123_delete")]
            public static extern void Delete(
                [In] IntPtr handle);
            [SuppressUnmanagedCodeSecurity]
            [DllImport("SDHMPEGAudio.dll", EntryPoint = "mpg123_replace_reader")]
            public static extern Errors ReplaceReader(
                [In] IntPtr handle,
                [In] ReadFunction readCallback,
                [In] SeekFunction seekCallback);
            /// <summary>
            /// The descriptor is handed straight back to the registered callbacks, which is how
            /// they find the decoder instance.
            /// </summary>
            [SuppressUnmanagedCodeSecurity]
            [DllImport("SDHMPEGAudio.dll", EntryPoint = "mpg123_open_fd")]
            public static extern Errors Open(
                [In] IntPtr handle,
                [In] IntPtr fileDescriptor);
            [SuppressUnmanagedCodeSecurity]
            [DllImport("SDHMPEGAudio.dll", EntryPoint = "mpg123_close")]
            public static extern Errors Close(
                [In] IntPtr handle);
            [SuppressUnmanagedCodeSecurity]
            [DllImport("SDHMPEGAudio.dll", EntryPoint = "mpg123_getformat")]
            public static extern Errors GetFormat(
                [In] IntPtr handle,
                [Out] out int rate,
                [Out] out int channels,
                [Out] out int encoding);
            [SuppressUnmanagedCodeSecurity]
            [DllImport("SDHMPEGAudio.dll", EntryPoint = "mpg123_scan")]
            public static extern Errors Scan(
                [In] IntPtr handle);
            /// <summary>
            /// Length and Seek use int, which is why the Position setter splits large seeks into
            /// several calls.
            /// </summary>
            [SuppressUnmanagedCodeSecurity]
            [DllImport("SDHMPEGAudio.dll", EntryPoint = "mpg123_length")]
            public static extern int Length(
                [In] IntPtr handle);
            [SuppressUnmanagedCodeSecurity]
            [DllImport("SDHMPEGAudio.dll", EntryPoint = "mpg123_tell")]
            public static extern int Tell(
                [In] IntPtr handle);
            [SuppressUnmanagedCodeSecurity]
            [DllImport("SDHMPEGAudio.dll", EntryPoint = "mpg123_seek")]
            public static extern int Seek(
                [In] IntPtr handle,
                [In] int offset,
                [In] int whence);
            /// <summary>
            /// Writes up to length bytes of decoded PCM at destination and reports the count in
            /// readBytes, which may be less than length.
            /// </summary>
            [SuppressUnmanagedCodeSecurity]
            [DllImport("SDHMPEGAudio.dll", EntryPoint = "mpg123_read")]
            public static extern Errors Read(
                [In] IntPtr handle,
                [In] IntPtr destination,
                [In] int length,
                [Out] out int readBytes);

            /// <summary>
            /// Answers native read requests by reading up to size bytes from the decoder's
            /// BinaryReader and copying them to destination. Returns the byte count, 0 at end of
            /// stream, or Error when size does not fit an int or the read fails.
            /// </summary>
            public static int ReadCallback(IntPtr fileDescriptor, IntPtr destination, uint size)
            {
                byte[] buffer = null;
                // ReadBytes takes an int count, so sizes above Int32.MaxValue are refused before
                // any read.
                if(size > Int32.MaxValue)
                {
                    return (int)Errors.Error;
                }
                try
                {
                    // Recovers the decoder from the GCHandle allocated in Open, which works only
                    // while that handle has not been freed.
                    MpegAudioDecoder @this = (MpegAudioDecoder)((GCHandle)fileDescriptor).Target;
                    buffer = @this.binaryReader.ReadBytes((int)size);
                    // An empty buffer means end of stream and needs no copy; its length, 0, is
                    // still returned.
                    if(buffer.Length != 0)
                    {
                        Marshal.Copy(buffer, 0, destination, buffer.Length);
                    }
                }
                catch(Exception)
                {
                    return (int)Errors.Error;
                }
                return buffer.Length;
            }
            /// <summary>
            /// Answers native seek requests by moving BaseStream.Position according to whence and
            /// returning the new position. Returns Error for an unknown whence, a target beyond
            /// Int32.MaxValue, or a stream that rejects the move.
            /// </summary>
            public static int SeekCallback(IntPtr fileDescriptor, int offset, int whence)
            {
                MpegAudioDecoder @this = (MpegAudioDecoder)((GCHandle)fileDescriptor).Target;
                Stream decoder = @this.BaseStream;
                try
                {
                    switch(whence)
                    {
                    case SEEK_SET:
                        decoder.Position = offset;
                        break;
                    case SEEK_CUR:
                        // The result goes back as an int, so targets past Int32.MaxValue are
                        // refused rather than truncated; position 2,147,483,000 plus an offset of
                        // 1,000, for example, is rejected.
                        if(decoder.Position + offset > Int32.MaxValue)
                        {
                            return (int)Errors.Error;
                        }
                        decoder.Position += offset;
                        break;
                    case SEEK_END:
                        // Same limit for offsets measured from the end; a negative offset moves
                        // back from Length.
                        if(decoder.Length + offset > Int32.MaxValue)
                        {
                            return (int)Errors.Error;
                        }
                        decoder.Position = decoder.Length + offset;
                        break;
                    default:
                        return (int)Errors.Error;
                    }
                }
                catch(Exception)
                {
                    return (int)Errors.Error;
                }
                return (int)decoder.Position;
            }
        }
    }
}
