using System;
using System.IO;
namespace Zalnodor.Utility
{
	/// <summary>
	/// 指定した範囲に参照を制限できるStream
	/// </summary>
	public class LimitedStream : ProxyStream
	{
		/// <summary>
		/// Bounds in the underlying stream; posEnd starts at the stream's full length.
		/// </summary>
		public long posStart;
		public long posEnd;

		public LimitedStream( Stream stream ) : base( stream )
		{
			posStart = 0;
			posEnd = _baseStream.Length;
		}
		/// <summary>
		/// Reads stop at posEnd: count is cut to the bytes left in range, and 0 is returned once
		/// the end is reached.
		/// </summary>
		public override int Read(byte[] buffer, int offset, int count)
		{
			if (posEnd <= base.Position)
			{
				return 0;
			}
			int nSize = Math.Min(count, (int)(posEnd - base.Position));
			return base.Read(buffer, offset, nSize);
		}
		public override int ReadByte()
		{
			if(posEnd <= base.Position)
			{
				return -1;
			}
			return base.ReadByte();
		}

		protected void SetRange(long posStart, long posEnd)
		{
			this.posStart = posStart;
			this.posEnd = posEnd;
		}
		/// <summary>
		/// Begin and End offsets are moved into the limited range and taken from the start of the
		/// base stream; Current is passed through unchanged.
		/// </summary>
		public override long Seek(long offset, SeekOrigin origin)
		{
			switch (origin)
			{
			case SeekOrigin.Begin:	offset += posStart; break;
			case SeekOrigin.End:	offset += posEnd;	origin = SeekOrigin.Begin;	break;
			}
			return base.Seek(offset, origin);
		}
		/// <summary>
		/// Position is relative to posStart, so 0 is the first byte of the range.
		/// </summary>
		public override long Position
		{
			get
			{
				return base.Position - posStart;
			}
			set
			{
				base.Position = posStart + value;
			}
		}
	}
}
