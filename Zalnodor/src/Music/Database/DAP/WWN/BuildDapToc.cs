/*
 * Reads a DAP3 table-of-contents database file into in-memory dictionaries. Tools supplies the raw
 * I/O: it marshals fixed-layout structs to and from byte arrays and reads words and dwords in the
 * machine's byte order. Dap3TocMaster.Read opens the file and skips the header. It then reads the
 * table of offsets through readToc, seeks to each nonzero offset and parses that block. Keyed
 * blocks use each entry's byte offset from the start of the block's body as its key, so string and
 * list ids stored in other blocks resolve against StringTable, StrList, AlbumTracks and
 * TrackIndices.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Zalnodor.Music.Types;

namespace Zalnodor.Music.Database.DAP.WWN
{
	/// <summary>
	/// Struct readers and writers here use Marshal.SizeOf and the marshaled layout of T, so that
	/// layout decides how many bytes each record takes in the stream.
	/// </summary>
	public static class Tools
	{
		/// <summary>
		/// 構造体をbyte型配列に変換する
		/// </summary>
		public static byte[] Convert<T>(T o)
		{
			IntPtr p = IntPtr.Zero;
			try
			{
				// Marshal.SizeOf throws ArgumentException for a type with no marshaled layout; the
				// catch then returns an empty array, so WriteAny writes nothing for such a value.
				int size = Marshal.SizeOf(o);
				p = Marshal.AllocHGlobal(size);
				Marshal.StructureToPtr(o, p, false);
				byte[] bin = new byte[size];
        
				Marshal.Copy(p, bin, 0, size);
				return bin;
			}
			catch(ArgumentException)
			{
				return new byte[0];
			}
			finally
			{
				if (p != IntPtr.Zero)
				{
					// DestroyStructure releases any unmanaged memory that StructureToPtr allocated
					// for reference fields before the block itself is freed; p stays zero if
					// allocation never happened, so cleanup is skipped.
					Marshal.DestroyStructure(p, typeof(T));
					Marshal.FreeHGlobal(p);
					p = IntPtr.Zero;
				}
			}
		}

		/// <summary>
		/// ストリームにバイト配列を書き込む
		/// </summary>
		public static void WriteBytes(Stream stream, byte[] buf)
		{
			stream.Write(buf, 0, buf.Length);
		}

		/// <summary>
		/// ストリームに構造体を書き込む
		/// </summary>
		public static void WriteAny<T>(Stream stream, T any)
		{
			WriteBytes(stream, Convert(any));
		}

		/// <summary>
		/// ストリームからバイト配列を読み出す
		/// </summary>
		public static byte[] ReadBytes(Stream stream, int size)
		{
			byte[] buf = new byte[size];
			// A single Read that returns fewer bytes than asked is treated as the end of the
			// stream.
			if(stream.Read(buf, 0, size) < size)
			{
				throw new EndOfStreamException();
			}
			return buf;
		}

		/// <summary>
		/// ストリームから構造体へ読み出す
		/// </summary>
		public static T ReadAny<T>(Stream stream)
		{
			IntPtr p= IntPtr.Zero;
			try
			{
				// Exactly SizeOf(T) bytes are consumed, so the stream ends up just past the
				// record.
				int size = Marshal.SizeOf(typeof(T));
				byte[] buf = ReadBytes(stream, size);
				p= Marshal.AllocHGlobal(size);
				Marshal.Copy(buf, 0, p, size);
				return (T)Marshal.PtrToStructure(p, typeof(T));
			}
			finally
			{
				if (p != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(p);
					p = IntPtr.Zero;
				}
			}
		}

		public static uint ReadDWord(Stream stream)
		{
			byte[] buf = new byte[4];
			// Bytes that Read does not fill stay zero, so at the end of the stream this returns 0
			// rather than throwing.
			stream.Read(buf,0,buf.Length);
			return BitConverter.ToUInt32(buf, 0);
		}

		public static ushort ReadWord(Stream stream)
		{
			byte[] buf = new byte[2];
			stream.Read(buf, 0, buf.Length);
			return BitConverter.ToUInt16(buf, 0);
		}
	}

	/// <summary>
	/// Holds every block parsed from one file; Read builds a fresh instance, and the dictionaries
	/// are keyed either by block offsets or by record ids.
	/// </summary>
	public class Dap3TocMaster
	{
		public STRING Serial;
		public Dictionary<STRING, string> StringTable= new Dictionary<STRING,string>();
		/// <summary>
		/// Reverse lookup from a text to the offset of its first occurrence in the string table.
		/// </summary>
		public Dictionary<string, STRING> StringTableR = new Dictionary<string, STRING>();
		public Dictionary<STRLIST, IList<STRING>> StrList = new Dictionary<STRLIST, IList<STRING>>();
		public Dictionary<ALBUM_TRACKS, IList<STRING>> AlbumTracks = new Dictionary<ALBUM_TRACKS, IList<STRING>>();
		public Dictionary<TRACK_INDICES, IList<uint>> TrackIndices = new Dictionary<TRACK_INDICES, IList<uint>>();
		public Dictionary<STRING, LassoAlbum> Albums= new Dictionary<STRING,LassoAlbum>();
		public Dictionary<STRING, LassoTrack> Tracks=new Dictionary<STRING,LassoTrack>();
		public Dictionary<STRING, LassoArtist> Artists=new Dictionary<STRING,LassoArtist>();
		public Dictionary<STRING, LassoGenre> Genres=new Dictionary<STRING,LassoGenre>();
		public Dictionary<STRING, LassoToc> Tocs=new Dictionary<STRING,LassoToc>();

		public void Clear()
		{
			this.Serial = STRING.Empty;

			this.StringTable.Clear();
			this.StrList.Clear();
			this.AlbumTracks.Clear();
			this.TrackIndices.Clear();
			this.Albums.Clear();
			this.Tracks.Clear();
			this.Artists.Clear();
			this.Genres.Clear();
			this.Tocs.Clear();
		}

		public static Dap3TocMaster Read(string filePath)
		{
			Dap3TocMaster master = new Dap3TocMaster();
			using (FileStream fs = new FileStream(
				filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				// The header is read only to move the stream past it; its fields are not used
				// here.
				DBHead dbh = Tools.ReadAny<DBHead>(fs);

				DBToc_1_1 dbt = readToc(fs);

				long posStart = 0;
				long posEnd = 0;
				long posTable = 0;

				// A zero offset means the block is absent, and its dictionary stays empty.
				if(dbt.StringTable!=0)
				{
					fs.Seek(dbt.StringTable, SeekOrigin.Begin);

					posStart = fs.Position;
					// The block's first dword is its total size counted from posStart, so it
					// includes these four bytes; posEnd marks where entries begin and is the base
					// for entry keys.
					posTable = Tools.ReadDWord(fs);
					posEnd = fs.Position;
					while(fs.Position<posStart+posTable)
					{
						// The key is the entry's offset within the body: the first entry gets 0,
						// and if its length word is 3 the next entry gets 2 + 6 = 8.
						STRING key = new STRING((uint)(fs.Position-posEnd));
						// The word counts UTF-16 units including a terminator: a length of 3 reads
						// 6 bytes and decodes the first 4 as two characters, while a length of 1
						// gives an empty string.
						int strLen = Tools.ReadWord(fs);
						string str = string.Empty;
						if(0<strLen)
						{
							byte[] buffer = new byte[strLen * 2];
							fs.Read(buffer, 0, buffer.Length);
							if(2<buffer.Length)
								str = Encoding.Unicode.GetString(buffer,0,buffer.Length-2);
						}
						master.StringTable.Add(key,str);
						// For duplicate texts, the reverse map keeps the key of the first entry.
						if(!master.StringTableR.ContainsKey(str))
							master.StringTableR.Add(str, key);
					}
				}

				if(dbt.StringList!=0)
				{
					fs.Seek(dbt.StringList,SeekOrigin.Begin);

					posStart = fs.Position;
					posTable=Tools.ReadDWord(fs);
					posEnd = fs.Position;
					while(fs.Position<posStart+posTable)
					{
						STRLIST key = new STRLIST((uint)(fs.Position - posEnd));
						List<STRING> strs=new List<STRING>();

						// Each list is a dword count followed by that many dword string offsets.
						uint l = readCount(fs);
						for(uint i=0;i<l;i++)
						{
							strs.Add(new STRING(Tools.ReadDWord(fs)));
						}
						master.StrList.Add(key,strs);
					}
				}
				
				if(dbt.LassoTrack!=0)
				{
					fs.Seek(dbt.LassoTrack,SeekOrigin.Begin);

					posStart = fs.Position;
					posTable=Tools.ReadDWord(fs);
					// Fixed-size record blocks store a record size and a record count after the
					// block size; records are read by count, and the block size is not used.
					int itemInfoSize = Tools.ReadWord(fs);
					int trackInfoSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(LassoTrack));
					int trackInfoRSize = itemInfoSize - trackInfoSize;
					int count = Tools.ReadWord(fs);
					posEnd = fs.Position;

					// A record size smaller than the struct cannot be read. A larger one has its
					// extra trailing bytes skipped after each record; for example, a size of 40
					// against a 32-byte struct skips 8.
					if(trackInfoRSize<0)
					{
						throw new ApplicationException("Track Data too small.");
					}

					for(int i=0;i<count ;i++)
					{
						LassoTrack item = Tools.ReadAny<LassoTrack>(fs);
						// Add throws on a duplicate Id, which aborts the whole read.
						master.Tracks.Add(item.Id, item);
						if(0<trackInfoRSize)
							fs.Seek(trackInfoRSize, SeekOrigin.Current);
					}
				}
				if(dbt.LassoAlbum!=0)
				{
					fs.Seek(dbt.LassoAlbum, SeekOrigin.Begin);

					posStart = fs.Position;
					posTable = Tools.ReadDWord(fs);
					int itemInfoSize = Tools.ReadWord(fs);
					int infoSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(LassoAlbum));
					int infoRSize = itemInfoSize - infoSize;
					int count = Tools.ReadWord(fs);
					posEnd = fs.Position;

					if(infoRSize<0)
					{
						throw new ApplicationException("Album Data too small.");
					}

					for(int i=0;i<count;i++)
					{
						LassoAlbum item = Tools.ReadAny<LassoAlbum>(fs);
						master.Albums.Add(item.Id, item);
						if(0<infoRSize)
							fs.Seek(infoRSize, SeekOrigin.Current);
					}
				}
				if(dbt.LassoAlbumTracks!=0)
				{
					fs.Seek(dbt.LassoAlbumTracks,SeekOrigin.Begin);

					posStart = fs.Position;
					posTable=Tools.ReadDWord(fs);
					posEnd = fs.Position;
					while(fs.Position<posStart+posTable)
					{
						ALBUM_TRACKS key = new ALBUM_TRACKS((uint)(fs.Position - posEnd));
						List<STRING> value=new List<STRING>();

						uint l = readCount(fs);
						for(uint i=0;i<l;i++)
						{
							value.Add(new STRING(Tools.ReadDWord(fs)));
						}
						master.AlbumTracks.Add(key,value);
					}
				}
				if(dbt.LassoTrackIndices!=0)
				{
					fs.Seek(dbt.LassoTrackIndices,SeekOrigin.Begin);

					posStart = fs.Position;
					posTable=Tools.ReadDWord(fs);
					posEnd = fs.Position;

					while(fs.Position<posStart+posTable)
					{
						TRACK_INDICES key = new TRACK_INDICES((uint)(fs.Position - posEnd));
						List<uint> value=new List<uint>();
						uint l = readCount(fs);
						for(uint i=0;i<l;i++)
						{
							// Index lists hold raw dwords rather than string offsets.
							value.Add(Tools.ReadDWord(fs));
						}
						master.TrackIndices.Add(key,value);
					}
				}
				if(dbt.LassoArtist!=0)
				{
					fs.Seek(dbt.LassoArtist, SeekOrigin.Begin);

					posStart = fs.Position;
					posTable = Tools.ReadDWord(fs);
					int itemInfoSize = Tools.ReadWord(fs);
					int infoSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(LassoArtist));
					int infoRSize = itemInfoSize - infoSize;
					int count = Tools.ReadWord(fs);
					posEnd = fs.Position;

					if(infoRSize<0)
					{
						throw new ApplicationException("Artist Data too small.");
					}

					for(int i=0;i<count;i++)
					{
						LassoArtist item = Tools.ReadAny<LassoArtist>(fs);
						master.Artists.Add(item.Id, item);
						if(0<infoRSize)
							fs.Seek(infoRSize, SeekOrigin.Current);
					}
				}
				if(dbt.LassoGenre!=0)
				{
					fs.Seek(dbt.LassoGenre,SeekOrigin.Begin);

					posStart = fs.Position;
					posTable=Tools.ReadDWord(fs);
					int itemInfoSize = Tools.ReadWord(fs);
					int infoSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(LassoGenre));
					int infoRSize = itemInfoSize - infoSize;
					int count = Tools.ReadWord(fs);
					posEnd = fs.Position;

					if(infoRSize<0)
					{
						throw new ApplicationException("Artist Data too small.");
					}

					for (int i = 0; i < count; i++)
					{
						LassoGenre item = Tools.ReadAny<LassoGenre>(fs);
						master.Genres.Add(item.Id, item);
						if (0 < infoRSize)
							fs.Seek(infoRSize, SeekOrigin.Current);
					}
				}
				if(dbt.LassoToc!=0)
				{
					fs.Seek(dbt.LassoToc,SeekOrigin.Begin);

					posStart = fs.Position;
					posTable=Tools.ReadDWord(fs);
					int itemInfoSize = Tools.ReadWord(fs);
					int infoSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(LassoToc));
					int infoRSize = itemInfoSize - infoSize;
					int count = Tools.ReadWord(fs);
					posEnd = fs.Position;

					if(infoRSize<0)
					{
						throw new ApplicationException("Artist Data too small.");
					}

					for(int i=0;i<count;i++)
					{
						LassoToc item = Tools.ReadAny<LassoToc>(fs);
						master.Tocs.Add(item.ID, item);
						if(0<infoRSize)
							fs.Seek(infoRSize, SeekOrigin.Current);
					}
				}
				if(dbt.TargetInfo!=0)
				{
					fs.Seek(dbt.TargetInfo,SeekOrigin.Begin);
					posStart = fs.Position;
					posTable = Tools.ReadDWord(fs);
					// A size of at least 8 means the block holds its size field plus one more
					// dword, which is taken as the serial.
					if (8 <= posTable)
					{
						master.Serial = new STRING(Tools.ReadDWord(fs));
					}
				}
			}
			return master;
		}

		private static uint readCount(Stream stream)
		{
			// Every list item is a dword, so a count above the remaining bytes divided by four
			// cannot fit; with 100 bytes left, a count of 30 exceeds 25 and is rejected before any
			// item is read.
			uint count = Tools.ReadDWord(stream);
			long available = Math.Max(0, stream.Length - stream.Position);
			if (available / 4 < count)
			{
				throw new System.Data.DataException("DAP3 List Error");
			}
			return count;
		}

		private static DBToc_1_1 readToc(Stream stream)
		{
			// The first dword of the table is its own size; the stream steps back so the struct
			// read includes that field as OwnSize.
			int size = (int)Tools.ReadDWord(stream);
			stream.Seek(-4, SeekOrigin.Current);
			DBToc_1_1 toc=new DBToc_1_1();
			// A size that fits DBToc_1_1 reads it whole. A size that fits only the older DBToc
			// copies its fields and sets TargetInfo to 0, so Read skips the serial block. Anything
			// smaller throws.
			if(Marshal.SizeOf(toc)<=size)
			{
				toc=Tools.ReadAny<DBToc_1_1>(stream);
			}
			else if(Marshal.SizeOf(typeof(DBToc))<=size)
			{
				DBToc t=Tools.ReadAny<DBToc>(stream);
				toc.SolbetorPlaylist = t.SolbetorPlaylist;
				toc.SolbetorPlaylistTrack=t.SolbetorPlaylistTrack;
				toc.SolbetorTrack=t.SolbetorTrack;
				toc.LassoAlbum=t.LassoAlbum;
				toc.LassoAlbumTracks=t.LassoAlbumTracks;
				toc.LassoArtist=t.LassoArtist;
				toc.LassoCredits=t.LassoCredits;
				toc.LassoDesc=t.LassoDesc;
				toc.LassoGenre=t.LassoGenre;
				toc.LassoToc=t.LassoToc;
				toc.LassoTrack=t.LassoTrack;
				toc.LassoTrackIndices=t.LassoTrackIndices;
				toc.OwnSize=t.OwnSize;
				toc.StringList=t.StringList;
				toc.StringTable=t.StringTable;
				toc.TargetInfo=0;
			}
			else
			{
				throw new System.Data.DataException("DAP3 Toc Error");
			}
			return toc;
		}
	}
}
