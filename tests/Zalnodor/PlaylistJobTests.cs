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
using Zalnodor.Common;
using Zalnodor.Music.Database;
using Zalnodor.Music.Types;
using Zalnodor.Utility;

namespace Zalnodor.Tests
{
	/// <summary>
	/// Playlists, smart playlists, M3U import, copy and paste, delete, rename and slide shows, each run from
	/// the program's start as Program.Main makes it (MainFrameForm under Xvfb, in an empty home) on a library
	/// of songs made with sox, lame and flac and a player's drive (the stand-in folder E:) registered through
	/// the program's own registration. What is stored is read back from the library database.
	/// </summary>
	public class PlaylistJobTests : MainWindowJobs
	{
		static readonly string Songs = MakeSongs();

		uint _target;

		public PlaylistJobTests() : base("pl")
		{
		}

		/// <summary>Five songs: a1-a3 (Alpha, MP3), b1 (Beta, MP3, 1999), c1 (Gamma, FLAC); a2 and a3 last 2 seconds, the others 4.</summary>
		static string MakeSongs()
		{
			string dir = Path.Combine(Path.GetTempPath(), "zal-pl-songs-" + Process.GetCurrentProcess().Id);
			Directory.CreateDirectory(dir);
			int hz = 300;
			foreach (var s in new[] { "a1 Alpha First Morning 1 2001 4", "a2 Alpha First Noon 2 2001 2", "a3 Alpha Second Evening 1 2005 2", "b1 Beta Blue Ocean 1 1999 4" })
			{
				string[] t = s.Split(' ');
				Run(dir, "sox", "-n -r 44100 -c 2 -b 16 tone.wav synth " + t[6] + " sine " + (hz += 110));
				Run(dir, "lame", string.Format("--quiet --add-id3v2 --tt {3} --ta {1} --tl {2} --tn {4} --ty {5} --tg Rock tone.wav {0}.mp3", t));
			}
			Run(dir, "sox", "-n -r 44100 -c 2 -b 16 tone.wav synth 4 square 220");
			Run(dir, "flac", "-s -f --tag=ARTIST=Gamma --tag=ALBUM=Green --tag=TITLE=Leaf --tag=TRACKNUMBER=1 --tag=DATE=2010 tone.wav -o c1.flac");
			File.Delete(Path.Combine(dir, "tone.wav"));
			return dir;
		}

		static string Song(string name)
		{
			return Path.Combine(Songs, name);
		}

		/// <summary>Imports the songs (File › import, as FileImportExecute runs it) and registers the player's drive E: through its registration wizard.</summary>
		protected override void Prepare(MainFrameForm main)
		{
			AnalysisOff(main);	// these jobs don't need it
			Answer("No");	// "analyze the imported songs now?"
			Call(main, "FileImportExecute", Directory.GetFiles(Songs), false, 0u, "");
			_target = Register(main, "E:", "Player");
		}

		/// <summary>Attaches a player's drive and registers it through the program's registration wizard.</summary>
		uint Register(MainFrameForm main, string letter, string name)
		{
			Directory.CreateDirectory(Path.Combine(_home, "drives", letter));
			Environment.CurrentDirectory = Path.Combine(_home, "drives");
			Call(main, "RefreshLibraryTargetViewForTargetDevice");
			IxdavoLibraryTargetTreeNode drive = Tree(main).FindNode(n => n.Type == IxdavoLibraryTargetTreeViewNodeType.UnresistTarget && n.DriveLetter == letter);
			Assert.NotNull(drive);
			WhenOpened(f => f is TargetInitWizardForm, f =>
			{
				Get<TextBox>(f, "textBoxTargetName").Text = name;
				Get<Button>(f, "buttonOk").PerformClick();
			}, "the registration wizard");
			Call(main, "execTargetRegistWidzerd_USB", letter, drive.TargetID.ToString(), letter, ConfirmNewTargetOperationMode.ResisterTarget);
			return Tree(main).FindNode(n => n.Type == IxdavoLibraryTargetTreeViewNodeType.Target && n.Text == name).TargetID;
		}

		List<string> Playlists()
		{
			return Query("SELECT PLAYLIST_NAME FROM T_PLAYLIST WHERE TARGET_ID=@p0 ORDER BY PLAYLIST_NAME", (long)_target).Select(r => (string)r[0]).ToList();
		}

