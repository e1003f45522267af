/*
 * Builds a temporary library of three songs and a registered player folder, then runs the
 * synchronizer against it and checks what lands on the drive. The constructor points
 * ZALNODOR_DRIVES at a temp drives folder, creates and opens a database, adds the songs, registers
 * the device and gives it a playlist of all three. Each test calls Sync, which builds a fresh
 * synchronizer and runs SyncToTarget. Dispose closes the database, clears the variable and
 * refreshes the path context before deleting the temp tree.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using Xunit;
using Zalnodor.Music.Database;
using Zalnodor.Music.File;
using Zalnodor.Music.File.Sync;
using Zalnodor.Music.Types;

namespace Zalnodor.Tests
{
	/// <summary>
	/// Sync to a player as MainFrameForm does it (SOLRITOSynchronizer.SyncToTarget), onto a stand-in drive E:
	/// (stubs/PlayerDrive) in a temp folder, registered the way the registration wizard does it.
	/// </summary>
	public class SyncTests : IDisposable
	{
		/// <summary>
		/// xUnit creates a new instance for each test, so each test gets its own uniquely named
		/// tree and database.
		/// </summary>
		readonly string _dir = Path.Combine(Path.GetTempPath(), "zal-sync-" + Guid.NewGuid().ToString("N"));
		readonly List<string> _songs = new List<string>();
		readonly IMasterDatabase2 _db;
		readonly ITargetDevice _dev;
		SOLRITOSynchronizer _sync;

		/// <summary>
		/// Register looks up drive letter E, so this folder is named E: and sits under the folder
		/// ZALNODOR_DRIVES names.
		/// </summary>
		string Drive { get { return Path.Combine(_dir, "drives", "E:"); } }
		string SystemDir { get { return Path.Combine(Drive, "zalnodor.dap"); } }

		public SyncTests()
		{
			// This is set before any ManagedPathContext is created or refreshed, so the context
			// sees the drives folder.
			Environment.SetEnvironmentVariable("ZALNODOR_DRIVES", Path.Combine(_dir, "drives"));
			Directory.CreateDirectory(Drive);
			string music = Path.Combine(_dir, "music");
			Directory.CreateDirectory(music);
			string dbPath = Path.Combine(_dir, "zalnodor.db");
			DatabaseUpdater.CreateDatabase(dbPath);
			DatabaseUpdater.CleanupEvery(dbPath);
			_db = DatabaseObjectBuilder.CreateMasterDBObject2();
			_db.OpenDatabase(dbPath);

			var ctx = ManagedPathContext.Create();
			// Song i gets a file of 1000*i zero bytes whose size matches FILE_SIZE; for example,
			// Song2.mp3 holds 2000 bytes.
			for (int i = 1; i <= 3; i++)
			{
				File.WriteAllBytes(Path.Combine(music, "Song" + i + ".mp3"), new byte[1000 * i]);
				var s = new SongInfo();
				s.SONG_ID = Guid.NewGuid().ToString();
				s.SONG_NAME = "Song" + i; s.ARTIST_NAME = "Artist"; s.ALBUM_NAME = "Album"; s.ALBUM_TRACK = i;
				s.FILE_NAME = "Song" + i + ".mp3"; s.FILE_EXT = "mp3"; s.FILE_DIR = ctx.GetManagedPath(music);
				s.FILE_SIZE = 1000 * i; s.DURATION = 180; s.SAMPLE_RATE = 44100; s.SAMPLE_BIT = 16; s.SAMPLE_CH = 2;
				s.BIT_RATE = 128000; s.ENC_TYPE = "MP3"; s.FILE_DATE = DateTime.UtcNow;
				// The returned song ID is kept so the playlist and the tests can refer to the
				// song.
				_songs.Add(_db.AddSong_NoEvent(0, s, (o, n) => true));
			}
			_dev = Register();
			// The playlist holds all three songs in order, which gives the sync something to copy.
			_db.AddNewPlaylist(_dev.TargetID, "Mix", PlaylistContentsKind.Song);
			_db.ReplacePlaylistSong(_dev.TargetID, "Mix", _songs);
		}

		public void Dispose()
		{
			// The database is closed and disposed before its file's folder is deleted below.
			_db.CloseDatabase();
			((IDisposable)_db).Dispose();
			Environment.SetEnvironmentVariable("ZALNODOR_DRIVES", null);
			// The context is refreshed only after the variable is cleared, so it drops the temp
			// drives folder.
			ManagedPathContext.Create().Refresh();
			Directory.Delete(_dir, true);
		}

		static IFormatter Formatter()
		{
			// The formatter is found by name in the assembly of ManagedPathContext; if that type
			// were absent, GetType would return null and CreateInstance would throw.
			return (IFormatter)Activator.CreateInstance(typeof(ManagedPathContext).Assembly.GetType("Zalnodor.Music.File.ConfigSettingsFormatter"));
		}

		/// <summary>
		/// As MainFrameForm's makeUSBTargetInfo and WriteTargetDeviceConfigSetting do.
		/// </summary>
		ITargetDevice Register()
		{
			var ctx = ManagedPathContext.Create();
			// The context is refreshed before CanUseForTarget so that it sees drive E.
			ctx.Refresh();
			var drive = new DriveInfo("E");
			Assert.True(ctx.CanUseForTarget('E'));
			// Capacity is given in MiB: a TotalSize of 2^30 bytes shifted right by 20 gives 1024.
			var dev = StandardTargetDevice.CreateUSBDevice("Player", ctx.GetManagedPathForRemovableTarget(drive.RootDirectory.FullName),
				(uint)(drive.TotalSize >> 20), PictureContents.FromImage(new Bitmap(16, 16)), FileMask.All);
			var ext = new TargetExtendInfo { RegisterdProduct = "SOLBETOR-VX4", ModelType = "11JJN", ModelName = "M824", EnableAlbumArt = true, EnableSabiIntroScan = true };
			ext.AvailableAreaSize = (ulong)drive.AvailableFreeSpace;
			TargetExtendInfo.SetTargetExtendInfo(dev, ext);
			// The config is written under the target folder's real path, and only then is the
			// device added to the database.
			string basePath = ctx.GetRealPath(dev.TargetFolder);
			Directory.CreateDirectory(basePath + "\\zalnodor.dap");
			using (Stream fs = File.Create(basePath + "\\zalnodor.dap\\config.settings"))
				Formatter().Serialize(fs, dev);
			_db.AddDevice(dev);
			return dev;
		}

		/// <summary>
		/// As on MainFrameForm's BackgroundWorker thread, with no synchronization context; deletes and overwrites are allowed,
		/// errors stop.
		/// </summary>
		bool Sync(FileSyncCallback answer = null)
		{
			// The default answer carries on with every operation unless an exception came with it,
			// and then it stops.
			_sync = new SOLRITOSynchronizer(_db, _db.TargetDevices[_dev.TargetID], (n, m) => true,
				answer ?? ((problem, read, write, exception) => exception == null ? FileSyncAnswer.Do : FileSyncAnswer.Stop));
			var context = SynchronizationContext.Current;
			// The previous context is restored in finally, even when SyncToTarget throws.
			SynchronizationContext.SetSynchronizationContext(null);	// a worker thread has none
			try { return _sync.SyncToTarget(); }
			finally { SynchronizationContext.SetSynchronizationContext(context); }
		}

		[Fact]
		public void SongOfAGenreWithoutItsOwnPictureSyncs()
		{
			_db.UpdateSongs(0, _songs.GetRange(0, 1), UpdateSongsMask.GENRE_NAME, new SongInfo { GENRE_NAME = "Ambient" });
			Assert.True(Sync());
			Assert.True(new FileInfo(Path.Combine(SystemDir, "music.dap")).Length > 0);
		}

		[Fact]
		public void SongThePlayerCannotTakeIsReportedUnsupported()
		{
			// Listed as mp3, but the checker goes by the file name, which the player does not take.
			_db.UpdateSongs(0, _songs.GetRange(0, 1), UpdateSongsMask.FILE_NAME, new SongInfo { FILE_NAME = "Song1.xyz" });
			Assert.True(Sync());
			Assert.True(_sync.UnsupportedSongs.ContainsKey(_songs[0]));
		}

		[Fact]
		public void MusicDapHoldsShortFoldersFromTheDrivesRoot()
		{
			Assert.True(Sync());
			using (var r = new BinaryReader(File.OpenRead(Path.Combine(SystemDir, "music.dap"))))
			{
				// The table of contents at 64: the songs' records, their titles, their short folder names.
				r.BaseStream.Position = 64;
				uint songs = r.ReadUInt32(), titles = r.ReadUInt32(), shortFolders = r.ReadUInt32();
				// The first song's short folder: a DAPSTR (length, code size, offset) at 28 in its record.
				r.BaseStream.Position = songs + 28;
				// The length in bytes is the character count times the code size; for example, 9
				// characters of size 1 give 9 bytes.
				int length = r.ReadUInt16() * r.ReadUInt16();
				// The string's offset is relative to the start of the short folder table.
				r.BaseStream.Position = shortFolders + r.ReadUInt32();
				Assert.Equal("/MYMUSIC/", System.Text.Encoding.ASCII.GetString(r.ReadBytes(length)).TrimEnd('\0'));
			}
		}

		[Fact]
		public void PictureSyncStopsBeforeAFileOfTheUsersAtItsPath_WhenTheAnswerIsStop()
		{
			// A user file sits at a path that the picture sync writes to.
			string mine = Path.Combine(SystemDir, "mbart", "mood_s", "00", "00.png");
			Directory.CreateDirectory(Path.GetDirectoryName(mine));
			File.WriteAllText(mine, "mine");
			// Only Delete problems are answered with Stop, so the sync throws ErrorStopException,
			// and the file keeps its text.
			Assert.Throws<ErrorStopException>(() => Sync((problem, read, write, exception) =>
				problem == FileSyncProblem.Delete ? FileSyncAnswer.Stop : FileSyncAnswer.Do));
			Assert.Equal("mine", File.ReadAllText(mine));
		}
	}
}
