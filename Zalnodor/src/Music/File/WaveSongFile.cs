using System;
using System.IO;
using System.Text;
using Zalnodor.Music.Types;
using Zalnodor.Utility;

namespace Zalnodor.Music.File
{
	/// <summary>
	/// WAVE 曲ファイルを扱うクラス
	/// </summary>
	/// <remarks>
	/// Tags (a LIST INFO or "id3 " chunk) go through TagLib#; format, duration and PCM come from the
	/// file's own fmt and data chunks.
	/// </remarks>
	class WaveSongFile : ISongFile
	{
		private string mFilePath;

		public WaveSongFile(string filePath)
		{
			mFilePath = filePath;
		}

		public string filePath
		{
			get { return mFilePath; }
		}

		private void checkExists()
		{
			if (!System.IO.File.Exists(mFilePath))
			{
				if (!Directory.Exists(Path.GetDirectoryName(mFilePath)))
					throw new MusicFileException(mFilePath, MusicFileException.ErrorType.DirectoryNotFound);
				throw new MusicFileException(mFilePath, MusicFileException.ErrorType.FileNotFound);
			}
		}

		/// <summary>fmt フィールドと data チャンクの位置</summary>
		private class Layout
		{
			public short channels, bits;
			public int rate, byteRate;
			public long dataPos = -1, dataLen;
		}

		/// <summary>
		/// Walks the RIFF chunks up to the data chunk. A data chunk longer than the file (a cut
		/// file) is counted only up to the end of the file.
		/// </summary>
		private Layout readLayout(Stream stream)
		{
			BinaryReader r = new BinaryReader(stream);
			Layout l = new Layout();
			if (stream.Length < 12 || Encoding.ASCII.GetString(r.ReadBytes(4)) != "RIFF" || r.ReadUInt32() == 0
				|| Encoding.ASCII.GetString(r.ReadBytes(4)) != "WAVE")
				throw new MusicFileException(mFilePath, MusicFileException.ErrorType.UnsupportedFormat);
			while (stream.Position + 8 <= stream.Length && l.dataPos < 0)
			{
				string id = Encoding.ASCII.GetString(r.ReadBytes(4));
				long size = r.ReadUInt32();
				long next = stream.Position + size + (size & 1);
				if (id == "fmt " && 16 <= size)
				{
					r.ReadInt16();
					l.channels = r.ReadInt16();
					l.rate = r.ReadInt32();
					l.byteRate = r.ReadInt32();
					r.ReadInt16();
					l.bits = r.ReadInt16();
				}
				else if (id == "data")
				{
					l.dataPos = stream.Position;
					l.dataLen = Math.Min(size, stream.Length - l.dataPos);
				}
				stream.Position = next;
			}
			if (l.byteRate <= 0 || l.dataPos < 0)
				throw new MusicFileException(mFilePath, MusicFileException.ErrorType.UnsupportedFormat);
			return l;
		}

