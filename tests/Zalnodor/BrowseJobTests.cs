using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Zalnodor.AppControls;
using Zalnodor.Controls;
using Zalnodor.Utility;

namespace Zalnodor.Tests
{
    /// <summary>
    /// Browse and search the library (issue 18): MainFrameForm run as Program.Main runs it, on a library of songs
    /// imported through the program's own import.
    /// </summary>
    public class BrowseJobTests : IDisposable
    {
        /// <summary>The program's Properties.Settings.Default (internal to it), shared by every test in the process.</summary>
        private static readonly System.Configuration.ApplicationSettingsBase Settings = (System.Configuration.ApplicationSettingsBase)typeof(MainFrameForm).Assembly
            .GetType("Zalnodor.Properties.Settings").GetProperty("Default").GetValue(null, null);

        private readonly Dictionary<string, object> _saved = new Dictionary<string, object>();

        public BrowseJobTests()
        {
            // The test home first: the settings file's place is fixed at the process's first use of the settings.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Home, "data"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Home, "config"));
            Environment.SetEnvironmentVariable("ZALNODOR_DRIVES", Path.Combine(Home, "drives"));
            ExceptionLog.FilePath = Path.Combine(Home, "solbetor_exception_log.txt");
            foreach (System.Configuration.SettingsProperty p in Settings.Properties)
            {
                _saved[p.Name] = Settings[p.Name];
            }
        }

        /// <summary>Puts back the settings the tests found (column layout, search condition), for the tests that follow.</summary>
        public void Dispose()
        {
            foreach (var kv in _saved)
            {
                if (!Settings.Properties[kv.Key].IsReadOnly)
                {
                    Settings[kv.Key] = kv.Value;
                }
            }
            Settings.Save();
        }

        private static readonly string Home = Path.Combine(Path.GetTempPath(), "zalnodor-browse-" + Guid.NewGuid().ToString("N"));
        private static bool _imported;

        private static readonly string[] Artists = { "Alpha Band", "Beta Sisters", "Gamma Ray" };
        private static readonly string[] Genres = { "Rock", "Jazz", "Pop", "Blues" };

        /// <summary>
        /// Twelve short songs, 3 artists x 2 albums x 2 songs, as mp3 (lame) and flac, with title, artist, album, genre and year.
        /// </summary>
        private static string MakeSongs()
        {
            string dir = Path.Combine(Home, "songs");
            if (Directory.Exists(dir))
            {
                return dir;
            }
            Directory.CreateDirectory(dir);
            string wav = Path.Combine(Home, "tone.wav");
            Run("sox", "-n -r 44100 -c 2 \"" + wav + "\" synth 1 sine 440 vol 0.3");
            int n = 0;
            for (int a = 0; a < 3; a++)
            {
                for (int b = 0; b < 2; b++)
                {
                    for (int s = 0; s < 2; s++)
                    {
                        n++;
                        string title = "Song " + n + (n == 5 ? " Moonlight" : "");
                        string album = Artists[a].Split(' ')[0] + (b == 0 ? " First" : " Second");
                        string genre = Genres[n % 4];
                        string year = (2000 + n).ToString();
                        string file = Path.Combine(dir, n.ToString("00") + (n % 3 == 0 ? ".flac" : ".mp3"));
                        if (n % 3 == 0)
                        {
                            Run("flac", string.Format("-s -f --tag=\"TITLE={0}\" --tag=\"ARTIST={1}\" --tag=\"ALBUM={2}\" --tag=\"GENRE={3}\" --tag=\"DATE={4}\" --tag=TRACKNUMBER={5} -o \"{6}\" \"{7}\"",
                                title, Artists[a], album, genre, year, s + 1, file, wav));
                        }
                        else
                        {
                            Run("lame", string.Format("--quiet -b 64 --tt \"{0}\" --ta \"{1}\" --tl \"{2}\" --tg \"{3}\" --ty {4} --tn {5} \"{6}\" \"{7}\"",
                                title, Artists[a], album, genre, year, s + 1, wav, file));
                        }
                    }
                }
            }
            return dir;
        }

