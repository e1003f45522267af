using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Zalnodor.Controls;
using Zalnodor.Music.Database;
using Zalnodor.Music.Types;
using Zalnodor.Utility;

namespace Zalnodor.Tests
{
	/// <summary>
	/// The player jobs of the main window's target panels: sync and its abort, the player's database update request,
	/// the SD-ripping panel and a full drive. Each runs from the program's start as Program.Main makes it (MainFrameForm
	/// under Xvfb, in an empty home) with songs made with sox, lame and ffmpeg, on a player's drive (the stand-in folder
	/// E:) registered through the program's own registration; the drive and the library database are read back.
	/// </summary>
	public class DeviceJobTests : MainWindowJobs
	{
		static readonly string Songs = MakeSongs();

		uint _target;

		public DeviceJobTests() : base("dev")
		{
		}

		/// <summary>a1, a2, b1: 2 s MP3 songs; v1: a 1 s AVI video.</summary>
		static string MakeSongs()
		{
			string dir = Path.Combine(Path.GetTempPath(), "zal-dev-songs-" + Process.GetCurrentProcess().Id);
			Directory.CreateDirectory(dir);
			int hz = 300;
			foreach (var s in new[] { "a1 Alpha First Morning 1", "a2 Alpha First Noon 2", "b1 Beta Blue Ocean 1" })
			{
				string[] t = s.Split(' ');
				Run(dir, "sox", "-n -r 44100 -c 2 -b 16 tone.wav synth 2 sine " + (hz += 110));
				Run(dir, "lame", string.Format("--quiet --add-id3v2 --tt {3} --ta {1} --tl {2} --tn {4} --ty 2001 tone.wav {0}.mp3", t));
			}
			Run(dir, "ffmpeg", "-v error -y -f lavfi -i testsrc=size=32x32:rate=10 -i tone.wav -t 1 -c:v mpeg4 -c:a pcm_s16le -metadata title=Clip v1.avi");
			File.Delete(Path.Combine(dir, "tone.wav"));
			return dir;
		}

		string Drive { get { return Path.Combine(_home, "drives", "E:"); } }
		string SystemDir { get { return Path.Combine(Drive, "zalnodor.dap"); } }
		string MyMusic { get { return Path.Combine(Drive, "MyMusic"); } }

		/// <summary>Imports the songs and the video (as File › import runs it) and registers the player's drive E: through its registration wizard.</summary>
		protected override void Prepare(MainFrameForm main)
		{
			AnalysisOff(main);
			Answer("No");	// "analyze the imported songs now?"
			Call(main, "FileImportExecute", Directory.GetFiles(Songs), false, 0u, "");
			_target = Register(main, "E:", "Player", "11JJN");
		}

		/// <summary>The drives the stand-in's drive watcher saw at its last look.</summary>
		static readonly FieldInfo SeenDrives = typeof(MainFrameForm).Assembly.GetType("Zalnodor.DeviceChange").GetField("_units", BindingFlags.Static | BindingFlags.NonPublic);

		/// <summary>Attaches a player's drive and registers it, of that model, through the program's registration wizard.</summary>
		uint Register(MainFrameForm main, string letter, string name, string model)
		{
			// The stand-in's drive watcher (stubs/PlayerDrive/DeviceChange.cs) looks once a second and tells the window of
			// the drives that came or went since: the drive of the test before must be seen gone, or this one is never seen
			// to come; and this one is registered once the window was told of it, not while the news of it is on its way.
			uint bit = 1u << (letter[0] - 'A');
			PumpUntil(() => ((uint)SeenDrives.GetValue(null) & bit) == 0);
			Directory.CreateDirectory(Path.Combine(_home, "drives", letter));
			// The write probe of the registration names its file "E:\..." (relative here).
			Environment.CurrentDirectory = Path.Combine(_home, "drives");
			IxdavoLibraryTargetTreeNode drive = null;
			PumpUntil(() => ((uint)SeenDrives.GetValue(null) & bit) != 0
				&& (drive = Tree(main).FindNode(n => n.Type == IxdavoLibraryTargetTreeViewNodeType.UnresistTarget && n.DriveLetter == letter)) != null);
			WhenOpened(f => f is TargetInitWizardForm, f =>
			{
				if (model != "")
				{
					WhenOpened(m => m is ModelBrowseForm, m =>
					{
						Get<ListBox>(m, "listBoxModels").SelectedItem = model;
						Get<Button>(m, "buttonOk").PerformClick();
					}, "the model list");
					Get<Button>(f, "buttonBrowseModel").PerformClick();
				}
				Get<TextBox>(f, "textBoxTargetName").Text = name;
				Get<Button>(f, "buttonOk").PerformClick();
			}, "the registration wizard");
			Call(main, "execTargetRegistWidzerd_USB", letter, drive.TargetID.ToString(), letter, ConfirmNewTargetOperationMode.ResisterTarget);
			return Tree(main).FindNode(n => n.Type == IxdavoLibraryTargetTreeViewNodeType.Target && n.Text == name).TargetID;
		}

