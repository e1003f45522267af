/*
 * Lets a native libFLAC metadata chain read and rewrite a FLAC file's metadata through managed
 * FileStreams. initialize creates the chain and has libFLAC read it through the Read, Seek, Tell
 * and Eof callbacks. writeChainToFile, which requires a chain from initialize, writes the metadata
 * back either in place or through a temporary file that is copied over the original. The callbacks
 * act on the shared _stream field (WriteTemporary on _tempStream), which each using block
 * reassigns, so they only work during those blocks. Failures are rethrown as MusicFileException,
 * and disposing deletes the chain.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Zalnodor.Utility;

namespace Zalnodor.Music.File
{
    internal class NativeFlacMetaChain : IDisposable
    {
        /// <summary>
        /// Stays zero until initialize creates the chain; writeChainToFile refuses to run while it
        /// is zero.
        /// </summary>
        private IntPtr _chain = IntPtr.Zero;

        private string _path;

        /// <summary>
        /// Set by each using block and disposed at its end.
        /// </summary>
        private Stream _stream;

        private Stream _tempStream;

        public IntPtr Chain
        {
            get
            {
                return _chain;
            }
        }

        public NativeFlacMetaChain(string path)
        {
            _path = path;
        }

        /// <summary>
        /// The file is open only while libFLAC reads it into the chain. Any failure, including
        /// chain creation returning zero, is rethrown as MusicFileException.
        /// </summary>
        public void initialize()
        {
            try
            {
                LibFlacBridge.FLAC__IOCallbacks fLAC__IOCallbacks = default(LibFlacBridge.FLAC__IOCallbacks);
                using (_stream = new FileStream(_path, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    _chain = LibFlacBridge.FLAC__metadata_chain_new();
                    if (_chain == IntPtr.Zero)
                    {
                        throw new OutOfMemoryException("FLAC__metadata_chain_new");
                    }
                    fLAC__IOCallbacks.read = Read;
                    fLAC__IOCallbacks.write = Write;
                    fLAC__IOCallbacks.seek = Seek;
                    fLAC__IOCallbacks.tell = Tell;
                    fLAC__IOCallbacks.eof = Eof;
                    fLAC__IOCallbacks.close = Close;
                    if (!LibFlacBridge.IsSuccess(LibFlacBridge.FLAC__metadata_chain_read_with_callbacks(_chain, IntPtr.Zero, fLAC__IOCallbacks)))
                    {
                        // The chain's status code becomes the exception's HResult.
                        throw new IOException("FLAC__metadata_chain_read_with_callbacks", (int)LibFlacBridge.FLAC__metadata_chain_status(_chain));
                    }
                }
            }
            catch (Exception ex)
            {
                throw createException(ex);
            }
        }

        private Types.MusicFileException createException(Exception e)
        {
            // Wraps the cause with the file path, the FLAC internal error kind and this class's
            // type name.
            return new Types.MusicFileException(_path, Zalnodor.Music.Types.MusicFileException.ErrorType.FLAC_InternalError, GetType().ToString(), e);
        }

        /// <summary>
        /// Explicit implementation, so it is reached through IDisposable or a using statement.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (_chain != IntPtr.Zero)
            {
                LibFlacBridge.FLAC__metadata_chain_delete(_chain);
            }
        }

        /// <summary>
        /// fread-style callback that returns whole items read, not bytes. With size 1, nmemb 4096
        /// and only 1000 bytes left, it returns 1000.
        /// </summary>
        private UIntPtr Read(IntPtr ptr, UIntPtr size, UIntPtr nmemb, IntPtr dummy)
        {
            uint num = size.ToUInt32() * nmemb.ToUInt32();
            if (num == 0)
            {
                return new UIntPtr(0u);
            }
            byte[] array = new byte[num];
            int num2 = _stream.Read(array, 0, (int)num);
            Marshal.Copy(array, 0, ptr, (int)num);
            return new UIntPtr((uint)num2 / size.ToUInt32());
        }

        private UIntPtr Write(IntPtr ptr, UIntPtr size, UIntPtr nmemb, IntPtr dummy)
        {
            return write(_stream, ptr, size, nmemb);
        }

        private UIntPtr WriteTemporary(IntPtr ptr, UIntPtr size, UIntPtr nmemb, IntPtr dummy)
        {
            return write(_tempStream, ptr, size, nmemb);
        }

        /// <summary>
        /// Stream.Write either writes everything or throws, so nmemb, the full item count, is
        /// returned. Zero-length requests return 0 without touching the stream.
        /// </summary>
        private UIntPtr write(Stream stream, IntPtr ptr, UIntPtr size, UIntPtr nmemb)
        {
            uint num = size.ToUInt32() * nmemb.ToUInt32();
            if (num == 0)
            {
                return new UIntPtr(0u);
            }
            byte[] array = new byte[num];
            Marshal.Copy(ptr, array, 0, (int)num);
            stream.Write(array, 0, (int)num);
            return nmemb;
        }

        /// <summary>
        /// fseek-style callback: whence 0, 1 and 2 seek from the start, from the current position
        /// and from the end, with the target clamped to [0, Length]. For position 100, offset -150
        /// and whence 1, the position becomes 0. Any other whence returns -1.
        /// </summary>
        private int Seek(IntPtr dummy, long offset, int whence)
        {
            switch (whence)
            {
            case 0:
                if (offset < 0)
                {
                    _stream.Position = 0L;
                }
                else if (offset > _stream.Length)
                {
                    _stream.Position = _stream.Length;
                }
                else
                {
                    _stream.Position = offset;
                }
                break;
            case 1:
                if (_stream.Position + offset < 0)
                {
                    _stream.Position = 0L;
                }
                else if (_stream.Position + offset > _stream.Length)
                {
                    _stream.Position = _stream.Length;
                }
                else
                {
                    _stream.Position += offset;
                }
                break;
            case 2:
                // The offset is added to Length, as with fseek, so a negative offset moves back
                // from the end.
                if (_stream.Length + offset < 0)
                {
                    _stream.Position = 0L;
                }
                else if (_stream.Length + offset > _stream.Length)
                {
                    _stream.Position = _stream.Length;
                }
                else
                {
                    _stream.Position = _stream.Length + offset;
                }
                break;
            default:
                return -1;
            }
            return 0;
        }

        private long Tell(IntPtr dummy)
        {
            return _stream.Position;
        }

        private int Eof(IntPtr dummy)
        {
            if (_stream.Position < _stream.Length)
            {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Does nothing, because the using blocks own and dispose the streams.
        /// </summary>
        private int Close(IntPtr dummy)
        {
            return 0;
        }

        public void writeChainToFile()
        {
            if (_chain == IntPtr.Zero)
            {
                throw createException(new InvalidOperationException("Invoke NativeFlacMetaChain::writeChainToFile() when not initialized"));
            }
            // libFLAC moves all padding blocks to the end and merges them into one before the
            // write strategy is chosen.
            LibFlacBridge.FLAC__metadata_chain_sort_padding(_chain);
            try
            {
                // The 1 is use_padding. When libFLAC reports that a temporary file is needed, the
                // whole file is rewritten through one.
                if (LibFlacBridge.IsSuccess(LibFlacBridge.FLAC__metadata_chain_check_if_tempfile_needed(_chain, 1)))
                {
                    writeChainViaTemporary();
                }
                else
                {
                    writeChainDirect();
                }
            }
            catch (Exception ex)
            {
                throw createException(ex);
            }
        }

        /// <summary>
        /// text stays null if GetTempFileName never ran, so finally has nothing to delete.
        /// Otherwise the temporary file is deleted whether or not the write and copy succeed.
        /// </summary>
        private void writeChainViaTemporary()
        {
            string text = null;
            try
            {
                LibFlacBridge.FLAC__IOCallbacks fLAC__IOCallbacks = default(LibFlacBridge.FLAC__IOCallbacks);
                LibFlacBridge.FLAC__IOCallbacks fLAC__IOCallbacks2 = default(LibFlacBridge.FLAC__IOCallbacks);
                using (_stream = new FileStream(_path, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // GetTempFileName already creates an empty file, so OpenOrCreate opens that
                    // file.
                    text = Path.GetTempFileName();
                    using (_tempStream = new FileStream(text, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None))
                    {
                        fLAC__IOCallbacks.read = Read;
                        fLAC__IOCallbacks.seek = Seek;
                        fLAC__IOCallbacks.eof = Eof;
                        fLAC__IOCallbacks2.write = WriteTemporary;
                        // The first callback set reads the original file; the second only writes
                        // into the temporary file.
                        if (!LibFlacBridge.IsSuccess(LibFlacBridge.FLAC__metadata_chain_write_with_callbacks_and_tempfile(_chain, 1, IntPtr.Zero, fLAC__IOCallbacks, IntPtr.Zero, fLAC__IOCallbacks2)))
                        {
                            throw new IOException("FLAC__metadata_chain_write_with_callbacks_and_tempfile", (int)LibFlacBridge.FLAC__metadata_chain_status(_chain));
                        }
                    }
                }
                // Runs after both streams are closed, so neither file is still held open when it
                // is overwritten.
                System.IO.File.Copy(text, _path, true);
            }
            finally
            {
                deleteTemporaryFile(text);
            }
        }

        /// <summary>
        /// Used when the new metadata fits in the existing space. The file is opened write-only, so
        /// libFLAC gets only write, seek and eof callbacks.
        /// </summary>
        private void writeChainDirect()
        {
            using (_stream = new FileStream(_path, FileMode.Open, FileAccess.Write, FileShare.None))
            {
                LibFlacBridge.FLAC__IOCallbacks fLAC__IOCallbacks = default(LibFlacBridge.FLAC__IOCallbacks);
                fLAC__IOCallbacks.write = Write;
                fLAC__IOCallbacks.seek = Seek;
                fLAC__IOCallbacks.eof = Eof;
                if (!LibFlacBridge.IsSuccess(LibFlacBridge.FLAC__metadata_chain_write_with_callbacks(_chain, 1, IntPtr.Zero, fLAC__IOCallbacks)))
                {
                    throw new IOException("FLAC__metadata_chain_write_with_callbacks", (int)LibFlacBridge.FLAC__metadata_chain_status(_chain));
                }
            }
        }

        /// <summary>
        /// Deletion failures are logged instead of thrown, so they never replace an exception
        /// already propagating from the write.
        /// </summary>
        private void deleteTemporaryFile(string file)
        {
            if (file != null && System.IO.File.Exists(file))
            {
                try
                {
                    System.IO.File.Delete(file);
                }
                catch (Exception ex)
                {
                    ExceptionLog.Write(ex, "");
                }
            }
        }
    }
}
