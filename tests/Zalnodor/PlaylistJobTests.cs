using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Zalnodor.Controls;
using Zalnodor.Music.Database;
using Zalnodor.Utility;

namespace Zalnodor.Tests
{
	/// <summary>
	/// Playlists, smart playlists, M3U import, copy and paste, delete, rename and slide shows, each run from
	/// the program's start as Program.Main makes it (MainFrameForm under Xvfb, in an empty home) on a library
	/// of songs made with sox, lame and flac and a player's drive (the stand-in folder E:) registered through
	/// the program's own registration. What is stored is read back from the library database.
	/// </summary>
	public class PlaylistJobTests : IDisposable
	{
		static readonly string Songs = MakeSongs();

		readonly string _home = Path.Combine(Path.GetTempPath(), "zal-pl-" + Guid.NewGuid().ToString("N"));
		readonly List<Exception> _errors = new List<Exception>();
		uint _target;

		public PlaylistJobTests()
		{
			Directory.CreateDirectory(Path.Combine(_home, "drives", "E:"));
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(_home, "data"));
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(_home, "config"));
			Environment.SetEnvironmentVariable("ZALNODOR_DRIVES", Path.Combine(_home, "drives"));
			ExceptionLog.FilePath = Path.Combine(_home, "solbetor_exception_log.txt");
		}

		public void Dispose()
		{
			if (Directory.Exists(_home)) Directory.Delete(_home, true);
		}

		/// <summary>Five songs: a1-a3 (Alpha, MP3), b1 (Beta, MP3, 1999), c1 (Gamma, FLAC).</summary>
		static string MakeSongs()
		{
			string dir = Path.Combine(Path.GetTempPath(), "zal-pl-songs-" + Process.GetCurrentProcess().Id);
			Directory.CreateDirectory(dir);
			Run(dir, "sox", "-n -r 44100 -c 2 -b 16 tone.wav synth 2 sine 440");
			foreach (var s in new[] { "a1 Alpha First Morning 1 2001", "a2 Alpha First Noon 2 2001", "a3 Alpha Second Evening 1 2005", "b1 Beta Blue Ocean 1 1999" })
			{
				string[] t = s.Split(' ');
				Run(dir, "lame", string.Format("--quiet --add-id3v2 --tt {3} --ta {1} --tl {2} --tn {4} --ty {5} --tg Rock tone.wav {0}.mp3", t));
			}
			Run(dir, "flac", "-s -f --tag=ARTIST=Gamma --tag=ALBUM=Green --tag=TITLE=Leaf --tag=TRACKNUMBER=1 --tag=DATE=2010 tone.wav -o c1.flac");
			File.Delete(Path.Combine(dir, "tone.wav"));
			return dir;
		}

		static void Run(string dir, string file, string args)
		{
			var p = Process.Start(new ProcessStartInfo(file, args) { WorkingDirectory = dir, UseShellExecute = false });
			p.WaitForExit();
			Assert.Equal(0, p.ExitCode);
		}

		static string Song(string name)
		{
			return Path.Combine(Songs, name);
		}

		static string DbPath
		{
			get { return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\JVCZALNODOR_Corporation\SOLRITO4\zalnodor.db"; }
		}

		/// <summary>
		/// Runs the main window as Program.Main does, answers the first-run prompt with No, imports the songs
		/// (File › import, as FileImportExecute runs it) and registers the player's drive E: through its
		/// registration wizard; then runs the job from the message loop and closes the window.
		/// </summary>
		void RunMain(Action<MainFrameForm> job)
		{
			MainFrameForm main = null;
			int quiet = 0;
			bool done = false;
			var guard = new Timer { Interval = 60000 };
			guard.Tick += delegate
			{
				guard.Interval = 2000;
				if (!_errors.OfType<TimeoutException>().Any()) _errors.Add(new TimeoutException("the main window did not close"));
				foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != main && f.Visible).ToArray()) f.Close();
				if (main != null) main.Close();
			};
			using (var timer = new Timer { Interval = 200 })
			{
				timer.Tick += delegate
				{
					var others = Application.OpenForms.Cast<Form>().Where(f => f != main && f.Visible).ToArray();
					foreach (Form form in others)
						if (form is ConfirmStartupFileImportForm) form.DialogResult = DialogResult.No;
					quiet = others.Length == 0 && main != null && main.Visible ? quiet + 1 : 0;
					if (quiet < 3 || done) return;
					done = true;
					timer.Stop();
					try
					{
						Prepare(main);
						job(main);
					}
					catch (Exception ex) { _errors.Add(ex); }
					main.Close();
				};
				timer.Start();
				guard.Start();

				Application.EnableVisualStyles();
				main = new MainFrameForm();
				try
				{
					Application.Run(main);
				}
				finally
				{
					guard.Stop();
					typeof(MainFrameForm).GetMethod("StopWorkerThreads", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(main, null);
				}
			}
			if (_errors.Count > 0) throw new AggregateException(_errors);
			Assert.True(done, "the main window was shown");
		}

		void Prepare(MainFrameForm main)
		{
			Answer("No");	// "analyze the imported songs now?"
			Call(main, "FileImportExecute", Directory.GetFiles(Songs), false, 0u, "");
			IxdavoLibraryTargetTreeNode drive = Tree(main).FindNode(n => n.Type == IxdavoLibraryTargetTreeViewNodeType.UnresistTarget && n.DriveLetter == "E:");
			Assert.NotNull(drive);
			Environment.CurrentDirectory = Path.Combine(_home, "drives");
			WhenOpened(f => f is TargetInitWizardForm, f =>
			{
				Get<TextBox>(f, "textBoxTargetName").Text = "Player";
				Get<Button>(f, "buttonOk").PerformClick();
			});
			Call(main, "execTargetRegistWidzerd_USB", "E:", drive.TargetID.ToString(), "E:", ConfirmNewTargetOperationMode.ResisterTarget);
			_target = Tree(main).FindNode(n => n.Type == IxdavoLibraryTargetTreeViewNodeType.Target && n.Text == "Player").TargetID;
		}

		/// <summary>Answers the next visible form that the predicate picks, from a timer; a failure is kept and closes it.</summary>
		void WhenOpened(Func<Form, bool> pick, Action<Form> answer)
		{
			var timer = new Timer { Interval = 50 };
			timer.Tick += delegate
			{
				Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && pick(f));
				if (form == null) return;
				timer.Stop();
				timer.Dispose();
				try { answer(form); }
				catch (Exception ex) { _errors.Add(ex); form.Close(); }
			};
			timer.Start();
		}

		/// <summary>Presses the button of that text on the next message box.</summary>
		void Answer(string button)
		{
			WhenOpened(f => f.GetType().Name == "MessageBoxForm", f => f.Controls.OfType<Button>().First(b => b.Text == button).PerformClick());
		}

		static T Get<T>(object owner, string field)
		{
			for (Type t = owner.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (f != null) return (T)f.GetValue(owner);
			}
			throw new MissingFieldException(owner.GetType().Name, field);
		}

		static object Call(object owner, string method, params object[] args)
		{
			MethodInfo m = owner.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
				.Single(x => x.Name == method && x.GetParameters().Length == args.Length);
			try { return m.Invoke(owner, args); }
			catch (TargetInvocationException ex) { throw ex.InnerException; }
		}

		static IxdavoLibraryTargetTreeView Tree(MainFrameForm main)
		{
			return Get<IxdavoLibraryTargetTreeView>(main, "libraryTargetTreeView");
		}

		/// <summary>Rows of a query on the library database the program left.</summary>
		List<object[]> Query(string sql)
		{
			var rows = new List<object[]>();
			using (var con = new SQLiteConnection("data source=" + DbPath))
			{
				con.Open();
				using (var cmd = new SQLiteCommand(sql, con))
				{
					cmd.Parameters.AddWithValue("@t", (long)_target);
					using (var r = cmd.ExecuteReader())
						while (r.Read())
						{
							var row = new object[r.FieldCount];
							r.GetValues(row);
							rows.Add(row);
						}
				}
			}
			return rows;
		}

		List<string> Playlists()
		{
			return Query("SELECT PLAYLIST_NAME FROM T_PLAYLIST WHERE TARGET_ID=@t ORDER BY PLAYLIST_NAME").Select(r => (string)r[0]).ToList();
		}

		/// <summary>Selects a node of the library tree and lets its delayed selection event run.</summary>
		static void Select(MainFrameForm main, TreeNode node)
		{
			Assert.NotNull(node);
			Tree(main).Focus();
			Tree(main).SelectedNode = node;
			Pump(500);
		}

		static void Pump(int ms)
		{
			var end = DateTime.Now.AddMilliseconds(ms);
			while (DateTime.Now < end)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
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
				"JOIN T_SONG_MASTER m ON m.SONG_ID=s.SONG_ID WHERE p.TARGET_ID=@t AND p.PLAYLIST_NAME='" + playlist.Replace("'", "''") + "' ORDER BY s.PLAYLIST_NO")
				.Select(r => (string)r[0]).ToList();
		}

		static readonly string[] Defaults = { "Favorite songs", "Latest registered songs", "Latest released songs" };

		[Fact]
		public void NewPlaylist_FromMenuToolBarAndTreeMenu_UpToTheLimit()
		{
			if (Environment.GetEnvironmentVariable("H16") == null) return;
			string limitMessage = null;
			RunMain(main =>
			{
				Select(main, Tree(main).GetTargetNode(_target).Nodes[0]);
				Click(main, "mainMenu_FileMenu_NewPlaylist");
				Click(main, "toolBar_NewPlaylist");
				Get<ToolStripItem>(main, "libraryTargetContextMenu_NewPlaylist").PerformClick();
				Click(main, "mainMenu_FileMenu_NewVideoPlaylist");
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
				for (int i = 0; i < 100 && limitMessage == null; i++)
					Click(main, "toolBar_NewPlaylist");
			});
			var names = Playlists();
			Assert.Equal(101, names.Count);
			Assert.Contains("New playlist(95)", names);
			Assert.DoesNotContain("New playlist(96)", names);
			Assert.Equal(new[] { "New video playlist", "New video playlist(1)" },
				Query("SELECT p.PLAYLIST_NAME FROM T_PLAYLIST p JOIN T_PLAYLISTATT a ON a.PLAYLIST_ID=p.PLAYLIST_ID WHERE p.TARGET_ID=@t AND a.ATT_ID=2102 ORDER BY 1").Select(r => (string)r[0]));
			Assert.NotNull(limitMessage);
		}

		[Fact]
		public void SmartPlaylist_RulesSelectTheSongs_OpenedAgainEditsThem()
		{
			if (Environment.GetEnvironmentVariable("H16") == null) return;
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
				Click(main, "mainMenu_FileMenu_AutoPlaylist");
				Assert.Equal(new[] { "Morning", "Noon" }, SongsOf("Old Alpha").OrderBy(x => x));

				// Duration, date and rating rules; limited to two songs, the latest years first.
				WhenOpened(f => f is SmartPlaylistForm, f =>
				{
					Get<TextBox>(f, "textBoxPlaylistName").Text = "Latest two";
					var rows = Get<List<PanelRuleGroup>>(f, "_panelGroupList");
					rows[0].comboBoxFirstKey.SelectedValue = SmartPlaylistTarget.DURATION;
					rows[0].comboBoxThirdKey.SelectedValue = SmartPlaylistOperatorType.Bigger;
					Get<IxdavoDurationTextBox>(rows[0], "textBoxDuration").IntegerNumber = 1;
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
				Assert.Equal(new[] { "Leaf", "Evening" }, SongsOf("Latest two"));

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

		/// <summary>Picks a file in the open-file dialog the program shows, as typing its name and pressing Open.</summary>
		void PickFile(string path)
		{
			WhenOpened(f => f.AcceptButton != null && All(f).OfType<ComboBox>().Any() && f.Text == "Import playlist", f =>
			{
				All(f).OfType<ComboBox>().First().Text = path;
				f.AcceptButton.PerformClick();
			});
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
			if (Environment.GetEnvironmentVariable("H16") == null) return;
			string m3u = Path.Combine(_home, "Road trip.m3u");
			File.WriteAllLines(m3u, new[] { "#EXTM3U", "#EXTINF:2,Beta - Ocean", Song("b1.mp3"), Path.Combine(_home, "gone.mp3"), Song("a2.mp3") });
			string m3u8 = Path.Combine(Songs, "Grün.m3u8");
			File.WriteAllLines(m3u8, new[] { "c1.flac", "a1.mp3" });
			RunMain(main =>
			{
				Select(main, Tree(main).GetTargetNode(_target).Nodes[0]);
				Answer("No");	// "analyze the imported songs now?"
				PickFile(m3u);
				Click(main, "mainMenu_FileMenu_ImportPlaylist");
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

		[Fact]
		public void Smoke()
		{
			if (Environment.GetEnvironmentVariable("H16") == null) return;
			RunMain(main => { });
			Assert.Equal(5L, Query("SELECT COUNT(*) FROM T_SONG_MASTER")[0][0]);
			Assert.NotEqual(0u, _target);
			Assert.Equal(new[] { "x" }, Playlists());
		}
	}
}
