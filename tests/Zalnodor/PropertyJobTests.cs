using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SQLite;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Zalnodor.AppControls;
using Zalnodor.Controls;
using Zalnodor.Utility;
using ZalnodorStubs;

namespace Zalnodor.Tests
{
	/// <summary>
	/// Song properties, star rating, album art, web search and song lookup, each run from the
	/// program's start as Program.Main makes it (MainFrameForm under Xvfb, in an empty home) on songs it
	/// imported, through the menus and forms the main window opens; what is stored is read back from the
	/// library database, what the browser is handed from the browser stand-in's record.
	/// </summary>
	public class PropertyJobTests : MainWindowJobs
	{
		static readonly string Songs = MakeSongs();

		readonly List<string> _opened = new List<string>();

		public PropertyJobTests() : base("prop")
		{
			Environment.SetEnvironmentVariable("ZALNODOR_OPENED", Path.Combine(_home, "opened.txt"));
			// The browser stand-in (stubs/Browser/xdg-open) first on PATH, as in the README's start command.
			string browser = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(PropertyJobTests).Assembly.Location), "../../../../stubs/Browser"));
			string path = Environment.GetEnvironmentVariable("PATH");
			if (Directory.Exists(browser) && !path.StartsWith(browser + ":")) Environment.SetEnvironmentVariable("PATH", browser + ":" + path);
		}

		protected override void Opened(Form form)
		{
			_opened.Add(form.GetType().Name);
		}

		/// <summary>Three 20 s MP3 songs (a1, a2: Alpha / First, 2001; b1: Beta / Blue, 1999), a PNG and a "JPEG" that is text.</summary>
		static string MakeSongs()
		{
			string dir = Path.Combine(Path.GetTempPath(), "zal-prop-songs-" + Process.GetCurrentProcess().Id);
			Directory.CreateDirectory(dir);
			Run(dir, "sox", "-n -r 44100 -c 2 -b 16 tone.wav synth 20 sine 440");
			foreach (var s in new[] { "a1 Alpha First Morning 1 2001", "a2 Alpha First Noon 2 2001", "b1 Beta Blue Ocean 1 1999" })
			{
				Run(dir, "lame", string.Format("--quiet --add-id3v2 --tt {3} --ta {1} --tl {2} --tn {4} --ty {5} --tg Rock tone.wav {0}.mp3", s.Split(' ')));
			}
			File.Delete(Path.Combine(dir, "tone.wav"));
			using (var art = new Bitmap(32, 32))
			{
				using (Graphics g = Graphics.FromImage(art)) g.Clear(Color.Red);
				art.Save(Path.Combine(dir, "art.png"), ImageFormat.Png);
			}
			File.WriteAllText(Path.Combine(dir, "bad.jpg"), "not an image");
			return dir;
		}

		/// <summary>Imports the songs (File › import, as FileImportExecute runs it, not analysing them).</summary>
		protected override void Prepare(MainFrameForm main)
		{
			Answer("No");	// "analyze the imported songs now?"
			Call(main, "FileImportExecute", new[] { "a1.mp3", "a2.mp3", "b1.mp3" }.Select(n => Path.Combine(Songs, n)).ToArray(), false, 0u, "");
			Assert.Equal(3, Grid(main).Rows.Count);
		}

		static IxdavoDataGridView Grid(MainFrameForm main)
		{
			return Get<AppFileListBrowsePanel>(main, "filelist").DataGridView;
		}

		static void Select(MainFrameForm main, params int[] rows)
		{
			IxdavoDataGridView grid = Grid(main);
			grid.ClearSelection();
			grid.CurrentCell = grid.Rows[rows[0]].Cells["SONG_NAME"];
			foreach (int row in rows) grid.Rows[row].Selected = true;
		}

		static void Click(MainFrameForm main, string item)
		{
			Get<ToolStripItem>(main, item).PerformClick();
		}

		/// <summary>An item of the song grid's context menu, after the menu's Opening has set which items are enabled.</summary>
		static void GridMenu(MainFrameForm main, string item)
		{
			var opening = new CancelEventArgs();
			Call(main, "fileListContext_Opening", Get<ContextMenuStrip>(main, "fileListContext"), opening);
			Assert.False(opening.Cancel, "the grid menu opens");
			Click(main, item);
		}

		/// <summary>An image file dropped from the desktop onto a control (DragEnter, then DragDrop).</summary>
		static void Drop(Control control, string file)
		{
			var data = new DataObject(DataFormats.FileDrop, new[] { file });
			var e = new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy | DragDropEffects.Link, DragDropEffects.None);
			Call(control, "OnDragEnter", e);
			Assert.Equal(DragDropEffects.Copy, e.Effect);
			Call(control, "OnDragDrop", e);
		}

		/// <summary>The songs of the library by title (file name without extension): column values in the order asked.</summary>
		static Dictionary<string, object[]> Library(string columns)
		{
			var rows = new Dictionary<string, object[]>();
			using (var con = new SQLiteConnection("data source=" + DbPath))
			{
				con.Open();
				using (var cmd = new SQLiteCommand("select FILE_NAME, " + columns + " from T_SONG_MASTER", con))
				using (var r = cmd.ExecuteReader())
					while (r.Read())
					{
						var row = new object[r.FieldCount - 1];
						for (int i = 1; i < r.FieldCount; i++) row[i - 1] = r.IsDBNull(i) ? "" : r.GetValue(i);
						rows.Add(Path.GetFileNameWithoutExtension(r.GetString(0)), row);
					}
			}
			return rows;
		}

		static long PictureCount(string pictId)
		{
			using (var con = new SQLiteConnection("data source=" + DbPath))
			{
				con.Open();
				using (var cmd = new SQLiteCommand("select count(*) from T_PICT where PICT_ID=@id", con))
				{
					cmd.Parameters.AddWithValue("@id", pictId);
					return (long)cmd.ExecuteScalar();
				}
			}
		}

		[Fact]
		public void PropertiesOfOneSong_SaveTheEditedFields_AYearThatIsNoNumberLeavesTheYear()
		{
			RunMain(main =>
			{
				Select(main, 0);	// a1
				WhenOpened(f => f is PropertySettingForm, f =>
				{
					Assert.Equal("Morning", Get<TextBox>(f, "textBoxSongName").Text);
					Get<TextBox>(f, "textBoxSongName").Text = "Morning Light";
					Get<TextBox>(f, "textBoxComment").Text = "live take";
					Get<TextBox>(f, "textBoxComposer").Text = "Carla";
					Get<IxdavoNumericComboBox>(f, "comboBoxYear").Text = "19x5";
					Get<IxdavoStarRatingButton>(f, "starRatingButton").SelectedStars = 4;
					Get<Button>(f, "buttonOk").PerformClick();
				});
				GridMenu(main, "fileListContext_Property");
			});
			Assert.Equal(new[] { "PropertySettingForm" }, _opened.Where(n => n != "MessageBoxForm"));
			var songs = Library("SONG_NAME, DESCRIPTION, COMPOSER_NAME, YEAR, USER_RATING");
			Assert.Equal(new object[] { "Morning Light", "live take", "Carla", "2001", 4L }, songs["a1"]);
			Assert.Equal(new object[] { "Noon", "", "", "2001", 0L }, songs["a2"]);
		}

		[Fact]
		public void PropertiesOfSeveralSongs_ChangeOnlyTheTickedFields_AlbumArtByDrop_ANonImageIsRefused()
		{
			RunMain(main =>
			{
				// Artist list › Property: every song of the list, as the artist/album context menu does it
				WhenOpened(f => f is MultiPropertySettingForm, f =>
				{
					Get<TextBox>(f, "textBoxComposer").Text = "Band";	// ticks its box
					Get<TextBox>(f, "textBoxAlbum").Text = "Other";
					Get<CheckBox>(f, "checkBoxAlbum").Checked = false;
					Answer("OK");
					Drop(f, Path.Combine(Songs, "bad.jpg"));
					Assert.False(Get<CheckBox>(f, "checkBoxAlbumArt").Checked);
					Drop(f, Path.Combine(Songs, "art.png"));
					Assert.True(Get<CheckBox>(f, "checkBoxAlbumArt").Checked);
					Get<Button>(f, "buttonOk").PerformClick();
				});
				Click(main, "contextMenu_ArtistAlbum_Property");
			});
			// the non-image was refused with a message that names it
			Assert.Equal(string.Format(Text("String_MsgBox_NotSupportedFile"), Path.Combine(Songs, "bad.jpg")), _messages.Last());
			var songs = Library("ALBUM_NAME, COMPOSER_NAME, PICT_ID");
			string pict = (string)songs["a1"][2];
			Assert.NotEqual("", pict);
			Assert.Equal(1L, PictureCount(pict));
			Assert.Equal(new object[] { "First", "Band", pict }, songs["a1"]);
			Assert.Equal(new object[] { "First", "Band", pict }, songs["a2"]);
			Assert.Equal(new object[] { "Blue", "Band", pict }, songs["b1"]);
		}

		[Fact]
		public void StarRating_FromTheGridMenu_SetsTheSelectedSongs_NoneClearsIt()
		{
			RunMain(main =>
			{
				Select(main, 0, 1);
				GridMenu(main, "fileListContext_Favarite_5");
				Select(main, 1);
				GridMenu(main, "fileListContext_Favarite_None");
				Select(main, 2);
				GridMenu(main, "fileListContext_Favarite_2");
			});
			var songs = Library("USER_RATING");
			Assert.Equal(new object[] { 5L }, songs["a1"]);
			Assert.Equal(new object[] { 0L }, songs["a2"]);
			Assert.Equal(new object[] { 2L }, songs["b1"]);
		}

		[Fact]
		public void StarRating_ClickedInTheFavoriteColumn_SetsTheStarClickedOn()
		{
			RunMain(main =>
			{
				IxdavoDataGridView grid = Grid(main);
				int star = grid.GetStarImageColumn().Index;
				Rectangle cell = grid.GetCellDisplayRectangle(star, 0, false);
				Func<Bitmap> shot = () =>
				{
					grid.ClearSelection();
					Pump(200);
					var bitmap = new Bitmap(cell.Width, cell.Height);
					using (Graphics g = Graphics.FromImage(bitmap)) g.CopyFromScreen(grid.PointToScreen(cell.Location), Point.Empty, bitmap.Size);
					return bitmap;
				};
				// the five stars as the cell draws them: what changes in the cell when its song gets five
				Bitmap none = shot();
				Select(main, 0);
				GridMenu(main, "fileListContext_Favarite_5");
				Bitmap five = shot();
				var drawn = Enumerable.Range(0, cell.Width).Where(x => Enumerable.Range(0, cell.Height).Any(y => none.GetPixel(x, y).ToArgb() != five.GetPixel(x, y).ToArgb())).ToList();
				int left = drawn.First(), width = (drawn.Last() + 1 - left) / 5;
				// just inside the right edge of the 1st star, and just inside the left edge of the 5th
				int[] xs = { left + width - 2, left + 4 * width + 1 };
				for (int row = 0; row < 2; row++)
					MouseClick(grid, new Point(cell.X + xs[row], grid.GetCellDisplayRectangle(star, row, false).Y + cell.Height / 2), MouseButtons.Left);
			});
			var songs = Library("USER_RATING");
			Assert.Equal(new object[] { 1L }, songs["a1"]);
			Assert.Equal(new object[] { 5L }, songs["a2"]);
		}

		[Fact]
		public void AlbumArt_DroppedOnThePlayerPane_IsStoredForTheSongInThePane()
		{
			RunMain(main =>
			{
				Call(main, "ClearPlayerPanelInfo");	// no song left in the pane by an earlier run
				Select(main, 2);	// b1
				Click(main, "mainMenu_PlayMenu_Play");
				Drop(Get<AppPlayerViewPanel>(main, "playerView").AlbumArt, Path.Combine(Songs, "art.png"));
				Call(main, "ClearPlayerPanelInfo");
			});
			var songs = Library("PICT_ID");
			Assert.NotEqual("", songs["b1"][0]);
			Assert.Equal(1L, PictureCount((string)songs["b1"][0]));
			Assert.Equal("", songs["a1"][0]);
			Assert.Equal("", songs["a2"][0]);
		}

		[Fact]
		public void WebSearch_Wikipedia_FromTheGrid_TheArtistList_AndThePropertyForm_OpensTheArtistSearchInTheBrowser()
		{
			bool amazonHidden = false;
			RunMain(main =>
			{
				amazonHidden = !Get<ToolStripItem>(main, "webSearchAmazonToolStripMenuItem").Available
					&& !Get<ToolStripItem>(main, "contextMenu_ArtistAlbum_SearchAlbum").Available;
				Select(main, 0);	// Alpha
				GridMenu(main, "webSearchWikipediaToolStripMenuItem");

				var artists = Get<AppFileListBrowsePanel>(main, "filelist").ArtistListBox;
				artists.ClearSelected();
				artists.SetSelected(artists.Items.Cast<IxdavoMultiSelectableListBoxItemData>().ToList().FindIndex(i => i.Text == "Beta"), true);
				Click(main, "contextMenu_ArtistAlbum_SearchArtist");

				Select(main, 0);
				WhenOpened(f => f is PropertySettingForm, f =>
				{
					Get<TextBox>(f, "textBoxArtist").Text = "Gamma & Co";
					((PropertySettingForm)f).contextMenuWebSearch_Artist.PerformClick();
					Get<Button>(f, "buttonCancel").PerformClick();
				});
				GridMenu(main, "fileListContext_Property");
			});
			Assert.True(amazonHidden, "the Amazon items are hidden");
			// The program doesn't wait for the browser: its three starts are given a while to record what they got.
			string record = Path.Combine(_home, "opened.txt");
			for (DateTime end = DateTime.Now.AddSeconds(10); DateTime.Now < end && (!File.Exists(record) || File.ReadAllLines(record).Length < 3); ) System.Threading.Thread.Sleep(100);
			string[] opened = File.ReadAllLines(record);
			Assert.Equal(new[] { "Alpha", "Beta", "Gamma%20%26%20Co" }.Select(a => "http://ja.wikipedia.org/wiki/Special:Search?search=" + a), opened);
		}

		[Fact]
		public void LookupSong_StopsAtTheLicenceCheck_WhichRefuses()
		{
			int requests = 0;
			using (var server = new SerialPatternServer(LicenceSite.GetLeftPart(UriPartial.Authority) + "/"))
			{
				RunMain(main =>
				{
					CheckLicenceAtSite();
					Select(main, 0, 1);
					AnswerLicenceCheck();
					GridMenu(main, "fileListContext_LookupSong");
				});
				requests = server.RequestCount;
			}
			Assert.Equal(new[] { "SerialCheckForm", "MessageBoxForm" }, _opened.Skip(1));	// after the analysis question; no LookupSongsForm
			Assert.Equal(Text("String_Message_SerialCertification_NG"), _messages.Last());
			Assert.Equal(1, requests);
			Assert.NotEqual(11, (int)Settings["SerialCertificateDone"] % 13);
		}

		[Fact]
		public void BackgroundLookup_OfTheImportedSongs_StopsAtTheLicenceCheck()
		{
			RunMain(main =>
			{
				// the licence server of the program's config, not started: the check fails
				CheckLicenceAtSite();
				Control lookup = Get<AppFileListBrowsePanel>(main, "filelist").ButtonLassoBackAnalysis;
				Assert.True(lookup.Enabled, "the imported songs are not looked up yet");
				AnswerLicenceCheck();
				Call(lookup, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
				Assert.True(Get<Zalnodor.Lasso.BackgroundFingerPrintAnalyzer>(main, "backgroundFP").IsStopped);
			});
			Assert.Equal(new[] { "SerialCheckForm", "MessageBoxForm" }, _opened.Skip(1));	// after the analysis question
		}
	}
}
