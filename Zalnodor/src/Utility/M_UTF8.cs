using System;
using System.Runtime.InteropServices;
using System.Text;
namespace Zalnodor.Utility
{
	/// <summary>
	/// ネイティブの UTF-8 文字列と .NET 文字列の橋渡し
	/// </summary>
	/// <remarks>
	/// Built from a string, it owns a null-terminated native copy (PTR) freed on Dispose. Built
	/// from a native pointer, it only reads it and frees nothing.
	/// </remarks>
	public class M_UTF8 : IDisposable
	{
		private IntPtr _ptr;
		private readonly bool _owner;
		private readonly string _str;

		public M_UTF8( string str )
		{
			_str = str;
			byte[] bytes = Encoding.UTF8.GetBytes( str );
			_ptr = Marshal.AllocHGlobal( bytes.Length + 1 );
			Marshal.Copy( bytes, 0, _ptr, bytes.Length );
			Marshal.WriteByte( _ptr, bytes.Length, 0 );
			_owner = true;
		}

		/// <summary>A null-terminated native string; a null pointer reads as empty.</summary>
		public M_UTF8( IntPtr ptr )
		{
			_ptr = ptr;
			int length = 0;
			if( ptr != IntPtr.Zero )
			{
				while( Marshal.ReadByte( ptr, length ) != 0 )
					length++;
			}
			_str = decode( ptr, length );
		}

		/// <summary>A native string of length bytes, not necessarily null-terminated.</summary>
		public M_UTF8( IntPtr ptr, uint length )
		{
			_ptr = ptr;
			_str = decode( ptr, (int)length );
		}

		private static string decode( IntPtr ptr, int length )
		{
			if( ptr == IntPtr.Zero || length == 0 )
				return string.Empty;
			byte[] bytes = new byte[length];
			Marshal.Copy( ptr, bytes, 0, length );
			return Encoding.UTF8.GetString( bytes );
		}

		public IntPtr PTR { get { return _ptr; } }

		public string STR { get { return _str; } }

		public void Dispose()
		{
			if( _owner && _ptr != IntPtr.Zero )
				Marshal.FreeHGlobal( _ptr );
			_ptr = IntPtr.Zero;
		}
	}
}
