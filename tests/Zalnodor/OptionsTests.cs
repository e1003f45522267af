using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Zalnodor.Controls;
using Zalnodor.DataManager;
using Zalnodor.Music.Database;
using Zalnodor.Music.Types;
using System.Configuration;

namespace Zalnodor.Tests
{
	/// <summary>
	/// Options, help, version and the QuickTime notice, each driven as MainFrameForm's handlers drive
	/// them, under Xvfb. Settings are read back from Settings.Default; watch folders from the library
	/// database.
	/// </summary>
	public class OptionsTests : IDisposable
	{
		readonly string _dir = Path.Combine(Path.GetTempPath(), "zal-opt-" + Guid.NewGuid().ToString("N"));
		readonly Dictionary<string, object> _saved = new Dictionary<string, object>();
		IMasterDatabase2 _db;
		/// <summary>One accesser for the whole test, as MainFrameForm keeps one (a new one with no saved
		/// user config runs Settings.Upgrade, which reloads the settings).</summary>
		readonly UserSettingAccesser _accesser = new UserSettingAccesser();

		/// <summary>The program's Properties.Settings.Default (internal to it).</summary>
		static readonly ApplicationSettingsBase Settings = (ApplicationSettingsBase)typeof(OptionSettingForm).Assembly
			.GetType("Zalnodor.Properties.Settings").GetProperty("Default").GetValue(null, null);

		public OptionsTests()
		{
			foreach (SettingsProperty p in Settings.Properties)
				_saved[p.Name] = Settings[p.Name];
		}

		public void Dispose()
		{
			foreach (var kv in _saved)
				if (!Settings.Properties[kv.Key].IsReadOnly) Settings[kv.Key] = kv.Value;
			if (_db != null) { _db.CloseDatabase(); ((IDisposable)_db).Dispose(); }
			if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
		}

		IMasterDatabase2 Db
		{
			get
			{
				if (_db == null)
				{
					string path = Path.Combine(_dir, "SOLRITO4", "zalnodor.db");
					DatabaseUpdater.CreateDatabase(path);
					DatabaseUpdater.CleanupEvery(path);
					_db = DatabaseObjectBuilder.CreateMasterDBObject2();
					_db.OpenDatabase(path);
				}
				return _db;
			}
		}

		/// <summary>Shows the form modally and runs the action once it is up; a form still open after 30 s is closed.</summary>
		static DialogResult Drive(Form form, Action action)
		{
			Exception failure = null;
			var guard = new Timer { Interval = 30000 };
			guard.Tick += delegate { guard.Stop(); failure = failure ?? new TimeoutException(form.Name + " did not close"); form.Close(); };
			form.Shown += delegate
			{
				guard.Start();
				form.BeginInvoke(new MethodInvoker(delegate
				{
					try { action(); }
					catch (Exception ex) { failure = ex; form.Close(); }
				}));
			};
			DialogResult result = form.ShowDialog();
			guard.Stop();
			guard.Dispose();
			if (failure != null) throw new Exception("while driving " + form.Name, failure);
			return result;
		}

		/// <summary>Answers the next visible modal form that the predicate picks, from a timer.</summary>
		static void WhenOpened(Func<Form, bool> pick, Action<Form> answer)
		{
			var timer = new Timer { Interval = 50 };
			timer.Tick += delegate
			{
				Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && pick(f));
				if (form == null) return;
				timer.Stop();
				timer.Dispose();
				try { answer(form); }
				catch (Exception ex) { Console.WriteLine(ex); form.Close(); }
			};
			timer.Start();
		}

		static T Get<T>(object owner, string field)
		{
			return (T)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
		}

		static void Click(Form form, string button)
		{
			Get<Button>(form, button).PerformClick();
		}

		OptionSettingForm Options(EventHandler update = null)
		{
			return new OptionSettingForm(Db, _accesser, new DataGridView(), update ?? delegate { });
		}

		static void Select(Form form, string tabPage)
		{
			Get<TabControl>(form, "optionTabControl").SelectedTab = Get<TabPage>(form, tabPage);
		}

