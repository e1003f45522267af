/*
 * Drives the running main window through browse and search tasks, then checks the song grid, the
 * side lists, the status bar and the saved settings after each step. Command-line tools generate a
 * per-process folder of twelve tagged songs once, and every test of the class shares it. Each
 * test's first start imports that folder through the form's own import handler. Private handlers
 * and fields, and the controls' protected overrides, are reached by reflection, so the tests act
 * on the form as a click or key press would. Grid contents are read back as formatted cell values,
 * the text the grid would show.
 */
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
    /// Browse and search the library: MainFrameForm run as Program.Main runs it, on a library of songs
    /// imported through the program's own import.
    /// </summary>
    public class BrowseJobTests : MainWindowJobs
    {
        /// <summary>Whether this test's library holds the songs yet (its first start imports them).</summary>
        private bool _imported;

        public BrowseJobTests() : base("browse")
        {
        }

        /// <summary>
        /// The artists are already in alphabetical order, the order the artist list is asserted to
        /// show them in after its "All artists" entry.
        /// </summary>
        private static readonly string[] Artists = { "Alpha Band", "Beta Sisters", "Gamma Ray" };
        /// <summary>
        /// Song n gets Genres[n % 4], so song 1 is Jazz, song 4 is Rock and song 5 is Jazz again.
        /// </summary>
        private static readonly string[] Genres = { "Rock", "Jazz", "Pop", "Blues" };
        /// <summary>
        /// A static initializer, so the songs are generated once per process, before the class is
        /// first used, and every test imports the same folder.
        /// </summary>
        private static readonly string Songs = MakeSongs();

        /// <summary>
        /// Twelve short songs, 3 artists x 2 albums x 2 songs, as mp3 (lame) and flac, with title, artist, album, genre and year.
        /// </summary>
        private static string MakeSongs()
        {
            // The process id keeps two concurrent test runs from writing into the same folder;
            // CreateDirectory leaves an existing folder as it is.
            string dir = Path.Combine(Path.GetTempPath(), "zal-browse-songs-" + Process.GetCurrentProcess().Id);
            Directory.CreateDirectory(dir);
            string wav = Path.Combine(dir, "tone.wav");
            // sox writes a one-second 440 Hz stereo sine at 44.1 kHz, the single source every song
            // is encoded from.
            Run(dir, "sox", "-n -r 44100 -c 2 \"" + wav + "\" synth 1 sine 440 vol 0.3");
            int n = 0;
            for (int a = 0; a < 3; a++)
            {
                for (int b = 0; b < 2; b++)
                {
                    for (int s = 0; s < 2; s++)
                    {
                        // n runs from 1 to 12 as n = 4a + 2b + s + 1, so artist a owns songs 4a+1
                        // to 4a+4; for example, songs 7 and 8 are the second album of Beta
                        // Sisters.
                        n++;
                        // Only song 5 gets a longer title, which makes it the single match the
                        // search test expects for "moonlight".
                        string title = "Song " + n + (n == 5 ? " Moonlight" : "");
                        // The album takes the artist's first word, so "Beta Sisters" gives "Beta
                        // First" and "Beta Second".
                        string album = Artists[a].Split(' ')[0] + (b == 0 ? " First" : " Second");
                        string genre = Genres[n % 4];
                        // Years run from 2001 to 2012, one per song, so a year search finds
                        // exactly one song.
                        string year = (2000 + n).ToString();
                        // Songs 3, 6, 9 and 12 become flac and the others mp3; the two-digit
                        // prefix keeps the file names in song order when sorted as text.
                        string file = Path.Combine(dir, n.ToString("00") + (n % 3 == 0 ? ".flac" : ".mp3"));
                        if (n % 3 == 0)
                        {
                            // -f lets flac overwrite a file of the same name; TRACKNUMBER is the
                            // song's place in its album, 1 or 2.
                            Run(dir, "flac", string.Format("-s -f --tag=\"TITLE={0}\" --tag=\"ARTIST={1}\" --tag=\"ALBUM={2}\" --tag=\"GENRE={3}\" --tag=\"DATE={4}\" --tag=TRACKNUMBER={5} -o \"{6}\" \"{7}\"",
                                title, Artists[a], album, genre, year, s + 1, file, wav));
                        }
                        else
                        {
                            // lame takes the wav first and the output second, unlike flac's -o
                            // form; --tn is the track number, 1 or 2.
                            Run(dir, "lame", string.Format("--quiet -b 64 --tt \"{0}\" --ta \"{1}\" --tl \"{2}\" --tg \"{3}\" --ty {4} --tn {5} \"{6}\" \"{7}\"",
                                title, Artists[a], album, genre, year, s + 1, wav, file));
                        }
                    }
                }
            }
            // Deleting the tone leaves only the twelve songs in the folder the import reads.
            File.Delete(wav);
            return dir;
        }

        /// <summary>The first start of a test imports the songs through FileImportExecute, as a drop on the grid does, not analysing them.</summary>
        protected override void Prepare(MainFrameForm main)
        {
            // xUnit builds a fresh instance for each test, so this flag is per test: a test that
            // starts the window twice, as the column test does, imports only on its first start.
            if (!_imported)
            {
                // The flag is set before the call, so a failing import is not retried on a later
                // start of the same test.
                _imported = true;
                Answer("No");
                // The folder itself, not its files, is passed as the single dropped item.
                Call(main, "FileImportExecute", new[] { Songs }, true, 0u, "");
            }
        }

        private static IxdavoDataGridView Grid(MainFrameForm main)
        {
            // Every assertion reads this grid, the DataGridView of the "filelist" browse panel.
            return Get<AppFileListBrowsePanel>(main, "filelist").DataGridView;
        }

        private static List<string> GridColumn(MainFrameForm main, string column)
        {
            IxdavoDataGridView grid = Grid(main);
            var values = new List<string>();
            // Reads every row in display order. An empty grid gives an empty list, which
            // Assert.Empty checks for searches that match nothing.
            for (int i = 0; i < grid.RowCount; i++)
            {
                // FormattedValue gives the cell's displayed text, so the lists match what a user
                // would see after a sort or filter.
                values.Add(Convert.ToString(grid.Rows[i].Cells[column].FormattedValue));
            }
            return values;
        }

        private static void Select(IxdavoMultiSelectableListBox list, string text)
        {
            for (int i = 0; i < list.Items.Count; i++)
            {
                if (((IxdavoMultiSelectableListBoxItemData)list.Items[i]).Text == text)
                {
                    // Clearing first leaves exactly one selected entry, so the list filters by
                    // that entry alone.
                    list.ClearSelected();
                    list.SetSelected(i, true);
                    return;
                }
            }
            // A missing entry fails the test, with the sought text as the message.
            throw new ArgumentException(text);
        }

        [Fact]
        public void Search_FiltersAsYouType_ByCondition_ClearsAndSearchesByStars()
        {
            RunMain(main =>
            {
                AppSearchPanel search = Get<AppSearchPanel>(main, "searchPanel");
                // Setting Text alone refilters the grid. Under the default condition the lowercase
                // "moonlight" matches the title "Song 5 Moonlight", so matching ignores case.
                search.SearchText.Text = "moonlight";
                Assert.Equal(new[] { "Song 5 Moonlight" }, GridColumn(main, "SONG_NAME"));

                // Switching to the Artist condition applies the current text to artists, and no
                // artist contains "moonlight".
                Get<ToolStripMenuItem>(main, "searchBar_Condition_Artist").PerformClick();
                Assert.Empty(GridColumn(main, "SONG_NAME"));
                search.SearchText.Text = "Gamma";
                // Gamma Ray owns songs 9 to 12, hence four rows.
                Assert.Equal(Enumerable.Repeat("Gamma Ray", 4), GridColumn(main, "ARTIST_NAME"));
                // Text of blanks alone is not treated as an empty search: it leaves no rows rather
                // than all twelve.
                search.SearchText.Text = "   ";
                Assert.Empty(GridColumn(main, "SONG_NAME"));

                Get<ToolStripMenuItem>(main, "searchBar_Condition_Year").PerformClick();
                search.SearchText.Text = "2011";
                // Only song 11 has the year 2011 (2000 + 11).
                Assert.Equal(new[] { "Song 11" }, GridColumn(main, "SONG_NAME"));

                // The delete button's click handler empties the box, and the grid returns to all
                // twelve songs.
                Call(main, "searchBar_DeleteButton_Click", search.ButtonDeleteSearchText, EventArgs.Empty);
                Assert.Equal("", search.SearchText.Text);
                Assert.Equal(12, Grid(main).RowCount);

                // Rate two songs in the grid's star column, then search by stars.
                IxdavoDataGridView grid = Grid(main);
                // In this order rows 1 and 2 hold songs 2 and 3, as the star searches below
                // confirm.
                int star = grid.GetStarImageColumn().Index;
                MethodInfo click = typeof(IxdavoDataGridView).GetMethod("OnCellMouseClick", BindingFlags.Instance | BindingFlags.NonPublic);
                // first is the middle of the leftmost star in row 1's star cell. third lies two
                // star widths further on, at the middle of the third star, so a click there rates
                // three stars.
                int first = grid[star, 1].ContentBounds.X + grid.StartImage.Width / 2, third = first + grid.StartImage.Width * 2;  // the middle of the stars the cell draws
                // OnCellMouseClick is protected, so it is invoked by reflection. Row 1 gets three
                // stars here, and row 2 gets one from the click at first.
                click.Invoke(grid, new object[] { new DataGridViewCellMouseEventArgs(star, 1, third, 5, new MouseEventArgs(MouseButtons.Left, 1, third, 5, 0)) });
                click.Invoke(grid, new object[] { new DataGridViewCellMouseEventArgs(star, 2, first, 5, new MouseEventArgs(MouseButtons.Left, 1, first, 5, 0)) });
                // The Favorite condition swaps the text box for the star button.
                Get<ToolStripMenuItem>(main, "searchBar_Condition_Favorite").PerformClick();
                Assert.True(search.SearchFavoriteButton.Visible);
                search.SearchFavoriteButton.SelectedStars = 3;
                // The star search is read only after Pump, unlike the text searches above, which
                // filtered at once.
                Pump(600);
                // Three stars keep only song 2, the one rated three.
                Assert.Equal(new[] { "Song 2" }, GridColumn(main, "SONG_NAME"));
                search.SearchFavoriteButton.SelectedStars = 1;
                Pump(600);
                // One star keeps both rated songs, so the search matches ratings of at least the
                // selected number of stars.
                Assert.Equal(new[] { "Song 2", "Song 3" }, GridColumn(main, "SONG_NAME"));
            });
        }

        [Fact]
        public void ArtistAndAlbumLists_FilterTheGrid_AndTheHeaderSelectsAll()
        {
            RunMain(main =>
            {
                AppFileListBrowsePanel panel = Get<AppFileListBrowsePanel>(main, "filelist");
                // The list starts with "All artists", followed by the three artists in the order
                // of Artists.
                Assert.Equal(new[] { "All artists" }.Concat(Artists), panel.ArtistListBox.Items.Cast<IxdavoMultiSelectableListBoxItemData>().Select(i => i.Text));

                Select(panel.ArtistListBox, "Beta Sisters");
                Assert.Equal(Enumerable.Repeat("Beta Sisters", 4), GridColumn(main, "ARTIST_NAME"));
                // Picking an artist narrows the album list to that artist's two albums, after "All
                // albums".
                Assert.Equal(new[] { "All albums", "Beta First", "Beta Second" }, panel.AlbumListBox.Items.Cast<IxdavoMultiSelectableListBoxItemData>().Select(i => i.Text));
                Select(panel.AlbumListBox, "Beta Second");
                // Beta Second holds songs 7 and 8 (n = 4·1 + 2·1 + s + 1, for s = 0 and 1).
                Assert.Equal(new[] { "Song 7", "Song 8" }, GridColumn(main, "SONG_NAME"));

                // Clicking the album header drops the album filter but keeps the artist filter,
                // giving Beta's four songs. Clicking the artist header then drops that filter too,
                // giving all twelve.
                Call(main, "headerStrip_Click", panel.AlbumHeader, EventArgs.Empty);
                Assert.Equal(4, Grid(main).RowCount);
                Call(main, "headerStrip_Click", panel.ArtistHeader, EventArgs.Empty);
                Assert.Equal(12, Grid(main).RowCount);
            });
        }

        [Fact]
        public void StatusBar_TotalsTheSongsShown_ByArtistAndSearch()
        {
            RunMain(main =>
            {
                AppFileListBrowsePanel panel = Get<AppFileListBrowsePanel>(main, "filelist");
                Select(panel.ArtistListBox, "Beta Sisters");
                Get<AppSearchPanel>(main, "searchPanel").SearchText.Text = "Song 7";
                // Pump lets the search take effect before the grid and the status label are read.
                Pump(600);
                Assert.Equal(new[] { "Song 7" }, GridColumn(main, "SONG_NAME"));
                // The expected size and duration come from the library's song table, as the import
                // stored them.
                object[] song = Query("SELECT FILE_SIZE, DURATION FROM T_SONG_MASTER WHERE SONG_NAME='Song 7'").Single();
                // For the one song shown, the label ends with " / size / duration", formatted by
                // the same helpers the program uses.
                Assert.EndsWith(" / " + MemorySizeUtility.ToDisplayString(Convert.ToInt64(song[0])) + " / " + StringFunctions.FormatLocalizedTime(0, Convert.ToInt32(song[1])), panel.StatusLabel.Text);
            });
        }

        [Fact]
        public void SavedWindowPosition_ComesBackAtTheStart()
        {
            // as the last window closed left them
            Settings["WinPos_Left"] = 40;
            // The settings hold window edges, so right and bottom are left plus width and top plus
            // height.
            Settings["WinPos_Top"] = 30;
            Settings["WinPos_Right"] = 40 + 700;
            Settings["WinPos_Bottom"] = 30 + 500;
            // Save writes the values before the start, which reads them when the window opens.
            Settings.Save();
            // Rectangle takes x, y, width and height, so 700 by 500 is right minus left and bottom
            // minus top.
            RunMain(main => Assert.Equal(new Rectangle(40, 30, 700, 500), main.Bounds));
        }

        /// <summary>The names of the shown columns, left to right.</summary>
        private static string[] ShownColumns(IxdavoDataGridView grid)
        {
            // Hidden columns are dropped, and the rest are ordered by DisplayIndex, the on-screen
            // order rather than the collection order.
            return grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).OrderBy(c => c.DisplayIndex).Select(c => c.Name).ToArray();
        }

        [Fact]
        public void GridColumns_AreChosenFromTheHeaderMenu_Sort_AndTheirOrderAndWidthsComeBackAfterARestart()
        {
            // Captured in the first run and compared in the second.
            string[] shown = null;
            RunMain(main =>
            {
                IxdavoDataGridView grid = Grid(main);
                Assert.False(grid.Columns["YEAR"].Visible);

                // The header's menu, opened over the Album header: show Year there.
                Rectangle album = grid.GetCellDisplayRectangle(grid.Columns["ALBUM_NAME"].Index, -1, false);
                // The menu is refreshed before use. The click-point field is then set by
                // reflection to the screen centre of the Album header, which is where the Year
                // column goes.
                Call(main, "UpdateDisplayItemSettingContextMenu");
                typeof(MainFrameForm).GetField("_displayItemContextMenuClickPoint", BindingFlags.Instance | BindingFlags.NonPublic)
                    .SetValue(main, grid.PointToScreen(new Point(album.X + album.Width / 2, album.Y + album.Height / 2)));
                Get<ToolStripMenuItem>(main, "contextMenuDisplayItem_Year").PerformClick();
                Assert.True(grid.Columns["YEAR"].Visible);
                shown = ShownColumns(grid);
                // Year is inserted just left of the column the menu was opened over.
                Assert.Equal("YEAR", shown[Array.IndexOf(shown, "ALBUM_NAME") - 1]);
                // An unusual width that the second start must bring back.
                grid.Columns["SONG_NAME"].Width = 151;

                // Sort by title, twice, then by play state (which clears the sort).
                MethodInfo header = typeof(IxdavoDataGridView).GetMethod("OnColumnHeaderMouseClick", BindingFlags.Instance | BindingFlags.NonPublic);
                var title = new DataGridViewCellMouseEventArgs(grid.Columns["SONG_NAME"].Index, -1, 5, 5, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                // OnColumnHeaderMouseClick is protected and invoked by reflection. Titles sort as
                // text, so "Song 10" to "Song 12" come before "Song 2".
                header.Invoke(grid, new object[] { title });
                Assert.Equal(new[] { "Song 1", "Song 10", "Song 11", "Song 12", "Song 2" }, GridColumn(main, "SONG_NAME").Take(5));
                // Clicking the same header again reverses the order: "Song 9" leads, and "Song 5
                // Moonlight" comes after "Song 6".
                header.Invoke(grid, new object[] { title });
                Assert.Equal(new[] { "Song 9", "Song 8", "Song 7" }, GridColumn(main, "SONG_NAME").Take(3));
                header.Invoke(grid, new object[] { new DataGridViewCellMouseEventArgs(grid.Columns["PLAY_STATUS_IMAGE"].Index, -1, 5, 5, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0)) });
                // All twelve rows remain once the sort is cleared.
                Assert.Equal(12, grid.RowCount);
            });

            // The settings are read again from their file at the next start.
            Settings.Reload();
            RunMain(main =>
            {
                IxdavoDataGridView grid = Grid(main);
                // The column order, including Year, and the title width both come back from the
                // reloaded settings.
                Assert.Equal(shown, ShownColumns(grid));
                Assert.Equal(151, grid.Columns["SONG_NAME"].Width);
            });
        }

        [Fact]
        public void SelectingATreeNode_ShowsItsSongs_AndF5RefreshesTheTree()
        {
            RunMain(main =>
            {
                IxdavoLibraryTargetTreeView tree = Get<IxdavoLibraryTargetTreeView>(main, "libraryTargetTreeView");
                Assert.Equal(12, Grid(main).RowCount);

                // The library's second child shows none of the songs and its first child shows all
                // twelve; Pump gives each selection change time to reload the grid.
                tree.SelectedNode = tree.Nodes[0].Nodes[1];
                Pump(1000);
                Assert.Equal(0, Grid(main).RowCount);
                tree.SelectedNode = tree.Nodes[0].Nodes[0];
                Pump(1000);
                Assert.Equal(12, Grid(main).RowCount);

                // F5 goes straight to the form's KeyDown handler. The refresh keeps the same node
                // object selected and reloads the same twelve rows.
                Call(main, "MainFrameForm_KeyDown", main, new KeyEventArgs(Keys.F5));
                Pump(500);
                Assert.Same(tree.Nodes[0].Nodes[0], tree.SelectedNode);
                Assert.Equal(12, Grid(main).RowCount);
            });
        }
    }
}