		/// <summary>Selects a node of the library tree and lets its delayed selection event run.</summary>
		static void Select(MainFrameForm main, TreeNode node)
		{
			if (node == null) throw new Exception("no node; tree: " + string.Join(", ", All(Tree(main))));
			Tree(main).Focus();
			Tree(main).SelectedNode = node;
			Pump(500);
		}

		static void Click(MainFrameForm main, string item)
		{
			var menu = Get<ToolStripItem>(main, item);
			Assert.True(menu.Enabled, item + " enabled");
			menu.PerformClick();
		}

		IxdavoLibraryTargetTreeNode PlaylistNode(MainFrameForm main, string name)
		{
			return Tree(main).GetPlaylistNode(_target, name);
		}

		/// <summary>Song titles of a playlist, in its order.</summary>
		List<string> SongsOf(string playlist)
		{
			return Query("SELECT m.SONG_NAME FROM T_PLAYLIST_SONG s JOIN T_PLAYLIST p ON p.PLAYLIST_ID=s.PLAYLIST_ID AND p.TARGET_ID=s.TARGET_ID " +
				"JOIN T_SONG_MASTER m ON m.SONG_ID=s.SONG_ID WHERE p.TARGET_ID=@p0 AND p.PLAYLIST_NAME=@p1 ORDER BY s.PLAYLIST_NO", (long)_target, playlist)
				.Select(r => (string)r[0]).ToList();
		}

		static readonly string[] Defaults = { "Favorite songs", "Latest registered songs", "Latest released songs" };

		[Fact]
		public void NewPlaylist_FromMenuToolBarAndTreeMenu_UpToTheLimit()
		{
			string limitMessage = null;
			RunMain(main =>
			{
				Select(main, Tree(main).GetTargetNode(_target).Nodes[0]);
				Menu(main, "mainMenu_FileMenu", "mainMenu_FileMenu_NewPlaylist");
				Click(main, "toolBar_NewPlaylist");
				Get<ToolStripItem>(main, "libraryTargetContextMenu_NewPlaylist").PerformClick();
				Menu(main, "mainMenu_FileMenu", "mainMenu_FileMenu_NewVideoPlaylist");
				Get<ToolStripItem>(main, "libraryTargetContextMenu_NewVideoPlaylist").PerformClick();
				Pump(500);
				Assert.Equal("New video playlist(1)", Tree(main).GetSelectedNode().Text);
				Assert.IsType<IxdavoLibraryTargetVideoPlaylistNode>(Tree(main).GetSelectedNode());

				// Song playlists up to the limit of 99; the next one is refused with a message.
				WhenOpened(f => f.GetType().Name == "MessageBoxForm", f =>
				{
					limitMessage = f.Controls.OfType<Label>().Select(l => l.Text).FirstOrDefault() ?? f.Text;
					f.Controls.OfType<Button>().First().PerformClick();
				});
				var db = Get<IMasterDatabase2>(main, "_dbMaster");
				for (int i = 0; i < 92; i++)
					db.AddNewPlaylist(_target, "Filler " + i, PlaylistContentsKind.Song);
				Click(main, "toolBar_NewPlaylist");
				Assert.Null(limitMessage);
				Click(main, "toolBar_NewPlaylist");
			});
			var names = Playlists();
			Assert.Equal(101, names.Count);
			Assert.Contains("New playlist(3)", names);
			Assert.DoesNotContain("New playlist(4)", names);
			Assert.Equal(new[] { "New video playlist", "New video playlist(1)" },
				Query("SELECT p.PLAYLIST_NAME FROM T_PLAYLIST p JOIN T_PLAYLISTATT a ON a.PLAYLIST_ID=p.PLAYLIST_ID WHERE p.TARGET_ID=@p0 AND a.ATT_ID=2102 ORDER BY 1", (long)_target).Select(r => (string)r[0]));
			Assert.NotNull(limitMessage);
		}