		static SyncPanel Panel(MainFrameForm main)
		{
			return Get<SyncPanel>(main, "panelTargetInfo");
		}

		static bool Syncing(MainFrameForm main)
		{
			return Get<bool>(main, "_synchronousProcessing");
		}

		/// <summary>Selects a node of the library tree and lets its delayed selection event run.</summary>
		static void Select(MainFrameForm main, TreeNode node)
		{
			Tree(main).Focus();
			Tree(main).SelectedNode = node;
			Pump(500);
		}

		/// <summary>Selects the player's node, which shows its sync panel, and clicks the panel's sync button.</summary>
		static void ClickSync(MainFrameForm main, uint target)
		{
			if (Tree(main).GetSelectedNode() != Tree(main).GetTargetNode(target)) Select(main, Tree(main).GetTargetNode(target));
			Assert.True(Panel(main).Visible, "the sync panel is shown");
			Control button = Get<Control>(Panel(main), "syncExcuteButton");
			Assert.True(button.Enabled, "the sync button is enabled");
			Click(button);
		}

		/// <summary>Runs the message loop until the condition holds (at most 30 s).</summary>
		static void PumpUntil(Func<bool> condition)
		{
			var end = DateTime.Now.AddSeconds(30);
			while (!condition())
			{
				if (DateTime.Now > end) throw new TimeoutException();
				Pump(100);
			}
		}

		/// <summary>Names of the songs the library database marks as synchronized.</summary>
		List<string> SyncedSongs()
		{
			return Query("SELECT SONG_NAME FROM T_SONG_MASTER WHERE TARGET_ID=0 AND SYNCHRONIZED IS NOT NULL AND SYNCHRONIZED<>'' ORDER BY SONG_NAME").Select(r => (string)r[0]).ToList();
		}

		static string[] Files(string dir)
		{
			if (!Directory.Exists(dir)) return new string[0];
			var names = Directory.GetFileSystemEntries(dir, "*", SearchOption.AllDirectories).Where(File.Exists).Select(f => f.Substring(dir.Length + 1)).ToArray();
			Array.Sort(names, StringComparer.Ordinal);
			return names;
		}

		static IMasterDatabase2 Db(MainFrameForm main)
		{
			return Get<IMasterDatabase2>(main, "_dbMaster");
		}

		static string SongId(MainFrameForm main, string title)
		{
			var table = ((MasterDBObject3)(object)Db(main))._T_SONG_MASTER.Table;
			var rows = table.Select("TARGET_ID=0").Where(r => Equals(r["SONG_NAME"], title)).ToArray();
			if (rows.Length != 1) throw new Exception(title + " not in " + string.Join(", ", table.Select("TARGET_ID=0").Select(r => r["SONG_NAME"] + "/" + r["FILE_NAME"])));
			return (string)rows[0]["SONG_ID"];
		}

