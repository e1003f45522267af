using System;
using System.Runtime.InteropServices;
namespace Zalnodor.Utility
{
	/// <summary>
	/// ネイティブのバイト列と .NET 配列の橋渡し
	/// </summary>
	/// <remarks>
	/// Built from an array, it owns a native copy (PTR) freed on Dispose. Built from a native
	/// pointer, it copies length bytes into BYTES and frees nothing.
	/// </remarks>
	public class M_BYTES : IDisposable
	{
		private IntPtr _ptr;
		private readonly bool _owner;
		private readonly byte[] _bytes;

		public M_BYTES( byte[] bytes )
		{
			_bytes = bytes;
			_ptr = Marshal.AllocHGlobal( Math.Max( bytes.Length, 1 ) );
			Marshal.Copy( bytes, 0, _ptr, bytes.Length );
			_owner = true;
		}

		public M_BYTES( IntPtr ptr, uint length )
		{
			_ptr = ptr;
			_bytes = new byte[ ptr == IntPtr.Zero ? 0 : length ];
			if( _bytes.Length != 0 )
				Marshal.Copy( ptr, _bytes, 0, _bytes.Length );
		}

		public IntPtr PTR { get { return _ptr; } }

		public byte[] BYTES { get { return _bytes; } }

		public void Dispose()
		{
			if( _owner && _ptr != IntPtr.Zero )
				Marshal.FreeHGlobal( _ptr );
			_ptr = IntPtr.Zero;
		}
	}
}