        private static void Run(string exe, string args)
        {
            using (Process p = Process.Start(new ProcessStartInfo(exe, args) { UseShellExecute = false, RedirectStandardError = true }))
            {
                p.StandardError.ReadToEnd();
                p.WaitForExit();
                Assert.True(p.ExitCode == 0, exe + " " + args);
            }
        }

        private static T Field<T>(MainFrameForm main, string name)
        {
            return (T)typeof(MainFrameForm).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(main);
        }

        private static object Call(MainFrameForm main, string name, params object[] args)
        {
            MethodInfo method = typeof(MainFrameForm).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)
                .First(m => m.Name == name && m.GetParameters().Length == args.Length);
            return method.Invoke(main, args);
        }

        /// <summary>
        /// Starts MainFrameForm as Program.Main does on the test library (importing the songs through FileImportExecute, as
        /// a drop on the grid does, the first time), runs the job once the window shows, and closes it. The first-run
        /// prompt and the "analyze now?" question are answered No.
        /// </summary>
        private static void RunMain(Action<MainFrameForm> job)
        {
            string songs = MakeSongs();

            MainFrameForm main = null;
            bool started = false;
            int quiet = 0;
            Exception failure = null;
            // Two timers: a WinForms timer doesn't tick again while its own handler waits in a modal loop.
            using (var answer = new Timer { Interval = 100 })
            using (var timer = new Timer { Interval = 200 })
            {
                answer.Tick += delegate
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                    {
                        if (form is ConfirmStartupFileImportForm || form.GetType().Name == "MessageBoxForm")
                        {
                            form.DialogResult = DialogResult.No;
                        }
                    }
                };
                timer.Tick += delegate
                {
                    quiet = (main != null && main.Visible && Application.OpenForms.Count == 1) ? quiet + 1 : 0;
                    if (quiet < 5 || started)
                    {
                        return;
                    }
                    started = true;
                    timer.Stop();
                    try
                    {
                        if (!_imported)
                        {
                            _imported = true;
                            Call(main, "FileImportExecute", new[] { songs }, true, 0u, "");
                        }
                        job(main);
                    }
                    catch (Exception e)
                    {
                        failure = e;
                    }
                    main.Close();
                };
                answer.Start();
                timer.Start();

                // as Program.Main
                Application.EnableVisualStyles();
                main = new MainFrameForm();
                try
                {
                    Application.Run(main);
                }
                finally
                {
                    typeof(MainFrameForm).GetMethod("StopWorkerThreads", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(main, null);
                    // Windows an exception out of the message loop left open are not left for the next test.
                    foreach (Form form in Application.OpenForms.Cast<Form>().Reverse().ToArray())
                    {
                        form.Dispose();
                    }
                    main.Dispose();
                }
            }
            Assert.True(started, "main window shown");
            if (failure != null)
            {
                throw new Exception("job failed", failure);
            }
        }

        private static IxdavoDataGridView Grid(MainFrameForm main)
        {
            return Field<AppFileListBrowsePanel>(main, "filelist").DataGridView;
        }

        private static List<string> GridColumn(MainFrameForm main, string column)
        {
            IxdavoDataGridView grid = Grid(main);
            var values = new List<string>();
            for (int i = 0; i < grid.RowCount; i++)
            {
                values.Add(Convert.ToString(grid.Rows[i].Cells[column].FormattedValue));
            }
            return values;
        }

