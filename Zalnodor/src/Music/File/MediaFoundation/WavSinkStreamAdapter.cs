/*
 * Presents a .NET Stream as a Media Foundation byte stream for a WAV sink to write into.
 * Synchronous calls check the closed flag and then forward to the wrapped stream, while every
 * asynchronous call throws. Seek never moves the wrapped stream; it only records the requested
 * offset. Write drops data while that offset is zero and otherwise writes at the wrapped stream's
 * own position. After a write raises IOException, later writes are skipped but still report every
 * byte as written.
 */
using Zalnodor.Utility;
using Zalnodor.Utility.MediaFoundation;
using System;
using System.Collections.Generic;
using System.IO;

namespace Zalnodor.Music.File.MediaFoundation
{
  internal class WavSinkStreamAdapter : IMFByteStream
  {
    private Stream _wrStream;
    private bool _bClose;
    private ulong _startPosition;
    /// <summary>
    /// Set by the first failed write and never cleared.
    /// </summary>
    private bool _bPipeBroken;
    private TraceObject _trace;

    public WavSinkStreamAdapter(Stream wrStream)
    {
      this._trace = new TraceObject("WavSink", false);
      this._wrStream = wrStream;
    }

    public uint GetCapabilities()
    {
      using (this._trace.AutoTrace())
      {
        if (this._bClose)
          throw new InvalidOperationException("Stream was closed.");
        return 6;
      }
    }

    public ulong Length
    {
      get
      {
        using (this._trace.AutoTrace())
        {
          if (this._bClose)
            throw new InvalidOperationException("Stream was closed.");
          return (ulong) this._wrStream.Length;
        }
      }
      set
      {
        using (this._trace.AutoTrace())
        {
          if (this._bClose)
            throw new InvalidOperationException("Stream was closed.");
          this._wrStream.SetLength((long) value);
        }
      }
    }

    public ulong CurrentPosition
    {
      get
      {
        using (this._trace.AutoTrace())
        {
          if (this._bClose)
            throw new InvalidOperationException("Stream was closed.");
          // Reads the wrapped stream's real position, which Seek and the setter below do not
          // change.
          return (ulong) this._wrStream.Position;
        }
      }
      set
      {
        using (this._trace.AutoTrace())
        {
          if (this._bClose)
            throw new InvalidOperationException("Stream was closed.");
          // Goes through Seek, so the value is only recorded as the start offset.
          this.Seek(MF.BYTESTREAM_SEEK_ORIGIN.msoBegin, (long) value, 0U);
        }
      }
    }

    /// <summary>
    /// Reports end of stream only once the adapter has been closed, not when reading reaches the
    /// end of the data.
    /// </summary>
    public bool IsEndOfStream()
    {
      using (this._trace.AutoTrace())
        return this._bClose;
    }

    public uint Read(byte[] pb, uint cb)
    {
      using (this._trace.AutoTrace())
      {
        if (this._bClose)
          throw new InvalidOperationException("Stream was closed.");
        return (uint) this._wrStream.Read(pb, 0, (int) cb);
      }
    }

    public void BeginRead(byte[] pb, uint cb, IMFAsyncCallback pCallback, object punkState)
    {
      using (this._trace.AutoTrace())
        throw new InvalidOperationException("Not supported.");
    }

    public uint EndRead(IMFAsyncResult pResult)
    {
      using (this._trace.AutoTrace())
        throw new InvalidOperationException("Not supported.");
    }

    public uint Write(byte[] pb, uint cb)
    {
      using (this._trace.AutoTrace())
      {
        if (this._bClose)
          throw new InvalidOperationException("Stream was closed.");
        // For example, a 44-byte write made before any Seek, or after Seek to 0, reports 44 but
        // writes nothing.
        if ((long) this._startPosition == 0L)
          return cb;
        if (!this._bPipeBroken)
        {
          try
          {
            this._wrStream.Write(pb, 0, (int) cb);
          }
          catch (IOException)
          {
            // The failure is swallowed and the caller still receives cb, so the sink keeps writing
            // without error.
            this._bPipeBroken = true;
          }
        }
        return cb;
      }
    }

    public void BeginWrite(byte[] pb, uint cb, IMFAsyncCallback pCallback, object punkState)
    {
      using (this._trace.AutoTrace())
        throw new InvalidOperationException("Not supported.");
    }

    public uint EndWrite(IMFAsyncResult pResult)
    {
      using (this._trace.AutoTrace())
        throw new InvalidOperationException("Not supported.");
    }

    public ulong Seek(MF.BYTESTREAM_SEEK_ORIGIN origin, long llSeekOffset, uint dwSeekFlags)
    {
      using (this._trace.AutoTrace())
      {
        if (this._bClose)
          throw new InvalidOperationException("Stream was closed.");
        // Only begin and current origins are accepted, and any other origin throws. The offset is
        // stored as given for either origin.
        Dictionary<MF.BYTESTREAM_SEEK_ORIGIN, SeekOrigin> dictionary = new Dictionary<MF.BYTESTREAM_SEEK_ORIGIN, SeekOrigin>()
        {
          {
            MF.BYTESTREAM_SEEK_ORIGIN.msoBegin,
            SeekOrigin.Begin
          },
          {
            MF.BYTESTREAM_SEEK_ORIGIN.msoCurrent,
            SeekOrigin.Current
          }
        };
        if (!dictionary.ContainsKey(origin))
          throw new ArgumentException("Unknown SeekOrigin Value");
        this._startPosition = (ulong) llSeekOffset;
        return this._startPosition;
      }
    }

    public void Flush()
    {
      using (this._trace.AutoTrace())
      {
        if (this._bClose)
          throw new InvalidOperationException("Stream was closed.");
        this._wrStream.Flush();
      }
    }

    public void Close()
    {
      using (this._trace.AutoTrace())
      {
        // The flag is set first, so later calls fail with the closed error rather than touching
        // the closed stream.
        this._bClose = true;
        this._wrStream.Close();
      }
    }
  }
}