		[Fact]
		public void SmartPlaylist_RulesSelectTheSongs_OpenedAgainEditsThem()
		{
			RunMain(main =>
			{
				Select(main, Tree(main).GetTargetNode(_target).Nodes[0]);
				WhenOpened(f => f is SmartPlaylistForm, f =>
				{
					Get<TextBox>(f, "textBoxPlaylistName").Text = "Old Alpha";
					var rows = Get<List<PanelRuleGroup>>(f, "_panelGroupList");
					rows[0].comboBoxFirstKey.SelectedValue = SmartPlaylistTarget.ARTIST_NAME;
					rows[0].comboBoxThirdKey.SelectedValue = SmartPlaylistOperatorType.Equal;
					rows[0].textBoxSecondKeyString.Text = "Alpha";
					rows[0].buttonAdd.PerformClick();
					Assert.Equal(2, rows.Count);
					rows[1].comboBoxFirstKey.SelectedValue = SmartPlaylistTarget.YEAR;
					rows[1].comboBoxThirdKey.SelectedValue = SmartPlaylistOperatorType.Smaller;
					rows[1].textBoxSecondKeyString.Text = "2003";
					Get<CheckBox>(f, "checkBoxAutoUpdate").Checked = false;
					Get<Button>(f, "buttonOk").PerformClick();
				});
				Menu(main, "mainMenu_FileMenu", "mainMenu_FileMenu_AutoPlaylist");
				Assert.Equal(new[] { "Morning", "Noon" }, SongsOf("Old Alpha").OrderBy(x => x));

				// Duration (over 3 seconds: not Noon or Evening), date and rating rules; limited to two songs, the latest years first.
				WhenOpened(f => f is SmartPlaylistForm, f =>
				{
					Get<TextBox>(f, "textBoxPlaylistName").Text = "Latest two";
					var rows = Get<List<PanelRuleGroup>>(f, "_panelGroupList");
					rows[0].comboBoxFirstKey.SelectedValue = SmartPlaylistTarget.DURATION;
					rows[0].comboBoxThirdKey.SelectedValue = SmartPlaylistOperatorType.Bigger;
					Get<IxdavoDurationTextBox>(rows[0], "textBoxDuration").IntegerNumber = 3;
					rows[0].buttonAdd.PerformClick();
					rows[1].comboBoxFirstKey.SelectedValue = SmartPlaylistTarget.CREATED;
					rows[1].comboBoxThirdKey.SelectedValue = SmartPlaylistOperatorType.Within;
					Get<TextBox>(rows[1], "textBoxDate").Text = "1";
					rows[1].buttonAdd.PerformClick();
					rows[2].comboBoxFirstKey.SelectedValue = SmartPlaylistTarget.USER_RATING;
					rows[2].comboBoxThirdKey.SelectedValue = SmartPlaylistOperatorType.Smaller;
					Get<IxdavoStarRatingButton>(rows[2], "starRatingButton").SelectedStars = 3;
					Get<CheckBox>(f, "checkBoxExceedLimit").Checked = true;
					Get<TextBox>(f, "textBoxLimitValue").Text = "2";
					Get<ComboBox>(f, "comboBoxLimitValue").SelectedValue = SmartPlaylistLimitType.Songs;
					Get<ComboBox>(f, "comboBoxSelectionMode").SelectedValue = SmartPlaylistSortOrderType.YEAR;
					Get<CheckBox>(f, "checkBoxReverse").Checked = true;
					Get<CheckBox>(f, "checkBoxAutoUpdate").Checked = false;
					Get<Button>(f, "buttonOk").PerformClick();
				});
				Click(main, "toolBar_AutoPlaylist");
				Assert.Equal(new[] { "Leaf", "Morning" }, SongsOf("Latest two"));

				// Opened again (Properties): the rules are shown; the year rule is deleted and the name changed.
				Select(main, PlaylistNode(main, "Old Alpha"));
				WhenOpened(f => f is SmartPlaylistForm, f =>
				{
					var rows = Get<List<PanelRuleGroup>>(f, "_panelGroupList");
					Assert.Equal(2, rows.Count);
					Assert.Equal("Alpha", rows[0].textBoxSecondKeyString.Text);
					Assert.Equal("2003", rows[1].textBoxSecondKeyString.Text);
					rows[1].buttonDelete.PerformClick();
					Get<TextBox>(f, "textBoxPlaylistName").Text = "Alpha";
					Get<Button>(f, "buttonOk").PerformClick();
				});
				Get<ToolStripItem>(main, "libraryTargetContextMenu_Property").PerformClick();
			});
			Assert.Contains("Alpha", Playlists());
			Assert.DoesNotContain("Old Alpha", Playlists());
			Assert.Equal(new[] { "Evening", "Morning", "Noon" }, SongsOf("Alpha").OrderBy(x => x));
		}