        /// <summary>Lets the window's timers run (the search box reports typing after a pause, the tree a selection after a delay).</summary>
        private static void Pump(int milliseconds)
        {
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        private static void Select(IxdavoMultiSelectableListBox list, string text)
        {
            for (int i = 0; i < list.Items.Count; i++)
            {
                if (((IxdavoMultiSelectableListBoxItemData)list.Items[i]).Text == text)
                {
                    list.ClearSelected();
                    list.SetSelected(i, true);
                    return;
                }
            }
            throw new ArgumentException(text);
        }

        [Fact]
        public void Search_FiltersAsYouType_ByCondition_ClearsAndSearchesByStars()
        {
            RunMain(main =>
            {
                AppSearchPanel search = Field<AppSearchPanel>(main, "searchPanel");
                search.SearchText.Text = "moonlight";
                Assert.Equal(new[] { "Song 5 Moonlight" }, GridColumn(main, "SONG_NAME"));

                Field<ToolStripMenuItem>(main, "searchBar_Condition_Artist").PerformClick();
                Assert.Empty(GridColumn(main, "SONG_NAME"));
                search.SearchText.Text = "Gamma";
                Assert.Equal(Enumerable.Repeat("Gamma Ray", 4), GridColumn(main, "ARTIST_NAME"));
                search.SearchText.Text = "   ";
                Assert.Empty(GridColumn(main, "SONG_NAME"));

                Field<ToolStripMenuItem>(main, "searchBar_Condition_Year").PerformClick();
                search.SearchText.Text = "2011";
                Assert.Equal(new[] { "Song 11" }, GridColumn(main, "SONG_NAME"));

                Call(main, "searchBar_DeleteButton_Click", search.ButtonDeleteSearchText, EventArgs.Empty);
                Assert.Equal("", search.SearchText.Text);
                Assert.Equal(12, Grid(main).RowCount);

                // Rate two songs in the grid's star column, then search by stars.
                IxdavoDataGridView grid = Grid(main);
                int star = grid.GetStarImageColumn().Index;
                MethodInfo click = typeof(IxdavoDataGridView).GetMethod("OnCellMouseClick", BindingFlags.Instance | BindingFlags.NonPublic);
                int third = grid.StartImage.Width * 2 + 1;
                click.Invoke(grid, new object[] { new DataGridViewCellMouseEventArgs(star, 1, third, 5, new MouseEventArgs(MouseButtons.Left, 1, third, 5, 0)) });
                click.Invoke(grid, new object[] { new DataGridViewCellMouseEventArgs(star, 2, 1, 5, new MouseEventArgs(MouseButtons.Left, 1, 1, 5, 0)) });
                Field<ToolStripMenuItem>(main, "searchBar_Condition_Favorite").PerformClick();
                Assert.True(search.SearchFavoriteButton.Visible);
                search.SearchFavoriteButton.SelectedStars = 3;
                Pump(600);
                Assert.Equal(new[] { "Song 2" }, GridColumn(main, "SONG_NAME"));
                search.SearchFavoriteButton.SelectedStars = 1;
                Pump(600);
                Assert.Equal(new[] { "Song 2", "Song 3" }, GridColumn(main, "SONG_NAME"));
            });
        }

        [Fact]
        public void ArtistAndAlbumLists_FilterTheGrid_AndTheHeaderSelectsAll()
        {
            RunMain(main =>
            {
                AppFileListBrowsePanel panel = Field<AppFileListBrowsePanel>(main, "filelist");
                Assert.Equal(new[] { "All artists" }.Concat(Artists), panel.ArtistListBox.Items.Cast<IxdavoMultiSelectableListBoxItemData>().Select(i => i.Text));

                Select(panel.ArtistListBox, "Beta Sisters");
                Assert.Equal(Enumerable.Repeat("Beta Sisters", 4), GridColumn(main, "ARTIST_NAME"));
                Assert.Equal(new[] { "All albums", "Beta First", "Beta Second" }, panel.AlbumListBox.Items.Cast<IxdavoMultiSelectableListBoxItemData>().Select(i => i.Text));
                Select(panel.AlbumListBox, "Beta Second");
                Assert.Equal(new[] { "Song 7", "Song 8" }, GridColumn(main, "SONG_NAME"));

                Call(main, "headerStrip_Click", panel.AlbumHeader, EventArgs.Empty);
                Assert.Equal(4, Grid(main).RowCount);
                Call(main, "headerStrip_Click", panel.ArtistHeader, EventArgs.Empty);
                Assert.Equal(12, Grid(main).RowCount);
            });
        }

        /// <summary>The names of the shown columns, left to right.</summary>
        private static string[] ShownColumns(IxdavoDataGridView grid)
        {
            return grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).OrderBy(c => c.DisplayIndex).Select(c => c.Name).ToArray();
        }