		[Fact]
		public void Sync_CopiesSongsVideoPlaylistsAndSlideShow_WritesThePlayersDatabase_FollowsTheTransferOptions_ListsUnsupportedFiles()
		{
			string[] listed = null;
			string freeSpace = null;
			RunMain(main =>
			{
				uint car = Register(main, "F:", "Car", "");	// a second player, of a model that plays no videos
				// The player's choice: a playlist of a1, a2 and b1 with a slide show of one picture, and a video playlist of v1.
				var db = Db(main);
				db.AddNewPlaylist(_target, "Mix", PlaylistContentsKind.Song);
				db.ReplacePlaylistSong(_target, "Mix", new[] { SongId(main, "Morning"), SongId(main, "Noon"), SongId(main, "Ocean") });
				using (var picture = new Bitmap(64, 48))
					((MasterDBObject3)(object)db).ReplacePictureList(_target, "Mix", new IPictureContents[] { PictureContents.FromImage(picture) });
				db.AddNewPlaylist(_target, "Clips", PlaylistContentsKind.Video);
				db.ReplacePlaylistSong(_target, "Clips", new[] { SongId(main, "Clip") });
				// Options › transfer: files of the same name are not overwritten; a file that can't be written is passed over.
				Settings["Trans_SameName"] = 2;
				Settings["Trans_NotTrans"] = 1;
				Directory.CreateDirectory(Path.Combine(MyMusic, "a2.mp3"));	// no file can be written there
				File.WriteAllText(Path.Combine(MyMusic, "a1.mp3"), "mine");

				Answer("OK");	// "sync completed"
				ClickSync(main, _target);
				PumpUntil(() => !Syncing(main) && _waiting.Count == 0);
				Pump(500);
				freeSpace = Get<ToolStripStatusLabel>(main, "statusStrip_Target_Label").Text;

				db.AddNewPlaylist(car, "Clips", PlaylistContentsKind.Video);
				db.ReplacePlaylistSong(car, "Clips", new[] { SongId(main, "Clip") });
				Answer("Yes");	// "some files could not be transferred: show them?"
				WhenOpened(f => f is SongListForm, f =>
				{
					listed = ((ListView)f.Controls.Find("listViewSongs", true)[0]).Items.Cast<ListViewItem>().Select(i => i.SubItems[3].Text).ToArray();
					f.Close();
				}, "the list of unsupported files");
				Answer("OK");
				ClickSync(main, car);
				PumpUntil(() => !Syncing(main) && _waiting.Count == 0);
			});
			string[] files = Files(Drive);
			Assert.Equal("mine", File.ReadAllText(Path.Combine(MyMusic, "a1.mp3")));
			Assert.True(Directory.Exists(Path.Combine(MyMusic, "a2.mp3")));
			Assert.Contains(Path.Combine("MyMusic", "b1.mp3"), files);
			Assert.Contains(files, f => f.EndsWith("v1.avi"));
			Assert.True(new FileInfo(Path.Combine(SystemDir, "music.dap")).Length > 0, "music.dap");
			Assert.True(new FileInfo(Path.Combine(SystemDir, "video.dap")).Length > 0, "video.dap");
			Assert.NotEmpty(Files(Path.Combine(SystemDir, "mbart")));
			Assert.Subset(new HashSet<string>(SyncedSongs()), new HashSet<string> { "Clip", "Ocean" });
			Assert.StartsWith(Text("String_MemoryStatus_FreeArea") + " : ", freeSpace);
			Assert.Equal(new[] { Text("String_SyncProc_Completed"), Text("String_Confirm_SyncUnsupportedFileType"), Text("String_SyncProc_Completed") }, _messages.Skip(1));
			Assert.Equal(new[] { "v1.avi" }, listed);
			Assert.DoesNotContain(Files(Path.Combine(_home, "drives", "F:")), f => f.EndsWith(".avi"));
		}