		/// <summary>
		/// Drops data on a node of the library tree as a drag from another window or control ends there:
		/// drag enter and over (which must accept it), then drop.
		/// </summary>
		static void Drop(MainFrameForm main, TreeNode node, IDataObject data)
		{
			var tree = Tree(main);
			tree.SelectedNode.EnsureVisible();
			node.EnsureVisible();
			Rectangle b = node.Bounds;
			Point p = tree.PointToScreen(new Point(b.X + b.Width / 2, b.Y + b.Height / 2));
			var e = new DragEventArgs(data, 0, p.X, p.Y, DragDropEffects.Copy | DragDropEffects.Move, DragDropEffects.None);
			foreach (string step in new[] { "OnDragEnter", "OnDragOver" })
				typeof(Control).GetMethod(step, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tree, new object[] { e });
			Assert.Equal(DragDropEffects.Copy, e.Effect);
			typeof(Control).GetMethod("OnDragDrop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tree, new object[] { e });
			Pump(300);
		}

		/// <summary>Picks files in the next open-file dialog, as typing their names and pressing Open.</summary>
		void PickFiles(params string[] paths)
		{
			WhenOpened(f => f.GetType().Name == "DialogForm" && Get<CommonDialog>(f, "owner") is FileDialog, f =>
			{
				var dialog = Get<CommonDialog>(f, "owner");
				Get<ComboBox>(dialog, "fileNameComboBox").Text = paths.Length == 1 ? paths[0] : string.Join(" ", paths.Select(p => "\"" + p + "\""));
				Get<Button>(dialog, "openSaveButton").PerformClick();
			}, "a file dialog");
		}

		static IEnumerable<string> All(TreeView tree)
		{
			var stack = new Stack<TreeNode>(tree.Nodes.Cast<TreeNode>().Reverse());
			while (stack.Count > 0)
			{
				TreeNode n = stack.Pop();
				yield return new string(' ', n.Level) + n.Text;
				foreach (TreeNode c in n.Nodes.Cast<TreeNode>().Reverse()) stack.Push(c);
			}
		}

		static IEnumerable<Control> All(Control parent)
		{
			foreach (Control c in parent.Controls)
			{
				yield return c;
				foreach (Control child in All(c)) yield return child;
			}
		}

		[Fact]
		public void ImportM3u_FromFileMenuAndByDropOnThePlayer_CreatesThePlaylistWithItsSongs()
		{
			string m3u = Path.Combine(_home, "Road trip.m3u");
			File.WriteAllLines(m3u, new[] { "#EXTM3U", "#EXTINF:2,Beta - Ocean", Song("b1.mp3"), Path.Combine(_home, "gone.mp3"), Song("a2.mp3") });
			string m3u8 = Path.Combine(Songs, "Grün.m3u8");
			File.WriteAllLines(m3u8, new[] { "c1.flac", "a1.mp3" });
			RunMain(main =>
			{
				Select(main, Tree(main).GetTargetNode(_target).Nodes[0]);
				Answer("No");	// "analyze the imported songs now?"
				PickFiles(m3u);
				Menu(main, "mainMenu_FileMenu", "mainMenu_FileMenu_ImportPlaylist");
				Pump(300);
				Assert.NotNull(PlaylistNode(main, "Road trip"));

				Answer("No");
				Drop(main, Tree(main).GetTargetNode(_target), new DataObject(DataFormats.FileDrop, new[] { m3u8 }));
				Assert.NotNull(PlaylistNode(main, "Grün"));
			});
			File.Delete(m3u8);
			Assert.Equal(new[] { "Ocean", "Noon" }, SongsOf("Road trip"));
			Assert.Equal(new[] { "Leaf", "Morning" }, SongsOf("Grün"));
			Assert.Equal(5L, Query("SELECT COUNT(*) FROM T_SONG_MASTER")[0][0]);
		}

		/// <summary>The drag data of the selected rows of the song grid (as IxdavoDataGridView starts its drag).</summary>
		static DataObject GridDrag(MainFrameForm main, params string[] titles)
		{
			var grid = Get<Zalnodor.AppControls.AppFileListBrowsePanel>(main, "filelist").DataGridView;
			grid.ClearSelection();
			foreach (DataGridViewRow row in grid.Rows)
				row.Selected = titles.Contains((string)row.Cells["SONG_NAME"].Value);
			var data = new DataObject();
			data.SetData(DragDropDataFormats.SongID, grid.GetSelectedRowList().ToArray());
			data.SetData(DragDropDataFormats.TargetId, grid.NowTargetID);
			data.SetData(DragDropDataFormats.IsVideo, false);
			return data;
		}

		/// <summary>The drag data of a name of the artist or album list (as artistAlbumListBox_ItemDrag makes it).</summary>
		static DataObject ListDrag(string format, string name)
		{
			var item = new DragDropDataArtistAlbum(0, "");
			if (format == DragDropDataFormats.ArtistName) item.ArtistName = new[] { name }; else item.AlbumName = new[] { name };
			var data = new DataObject();
			data.SetData(DragDropDataFormats.TargetId, 0u);
			data.SetData(format, item);
			return data;
		}

		static DataObject NodeDrag(MainFrameForm main, TreeNode node)
		{
			return (DataObject)Call(main, "CreateDragDataForTreeView", new ItemDragEventArgs(MouseButtons.Left, node));
		}

		[Fact]
		public void DragAndDrop_SongsArtistAlbumAllSongsAndPlaylists_AddToPlaylists_AndReorder()
		{
			uint second = 0;
			RunMain(main =>
			{
				Select(main, Tree(main).GetTargetNode(_target).Nodes[0]);
				Click(main, "toolBar_NewPlaylist");
				Click(main, "toolBar_NewPlaylist");
				Select(main, Tree(main).GetLibraryAllSongsNode());

				Drop(main, PlaylistNode(main, "New playlist"), GridDrag(main, "Ocean", "Morning"));
				Drop(main, PlaylistNode(main, "New playlist"), ListDrag(DragDropDataFormats.ArtistName, "Gamma"));
				Drop(main, PlaylistNode(main, "New playlist"), ListDrag(DragDropDataFormats.AlbumName, "Second"));
				Assert.Equal(new[] { "Morning", "Ocean", "Leaf", "Evening" }, SongsOf("New playlist"));

				Answer("Yes");	// "copy all songs?"
				Drop(main, PlaylistNode(main, "New playlist(1)"), NodeDrag(main, Tree(main).GetLibraryAllSongsNode()));
				Assert.Equal(5, SongsOf("New playlist(1)").Count);

				// Reorder: "Leaf" dragged by the mouse above "Morning" in the shown playlist. Mono's drag goes over the
				// grid, then is let go (Esc); its drop reaches the grid after DoDragDrop has returned, as it can under Mono.
				Select(main, PlaylistNode(main, "New playlist"));
				var grid = Get<Zalnodor.AppControls.AppFileListBrowsePanel>(main, "filelist").DataGridView;
				GridDrag(main, "Leaf");
				Rectangle r = grid.GetRowDisplayRectangle(0, false), leaf = grid.GetRowDisplayRectangle(2, false);
				Point p = grid.PointToScreen(new Point(r.X + 20, r.Y + 2));
				Cursor.Position = p;
				DragEventArgs over = null;
				grid.DragOver += (sender, e) => over = e;
				int ticks = 0;
				var moves = new Timer { Interval = 100 };
				moves.Tick += delegate
				{
					bool moving = over == null && ++ticks < 50;	// WM_MOUSEMOVE (left button down), then WM_KEYDOWN Esc
					Win32.Win32API.PostMessage(grid.Handle, moving ? 0x0200 : 0x0100, moving ? 1 : 27, p.X | p.Y << 16);
				};
				moves.Start();
				Call(grid, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 60, leaf.Y + 5, 0));
				Call(grid, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 60, leaf.Y - 30, 0));
				moves.Dispose();
				Assert.NotNull(over);
				Call(grid, "OnDragDrop", new DragEventArgs(over.Data, 0, p.X, p.Y, over.AllowedEffect, DragDropEffects.Move));
				Assert.Equal(new[] { "Leaf", "Morning", "Ocean", "Evening" }, SongsOf("New playlist"));

				// A playlist dragged onto another player's songs is copied there.
				second = Register(main, "F:", "Other");
				Drop(main, Tree(main).GetTargetNode(second).Nodes[0], NodeDrag(main, PlaylistNode(main, "New playlist")));
			});
			_target = second;
			Assert.Equal(new[] { "Leaf", "Morning", "Ocean", "Evening" }, SongsOf("New playlist"));
		}