		private Layout readLayout()
		{
			checkExists();
			using (FileStream stream = new FileStream(mFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
				return readLayout(stream);
		}

		/// <summary>
		/// Tags from the LIST INFO chunk under the ids Windows uses (INAM title, IART artist, IPRD
		/// album, IGNR genre, ICRD year, ITRK or IPRT track), else from an "id3 " chunk.
		/// </summary>
		internal static void readTags(TagLib.File file, ISongInfo info)
		{
			TagLib.Riff.InfoTag infoTag = file.GetTag(TagLib.TagTypes.RiffInfo) as TagLib.Riff.InfoTag;
			TagLib.Tag tag = file.Tag;
			Func<string, string, string> value = (id, other) => {
				string s = infoTag == null ? null : string.Join("; ", infoTag.GetValuesAsStrings(id));
				return string.IsNullOrEmpty(s) ? (other ?? "") : s;
			};
			info.SONG_NAME = value("INAM", tag.Title);
			info.ARTIST_NAME = value("IART", tag.FirstPerformer);
			info.ALBUM_NAME = value("IPRD", tag.Album);
			info.GENRE_NAME = value("IGNR", tag.FirstGenre);
			info.YEAR = value("ICRD", tag.Year == 0 ? "" : tag.Year.ToString()).ParseYear();
			info.DESCRIPTION = value("ICMT", tag.Comment);
			int track;
			info.ALBUM_TRACK = int.TryParse(value("ITRK", value("IPRT", tag.Track.ToString())), out track) ? track : 0;
			if (0 < tag.Pictures.Length)
			{
				TagLib.IPicture pic = tag.Pictures[0];
				info.PICT_ID = new PictureContents(pic.MimeType, pic.Data.Data, (int)pic.Type, pic.Description);
			}
		}

		public ISongInfo readSongInfo()
		{
			Layout layout = readLayout();
			FileInfo finfo = new FileInfo(mFilePath);
			ManagedPathContext context = ManagedPathContext.Create();
			SongInfo info = new SongInfo();
			info.SONG_ID = context.GetManagedPath(mFilePath).UniqueID;
			info.FILE_DATE = finfo.LastWriteTime;
			info.FILE_DIR = context.GetManagedPath(finfo.DirectoryName);
			info.FILE_EXT = finfo.Extension.Replace(".", "").ToLower();
			info.FILE_NAME = finfo.Name;
			info.FILE_SIZE = (int)finfo.Length;
			info.ENC_TYPE = info.FILE_EXT;
			SongAttribute attr = new SongAttribute();
			attr.ATT_ID = 1002;
			attr.ATT_SUB_ID = 0;
			attr.STR_VALUE.Add(finfo.CreationTimeUtc.FormatSOLBETORDateTime());
			info.SONGATT.Add(attr);

			info.SAMPLE_CH = layout.channels;
			info.SAMPLE_RATE = layout.rate;
			info.SAMPLE_BIT = layout.bits;
			info.BIT_RATE = layout.byteRate * 8;
			info.DURATION = (int)(layout.dataLen / layout.byteRate);

			try
			{
				using (TagLib.File file = TagLib.File.Create(mFilePath, "audio/wav", TagLib.ReadStyle.None))
				{
					readTags(file, info);
				}
			}
			catch (Exception e)
			{
				// タグが読めなくても音声情報は使う
				ExceptionLog.Write(e, "wav:readSongInfo({0})", mFilePath);
			}

			//タグ情報がなければファイル名・フォルダ名を使う
			if (info.SONG_NAME == "")
				info.SONG_NAME = Path.GetFileNameWithoutExtension(info.FILE_NAME);
			DirectoryInfo albumDir = Directory.GetParent(mFilePath);
			if (albumDir != null && albumDir.Name.IndexOfAny(new char[] { '\\', '/', ':' }) < 0)
			{
				if (info.ALBUM_NAME == "")
					info.ALBUM_NAME = albumDir.Name;
				DirectoryInfo artistDir = albumDir.Parent;
				if (artistDir != null && artistDir.Name.IndexOfAny(new char[] { '\\', '/', ':' }) < 0 && info.ARTIST_NAME == "")
					info.ARTIST_NAME = artistDir.Name;
			}
			return info;
		}

		/// <summary>
		/// Writes the same fields as the other song files (title, artist, album, genre, track
		/// number, year) to the LIST INFO chunk; an empty value removes its entry.
		/// </summary>
		public void writeSongInfo(ISongInfo info)
		{
			checkExists();
			using (TagLib.File file = TagLib.File.Create(mFilePath, "audio/wav", TagLib.ReadStyle.None))
			{
				TagLib.Riff.InfoTag tag = (TagLib.Riff.InfoTag)file.GetTag(TagLib.TagTypes.RiffInfo, true);
				tag.SetValue("INAM", info.SONG_NAME);
				tag.SetValue("IART", info.ARTIST_NAME);
				tag.SetValue("IPRD", info.ALBUM_NAME);
				tag.SetValue("IGNR", info.GENRE_NAME);
				tag.SetValue("ICRD", info.YEAR);
				tag.RemoveValue("IPRT");
				tag.SetValue("ITRK", info.ALBUM_TRACK == 0 ? "" : info.ALBUM_TRACK.ToString());
				file.Save();
			}
		}

		public void restoructSongInfo(ISongInfo info)
		{
			throw new NotSupportedException();
		}

		public void removeSongInfo()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// The data chunk as it is in the file.
		/// </summary>
		public BinaryReader getPCMReader()
		{
			Layout layout;
			return getPCMReader(out layout);
		}

		private BinaryReader getPCMReader(out Layout layout)
		{
			checkExists();
			FileStream stream = new FileStream(mFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
			try
			{
				layout = readLayout(stream);
				LimitedStream pcm = new LimitedStream(stream);
				pcm.posStart = layout.dataPos;
				pcm.posEnd = layout.dataPos + layout.dataLen;
				pcm.Position = 0;
				return new BinaryReader(pcm);
			}
			catch
			{
				stream.Dispose();
				throw;
			}
		}

		/// <summary>
		/// The PCM in the asked format: the data chunk as it is, or converted by RateChangeStream;
		/// null for a pair of formats RateChangeStream does not take.
		/// </summary>
		public BinaryReader getPCMReaderEx(int outputSampleRate, int outputSampleBit, int outputSampleCh)
		{
			Layout layout;
			BinaryReader pcm = getPCMReader(out layout);
			if (layout.rate == outputSampleRate && layout.bits == outputSampleBit && layout.channels == outputSampleCh)
				return pcm;
			try
			{
				return new BinaryReader(new RateChangeStream(pcm.BaseStream, layout.rate, layout.bits, layout.channels,
					outputSampleRate, outputSampleBit, outputSampleCh));
			}
			catch (ApplicationException)
			{
				return null;	// RateChangeStream has closed the file
			}
		}

		public double getFineDuration()
		{
			Layout layout = readLayout();
			return (double)layout.dataLen / layout.byteRate;
		}
	}
}