        [Fact]
        public void GridColumns_AreChosenFromTheHeaderMenu_Sort_AndTheirOrderAndWidthsComeBackAfterARestart()
        {
            string[] shown = null;
            RunMain(main =>
            {
                IxdavoDataGridView grid = Grid(main);
                Assert.False(grid.Columns["YEAR"].Visible);

                // The header's menu, opened over the Album header: show Year there.
                Rectangle album = grid.GetCellDisplayRectangle(grid.Columns["ALBUM_NAME"].Index, -1, false);
                Call(main, "UpdateDisplayItemSettingContextMenu");
                typeof(MainFrameForm).GetField("_displayItemContextMenuClickPoint", BindingFlags.Instance | BindingFlags.NonPublic)
                    .SetValue(main, grid.PointToScreen(new Point(album.X + album.Width / 2, album.Y + album.Height / 2)));
                Field<ToolStripMenuItem>(main, "contextMenuDisplayItem_Year").PerformClick();
                Assert.True(grid.Columns["YEAR"].Visible);
                shown = ShownColumns(grid);
                Assert.Equal("YEAR", shown[Array.IndexOf(shown, "ALBUM_NAME") - 1]);
                grid.Columns["SONG_NAME"].Width = 151;

                // Sort by title, twice, then by play state (which clears the sort).
                MethodInfo header = typeof(IxdavoDataGridView).GetMethod("OnColumnHeaderMouseClick", BindingFlags.Instance | BindingFlags.NonPublic);
                var title = new DataGridViewCellMouseEventArgs(grid.Columns["SONG_NAME"].Index, -1, 5, 5, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                header.Invoke(grid, new object[] { title });
                Assert.Equal(new[] { "Song 1", "Song 10", "Song 11", "Song 12", "Song 2" }, GridColumn(main, "SONG_NAME").Take(5));
                header.Invoke(grid, new object[] { title });
                Assert.Equal(new[] { "Song 9", "Song 8", "Song 7" }, GridColumn(main, "SONG_NAME").Take(3));
                header.Invoke(grid, new object[] { new DataGridViewCellMouseEventArgs(grid.Columns["PLAY_STATUS_IMAGE"].Index, -1, 5, 5, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0)) });
                Assert.Equal(12, grid.RowCount);
            });

            // The settings are read again from their file at the next start.
            Settings.Reload();
            RunMain(main =>
            {
                IxdavoDataGridView grid = Grid(main);
                Assert.Equal(shown, ShownColumns(grid));
                Assert.Equal(151, grid.Columns["SONG_NAME"].Width);
            });
        }

        [Fact]
        public void SelectingATreeNode_ShowsItsSongs_AndF5RefreshesTheTree()
        {
            RunMain(main =>
            {
                IxdavoLibraryTargetTreeView tree = Field<IxdavoLibraryTargetTreeView>(main, "libraryTargetTreeView");
                Assert.Equal(12, Grid(main).RowCount);

                tree.SelectedNode = tree.Nodes[0].Nodes[1];
                Pump(1000);
                Assert.Equal(0, Grid(main).RowCount);
                tree.SelectedNode = tree.Nodes[0].Nodes[0];
                Pump(1000);
                Assert.Equal(12, Grid(main).RowCount);

                Call(main, "MainFrameForm_KeyDown", main, new KeyEventArgs(Keys.F5));
                Pump(500);
                Assert.Same(tree.Nodes[0].Nodes[0], tree.SelectedNode);
                Assert.Equal(12, Grid(main).RowCount);
            });
        }
    }
}