		/// <summary>Opens a menu of the main menu (which sets what it offers) and clicks an item of it.</summary>
		static void Menu(MainFrameForm main, string menuName, string item)
		{
			var menu = Get<ToolStripMenuItem>(main, menuName);
			menu.ShowDropDown();
			Pump(100);
			try { Click(main, item); }
			finally { menu.HideDropDown(); }
			Pump(100);
		}

		/// <summary>Focuses a control and clicks an item of the Edit menu, which acts on the focused control.</summary>
		static void Edit(MainFrameForm main, Control focus, string item)
		{
			focus.Focus();
			Pump(100);
			Assert.True(focus.Focused, focus.Name + " focused");
			Menu(main, "mainMenu_EditMenu", item);
		}

		[Fact]
		public void CopyAndPaste_SongsPlaylistAndArtistName_FromTheEditMenu()
		{
			uint second = 0;
			RunMain(main =>
			{
				var files = Get<Zalnodor.AppControls.AppFileListBrowsePanel>(main, "filelist");
				Select(main, Tree(main).GetTargetNode(_target).Nodes[0]);
				Click(main, "toolBar_NewPlaylist");

				Select(main, Tree(main).GetLibraryAllSongsNode());
				GridDrag(main, "Ocean", "Leaf");
				Edit(main, files.DataGridView, "mainMenu_EditMenu_Copy");
				Select(main, PlaylistNode(main, "New playlist"));
				Edit(main, Tree(main), "mainMenu_EditMenu_Paste");
				Assert.Equal(new[] { "Ocean", "Leaf" }, SongsOf("New playlist"));

				Edit(main, Tree(main), "mainMenu_EditMenu_Copy");
				second = Register(main, "F:", "Other");
				Select(main, Tree(main).GetTargetNode(second).Nodes[0]);
				Edit(main, Tree(main), "mainMenu_EditMenu_Paste");
				Assert.NotNull(Tree(main).GetPlaylistNode(second, "New playlist"));

				Select(main, Tree(main).GetLibraryAllSongsNode());
				var artists = files.ArtistListBox;
				artists.Focus();
				artists.SelectedIndices.Clear();
				artists.SelectedIndex = Enumerable.Range(0, artists.Items.Count).First(n => artists.Items[n].ToString() == "Alpha");
				Edit(main, artists, "mainMenu_EditMenu_Copy");
				Select(main, PlaylistNode(main, "New playlist"));
				Edit(main, Tree(main), "mainMenu_EditMenu_Paste");
				Clipboard.Clear();	// what was copied must not be pasted in a later test
			});
			Assert.Equal(new[] { "Ocean", "Leaf", "Morning", "Noon", "Evening" }, SongsOf("New playlist"));
			_target = second;
			Assert.Equal(new[] { "Ocean", "Leaf" }, SongsOf("New playlist"));
		}

