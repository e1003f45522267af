/*
 * Implements the stream-like surface of the MPEG decoder: a seekable Position and a Read that
 * fills a caller's array with decoded PCM bytes. Both check Opened and Disposed first. Every
 * native call on Mpg123Handle runs inside DecoderLock, so a seek and a read never interleave on
 * the same native handle. Position counts sample frames of Format.BlockAlign bytes. Read advances
 * it by the frames it returns, which keeps it in step with the native decoder's own offset.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace SounDecoder
{
    partial class MpegAudioDecoder : SoundDecoder
    {
        public override long Position
        {
            [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
            get
            {
                if(!Opened)
                {
                    throw new InvalidOperationException();
                }
                if(Disposed)
                {
                    throw new ObjectDisposedException("this");
                }
                return position;
            }
            [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
            set
            {
                if(!Opened)
                {
                    throw new InvalidOperationException();
                }
                if(Disposed)
                {
                    throw new ObjectDisposedException("this");
                }
                // Length itself is a valid position: it is the end of the stream, where Read then
                // returns 0.
                if(value < 0 || value > Length)
                {
                    throw new ArgumentOutOfRangeException();
                }
                lock(DecoderLock)
                {
                    // The native seek takes an int offset, so positions beyond Int32.MaxValue are
                    // reached in steps below.
                    if(value <= Int32.MaxValue)
                    {
                        if(Helper.Seek(Mpg123Handle, (int)value, SEEK_SET) < 0)
                        {
                            throw new InvalidOperationException();
                        }
                    }
                    else
                    {
                        // Seeks absolutely to Int32.MaxValue, then moves forward relatively in
                        // chunks of at most Int32.MaxValue. For value 5,000,000,000: set to
                        // 2,147,483,647, take one relative step to 4,294,967,294, then a final
                        // step of 705,032,706.
                        long offset = Int32.MaxValue;
                        if(Helper.Seek(Mpg123Handle, Int32.MaxValue, SEEK_SET) < 0)
                        {
                            throw new InvalidOperationException();
                        }
                        while(value - offset > Int32.MaxValue)
                        {
                            offset += Int32.MaxValue;
                            if(Helper.Seek(Mpg123Handle, Int32.MaxValue, SEEK_CUR) < 0)
                            {
                                throw new InvalidOperationException();
                            }
                        }
                        if(Helper.Seek(Mpg123Handle, (int)(value - offset), SEEK_CUR) < 0)
                        {
                            throw new InvalidOperationException();
                        }
                    }
                }
                // Reached only when every native seek succeeded; a failed seek throws and leaves
                // the stored position unchanged.
                position = value;
            }
        }

        public override int Read(Array data, int offset, int length)
        {
            if(!Opened)
            {
                throw new InvalidOperationException();
            }
            if(Disposed)
            {
                throw new ObjectDisposedException("this");
            }
            if(data == null)
            {
                throw new ArgumentNullException();
            }
            if(offset < 0 || length < 0)
            {
                throw new ArgumentOutOfRangeException();
            }
            // offset and length are byte counts, not element indexes, and elementSize converts
            // between the two; for example, a short[] of 100 elements holds 200 bytes.
            int elementSize = Marshal.SizeOf(data.GetType().GetElementType());
            if((long)offset + length > data.LongLength * elementSize)
            {
                throw new ArgumentException();
            }
            short blockAlign = Format.BlockAlign;
            // Requests must cover whole frames, so a read never stops inside a sample frame and
            // the frame count at the end divides evenly.
            if(offset % blockAlign != 0 || length % blockAlign != 0)
            {
                throw new ArgumentException();
            }
            // Bytes still left before the end. With BlockAlign 4, Length 1000 and Position 990,
            // remain is 40, so a request for 100 bytes is cut to 40.
            long remain = (Length - Position) * blockAlign;
            if(length > remain)
            {
                length = (int)remain;
            }
            if(length == 0)
            {
                return 0;
            }
            // Pinning stops the array from moving while native code writes into it through a raw
            // address; the finally block frees the handle even when decoding throws.
            GCHandle dataHandle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                lock(DecoderLock)
                {
                    IntPtr mpg123 = Mpg123Handle;
                    int address = offset;
                    int remainSize = length;
                    do
                    {
                        int decodedBytes;
                        // Turns the running byte offset into an element index for the pinned
                        // address. The native call may deliver fewer bytes than asked, so the loop
                        // resumes where it stopped.
                        Helper.Errors result = Helper.Read(mpg123, Marshal.UnsafeAddrOfPinnedArrayElement(data, address / elementSize), remainSize, out decodedBytes);
                        // Done marks the end of the data and is not a failure; any other non-OK
                        // code throws.
                        if((result != Helper.Errors.OK) && (result != Helper.Errors.Done))
                        {
                            throw new InvalidOperationException();
                        }
                        // No progress means the decoder has nothing more to give, so the loop ends
                        // early instead of spinning.
                        if(decodedBytes == 0)
                        {
                            break;
                        }
                        remainSize -= decodedBytes;
                        address += decodedBytes;
                    }
                    while(remainSize > 0);
                    // Drops the unfilled tail, so both the return value and the position update
                    // count only bytes actually written.
                    length -= remainSize;
                }
            }
            finally
            {
                dataHandle.Free();
            }
            position += length / blockAlign;
            return length;
        }
    }
}
