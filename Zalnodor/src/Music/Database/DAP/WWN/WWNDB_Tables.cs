using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Zalnodor.Music.Database.DAP.WWN
{
	/// <summary>
	/// String table: DWORD byte size (itself included), then the entries; each entry is a WORD count
	/// of UTF-16 units with the terminating null, then those units. The first entry is the shared
	/// empty string (STRING.Empty).
	/// </summary>
	public class WWNDB_StringTable
	{
		private readonly MemoryStream _entries = new MemoryStream();
		private readonly Dictionary<String, STRING> _shared = new Dictionary<String, STRING>();

		public WWNDB_StringTable()
		{
			_shared.Add(String.Empty, append(String.Empty));
		}

		/// <summary>
		/// Returns the entry for str, shared with every other Create of the same text.
		/// </summary>
		public STRING Create(String str)
		{
			if (String.IsNullOrEmpty(str))
			{
				return STRING.Empty;
			}
			STRING entry;
			if (!_shared.TryGetValue(str, out entry))
			{
				entry = append(str);
				_shared.Add(str, entry);
			}
			return entry;
		}

		/// <summary>
		/// Returns a new entry of its own, never shared, even for text already in the table.
		/// </summary>
		public STRING CreatePrivateString(String str)
		{
			return append(str ?? String.Empty);
		}

		private STRING append(String str)
		{
			STRING entry = new STRING((UInt32)_entries.Length);
			Byte[] bytes = Encoding.Unicode.GetBytes(str + "\0");
			_entries.Write(BitConverter.GetBytes((UInt16)(bytes.Length / 2)), 0, 2);
			_entries.Write(bytes, 0, bytes.Length);
			return entry;
		}

		public UInt32 OwnSize
		{
			get { return 4 + (UInt32)_entries.Length; }
		}

		public void Write(Stream stream)
		{
			Tools.WriteBytes(stream, BitConverter.GetBytes(OwnSize));
			Tools.WriteBytes(stream, _entries.ToArray());
		}
	}

	/// <summary>
	/// A table of lists: DWORD byte size (itself included), then the lists; each list is a DWORD
	/// count and that many DWORD values. A list is referred to by its offset from the first list.
	/// </summary>
	public abstract class WWNDB_ListTable
	{
		private readonly MemoryStream _lists = new MemoryStream();

		protected UInt32 Append(ICollection<UInt32> values)
		{
			UInt32 offset = (UInt32)_lists.Length;
			_lists.Write(BitConverter.GetBytes((UInt32)values.Count), 0, 4);
			foreach (UInt32 value in values)
			{
				_lists.Write(BitConverter.GetBytes(value), 0, 4);
			}
			return offset;
		}

		public UInt32 OwnSize
		{
			get { return 4 + (UInt32)_lists.Length; }
		}

		public void Write(Stream stream)
		{
			Tools.WriteBytes(stream, BitConverter.GetBytes(OwnSize));
			Tools.WriteBytes(stream, _lists.ToArray());
		}
	}

	/// <summary>
	/// Lists of STRINGs (styles, tones, themes...).
	/// </summary>
	public class WWNDB_StringListTable : WWNDB_ListTable
	{
	}

	/// <summary>
	/// Track ID lists of the albums.
	/// </summary>
	public class WWNDB_AlbumTracksTable : WWNDB_ListTable
	{
		public ALBUM_TRACKS Create(IList<STRING> trackIds)
		{
			List<UInt32> values = new List<UInt32>();
			foreach (STRING id in trackIds)
			{
				values.Add(id.Offset);
			}
			return new ALBUM_TRACKS(Append(values));
		}
	}

	/// <summary>
	/// Index lists (the first track of each medium of an album).
	/// </summary>
	public class WWNDB_TrackIndicesTable : WWNDB_ListTable
	{
		public TRACK_INDICES Create(IList<UInt32> indices)
		{
			return new TRACK_INDICES(Append(new List<UInt32>(indices)));
		}
	}

	/// <summary>
	/// Credit lists of the albums.
	/// </summary>
	public class WWNDB_CreaditsTable : WWNDB_ListTable
	{
	}

	/// <summary>
	/// Track number lists of the playlists; each number is the track's row in the SOLBETOR track
	/// table.
	/// </summary>
	public class WWNDB_SOLBETORPlaylistTrackTable : WWNDB_ListTable
	{
		public SOLBETOR_PLAYLIST_TRACKS Create(IList<UInt16> tracks)
		{
			List<UInt32> values = new List<UInt32>();
			foreach (UInt16 track in tracks)
			{
				values.Add(track);
			}
			return new SOLBETOR_PLAYLIST_TRACKS(Append(values));
		}
	}

	/// <summary>
	/// A table of fixed records: DWORD byte size (itself included), WORD record size, WORD record
	/// count, the records.
	/// </summary>
	public class WWNDB_LassoList<T> where T : struct
	{
		private readonly List<T> _items = new List<T>();

		public void Add(T item)
		{
			_items.Add(item);
		}

		public UInt32 OwnSize
		{
			get { return 8 + (UInt32)(Marshal.SizeOf(typeof(T)) * _items.Count); }
		}

		public void Write(Stream stream)
		{
			Tools.WriteBytes(stream, BitConverter.GetBytes(OwnSize));
			Tools.WriteBytes(stream, BitConverter.GetBytes((UInt16)Marshal.SizeOf(typeof(T))));
			Tools.WriteBytes(stream, BitConverter.GetBytes((UInt16)_items.Count));
			foreach (T item in _items)
			{
				Tools.WriteAny(stream, item);
			}
		}
	}

	/// <summary>
	/// The target's own data: DWORD byte size (8), the serial number string.
	/// </summary>
	public class WWNDB_TargetInfo
	{
		public STRING SerialNumber;

		public void Write(Stream stream)
		{
			Tools.WriteBytes(stream, BitConverter.GetBytes((UInt32)8));
			Tools.WriteAny(stream, SerialNumber);
		}
	}
}
