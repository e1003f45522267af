/*
 * Wraps the native FLAC stream decoder behind the SoundDecoder interface; derived classes only
 * pick which native init call to use. Open rewinds the source, creates the native decoder, pins
 * this object in a GCHandle passed as client data, and runs metadata processing, during which
 * MetadataCallback sets Format, Length and the per-channel Buffer arrays. Read pulls whole sample
 * frames through CopyFromBuffer, which asks the decoder for one more frame whenever Buffer is used
 * up. That decode runs WriteCallback, which fills Buffer and resets BufferPosition. The static
 * callbacks reach back into the instance through the handle and serve the decoder's reads, seeks
 * and size queries from BaseStream.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace SounDecoder
{
  public abstract class FlacDecoder : SoundDecoder
  {
    /// <summary>
    /// Serves ReadCallback from BaseStream; closing it in Dispose also closes the underlying
    /// stream, because it is constructed without a leave-open option.
    /// </summary>
    private BinaryReader binaryReader;

    /// <summary>
    /// Sample-frame position reported by Position; advanced by CopyFromBuffer and set by the
    /// Position setter, never read back from the native decoder.
    /// </summary>
    protected long SamplePosition;
    /// <summary>
    /// One Int32 array per channel, each MaxBlockSize long, allocated by MetadataCallback;
    /// WriteCallback copies each decoded frame into these arrays in place.
    /// </summary>
    protected Int32[][] Buffer;
    /// <summary>
    /// Number of valid samples per channel in Buffer, that is, the block size of the last decoded
    /// frame.
    /// </summary>
    protected Int32 BufferLength;
    /// <summary>
    /// Next unread index into each channel array; equal to BufferLength once the current frame has
    /// been fully consumed.
    /// </summary>
    protected Int32 BufferPosition;

    /// <summary>
    /// Native decoder handle, created in Open and set to IntPtr.Zero by Dispose.
    /// </summary>
    protected IntPtr Decoder;
    /// <summary>
    /// Serialises Open, seeks and reads, all of which drive the same native decoder instance.
    /// </summary>
    protected object DecoderLock;
    /// <summary>
    /// Keeps this object reachable and lets each callback recover it from the client-data pointer;
    /// allocated in Open and freed either in Dispose or when Open fails.
    /// </summary>
    protected GCHandle DecoderHandle;
    /// <summary>
    /// Delegates handed to the native decoder are also stored in these fields, so they stay
    /// referenced for as long as native code may call them.
    /// </summary>
    protected Helper.ReadFunction ReadCallback;
    protected Helper.SeekFunction SeekCallback;
    protected Helper.TellFunction TellCallback;
    protected Helper.LengthFunction LengthCallback;
    protected Helper.EofFunction EofCallback;
    protected Helper.WriteFunction WriteCallback;
    protected Helper.MetadataFunction MetadataCallback;
    protected Helper.ErrorFunction ErrorCallback;

    /// <summary>
    /// Implementations call a native init function with the Helper callbacks and the given client
    /// data and return its status; any result other than OK makes Open throw.
    /// </summary>
    protected abstract Helper.StreamDecoderInitStatus InitializeStream( IntPtr decoder, IntPtr clientData );

    protected FlacDecoder( Stream source ) : base( source )
    {
      DecoderLock = new Object(  );
      // Both capabilities are required because the native decoder reads, seeks and queries
      // position and length through the callbacks.
      if ( ! source.CanRead || ! source.CanSeek )
      {
        throw new InvalidDataException(  );
      }
      this.binaryReader = new BinaryReader( BaseStream );
    }


    /// <summary>
    /// Tears down the native decoder only if Open succeeded, since a failed Open has already
    /// released the decoder and the handle.
    /// </summary>
    protected override void Dispose( Boolean disposing )
    {
      if ( Disposed )
      {
        return;
      }

      if ( Opened )
      {
        Helper.Finish( Decoder );
        Helper.Delete( Decoder );
        DecoderHandle.Free(  );
      }

      // Only a managed dispose closes the reader, and with it BaseStream; a finalizer call just
      // drops the reference.
      if ( disposing )
      {
        this.binaryReader.Close(  );
      }
      this.binaryReader = null;
      Decoder = IntPtr.Zero;
      DecoderLock = null;

      base.Dispose( disposing );
    }

    /// <summary>
    /// Repeated calls on an opened decoder return at once. On failure, the nested catch blocks undo
    /// the steps in reverse: the inner one finishes the decoder and clears Opened, the outer one
    /// deletes the decoder and frees the handle, and then the exception propagates.
    /// </summary>
    public override void Open(  )
    {
      lock ( DecoderLock )
      {
        if ( Opened )
        {
          return;
        }
        if ( Disposed )
        {
          throw new ObjectDisposedException( "this" );
        }

        // Metadata parsing must start at the beginning of the source, whatever was read from it
        // before.
        BaseStream.Position = 0;

        if ( ( Decoder = Helper.New(  ) ) == IntPtr.Zero )
        {
          throw new OutOfMemoryException(  );
        }
        // The handle, cast to IntPtr below, is the client data that every callback casts back to
        // this object.
        DecoderHandle = GCHandle.Alloc( this );
        try
        {
          if ( InitializeStream( Decoder, (IntPtr) DecoderHandle )
            != Helper.StreamDecoderInitStatus.OK )
          {
            throw new InvalidDataException(  );
          }

          try
          {
            Opened = true;

            // Runs the decoder through all metadata blocks; MetadataCallback sets Format, Length
            // and Buffer from STREAMINFO. A zero return means processing failed.
            if ( Helper.ProcessUntilEndOfMetadata( Decoder ) == 0 )
            {
              throw new InvalidDataException(  );
            }
            // Zero when no STREAMINFO block arrived or it reported no samples; with Length zero,
            // Read would never return data.
            if ( Length == 0 )
            {
              throw new InvalidDataException(  );
            }

            // CopyFromBuffer converts only 8- and 16-bit samples, so any other depth is rejected
            // here.
            switch ( Format.BitsPerSample )
            {
              case 8:
              case 16:
                break;
              default:
                throw new InvalidDataException(  );
            }
          }
          catch ( Exception )
          {
            Helper.Finish( Decoder );
            Opened = false;
            throw;
          }
        }
        catch ( Exception )
        {
          Helper.Delete( Decoder );
          DecoderHandle.Free(  );
          throw;
        }
      }
    }

    public override Int64 Position
    {
      get
      {
        // Returns the tracked sample-frame index rather than asking the native decoder.
        if ( ! Opened )
        {
          throw new InvalidOperationException(  );
        }
        if ( Disposed )
        {
          throw new ObjectDisposedException( "this" );
        }
        return SamplePosition;
      }
      set
      {
        if ( ! Opened )
        {
          throw new InvalidOperationException(  );
        }
        if ( Disposed )
        {
          throw new ObjectDisposedException( "this" );
        }
        // A value equal to Length is allowed; Read then finds nothing remaining and returns 0.
        if ( value < 0 || value > Length )
        {
          throw new ArgumentOutOfRangeException(  );
        }

        SamplePosition = value;
        lock ( DecoderLock )
        {
          // If the seek fails, the decoder is reset and the seek is tried once more; a second
          // failure throws.
          if ( Helper.SeekAbsolute( Decoder, (UInt64) value ) == 0 )
          {
            if ( Helper.Reset( Decoder ) == 0 )
            {
              throw new InvalidOperationException(  );
            }
            if ( Helper.SeekAbsolute( Decoder, (UInt64) value ) == 0 )
            {
              throw new InvalidOperationException(  );
            }
          }
        }
      }
    }

    /// <summary>
    /// offset and length are byte counts whatever the element type of data, and both must cover
    /// whole sample frames. Returns the number of bytes written, which falls short when the decoder
    /// delivers no more samples.
    /// </summary>
    public override Int32 Read( Array data, Int32 offset, Int32 length )
    {
      if ( ! Opened )
      {
        throw new InvalidOperationException(  );
      }
      if ( Disposed )
      {
        throw new ObjectDisposedException( "this" );
      }
      if ( data == null )
      {
        throw new ArgumentNullException(  );
      }
      if ( offset < 0 || length < 0 )
      {
        throw new ArgumentOutOfRangeException(  );
      }

      Int16 blockAlign = Format.BlockAlign;
      if ( offset % blockAlign != 0 || length % blockAlign != 0 )
      {
        throw new ArgumentException(  );
      }
      // Clamp to the bytes left: with BlockAlign 4, Length 1000 and Position 990, at most 40 bytes
      // are returned.
      Int64 remaining = ( Length - Position ) * blockAlign;
      if ( length > remaining )
      {
        length = (Int32) remaining;
      }
      if ( length == 0 )
      {
        return 0;
      }

      lock ( DecoderLock )
      {
        Int32 position = offset;
        Int32 count = length;
        Int32 elementSize = Marshal.SizeOf( data.GetType(  ).GetElementType(  ) );
        // Each pass copies at most what remains of one decoded frame. For example, with BlockAlign
        // 4, asking for 8192 bytes when 1000 frames remain buffered copies 4000 bytes, then
        // decodes the next frame for the remaining 4192.
        do
        {
          Int32 bytesCopied = blockAlign * CopyFromBuffer( data,
            position, count / blockAlign );
          if ( bytesCopied < 0 )
          {
            throw new InvalidOperationException(  );
          }
          // Zero means the decoder produced no new frame, so the loop stops short.
          if ( bytesCopied == 0 )
          {
            break;
          }

          count -= bytesCopied;
          position += bytesCopied;
        }
        while ( count > 0 );
        // Subtract the part that could not be filled so the caller gets the actual byte count.
        length -= count;
      }

      return length;
    }

    /// <summary>
    /// Copies up to length sample frames from Buffer into data as interleaved samples starting at
    /// byte offset, and returns the number of frames copied. It decodes at most one new frame, and
    /// only when the current one is used up, so a single call never spans two frames.
    /// </summary>
    protected Int32 CopyFromBuffer( Array data, Int32 offset, Int32 length )
    {
      Int32[][] buffer = Buffer;
      Int32 bufferLength = BufferLength;
      Int32 bufferPosition = BufferPosition;

      SoundFormat format = Format;
      Int32 channels = format.Channels;
      Int32 blockAlign = format.BlockAlign;

      // When a frame is decoded, WriteCallback replaces BufferLength and resets BufferPosition, so
      // both are reloaded; if no audio frame arrived they stay equal and length becomes 0.
      if ( bufferPosition == bufferLength )
      {
        if ( Helper.ProcessSingle( Decoder ) == 0 )
        {
          throw new InvalidOperationException(  );
        }
        bufferLength = BufferLength;
        bufferPosition = BufferPosition;
      }
      length = Math.Min( bufferLength - bufferPosition, length );

      switch ( Format.BitsPerSample )
      {
        case 8:
          if ( data.GetType(  ) == typeof( Byte[] ) )
          {
            Byte[] target = (Byte[]) data;
            Int32 index = offset;
            for ( Int32 i = 0; i < length; i++ )
            {
              for ( Int32 c = 0; c < channels; c++ )
              {
                // Frame i, channel c lands at byte offset + BlockAlign*i + c; the Byte cast keeps
                // only the low eight bits, so a sample of -1 is stored as 255.
                target[index + blockAlign * i + c] = (Byte) buffer[c][bufferPosition];
              }
              bufferPosition++;
            }
          }
          else
          {
            // For other array types, the samples are interleaved into a temporary byte array and
            // then block-copied at the byte offset.
            Byte[] source = new Byte[blockAlign * length];
            for ( Int32 i = 0; i < length; i++ )
            {
              for ( Int32 c = 0; c < channels; c++ )
              {
                source[blockAlign * i + c] = (Byte) buffer[c][bufferPosition];
              }
              bufferPosition++;
            }
            // System.Buffer is written out in full because, inside this class, the name Buffer
            // binds to the field.
            System.Buffer.BlockCopy(
              source, 0, data, offset, blockAlign * length );
          }
          break;
        case 16:
          if ( data.GetType(  ) == typeof( Int16[] ) )
          {
            // size counts Int16 values per frame, and the byte offset is halved into an element
            // index: stereo with BlockAlign 4 and offset 8 writes frame i, channel c to element 4
            // + 2i + c.
            Int32 size = blockAlign / 2;
            Int16[] target = (Int16[]) data;
            Int32 index = offset / 2;
            for ( Int32 i = 0; i < length; i++ )
            {
              for ( Int32 c = 0; c < channels; c++ )
              {
                target[index + size * i + c] = (Int16) buffer[c][bufferPosition];
              }
              bufferPosition++;
            }
          }
          else
          {
            // Targets of other types receive the samples as raw bytes in memory order through
            // BlockCopy.
            Int32 size = blockAlign / 2;
            Int16[] source = new Int16[size * length];
            for ( Int32 i = 0; i < length; i++ )
            {
              for ( Int32 c = 0; c < channels; c++ )
              {
                source[size * i + c] = (Int16) buffer[c][bufferPosition];
              }
              bufferPosition++;
            }
            System.Buffer.BlockCopy(
              source, 0, data, offset, blockAlign * length );
          }
          break;
      }
      // Store the consumed position and advance the frame position by the number of frames copied.
      BufferPosition = bufferPosition;
      SamplePosition += length;
      return length;
    }

    /// <summary>
    /// Interop declarations for the native decoder, plus the managed callbacks it invokes with the
    /// client-data handle.
    /// </summary>
    protected static class Helper
    {
      /// <summary>
      /// Sequential layout maps fields by position, so the order and types of these fields must
      /// follow the native structure; only the leading header is declared here.
      /// </summary>
      [StructLayout( LayoutKind.Sequential )]
      public class Frame
      {
        public FrameHeader Header;
      }

      /// <summary>
      /// BlockSize is the number of samples per channel in the frame; WriteCallback checks
      /// SampleRate, BitsPerSample and Channels against Format.
      /// </summary>
      public struct FrameHeader
      {
        public UInt32 BlockSize;
        public UInt32 SampleRate;
        public UInt32 Channels;
        public ChannelAssignment ChannelAssignment;
        public UInt32 BitsPerSample;
        public Int32 NumberType;
        public UInt64 Number;
        public Byte Crc;
      }

      /// <summary>
      /// Implicit values count up from 0 in declaration order and carry the native numeric codes,
      /// so reordering members of these enums changes how native values are read.
      /// </summary>
      public enum ChannelAssignment
      {
        Independent,
        LeftSide,
        RightSide,
        MidSide
      }

      /// <summary>
      /// StreamInfo holds meaningful data only when Type is StreamInfo, the only case
      /// MetadataCallback reads.
      /// </summary>
      [StructLayout( LayoutKind.Sequential )]
      public class StreamMetadata
      {
        public MetadataType Type;
        public Int32 IsLast;
        public UInt32 Length;
        public StreamMetadataStreamInfo StreamInfo;
      }

      public enum MetadataType
      {
        StreamInfo,
        Padding,
        Application,
        SeekTable,
        VorbisComment,
        CueSheet,
        Picture,
        Unknown,
      }

      /// <summary>
      /// MaxBlockSize sizes the Buffer arrays and TotalSamples becomes Length.
      /// </summary>
      public struct StreamMetadataStreamInfo
      {
        public UInt32 MinBlockSize;
        public UInt32 MaxBlockSize;
        public UInt32 MinFrameSize;
        public UInt32 MaxFrameSize;
        public UInt32 SampleRate;
        public UInt32 Channels;
        public UInt32 BitsPerSample;
        public UInt64 TotalSamples;
        /// <summary>
        /// Marshalled as 16 bytes stored inline rather than as a pointer.
        /// </summary>
        [MarshalAs( UnmanagedType.ByValArray, SizeConst = 16 )]
        public Byte[] Md5Sum;
      }

      public enum ErrorStatus
      {
        LostSynchronization,
        BadHeader,
        FrameCRCMismatch,
        UnparseableStream
      }

      /// <summary>
      /// ReadCallback reports EndOfStream when no bytes remain and Abort on any exception.
      /// </summary>
      public enum ReadStatus
      {
        Continue,
        EndOfStream,
        Abort
      }

      /// <summary>
      /// Signatures mirror the native callback types; ref and out parameters marshal as pointers
      /// that the native side reads after the call.
      /// </summary>
      public delegate ReadStatus ReadFunction(
        IntPtr decoder, IntPtr buffer, ref UInt32 bytes, IntPtr clientData );
      public delegate SeekStatus SeekFunction( IntPtr decoder, UInt64 absoluteByteOffset, IntPtr clientData );

      public delegate TellStatus TellFunction( IntPtr decoder, out UInt64 absoluteByteOffset, IntPtr clientData );

      public delegate LengthStatus LengthFunction( IntPtr decoder, ref UInt64 streamLength, IntPtr clientData );

      public delegate Int32 EofFunction( IntPtr decoder, IntPtr clientData );

      public delegate WriteStatus WriteFunction(
        IntPtr decoder, Frame frame, IntPtr buffer, IntPtr clientData );

      public delegate void MetadataFunction(
        IntPtr decoder, StreamMetadata metadata, IntPtr clientData );

      public delegate void ErrorFunction(
        IntPtr decoder, ErrorStatus status, IntPtr clientData );

      public enum StreamDecoderInitStatus
      {
        OK,
        UnsupportedContainer,
        InvalidCallbacks,
        MemoryAllocationError,
        ErrorOpeningFile,
        AlreadyInitialized
      }

      public enum SeekStatus
      {
        OK,
        Error,
        Unsupported
      }

      public enum TellStatus
      {
        OK,
        Error,
        Unsupported
      }

      public enum LengthStatus
      {
        OK,
        Error,
        Unsupported
      }

      public enum WriteStatus
      {
        Continue,
        Abort
      }

      public enum StreamDecoderState
      {
        SearchForMetadata,
        ReadMetadata,
        SearchForFrameSync,
        ReadFrame,
        EndOfStream,
        OggError,
        SeekError,
        Aborted,
        MemoryAllocationError,
        Uninitialized
      }

      /// <summary>
      /// All imports use the cdecl convention; Int32 results act as booleans, where 0 means
      /// failure.
      /// </summary>
      [DllImport( "SDHFLAC.dll", EntryPoint = "FLAC__stream_decoder_new", CallingConvention = CallingConvention.Cdecl )]
      public static extern IntPtr New(  );
      [DllImport( "SDHFLAC.dll", EntryPoint = "FLAC__stream_decoder_delete", CallingConvention = CallingConvention.Cdecl )]
      public static extern void Delete( IntPtr decoder );

      [DllImport( "SDHFLAC.dll", EntryPoint = "FLAC__stream_decoder_init_stream", CallingConvention = CallingConvention.Cdecl )]
      public static extern StreamDecoderInitStatus InitializeStream(
        IntPtr decoder, ReadFunction readCallback, SeekFunction seekCallback,
        TellFunction tellCallback, LengthFunction lengthCallback, EofFunction eofCallback,
        WriteFunction writeCallback, MetadataFunction metadataCallback,
        ErrorFunction errorCallback, IntPtr clientData );
      /// <summary>
      /// Takes the same callbacks as InitializeStream but expects FLAC carried in an Ogg container.
      /// </summary>
      [DllImport( "SDHFLAC.dll", EntryPoint = "FLAC__stream_decoder_init_ogg_stream", CallingConvention = CallingConvention.Cdecl )]
      public static extern StreamDecoderInitStatus InitializeOggStream(
        IntPtr decoder, ReadFunction readCallback, SeekFunction seekCallback,
        TellFunction tellCallback, LengthFunction lengthCallback, EofFunction eofCallback,
        WriteFunction writeCallback, MetadataFunction metadataCallback,
        ErrorFunction errorCallback, IntPtr clientData );

      [DllImport( "SDHFLAC.dll", EntryPoint = "FLAC__stream_decoder_finish", CallingConvention = CallingConvention.Cdecl )]
      public static extern Int32 Finish( IntPtr decoder );
      [DllImport( "SDHFLAC.dll", EntryPoint = "FLAC__stream_decoder_reset", CallingConvention = CallingConvention.Cdecl )]
      public static extern Int32 Reset( IntPtr decoder );

      [DllImport( "SDHFLAC.dll", EntryPoint = "FLAC__stream_decoder_get_state", CallingConvention = CallingConvention.Cdecl )]
      public static extern StreamDecoderState GetState( IntPtr decoder );

      [DllImport( "SDHFLAC.dll", EntryPoint = "FLAC__stream_decoder_get_channels", CallingConvention = CallingConvention.Cdecl )]
      public static extern UInt32 GetChannels( IntPtr decoder );
      [DllImport( "SDHFLAC.dll", EntryPoint = "FLAC__stream_decoder_get_sample_rate", CallingConvention = CallingConvention.Cdecl )]
      public static extern UInt32 GetSampleRate( IntPtr decoder );
      [DllImport( "SDHFLAC.dll", EntryPoint = "FLAC__stream_decoder_get_bits_per_sample", CallingConvention = CallingConvention.Cdecl )]
      public static extern UInt32 GetBitsPerSample( IntPtr decoder );
      [DllImport( "SDHFLAC.dll", EntryPoint = "FLAC__stream_decoder_get_total_samples", CallingConvention = CallingConvention.Cdecl )]
      public static extern UInt32 GetTotalSamples( IntPtr decoder );

      /// <summary>
      /// sampleOffset counts sample frames, in the same units as Position.
      /// </summary>
      [DllImport( "SDHFLAC.dll", EntryPoint = "FLAC__stream_decoder_seek_absolute", CallingConvention = CallingConvention.Cdecl )]
      public static extern Int32 SeekAbsolute( IntPtr decoder, UInt64 sampleOffset );

      [DllImport( "SDHFLAC.dll", EntryPoint = "FLAC__stream_decoder_process_single", CallingConvention = CallingConvention.Cdecl )]
      public static extern Int32 ProcessSingle( IntPtr decoder );
      [DllImport( "SDHFLAC.dll", EntryPoint = "FLAC__stream_decoder_process_until_end_of_metadata", CallingConvention = CallingConvention.Cdecl )]
      public static extern Int32 ProcessUntilEndOfMetadata( IntPtr decoder );


      /// <summary>
      /// Fills the native buffer with up to bytes bytes from binaryReader and writes back how many
      /// were read; a read of zero bytes reports end of stream, and any exception aborts decoding.
      /// </summary>
      public static ReadStatus ReadCallback(
        IntPtr decoder, IntPtr buffer, ref UInt32 bytes, IntPtr clientData )
      {
        Byte[] sh = null;

        // ReadBytes takes an Int32 count, so larger requests cannot be served.
        if ( bytes > Int32.MaxValue )
        {
          return ReadStatus.Abort;
        }
        try
        {
          FlacDecoder flacDecoder = (FlacDecoder) ( (GCHandle) clientData ).Target;
          sh = flacDecoder.binaryReader.ReadBytes( (Int32) bytes );
          if ( sh.Length > 0 )
          {
            Marshal.Copy( sh, 0, buffer, sh.Length );
          }
        }
        catch ( Exception )
        {
          return ReadStatus.Abort;
        }

        // sh is non-null here, because every path that leaves it null has already returned Abort.
        bytes = (UInt32) sh.Length;

        return sh.Length == 0 ? ReadStatus.EndOfStream : ReadStatus.Continue;
      }

      public static SeekStatus SeekCallback(
        IntPtr decoder, UInt64 absoluteByteOffset, IntPtr clientData )
      {
        FlacDecoder flacDecoder = (FlacDecoder) ( (GCHandle) clientData ).Target;
        // Offsets above Int64.MaxValue cannot be expressed as a stream position.
        if ( absoluteByteOffset > Int64.MaxValue )
        {
          return SeekStatus.Error;
        }

        try
        {
          flacDecoder.BaseStream.Position = (Int64) absoluteByteOffset;
        }
        catch ( Exception )
        {
          return SeekStatus.Error;
        }

        return SeekStatus.OK;
      }

      /// <summary>
      /// The out parameter must be assigned even on failure, hence the 0 in the catch.
      /// </summary>
      public static TellStatus TellCallback(
        IntPtr decoder, out UInt64 absoluteByteOffset, IntPtr clientData )
      {
        FlacDecoder flacDecoder = (FlacDecoder) ( (GCHandle) clientData ).Target;
        try
        {
          absoluteByteOffset = (UInt64) flacDecoder.BaseStream.Position;
        }
        catch ( Exception )
        {
          absoluteByteOffset = 0;
          return TellStatus.Error;
        }

        return TellStatus.OK;
      }

      /// <summary>
      /// Reports BaseStream.Length; any exception becomes Error.
      /// </summary>
      public static LengthStatus LengthCallback(
        IntPtr decoder, ref UInt64 streamLength, IntPtr clientData )
      {
        FlacDecoder flacDecoder = (FlacDecoder) ( (GCHandle) clientData ).Target;
        try
        {
          streamLength = (UInt64) flacDecoder.BaseStream.Length;
        }
        catch ( Exception )
        {
          return LengthStatus.Error;
        }

        return LengthStatus.OK;
      }

      /// <summary>
      /// Returns 1 once the stream position reaches or passes the end, and 0 before that.
      /// </summary>
      public static Int32 EofCallback( IntPtr decoder, IntPtr clientData )
      {
        FlacDecoder flacDecoder = (FlacDecoder) ( (GCHandle) clientData ).Target;

        return ( flacDecoder.BaseStream.Position < flacDecoder.BaseStream.Length ) ? 0 : 1;
      }

      /// <summary>
      /// Copies one decoded frame into Buffer after checking that it matches Format and fits the
      /// arrays from MetadataCallback; any mismatch or exception returns Abort, which stops
      /// decoding.
      /// </summary>
      public static WriteStatus WriteCallback(
        IntPtr decoder, Frame frame, IntPtr buffer, IntPtr clientData )
      {
        FlacDecoder flacDecoder = (FlacDecoder) ( (GCHandle) clientData ).Target;
        SoundFormat format;
        Int32 blockSize;
        Int32 nChannels;
        try
        {
          format = flacDecoder.Format;

          blockSize = (Int32) frame.Header.BlockSize;
          nChannels = (Int32) frame.Header.Channels;

          // A frame may carry fewer channels than STREAMINFO declared, but never more.
          if ( frame.Header.SampleRate != format.SamplesPerSecond
            || frame.Header.BitsPerSample != format.BitsPerSample
            || frame.Header.Channels > format.Channels )
          {
            return WriteStatus.Abort;
          }

          Int32[][] buffers = flacDecoder.Buffer;
          if ( buffers == null || buffers.Length < format.Channels )
          {
            return WriteStatus.Abort;
          }
          for ( Int32 c = 0; c < format.Channels; c++ )
          {
            if ( buffers[c] == null || frame.Header.BlockSize > (UInt32) buffers[c].Length )
            {
              return WriteStatus.Abort;
            }
          }

          // A new frame replaces whatever was left unread, and CopyFromBuffer resumes at index 0.
          flacDecoder.BufferLength = blockSize;
          flacDecoder.BufferPosition = 0;
          for ( Int32 c = 0; c < nChannels; c++ )
          {
            // buffer points to an array of per-channel pointers. Channel c's pointer sits at c
            // times the pointer size, for example byte 8 for channel 1 in a 64-bit process, and
            // each pointer leads to blockSize Int32 samples.
            IntPtr ptr = Marshal.ReadIntPtr(
              buffer, Marshal.SizeOf( typeof( IntPtr ) ) * c );
            Marshal.Copy( ptr, flacDecoder.Buffer[c], 0, blockSize );
          }
          // Channels missing from the frame are zeroed up to blockSize, so CopyFromBuffer emits
          // silence for them.
          for ( Int32 c = nChannels; c < flacDecoder.Format.Channels; c++ )
          {
            for ( Int32 i = 0; i < blockSize; i++ )
            {
              flacDecoder.Buffer[c][i] = 0;
            }
          }
        }
        catch ( Exception )
        {
          return WriteStatus.Abort;
        }

        return WriteStatus.Continue;
      }

      /// <summary>
      /// Only STREAMINFO is used: it fixes Format and Length and allocates one MaxBlockSize array
      /// per channel, for example two 4096-sample arrays for a stereo stream whose maximum block is
      /// 4096.
      /// </summary>
      public static void MetadataCallback(
        IntPtr decoder, StreamMetadata metadata, IntPtr clientData )
      {
        FlacDecoder flacDecoder = (FlacDecoder) ( (GCHandle) clientData ).Target;

        if ( metadata.Type != MetadataType.StreamInfo )
        {
          return;
        }

        SoundFormat format = default( SoundFormat );

        Int32 channels = (Int32) metadata.StreamInfo.Channels;
        format.Channels = (Int16) channels;
        format.SamplesPerSecond = (Int32) metadata.StreamInfo.SampleRate;
        format.BitsPerSample = (Int16) metadata.StreamInfo.BitsPerSample;
        flacDecoder.Format = format;

        // Length is an Int64, so larger sample counts are rejected.
        if ( metadata.StreamInfo.TotalSamples > Int64.MaxValue )
        {
          throw new InvalidDataException(  );
        }
        flacDecoder.Length = (Int64) metadata.StreamInfo.TotalSamples;

        flacDecoder.Buffer = new Int32[channels][];
        for ( Int32 c = 0; c < channels; c++ )
        {
          flacDecoder.Buffer[c] = new Int32[metadata.StreamInfo.MaxBlockSize];
        }
      }

      /// <summary>
      /// Reported decode errors are ignored here; failures reach callers only through the results
      /// of ProcessUntilEndOfMetadata, ProcessSingle and SeekAbsolute, which Open, CopyFromBuffer
      /// and Position check.
      /// </summary>
      public static void ErrorCallback(
        IntPtr decoder, ErrorStatus status, IntPtr clientData )
      {
      }
    }
  }
}
