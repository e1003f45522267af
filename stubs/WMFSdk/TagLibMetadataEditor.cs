// Stand-in for the Windows Media Format SDK metadata editor (WMCreateEditor in wmvcore.dll:
// IWMMetadataEditor with IWMHeaderInfo3 on the same object). It reads and writes the real tags
// of mp3/wma/wmv files through TagLib# and shows them under the SDK attribute names
// ("Title", "Author", "WM/AlbumTitle", "WM/Picture", "Duration", ...).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Yeti.WMFSdk
{
	internal class TagLibMetadataEditor : IWMMetadataEditor, IWMHeaderInfo3
	{
		private static readonly string[] TextNames = {
			"Title", "Author", "WM/AlbumArtist", "WM/AlbumTitle", "WM/Genre", "WM/Year",
			"WM/Composer", "WM/Conductor", "Description", "WM/Publisher", "WM/Writer" };
		private const string TrackNumber = "WM/TrackNumber";

		private class Attr
		{
			public string Name;
			public WMT_ATTR_DATATYPE Type;
			public object Value;
		}

		private TagLib.File _file;
		private readonly List<Attr> _attrs = new List<Attr>();
		private readonly HashSet<string> _dirty = new HashSet<string>();
		private readonly List<KeyValuePair<IntPtr, UIntPtr>> _lowBlocks = new List<KeyValuePair<IntPtr, UIntPtr>>();

		public void Open(string pwszFilename)
		{
			_file = TagLib.File.Create(pwszFilename);
			TagLib.Properties p = _file.Properties;
			long ticks = p.Duration.Ticks;
			uint bitrate = (uint)p.AudioBitrate * 1000u;
			bool vbr = false;
			foreach (TagLib.ICodec codec in p.Codecs)
			{
				if (codec is TagLib.Mpeg.AudioHeader)
				{
					TagLib.Mpeg.AudioHeader h = (TagLib.Mpeg.AudioHeader)codec;
					vbr |= h.XingHeader.Present || h.VBRIHeader.Present;
					// A CBR file of LAME or ffmpeg begins with an "Info" frame, which TagLib# does not read (only
					// "Xing"): it times the file by that frame's bit rate, often lower than the audio's. The frame
					// and byte counts of the Info frame give the real length and bit rate.
					_file.Mode = TagLib.File.AccessMode.Read;
					_file.Seek(_file.InvariantStartPosition + TagLib.Mpeg.XingHeader.XingHeaderOffset(h.Version, h.ChannelMode));
					TagLib.ByteVector info = _file.ReadBlock(16);
					_file.Mode = TagLib.File.AccessMode.Closed;
					if (info.StartsWith("Info") && (info.Mid(4, 4).ToUInt() & 3) == 3)
					{
						double seconds = info.Mid(8, 4).ToUInt() * (h.Version == TagLib.Mpeg.Version.Version1 ? 1152.0 : 576.0) / h.AudioSampleRate;
						ticks = (long)(seconds * TimeSpan.TicksPerSecond);
						bitrate = (uint)Math.Round((info.Mid(12, 4).ToUInt() - h.AudioFrameLength) * 8 / seconds / 1000) * 1000u;
					}
				}
			}
			// Is_Protected is always false here, whereas the SDK reports whether the file is
			// DRM-protected.
			add("Duration", WMT_ATTR_DATATYPE.WMT_TYPE_QWORD, (ulong)ticks);
			add("Bitrate", WMT_ATTR_DATATYPE.WMT_TYPE_DWORD, bitrate);
			add("Is_Protected", WMT_ATTR_DATATYPE.WMT_TYPE_BOOL, false);
			add("IsVBR", WMT_ATTR_DATATYPE.WMT_TYPE_BOOL, vbr);
			foreach (string name in TextNames)
			{
				string value = getText(name);
				if (!string.IsNullOrEmpty(value))
					add(name, WMT_ATTR_DATATYPE.WMT_TYPE_STRING, value);
			}
			if (_file.Tag.Track != 0)
				add(TrackNumber, WMT_ATTR_DATATYPE.WMT_TYPE_DWORD, _file.Tag.Track);
			foreach (TagLib.IPicture picture in _file.Tag.Pictures)
				add("WM/Picture", WMT_ATTR_DATATYPE.WMT_TYPE_BINARY, picture);
		}

		private void add(string name, WMT_ATTR_DATATYPE type, object value)
		{
			_attrs.Add(new Attr { Name = name, Type = type, Value = value });
		}

		private string getText(string name)
		{
			TagLib.Tag t = _file.Tag;
			switch (name)
			{
				case "Title": return t.Title;
				case "Author": return t.JoinedPerformers;
				case "WM/AlbumArtist": return t.JoinedAlbumArtists;
				case "WM/AlbumTitle": return t.Album;
				case "WM/Genre": return t.JoinedGenres;
				case "WM/Year": return t.Year == 0 ? null : t.Year.ToString();
				case "WM/Composer": return t.JoinedComposers;
				case "WM/Conductor": return t.Conductor;
				case "Description": return t.Comment;
				case "WM/Publisher": return t.Publisher;
				default:
					TagLib.Id3v2.Tag id3 = _file.GetTag(TagLib.TagTypes.Id3v2) as TagLib.Id3v2.Tag;
					TagLib.Asf.Tag asf = _file.GetTag(TagLib.TagTypes.Asf) as TagLib.Asf.Tag;
					return id3 != null ? id3.GetTextAsString("TEXT") : asf != null ? asf.GetDescriptorString(name) : null;
			}
		}

		private void setText(string name, string value)
		{
			TagLib.Tag t = _file.Tag;
			string[] list = string.IsNullOrEmpty(value) ? new string[0] : new[] { value };
			switch (name)
			{
				case "Title": t.Title = value; break;
				case "Author": t.Performers = list; break;
				case "WM/AlbumArtist": t.AlbumArtists = list; break;
				case "WM/AlbumTitle": t.Album = value; break;
				case "WM/Genre": t.Genres = list; break;
				case "WM/Year":
					uint year;
					t.Year = uint.TryParse(value, out year) ? year : 0;
					break;
				case "WM/Composer": t.Composers = list; break;
				case "WM/Conductor": t.Conductor = value; break;
				case "Description": t.Comment = value; break;
				case "WM/Publisher": t.Publisher = value; break;
				default:
					TagLib.Id3v2.Tag id3 = _file.GetTag(TagLib.TagTypes.Id3v2, true) as TagLib.Id3v2.Tag;
					TagLib.Asf.Tag asf = _file.GetTag(TagLib.TagTypes.Asf) as TagLib.Asf.Tag;
					if (id3 != null) id3.SetTextFrame("TEXT", list);
					if (asf != null) asf.SetDescriptorString(value, name);
					break;
			}
		}

		/// <summary>
		/// Only WM/TrackNumber and the names in TextNames reach the file. A WM/Picture or any other
		/// attribute that is set or deleted changes only the in-memory list, while the SDK writes
		/// every attribute change out on Flush.
		/// </summary>
		public void Flush()
		{
			foreach (string name in _dirty)
			{
				Attr attr = _attrs.Find(a => a.Name == name);
				if (name == TrackNumber)
					_file.Tag.Track = attr == null ? 0 : Convert.ToUInt32(attr.Value);
				else if (Array.IndexOf(TextNames, name) >= 0)
					setText(name, attr == null ? null : attr.Value.ToString());
			}
			_dirty.Clear();
			_file.Save();
		}

		public void Close()
		{
			if (_file != null)
			{
				_file.Dispose();
				_file = null;
			}
			foreach (KeyValuePair<IntPtr, UIntPtr> block in _lowBlocks)
				munmap(block.Key, block.Value);
			_lowBlocks.Clear();
		}

		internal WM_Attr GetAttribute(string name)
		{
			Attr attr = _attrs.Find(a => a.Name == name);
			if (attr == null)
				return new WM_Attr(name, WMT_ATTR_DATATYPE.NotFound, null);
			TagLib.IPicture picture = attr.Value as TagLib.IPicture;
			return new WM_Attr(name, attr.Type, picture != null ? picture.Data.Data : attr.Value);
		}

		/// <summary>
		/// wStreamNum is ignored and every attribute is treated as file-level. The SDK instead
		/// keeps separate attributes for each stream number, with 0 for the file.
		/// </summary>
		public void SetAttribute(ushort wStreamNum, string pszName, WMT_ATTR_DATATYPE Type, IntPtr pValue, ushort cbLength)
		{
			object value;
			switch (Type)
			{
				case WMT_ATTR_DATATYPE.WMT_TYPE_STRING:
					value = pValue == IntPtr.Zero ? string.Empty : Marshal.PtrToStringUni(pValue, Math.Max(cbLength / 2 - 1, 0)).TrimEnd('\0');
					break;
				case WMT_ATTR_DATATYPE.WMT_TYPE_DWORD: value = (uint)Marshal.ReadInt32(pValue); break;
				case WMT_ATTR_DATATYPE.WMT_TYPE_BOOL: value = Marshal.ReadInt32(pValue) != 0; break;
				case WMT_ATTR_DATATYPE.WMT_TYPE_QWORD: value = (ulong)Marshal.ReadInt64(pValue); break;
				case WMT_ATTR_DATATYPE.WMT_TYPE_WORD: value = (ushort)Marshal.ReadInt16(pValue); break;
				default:
					byte[] bytes = new byte[cbLength];
					Marshal.Copy(pValue, bytes, 0, cbLength);
					value = bytes;
					break;
			}
			Attr attr = _attrs.Find(a => a.Name == pszName);
			if (attr == null)
				add(pszName, Type, value);
			else
			{
				attr.Type = Type;
				attr.Value = value;
			}
			_dirty.Add(pszName);
		}

		public void GetAttributeCountEx(ushort wStreamNum, out ushort pcAttributes)
		{
			pcAttributes = (ushort)_attrs.Count;
		}

		/// <summary>
		/// The language index is ignored, so every attribute of that name matches, and
		/// GetAttributeByIndexEx always reports language 0. The SDK can limit the match to one
		/// language.
		/// </summary>
		public void GetAttributeIndices(ushort wStreamNum, string pwszName, IntPtr pwLangIndex, ushort[] pwIndices, ref ushort pwCount)
		{
			ushort found = 0;
			for (int i = 0; i < _attrs.Count; i++)
			{
				if (_attrs[i].Name != pwszName)
					continue;
				if (pwIndices != null && found < pwCount && found < pwIndices.Length)
					pwIndices[found] = (ushort)i;
				found++;
			}
			pwCount = found;
		}

		public void DeleteAttribute(ushort wStreamNum, ushort wIndex)
		{
			_dirty.Add(_attrs[wIndex].Name);
			_attrs.RemoveAt(wIndex);
		}

		public void GetAttributeByIndexEx(ushort wStreamNum, ushort wIndex, StringBuilder pwszName, ref ushort pwNameLen, out WMT_ATTR_DATATYPE pType, out ushort pwLangIndex, IntPtr pValue, ref uint pdwDataLength)
		{
			Attr attr = _attrs[wIndex];
			pType = attr.Type;
			pwLangIndex = 0;
			if (pwszName != null)
				pwszName.Clear().Append(attr.Name);
			pwNameLen = (ushort)(attr.Name.Length + 1);
			if (pValue == IntPtr.Zero)
			{
				pdwDataLength = attr.Value is TagLib.IPicture ? 17u : (uint)valueBytes(attr.Value).Length;
				return;
			}
			byte[] bytes = attr.Value is TagLib.IPicture ? pictureBytes((TagLib.IPicture)attr.Value) : valueBytes(attr.Value);
			// A buffer that is too small throws ArgumentException here, whereas the SDK returns an
			// error HRESULT.
			if (pdwDataLength < bytes.Length)
				throw new ArgumentException("Buffer too small.", "pdwDataLength");
			Marshal.Copy(bytes, 0, pValue, bytes.Length);
			pdwDataLength = (uint)bytes.Length;
		}

		private static byte[] valueBytes(object value)
		{
			if (value is string) return Encoding.Unicode.GetBytes((string)value + "\0");
			if (value is bool) return BitConverter.GetBytes((bool)value ? 1 : 0);
			if (value is uint) return BitConverter.GetBytes((uint)value);
			if (value is ulong) return BitConverter.GetBytes((ulong)value);
			if (value is ushort) return BitConverter.GetBytes((ushort)value);
			if (value is Guid) return ((Guid)value).ToByteArray();
			return (byte[])value;
		}

		/// <summary>
		/// WM_PICTURE as the SDK hands it to a 32-bit caller, byte-packed: mime pointer, picture
		/// type, description pointer, data length, data pointer (17 bytes). The strings and the
		/// image are copied to memory below 2 GiB so that the 32-bit pointers reach them; it is
		/// freed on Close.
		/// </summary>
		private byte[] pictureBytes(TagLib.IPicture picture)
		{
			byte[] mime = Encoding.Unicode.GetBytes((picture.MimeType ?? string.Empty) + "\0");
			byte[] desc = Encoding.Unicode.GetBytes((picture.Description ?? string.Empty) + "\0");
			byte[] data = picture.Data.Data;
			IntPtr block = allocLow(mime.Length + desc.Length + data.Length);
			Marshal.Copy(mime, 0, block, mime.Length);
			Marshal.Copy(desc, 0, block + mime.Length, desc.Length);
			Marshal.Copy(data, 0, block + mime.Length + desc.Length, data.Length);
			int addr = (int)block.ToInt64();
			byte[] result = new byte[17];
			BitConverter.GetBytes(addr).CopyTo(result, 0);
			result[4] = (byte)picture.Type;
			BitConverter.GetBytes(addr + mime.Length).CopyTo(result, 5);
			BitConverter.GetBytes(data.Length).CopyTo(result, 9);
			BitConverter.GetBytes(addr + mime.Length + desc.Length).CopyTo(result, 13);
			return result;
		}

		[DllImport("libc")]
		private static extern IntPtr mmap(IntPtr addr, UIntPtr length, int prot, int flags, int fd, IntPtr offset);

		[DllImport("libc")]
		private static extern int munmap(IntPtr addr, UIntPtr length);

		private IntPtr allocLow(int size)
		{
			const int PROT_READ_WRITE = 3, MAP_PRIVATE_ANONYMOUS = 0x22, MAP_32BIT = 0x40;
			int flags = MAP_PRIVATE_ANONYMOUS | (RuntimeInformation.ProcessArchitecture == Architecture.X64 ? MAP_32BIT : 0);
			UIntPtr length = new UIntPtr((uint)size);
			IntPtr block = mmap(new IntPtr(0x10000000), length, PROT_READ_WRITE, flags, -1, IntPtr.Zero);
			if (block == new IntPtr(-1))
				throw new OutOfMemoryException("mmap");
			_lowBlocks.Add(new KeyValuePair<IntPtr, UIntPtr>(block, length));
			if (int.MaxValue < block.ToInt64())
				throw new NotSupportedException("No memory below 2 GiB for WM_PICTURE.");
			return block;
		}
	}
}