		static void Key(Control control, Keys key)
		{
			typeof(Control).GetMethod("OnKeyUp", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { new KeyEventArgs(key) });
			Pump(300);
		}

		[Fact]
		public void DeletePlaylist_ByTreeMenuDeleteKeyAndEditMenu_AfterConfirming()
		{
			RunMain(main =>
			{
				Select(main, Tree(main).GetTargetNode(_target).Nodes[0]);
				for (int i = 0; i < 4; i++) Click(main, "toolBar_NewPlaylist");

				Select(main, PlaylistNode(main, "New playlist"));
				Answer("No");
				Get<ToolStripItem>(main, "libraryTargetContextMenu_Delete").PerformClick();
				Answer("Yes");
				Get<ToolStripItem>(main, "libraryTargetContextMenu_Delete").PerformClick();

				Select(main, PlaylistNode(main, "New playlist(1)"));
				Answer("Yes");
				Key(Tree(main), Keys.Delete);

				Select(main, PlaylistNode(main, "New playlist(2)"));
				Answer("Yes");
				Edit(main, Tree(main), "mainMenu_EditMenu_Delete");
				Pump(300);
				Assert.Equal("New playlist(3)", Tree(main).GetSelectedNode().Text);
			});
			Assert.Equal(Defaults.Concat(new[] { "New playlist(3)" }), Playlists());
		}

