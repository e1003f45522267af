using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;
using Zalnodor.Controls;
using Zalnodor.DataManager;
using Zalnodor.Music.Database;
using Zalnodor.Music.Types;
using Zalnodor.Utility;

namespace Zalnodor.Tests
{
	/// <summary>
	/// Options, help, version and the QuickTime notice, each run from the program's start as Program.Main
	/// makes it (MainFrameForm under Xvfb, in an empty home), through the main window's menus and tool bar.
	/// What is stored is read back from the saved settings (Settings.Reload) and the library database.
	/// </summary>
	public class OptionsTests : MainWindowJobs
	{
		readonly List<string> _opened = new List<string>();

		public OptionsTests() : base("opt")
		{
			Environment.SetEnvironmentVariable("ZALNODOR_OPENED", OpenedLog);
			// The browser stand-in (stubs/Browser/xdg-open) first on PATH, as in the README's start command.
			string browser = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(OptionsTests).Assembly.Location), "../../../../stubs/Browser"));
			string path = Environment.GetEnvironmentVariable("PATH");
			if (!path.StartsWith(browser + ":")) Environment.SetEnvironmentVariable("PATH", browser + ":" + path);
		}

		string OpenedLog { get { return Path.Combine(_home, "opened.txt"); } }

		/// <summary>Saves the settings a test starts from, so that the program's start reads them.</summary>
		static void Start(string name, object value)
		{
			Settings[name] = value;
			Settings.Save();
		}

		/// <summary>The value stored for a setting (read back from the saved settings).</summary>
		static object Stored(string name)
		{
			Settings.Reload();
			return Settings[name];
		}

		/// <summary>
		/// Runs the main window (MainWindowJobs.RunMain). Every form that opens on the way is named in _opened and
		/// answered by answer, from a timer of its own: the window's timer runs the job and doesn't tick meanwhile.
		/// </summary>
		void RunMain(Action<MainFrameForm> job, Action<Form> answer = null)
		{
			var seen = new HashSet<Form>();
			using (var watch = new Timer { Interval = 100 })
			{
				watch.Tick += delegate
				{
					foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => !(f is MainFrameForm) && f.Visible).ToArray())
					{
						if (!seen.Add(form)) continue;
						_opened.Add(form.GetType().Name);
						if (!(form is ConfirmStartupFileImportForm) && answer != null) answer(form);
					}
				};
				watch.Start();
				base.RunMain(job);
			}
		}

		/// <summary>Answers a message box with the button of that text (Mono's MessageBoxForm).</summary>
		static void Answer(Form box, string button)
		{
			box.Controls.OfType<Button>().First(b => b.Text == button).PerformClick();
		}

		static bool IsMessageBox(Form form)
		{
			return form.GetType().Name == "MessageBoxForm";
		}

		static void Click(Form form, string button)
		{
			Get<Button>(form, button).PerformClick();
		}

		static void Check(Form form, string box, bool value)
		{
			Get<CheckBox>(form, box).Checked = value;
		}

		static void Select(Form form, string tabPage)
		{
			Get<TabControl>(form, "optionTabControl").SelectedTab = Get<TabPage>(form, tabPage);
		}

		/// <summary>Opens Tools › Options (or the tool bar's button) and drives the dialog.</summary>
		void Options(MainFrameForm main, Action<OptionSettingForm> drive, string item = "mainMenu_ToolMenu_OptionSetting")
		{
			bool opened = false;
			WhenOpened(f => f is OptionSettingForm, f => { opened = true; drive((OptionSettingForm)f); });
			Get<ToolStripItem>(main, item).PerformClick();
			Assert.True(opened, "Options opened");
		}

		/// <summary>Picks the folder in the folder browser that Add opens, and presses its OK.</summary>
		void AddFolder(Form dlg, string folder)
		{
			Get<FolderBrowserDialog>(dlg, "folderWatcherBrowserDialog").SelectedPath = folder;
			WhenOpened(f => f != dlg && f.Text == "Browse For Folder", f => f.AcceptButton.PerformClick());
			Click(dlg, "addFolderButton");
		}

		static IList<string> Listed(Form dlg)
		{
			return Get<ListView>(dlg, "folderPathListView").Items.Cast<ListViewItem>().Select(i => i.Text).ToList();
		}

		/// <summary>Reads the library database the program left, as it opens it.</summary>
		static T ReadLibrary<T>(Func<IMasterDatabase2, T> read)
		{
			var db = DatabaseObjectBuilder.CreateMasterDBObject2();
			db.OpenDatabase(DbPath);
			try { return read(db); }
			finally { db.CloseDatabase(); ((IDisposable)db).Dispose(); }
		}

		/// <summary>A one-second silent 16-bit stereo WAV file.</summary>
		static void Wav(string path)
		{
			int data = 44100 * 4;
			using (var w = new BinaryWriter(File.Create(path)))
			{
				w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + data); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
				w.Write(16); w.Write((short)1); w.Write((short)2); w.Write(44100); w.Write(44100 * 4); w.Write((short)4); w.Write((short)16);
				w.Write(Encoding.ASCII.GetBytes("data")); w.Write(data); w.Write(new byte[data]);
			}
		}

		static uint Column(bool visible, int position)
		{
			return (visible ? 0x01000000u : 0u) | (uint)(position << 16) | 100u;
		}

		[Fact]
		public void Options_DisplayItems_OkStoresTheCheckedColumns_CancelLeavesThem()
		{
			Start("ColumArtist", Column(true, 1));
			Start("ColumBitrate", Column(false, 20));
			RunMain(main =>
			{
				foreach (var button in new[] { "cancelButton", "okButton" })
					Options(main, dlg =>
					{
						Assert.True(Get<CheckBox>(dlg, "checkBoxDisplayItem_Artist").Checked);
						Assert.False(Get<CheckBox>(dlg, "checkBoxDisplayItem_Bitrate").Checked);
						Check(dlg, "checkBoxDisplayItem_Artist", false);
						Check(dlg, "checkBoxDisplayItem_Bitrate", true);
						Click(dlg, button);
					}, button == "okButton" ? "mainMenu_ToolMenu_OptionSetting" : "toolBar_OptionSetting");
				var grid = Get<Zalnodor.AppControls.AppFileListBrowsePanel>(main, "filelist").DataGridView;
				Assert.False(grid.Columns["ARTIST_NAME"].Visible);
				Assert.True(grid.Columns["BIT_RATE"].Visible);
			});
			Assert.Equal(0u, (uint)Stored("ColumArtist") & 0x01000000u);
			Assert.NotEqual(0u, (uint)Stored("ColumBitrate") & 0x01000000u);
		}

		[Fact]
		public void Options_WatchFolders_AddDeleteUpdateNowAndAtStartup_OkWritesTheLibrary_CancelLeavesIt()
		{
			string music = Path.Combine(_home, "music"), gone = Path.Combine(_home, "gone");
			Directory.CreateDirectory(music);
			Directory.CreateDirectory(gone);
			Wav(Path.Combine(music, "one.wav"));
			Start("EnableStartupFolderWatching", false);

			// The import asks whether to analyse the new songs now: No.
			Action<Form> notNow = f => { if (IsMessageBox(f)) Answer(f, "No"); };
			RunMain(main =>
			{
				Options(main, dlg =>
				{
					Select(dlg, "folderWatchingTabPage");
					AddFolder(dlg, music);
					Check(dlg, "startupUpdateLibraryCheckBox", true);
					Click(dlg, "cancelButton");
				});
				Options(main, dlg =>
				{
					Select(dlg, "folderWatchingTabPage");
					Assert.Empty(Listed(dlg));
					AddFolder(dlg, music);
					AddFolder(dlg, music);	// the same folder twice is listed once
					AddFolder(dlg, gone);
					AddFolder(dlg, _home);
					Assert.Equal(new[] { music, gone, _home }, Listed(dlg));
					Get<ListView>(dlg, "folderPathListView").Items[2].Selected = true;
					Click(dlg, "deleteFolderButton");
					Check(dlg, "startupUpdateLibraryCheckBox", true);
					Click(dlg, "updateButton");	// update now: imports from the listed folders
					Click(dlg, "okButton");
				});
			}, notNow);
			Assert.Contains("MusicFileImportForm", _opened);
			Assert.Equal(new[] { gone, music }, ReadLibrary(db => db.ReadWatchFolders()).OrderBy(p => p));
			Assert.Equal(true, Stored("EnableStartupFolderWatching"));
			Assert.Equal(1, ReadLibrary(db => db.GetTable("T_SONG_MASTER").Rows.Count));

			// The next start updates the library from the watched folders, one of which is gone by then.
			Directory.Delete(gone);
			Wav(Path.Combine(music, "two.wav"));
			_opened.Clear();
			RunMain(main => { }, notNow);
			Assert.Contains("MusicFileImportForm", _opened);
			Assert.Equal(2, ReadLibrary(db => db.GetTable("T_SONG_MASTER").Rows.Count));
		}

		[Fact]
		public void Options_TransferRules_OkStoresTheChosenRules_CancelLeavesThem()
		{
			Start("Trans_SameName", (int)TrnasSettingSameName.LatestOverwrite);
			Start("Trans_NotTrans", (int)TrnasSettingNotTrnas.StopAndDialog);
			RunMain(main =>
			{
				foreach (var button in new[] { "cancelButton", "okButton" })
					Options(main, dlg =>
					{
						Select(dlg, "transferTabPage");
						Assert.True(Get<RadioButton>(dlg, "radioButton_SameName_LatestOverwrite").Checked);
						Assert.True(Get<RadioButton>(dlg, "radioButton_NotTrans_StopAndDialog").Checked);
						Get<RadioButton>(dlg, "radioButton_SameName_NotOverwrite").Checked = true;
						Get<RadioButton>(dlg, "radioButton_NotTrans_Continue").Checked = true;
						Click(dlg, button);
					});
			});
			var stored = new UserSettingAccesser();
			Settings.Reload();
			Assert.Equal((int)TrnasSettingSameName.NotOverwrite, stored.SameNameSetting);
			Assert.Equal((int)TrnasSettingNotTrnas.Continue, stored.NotTransferSetting);
		}

		[Fact]
		public void Options_ImportableFileTypes_OkStoresTheCheckedTypes_CancelLeavesThem()
		{
			Start("AvailableFileType", (uint)(FileMask.MP3 | FileMask.WMA));
			RunMain(main =>
			{
				foreach (var button in new[] { "cancelButton", "okButton" })
					Options(main, dlg =>
					{
						Select(dlg, "fileTabPage");
						Assert.True(Get<CheckBox>(dlg, "checkBoxFileTypeMP3").Checked);
						Assert.False(Get<CheckBox>(dlg, "checkBoxFileTypeFLAC").Checked);
						Check(dlg, "checkBoxFileTypeMP3", false);
						Check(dlg, "checkBoxFileTypeFLAC", true);
						Check(dlg, "checkBoxVideoFileTypeMP4", true);
						Click(dlg, button);
					});
				// The last checked type can't be cleared.
				Options(main, dlg =>
				{
					Select(dlg, "fileTabPage");
					foreach (var box in new[] { "checkBoxFileTypeWMA", "checkBoxFileTypeFLAC", "checkBoxVideoFileTypeMP4" })
						Check(dlg, box, false);
					Assert.True(Get<CheckBox>(dlg, "checkBoxVideoFileTypeMP4").Checked);
					Click(dlg, "cancelButton");
				});
			});
			Assert.Equal((uint)(FileMask.WMA | FileMask.FLAC | FileMask.MP4), Stored("AvailableFileType"));
		}

		/// <summary>The language tag of an item of the language box (the program reads SelectedItem).</summary>
		static string Tag(object item)
		{
			return (string)item.GetType().GetProperty("LanguageTag").GetValue(item, null);
		}

		[Fact]
		public void Options_Lookup_OkStoresLanguageAndFields_CancelLeavesThem_DeleteClearsLookupData()
		{
			// A library with one looked-up song, made as the program's first start makes it.
			DatabaseUpdater.CreateDatabase(DbPath);
			ReadLibrary(db =>
			{
				var song = new SongInfo();
				song.SONG_ID = Guid.NewGuid().ToString();
				song.SONG_NAME = "a"; song.FILE_NAME = "a.mp3"; song.FILE_EXT = "mp3"; song.FILE_DIR = new ManagedFilePath("/music/");
				song.FILE_DATE = new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc);
				var status = new SongAttribute { ATT_ID = 1004, ATT_SUB_ID = 1 };	// track lookup status
				status.INT_VALUE.Add(1); status.INT_VALUE.Add(0); status.INT_VALUE.Add(0);
				song.SONGATT.Add(status);
				return db.AddSong_NoEvent(0, song, (o, n) => true);
			});
			Func<IMasterDatabase2, int> lookedUp = db => db.GetSongAttTable().Select("ATT_ID=1004 and ATT_SUB_ID=1 and INT_VALUE1<>0").Length;
			Assert.Equal(1, ReadLibrary(lookedUp));
			Start("LookupLanguage", "ja");
			Start("LookupReplaceData", (uint)(AmgReplaceDataFlags.SongName | AmgReplaceDataFlags.AlbumName));

			RunMain(main =>
			{
				foreach (var button in new[] { "cancelButton", "okButton" })
					Options(main, dlg =>
					{
						Select(dlg, "lookupSongTabPage");
						var language = Get<ComboBox>(dlg, "comboBoxLanguage");
						Assert.Equal("ja", Tag(language.SelectedItem));
						Assert.True(Get<CheckBox>(dlg, "checkBox_LookupSongName").Checked);
						language.SelectedItem = language.Items.Cast<object>().Single(i => Tag(i) == "fr");
						Check(dlg, "checkBox_LookupSongName", false);
						Check(dlg, "checkBox_LookupYear", true);
						Click(dlg, button);
					});
				// Deleting the lookup data happens at once, and Cancel doesn't bring it back.
				Options(main, dlg =>
				{
					Select(dlg, "lookupSongTabPage");
					var delete = Get<Button>(dlg, "buttonDelete");
					Assert.True(delete.Enabled);
					WhenOpened(IsMessageBox, f => Answer(f, "Yes"));
					delete.PerformClick();
					Assert.False(delete.Enabled);
					Click(dlg, "cancelButton");
				});
			});
			Assert.Equal("fr", Stored("LookupLanguage"));
			Assert.Equal((uint)(AmgReplaceDataFlags.AlbumName | AmgReplaceDataFlags.Year), Stored("LookupReplaceData"));
			Assert.Equal(0, ReadLibrary(lookedUp));
		}

		/// <summary>Waits (up to 10 s) for the browser stand-in to record as many lines.</summary>
		string[] Opened(int count)
		{
			for (int i = 0; i < 100 && (!File.Exists(OpenedLog) || File.ReadAllLines(OpenedLog).Length < count); i++)
				System.Threading.Thread.Sleep(100);
			return File.Exists(OpenedLog) ? File.ReadAllLines(OpenedLog) : new string[0];
		}

		[Fact]
		public void Help_MenuAndToolBar_OpenTheHelpFileBesideTheProgramInTheBrowser()
		{
			// The build ships the help file beside the program. The handler looks for it beside the running
			// executable, which in a test is the test host: the shipped file is put there for the test.
			string shipped = Path.Combine(Path.GetDirectoryName(typeof(MainFrameForm).Assembly.Location), "Zalnodor.chm");
			Assert.Equal("ITSF", Encoding.ASCII.GetString(File.ReadAllBytes(shipped), 0, 4));	// a compiled HTML help file
			string help = Path.Combine(Application.StartupPath, "Zalnodor.chm");
			bool placed = !File.Exists(help);
			if (placed) File.Copy(shipped, help);
			try
			{
				RunMain(main =>
				{
					Get<ToolStripItem>(main, "mainMenu_HelpMenu_Help").PerformClick();
					Get<ToolStripItem>(main, "toolBar_Help").PerformClick();
				}, f => { if (IsMessageBox(f)) Answer(f, "OK"); });
			}
			finally
			{
				if (placed) File.Delete(help);
			}
			Assert.DoesNotContain("MessageBoxForm", _opened);	// no "help file not found"
			Assert.Equal(new[] { help, help }, Opened(2));
		}

		[Fact]
		public void Help_UpdateInformation_OpensTheUpdateAddressInTheBrowser()
		{
			RunMain(main => Get<ToolStripItem>(main, "mainMenu_HelpMenu_UpdateInfomation").PerformClick());
			Assert.Equal(new[] { "http://www.zalnodor.example/update/" }, Opened(1));
		}

		[Fact]
		public void Help_Version_ShowsTheProductNameAndVersion()
		{
			string[] texts = null;
			RunMain(main =>
			{
				WhenOpened(f => f is VersionForm, f =>
				{
					texts = new[] { "labelProductName", "labelVersion" }.Select(n => f.Controls.Find(n, true).Single().Text).ToArray();
					f.Close();
				});
				Get<ToolStripItem>(main, "mainMenu_HelpMenu_Version").PerformClick();
			});
			Assert.Equal(typeof(MainFrameForm).Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false).Cast<AssemblyProductAttribute>().Single().Product, texts[0]);
			Assert.Contains(typeof(MainFrameForm).Assembly.GetName().Version.ToString(), texts[1]);
		}

		[Fact]
		public void QuickTimeNotice_AtStartWhereTheCodeAsksForIt_DontShowAgainIsStored()
		{
			// The code asks for QuickTime on Windows 6.0 and older (under Mono: the kernel's version) when it
			// is not installed; it never is here.
			bool required = (bool)typeof(MainFrameForm).Assembly.GetType("Zalnodor.Music.File.QuicktimeRequire")
				.GetField("IsQuickTimeRequire", BindingFlags.Static | BindingFlags.Public).GetValue(null);
			Start("IsDisplayUnavailableQT", !required);
			RunMain(main => { });
			Assert.DoesNotContain("QuickTimeNotInstalledForm", _opened);
			// Where QuickTime isn't asked for the notice is turned back on for a later need; where it is,
			// a notice turned off stays off.
			Assert.Equal(!required, Stored("IsDisplayUnavailableQT"));

			if (required)
			{
				Start("IsDisplayUnavailableQT", true);
				WhenOpened(f => f is QuickTimeNotInstalledForm, f =>
				{
					Check(f, "checkBox_NotDisplayAfterChecked", true);
					Click(f, "buttonOk");
				});
				RunMain(main => { });
				Assert.Contains("QuickTimeNotInstalledForm", _opened);
				Assert.Equal(false, Stored("IsDisplayUnavailableQT"));
			}

			// The notice's box: OK with "don't show again" checked, Cancel without.
			foreach (bool dontShow in new[] { false, true })
				using (var frm = new QuickTimeNotInstalledForm())
				{
					frm.Shown += delegate
					{
						Check(frm, "checkBox_NotDisplayAfterChecked", dontShow);
						frm.BeginInvoke(new MethodInvoker(() => Click(frm, "buttonOk")));
					};
					Assert.Equal(dontShow ? DialogResult.OK : DialogResult.Cancel, frm.ShowDialog());
				}
		}
	}
}