		static void Check(Form form, string box, bool value)
		{
			Get<CheckBox>(form, box).Checked = value;
		}

		/// <summary>Picks the folder in the folder browser that Add opens, and presses its OK.</summary>
		static void AddFolder(Form dlg, string folder)
		{
			Get<FolderBrowserDialog>(dlg, "folderWatcherBrowserDialog").SelectedPath = folder;
			WhenOpened(f => f != dlg && f.Text == "Browse For Folder", f => f.AcceptButton.PerformClick());
			Click(dlg, "addFolderButton");
		}

		bool Visible(DisplayItemId id)
		{
			return _accesser.Items.Single(i => i.itemId == id).visible;
		}

		[Fact]
		public void DisplayItems_OkStoresTheCheckedColumns_CancelLeavesThem()
		{
			var shown = _accesser.Items;
			foreach (var item in shown)
				if (item.itemId == DisplayItemId.ArtistName || item.itemId == DisplayItemId.Bitrate) item.visible = item.itemId == DisplayItemId.ArtistName;
			_accesser.Items = shown;

			foreach (var button in new[] { "cancelButton", "okButton" })
				using (var dlg = Options())
				{
					Drive(dlg, delegate
					{
						Assert.True(Get<CheckBox>(dlg, "checkBoxDisplayItem_Artist").Checked);
						Assert.False(Get<CheckBox>(dlg, "checkBoxDisplayItem_Bitrate").Checked);
						Check(dlg, "checkBoxDisplayItem_Artist", false);
						Check(dlg, "checkBoxDisplayItem_Bitrate", true);
						Click(dlg, button);
					});
					bool ok = button == "okButton";
					Assert.Equal(!ok, Visible(DisplayItemId.ArtistName));
					Assert.Equal(ok, Visible(DisplayItemId.Bitrate));
					Assert.True(Visible(DisplayItemId.Title));
				}
		}

