/*
 * Nested helper types for the main form. LookupAlbumDisplayItem and HDDScan are small data and
 * event-argument types. WordModeControl switches the captions of artist, album, genre and title
 * controls between song wording and video wording. TocDriveContext holds the drive and TOC lookup
 * state that AlbumSelectContext and ProgressContext both point to. AlbumSelectContext rebuilds the
 * album candidates for a clicked row from tocApp.foundTocs, shows a detail dialog, and writes the
 * chosen album back into the selection grid only when the dialog closes with OK.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using Zalnodor.Utility;

namespace Zalnodor
{
	public partial class MainFrameForm : Form,
	IMessageFilter
	{
		#region アルバム表示項目
		private partial class LookupAlbumDisplayItem
		{
			/// <summary>
			/// Tocs always starts out with exactly one entry, the toc passed in.
			/// </summary>
			public LookupAlbumDisplayItem(string toc, string title, string albumID)
			{
				Tocs = new List<string>();
				Tocs.Add(toc);
				Title = title;
				AlbumID = albumID;
			}
		}
		#endregion

		#region HDDスキャンイベント引数
		/// <summary>
		/// Because the constructor is private, _Singleton is the only instance there can be, and
		/// Empty hands it out typed as plain EventArgs.
		/// </summary>
		private class HDDScan : EventArgs
		{
			private static readonly HDDScan _Singleton = new HDDScan();

			private HDDScan()
			{
			}

			/// <summary>
			/// The new modifier hides EventArgs.Empty, so HDDScan.Empty returns this type's
			/// singleton and not the base class instance.
			/// </summary>
			public static new EventArgs Empty
			{
				get
				{
					return _Singleton;
				}
			}
		}
		#endregion

		#region 表示文言切替
		private class WordModeControl
		{
			public enum WordMode : int
			{
				Song = 0,
				Video = 1,
			}

			/// <summary>
			/// Holds one caption in both wordings together with every setter that should receive
			/// it, so a single caption can feed several controls.
			/// </summary>
			private class WordItem
			{
				public readonly Dictionary<WordMode, string> Words;
				public readonly IList<SubDelegate<string>> Setter;

				/// <summary>
				/// Each pattern ends with a no-op lambda. It only pads the setters array, so the
				/// effect is the same as if it were left out.
				/// </summary>
				public WordItem(string wordSong, string wordVideo, params SubDelegate<string>[] setters)
				{
					Words = new Dictionary<WordMode, string>
					{
						{ WordMode.Song, wordSong },
						{ WordMode.Video, wordVideo }
					};
					Setter = setters;
				}
			}

			private WordMode _currentMode;
			private IList<WordItem> _patternList;

			/// <summary>
			/// The constructor stores initialMode but applies no text, so the form's captions are
			/// expected to already match that mode. The lambdas capture form, so later mode
			/// switches write straight to its controls.
			/// </summary>
			public WordModeControl(MainFrameForm form, WordMode initialMode)
			{
				_currentMode = initialMode;

				List<WordItem> patterns = new List<WordItem>();

				// アーティスト
				patterns.Add(new WordItem(
					Properties.Resources.String_FileListColumn_ArtistName,
					Properties.Resources.String_Video_Artist,
					s => form.filelist.ArtistLabel.Text = s,
					s => form.searchBar_Condition_Artist.Text = s,
					s => form.filelist.DataGridView.Columns["ARTIST_NAME"].HeaderText = s,
					s => { }));
				// The song-side word here is read from the control's current text when the
				// constructor runs. If the control were already showing video wording at that
				// point, switching back to Song would restore the video text.
				patterns.Add(new WordItem(
					form.contextMenuDisplayItem_Artist.Text,
					Properties.Resources.String_Video_Artist_MenuText,
					s => form.contextMenuDisplayItem_Artist.Text = s,
					s => { }));
				patterns.Add(new WordItem(
					form.searchBar_Condition_Artist.ToolTipText,
					Properties.Resources.String_Video_SearchByArtist_ToolTip,
					s => form.searchBar_Condition_Artist.ToolTipText = s,
					s => { }));
				// One caption is pushed to two menu items: the artist/album context menu entry and
				// the web search menu entry.
				patterns.Add(new WordItem(
					form.webSearchWikipediaToolStripMenuItem.Text,
					Properties.Resources.String_Video_WebSearchForArtist_MenuText,
					s => form.contextMenu_ArtistAlbum_SearchArtist.Text = s,
					s => form.webSearchWikipediaToolStripMenuItem.Text = s,
					s => { }));
				patterns.Add(new WordItem(
					Properties.Resources.String_AllArtist,
					Properties.Resources.String_Video_AllArtist,
					s => form.filelist.ArtistListBox.AllSelectionString = s,
					s => { }));

				// アルバム
				patterns.Add(new WordItem(
					Properties.Resources.String_FileListColumn_AlbumName,
					Properties.Resources.String_Video_Album,
					s => form.filelist.AlbumLabel.Text = s,
					s => form.searchBar_Condition_Album.Text = s,
					s => form.filelist.DataGridView.Columns["ALBUM_NAME"].HeaderText = s,
					s => { }));
				patterns.Add(new WordItem(
					form.contextMenuDisplayItem_Album.Text,
					Properties.Resources.String_Video_Album_MenuText,
					s => form.contextMenuDisplayItem_Album.Text = s,
					s => { }));
				patterns.Add(new WordItem(
					form.searchBar_Condition_Album.ToolTipText,
					Properties.Resources.String_Video_SearchByAlbum_ToolTip,
					s => form.searchBar_Condition_Album.ToolTipText = s,
					s => { }));
				patterns.Add(new WordItem(
					form.webSearchAmazonToolStripMenuItem.Text,
					Properties.Resources.String_Video_WebSearchForAlbum_MenuText,
					s => form.contextMenu_ArtistAlbum_SearchAlbum.Text = s,
					s => form.webSearchAmazonToolStripMenuItem.Text = s,
					s => { }));
				patterns.Add(new WordItem(
					Properties.Resources.String_AllAlbum,
					Properties.Resources.String_Video_AllAlbum,
					s => form.filelist.AlbumListBox.AllSelectionString = s,
					s => { }));

				// ジャンル
				patterns.Add(new WordItem(
					Properties.Resources.String_FileListColumn_GenreName,
					Properties.Resources.String_Video_Category,
					s => form.searchBar_Condition_Genre.Text = s,
					s => form.filelist.DataGridView.Columns["GENRE_NAME"].HeaderText = s,
					s => { }));
				patterns.Add(new WordItem(
					form.contextMenuDisplayItem_Genre.Text,
					Properties.Resources.String_Video_Category_MenuText,
					s => form.contextMenuDisplayItem_Genre.Text = s,
					s => { }));
				patterns.Add(new WordItem(
					form.searchBar_Condition_Genre.ToolTipText,
					Properties.Resources.String_Video_SearchByCategory_ToolTip,
					s => form.searchBar_Condition_Genre.ToolTipText = s,
					s => { }));

				// 曲名
				patterns.Add(new WordItem(
					Properties.Resources.String_FileListColumn_SongName,
					Properties.Resources.String_Video_Title,
					s => form.searchBar_Condition_Title.Text = s,
					s => form.filelist.DataGridView.Columns["SONG_NAME"].HeaderText = s,
					s => { }));
				patterns.Add(new WordItem(
					form.searchBar_Condition_Title.ToolTipText,
					Properties.Resources.String_Video_SearchByTitle_ToolTip,
					s => form.searchBar_Condition_Title.ToolTipText = s,
					s => { }));

				_patternList = patterns;
			}

			/// <summary>
			/// Asking for the current mode again returns early and touches no controls. Otherwise
			/// every item's word for the new mode goes through every one of its setters. For
			/// example, going from Song to Video sets ArtistLabel, the artist search condition and
			/// the ARTIST_NAME column header to String_Video_Artist.
			/// </summary>
			public void SetWordMode(WordMode mode)
			{
				if (_currentMode == mode)
				{
					return;
				}
				_currentMode = mode;
				foreach (WordItem item in _patternList)
				{
					// Words always holds both enum keys, so this lookup never misses for Song or
					// Video.
					string word = item.Words[mode];
					foreach (SubDelegate<string> setter in item.Setter)
					{
						setter.Invoke(word);
					}
				}
			}

			public WordMode GetWordMode()
			{
				return _currentMode;
			}
		}
		#endregion

		#region TOC取得
		private sealed class TocDriveContext
		{
			public DriveInfo driveInfo;
			public List<string> lstTocAlbum;
			public Dictionary<string, int> dictAlbumTrackCount;
			public TocGetterProgressGui tocApp;
			public MainFrameForm owner;
			public TocRequest tocs;

			/// <summary>
			/// When the drive is not ready, the method shows an error box with a hand icon and
			/// returns false. It shows the generic error text unless reading the volume label
			/// throws, in which case it shows that exception's message instead.
			/// </summary>
			public bool IsDriveReady()
			{
				if (!driveInfo.IsReady)
				{
					string message = Properties.Resources.String_Message_ErrorHasOccurred;
					try
					{
						// The value is thrown away. This read is only there so the drive's own
						// exception message can replace the generic text.
						string volumeLabel = driveInfo.VolumeLabel;
					}
					catch (Exception ex)
					{
						message = ex.Message;
					}
					MessageBox.Show(owner, message, owner.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return false;
				}
				return true;
			}

			/// <summary>
			/// With no output filter set, every TOC counts as an output target. With a filter set,
			/// only TOCs listed in OutputFilter count.
			/// </summary>
			public bool IsOutputTarget(string toc)
			{
				return tocs.IsAvailableOutputFilter ? tocs.OutputFilter.Contains(toc) : true;
			}
		}

		private sealed class AlbumSelectContext
		{
			public TocDriveContext tocContext;
			public FlashUpdate_AlbumSelectForm frmSelect;

			/// <summary>
			/// Doubles single quotes so the value can sit inside a quoted RowFilter literal, and
			/// turns null into an empty string. For example, O'Neil becomes O''Neil.
			/// </summary>
			private static string EscapeFilterValue(string value)
			{
				return (value ?? string.Empty).Replace("'", "''");
			}

			/// <summary>
			/// Reacts only to clicks on the button column of a data row. A RowIndex of -1 is the
			/// header row, and clicks on any other column are ignored.
			/// </summary>
			public void OnAlbumSelectCellClick(object sender, DataGridViewCellEventArgs args)
			{
				if (args.RowIndex < 0 || args.ColumnIndex != frmSelect.dataGridView.Columns["Column_Button"].Index)
				{
					return;
				}

				DataGridViewRow row = frmSelect.dataGridView.Rows[args.RowIndex];
				string tocID = (string)row.Cells["Column_TocID"].Value;
				string sCurrentAlbumID = (string)row.Cells["Column_AlbumID"].Value;
				string sCurrentMediaNum = (string)row.Cells["Column_MediaNum"].Value;
				string sCurrentAlbumTitle = (string)row.Cells["Column_Title"].Value;
				int nCurrentAlbumTracks = (int)row.Cells["Column_TrackCount"].Value;
				string sCurrentArtistName = (string)row.Cells["Column_ArtistName"].Value;
				XmlDocument tocDocument = tocContext.tocApp.foundTocs[tocID];

				using (FlashUpdate_AlbumSelectDetailForm frmDetail = new FlashUpdate_AlbumSelectDetailForm())
				{
					DataTable tblTrack = frmDetail.tblTrack;

					frmDetail.Load += delegate(object sender1, EventArgs arg1)
					{
						frmDetail.dataGridView.Columns["TrackID"].Visible = false;
						frmDetail.dataGridView.Columns["AlbumID"].Visible = false;
						frmDetail.dataGridView.Columns["MediaNum"].Visible = false;
					};

					// Changing the selection overwrites the captured locals and refilters the
					// track table. Those locals reach the grid row only if the dialog ends with
					// OK.
					frmDetail.cmbAlbum.SelectedIndexChanged += delegate(object sender2, EventArgs arg2)
					{
						string[] album = ((ToStringableInstantObject<string[]>)frmDetail.cmbAlbum.Items[frmDetail.cmbAlbum.SelectedIndex]).Object;
						sCurrentAlbumTitle = album[0];
						sCurrentAlbumID = album[1];
						sCurrentMediaNum = album[2];
						sCurrentArtistName = album[3];
						tblTrack.DefaultView.RowFilter = string.Format("AlbumID='{0}'", EscapeFilterValue(sCurrentAlbumID));
						nCurrentAlbumTracks = tblTrack.DefaultView.Count;
					};

					foreach (XmlNode albumNode in tocDocument.SelectNodes("/dmrResponse/album"))
					{
						string albumID = MainFrameForm.GetNodeValueIndirect(albumNode, "albumID/text()");
						string title = MainFrameForm.GetNodeValueIndirect(albumNode, "title/text()");
						string mediaNumber = MainFrameForm.GetNodeValueIndirect(albumNode, "discs/disc/mediaNumber/text()");
						string artistName = MainFrameForm.GetNodeValueIndirect(albumNode, "artistName/text()");
						bool isValid = true;

						foreach (XmlNode discNode in albumNode.SelectNodes("discs/disc"))
						{
							// Track numbers restart at 1 for each disc and count track nodes in
							// document order.
							int trackNumber = 0;
							foreach (XmlNode trackNode in discNode.SelectNodes("tracks/track"))
							{
								trackNumber++;
								int time;
								// A missing or unparsable time becomes 0, and the check below then
								// rejects the album.
								if (!int.TryParse(MainFrameForm.GetNodeValueIndirect(trackNode, "time/text()", "0"), out time))
								{
									time = 0;
								}
								string trackID = MainFrameForm.GetNodeValueIndirect(trackNode, "trackID/text()");
								string trackTitle = MainFrameForm.GetNodeValueIndirect(trackNode, "title/text()");
								// One bad track drops the whole album. RejectChanges removes only
								// the rows added since the last AcceptChanges, which are this
								// album's rows, because every valid album is accepted right after
								// it is parsed.
								if (time < 1 || string.IsNullOrEmpty(trackID) || string.IsNullOrEmpty(trackTitle))
								{
									tblTrack.RejectChanges();
									isValid = false;
									break;
								}
								tblTrack.Rows.Add(new object[] { trackID, albumID, mediaNumber, trackNumber, trackTitle, time });
							}
							if (!isValid)
							{
								break;
							}
						}

						if (isValid)
						{
							// Commits this album's rows so that a later invalid album's
							// RejectChanges cannot remove them.
							tblTrack.AcceptChanges();
							string[] albumInfo = new string[] { title, albumID, mediaNumber, artistName };
							int index = frmDetail.cmbAlbum.Items.Add(new ToStringableInstantObject<string[]>(
								albumInfo,
								o => !string.IsNullOrEmpty(o[3]) ? string.Format("{0} / {1}", o[0], o[3]) : o[0]));
							// Setting SelectedIndex fires the SelectedIndexChanged handler, which
							// loads the row's album into the locals and filters the tracks.
							if (sCurrentAlbumID == albumID)
							{
								frmDetail.cmbAlbum.SelectedIndex = index;
							}
						}
					}

					// The filter is set again after the loop so the track view shows the current
					// album even if no combo entry matched it. In that case the view may be empty.
					tblTrack.DefaultView.RowFilter = string.Format("AlbumID='{0}'", EscapeFilterValue(sCurrentAlbumID));
					if (frmDetail.ShowDialog() == DialogResult.OK)
					{
						// The row is fetched again by the original index so the confirmed album
						// values go back to the row that was clicked.
						DataGridViewRow targetRow = frmSelect.dataGridView.Rows[args.RowIndex];
						targetRow.Cells["Column_AlbumID"].Value = sCurrentAlbumID;
						targetRow.Cells["Column_MediaNum"].Value = sCurrentMediaNum;
						targetRow.Cells["Column_Title"].Value = sCurrentAlbumTitle;
						targetRow.Cells["Column_TrackCount"].Value = nCurrentAlbumTracks;
						targetRow.Cells["Column_ArtistName"].Value = sCurrentArtistName;
						frmSelect.albumNameTextBox.Text = sCurrentAlbumTitle;
						frmSelect.artistNameTextBox.Text = sCurrentArtistName;
					}
				}
			}

			/// <summary>
			/// Uses only the first selected row and does nothing when no row is selected.
			/// </summary>
			public void OnSearchWikipedia(object sender, EventArgs args)
			{
				if (frmSelect.dataGridView.SelectedRows.Count < 1)
				{
					return;
				}
				MainFrameForm.requestWikipediaWithName((string)frmSelect.dataGridView.SelectedRows[0].Cells["Column_ArtistName"].Value);
			}

			/// <summary>
			/// Passes the first selected row's artist name and title to the Amazon search, and does
			/// nothing when no row is selected.
			/// </summary>
			public void OnSearchAmazon(object sender, EventArgs args)
			{
				if (frmSelect.dataGridView.SelectedRows.Count < 1)
				{
					return;
				}
				MainFrameForm.requestAmazonWithName(
					(string)frmSelect.dataGridView.SelectedRows[0].Cells["Column_ArtistName"].Value,
					(string)frmSelect.dataGridView.SelectedRows[0].Cells["Column_Title"].Value);
			}
		}

		private sealed partial class ProgressContext
		{
			public TocDriveContext tocContext;
			public ProgressForm frmProgress;
			public IList<string> failAlbums;

			/// <summary>
			/// Its signature matches an EventHandler, so it can be attached to an event to close
			/// the progress form.
			/// </summary>
			public void CloseProgress(object s1, EventArgs e1)
			{
				frmProgress.Close();
			}
		}
		#endregion
	}
}