		/// <summary>Types a new label into the tree's edit box (open by F2 or Rename) and ends the edit as Enter does.</summary>
		static void TypeLabel(MainFrameForm main, string text)
		{
			Pump(100);
			TextBox box = Get<TextBox>(Tree(main), "edit_text_box");
			Assert.True(box != null && box.Visible, "label edit box shown");
			box.Text = text;
			Get<TreeNode>(Tree(main), "edit_node").EndEdit(false);
			Pump(300);
		}

		[Fact]
		public void RenamePlaylist_ByLabelEditAndProperties_StoresTheName()
		{
			RunMain(main =>
			{
				Select(main, Tree(main).GetTargetNode(_target).Nodes[0]);
				Click(main, "toolBar_NewPlaylist");
				Click(main, "toolBar_NewPlaylist");

				Select(main, PlaylistNode(main, "New playlist"));
				Key(Tree(main), Keys.F2);
				TypeLabel(main, "Drive");
				Assert.Equal("Drive", Get<SongSelectParams>(main, "_songSelectParams").PlaylistName);

				// An empty name and a name in use are refused.
				Select(main, PlaylistNode(main, "New playlist(1)"));
				Get<ToolStripItem>(main, "libraryTargetContextMenu_Rename").PerformClick();
				TypeLabel(main, "  ");
				Answer("OK");
				Get<ToolStripItem>(main, "libraryTargetContextMenu_Rename").PerformClick();
				TypeLabel(main, "Drive");
				Assert.NotNull(PlaylistNode(main, "New playlist(1)"));

				WhenOpened(f => f is PlaylistPropertyForm, f =>
				{
					Answer("OK");	// "enter a playlist name"
					Get<TextBox>(f, "textBoxPlaylistName").Text = "";
					Get<Button>(f, "buttonOk").PerformClick();
					Pump(300);
					Get<TextBox>(f, "textBoxPlaylistName").Text = "Walk";
					Get<Button>(f, "buttonOk").PerformClick();
				});
				Edit(main, Tree(main), "mainMenu_EditMenu_Property");
				Assert.NotNull(PlaylistNode(main, "Walk"));
			});
			Assert.Equal(new[] { "Drive", "Walk" }, Playlists().Except(Defaults));
		}


		/// <summary>
		/// A plain image of the given width (the width tells the pictures apart in the library), in a folder of its own: on the
		/// desktop, where Mono's file dialog opens, the dialog makes thumbnails of it, and one closed meanwhile hangs.
		/// </summary>
		string Image(string name, int width)
		{
			string path = Path.Combine(Directory.CreateDirectory(Path.Combine(_home, "pictures")).FullName, name);
			using (var bmp = new Bitmap(width, 10))
			{
				using (var g = Graphics.FromImage(bmp)) g.Clear(Color.FromArgb(width * 5 % 256, 80, 160));
				bmp.Save(path, name.EndsWith(".png") ? System.Drawing.Imaging.ImageFormat.Png : System.Drawing.Imaging.ImageFormat.Jpeg);
			}
			return path;
		}

		/// <summary>Widths of the slide show pictures stored for an album (target 0) or a playlist, in their order.</summary>
		List<long> Slides(uint target, string name)
		{
			return Query("SELECT p.PICT_WIDTH FROM T_PICT_LIST l JOIN T_PICT p ON p.PICT_ID=l.PICT_ID WHERE l.TARGET_ID=@p0" +
				" AND l.PICT_LIST_ID=@p1 ORDER BY l.PICT_SEQ", (long)target, name).Select(r => (long)r[0]).ToList();
		}

