using System;
using System.IO;
using Zalnodor.Music.Types;
using Zalnodor.Utility;

namespace Zalnodor.Music.File
{
	/// <summary>
	/// AVI 動画ファイルを扱うクラス
	/// </summary>
	/// <remarks>
	/// The duration comes from the avih header through AVIMetaReader; the audio format and the
	/// LIST INFO tags through TagLib#. Tags are read only, and no PCM is given.
	/// </remarks>
	class AVISongFile : ISongFile
	{
		private string mFilePath;

		public AVISongFile(string filePath)
		{
			mFilePath = filePath;
		}

		public string filePath
		{
			get { return mFilePath; }
		}

		/// <summary>
		/// Frames times frame period, in seconds.
		/// </summary>
		private double readDuration()
		{
			// The folder is checked before the file, so a missing folder is reported as
			// DirectoryNotFound rather than FileNotFound.
			if (!System.IO.File.Exists(mFilePath))
			{
				if (!Directory.Exists(Path.GetDirectoryName(mFilePath)))
					throw new MusicFileException(mFilePath, MusicFileException.ErrorType.DirectoryNotFound);
				throw new MusicFileException(mFilePath, MusicFileException.ErrorType.FileNotFound);
			}
			try
			{
				AVIMetaReader reader = new AVIMetaReader(mFilePath);
				// The cast makes the product floating point, e.g. 40000 µs per frame × 250 frames
				// / 1,000,000 = 10.0 seconds.
				return reader.mainHeader.dwMicroSecPerFrame * (double)reader.mainHeader.dwTotalFrames / 1000000.0;
			}
			catch (IOException e)
			{
				// InvalidDataException (not RIFF AVI) and EndOfStreamException (cut file)
				throw new MusicFileException(mFilePath, MusicFileException.ErrorType.UnsupportedFormat, "", e);
			}
		}

		public ISongInfo readSongInfo()
		{
			double duration = readDuration();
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
			// This truncates to whole seconds. getFineDuration returns the fractional value.
			info.DURATION = (int)duration;
			// The rate uses the whole file size, video included, e.g. 10,000,000 bytes over 10 s
			// gives 8,000,000. A zero duration gives 0 instead of dividing by zero.
			info.BIT_RATE = 0 < duration ? (int)(finfo.Length * 8 / duration) : 0;
			SongAttribute attr = new SongAttribute();
			attr.ATT_ID = 1002;
			attr.ATT_SUB_ID = 0;
			attr.STR_VALUE.Add(finfo.CreationTimeUtc.FormatSOLBETORDateTime());
			info.SONGATT.Add(attr);

			try
			{
				using (TagLib.File file = TagLib.File.Create(mFilePath, "video/avi", TagLib.ReadStyle.Average))
				{
					info.SAMPLE_RATE = file.Properties.AudioSampleRate;
					info.SAMPLE_BIT = file.Properties.BitsPerSample;
					info.SAMPLE_CH = file.Properties.AudioChannels;
					WaveSongFile.readTags(file, info);
				}
			}
			catch (Exception e)
			{
				// タグが読めなくてもヘッダの情報は使う
				ExceptionLog.Write(e, "avi:readSongInfo({0})", mFilePath);
			}

			// These fallbacks fill only empty fields, so values read from the tags take
			// precedence.
			if (info.SONG_NAME == "")
				info.SONG_NAME = Path.GetFileNameWithoutExtension(info.FILE_NAME);
			DirectoryInfo albumDir = Directory.GetParent(mFilePath);
			// The parent and grandparent folder names become album and artist. A name containing a
			// separator or colon, as a drive root does, is skipped.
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

		public void writeSongInfo(ISongInfo info)
		{
			throw new NotSupportedException();
		}

		public void restoructSongInfo(ISongInfo info)
		{
			throw new NotSupportedException();
		}

		public void removeSongInfo()
		{
			throw new NotSupportedException();
		}

		public BinaryReader getPCMReader()
		{
			throw new MusicFileException(mFilePath, MusicFileException.ErrorType.UnsupportedFormat);
		}

		/// <summary>
		/// This returns null instead of throwing as getPCMReader does, so callers must check the
		/// result.
		/// </summary>
		public BinaryReader getPCMReaderEx(int outputSampleRate, int outputSampleBit, int outputSampleCh)
		{
			return null;
		}

		public double getFineDuration()
		{
			return readDuration();
		}
	}
}
