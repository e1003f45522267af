/*
 * Builds one shared temporary folder of tagged and untagged media files with sox, lame, flac and
 * ffmpeg, adding the WMA cover through TagLib#. The test class then reads those files through
 * SongFinder, ISongInfo and M4ATagEditor. Tests that write to a file or cut it work on a numbered
 * copy, so the originals stay the same for every other test. Disposing the fixture deletes the
 * whole tree, copies included.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;
using Zalnodor.Music.File;
using Zalnodor.Music.Types;

namespace Zalnodor.Tests
{
	/// <summary>
	/// A 1.5 s tone made with sox, encoded and tagged with lame, flac and ffmpeg, in a folder
	/// "Some Artist/Some Album" so that the folder names can stand in for missing tags.
	/// </summary>
	public sealed class MediaFiles : IDisposable
	{
		/// <summary>
		/// Decoded and written as cover.png before any encoder runs; pictures read back from the
		/// files are compared byte for byte with this same decoded value.
		/// </summary>
		public const string Png = "iVBORw0KGgoAAAANSUhEUgAAAAIAAAACAQMAAABIeJ9nAAAAA1BMVEX/AAAZ4gk3AAAADElEQVQI12NgYGAAAAAEAAEnNCcKAAAAAElFTkSuQmCC";
		/// <summary>
		/// The 32-hex-digit GUID ("N" format) gives each fixture its own folder under the temp
		/// path.
		/// </summary>
		public readonly string Root = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "zal-media-" + Guid.NewGuid().ToString("N"));
		public readonly string Dir;
		/// <summary>
		/// Shared counter behind Copy; Interlocked keeps the numbers unique if copies are made at
		/// once.
		/// </summary>
		int _copies;

		public MediaFiles()
		{
			// The two folder levels make "Some Artist" and "Some Album" the parents of each file,
			// which the untagged-file test expects as artist and album.
			Dir = System.IO.Path.Combine(Root, "Some Artist", "Some Album");
			Directory.CreateDirectory(Dir);
			File.WriteAllBytes(Path("cover.png"), Convert.FromBase64String(Png));
			const string Meta = "-metadata title=TheTitle -metadata artist=TheArtist -metadata album=TheAlbum -metadata genre=Jazz -metadata track=7 -metadata date=1999";
			// tone.wav must exist first: every later command reads it, and cover.png, relative to
			// Dir, the working directory Run sets.
			Run("sox", "-n -r 44100 -c 2 -b 16 tone.wav synth 1.5 sine 440");
			Run("lame", "--quiet --add-id3v2 --tt TheTitle --ta TheArtist --tl TheAlbum --tg Jazz --tn 7 --ty 1999 --ti cover.png tone.wav song.mp3");
			// An untagged mp3, used where names must come from the file and its folders.
			Run("lame", "--quiet tone.wav plain.mp3");
			Run("flac", "-s -f -T TITLE=TheTitle -T ARTIST=TheArtist -T ALBUM=TheAlbum -T GENRE=Jazz -T TRACKNUMBER=7 -T DATE=1999 --picture=cover.png -o song.flac tone.wav");
			// ffmpeg's asf muxer keeps "date" under its own name and writes no WM/Picture: the year
			// goes in as WM/Year, the cover through TagLib#.
			Run("ffmpeg", "-v error -y -i tone.wav -c:a wmav2 " + Meta + " -metadata WM/Year=1999 song.wma");
			// Reopens the WMA that ffmpeg wrote and saves it again with cover.png as its only
			// picture.
			using (TagLib.File wma = TagLib.File.Create(Path("song.wma")))
			{
				wma.Tag.Pictures = new TagLib.IPicture[] { new TagLib.Picture(Path("cover.png")) };
				wma.Save();
			}
			// Both streams are mapped, and the attached_pic disposition marks the copied image as
			// a cover, read back later as the "covr" item.
			Run("ffmpeg", "-v error -y -i tone.wav -i cover.png -map 0 -map 1 -c:a aac -c:v copy -disposition:v attached_pic " + Meta + " song.m4a");
			Run("ffmpeg", "-v error -y -i tone.wav " + Meta + " song.wav");
			// The 32x32 test video is limited to 1.5 s with -t, matching the tone's length.
			Run("ffmpeg", "-v error -y -f lavfi -i testsrc=size=32x32:rate=10 -i tone.wav -t 1.5 -c:v mpeg4 -c:a pcm_s16le " + Meta + " song.avi");
			// a CBR mp3 of 32 kb/s, 6 s, whose first frame (ffmpeg's "Info" frame) has a higher bit rate
			Run("ffmpeg", "-v error -y -f lavfi -i sine=d=6:sample_rate=22050 -b:a 32k cbr.mp3");
		}

		public string Path(string name) { return System.IO.Path.Combine(Dir, name); }

		/// <summary>A fresh copy, for a test that writes to it or cuts it.</summary>
		public string Copy(string name)
		{
			// For example, a first call Copy("song.flac") returns Dir/copy1.flac; the source's
			// extension is kept.
			string copy = Path("copy" + System.Threading.Interlocked.Increment(ref _copies) + System.IO.Path.GetExtension(name));
			File.Copy(Path(name), copy);
			return copy;
		}

		void Run(string file, string args)
		{
			// Waits for the tool to finish; a non-zero exit fails the fixture constructor and
			// thereby every test of the class.
			var p = Process.Start(new ProcessStartInfo(file, args) { WorkingDirectory = Dir, UseShellExecute = false });
			p.WaitForExit();
			Assert.Equal(0, p.ExitCode);
		}

		public void Dispose() { Directory.Delete(Root, true); }
	}

	/// <summary>
	/// xUnit creates one MediaFiles before the first test of this class and disposes it after the
	/// last.
	/// </summary>
	public class MediaFileTests : IClassFixture<MediaFiles>
	{
		readonly MediaFiles media;
		public MediaFileTests(MediaFiles media) { this.media = media; }

		static void AssertTags(ISongInfo info, bool withPicture)
		{
			Assert.Equal("TheTitle", info.SONG_NAME);
			Assert.Equal("TheArtist", info.ARTIST_NAME);
			Assert.Equal("TheAlbum", info.ALBUM_NAME);
			Assert.Equal("Jazz", info.GENRE_NAME);
			Assert.Equal(7, info.ALBUM_TRACK);
			Assert.Equal("1999", info.YEAR);
			// The 1.5 s tone is expected as 1 in whole seconds.
			Assert.Equal(1, info.DURATION);
			if (withPicture)
			{
				Assert.NotNull(info.PICT_ID);
				Assert.Equal(Convert.FromBase64String(MediaFiles.Png), info.PICT_ID.Bytes);
			}
		}

		/// <summary>
		/// Every file is expected at 16 bits; WAV and AVI got no cover, so their picture is not
		/// checked.
		/// </summary>
		[Theory]
		[InlineData("song.mp3", 16, true)]
		[InlineData("song.wma", 16, true)]
		[InlineData("song.flac", 16, true)]
		[InlineData("song.wav", 16, false)]
		[InlineData("song.avi", 16, false)]
		public void ReaderGivesTagsDurationAndPicture(string name, int bits, bool withPicture)
		{
			ISongFile file = SongFinder.GetSongFile(media.Path(name));
			Assert.NotNull(file);
			ISongInfo info = file.readSongInfo();
			AssertTags(info, withPicture);
			Assert.Equal(44100, info.SAMPLE_RATE);
			Assert.Equal(2, info.SAMPLE_CH);
			Assert.Equal(bits, info.SAMPLE_BIT);
			Assert.Equal(name, info.FILE_NAME);
			// ".mp3" becomes "mp3": FILE_EXT is expected without the dot.
			Assert.Equal(Path.GetExtension(name).Substring(1), info.FILE_EXT);
			// The range allows a little padding or trimming around the 1.5 s the tone was made
			// with.
			Assert.InRange(file.getFineDuration(), 1.4, 1.65);
		}

		[Fact]
		public void CbrMp3HasItsRealDurationAndBitRate()
		{
			ISongFile file = SongFinder.GetSongFile(media.Path("cbr.mp3"));
			ISongInfo info = file.readSongInfo();
			// Expected from the stream's 32 kb/s and 6 s, not from the higher rate of its first
			// frame.
			Assert.Equal(6, info.DURATION);
			Assert.Equal(32000, info.BIT_RATE);
			Assert.InRange(file.getFineDuration(), 6.0, 6.1);
		}

		[Fact]
		public void M4ATagEditorReadsTagsDurationAndPicture()
		{
			using (var editor = new M4ATagEditor(media.Path("song.m4a"), false))
			{
				Assert.True(editor.FindType("M4A ", "mp42", "mp41"));
				SampleInfo sample = editor.SampleInfos["soun"];
				Assert.Equal("mp4a", sample.sample_type);
				Assert.Equal(44100u, sample.sample_rate);
				Assert.Equal(2, sample.ch);
				Assert.InRange(sample.fine_duration, 1.4, 1.65);
				Assert.True(0 < sample.avg_bitrate);
				Assert.Equal("TheTitle", editor.GetText("©nam"));
				Assert.Equal("TheArtist", editor.GetText("©ART"));
				Assert.Equal("TheAlbum", editor.GetText("©alb"));
				Assert.Equal("Jazz", editor.GetText("©gen"));
				Assert.Equal("1999", editor.GetText("©day"));
				Assert.Equal(7, editor.GetTrackNumber());
				// Single also requires that there is exactly one cover item.
				Assert.Equal(Convert.FromBase64String(MediaFiles.Png), editor.FindMetaItems("covr").Single().data);
			}
		}

		[Theory]
		[InlineData("song.mp3")]
		[InlineData("song.wma")]
		[InlineData("song.flac")]
		[InlineData("song.wav")]
		public void PropertyEditIsReadBackFromTheFile(string name)
		{
			string path = media.Copy(name);
			ISongInfo info = SongFinder.GetSongFile(path).readSongInfo();
			info.SONG_NAME = "New Title";
			info.ARTIST_NAME = "New Artist";
			info.ALBUM_NAME = "New Album";
			info.GENRE_NAME = "Rock";
			info.ALBUM_TRACK = 12;
			info.YEAR = "2024";
			// A fresh GetSongFile for writing and again for reading, so the values checked come
			// from the file rather than from the edited object.
			SongFinder.GetSongFile(path).writeSongInfo(info);

			ISongInfo back = SongFinder.GetSongFile(path).readSongInfo();
			Assert.Equal("New Title", back.SONG_NAME);
			Assert.Equal("New Artist", back.ARTIST_NAME);
			Assert.Equal("New Album", back.ALBUM_NAME);
			Assert.Equal("Rock", back.GENRE_NAME);
			Assert.Equal(12, back.ALBUM_TRACK);
			Assert.Equal("2024", back.YEAR);
			Assert.Equal(1, back.DURATION);
		}

		[Theory]
		[InlineData("tone.wav")]
		[InlineData("plain.mp3")]
		public void FileWithoutTagsIsNamedAfterFileAndFolders(string name)
		{
			ISongInfo info = SongFinder.GetSongFile(media.Path(name)).readSongInfo();
			Assert.Equal(Path.GetFileNameWithoutExtension(name), info.SONG_NAME);
			Assert.Equal("Some Album", info.ALBUM_NAME);
			Assert.Equal("Some Artist", info.ARTIST_NAME);
			Assert.Equal(0, info.ALBUM_TRACK);
			Assert.Null(info.PICT_ID);
			Assert.Equal(1, info.DURATION);
		}

		[Theory]
		[InlineData("song.mp3")]
		[InlineData("song.wma")]
		[InlineData("song.flac")]
		[InlineData("song.wav")]
		[InlineData("song.avi")]
		public void TruncatedFileIsRefusedAsMusicFileException(string name)
		{
			string path = media.Copy(name);
			using (var stream = new FileStream(path, FileMode.Open))
				stream.SetLength(40);
			Assert.Throws<MusicFileException>(() => SongFinder.GetSongFile(path).readSongInfo());
		}

		[Fact]
		public void FileCutInTheAudioStillGivesItsTags()
		{
			string path = media.Copy("song.flac");
			using (var stream = new FileStream(path, FileMode.Open))
				stream.SetLength(stream.Length / 2);
			Assert.Equal("TheTitle", SongFinder.GetSongFile(path).readSongInfo().SONG_NAME);
		}

		/// <summary>
		/// ffmpeg puts moov after mdat, so half the file has no sound track: M4ASongFile then gives
		/// null, which the import skips.
		/// </summary>
		[Fact]
		public void TruncatedM4AHasNoSoundTrack()
		{
			string path = media.Copy("song.m4a");
			using (var stream = new FileStream(path, FileMode.Open))
				stream.SetLength(stream.Length / 2);
			using (var editor = new M4ATagEditor(path, false))
			{
				// The brand near the start survives the cut; only the sound track's sample
				// information is gone.
				Assert.True(editor.FindType("M4A "));
				Assert.False(editor.SampleInfos.ContainsKey("soun"));
			}
		}

		[Fact]
		public void GenreNumbersAreId3Genres()
		{
			Assert.Equal("Blues", GenreString.GetGenre(0));
			Assert.Equal("Jazz", GenreString.GetGenre(8));
			// Numbers outside the table, below or above it, give an empty string rather than an
			// error.
			Assert.Equal("", GenreString.GetGenre(-1));
			Assert.Equal("", GenreString.GetGenre(500));
		}
	}
}
