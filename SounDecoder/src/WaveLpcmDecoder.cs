/*
 * Decodes uncompressed PCM WAVE data by reading sample bytes straight from the source stream. Open
 * parses the RIFF header and fmt chunk into Format, skips chunks until the data chunk, and records
 * where the sample data begins; Length is the data chunk size in sample frames. Position and Read
 * then work only on BaseStream's byte position relative to that origin, so no separate sample
 * counter is kept.
 */
using System;
using System.IO;
using System.Text;

namespace SounDecoder
{
  public class WaveLpcmDecoder : SoundDecoder
  {
    private BinaryReader binaryReader;
    private object openLock;
    /// <summary>
    /// Byte offset of the first sample frame, fixed by Open.
    /// </summary>
    private Int64 dataOrigin;


    public WaveLpcmDecoder( Stream source ) : base( source )
    {
      if ( ! source.CanRead || ! source.CanSeek )
      {
        throw new InvalidDataException(  );
      }
      this.binaryReader = new BinaryReader( BaseStream );
      this.openLock = new Object(  );
    }

    protected override void Dispose( Boolean disposing )
    {
      if ( Disposed )
      {
        return;
      }

      if ( disposing )
      {
        this.binaryReader.Close(  );
      }
      this.binaryReader = null;

      base.Dispose( disposing );
    }

    /// <summary>
    /// Repeated calls return once Opened is set; malformed or truncated headers throw
    /// InvalidDataException.
    /// </summary>
    public override void Open(  )
    {
      Stream source = BaseStream;
      BinaryReader reader = this.binaryReader;
      Encoding encoding = Encoding.ASCII;

      SoundFormat format = default( SoundFormat );
      lock ( this.openLock )
      {
        if ( Opened )
        {
          return;
        }
        if ( Disposed )
        {
          throw new ObjectDisposedException( "this" );
        }

        source.Position = 0;

        if ( encoding.GetString( reader.ReadBytes( 4 ) ) != "RIFF" )
        {
          throw new InvalidDataException(  );
        }
        reader.ReadUInt32(  );
        if ( encoding.GetString( reader.ReadBytes( 4 ) ) != "WAVE" )
        {
          throw new InvalidDataException(  );
        }

        if ( encoding.GetString( reader.ReadBytes( 4 ) ) != "fmt " )
        {
          throw new InvalidDataException(  );
        }
        UInt32 fmtChunkLength = reader.ReadUInt32(  );
        if ( fmtChunkLength < 16 )
        {
          throw new InvalidDataException(  );
        }
        // Format tag 1 marks integer PCM in the WAVE format; any other encoding is refused.
        if ( reader.ReadInt16(  ) != 1 )
        {
          throw new InvalidDataException(  );
        }
        format.Channels = reader.ReadInt16(  );
        format.SamplesPerSecond = reader.ReadInt32(  );
        // The file's average byte rate and block align are read past; BlockAlign comes from Format
        // instead.
        reader.ReadInt32(  );
        reader.ReadInt16(  );
        format.BitsPerSample = reader.ReadInt16(  );
        // Skip the rest of fmt plus the pad byte that follows an odd-sized chunk: a length of 18
        // skips 2 bytes, and a length of 17 skips 1 + 1.
        source.Position += fmtChunkLength - 16 + ( fmtChunkLength & 1 );

        Format = format;

        try
        {
          // Walk chunk headers until data. At the end of the stream, ReadBytes returns a short
          // array and the following ReadUInt32 throws EndOfStreamException, which is mapped to
          // InvalidDataException.
          while ( encoding.GetString( reader.ReadBytes( 4 ) ) != "data" )
          {
            fmtChunkLength = reader.ReadUInt32(  );
            source.Position += fmtChunkLength + ( fmtChunkLength & 1 );
          }
        }
        catch ( EndOfStreamException )
        {
          throw new InvalidDataException(  );
        }

        // Converts bytes to frames: 176400 bytes with BlockAlign 4 give 44100 frames.
        Length = (Int64) reader.ReadUInt32(  ) / format.BlockAlign;
        this.dataOrigin = source.Position;
        Opened = true;
      }
    }

    public override Int64 Position
    {
      get
      {
        if ( ! Opened )
        {
          throw new InvalidOperationException(  );
        }
        if ( Disposed )
        {
          throw new ObjectDisposedException( "this" );
        }
        // Derived from BaseStream's byte position; a position inside a frame rounds down.
        return ( BaseStream.Position - this.dataOrigin ) / Format.BlockAlign;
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
        if ( value < 0 || value > Length )
        {
          throw new ArgumentOutOfRangeException(  );
        }

        // Frame 100 with BlockAlign 4 seeks to dataOrigin + 400.
        BaseStream.Position = this.dataOrigin + Format.BlockAlign * value;
      }
    }

    /// <summary>
    /// offset and length are byte counts covering whole frames, whatever the element type of data;
    /// the return value is the number of bytes actually read.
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
      Int64 remaining = ( Length - Position ) * blockAlign;
      if ( length > remaining )
      {
        length = (Int32) remaining;
      }
      if ( length == 0 )
      {
        return 0;
      }

      // Byte arrays are filled straight from the stream; other arrays go through a temporary byte
      // array and BlockCopy at the byte offset.
      if ( data.GetType(  ) == typeof( Byte[] ) )
      {
        Byte[] target = (Byte[]) data;
        Int32 position = offset;
        Int32 count = length;
        Int32 bytesCopied;
        do
        {
          // Stream.Read may return fewer bytes than asked, so the loop repeats until count is met
          // or the stream ends.
          bytesCopied = BaseStream.Read( target, position, count );
          if ( bytesCopied == 0 )
          {
            break;
          }
          position += bytesCopied;
          count -= bytesCopied;
        }
        while ( count > 0 );
        length -= count;
      }
      else
      {
        Byte[] source = new Byte[length];

        Int32 position = 0;
        Int32 count = length;
        Int32 bytesCopied;
        do
        {
          bytesCopied = BaseStream.Read( source, position, count );
          if ( bytesCopied == 0 )
          {
            break;
          }
          position += bytesCopied;
          count -= bytesCopied;
        }
        while ( count > 0 );
        // Only the bytes actually read are counted and copied across.
        length -= count;

        Buffer.BlockCopy( source, 0, data, offset, length );
      }
      return length;
    }
  }
}