		[Fact]
		public void WatchFolders_AddDeleteUpdateNowAndStartup_OkWritesTheDatabase_CancelLeavesIt()
		{
			string music = Path.Combine(_dir, "music");
			string missing = Path.Combine(_dir, "no-such-folder");
			Directory.CreateDirectory(music);
			Db.ReadWatchFolders();	// as the program reads them before it writes them (WriteWatchFolders finds rows in the sorted view)
			Db.WriteWatchFolders(new List<string> { missing });
			Settings["EnableStartupFolderWatching"] = false;

			foreach (var button in new[] { "cancelButton", "okButton" })
			{
				var updated = new List<IList<string>>();
				using (var dlg = Options((o, e) => updated.Add(((OptionSettingForm.UpdateLibraryEventArgs)e).WatchFolders.ToList())))
				{
					Drive(dlg, delegate
					{
						Select(dlg, "folderWatchingTabPage");
						var list = Get<ListView>(dlg, "folderPathListView");
						Assert.Equal(new[] { missing }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
						AddFolder(dlg, music);
						AddFolder(dlg, music);	// the same folder twice is listed once
						list.Items[0].Selected = true;
						Click(dlg, "deleteFolderButton");
						Assert.Equal(new[] { music }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
						Check(dlg, "startupUpdateLibraryCheckBox", true);
						Click(dlg, "updateButton");
						Click(dlg, button);
					});
				}
				Assert.Equal(new[] { music }, updated.Single());
				bool ok = button == "okButton";
				Assert.Equal(ok ? new[] { music } : new[] { missing }, Db.ReadWatchFolders());
				Assert.Equal(ok, (bool)Settings["EnableStartupFolderWatching"]);
			}

			// With every folder deleted, update now and update at startup are off, and OK stores that.
			using (var dlg = Options())
			{
				Drive(dlg, delegate
				{
					Select(dlg, "folderWatchingTabPage");
					Get<ListView>(dlg, "folderPathListView").Items[0].Selected = true;
					Click(dlg, "deleteFolderButton");
					Assert.False(Get<Button>(dlg, "updateButton").Enabled);
					Assert.False(Get<CheckBox>(dlg, "startupUpdateLibraryCheckBox").Checked);
					Click(dlg, "okButton");
				});
			}
			Assert.Empty(Db.ReadWatchFolders());
			Assert.False((bool)Settings["EnableStartupFolderWatching"]);
		}

		[Fact]
		public void TransferRules_OkStoresTheChosenRules_CancelLeavesThem()
		{
			var accesser = _accesser;
			accesser.SameNameSetting = (int)TrnasSettingSameName.LatestOverwrite;
			accesser.NotTransferSetting = (int)TrnasSettingNotTrnas.StopAndDialog;
			foreach (var button in new[] { "cancelButton", "okButton" })
			{
				using (var dlg = Options())
				{
					Drive(dlg, delegate
					{
						Select(dlg, "transferTabPage");
						Assert.True(Get<RadioButton>(dlg, "radioButton_SameName_LatestOverwrite").Checked);
						Assert.True(Get<RadioButton>(dlg, "radioButton_NotTrans_StopAndDialog").Checked);
						Get<RadioButton>(dlg, "radioButton_SameName_NotOverwrite").Checked = true;
						Get<RadioButton>(dlg, "radioButton_NotTrans_Continue").Checked = true;
						Click(dlg, button);
					});
				}
				bool ok = button == "okButton";
				Assert.Equal((int)(ok ? TrnasSettingSameName.NotOverwrite : TrnasSettingSameName.LatestOverwrite), accesser.SameNameSetting);
				Assert.Equal((int)(ok ? TrnasSettingNotTrnas.Continue : TrnasSettingNotTrnas.StopAndDialog), accesser.NotTransferSetting);
				if (!ok) continue;
				// Stored rules show again next time.
				using (var dlg = Options())
					Drive(dlg, delegate
					{
						Assert.True(Get<RadioButton>(dlg, "radioButton_SameName_NotOverwrite").Checked);
						Assert.False(Get<RadioButton>(dlg, "radioButton_SameName_LatestOverwrite").Checked);
						Assert.True(Get<RadioButton>(dlg, "radioButton_NotTrans_Continue").Checked);
						Click(dlg, "cancelButton");
					});
			}
		}

		[Fact]
		public void ImportableFileTypes_OkStoresTheCheckedTypes_CancelLeavesThem_OneTypeStaysChecked()
		{
			var accesser = _accesser;
			accesser.SaveFileSettingInfo(new UserSettingEnableFileType(true, true, false, false, false));
			foreach (var button in new[] { "cancelButton", "okButton" })
			{
				using (var dlg = Options())
				{
					Drive(dlg, delegate
					{
						Select(dlg, "fileTabPage");
						Check(dlg, "checkBoxFileTypeMP3", false);
						Check(dlg, "checkBoxFileTypeFLAC", true);
						Check(dlg, "checkBoxVideoFileTypeMP4", true);
						Click(dlg, button);
					});
				}
				Assert.Equal(button == "okButton" ? FileMask.WMA | FileMask.FLAC | FileMask.MP4 : FileMask.MP3 | FileMask.WMA,
					accesser.LoadFileSettingFileMask());
			}
			using (var dlg = Options())
			{
				Drive(dlg, delegate
				{
					Select(dlg, "fileTabPage");
					foreach (var box in new[] { "checkBoxFileTypeWMA", "checkBoxFileTypeFLAC", "checkBoxVideoFileTypeMP4" })
						Check(dlg, box, false);
					Assert.True(Get<CheckBox>(dlg, "checkBoxVideoFileTypeMP4").Checked);	// the last one can't be cleared
					Click(dlg, "okButton");
				});
			}
			Assert.Equal(FileMask.MP4, accesser.LoadFileSettingFileMask());
		}

		/// <summary>The language tag of an item of the language box (the program reads SelectedItem).</summary>
		static string Tag(object item)
		{
			return (string)item.GetType().GetProperty("LanguageTag").GetValue(item, null);
		}

		[Fact]
		public void Lookup_OkStoresLanguageAndFields_CancelLeavesThem()
		{
			Settings["LookupLanguage"] = "ja";
			Settings["LookupReplaceData"] = (uint)(AmgReplaceDataFlags.SongName | AmgReplaceDataFlags.AlbumName);
			foreach (var button in new[] { "cancelButton", "okButton" })
			{
				using (var dlg = Options())
				{
					Drive(dlg, delegate
					{
						Select(dlg, "lookupSongTabPage");
						var language = Get<ComboBox>(dlg, "comboBoxLanguage");
						Assert.Equal("ja", Tag(language.SelectedItem));
						language.SelectedItem = language.Items.Cast<object>().Single(i => Tag(i) == "fr");
						Check(dlg, "checkBox_LookupSongName", false);
						Check(dlg, "checkBox_LookupYear", true);
						Click(dlg, button);
					});
				}
				bool ok = button == "okButton";
				Assert.Equal(ok ? "fr" : "ja", Settings["LookupLanguage"]);
				Assert.Equal((uint)(ok ? AmgReplaceDataFlags.AlbumName | AmgReplaceDataFlags.Year : AmgReplaceDataFlags.SongName | AmgReplaceDataFlags.AlbumName),
					Settings["LookupReplaceData"]);
			}
		}

		[Fact]
		public void Lookup_DeleteLookupData_ClearsItAtOnce_EvenOnCancel()
		{
			var song = new SongInfo();
			song.SONG_ID = Guid.NewGuid().ToString();
			song.SONG_NAME = "a"; song.FILE_NAME = "a.mp3"; song.FILE_EXT = "mp3"; song.FILE_DIR = new ManagedFilePath("/music/");
			song.FILE_DATE = new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc);
			var status = new SongAttribute { ATT_ID = 1004, ATT_SUB_ID = 1 };	// track lookup status
			status.INT_VALUE.Add(1); status.INT_VALUE.Add(0); status.INT_VALUE.Add(0);
			song.SONGATT.Add(status);
			Db.AddSong_NoEvent(0, song, (o, n) => true);
			Func<int> lookedUp = () => Db.GetSongAttTable().Select("ATT_ID=1004 and ATT_SUB_ID=1 and INT_VALUE1<>0").Length;
			Assert.Equal(1, lookedUp());

			using (var dlg = Options())
			{
				Drive(dlg, delegate
				{
					Select(dlg, "lookupSongTabPage");
					var delete = Get<Button>(dlg, "buttonDelete");
					Assert.True(delete.Enabled);
					WhenOpened(f => f != dlg && f.GetType().Name == "MessageBoxForm", f => f.Controls.OfType<Button>().First(b => b.Text == "Yes").PerformClick());
					delete.PerformClick();
					Assert.False(delete.Enabled);
					Assert.True(dlg.IsDeleteArtistAlbumInfo);
					Click(dlg, "cancelButton");
				});
			}
			Assert.Equal(0, lookedUp());
		}

		[Fact]
		public void Version_ShowsTheProductNameAndVersion()
		{
			// As mainMenu_HelpMenu_Version_Click builds it.
			using (var form = new VersionForm(AssemblyInfoAccesser.ProductName, AssemblyInfoAccesser.Version ?? "", AssemblyInfoAccesser.Copyright))
			{
				Drive(form, delegate
				{
					var texts = form.Controls.Find("labelProductName", true).Concat(form.Controls.Find("labelVersion", true)).Select(c => c.Text).ToList();
					Assert.Equal(AssemblyInfoAccesser.ProductName, texts[0]);
					Assert.Contains(typeof(OptionSettingForm).Assembly.GetName().Version.ToString(), texts[1]);
					form.Close();
				});
			}
		}

		[Fact]
		public void QuickTimeNotice_DontShowAgainBoxGivesOK_OtherwiseCancel()
		{
			foreach (bool dontShow in new[] { false, true })
				using (var frm = new QuickTimeNotInstalledForm())
				{
					var result = Drive(frm, delegate
					{
						Get<CheckBox>(frm, "checkBox_NotDisplayAfterChecked").Checked = dontShow;
						Click(frm, "buttonOk");
					});
					Assert.Equal(dontShow ? DialogResult.OK : DialogResult.Cancel, result);
				}
		}
	}
}
