/*
 * Builds each custom control on its own, with the properties its panels and forms give it, and
 * shows it on a plain Form. Its behaviour is then checked through public members and through
 * protected event methods called by reflection. Images come from the program's internal image
 * resource, also reached by reflection. The song grid test drives a bound virtual-mode grid
 * through selection, sorting, a selection rollback and playback status. The other tests cover the
 * library tree, the star button, the play-time bar and two input boxes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Zalnodor.Controls;
using Zalnodor.Music.Database;
using Zalnodor.Music.Database.DataTables;

namespace Zalnodor.Tests
{
    /// <summary>
    /// The custom controls, set up as the panels and forms set them up, on a Form shown under Xvfb.
    /// </summary>
    public class ControlTests
    {
        /// <summary>An image of the program's CommonImageResource (internal there).</summary>
        private static Image Img(string name)
        {
            // The resource class is found through the grid's assembly, and its static property is
            // read with a null target. A wrong name makes GetProperty return null, and the call
            // then throws.
            return (Image)typeof(IxdavoDataGridView).Assembly.GetType("Zalnodor.CommonImageResource")
                .GetProperty(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null, null);
        }

        private static Form ShowForm(params Control[] controls)
        {
            Form form = new Form();
            form.Size = new Size(800, 400);
            form.Controls.AddRange(controls);
            // Show and DoEvents let the controls create their handles and lay out before the test
            // touches them.
            form.Show();
            Application.DoEvents();
            // The caller owns the form and disposes it in a using block.
            return form;
        }

        /// <summary>A song row with a value for every column of the snapshot table.</summary>
        private static void AddSong(DataTable table, string songId, int listSongId, string name, int playStatus, int rating)
        {
            DataRow row = table.NewRow();
            foreach (DataColumn column in table.Columns)
            {
                // Nullable columns stay null. Every other column gets a neutral value of its type,
                // because a row with a null in a non-nullable column cannot be added to the table.
                if (column.AllowDBNull) continue;
                if (column.DataType == typeof(string)) row[column] = string.Empty;
                else if (column.DataType == typeof(bool)) row[column] = false;
                else row[column] = Convert.ChangeType(0, column.DataType);
            }
            // The five columns the tests read are set last, over the defaults.
            row["SONG_ID"] = songId;
            row["LISTSONG_ID"] = listSongId;
            row["SONG_NAME"] = name;
            // Play statuses 0, 1 and 2 later show as the default, not-found and cannot-play icons.
            row["PLAY_STATUS"] = playStatus;
            row["USER_RATING"] = rating;
            table.Rows.Add(row);
        }

        /// <summary>The song grid as AppFileListBrowsePanel and MainFrameForm set it up.</summary>
        private static IxdavoDataGridView CreateSongGrid()
        {
            IxdavoDataGridView grid = new IxdavoDataGridView();
            ((ISupportInitialize)grid).BeginInit();
            grid.AllowUserToAddRows = false;
            grid.DisplayMode = DISPLAY_MODE.LIBRARY_ALLSONGS;
            grid.NowTargetID = 0u;
            grid.PlayStateIconDefault = Img("transparent16x16");
            grid.PlayStateIconPlay = Img("play_mark");
            grid.PlayStateIconPause = Img("pouse_mark");
            grid.PlayStateIconNotFound = Img("caution_mark");
            grid.PlayStateIconCantPlay = Img("cant_play");
            grid.ReadOnly = true;
            grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            grid.StartImage = Img("favorite");
            grid.Dock = DockStyle.Fill;
            ((ISupportInitialize)grid).EndInit();

            // The three status columns come first, then the bound columns, then the star column.
            grid.AddPlayStatusColumn();
            grid.AddMusicSommelierAnalyzeStatusColumn();
            grid.AddAlbumArtStatusColumn();
            foreach (string name in new[] { "SONG_ID", "SONG_NAME", "USER_RATING" })
            {
                int index = grid.Columns.Add(name, name);
                grid.Columns[index].DataPropertyName = name;
                // Programmatic sort mode leaves sorting to code, such as grid.Sort below, rather
                // than to automatic header clicks.
                grid.Columns[index].SortMode = DataGridViewColumnSortMode.Programmatic;
            }
            grid.AddStarImageColumn();
            return grid;
        }

        [Fact]
        public void SongGrid_BindsASongTable_AndReportsTheSelectedSongs()
        {
            IxdavoDataGridView grid = CreateSongGrid();
            using (Form form = ShowForm(grid))
            {
                SongSnapshotTable table = new SongSnapshotTable();
                AddSong(table, "S1", 1, "Blue", 0, 3);
                AddSong(table, "S2", 2, "Amber", 1, 0);
                AddSong(table, "S3", 3, "Cyan", 2, 5);

                // The table is bound before VirtualMode is turned on; DoEvents then lets the grid
                // build its rows.
                grid.DataSource = table;
                grid.VirtualMode = true;
                Application.DoEvents();

                Assert.Equal(3, grid.RowCount);
                Assert.Equal("Amber", grid.Rows[1].Cells["SONG_NAME"].Value);
                // Amber was added with play status 1, which the grid reports as NotFound.
                Assert.Equal(IxdavoDataGridView.PlayStatus.NotFound, (IxdavoDataGridView.PlayStatus)grid.Rows[1].Cells["PLAY_STATUS_IMAGE"].Value);
                // Ids come in row order, which before any sort is the order the songs were added.
                Assert.Equal(new[] { "S1", "S2", "S3" }, grid.GetSongIds());

                grid.ClearSelection();
                grid.Rows[0].Selected = true;
                grid.Rows[2].Selected = true;
                Assert.Equal(new List<string> { "S1", "S3" }, grid.GetSelectedRowList());
                // The start row is the topmost selected row, 0 for rows 0 and 2.
                Assert.Equal(0, grid.GetStartSeletedRowIndex());

                // sorting by name keeps the same songs selected, now at other rows
                grid.Sort(grid.Columns["SONG_NAME"], ListSortDirection.Ascending);
                // Ascending by name gives Amber, Blue, Cyan, that is S2, S1, S3.
                Assert.Equal(new[] { "S2", "S1", "S3" }, grid.GetSongIds());
                // Selection follows song ids, not row numbers, so S1 and S3 stay selected, now at
                // rows 1 and 2.
                Assert.Equal(new List<string> { "S1", "S3" }, grid.GetSelectedRowList());
                string column = null;
                int order = 0;
                Assert.True(grid.GetSortedColumn(ref column, ref order));
                Assert.Equal("SONG_NAME", column);
                // The order comes back as 1 for the ascending sort just applied.
                Assert.Equal(1, order);

                // the refresh of MainFrameForm: rows rebuilt under the lock, selection rolled back
                grid.LockRowSelectionChangingState();
                grid.Rows.Clear();
                // The row count comes from the table's sorted default view, three rows.
                grid.RowCount = table.DefaultView.Count;
                grid.UpdateRowIndexDictionary();
                grid.RemoveCurrentGridSelectionFromSaveList("S3", 3);
                grid.RollbackRowSelectionChangingState();
                grid.UnlockRowSelectionChangingState();
                Assert.Equal(new List<string> { "S1" }, grid.GetSelectedRowList());

                // the playing song is found by id and shown with the play icon
                int playRow = grid.GetRowIndexBySongId(0u, "S3", 3, true);
                Assert.Equal(2, playRow);
                // the icon MainFrameForm's CellFormatting handler sees, as it compares it with PlayStateIconDefault
                object icon = null;
                // The handler records the last value CellFormatting produced for the play-status
                // column. Reading FormattedValue below raises the event; formatted itself is never
                // checked.
                grid.CellFormatting += (s, e) =>
                {
                    if (grid.Columns[e.ColumnIndex].Name == "PLAY_STATUS_IMAGE") icon = e.Value;
                };
                // Setting Play for S3 makes its cell format to the play icon instead of its own
                // cannot-play status.
                grid.SetPlayBackStatus(0u, "S3", 3, playRow, IxdavoDataGridView.PlayStatus.Play);
                object formatted = grid.Rows[playRow].Cells["PLAY_STATUS_IMAGE"].FormattedValue;
                Assert.Same(grid.PlayStateIconPlay, icon);
                // S3 is the last row, so there is no next song.
                Assert.Equal(-1, grid.GetNextPlaybackSongRowIndex(0u, "S3", 3, playRow));
                // S2 cannot be found on disk, so going back from S1 finds nothing playable
                Assert.Equal(1, grid.GetPreviousPlaybackSongRowIndex(0u, "S3", 3, playRow));
                Assert.Equal(-1, grid.GetPreviousPlaybackSongRowIndex(0u, "S1", 1, 1));
                // Clearing drops the playing mark, so each cell formats from its song's own status
                // again.
                grid.ClearPlayBackStatus();
                formatted = grid.Rows[playRow].Cells["PLAY_STATUS_IMAGE"].FormattedValue;
                Assert.Same(grid.PlayStateIconCantPlay, icon);      // S3's own status again
                formatted = grid.Rows[1].Cells["PLAY_STATUS_IMAGE"].FormattedValue;
                // S1's status 0 formats to the default icon.
                Assert.Same(grid.PlayStateIconDefault, icon);
            }
        }

        [Fact]
        public void LibraryTree_HoldsLibraryPlaylistAndDeviceNodesOfTheRightType()
        {
            IxdavoLibraryTargetTreeView tree = new IxdavoLibraryTargetTreeView();
            IxdavoImgaeList icons = new IxdavoImgaeList();
            // Before the tree is shown it gets an image list of 25 blank 16x16 items, Icon0 to
            // Icon24.
            for (int i = 0; i < 25; i++)
            {
                icons.Items.Add(new IxdavoImgaeList.IxdavoImageItem("Icon" + i, new Bitmap(16, 16)));
            }
            tree.IconImageList = icons;
            tree.Dock = DockStyle.Fill;
            using (Form form = ShowForm(tree))
            {
                // SetupControl builds the library root with its "All songs" and "All videos"
                // children, which are checked below as Nodes[0] and its children.
                tree.SetupControl("Library", "All songs", "All videos");
                Image sdIcon = Img("TargetIcon_SD1");
                // Target 5 sits on drive E:; the playlist is then added under the same id.
                tree.AddTargetNode("Player", 5u, sdIcon, "E:", null);
                tree.AddPlaylist(5u, "Road trip", IxdavoLibraryTargetTreeViewNodeIconIndex.StaticPlaylist);
                // An unregistered card on F:, with id 1234.
                tree.AddUnregistTarget("New card", "F:", 1234u, Img("unknown_device"));
                Application.DoEvents();

                IxdavoLibraryTargetTreeNode library = (IxdavoLibraryTargetTreeNode)tree.Nodes[0];
                Assert.Equal(IxdavoLibraryTargetTreeViewNodeType.Library, library.Type);
                Assert.Equal(IxdavoLibraryTargetTreeViewNodeType.LibraryAllSongs, ((IxdavoLibraryTargetTreeNode)library.Nodes[0]).Type);
                Assert.Equal(IxdavoLibraryTargetTreeViewNodeType.LibraryAllVideos, ((IxdavoLibraryTargetTreeNode)library.Nodes[1]).Type);
                Assert.Equal(IxdavoLibraryTargetTreeViewNodeIconIndex.Library, library.ImageIconIndex);

                // The unregistered card is the second root node; the registered target is found by
                // id, not by position.
                IxdavoLibraryTargetTreeNode unregistered = (IxdavoLibraryTargetTreeNode)tree.Nodes[1];
                Assert.Equal(IxdavoLibraryTargetTreeViewNodeType.UnresistTarget, unregistered.Type);
                Assert.Equal("F:", unregistered.DriveLetter);
                Assert.Equal(1234u, unregistered.TargetID);
                // The unregistered card counts as a flash-update node but not an SD ripping one.
                // Only user data carrying that checker turns ripping on, as the target below
                // shows.
                Assert.True(unregistered.IsFlashUpdateNode);
                Assert.False(unregistered.IsSdRippingNode);
                Assert.True(tree.IsExistUnregistTarget("F:"));

                IxdavoLibraryTargetTreeNode target = tree.GetTargetNode(5u);
                Assert.Equal(IxdavoLibraryTargetTreeViewNodeType.Target, target.Type);
                Assert.Equal("E:", target.DriveLetter);
                Assert.Equal(IxdavoLibraryTargetTreeViewNodeType.TargetAllSongs, ((IxdavoLibraryTargetTreeNode)target.Nodes[0]).Type);

                IxdavoLibraryTargetTreeNode playlist = tree.GetPlaylistNode(5u, "Road trip");
                Assert.Equal(IxdavoLibraryTargetTreeViewNodeType.Playlist, playlist.Type);
                Assert.Equal(5u, playlist.TargetID);
                // GetPlaylistType returns the icon index given to AddPlaylist.
                Assert.Equal(IxdavoLibraryTargetTreeViewNodeIconIndex.StaticPlaylist, tree.GetPlaylistType(5u, "Road trip"));

                // The icon stays as it was, as the final check shows; the new user data turns on
                // SD ripping.
                tree.ChangeTargetInfo(5u, null, null, new FlashUpdateTargetUserData(IxdavoLibraryTargetTreeViewUserData.UpdateChecker_Sd_Ripping));
                Assert.True(target.IsSdRippingNode);
                Assert.Same(sdIcon, target.IconImage);
            }
        }

        private static void Invoke(Control control, string method, EventArgs e)
        {
            // The method is looked up on Control, but Invoke dispatches virtually, so the
            // control's own override of the protected method runs.
            typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { e });
        }

        private static bool KeyRefused(Control control, char c)
        {
            KeyPressEventArgs e = new KeyPressEventArgs(c);
            Invoke(control, "OnKeyPress", e);
            // Handled true means the box swallowed the character, that is, refused it.
            return e.Handled;
        }

        [Fact]
        public void StarRatingButton_SetsAndShowsARating()
        {
            // as PanelRuleGroup sets it up
            IxdavoStarRatingButton stars = new IxdavoStarRatingButton();
            stars.DrawClearButton = true;
            stars.NumberOfStars = 5;
            stars.SelectedStars = 0;
            // 118 pixels is the 18-pixel clear button plus five stars of 20 pixels each.
            stars.Size = new Size(118, 18);
            using (Form form = ShowForm(stars))
            {
                int changes = 0;
                // Counts every OnSelectedChanged the button raises.
                stars.OnSelectedChanged += delegate { changes++; };

                // the clear button takes 18 pixels, each star 20: a click on the fourth star
                Invoke(stars, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, 18 + 3 * 20 + 5, 9, 0));
                Assert.Equal(4, stars.SelectedStars);
                Assert.Equal(1, changes);

                // the clear button sets no stars
                Invoke(stars, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, 5, 9, 0));
                Assert.Equal(0, stars.SelectedStars);
                Assert.Equal(2, changes);

                // values out of range are clamped, the same value raises no event
                stars.SelectedStars = 9;
                Assert.Equal(5, stars.SelectedStars);
                stars.SelectedStars = 5;
                Assert.Equal(3, changes);
                stars.SelectedStars = -1;
                // -1 is clamped to 0; the count is not checked after this.
                Assert.Equal(0, stars.SelectedStars);
                // Refresh draws the final state while the form is still shown.
                stars.Refresh();
            }
        }

        [Fact]
        public void PlayTimeBar_PlaybackLengthHandleFollowsTheCursorOnALongTrack()
        {
            // under one pixel per second a drag adds half a second per pixel to the length at press time
            IxdavoPlayTimeBar bar = new IxdavoPlayTimeBar { Width = 400, TimeEnd = 1000, AllowClimaxChange = true, MinimumIntroSkipPlaybackTime = 5, MaximumIntroSkipPlaybackTime = 60 };
            bar.TimeBarLeftImage = Img("playbar_left");        // as AppPlayerViewPanel sets it up
            bar.TimeBarMidImage = Img("playbar_middle");
            bar.TimeBarRightImage = Img("playbar_right");
            // The climax starts at 100 s and its playback length is 15 s, the value the drag
            // changes.
            bar.TimeClimax = 100;
            bar.TimeClimaxPalyback = 15;
            using (Form form = ShowForm(bar))
            {
                // Painting first lets the private climax rectangle be read, by reflection, with
                // its drawn position.
                bar.Refresh();
                Rectangle r = (Rectangle)typeof(IxdavoPlayTimeBar).GetField("_drawClimaxTimeRect", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(bar);
                int y = r.Y + r.Height / 2;
                // The press lands on the rectangle's right edge, at its vertical middle, where the
                // length handle is.
                Invoke(bar, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, r.Right, y, 0));
                Invoke(bar, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, r.Right + 10, y, 0));
                // The moves are 10 and 20 pixels from the press point. The length is reckoned from
                // the press, so the second move gives 15 + 20 × 0.5 = 25, rather than building on
                // the 20 left by the first move.
                Invoke(bar, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, r.Right + 20, y, 0));
                // Releasing at the last point keeps 25, inside the 5 to 60 range set above.
                Invoke(bar, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, r.Right + 20, y, 0));
                Assert.Equal(25, bar.TimeClimaxPalyback);
            }
        }

        [Fact]
        public void NumericAndDurationTextBoxes_TakeAndRefuseInput()
        {
            // as SmartPlaylistForm and PanelRuleGroup set them up
            IxdavoNumericTextBox number = new IxdavoNumericTextBox();
            number.MaxValue = 9999;
            number.MinValue = 0;
            IxdavoDurationTextBox duration = new IxdavoDurationTextBox();
            duration.IntegerNumber = 0;
            duration.Location = new Point(0, 30);
            using (Form form = ShowForm(number, duration))
            {
                Assert.False(KeyRefused(number, '7'));
                Assert.False(KeyRefused(number, '\b'));
                // Letters and the minus sign are refused, while digits and backspace pass.
                Assert.True(KeyRefused(number, 'a'));
                Assert.True(KeyRefused(number, '-'));

                number.Text = "120";
                Assert.Equal(120, number.ToInteger());
                number.Text = "12a3";                 // pasted text keeps only its digits
                // Text set directly is filtered too: "12a3" loses its letter.
                Assert.Equal("123", number.Text);
                number.Text = "12345";                // over MaxValue
                // 12345 exceeds MaxValue 9999, so ToInteger gives -1, the same as for empty text.
                Assert.Equal(-1, number.ToInteger());
                number.Text = string.Empty;
                Assert.Equal(-1, number.ToInteger());

                // Zero shows as minutes plus two-digit seconds.
                Assert.Equal("0:00", duration.Text);
                Assert.False(KeyRefused(duration, '3'));
                Assert.False(KeyRefused(duration, ':'));
                Assert.True(KeyRefused(duration, 'x'));

                duration.IntegerNumber = 215;
                // 215 seconds is 3 minutes 35 seconds.
                Assert.Equal("3:35", duration.Text);
                duration.Text = "1:02:03";
                // Read as hours, minutes and seconds: 1·3600 + 2·60 + 3 = 3723.
                Assert.Equal(3723, duration.IntegerNumber);
                duration.Text = "4:";
                // A text with nothing after its colon gives 0.
                Assert.Equal(0, duration.IntegerNumber);
            }
        }
    }
}
