/*
 * Drives the main window through library jobs: importing chosen files, whole folders and dropped
 * files, updating from watch folders, the first-run folder scan, cleaning up missing files and
 * deleting from the library or a playlist. Each test hands its job to RunMain as a lambda, and the
 * base class runs it from the message loop once the window is quiet. Dialogs a job will open are
 * registered with WhenOpened or Answer before the click that opens them, so a timer answers them
 * while that click is still running. Results are captured in locals inside the job and asserted
 * after the window has closed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Zalnodor.Controls;
using Zalnodor.DataManager;
using Zalnodor.Utility;

namespace Zalnodor.Tests
{
	/// <summary>
	/// Building the library: import files and folders, drops, watch folders, the first-run scan, clean up and
	/// delete, each run in the main window as Program.Main makes it (Xvfb, an empty home) on songs made with
	/// lame, flac, ffmpeg and sox. The dialogs are answered from a timer; the library database and the song
	/// grid are read back.
	/// </summary>
	public class LibraryJobTests : MainWindowJobs
	{
		/// <summary>rock/one.mp3 (with rock/Folder.jpg), rock/sub/two.flac, jazz/three.m4a, jazz/five.wav, junk/fake.mp3 (text).</summary>
		static readonly string Songs = MakeSongs();

		/// <summary>How the test answers the first-run prompt (No if null).</summary>
		Action<ConfirmStartupFileImportForm> _firstRun;

		/// <summary>
		/// The name goes into the per-test home folder's name, so these tests' temp folders are
		/// told apart from other job classes'.
		/// </summary>
		public LibraryJobTests() : base("lib")
		{
		}

		public override void Dispose()
		{
			// A player the test attached is detached while no window is open: the program's drive watcher would
			// otherwise announce its removal to the next test's window in the middle of that test's job.
			string player = Path.Combine(_home, "drives", "E:");
			// Only ShowNewPlaylist creates this folder; tests that never attach a player skip the
			// delete and the wait.
			if (Directory.Exists(player))
			{
				Directory.Delete(player, true);
				// The pause gives the drive watcher time to notice the removal before base.Dispose
				// puts the environment back and deletes the home.
				System.Threading.Thread.Sleep(1500);
			}
			base.Dispose();
		}

		static string MakeSongs()
		{
			// Named by process ID, so separate test processes keep apart while every test of one
			// process shares these songs through the static field.
			string dir = Path.Combine(Path.GetTempPath(), "zal-lib-songs-" + Process.GetCurrentProcess().Id);
			foreach (string d in new[] { "rock/sub", "jazz", "junk" }) Directory.CreateDirectory(Path.Combine(dir, d));
			// five.wav is made first because every other song is encoded from it; each is a
			// three-second 440 Hz tone, which is why the import test expects durations from 2 to
			// 4.
			Run(dir, "sox", "-n -r 44100 -c 2 -b 16 jazz/five.wav synth 3 sine 440");
			// Run asserts a zero exit code, so a missing encoder fails the type initializer and
			// with it every test of the class.
			Run(dir, "lame", "--quiet --tt \"Rock One\" --ta \"Band A\" --tl \"Album R\" --tn 1 --tg Rock jazz/five.wav rock/one.mp3");
			Run(dir, "flac", "-s -f -T TITLE=\"Rock Two\" -T ARTIST=\"Band A\" -T ALBUM=\"Album R\" -T TRACKNUMBER=2 -o rock/sub/two.flac jazz/five.wav");
			Run(dir, "ffmpeg", "-loglevel error -y -i jazz/five.wav -metadata title=\"Jazz Three\" -metadata artist=\"Trio J\" -c:a aac jazz/three.m4a");
			// The picture sits beside one.mp3 only; the import test expects one.mp3 to take it.
			using (var bmp = new Bitmap(8, 8)) bmp.Save(Path.Combine(dir, "rock", "Folder.jpg"), System.Drawing.Imaging.ImageFormat.Jpeg);
			// A text file with an audio extension, which the imports are expected to leave out of
			// the library.
			File.WriteAllText(Path.Combine(dir, "junk", "fake.mp3"), "not audio");
			return dir;
		}

		static string Song(string name)
		{
			return Path.Combine(Songs, name);
		}

		/// <summary>Runs the main window (MainWindowJobs.RunMain); the first-run prompt is answered by firstRun (No if null).</summary>
		void RunMain(Action<MainFrameForm> job, Action<ConfirmStartupFileImportForm> firstRun)
		{
			// Kept in a field because the base RunMain calls FirstRun from its timer, with no way
			// to pass the answer along.
			_firstRun = firstRun;
			RunMain(job);
		}

		protected override void FirstRun(ConfirmStartupFileImportForm prompt)
		{
			// Null falls back to the base answer, No.
			if (_firstRun == null) base.FirstRun(prompt);
			else _firstRun(prompt);
		}

		/// <summary>Notes whether a form of that type was open and visible when the message loops dispatched a message.</summary>
		sealed class Shown<T> : IMessageFilter where T : Form
		{
			/// <summary>
			/// Only ever set, never cleared, so one sighting at any message during the filter's
			/// life is enough.
			/// </summary>
			public bool Seen;

			public bool PreFilterMessage(ref Message m)
			{
				Seen |= Application.OpenForms.OfType<T>().Any(f => f.Visible);
				// Returning false lets every message through unchanged; the filter only watches.
				return false;
			}
		}

		static ToolStripItem Item(MainFrameForm main, string name)
		{
			return Get<ToolStripItem>(main, name);
		}

		static IxdavoDataGridView Grid(MainFrameForm main)
		{
			return Get<AppControls.AppFileListBrowsePanel>(main, "filelist").DataGridView;
		}

		/// <summary>Song titles in the grid, in its row order.</summary>
		static List<string> GridTitles(MainFrameForm main)
		{
			IxdavoDataGridView grid = Grid(main);
			// The grid's source may be a DataView or a bare DataTable; either way its view is
			// compared with the rows shown.
			DataView view = grid.DataSource as DataView ?? ((DataTable)grid.DataSource).DefaultView;
			// Equal counts mean the grid shows every row its view holds, so the titles read below
			// are the whole list.
			Assert.Equal(view.Count, grid.RowCount);
			// A cell whose value is not a string gives null in the list.
			return Enumerable.Range(0, grid.RowCount).Select(i => grid.Rows[i].Cells["SONG_NAME"].Value as string).ToList();
		}

		static void TurnOffWav(MainFrameForm main)
		{
			// Changed through the settings object the window itself holds, so later imports in the
			// same window see WAV off, as both import tests assert.
			var settings = Get<UserSettingAccesser>(main, "_userSettingAccesser");
			UserSettingEnableFileType types = settings.LoadFileSettingInfo();
			types.EnableWAV = false;
			settings.SaveFileSettingInfo(types);
		}

		static List<string> Files()
		{
			// Sorted by name so results compare against fixed arrays whatever the import order;
			// the database file is read directly, not through the window.
			return Query("SELECT FILE_NAME FROM T_SONG_MASTER ORDER BY FILE_NAME").Select(r => (string)r[0]).ToList();
		}

		[Fact]
		public void ImportFiles_FilterHasTheEnabledTypes_AndSongsComeWithTagsDurationAndPicture()
		{
			string filter = null;
			List<string> grid = null;
			RunMain(main =>
			{
				TurnOffWav(main);
				// The dialog's controls are reached through the OpenFileDialog object in the
				// window's field, not through the form that opened.
				WhenOpened(f => f.GetType().Name == "DialogForm", f =>
				{
					var dialog = Get<OpenFileDialog>(main, "openFileImportDialog");
					filter = dialog.Filter;
					// Several quoted full paths in the file name box choose several files at once;
					// fake.mp3 is among them to check that a non-audio file is left out.
					Get<ComboBox>(dialog, "fileNameComboBox").Text = string.Join(" ",
						new[] { "rock/one.mp3", "rock/sub/two.flac", "jazz/three.m4a", "junk/fake.mp3" }.Select(s => "\"" + Song(s) + "\""));
					Get<Button>(dialog, "openSaveButton").PerformClick();
				});
				// Queued before the click: the question comes after the import, while the click is
				// still running.
				Answer("No");	// "analyze the imported songs now?"
				((ToolStripMenuItem)Item(main, "mainMenu_FileMenu_FileImport")).PerformClick();
				grid = GridTitles(main);
			});

			// Part 1 of a Filter string is the first entry's pattern: "Music|*.mp3;*.flac|All|*.*"
			// gives "*.mp3;*.flac".
			string first = filter.Split('|')[1];
			Assert.Contains("mp3", first);
			Assert.Contains("flac", first);
			Assert.DoesNotContain("wav", first);
			var songs = Query("SELECT FILE_NAME, SONG_NAME, ARTIST_NAME, DURATION, PICT_ID FROM T_SONG_MASTER ORDER BY FILE_NAME");
			// Three rows and no fake.mp3: the text file was not imported.
			Assert.Equal(new[] { "one.mp3", "three.m4a", "two.flac" }, songs.Select(r => (string)r[0]));
			Assert.Equal(new[] { "Rock One", "Jazz Three", "Rock Two" }, songs.Select(r => (string)r[1]));
			Assert.Equal(new[] { "Band A", "Trio J", "Band A" }, songs.Select(r => (string)r[2]));
			Assert.All(songs, r => Assert.InRange(Convert.ToInt32(r[3]), 2, 4));
			// Row 0 is one.mp3 because the query sorts by FILE_NAME.
			Assert.False(string.IsNullOrEmpty(songs[0][4] as string), "one.mp3 takes Folder.jpg as its picture");
			// Sorted, because only the set of titles is checked here, not the grid's row order.
			Assert.Equal(new[] { "Jazz Three", "Rock One", "Rock Two" }, grid.OrderBy(s => s));
		}

		[Fact]
		public void ImportFolder_TakesSubfolders_AndSkipsTypesTurnedOff()
		{
			List<string> grid = null;
			RunMain(main =>
			{
				TurnOffWav(main);
				// The whole song folder with WAV off: five.wav and the text file should stay out,
				// while rock/sub/two.flac is taken in.
				ImportFolder(main, Songs);
				ImportFolder(main, Songs);	// again: the songs already there are not added twice
				grid = GridTitles(main);
			});

			Assert.Equal(new[] { "one.mp3", "three.m4a", "two.flac" }, Files());
			// Three rows after two imports shows that the grid did not repeat a song either.
			Assert.Equal(3, grid.Count);
		}

		[Fact]
		public void DropFiles_OnTheSongGrid_AndAFolderOnAllSongs_ImportsThem_NotOnAPlaylistNode()
		{
			List<string> grid = null;
			RunMain(main =>
			{
				// Queued for the analysis question that follows the drop's import.
				Answer("No");
				// The point lies inside the grid below its top edge; Copy means the grid accepted
				// the drop, yet only one.mp3 of the two files should reach the library.
				Assert.Equal(DragDropEffects.Copy, DropOn(Grid(main), new Rectangle(0, 20, 40, 20), Song("rock/one.mp3"), Song("junk/fake.mp3")));

				var tree = Get<IxdavoLibraryTargetTreeView>(main, "libraryTargetTreeView");
				// The all-songs node is the Library node's single child of type LibraryAllSongs;
				// Single fails if there is not exactly one.
				TreeNode all = tree.FindNode(n => n.Type == IxdavoLibraryTargetTreeViewNodeType.Library).Nodes.Cast<IxdavoLibraryTargetTreeNode>()
					.Single(n => n.Type == IxdavoLibraryTargetTreeViewNodeType.LibraryAllSongs);
				Answer("No");
				// The folder brings in every jazz song, five.wav included, since WAV was not
				// turned off in this test.
				Assert.Equal(DragDropEffects.Copy, DropOn(tree, all.Bounds, Song("jazz")));
				grid = GridTitles(main);

				// The program's rule: onto a player's playlist node files from the file manager are refused.
				Assert.Equal(DragDropEffects.None, DropOn(tree, ShowNewPlaylist(main).Bounds, Song("rock/sub/two.flac")));
			});

			// two.flac stays out because the drop on the playlist node was refused.
			Assert.Equal(new[] { "five.wav", "one.mp3", "three.m4a" }, Files());
			Assert.Equal(3, grid.Count);
		}

		/// <summary>Tool bar › import folder, with the folder dialog answered and no analysis.</summary>
		void ImportFolder(MainFrameForm main, string dir)
		{
			// Registered first; the click below opens the folder dialog and waits in it until the
			// timer presses OK.
			WhenOpened(f => f.GetType().Name == "DialogForm", f =>
			{
				var dialog = Get<FolderBrowserDialog>(main, "folderImportBrowserDialog");
				dialog.SelectedPath = dir;
				Get<Button>(dialog, "okButton").PerformClick();
			});
			Answer("No");	// "analyze the imported songs now?"
			((ToolStripItem)Item(main, "toolBar_FolderImport")).PerformClick();
		}

		/// <summary>
		/// Attaches a player as drive E:, registers it by the program's wizard, makes a new playlist on it holding
		/// the library's songs and shows that playlist.
		/// </summary>
		IxdavoLibraryTargetTreeNode ShowNewPlaylist(MainFrameForm main)
		{
			// Creating E: under the home's drives folder attaches a player as far as the program
			// sees; Dispose removes it.
			Directory.CreateDirectory(Path.Combine(_home, "drives", "E:"));
			// Called directly so the new drive shows in the tree now, without waiting for the
			// drive watcher.
			Call(main, "RefreshLibraryTargetViewForTargetDevice");
			var tree = Get<IxdavoLibraryTargetTreeView>(main, "libraryTargetTreeView");
			// An attached but unregistered drive shows as an UnresistTarget node; its TargetID is
			// passed to the wizard below.
			IxdavoLibraryTargetTreeNode drive = tree.FindNode(n => n.Type == IxdavoLibraryTargetTreeViewNodeType.UnresistTarget && n.DriveLetter == "E:");
			// The wizard's OK is queued before the call that shows it.
			WhenOpened(f => f is TargetInitWizardForm, f => Get<Button>(f, "buttonOk").PerformClick());
			Call(main, "execTargetRegistWidzerd_USB", "E:", drive.TargetID.ToString(), "E:", ConfirmNewTargetOperationMode.ResisterTarget);
			IxdavoLibraryTargetTreeNode player = tree.FindNode(n => n.Type == IxdavoLibraryTargetTreeViewNodeType.Target);
			// The player's first child is selected and the loop pumped so the new-playlist button
			// has that selection to act on.
			tree.SelectedNode = player.Nodes[0];
			Pump(500);
			((ToolStripItem)Item(main, "toolBar_NewPlaylist")).PerformClick();
			// Every song in the library is added to the playlist in one call on the database
			// interface, not by dragging.
			Get<Music.Database.IMasterDatabase2>(main, "_dbMaster").AddPlaylistSongs(player.TargetID, "New playlist", 0, Query("SELECT SONG_ID FROM T_SONG_MASTER").Select(r => (string)r[0]).ToList());
			IxdavoLibraryTargetTreeNode playlist = tree.GetPlaylistNode(player.TargetID, "New playlist");
			// Cleared first so that selecting the playlist node is always a change of selection,
			// even if it was selected already.
			tree.SelectedNode = null;
			tree.SelectedNode = playlist;
			Pump(500);
			return playlist;
		}

		/// <summary>Drags files from the file manager over the middle of an area of a control and drops them if it accepts them.</summary>
		static DragDropEffects DropOn(Control target, Rectangle area, params string[] files)
		{
			// The area's centre in control coordinates, turned into screen coordinates as a real
			// drag carries them: an area at (0,20) sized 40×20 gives (20,30) before PointToScreen.
			Point p = target.PointToScreen(new Point(area.X + area.Width / 2, area.Y + area.Height / 2));
			// Copy is the allowed effect and Effect starts at None; the control's handlers set
			// Effect to accept.
			var e = new DragEventArgs(new DataObject(DataFormats.FileDrop, files), 0, p.X, p.Y, DragDropEffects.Copy, DragDropEffects.None);
			Call(target, "OnDragEnter", e);
			Call(target, "OnDragOver", e);
			// As in a real drag, the drop happens only if DragOver left an effect; the returned
			// Effect tells the caller whether it was accepted.
			if (e.Effect != DragDropEffects.None) Call(target, "OnDragDrop", e);
			return e.Effect;
		}

		[Fact]
		public void UpdateLibrary_SaysWhenNoFolderIsWatched_ThenAddsNewFilesOfTheWatchFolders_AlsoAtStart()
		{
			string watched = Path.Combine(_home, "watched");
			Directory.CreateDirectory(watched);
			// One song in a folder not yet registered as watched.
			File.Copy(Song("rock/one.mp3"), Path.Combine(watched, "one.mp3"));
			try
			{
				RunMain(main =>
				{
					// With no watch folder set, the update shows a message box and imports
					// nothing; its text is checked after the window closes.
					Answer("OK");
					((ToolStripMenuItem)Item(main, "mainMenu_ToolMenu_UpdateLibrary")).PerformClick();
					Assert.Empty(Files());

					// The watch folder is written straight into the database so the next update
					// has something to scan.
					Get<Music.Database.IMasterDatabase2>(main, "_dbMaster").WriteWatchFolders(new[] { watched });
					Answer("No");
					((ToolStripItem)Item(main, "toolBar_LibraryUpdate")).PerformClick();
					Assert.Equal(new[] { "one.mp3" }, Files());
					// Set during the first run so the second run scans the watch folders at start;
					// the finally and Dispose put it back.
					Settings["EnableStartupFolderWatching"] = true;
				});
				// _messages holds message box texts in the order answered, and the first is the
				// no-folder notice.
				Assert.Contains(Text("String_WatchedFolderIsNotSet"), _messages.First());

				// A song added in a subfolder between the runs, to be found by the start-up scan.
				Directory.CreateDirectory(Path.Combine(watched, "sub"));
				File.Copy(Song("rock/sub/two.flac"), Path.Combine(watched, "sub", "two.flac"));
				Answer("No");
				RunMain(main => Assert.Contains("Rock Two", GridTitles(main)));
				Assert.Equal(new[] { "one.mp3", "two.flac" }, Files());
			}
			finally
			{
				Settings["EnableStartupFolderWatching"] = false;
			}
		}

		[Fact]
		public void FirstRunPrompt_SavesTheChosenTypes_AndScansTheFolders()
		{
			// ScanPath is a private static list of the folders the prompt scans; its value is kept
			// so the finally can put it back for later tests.
			FieldInfo scanPath = typeof(ConfirmStartupFileImportForm).GetField("ScanPath", BindingFlags.Static | BindingFlags.NonPublic);
			object saved = scanPath.GetValue(null);
			// The folder the prompt scans (My Music / My Documents on Windows) is the song folder here.
			scanPath.SetValue(null, new List<ConfirmStartupFileImportForm.ScanPathInfo> {
				new ConfirmStartupFileImportForm.ScanPathInfo(Songs, "Songs", ConfirmStartupFileImportForm.FileTypeMask.Music | ConfirmStartupFileImportForm.FileTypeMask.Video) });
			bool wav = true;
			try
			{
				RunMain(main =>
				{
					wav = Get<UserSettingAccesser>(main, "_userSettingAccesser").LoadFileSettingInfo().EnableWAV;
					// Three songs: the text file is not audio and WAV was unchecked in the prompt.
					Assert.Equal(3, GridTitles(main).Count);
				}, prompt =>
				{
					// Unchecked in the prompt, so the check on wav shows whether the choice
					// reached the saved settings.
					Get<CheckBox>(prompt, "checkBoxFileTypeWAV").Checked = false;
					Answer("No");
					Get<Button>(prompt, "buttonYes").PerformClick();
				});
			}
			finally
			{
				scanPath.SetValue(null, saved);
			}
			Assert.False(wav);
			Assert.Equal(new[] { "one.mp3", "three.m4a", "two.flac" }, Files());
		}

		[Fact]
		public void CleanUp_RemovesSongsWhoseFilesAreGone()
		{
			// Copies in the home, since one is deleted below and the shared song folder must stay
			// whole for other tests.
			string dir = Path.Combine(_home, "songs");
			Directory.CreateDirectory(dir);
			foreach (string s in new[] { "rock/one.mp3", "rock/sub/two.flac" }) File.Copy(Song(s), Path.Combine(dir, Path.GetFileName(s)));
			List<string> grid = null;
			RunMain(main =>
			{
				ImportFolder(main, dir);
				Assert.Equal(2, Files().Count);
				// Deleted while the window runs, so the library still lists it until the clean-up.
				File.Delete(Path.Combine(dir, "two.flac"));

				// The progress dialog may come and go between two timer ticks: it is looked for at each message.
				var progress = new Shown<ProgressForm>();
				// The filter sees each message the thread's loops dispatch, the progress dialog's
				// own loop included.
				Application.AddMessageFilter(progress);
				Answer("Yes");
				// The finally removes the filter even when the click throws, so it does not
				// outlive this test.
				try { ((ToolStripMenuItem)Item(main, "mainMenu_FileMenu_CleanupDatabase")).PerformClick(); }
				finally { Application.RemoveMessageFilter(progress); }
				Assert.True(progress.Seen, "the progress dialog was shown");
				grid = GridTitles(main);
			});

			Assert.Equal(new[] { "one.mp3" }, Files());
			Assert.Equal(new[] { "Rock One" }, grid);
		}

		[Fact]
		public void RightClick_OnASelectedRow_KeepsTheSelection_ForTheSongMenu()
		{
			// Zero, so the final check of two fails unless the job got as far as reading the
			// selection.
			int selected = 0;
			RunMain(main =>
			{
				ImportFolder(main, Path.Combine(Songs, "rock"));
				IxdavoDataGridView grid = Grid(main);
				grid.SelectAll();
				// Row 1 lies inside the selection; a right click on it must not shrink the
				// selection to that one row.
				Rectangle cell = grid.GetCellDisplayRectangle(grid.Columns["SONG_NAME"].Index, 1, false);
				MouseClick(grid, new Point(cell.X + 5, cell.Y + 5), MouseButtons.Right);
				var menu = Get<ContextMenuStrip>(main, "fileListContext");
				Assert.True(menu.Visible, "the song menu opened");
				menu.Close();
				selected = grid.SelectedRows.Count;
			});

			Assert.Equal(2, selected);
		}

		[Fact]
		public void RightClick_OnAColumnHeader_OpensOnlyTheColumnMenu()
		{
			// Both start at the opposite of what is expected, so a job that fails before reading
			// them cannot pass.
			bool songMenu = true, columnMenu = false;
			RunMain(main =>
			{
				ImportFolder(main, Path.Combine(Songs, "rock"));
				IxdavoDataGridView grid = Grid(main);
				grid.Rows[0].Selected = true;
				// Row index -1 gives the column header's rectangle.
				Rectangle header = grid.GetCellDisplayRectangle(grid.Columns["SONG_NAME"].Index, -1, false);
				MouseClick(grid, new Point(header.X + 5, header.Y + 5), MouseButtons.Right);
				var columns = grid.DisplayItemContextMenu;
				var songs = Get<ContextMenuStrip>(main, "fileListContext");
				columnMenu = columns.Visible;
				songMenu = songs.Visible;
				columns.Close();
				songs.Close();
			});

			Assert.True(columnMenu, "the column menu opened");
			Assert.False(songMenu, "the song menu opened");
		}

		[Fact]
		public void Delete_MoreThanTenSelectedSongs_AfterTheConfirmation_WithTheWaitDialog()
		{
			string dir = Path.Combine(_home, "songs");
			Directory.CreateDirectory(dir);
			// Twelve copies of one song under different names, more than the ten in the test's
			// name.
			for (int i = 0; i < 12; i++) File.Copy(Song("rock/one.mp3"), Path.Combine(dir, "c" + i + ".mp3"));
			// -1, so the final check fails unless the job read the row count.
			int left = -1;
			bool waited = false;
			RunMain(main =>
			{
				ImportFolder(main, dir);
				Assert.Equal(12, Files().Count);

				IxdavoDataGridView grid = Grid(main);
				grid.SelectAll();
				Assert.Equal(12, grid.SelectedRows.Count);
				// The wait dialog reads the selected rows' song IDs while it is open.
				grid.CellValueNeeded += delegate { waited |= Application.OpenForms.OfType<WaitModalForm>().Any(f => f.Visible); };
				// The first confirmation is refused, and all twelve songs must remain.
				Answer("No");
				((ToolStripMenuItem)Item(main, "fileListContext_Delete")).PerformClick();
				Assert.Equal(12, Files().Count);

				Answer("Yes");
				((ToolStripMenuItem)Item(main, "fileListContext_Delete")).PerformClick();
				// The grid must empty along with the database.
				left = grid.RowCount;
			});

			Assert.True(waited, "the wait dialog was shown");
			Assert.Empty(Files());
			Assert.Equal(0, left);
		}

		[Fact]
		public void DeleteFromAPlaylist_ByTheDeleteKeyAndEditMenu_KeepsTheSongsInTheLibrary()
		{
			List<string> shown = null;
			RunMain(main =>
			{
				ImportFolder(main, Path.Combine(Songs, "rock"));
				ShowNewPlaylist(main);
				IxdavoDataGridView grid = Grid(main);
				Assert.Equal(2, grid.RowCount);

				// Only the first of the two rows is selected before the Delete key, whose question
				// is answered Yes.
				grid.ClearSelection();
				grid.Rows[0].Selected = true;
				Answer("Yes");
				// Called directly, as a key press on the grid would reach it.
				Call(grid, "OnKeyDown", new KeyEventArgs(Keys.Delete));
				Assert.Equal(1, grid.RowCount);

				// The one song left is selected and the grid focused so the Edit menu's Delete
				// acts on the grid.
				grid.Rows[0].Selected = true;
				grid.Focus();
				Pump(100);
				var edit = (ToolStripMenuItem)Item(main, "mainMenu_EditMenu");
				edit.ShowDropDown();
				Answer("Yes");
				Item(main, "mainMenu_EditMenu_Delete").PerformClick();
				edit.HideDropDown();
				shown = GridTitles(main);
			});

			Assert.Empty(shown);
			// The playlist's song rows are gone from the database, while both songs stay in
			// T_SONG_MASTER.
			Assert.Empty(Query("SELECT * FROM T_PLAYLIST_SONG s JOIN T_PLAYLIST p ON p.PLAYLIST_ID=s.PLAYLIST_ID WHERE p.PLAYLIST_NAME='New playlist'"));
			Assert.Equal(new[] { "one.mp3", "two.flac" }, Files());
		}
	}
}