		[Fact]
		public void Sync_IsAbortedByItsButtonAndByClosingTheWindow_AfterConfirming()
		{
			bool openAfterClose = false;
			RunMain(main =>
			{
				var db = Db(main);
				db.AddNewPlaylist(_target, "Mix", PlaylistContentsKind.Song);
				db.ReplacePlaylistSong(_target, "Mix", new[] { SongId(main, "Morning"), SongId(main, "Noon"), SongId(main, "Ocean") });
				// Options › transfer: a file of the same name is asked about.
				Settings["Trans_SameName"] = 3;
				Directory.CreateDirectory(MyMusic);
				File.WriteAllText(Path.Combine(MyMusic, "a1.mp3"), "mine");

				Select(main, Tree(main).GetTargetNode(_target));
				Pump(1500);	// the drive's watcher has seen the file
				foreach (bool byClosing in new[] { false, true })
				{
					WhenOpened(f => f is ConfirmOverwiteForm, f =>
					{
						Pump(200);
						Get<Button>(f, "buttonNo").PerformClick();
					}, "the overwrite question");
					Answer("Yes");	// "abort the sync?"
					// The library held by the test keeps the sync waiting at its start, the window usable.
					using (db.Lock())
					{
						ClickSync(main, _target);
						Pump(300);
						Assert.True(Syncing(main), "the sync has started");
						if (byClosing) main.Close();
						else Click(Get<Control>(Panel(main), "syncExcuteButton"));
					}
					PumpUntil(() => !Syncing(main) && _waiting.Count == 0);
				}
				openAfterClose = main.Visible && !main.IsDisposed;
			});
			Assert.True(openAfterClose, "the window stays open while its sync is aborted");
			Assert.Equal(new[] { Text("String_SyncProc_DoesAbortSyncProc"), Text("String_SyncProc_DoesAbortSyncProc") }, _messages.Skip(1));
			Assert.Equal("mine", File.ReadAllText(Path.Combine(MyMusic, "a1.mp3")));
			Assert.False(File.Exists(Path.Combine(SystemDir, "music.dap")));
			Assert.Empty(SyncedSongs());
		}

		[Fact]
		public void FullDrive_IsRefusedWithAMessage_AndSyncsOnceThereIsRoom()
		{
			File.WriteAllText(Drive + ".size", (4 << 20).ToString());	// a 4 MB player
			string filler = Path.Combine(Drive, "full.bin");
			RunMain(main =>
			{
				var db = Db(main);
				db.AddNewPlaylist(_target, "Mix", PlaylistContentsKind.Song);
				db.ReplacePlaylistSong(_target, "Mix", new[] { SongId(main, "Morning"), SongId(main, "Noon"), SongId(main, "Ocean") });
				long used = new DirectoryInfo(Drive).GetFiles("*", SearchOption.AllDirectories).Sum(f => f.Length);
				File.WriteAllBytes(filler, new byte[(4 << 20) - used - 50000]);

				// The sync stops where the drive is full, says so, and leaves the player as it was plus what fitted.
				Answer("OK");	// "not enough free space"
				ClickSync(main, _target);
				PumpUntil(() => !Syncing(main) && _waiting.Count == 0);
				Assert.Equal(new[] { "a1.mp3" }, Files(MyMusic));
				Assert.False(File.Exists(Path.Combine(SystemDir, "music.dap")));
				Assert.Empty(SyncedSongs());
				Assert.True(Get<Control>(Panel(main), "syncExcuteButton").Enabled, "the sync button is usable again");

				File.Delete(filler);
				Answer("OK");	// "sync completed"
				ClickSync(main, _target);
				PumpUntil(() => !Syncing(main) && _waiting.Count == 0);
			});
			Assert.Equal(new[] { "There is not enough free space on the target device.", Text("String_SyncProc_Completed") }, _messages.Skip(1));
			Assert.Equal(new[] { "a1.mp3", "a2.mp3", "b1.mp3" }, Files(MyMusic));
			Assert.True(File.Exists(Path.Combine(SystemDir, "music.dap")));
			Assert.Equal(new[] { "Morning", "Noon", "Ocean" }, SyncedSongs());
		}