		/// <summary>Opens the slide show dialog from a context menu item (after its menu's Opening) and drives it.</summary>
		void SlideShow(MainFrameForm main, ContextMenuStrip menu, string item, Action<Form, IxdavoFullCustomListBox> drive)
		{
			bool opened = false;
			WhenOpened(f => f is SlideshowForm, f =>
			{
				opened = true;
				drive(f, Get<IxdavoFullCustomListBox>(f, "listSlideShow"));
				Get<Button>(f, "btnOK").PerformClick();
			}, "the slide show dialog");
			if (menu != null)
			{
				var e = new System.ComponentModel.CancelEventArgs();
				typeof(ToolStripDropDown).GetMethod("OnOpening", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(menu, new object[] { e });
				Assert.False(e.Cancel);
			}
			Click(main, item);
			Pump(200);
			Assert.True(opened);
		}

		static int[] Widths(ListBox list)
		{
			return list.Items.Cast<IPictureContents>().Select(p => { using (var b = p.CreateBitmap()) return b.Width; }).ToArray();
		}

		static void DragOn(Control list, Point client, object data)
		{
			Point p = list.PointToScreen(client);
			var e = new DragEventArgs(data as IDataObject ?? new DataObject(data), 0, p.X, p.Y, DragDropEffects.Copy | DragDropEffects.Move, DragDropEffects.None);
			foreach (string step in new[] { "OnDragEnter", "OnDragOver", "OnDragDrop" })
				typeof(Control).GetMethod(step, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(list, new object[] { e });
			Pump(200);
		}

		[Fact]
		public void SlideShow_ForAPlaylistAndAnAlbum_AddByFileAndDrop_Reorder_Remove()
		{
			string[] images = { Image("a.png", 10), Image("b.jpg", 20), Image("c.png", 30), Image("d.png", 40) };
			RunMain(main =>
			{
				var files = Get<Zalnodor.AppControls.AppFileListBrowsePanel>(main, "filelist");
				Select(main, Tree(main).GetTargetNode(_target).Nodes[0]);
				Click(main, "toolBar_NewPlaylist");
				Select(main, PlaylistNode(main, "New playlist"));
				SlideShow(main, null, "libraryTargetContextMenu_SlidShow", (f, list) =>
				{
					PickFiles(images[0], images[1]);
					Get<Button>(f, "btnOpenFile").PerformClick();
					Assert.Equal(new[] { 10, 20 }, Widths(list));
					// c dropped from the file manager on the top of the list, then a dragged below b.
					DragOn(list, new Point(5, 5), new DataObject(DataFormats.FileDrop, new[] { images[2] }));
					Assert.Equal(new[] { 30, 10, 20 }, Widths(list));
					var moved = new SetList<IPictureContents> { (IPictureContents)list.Items[1] };
					DragOn(list, new Point(5, list.ItemHeight * 3 - 5), moved);
					Assert.Equal(new[] { 30, 20, 10 }, Widths(list));
					// b removed.
					list.SelectedIndices.Clear();
					list.SelectedIndices.Add(1);
					Get<Button>(f, "btnDelete").PerformClick();
				});

				// An album's slide show, from the album list and again from the song list (which shows what is stored).
				Select(main, Tree(main).GetLibraryAllSongsNode());
				var albums = files.AlbumListBox;
				albums.Focus();
				albums.SelectedIndices.Clear();
				albums.SelectedIndex = Enumerable.Range(0, albums.Items.Count).First(n => albums.Items[n].ToString() == "Blue");
				Pump(200);
				SlideShow(main, Get<ContextMenuStrip>(main, "contextMenu_ArtistAlbum"), "contextMenu_ArtistAlbum_SlideShow", (f, list) =>
				{
					PickFiles(images[3]);
					Get<Button>(f, "btnOpenFile").PerformClick();
				});
				GridDrag(main, "Ocean");
				files.DataGridView.Focus();
				SlideShow(main, Get<ContextMenuStrip>(main, "fileListContext"), "fileListContext_SlidShow", (f, list) =>
				{
					Assert.Equal(1, list.Items.Count);
				});
			});
			Assert.Equal(new long[] { 30, 10 }, Slides(_target, "New playlist"));
			Assert.Equal(new long[] { 40 }, Slides(0, "Blue"));
		}
	}
}
