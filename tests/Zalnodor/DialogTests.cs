/*
 * Tests each dialog that keeps a rule of its own by building it, showing it modally and checking
 * its result and properties once ShowDialog returns. Drive is the usual path: it hooks Shown,
 * posts the test's action to run inside the modal loop, and turns an exception or a 30 s hang into
 * a closed form and a thrown exception. WhenOpened answers a nested modal dialog from a polling
 * timer, because the click that opens it does not return until that dialog closes. TempLibrary
 * gives EditExInfoForm a fresh library database in its own temp folder and deletes that folder on
 * Dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Zalnodor.Controls;
using Zalnodor.Music.Database;
using Zalnodor.Music.Types;

namespace Zalnodor.Tests
{
	/// <summary>
	/// The dialogs that hold a rule of their own, each driven as its callers drive it: shown modally
	/// under Xvfb, operated through its controls once shown, and read back after ShowDialog returns.
	/// </summary>
	public class DialogTests
	{
		/// <summary>
		/// Shows the form modally and runs the action once it is up. An exception in the action closes
		/// the form and is thrown from here; a form still open after 30 s is closed.
		/// </summary>
		static DialogResult Drive(Form form, Action action)
		{
			// Set by the guard timer or by the action's catch, and read once ShowDialog has
			// returned.
			Exception failure = null;
			var guard = new System.Windows.Forms.Timer { Interval = 30000 };
			// The tick stops the timer so it fires only once, and keeps an exception the action
			// already stored instead of replacing it with the timeout; closing the form is what
			// ends ShowDialog.
			guard.Tick += delegate { guard.Stop(); failure = failure ?? new TimeoutException(form.Name + " did not close"); form.Close(); };
			form.Shown += delegate
			{
				guard.Start();
				// BeginInvoke queues the action to run after the Shown handlers return, on the UI
				// thread, while ShowDialog's loop is pumping messages, so the form is fully up
				// when the action runs.
				form.BeginInvoke(new MethodInvoker(delegate
				{
					// Closing on failure ends ShowDialog at once, so the test fails now and not
					// after the 30 s guard.
					try { action(); }
					catch (Exception ex) { failure = ex; form.Close(); }
				}));
			};
			// Blocks until the action, the guard or the form itself closes the form.
			DialogResult result = form.ShowDialog();
			guard.Stop();
			guard.Dispose();
			// The form's result is dropped on failure; the cause is kept as the inner exception.
			if (failure != null) throw new Exception("while driving " + form.Name, failure);
			return result;
		}

		static T Find<T>(Control root, string name) where T : Control
		{
			// Searches every descendant, not only direct children; Single throws if the name
			// matches no control or more than one.
			return (T)root.Controls.Find(name, true).Single();
		}

		static void Click(Control root, string name)
		{
			Find<Button>(root, name).PerformClick();
		}

		/// <summary>Answers the next modal form of type T that opens, from a timer.</summary>
		static void WhenOpened<T>(Action<T> answer) where T : Form
		{
			// A WinForms timer ticks on the UI thread, so it keeps ticking inside a nested
			// ShowDialog loop and finds the dialog that loop is showing.
			var timer = new System.Windows.Forms.Timer { Interval = 50 };
			timer.Tick += delegate
			{
				// Only a visible form counts, so a form that is created but not yet shown is not
				// answered.
				T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
				if (form == null) return;
				// Stopped and disposed before the answer runs, so each call answers at most one
				// form even when the answer opens another modal loop.
				timer.Stop();
				timer.Dispose();
				answer(form);
			};
			timer.Start();
		}

		[Fact]
		public void ProgressForm_ClosedByCode_ReturnsOK_CancelButton_RaisesCancelClickAndReturnsCancel()
		{
			using (var frm = new ProgressForm())
			{
				// Closed by code with no result set, the form gives OK.
				frm.Shown += delegate { frm.Close(); };
				Assert.Equal(DialogResult.OK, frm.ShowDialog());
			}

			using (var frm = new ProgressForm())
			{
				bool clicked = false;
				frm.cancelClick += delegate { clicked = true; };
				// The cancel button both raises cancelClick and ends the dialog with Cancel.
				Assert.Equal(DialogResult.Cancel, Drive(frm, () => frm.cancelButton.PerformClick()));
				Assert.True(clicked);
			}

			// a result the caller sets (as the SD-ripping worker does) is kept
			using (var frm = new ProgressForm())
			{
				// The result is set before Close, and ShowDialog returns it unchanged.
				Assert.Equal(DialogResult.Abort, Drive(frm, () => { frm.DialogResult = DialogResult.Abort; frm.Close(); }));
			}
		}

		[Fact]
		public void WaitModalForm_RunsPrepareThenWork_AndReturnsAbortWhenEitherFails()
		{
			var calls = new List<string>();
			using (var frm = new WaitModalForm())
			{
				// No Drive here: the form runs PrepareMethod and then DoWorkMethod on its own once
				// shown and closes itself.
				frm.PrepareMethod = () => { calls.Add("prepare"); return true; };
				frm.DoWorkMethod = () => { calls.Add("work"); frm.ProgressBar.PerformStep(); return true; };
				Assert.Equal(DialogResult.OK, frm.ShowDialog());
			}
			Assert.Equal(new[] { "prepare", "work" }, calls);

			// the playlist delete closes the dialog from inside the work
			using (var frm = new WaitModalForm())
			{
				// Closing from inside the work still yields OK.
				frm.DoWorkMethod = () => { frm.Close(); return true; };
				Assert.Equal(DialogResult.OK, frm.ShowDialog());
			}

			calls.Clear();
			using (var frm = new WaitModalForm())
			{
				frm.PrepareMethod = () => { calls.Add("prepare"); return false; };
				frm.DoWorkMethod = () => { calls.Add("work"); return true; };
				// A false from PrepareMethod gives Abort, and the check below shows the work was
				// never called.
				Assert.Equal(DialogResult.Abort, frm.ShowDialog());
			}
			Assert.Equal(new[] { "prepare" }, calls);

			using (var frm = new WaitModalForm())
			{
				// An exception from the work also gives Abort instead of reaching the caller.
				frm.DoWorkMethod = () => { throw new InvalidOperationException("disk gone"); };
				Assert.Equal(DialogResult.Abort, frm.ShowDialog());
			}
		}

		[Fact]
		public void GeneralProgressForm_RunsTheWorkInTheBackground_AndReturnsItsResult()
		{
			int workThread = -1;
			using (var dlg = new GeneralProgressForm())
			{
				dlg.Setup((s, e) =>
				{
					workThread = Thread.CurrentThread.ManagedThreadId;
					var bw = (BackgroundWorker)s;
					// Reports 25, 50, 75 and 100, so the bar must end at 100.
					for (int i = 1; i <= 4; i++) { bw.ReportProgress(i * 25); Thread.Sleep(20); }
					// The second argument of Setup arrives as e.Argument; "go" maps to OK, and
					// e.Result becomes ShowDialog's return value.
					e.Result = (string)e.Argument == "go" ? DialogResult.OK : DialogResult.Cancel;
				}, "go");
				dlg.Description = "Deleting";
				Assert.Equal(DialogResult.OK, dlg.ShowDialog());
				Assert.Equal(100, Find<ProgressBar>(dlg, "progressBar").Value);
			}
			// The work ran on a different thread from the test, which is the UI thread.
			Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, workThread);

			using (var dlg = new GeneralProgressForm())
			{
				// An exception thrown in the background work gives Abort.
				dlg.Setup((s, e) => { throw new IOException("locked"); }, null);
				Assert.Equal(DialogResult.Abort, dlg.ShowDialog());
			}
		}

		[Fact]
		public void ConfirmFlushUpdateForm_ReturnsYesWithTheChosenMode()
		{
			using (var frm = new ConfirmFlushUpdateForm())
			{
				// Update is the mode before the user changes anything.
				Assert.Equal(ConfirmFlushUpdateOperationMode.Update, frm.OperationMode);
				DialogResult result = Drive(frm, () =>
				{
					Find<RadioButton>(frm, "radioButtonDelete").Checked = true;
					Click(frm, "buttonYes");
				});
				Assert.Equal(DialogResult.Yes, result);
				Assert.Equal(ConfirmFlushUpdateOperationMode.Delete, frm.OperationMode);
			}
			using (var frm = new ConfirmFlushUpdateForm())
			{
				Assert.Equal(DialogResult.No, Drive(frm, () => Click(frm, "buttonNo")));
			}
		}

		[Fact]
		public void ConfirmImportFileOverwriteForm_ReturnsOneAnswerPerButton()
		{
			// Yes to all maps to OK and No to all maps to Cancel; the form keeps the path it was
			// given.
			var expected = new Dictionary<string, DialogResult>
			{
				{ "buttonYes", DialogResult.Yes }, { "buttonYesToAll", DialogResult.OK },
				{ "buttonNo", DialogResult.No }, { "buttonNoToAll", DialogResult.Cancel },
			};
			foreach (var pair in expected)
			{
				using (var frm = new ConfirmImportFileOverwriteForm())
				{
					frm.Description = "Already imported. Read it again?";
					frm.FilePath = "/music/a.mp3";
					Assert.Equal(pair.Value, Drive(frm, () => Click(frm, pair.Key)));
					Assert.Equal("/music/a.mp3", frm.FilePath);
				}
			}
		}

		[Fact]
		public void ConfirmOverwiteForm_ReturnsTheButtonClicked_AndCancelWhenClosedOtherwise()
		{
			var expected = new Dictionary<string, ConfirmDialogResult>
			{
				{ "buttonYes", ConfirmDialogResult.Yes }, { "buttonAllYes", ConfirmDialogResult.AllYes },
				{ "buttonOverwrite", ConfirmDialogResult.Overwrite }, { "buttonNo", ConfirmDialogResult.No },
				{ "buttonAllNo", ConfirmDialogResult.AllNo }, { "buttonCancel", ConfirmDialogResult.Cancel },
			};
			foreach (var pair in expected)
			{
				using (var frm = new ConfirmOverwiteForm("Already on the player:", "E:\\music\\a.mp3"))
				{
					// Drive's return value is ignored: this form reports the button through
					// ConfirmOverwriteDialogResult.
					Drive(frm, () => Click(frm, pair.Key));
					Assert.Equal(pair.Value, frm.ConfirmOverwriteDialogResult);
				}
			}
			using (var frm = new ConfirmOverwiteForm("Already on the player:", "E:\\music\\a.mp3"))
			{
				// Closing without a button counts as Cancel.
				Drive(frm, () => frm.Close());
				Assert.Equal(ConfirmDialogResult.Cancel, frm.ConfirmOverwriteDialogResult);
			}
		}

		[Fact]
		public void ConfirmSyncFileWriteErrorForm_ReturnsAbortRetryOrIgnore_AndAbortWhenClosedOtherwise()
		{
			var expected = new Dictionary<string, ConfirmDialogResult>
			{
				{ "buttonAbort", ConfirmDialogResult.Abort }, { "buttonRetry", ConfirmDialogResult.Retry },
				{ "buttonIgnore", ConfirmDialogResult.Ignore },
			};
			foreach (var pair in expected)
			{
				using (var dialog = new ConfirmSyncFileWriteErrorForm("Could not write.\ndisk full", "E:\\music\\a.mp3"))
				{
					Drive(dialog, () => Click(dialog, pair.Key));
					Assert.Equal(pair.Value, dialog.ConfirmWriteErrorDialogResult);
				}
			}
			using (var dialog = new ConfirmSyncFileWriteErrorForm("Could not write.", "E:\\music\\a.mp3"))
			{
				Drive(dialog, () => dialog.Close());
				// For this form, closing without a button counts as Abort instead.
				Assert.Equal(ConfirmDialogResult.Abort, dialog.ConfirmWriteErrorDialogResult);
			}
		}

		[Fact]
		public void TargetInitWizardForm_ReturnsTheNameAndModelTheUserChose()
		{
			// With both device types given, the list is the union of models, in this order.
			Assert.Equal(new[] { "07", "07.5", "08", "08TOS", "09", "09WWN", "11JJN" },
				ModelBrowseForm.GetSOLBETORModels(ModelBrowseForm.DeviceType.USB | ModelBrowseForm.DeviceType.CD));

			using (var dialog = new TargetInitWizardForm("1234", "", "7.5 GB", "6.1 GB"))
			{
				// The name box starts as "No name" before anything is typed.
				Assert.Equal("No name", Find<TextBox>(dialog, "textBoxTargetName").Text);
				DialogResult result = Drive(dialog, () =>
				{
					// Leading and trailing spaces are trimmed: the check below expects "Car
					// stereo".
					Find<TextBox>(dialog, "textBoxTargetName").Text = "  Car stereo ";
					// Must be set up before the click, because Click does not return until
					// ModelBrowseForm has closed.
					WhenOpened<ModelBrowseForm>(browse =>
					{
						Find<ListBox>(browse, "listBoxModels").SelectedItem = "08TOS";
						Click(browse, "buttonOk");
					});
					// returns once the model dialog has closed
					Click(dialog, "buttonBrowseModel");
					Assert.Equal("08TOS", Find<TextBox>(dialog, "textBoxModel").Text);
					Click(dialog, "buttonOk");
				});
				Assert.Equal(DialogResult.OK, result);
				TargetSettingInfo info = dialog.TargetSettingInfo;
				Assert.Equal("Car stereo", info.targetName);
				Assert.Equal("08TOS", info.modelType);
				// With a model picked from the list, model name and model type are the same
				// string.
				Assert.Equal("08TOS", info.modelName);
				Assert.NotNull(info.targetIcon);
			}

			// no model chosen: "Not specified", model type ""; an emptied name becomes "No name"
			using (var dialog = new TargetInitWizardForm("1234", "USB DISK", "1 GB", "1 GB"))
			{
				Assert.Equal(DialogResult.OK, Drive(dialog, () =>
				{
					Find<TextBox>(dialog, "textBoxTargetName").Text = "";
					Click(dialog, "buttonOk");
				}));
				Assert.Equal("No name", dialog.TargetSettingInfo.targetName);
				Assert.Equal("", dialog.TargetSettingInfo.modelType);
			}
		}

		[Fact]
		public void FlashUpdate_AlbumSelectForm_KeepsTheRowsTheUserLeftTicked()
		{
			using (var frmSelect = new FlashUpdate_AlbumSelectForm())
			{
				// as MainFrameForm.MediaScanList.cs fills it
				frmSelect.tblTocs.Rows.Add(true, "150 9000 20000", "A1", "1", null, "Artist One", "First", 2, 1, "...");
				frmSelect.tblTocs.Rows.Add(true, "150 8000 30000 41000", "A2", "1", null, "Artist Two", "Second", 3, 4, "...");
				// AcceptChanges marks both rows Unchanged before the form shows them.
				frmSelect.tblTocs.AcceptChanges();

				DialogResult result = Drive(frmSelect, () =>
				{
					DataGridView grid = frmSelect.dataGridView;
					// The form binds one ItemInfo to each grid row through its Tag.
					Assert.All(grid.Rows.Cast<DataGridViewRow>(), r => Assert.IsType<FlashUpdate_AlbumSelectForm.ItemInfo>(r.Tag));
					// Moving the current cell to a row fills the album and artist boxes from that
					// row.
					grid.CurrentCell = grid.Rows[1].Cells["Column_Title"];
					Assert.Equal("Second", frmSelect.albumNameTextBox.Text);
					Assert.Equal("Artist Two", frmSelect.artistNameTextBox.Text);
					grid.CurrentCell = grid.Rows[0].Cells["Column_Enable"];
					// what a click on the box does: the editing value flips and the cell turns dirty
					grid.BeginEdit(false);
					((IDataGridViewEditingCell)grid.CurrentCell).EditingCellFormattedValue = false;
					grid.NotifyCurrentCellDirty(true);
					// OK commits the pending edit of the tick box into the table.
					Click(frmSelect, "buttonOk");
				});

				Assert.Equal(DialogResult.OK, result);
				// Only the second row is still ticked after the first was cleared.
				var enabled = frmSelect.tblTocs.Rows.Cast<DataRow>().Where(r => (bool)r["Enabled"]).Select(r => (string)r["TocID"]).ToList();
				Assert.Equal(new[] { "150 8000 30000 41000" }, enabled);
				Assert.Equal(3, (int)frmSelect.tblTocs.Rows[1]["trackCount"]);
				// The row's AlbumArt is not a Bitmap, since none was given when the row was added.
				Assert.Null(frmSelect.tblTocs.Rows[1]["AlbumArt"] as System.Drawing.Bitmap);
			}
		}

		/// <summary>A library database in a temp folder, as DatabaseTests opens it.</summary>
		sealed class TempLibrary : IDisposable
		{
			/// <summary>
			/// A Guid in "N" format gives each instance a folder of its own, so tests never share a
			/// database file.
			/// </summary>
			readonly string _dir = Path.Combine(Path.GetTempPath(), "zal-dlg-" + Guid.NewGuid().ToString("N"));
			public readonly IMasterDatabase2 Db;

			public TempLibrary()
			{
				string path = Path.Combine(_dir, "zalnodor.db");
				Directory.CreateDirectory(_dir);
				// The file is created and cleaned up before it is opened through the master
				// database object.
				DatabaseUpdater.CreateDatabase(path);
				DatabaseUpdater.CleanupEvery(path);
				Db = DatabaseObjectBuilder.CreateMasterDBObject2();
				Db.OpenDatabase(path);
			}

			public string AddSong(string name, string artist, string album, string year, int track)
			{
				var s = new SongInfo();
				s.SONG_ID = Guid.NewGuid().ToString();
				s.SONG_NAME = name; s.ARTIST_NAME = artist; s.ALBUM_NAME = album; s.YEAR = year; s.ALBUM_TRACK = track;
				s.GENRE_NAME = "Rock"; s.USER_RATING = 2;
				// The folder path is built as /music/<artist>/.
				s.FILE_NAME = name + ".mp3"; s.FILE_EXT = "mp3"; s.FILE_DIR = new ManagedFilePath("/music/" + artist + "/");
				s.FILE_SIZE = 4096; s.DURATION = 200; s.SAMPLE_RATE = 44100; s.SAMPLE_BIT = 16; s.SAMPLE_CH = 2;
				s.BIT_RATE = 192000; s.ENC_TYPE = "MP3"; s.FILE_DATE = new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc);
				// Returns the song's id, which the lookups below are keyed by; the callback passed
				// answers true to every call.
				return Db.AddSong_NoEvent(0, s, (o, n) => true);
			}

			public void Dispose()
			{
				// The database is closed and disposed before the folder is deleted, so the file is
				// no longer open when it is removed.
				Db.CloseDatabase();
				((IDisposable)Db).Dispose();
				if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
			}
		}

		[Fact]
		public void EditExInfoForm_OffersTheArtistsAndAlbumsLookedUpForTheSongs()
		{
			using (var lib = new TempLibrary())
			{
				string id = lib.AddSong("Morning", "Artist", "Album", "1999", 1);
				// as the background lookup stores a found song (attribute 1004/1) and its XML (info 1004/1, 1004/2)
				lib.Db.SetSongAtt(id, 1004, 1, new[] { 2, 2, 2, 0, 0 }, new[] { "T1", "P100", "Jazz", "R200", "" });
				lib.Db.SetInfoTableValue(1004, 1, "R200", new int[0], new[] { "<dmrResponse><album><title>Kind of Blue</title></album></dmrResponse>" });
				lib.Db.SetInfoTableValue(1004, 2, "P100", new int[0], new[] { "<dmrResponse><performer><performerName>Miles Davis</performerName></performer></dmrResponse>" });

				using (var form = new EditExInfoForm())
				{
					// Drive is not used because this ShowDialog overload takes the database and
					// the song ids.
					form.Shown += delegate { form.BeginInvoke(new MethodInvoker(() => Click(form, "buttonOk"))); };
					Assert.Equal(DialogResult.OK, form.ShowDialog(lib.Db, new List<string> { id }));
					// Both names come from the stored XML responses, found through the ids the
					// song's attribute lists.
					Assert.Equal("Miles Davis", form.SelectedArtist.Name);
					Assert.Equal("Kind of Blue", form.SelectedAlbum.Name);
				}

				// a song without looked-up information offers only "No information"
				string plain = lib.AddSong("Evening", "Artist", "Album", "1999", 2);
				using (var form = new EditExInfoForm())
				{
					form.Shown += delegate { form.BeginInvoke(new MethodInvoker(() => Click(form, "buttonOk"))); };
					// Only the offered entries are checked, not the result.
					form.ShowDialog(lib.Db, new List<string> { plain });
					// With nothing looked up, the artist is empty and the album shows "No
					// information".
					Assert.Equal("", form.SelectedArtist.Name);
					Assert.Equal("No information", form.SelectedAlbum.ToString());
				}
			}
		}
	}
}
