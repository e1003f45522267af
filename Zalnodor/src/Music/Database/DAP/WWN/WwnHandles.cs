using System;
using System.Runtime.InteropServices;

namespace Zalnodor.Music.Database.DAP.WWN
{
	/// <summary>
	/// A string of the string table, by the offset of its entry from the first entry. Offset 0 is
	/// the shared empty string every table starts with, so a zeroed record points at "".
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct STRING
	{
		public static readonly STRING Empty = new STRING(0);

		private uint _offset;

		public STRING(uint offset)
		{
			_offset = offset;
		}

		public bool IsEmpty()
		{
			return _offset == 0;
		}

		internal uint Offset
		{
			get { return _offset; }
		}
	}

	/// <summary>
	/// A list of STRINGs in the string list table, by offset.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct STRLIST
	{
		private uint _offset;

		public STRLIST(uint offset)
		{
			_offset = offset;
		}
	}

	/// <summary>
	/// The track ID list of an album in the album tracks table, by offset.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct ALBUM_TRACKS
	{
		private uint _offset;

		public ALBUM_TRACKS(uint offset)
		{
			_offset = offset;
		}
	}

	/// <summary>
	/// A list of track indices in the track indices table, by offset.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct TRACK_INDICES
	{
		private uint _offset;

		public TRACK_INDICES(uint offset)
		{
			_offset = offset;
		}
	}

	/// <summary>
	/// The credit list of an album in the credits table, by offset.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct ALBUM_CREDITS
	{
		private uint _offset;

		public ALBUM_CREDITS(uint offset)
		{
			_offset = offset;
		}
	}

	/// <summary>
	/// The track number list of a playlist in the playlist track table, by offset.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct SOLBETOR_PLAYLIST_TRACKS
	{
		private uint _offset;

		public SOLBETOR_PLAYLIST_TRACKS(uint offset)
		{
			_offset = offset;
		}
	}

	/// <summary>
	/// File header (64 bytes), followed by the table of contents.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct DBHead
	{
		public uint Signature;
		public uint Version;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public UInt16[] ApplicationVersion1;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public UInt16[] ApplicationVersion2;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
		public Byte[] Reserved;
	}
}