		[Fact]
		public void UnpluggedPlayer_IsRefusedWithAMessage_AndTheSyncButtonIsUsableAgain()
		{
			RunMain(main =>
			{
				Select(main, Tree(main).GetTargetNode(_target));
				Directory.Delete(Drive, true);
				Answer("OK");	// "the folder is not there"
				ClickSync(main, _target);
				PumpUntil(() => _waiting.Count == 0);
				Assert.True(Get<Control>(Panel(main), "syncExcuteButton").Enabled, "the sync button is usable again");
			});
			Assert.Equal(new[] { Text("String_NoExistFolderPathForCDImage") }, _messages.Skip(1));
		}

		[Fact]
		public void SyncPanel_ShowsTheSelectedPlayer_AndItsUpdateButtonRenamesIt()
		{
			string[] shown = null;
			File.WriteAllText(Drive + ".size", (100 << 20).ToString());	// a 100 MB player
			RunMain(main =>
			{
				Select(main, Tree(main).GetTargetNode(_target));
				shown = new[] { "textBoxTargetNameValue", "labelTargetModelNameValue", "labelTargetMediaSizeValue", "textBoxTargetFolderPathValue" }
					.Select(c => Get<Control>(Panel(main), c).Text).ToArray();
				Get<TextBox>(Panel(main), "textBoxTargetNameValue").Text = " Car ";
				Answer("Yes");	// "update the target information?"
				Click(Get<Button>(Panel(main), "buttonUpdateTargetInfo"));
				Assert.Equal("Car", Tree(main).GetTargetNode(_target).Text);
			});
			Assert.Equal(new[] { "Player", "11JJN", "100.0 MB", Drive + "/" }, shown);
			Assert.Equal(Text("String_Message_ConfirmUpdateTargetInfo"), _messages.Last());
			Assert.Equal(new object[] { "Car" }, Query("SELECT TARGET_NAME FROM T_TARGET WHERE TARGET_ID=@p0", (int)_target).Single());
			var formatter = (System.Runtime.Serialization.IFormatter)Activator.CreateInstance(typeof(MainFrameForm).Assembly.GetType("Zalnodor.Music.File.ConfigSettingsFormatter"));
			using (Stream fs = File.OpenRead(Path.Combine(SystemDir, "config.settings")))
				Assert.Equal("Car", ((ITargetDevice)formatter.Deserialize(fs)).TargetName);
		}

		[Fact]
		public void FlashUpdate_PendingKeepsTheRequest_UpdateStopsAtTheLicenceCheck_DeleteRemovesIt()
		{
			string request = Path.Combine(SystemDir, "dbupdaterequest.xml"), input = Path.Combine(SystemDir, "dbupdaterequest.dap3");
			int requests;
			var asked = new List<bool>();
			using (var server = new ZalnodorStubs.SerialPatternServer(LicenceSite.GetLeftPart(UriPartial.Authority) + "/"))
			{
				RunMain(main =>
				{
					CheckLicenceAtSite();
					// The player asks for its disc database to be brought up to date.
					File.WriteAllText(request, "<DbUpdateRequest><DatabaseInfo><DatabaseKind>WWN</DatabaseKind><Serial>0123</Serial>" +
						"<InputFile type=\"dap3\" delete=\"yes\">dbupdaterequest.dap3</InputFile></DatabaseInfo>" +
						"<TOCRequest><TOC>1 150 20000</TOC></TOCRequest></DbUpdateRequest>");
					File.WriteAllBytes(input, new byte[100]);

					foreach (string choice in new[] { "radioButtonPending", "radioButtonUpdate", "radioButtonDelete" })
					{
						WhenOpened(f => f is ConfirmFlushUpdateForm, f =>
						{
							Get<RadioButton>(f, choice).Checked = true;
							Get<Button>(f, "buttonYes").PerformClick();
						}, "the update request " + choice);
						if (choice == "radioButtonUpdate") AnswerLicenceCheck();
						// The player's node selected (again).
						Select(main, Tree(main).GetTargetNode(_target).Nodes[0]);
						Select(main, Tree(main).GetTargetNode(_target));
						PumpUntil(() => _waiting.Count == 0);
						asked.Add(File.Exists(request) && File.Exists(input));
					}
				});
				requests = server.RequestCount;
			}
			Assert.Equal(new[] { true, true, false }, asked);
			Assert.False(File.Exists(input));
			Assert.False(File.Exists(Path.Combine(SystemDir, "dbupdateresponse.dap3")));
			Assert.Equal(1, requests);
			Assert.Equal(new[] { Text("String_Message_SerialCertification_NG") }, _messages.Skip(1));
			Assert.NotEqual(11, Convert.ToInt32(Settings["SerialCertificateDone"]) % 13);
			Assert.Single(Query("SELECT TARGET_ID FROM T_TARGET WHERE TARGET_ID=@p0", (long)_target));
		}

