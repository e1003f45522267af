/*
 * Opens a real library database file in a fresh temp folder, stores songs, playlists, smart
 * playlists, watch folders and devices through IMasterDatabase2, then closes and reopens it to
 * check what was read back. Open creates the file only when it is missing and runs CleanupEvery
 * before each open, so a reopen goes through the same steps as the first open. Song builds a
 * SongInfo whose creation-date attribute lies daysOld days before now, which smart date rules
 * compare against. Names returns song names in the order the database's selection gives them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using Xunit;
using Zalnodor.Music.Database;
using Zalnodor.Music.Types;
using Zalnodor.Utility;

namespace Zalnodor.Tests
{
	/// <summary>
	/// The library database through MasterDBObject3 as MainFrameForm makes and opens it, on a file in a
	/// temp folder. Playlists live on target 1; the library (target 0) holds the songs.
	/// </summary>
	public class DatabaseTests : IDisposable
	{
		/// <summary>
		/// The Guid keeps each test's folder apart, since xUnit makes a new instance of the class
		/// for every test.
		/// </summary>
		readonly string _dir = Path.Combine(Path.GetTempPath(), "zal-db-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// The database sits in a subfolder of _dir, so the recursive delete in Dispose removes it
		/// too.
		/// </summary>
		string DbPath { get { return Path.Combine(_dir, "SOLRITO4", "zalnodor.db"); } }

		public void Dispose()
		{
			if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
		}

		IMasterDatabase2 Open()
		{
			// Creating only when missing is what lets a second Open in the same test see the data
			// stored before Close.
			if (!File.Exists(DbPath)) DatabaseUpdater.CreateDatabase(DbPath);
			DatabaseUpdater.CleanupEvery(DbPath);
			var db = DatabaseObjectBuilder.CreateMasterDBObject2();
			db.OpenDatabase(DbPath);
			return db;
		}

		static void Close(IMasterDatabase2 db)
		{
			db.CloseDatabase();
			((IDisposable)db).Dispose();
		}

		/// <summary>
		/// FILE_SIZE is 1000 plus the rating, e.g. rating 5 gives 1005. With daysOld 2 the creation
		/// date is two days ago, inside a 30-day rule; with 40 or 400 it falls outside.
		/// </summary>
		static SongInfo Song(string name, string artist, string album, int rating, int daysOld, string ext = "mp3")
		{
			var s = new SongInfo();
			s.SONG_ID = Guid.NewGuid().ToString();
			s.SONG_NAME = name; s.ARTIST_NAME = artist; s.ALBUM_NAME = album; s.USER_RATING = rating;
			s.FILE_NAME = name + "." + ext; s.FILE_EXT = ext; s.FILE_DIR = new ManagedFilePath("/music/" + artist + "/");
			s.FILE_SIZE = 1000 + rating; s.DURATION = 180; s.SAMPLE_RATE = 44100; s.SAMPLE_BIT = 16; s.SAMPLE_CH = 2;
			// A fixed UTC file date lets the read-back be compared after ToUniversalTime.
			s.BIT_RATE = 128000; s.ENC_TYPE = ext.ToUpper(); s.FILE_DATE = new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc);
			var created = new SongAttribute { ATT_ID = 1002, ATT_SUB_ID = 0 };	// file creation date (FILE_CREATE_DATE)
			// One formatted date string; the reopen test checks that exactly one value comes back.
			created.STR_VALUE.Add(DateTime.UtcNow.AddDays(-daysOld).FormatSOLBETORDateTime());
			s.SONGATT.Add(created);
			return s;
		}

		static string Add(IMasterDatabase2 db, SongInfo s)
		{
			// Songs go to target 0, the library; the callback passed returns true for every call.
			return db.AddSong_NoEvent(0, s, (o, n) => true);
		}

		static List<string> Names(IMasterDatabase2 db, uint target, string playlist)
		{
			var snap = db.CreateSnapshot();
			// An empty filter leaves the selection to the target and playlist alone, and
			// FilteredView keeps the order that selection gives, which the assertions check.
			db.SelectSnapshot(snap, new SongSelectParams { TargetDevice = target, PlaylistName = playlist }, new SongFilterParams());
			return snap.FilteredView.Cast<DataRowView>().Select(r => (string)r["SONG_NAME"]).ToList();
		}

		static void AddSmart(IMasterDatabase2 db, string name, SmartPlaylistProperty prop)
		{
			db.AddNewPlaylist(1, name, PlaylistContentsKind.Song);
			// The rule set is stored as text under attribute 2002, sub-ID 1, of the playlist
			// looked up by name.
			db.SetPlaylistAtt(1, db.GetPlaylistID(1, name), 2002, 1, new[] { 1 }, new[] { SmartPlaylistFunction.ToString(prop) });
		}

		static SmartPlaylistProperty Rule(SmartPlaylistTarget target, SmartPlaylistOperatorType op, string value,
			SmartPlaylistDateUnit unit = SmartPlaylistDateUnit.None)
		{
			var prop = new SmartPlaylistProperty();
			prop.Rules.Add(new SmartPlaylistRuleRecord { Target = target, Operator = op, Value = value, DateUnit = unit, UseCondition = true });
			// Sorting by album name explains the orders expected later: album "Mid" comes before
			// "Zeta", so C precedes A.
			prop.SortOrder = SmartPlaylistSortOrderType.ALBUM_NAME;
			return prop;
		}

		static byte[] Png()
		{
			// A fresh 2×3 PNG is encoded on each call; the byte comparisons after reopening rely
			// on equal bitmaps encoding to equal bytes.
			using (var bmp = new Bitmap(2, 3))
			using (var ms = new MemoryStream())
			{
				bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
				return ms.ToArray();
			}
		}

		[Fact]
		public void CreateStoreCloseReopenAndReadBack()
		{
			var db = Open();
			Assert.True(File.Exists(DbPath));
			var a = Song("a", "Alpha", "One", 5, 1);
			a.PICT_ID = new PictureContents(Png());
			var b = Song("b", "Beta", "Two", 1, 1);
			Add(db, a); Add(db, b);
			// The int array is read back by index, and the check after reopening looks for 7 at
			// index 2.
			db.SetSongAtt(b.SONG_ID, 1001, 1, new[] { 0, 0, 7, 0 }, null);
			db.AddNewPlaylist(1, "Mix", PlaylistContentsKind.Song);
			// The playlist keeps the order given, b before a, and ReadPlaylistSong returns it
			// unchanged.
			db.ReplacePlaylistSong(1, "Mix", new[] { b.SONG_ID, a.SONG_ID });
			// Rating above 3 matches a (5) but not b (1).
			AddSmart(db, "Best", Rule(SmartPlaylistTarget.USER_RATING, SmartPlaylistOperatorType.Bigger, "3"));
			// A newly created database has no watch folders.
			Assert.Empty(db.ReadWatchFolders());
			db.WriteWatchFolders(new[] { "/music/in", "/music/more" });
			db.AddDevice(new TestDevice());
			Close(db);

			db = Open();
			var ra = db.FindSongByID(0, a.SONG_ID);
			Assert.Equal("Alpha", ra.ARTIST_NAME);
			Assert.Equal("a.mp3", ra.FILE_NAME);
			Assert.Equal("/music/Alpha/", ra.FILE_DIR.ManagedPath);
			Assert.Equal(5, ra.USER_RATING);
			Assert.Equal(a.FILE_DATE, ra.FILE_DATE.ToUniversalTime());
			Assert.Equal(Png(), ra.PICT_ID.Bytes);
			var rb = db.FindSongByID(0, b.SONG_ID);
			Assert.Contains(rb.SONGATT.Cast<ISongAttribute>(), t => t.ATT_ID == 1001 && t.ATT_SUB_ID == 1 && t.INT_VALUE[2] == 7);
			Assert.Contains(rb.SONGATT.Cast<ISongAttribute>(), t => t.ATT_ID == 1002 && t.STR_VALUE.Count == 1);
			Assert.Equal(new[] { b.SONG_ID, a.SONG_ID }, db.ReadPlaylistSong(1, "Mix"));
			Assert.Equal(new[] { "b", "a" }, Names(db, 1, "Mix"));
			// Playlist names come back as lowercase keys, so "Mix" and "Best" appear as "mix" and
			// "best".
			Assert.Equal(new[] { "best", "mix" }, db.GetAllPlaylistNames(1, PlaylistContentsKind.All).Keys.OrderBy(k => k));
			Assert.Equal(new[] { "a" }, Names(db, 1, "Best"));
			// Target 0 with an empty playlist name selects the whole library.
			Assert.Equal(new[] { "a", "b" }, Names(db, 0, ""));
			Assert.Equal(new[] { "/music/in", "/music/more" }, db.ReadWatchFolders());
			// The single device stored is the first T_TARGET row; its name and icon are
			// TestDevice's defaults.
			var target = db.GetTable("T_TARGET").Rows[0];
			Assert.Equal("Test player", target["TARGET_NAME"]);
			Assert.Equal(Png(), (byte[])target["ICON_IMAGE"]);
			Close(db);
		}

		/// <summary>A stored device of a program class whose ICON_IMAGE is NULL is still loaded, with no icon.</summary>
		[Fact]
		public void DeviceWithoutIconIsLoaded()
		{
			var db = Open();
			db.AddDevice(new StandardUSBDevice { TargetID = 7, TargetFolder = new ManagedFilePath("/media/player/"), Icon = new PictureContents(Png()), TargetName = "Player" });
			Close(db);
			// A raw provider connection writes NULL into the stored icon directly; exactly one row
			// is expected because a single device was added.
			using (var conn = DatabaseObjectBuilder.GetProviderFactory().CreateConnection())
			{
				conn.ConnectionString = "data source=" + DbPath;
				conn.Open();
				using (var cmd = conn.CreateCommand())
				{
					cmd.CommandText = "update T_TARGET set ICON_IMAGE=NULL";
					Assert.Equal(1, cmd.ExecuteNonQuery());
				}
			}

			db = Open();
			Assert.Equal("Player", db.TargetDevices[7].TargetName);
			Assert.Null(db.TargetDevices[7].Icon);
			Close(db);
		}

		[Fact]
		public void DeleteSongsRemovesTheirPlaylistEntries()
		{
			var db = Open();
			var songs = new[] { Song("a", "A", "X", 1, 1), Song("b", "B", "X", 1, 1), Song("c", "C", "X", 1, 1) };
			foreach (var s in songs) Add(db, s);
			db.AddNewPlaylist(1, "All", PlaylistContentsKind.Song);
			db.ReplacePlaylistSong(1, "All", songs.Select(s => s.SONG_ID).ToList());
			// DeleteSongs returns true here, and the checks that follow show the song leaving both
			// the library and the playlist.
			Assert.True(db.DeleteSongs(0, new[] { songs[1].SONG_ID }, null));
			Assert.Null(db.FindSongByID(0, songs[1].SONG_ID));
			Assert.Equal(new[] { "a", "c" }, Names(db, 1, "All"));
			Close(db);

			db = Open();
			Assert.Null(db.FindSongByID(0, songs[1].SONG_ID));
			Assert.Equal(new[] { songs[0].SONG_ID, songs[2].SONG_ID }, db.ReadPlaylistSong(1, "All"));
			// The deleted song's attribute rows are gone as well after reopening.
			Assert.Empty(db.GetSongAttTable().Select().Where(r => Equals(r["SONG_ID"], songs[1].SONG_ID)));
			Close(db);
		}

		[Fact]
		public void OtherSchemaVersionIsRefused()
		{
			DatabaseUpdater.CreateDatabase(DbPath);
			var fact = DatabaseObjectBuilder.GetProviderFactory();
			using (var conn = fact.CreateConnection())
			{
				conn.ConnectionString = "data source=" + DbPath;
				conn.Open();
				using (var cmd = conn.CreateCommand())
				{
					// Changing the stored version string under ATT_ID 1, sub-ID 1, makes
					// OpenDatabase reject the file as InvalidSchema.
					cmd.CommandText = "update T_DBATT set STR_VALUE1=@v where ATT_ID=1 and ATT_SUB_ID=1";
					var p = cmd.CreateParameter();
					p.ParameterName = "@v";
					p.Value = "3.0.0";
					cmd.Parameters.Add(p);
					Assert.Equal(1, cmd.ExecuteNonQuery());
				}
			}
			var db = DatabaseObjectBuilder.CreateMasterDBObject2();
			var e = Assert.Throws<MusicDatabaseException>(() => db.OpenDatabase(DbPath));
			Assert.Equal(MusicDatabaseException.ErrorType.InvalidSchema, e.errorType);
			// Close is still called although opening failed.
			Close(db);
		}

		/// <summary>
		/// Alpha Band and Alphabet are rated above 3; only Alpha Band's file is younger than 30 days; the
		/// video is never part of a smart playlist.
		/// </summary>
		[Fact]
		public void SmartPlaylistSelectsBySmartRules()
		{
			var db = Open();
			Add(db, Song("A", "Alpha Band", "Zeta", 5, 2));
			Add(db, Song("B", "Beta", "Alpha", 2, 40));
			Add(db, Song("C", "Alphabet", "Mid", 4, 400));
			Add(db, Song("V", "Alpha Video", "Clips", 5, 1, "wmv"));

			AddSmart(db, "text", Rule(SmartPlaylistTarget.ARTIST_NAME, SmartPlaylistOperatorType.Included, "alpha"));
			AddSmart(db, "number", Rule(SmartPlaylistTarget.USER_RATING, SmartPlaylistOperatorType.Bigger, "3"));
			AddSmart(db, "date", Rule(SmartPlaylistTarget.FILE_CREATE_DATE, SmartPlaylistOperatorType.Within, "30", SmartPlaylistDateUnit.Day));
			var limit = new SmartPlaylistProperty { UseRules = false, ExceedLimit = true, LimitType = SmartPlaylistLimitType.Songs, LimitValue = 2 };
			limit.SortOrder = SmartPlaylistSortOrderType.ALBUM_NAME;
			AddSmart(db, "limit", limit);
			AddSmart(db, "sort", new SmartPlaylistProperty { UseRules = false, SortOrder = SmartPlaylistSortOrderType.USER_RATING });

			// "alpha" matches Alpha Band and Alphabet but not Beta, so the match ignores case;
			// sorted by album, Mid comes before Zeta.
			Assert.Equal(new[] { "C", "A" }, Names(db, 1, "text"));
			Assert.Equal(new[] { "C", "A" }, Names(db, 1, "number"));
			// Only A, created two days ago, is inside 30 days; B is 40 days old and C 400.
			Assert.Equal(new[] { "A" }, Names(db, 1, "date"));
			// With no rules the two-song limit takes the first two by album: Alpha (B), then Mid
			// (C); Zeta (A) is cut.
			Assert.Equal(new[] { "B", "C" }, Names(db, 1, "limit"));
			// Ratings 5, 4, 2 give A, C, B, highest first.
			Assert.Equal(new[] { "A", "C", "B" }, Names(db, 1, "sort"));
			Close(db);
		}

		/// <summary>
		/// A device as AddDevice stores it; it is not part of the program, so ReadDevices skips it.
		/// </summary>
		public class TestDevice : ITargetDevice
		{
			/// <summary>
			/// ID 7 is the ID under which the stored device is later looked up.
			/// </summary>
			public uint TargetID { get; set; } = 7;
			public TargetKind TargetKind { get; set; }
			public IManagedFilePath TargetFolder { get; set; } = new ManagedFilePath("/media/player/");
			public IPictureContents Icon { get; set; } = new PictureContents(Png());
			public string TargetName { get; set; } = "Test player";
			public uint TargetSize { get; set; } = 1024;
			public string TargetPlayer { get; set; } = "";
			public FileMask FileMask { get; set; }
			public bool IsTransferPicture { get; set; }
			public byte[] ConvertPicture(IPictureContents pict) { return pict.Bytes; }
			public string ExtendProperty { get; set; } = "";
			public IManagedFilePath DatabaseFile { get { return TargetFolder; } }
			public IManagedFilePath SongFolder { get { return TargetFolder; } }
			public IManagedFilePath SystemFolder { get { return TargetFolder; } }
			public IManagedFilePath VideoFolder { get { return TargetFolder; } }
			/// <summary>
			/// MemberwiseClone copies only the references, so a clone shares its TargetFolder and
			/// Icon objects with the original.
			/// </summary>
			public object Clone() { return MemberwiseClone(); }
		}
	}
}
