using System;
using System.IO;
namespace Zalnodor.Utility
{
	public static class StreamUtility
	{
		private const int C_BUFFERSIZE						= 4096;
		/// <summary>
		/// Copy Data from inStream to outStream.
		/// </summary>
		public static void	Copy( Stream inStream, Stream outStream )
		{
			byte[] data = new byte[C_BUFFERSIZE];
			int nLength;
			do
			{
				nLength = inStream.Read( data, 0, data.Length );
				if( 0 < nLength )
				{
					outStream.Write( data, 0, nLength );
				}
			} while( 0 < nLength );
		}

		/// <summary>
		/// Copy Data within ioStream.
		/// </summary>
		public static void CopySelf( Stream ioStream, long posFrom, long size, long posTo )
		{
			// check arguments.
			if( posFrom < 0 || posTo < 0 || size < 0 )
			{
				throw new ArgumentException();
			}

			// trivial case
			if( posFrom == posTo || size == 0 )
			{
				return;
			}

			// normal case
			if( posFrom < posTo )
			{
				// copy up.
				copyUp( ioStream, posFrom, size, posTo );
			}
			else
			{
				// copy down.
				copyDown( ioStream, posFrom, size, posTo );
			}
		}
		/// <summary>
		/// Copies from the top block down so source bytes are read before the overlapping target
		/// overwrites them. Example: 10000 bytes copy as blocks of 4096, 4096, then 1808.
		/// </summary>
		private static void copyUp( Stream ioStream, long posFrom, long size, long posTo )
		{
			// posFrom <= posTo
			if( posTo < posFrom )
			{
				throw new ArgumentException();
			}

			byte[] buffer = new byte[C_BUFFERSIZE];
			long from = posFrom + size;
			long to = posTo + size;
			long restSize = size;

			while( 0 < restSize )
			{
				int procSize = (int)Math.Min( buffer.Length, restSize );
				from -= procSize;
				to -= procSize;
				ioStream.Position = from;
				int red = ioStream.Read( buffer, 0, procSize );
				// A short read means the source range runs past the end of the stream.
				if( red < procSize )
				{
					throw new EndOfStreamException();
				}
				ioStream.Position = to;
				ioStream.Write( buffer, 0, red );
				restSize -= red;
			}
			ioStream.Flush();
		}
		/// <summary>
		/// Copies from the first block upward; since the target lies below the source, each block
		/// is read before it can be overwritten.
		/// </summary>
		private static void copyDown( Stream ioStream, long posFrom, long size, long posTo)
		{
			// posFrom >= posTo
			if( posFrom < posTo )
			{
				throw new ArgumentException();
			}
			byte[] buffer = new byte[C_BUFFERSIZE];
			long from = posFrom;
			long to = posTo;
			long restSize = size;

			while( 0 < restSize )
			{
				int procSize = (int)Math.Min( buffer.Length, restSize );
				ioStream.Position = from;
				int read = ioStream.Read( buffer, 0, procSize );
				if( read < procSize )
				{
					throw new EndOfStreamException();
				}
				ioStream.Position = to;
				ioStream.Write( buffer, 0, read );

				restSize -= read;
				from += read;
				to += read;
			}
			ioStream.Flush();
		}

		/// <summary>
		/// Insert a new data with size after pos.
		/// </summary>
		public static void Insert( Stream ioStream, long pos, long size )
		{
			// determine the size of moved data.
			long moveSize = ioStream.Length - pos;

			// expand the capacety of stream.
			ioStream.SetLength( ioStream.Length + size );

			// copy old data
			CopySelf( ioStream, pos, moveSize, pos + size );
		}

		/// <summary>
		/// Delete the data from pos to pos + size
		/// </summary>
		public static void Delete( Stream ioStream, long pos, long size )
		{
			// determine the range which will be restored.
			long restoreStart = pos;
			long restoreEnd = pos + size;

			// size of data which will be restored
			long restoreSize = ioStream.Length - restoreEnd;

			// copy old data.
			CopySelf( ioStream, restoreEnd, restoreSize, restoreStart );

			// shrink the capacety.
			ioStream.SetLength( ioStream.Length - size );
		}
	}
}