		[Fact]
		public void SdRipping_CreateStopsAtTheLicenceCheck_DeleteRemovesTheDatabase()
		{
			int requests;
			bool deleteEnabled = true;
			using (var server = new ZalnodorStubs.SerialPatternServer(LicenceSite.GetLeftPart(UriPartial.Authority) + "/"))
			{
				RunMain(main =>
				{
					CheckLicenceAtSite();
					// A card with the songs the player ripped, the database made for them, and the player's update request.
					Directory.CreateDirectory(SystemDir);
					File.WriteAllBytes(Path.Combine(SystemDir, "music.dap"), new byte[100]);
					File.WriteAllText(Path.Combine(SystemDir, "sdrippinginfo.xml"), "<SDRippingInfo/>");
					string ripped = Path.Combine(Drive, "zalnodor.direct.rec", "memory13", "db");
					Directory.CreateDirectory(ripped);
					File.WriteAllText(Path.Combine(ripped, "MemoryAlbumList.jdb2"), "jdb2");
					File.WriteAllText(Path.Combine(SystemDir, "dbupdaterequest.xml"), "<DbUpdateRequest><DatabaseInfo><DatabaseKind>WWN</DatabaseKind>" +
						"<Serial>0123</Serial></DatabaseInfo><TOCRequest><TOC>1 150 20000</TOC></TOCRequest></DbUpdateRequest>");

					// Its request left pending, the player's node shows the SD-ripping panel for its drive.
					WhenOpened(f => f is ConfirmFlushUpdateForm, f =>
					{
						Get<RadioButton>(f, "radioButtonPending").Checked = true;
						Get<Button>(f, "buttonYes").PerformClick();
					}, "the update request");
					Select(main, Tree(main).GetTargetNode(_target).Nodes[0]);
					Select(main, Tree(main).GetTargetNode(_target));
					PumpUntil(() => _waiting.Count == 0);
					Select(main, Tree(main).GetTargetNode(_target).Nodes[0]);
					Select(main, Tree(main).GetTargetNode(_target));
					var panel = Get<Zalnodor.AppControls.AppSDRippingTargetPanel>(main, "panelSDRipping");
					Assert.True(panel.Visible && panel.ButtonDeleteDatabase.Enabled);
					Assert.Equal('E', panel.TargetDrive);

					AnswerLicenceCheck();
					Click(panel.ButtonCreateDatabase);
					PumpUntil(() => _waiting.Count == 0);

					Answer("Yes");	// "delete the database?"
					Answer("OK");	// "deleted"
					Click(panel.ButtonDeleteDatabase);
					PumpUntil(() => _waiting.Count == 0);
					deleteEnabled = panel.ButtonDeleteDatabase.Enabled;
				});
				requests = server.RequestCount;
			}
			Assert.Equal(1, requests);
			Assert.Equal(new[] { Text("String_Message_SerialCertification_NG"), Text("String_Confirm_DeleteDatabase"), Text("String_Progress_DatabaseDeleted") }, _messages.Skip(1));
			Assert.False(File.Exists(Path.Combine(SystemDir, "music.dap")));
			Assert.False(File.Exists(Path.Combine(SystemDir, "sdrippinginfo.xml")));
			Assert.True(File.Exists(Path.Combine(SystemDir, "config.settings")), "the registration stays");
			Assert.False(deleteEnabled);
		}
	}
}
