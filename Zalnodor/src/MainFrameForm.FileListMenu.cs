/*
 * Handles the main form's song list grid: the context-menu actions on selected songs (property
 * editing, star rating, delete, analyze request, song lookup), the column layout taken from user
 * settings, and the header context menu that shows or hides a column and saves the layout. After
 * any edit, the handlers re-run `_dbMaster.SelectSnapshot` with the form's shared `_songSnapshot`,
 * `_songSelectParams` and `_songFilterParams`, then call `RefreshViewWithoutTargetView`, so the
 * grid shows the stored data again. Before a dialog that changes song data opens, both background
 * jobs are paused with `BackgroundAnalyzeSuspend` and `backgroundFP.Suspend`. A one-shot timer
 * checks the single selected song's file off the UI thread, then writes any change in play status
 * both to the master table and to the bound view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Zalnodor.Win32;
using Zalnodor.Utility;
using AMG.Lasso;

using Zalnodor.AppControls;
using Zalnodor.Controls;
using Zalnodor.DataManager;
using Zalnodor.Music.Database;
using Zalnodor.Music.File;
using Zalnodor.Music.Player;
using Zalnodor.Music.Analyze;
using Zalnodor.Music.Types;
using Zalnodor.Properties;

namespace Zalnodor
{
    /// <summary>
    /// Defines the <see cref="MainFrameForm" />
    /// </summary>
    public partial class MainFrameForm : Form, IMessageFilter
    {
        #region FileListView

        #region public methods

        /// <summary>
        /// The fileListContext_Property_Click
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="EventArgs"/></param>
        private void fileListContext_Property_Click(object sender, EventArgs e)
        {
            // Holds the result of whichever of the two dialogs is shown; it stays None only if the
            // dialog is never reached.
            DialogResult ret = DialogResult.None;
            try
            {
                // Both background jobs are paused before the modal dialog opens, and the finally
                // block below resumes one of them even if the dialog throws.
                BackgroundAnalyzeSuspend(); //情報プロパティ編集、FPスキャン、解析サーバー取り込みの同時進行を抑止する
                this.backgroundFP.Suspend();
                // Exactly one selected row opens the single-song dialog; zero or several rows fall
                // through to the multi-song dialog.
                if (filelist.DataGridView.Rows.GetRowCount(DataGridViewElementStates.Selected) == 1)
                {
                    // The using block disposes the dialog as soon as ShowDialog returns and the
                    // refresh steps have run.
                    using (PropertySettingForm dlg = new PropertySettingForm(this._dbMaster, this.filelist.DataGridView, null))
                    {
                        // A video node in the target tree switches the dialog to its video browse
                        // mode before it is shown, so the setup is in place at first display.
                        if (nodeIsVideo(this._selectedTargetNode))
                        {
                            dlg.SetupVideoBrowseMode();
                        }

                        // The dialog raises AutoCompleteDataRequested to get suggestion lists, and
                        // Property_AutoCompleteDataRequested answers it.
                        dlg.AutoCompleteDataRequested += new PropertyAutoCompleteDataRequestEventHandler(Property_AutoCompleteDataRequested);
                        // These lambdas capture dlg, so they read the artist and album names the
                        // dialog holds at click time rather than when the handler is attached.
                        dlg.contextMenuWebSearch_Album.Click += (senderObj, args) =>
                        {
                            MainFrameForm.requestAmazonWithName(dlg.SelectedArtsitName, dlg.SelectedAlbumName);
                        };
                        dlg.contextMenuWebSearch_Artist.Click += (senderObj, args) =>
                        {
                            MainFrameForm.requestWikipediaWithName(dlg.SelectedArtsitName);
                        };
                        // ShowDialog blocks here until the user closes the dialog.
                        ret = dlg.ShowDialog();
                        // On OK, the player panel, the snapshot and the view are all refreshed;
                        // when the dialog is cancelled but its lookup data was edited, only the
                        // snapshot and the view are refreshed, and the player panel is left as it
                        // was.
                        if (ret == DialogResult.OK)
                        {
                            //PlayerPanelの表示更新
                            this.UpdatePlayerPanelInfoByPropertySetting();

                            //リードコンテキストを再作成しないと直前の編集内容が反映されない場合がある。
                            this._dbMaster.SelectSnapshot(this._songSnapshot, this._songSelectParams, this._songFilterParams);

                            this.RefreshViewWithoutTargetView();
                        }
                        else if (dlg.IsLassoInfoEdited)
                        {
                            //フォームが編集された場合リードコンテキストは再作成する
                            this._dbMaster.SelectSnapshot(this._songSnapshot, this._songSelectParams, this._songFilterParams);
                            this.RefreshViewWithoutTargetView();
                        }
                    }
                }
                else
                {
                    // The multi-song form is built from the same grid, so it works on whatever
                    // rows are selected at this moment.
                    using (MultiPropertySettingForm f = new MultiPropertySettingForm(this._dbMaster, this.filelist.DataGridView, null))
                    {
                        if (nodeIsVideo(this._selectedTargetNode))
                        {
                            f.SetupVideoBrowseMode();
                        }

                        f.AutoCompleteDataRequested += new PropertyAutoCompleteDataRequestEventHandler(Property_AutoCompleteDataRequested);
                        ret = f.ShowDialog();
                        // Unlike the single-song branch, the multi-song form treats OK and a
                        // cancelled-but-edited lookup in the same way, and does the full refresh
                        // including the player panel.
                        if (ret == DialogResult.OK || f.IsLassoInfoEdited)
                        {
                            //PlayerPanelの表示更新
                            this.UpdatePlayerPanelInfoByPropertySetting();

                            //リードコンテキストを再作成しないと直前の編集内容が反映されない場合がある。
                            this._dbMaster.SelectSnapshot(this._songSnapshot, this._songSelectParams, this._songFilterParams);

                            this.RefreshViewWithoutTargetView();
                        }
                    }
                }
            }
            finally
            {
                // Exactly one resume call runs: if the FP scanner still reports itself suspended,
                // only it is resumed; BackgroundAnalyzeResume runs only when it is no longer
                // suspended.
                if (this.backgroundFP.IsSuspended == true)
                {
                    this.backgroundFP.Resume();
                }
                else
                {
                    BackgroundAnalyzeResume(); //情報プロパティ設定、FPスキャン、解析サーバー取り込みの同時進行を抑止する
                }
            }
        }

        /// <summary>
        /// The FileListContext_Favarite_Click_EventHandler
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="System.EventArgs"/></param>
        private void FileListContext_Favarite_Click_EventHandler(object sender, System.EventArgs e)
        {
            // With no selected row, nothing is written and no refresh happens.
            if (this.filelist.DataGridView.SelectedRows.Count == 0)
            {
                return;
            }

            // NowTargetID is the value copied from `_songSelectParams.TargetDevice` by
            // UpdateNowTargetIdForFileListView, so the update goes to the target the list is
            // showing.
            uint nowTargetId = this.filelist.DataGridView.NowTargetID;
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            // Each star menu item carries its score as a string Tag; for example, a Tag of "4"
            // becomes the rating 4. A non-numeric string throws here, and a null Tag gives 0.
            int selectedScore = Convert.ToInt32((string)item.Tag);
            List<string> selectedSongIdList = new List<string>();
            // The count of selected rows bounds the index into SelectedRows, and each row
            // contributes its SONG_ID cell, cast to string.
            int rowCount = this.filelist.DataGridView.Rows.GetRowCount(DataGridViewElementStates.Selected);
            for (int i = 0; i < rowCount; i++)
            {
                DataGridViewRow row = this.filelist.DataGridView.SelectedRows[i];
                string songID = (string)row.Cells["SONG_ID"].Value;
                selectedSongIdList.Add(songID);
            }

            // 星マークによるユーザ評価の変更を保存する
            ISongInfo songInfo = new SongInfo();
            // A fresh SongInfo carries only the new rating; the USER_RATING mask passed below
            // limits the update to that single field, so the other empty fields are not written.
            songInfo.USER_RATING = selectedScore;
            // One call writes the same rating to every collected song ID for the current target.
            this._dbMaster.UpdateSongs(nowTargetId, selectedSongIdList, UpdateSongsMask.USER_RATING, songInfo);

            // 検索処理実行
            this._dbMaster.SelectSnapshot(this._songSnapshot, this._songSelectParams, this._songFilterParams);

            // 再表示
            this.RefreshViewWithoutTargetView();
        }

        /// <summary>
        /// The fileListContext_Delete_Click
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="EventArgs"/></param>
        private void fileListContext_Delete_Click(object sender, EventArgs e)
        {
            // The Win32 helper is called first, and then DeleteSelectedSongInfo works on the
            // current grid selection.
            Win32API.PeekPaintMessage();

            // 選択アイテムへの削除処理
            this.DeleteSelectedSongInfo();
        }

        /// <summary>
        /// The fileListContext_AnalyzeRequest_Click
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="EventArgs"/></param>
        private void fileListContext_AnalyzeRequest_Click(object sender, EventArgs e)
        {
            // The grid returns null when there is no song suitable for an analyze request, and in
            // that case nothing is suspended or posted.
            string songId = this.filelist.DataGridView.GetSelectedSongIdForAnalyzeRequest();
            if (songId != null)
            {
                // Both background jobs are paused before the request is posted, and this handler
                // returns with them still suspended.
                this.BackgroundAnalyzeSuspend();
                this.backgroundFP.Suspend();
                // The song ID goes to the pinpoint analyze module, and the analysis status display
                // is hidden right after posting.
                this._pinpointAnalyzeModule.PostAnalyzeRequest(songId);
                this.HideAnalysisStatusDisplay();
            }
        }

        /// <summary>
        /// The fileListContext_LookupSong_Click
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="EventArgs"/></param>
        private void fileListContext_LookupSong_Click(object sender, EventArgs e)
        {
            // A failed serial check returns before anything is suspended, so no resume is needed
            // on that path.
            if (SerialCheckForm.CheckSerial() == false)
            {
                return;
            }

            // More than 99 selected rows is refused with an error box: 99 rows proceed, while 100
            // rows show the message and return.
            if (this.filelist.DataGridView.Rows.GetRowCount(DataGridViewElementStates.Selected) > 99)
            {
                MessageBox.Show(Resources.String_Message_LookupSongExceedsTheAllowedLimit, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Rows are handed to the dialog in the order given by GetSelectedRowsByIndexSort, not
            // in selection order.
            List<DataGridViewRow> selectedRowList = this.filelist.DataGridView.GetSelectedRowsByIndexSort();

            // 楽曲逆引きを開始する前に、FingerPrint取得を抑止する
            this.BackgroundAnalyzeSuspend();
            this.backgroundFP.Suspend();

            // The dialog receives the database, the settings accessor, the rows, `findSong` and
            // this form's window handle; the using block disposes it after the result is read.
            using (LookupSongsForm dlg = new LookupSongsForm(this._dbMaster, this._userSettingAccesser, selectedRowList, this.findSong, this.Handle))
            {
                // Only OK triggers the player panel update, the snapshot re-run and the view
                // refresh; any other result leaves the list as it was.
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    this.UpdatePlayerPanelInfoByPropertySetting();

                    // リードコンテキストを再作成しないと直前の編集内容が反映されない場合がある
                    this._dbMaster.SelectSnapshot(this._songSnapshot, this._songSelectParams, this._songFilterParams);

                    // View全体の更新をかける
                    this.RefreshViewWithoutTargetView();
                }
            }

            // This uses the same resume rule as the property handler: the FP scanner is resumed if
            // it still reports suspended, and otherwise BackgroundAnalyzeResume runs.
            if (this.backgroundFP.IsSuspended == true)
            {
                this.backgroundFP.Resume();
            }
            else
            {
                // 楽曲逆引きの開始を再開する
                BackgroundAnalyzeResume();
            }
        }
        #endregion public methods

        #region private methods
        /// <summary>
        /// The SetAllColumnUnvisible
        /// </summary>
        private void SetAllColumnUnvisible()
        {
            // Every column is hidden, including PLAY_STATUS_IMAGE and the star image column, so
            // each later call decides visibility afresh.
            foreach (DataGridViewColumn col in this.filelist.DataGridView.Columns)
            {
                col.Visible = false;
            }
        }

        /// <summary>
        /// The SetFileListViewColumnHeaderName
        /// </summary>
        private void SetFileListViewColumnHeaderName()
        {
            int index = 0;
            // The star image column is added before the settings are applied, so the USER_RATING
            // entry below can find it through GetStarImageColumn.
            this.filelist.DataGridView.AddStarImageColumn();

            // PLAY_STATUS_IMAGEは常に最初の列（左側）に表示するが、Frozon に設定するのは、常時表示するために水平スクロールバー移動で非表示にならないようまたFormで見栄えよくするため
            this.filelist.DataGridView.Columns["PLAY_STATUS_IMAGE"].Frozen = false;

            // Each stored item is matched to a grid column by name; a name with no grid column
            // gives null and the item is skipped.
            foreach (DisplayItemInfo config in this._userSettingAccesser.Items)
            {
                DataGridViewColumn column = this.filelist.DataGridView.Columns[config.columnName];
                if (column != null)
                {
                    // The USER_RATING entry styles the star image column instead of the data
                    // column of that name, and gives it a minimum width of 90 rather than the 50
                    // used for other columns.
                    if (config.columnName.Equals("USER_RATING"))
                    {
                        column = this.filelist.DataGridView.GetStarImageColumn();
                        column.HeaderText = config.columnHeaderText;
                        column.Width = config.width;
                        column.DisplayIndex = config.position;
                        // Settings only ever switch a column on here; an item stored as hidden
                        // keeps whatever visibility the column already had, for example the hidden
                        // state set by SetAllColumnUnvisible.
                        if (config.visible.Equals(true))
                        {
                            column.Visible = true;
                        }

                        column.MinimumWidth = 90;
                    }
                    else
                    {
                        column.HeaderText = config.columnHeaderText;
                        column.Width = config.width;
                        column.DisplayIndex = config.position;
                        if (config.visible.Equals(true))
                        {
                            column.Visible = true;
                        }

                        column.MinimumWidth = 50;
                        // Numeric columns are right-aligned, the three status image columns are
                        // centred, and every other column is left-aligned.
                        if (config.columnName == "ALBUM_TRACK"
                            || config.columnName == "FILE_SIZE"
                            || config.columnName == "SAMPLE_RATE"
                            || config.columnName == "DURATION"
                            || config.columnName == "BIT_RATE")
                        {
                            column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                        }
                        else if (config.columnName == "ANALYZE_STATUS_IMAGE"
                                 || config.columnName == "ALBUM_ART_STATUS_IMAGE"
                                 || config.columnName == "AMG_TRACK_STATUS_IMAGE")
                        {
                            column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                        }
                        else
                        {
                            column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
                        }
                    }

                    index++;
                }
            }

            // PLAY_STATUS_IMAGEは常に最初の列（左側）に表示するが、Frozon に設定するのは、常時表示するために水平スクロールバー移動で非表示にならないようまたFormで見栄えよくするため
            this.filelist.DataGridView.Columns["PLAY_STATUS_IMAGE"].DisplayIndex = 0;
            // PLAY_STATUS_IMAGE is forced to be visible whatever the settings say, and it is moved
            // to index 0 before it is frozen.
            this.filelist.DataGridView.Columns["PLAY_STATUS_IMAGE"].Visible = true;
            this.filelist.DataGridView.Columns["PLAY_STATUS_IMAGE"].Frozen = true;

            // Mono's DisplayIndex setter doesn't move the other columns aside as Windows' does, so columns
            // of equal index fall in any order. There each column is moved to the end in turn: the play
            // status, the shown columns by their stored position, then the others.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                DataGridViewColumnCollection columns = this.filelist.DataGridView.Columns;
                var order = new List<DataGridViewColumn> { columns["PLAY_STATUS_IMAGE"] };
                // Stored items are walked by ascending position, keeping only the visible ones;
                // USER_RATING maps to the star column, and the Contains check stops a column that
                // is already listed, such as PLAY_STATUS_IMAGE, from being added twice.
                foreach (DisplayItemInfo config in System.Linq.Enumerable.OrderBy(this._userSettingAccesser.Items, c => c.position))
                {
                    DataGridViewColumn column = config.columnName.Equals("USER_RATING") ? this.filelist.DataGridView.GetStarImageColumn() : columns[config.columnName];
                    if (column != null && config.visible && !order.Contains(column)) order.Add(column);
                }
                // Every column not placed yet, hidden ones included, follows in collection order,
                // so all columns are moved once.
                foreach (DataGridViewColumn column in columns)
                {
                    if (!order.Contains(column)) order.Add(column);
                }
                foreach (DataGridViewColumn column in order)
                {
                    // Each column in turn is sent to the end, so the final order matches the list.
                    // For example, with columns A, B, C and an order of [C, A, B], moving C, then
                    // A, then B to the end leaves C, A, B.
                    column.DisplayIndex = columns.Count;
                }
            }
        }

        /// <summary>
        /// The UpdateFileListColumVisible
        /// </summary>
        private void UpdateFileListColumVisible()
        {
            // This first pass only hides columns: items stored as hidden whose column is now shown
            // are switched off, while items stored as visible are not touched here.
            int configCounts = this._userSettingAccesser.Items.Count;
            for (int i = 0; i < configCounts; i++)
            {
                DisplayItemInfo config = this._userSettingAccesser.Items[i];
                if (config.visible.Equals(false))
                {
                    if (config.columnName.Equals("USER_RATING"))
                    {
                        if (config.visible.Equals(false))
                        {
                            // The star column is hidden through VisibleStarImageColumn instead of
                            // through the USER_RATING data column.
                            this.filelist.DataGridView.VisibleStarImageColumn(config.visible);
                        }
                    }
                    else if (this.filelist.DataGridView.Columns[config.columnName].Visible == true)
                    {
                        // Only columns that are currently shown are written, so a column that is
                        // already hidden is left alone.
                        this.filelist.DataGridView.Columns[config.columnName].Visible = config.visible;
                    }
                }
            }

            // Both lists are built after the hiding pass: one from the grid's visible columns, the
            // other from the selected settings items whose columns are hidden, and each is sorted
            // with DisplayItemInfo's own ordering.
            List<DisplayItemInfo> nowDisplayedColumns = this.GetNowDisplayedColumn();
            List<DisplayItemInfo> notDisplayeColumns = this.GetNotDisplayedColumn();

            // Visible columns are renumbered from 0 in list order, and the hidden selected columns
            // are then shown and numbered after them. For example, with 3 visible columns and 2
            // hidden selected ones, the first get 0, 1, 2 and the second are shown at 3 and 4.
            int displayIndex = 0;
            int nowDisplayedColumnCounts = nowDisplayedColumns.Count;
            for (int i = 0; i < nowDisplayedColumnCounts; i++)
            {
                DisplayItemInfo config = nowDisplayedColumns[i];
                DataGridViewColumn column = this.filelist.DataGridView.Columns[config.columnName];
                column.DisplayIndex = displayIndex;
                displayIndex++;
            }

            int notDisplayeColumCounts = notDisplayeColumns.Count;
            for (int i = 0; i < notDisplayeColumCounts; i++)
            {
                DisplayItemInfo config = notDisplayeColumns[i];
                // For the rating item, the name stored by GetNotDisplayedColumn is the star
                // column's own name, so this lookup finds the star column.
                DataGridViewColumn column = this.filelist.DataGridView.Columns[config.columnName];
                column.Visible = true;
                column.DisplayIndex = displayIndex;
                displayIndex++;
            }
        }

        /// <summary>
        /// The GetNowDisplayedColumn
        /// </summary>
        /// <returns>The <see cref="List{DisplayItemInfo}"/></returns>
        private List<DisplayItemInfo> GetNowDisplayedColumn()
        {
            // Each visible column yields a new DisplayItemInfo that holds only its name and
            // current DisplayIndex; its other fields keep their defaults.
            List<DisplayItemInfo> itemInfoList = new List<DisplayItemInfo>();

            int columnCounts = this.filelist.DataGridView.Columns.Count;
            for (int i = 0; i < columnCounts; i++)
            {
                DataGridViewColumn column = this.filelist.DataGridView.Columns[i];
                if (column.Visible == true)
                {
                    DisplayItemInfo config = new DisplayItemInfo();
                    config.columnName = column.Name;
                    config.position = column.DisplayIndex;
                    itemInfoList.Add(config);
                }
            }

            itemInfoList.Sort();

            return itemInfoList;
        }

        /// <summary>
        /// The GetNotDisplayedColumn
        /// </summary>
        /// <returns>The <see cref="List{DisplayItemInfo}"/></returns>
        private List<DisplayItemInfo> GetNotDisplayedColumn()
        {
            List<DisplayItemInfo> itemInfoList = new List<DisplayItemInfo>();
            // SelectedItems is read here rather than Items, so only the items the settings mark as
            // selected can come back into view.
            int userSettingsCount = this._userSettingAccesser.SelectedItems.Count;
            for (int i = 0; i < userSettingsCount; i++)
            {
                DisplayItemInfo config = this._userSettingAccesser.SelectedItems[i];
                DataGridViewColumn column = this.filelist.DataGridView.Columns[config.columnName];
                // The rating item is judged by the star image column's visibility, and it is
                // recorded under that column's name and display index.
                if (config.columnName.Equals("USER_RATING"))
                {
                    DataGridViewColumn f_column = this.filelist.DataGridView.GetStarImageColumn();
                    if (f_column.Visible.Equals(false))
                    {
                        DisplayItemInfo i_info = new DisplayItemInfo();
                        i_info.columnName = f_column.Name;
                        i_info.position = f_column.DisplayIndex;
                        itemInfoList.Add(i_info);
                    }
                }
                else
                {
                    if (column.Visible.Equals(false))
                    {
                        DisplayItemInfo i_info = new DisplayItemInfo();
                        i_info.columnName = column.Name;
                        i_info.position = column.DisplayIndex;
                        itemInfoList.Add(i_info);
                    }
                }
            }

            itemInfoList.Sort();

            return itemInfoList;
        }

        /// <summary>
        /// The contextMenuDisplayItem_Opening
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="CancelEventArgs"/></param>
        private void contextMenuDisplayItem_Opening(object sender, CancelEventArgs e)
        {
            // The screen position of the mouse at opening time is stored, because by the time a
            // menu item is clicked the mouse is over the menu and no longer over the header.
            this._displayItemContextMenuClickPoint = System.Windows.Forms.Control.MousePosition;

            // 項目名の着色表示や不表示項目のメニュー非表示を行う
            UpdateDisplayItemSettingContextMenu();
        }

        /// <summary>
        /// The contextMenuDisplayItem_Click
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="EventArgs"/></param>
        private void contextMenuDisplayItem_Click(object sender, EventArgs e)
        {
            // An empty point means no opening was recorded, or the point was already used by a
            // click, so the click is ignored.
            if (_displayItemContextMenuClickPoint == Point.Empty)
            {
                return;
            }

            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            int clickColumnIndex = -1;
            string clickColumnName = string.Empty;

            // The stored screen point is converted to grid client coordinates so that HitTest can
            // find the header under it.
            Point clickPoint = this.filelist.DataGridView.PointToClient(this._displayItemContextMenuClickPoint);

            DataGridView.HitTestInfo info = this.filelist.DataGridView.HitTest(clickPoint.X, clickPoint.Y);
            // Only a click that opened over a column header changes the layout; in every case the
            // stored point is cleared afterwards.
            if (info != null && info.Type == DataGridViewHitTestType.ColumnHeader)
            {
                clickColumnIndex = info.ColumnIndex;
                clickColumnName = this.filelist.DataGridView.Columns[clickColumnIndex].Name;
                UpdateFileListViewColumn(clickColumnIndex, item);
            }

            this._displayItemContextMenuClickPoint = Point.Empty;
        }

        /// <summary>
        /// The IntilaizeDisplayItemContextMenu
        /// </summary>
        private void IntilaizeDisplayItemContextMenu()
        {
            // Each menu item's Tag holds its DisplayItemId, which UpdateFileListViewColumn uses
            // through GetDisplayItemInfoByItemId to find the matching settings entry.
            this.contextMenuDisplayItem_Album.Tag = DisplayItemId.AlbumName;
            this.contextMenuDisplayItem_Artist.Tag = DisplayItemId.ArtistName;
            this.contextMenuDisplayItem_Genre.Tag = DisplayItemId.GenreName;
            this.contextMenuDisplayItem_TrackNo.Tag = DisplayItemId.TrackNumber;
            this.contextMenuDisplayItem_Publisher.Tag = DisplayItemId.Publisher;
            this.contextMenuDisplayItem_Year.Tag = DisplayItemId.Year;
            this.contextMenuDisplayItem_Size.Tag = DisplayItemId.FileSize;
            this.contextMenuDisplayItem_Comment.Tag = DisplayItemId.Comment;
            this.contextMenuDisplayItem_Duration.Tag = DisplayItemId.Duration;
            this.contextMenuDisplayItem_EncFormat.Tag = DisplayItemId.EncodeType;
            this.contextMenuDisplayItem_SamplingRate.Tag = DisplayItemId.SamplingRate;
            this.contextMenuDisplayItem_BitRate.Tag = DisplayItemId.Bitrate;
            this.contextMenuDisplayItem_Favarite.Tag = DisplayItemId.Rating;
            this.contextMenuDisplayItem_AnalysisState.Tag = DisplayItemId.AnalyzeStatus;
            this.contextMenuDisplayItem_Writter.Tag = DisplayItemId.SongWriter;
            this.contextMenuDisplayItem_Composer.Tag = DisplayItemId.Composer;
            this.contextMenuDisplayItem_FileName.Tag = DisplayItemId.FileName;
            this.contextMenuDisplayItem_FilePath.Tag = DisplayItemId.FilePath;
            this.contextMenuDisplayItem_ResistDate.Tag = DisplayItemId.RegisterdDay;
            this.contextMenuDisplayItem_FileCreatedDate.Tag = DisplayItemId.CreatedDay;
            this.contextMenuDisplayItem_AlbumArtStatus.Tag = DisplayItemId.AlbumArt;
            this.contextMenuDisplayItem_LastSyncDate.Tag = DisplayItemId.LastSyncDate;

            // When the AMGEnabled setting is off, the track lookup status item is removed from the
            // menu by name, so it never gets a Tag and never appears.
            if (Settings.Default.AMGEnabled)
            {
                this.contextMenuDisplayItem_TrackLookupStatus.Tag = DisplayItemId.TrackLooupStatus;
            }
            else
            {
                this.contextMenuDisplayItem.Items.RemoveByKey(this.contextMenuDisplayItem_TrackLookupStatus.Name);
            }
        }

        /// <summary>
        /// The GetDisplayItemInfoByItemId
        /// </summary>
        /// <param name="itemId">The itemId<see cref="DisplayItemId"/></param>
        /// <returns>The <see cref="DisplayItemInfo"/></returns>
        private DisplayItemInfo GetDisplayItemInfoByItemId(Zalnodor.DataManager.DisplayItemId itemId)
        {
            // A linear search over the settings items returns the first item with a matching
            // itemId, or null when none matches.
            DisplayItemInfo outItem = null;
            int displayItemSettingCounts = this._userSettingAccesser.Items.Count;
            for (int i = 0; i < displayItemSettingCounts; i++)
            {
                DisplayItemInfo item = this._userSettingAccesser.Items[i];
                if (item.itemId == itemId)
                {
                    outItem = item;
                    break;
                }
            }

            return outItem;
        }

        /// <summary>
        /// The _columnCompareByDisplayIndex
        /// </summary>
        /// <param name="column1">The column1<see cref="DataGridViewColumn"/></param>
        /// <param name="column2">The column2<see cref="DataGridViewColumn"/></param>
        /// <returns>The <see cref="int"/></returns>
        private int _columnCompareByDisplayIndex(DataGridViewColumn column1, DataGridViewColumn column2)
        {
            // The result is the difference of the two display indexes, so Sort orders the columns
            // ascending. For example, indexes 2 and 5 give -3, which puts the column at 2 first.
            return column1.DisplayIndex - column2.DisplayIndex;
        }

        /// <summary>
        /// The UpdateFileListViewColumn
        /// </summary>
        /// <param name="clickColumnIndex">The clickColumnIndex<see cref="int"/></param>
        /// <param name="menuItem">The menuItem<see cref="ToolStripMenuItem"/></param>
        private void UpdateFileListViewColumn(int clickColumnIndex, ToolStripMenuItem menuItem)
        {
            // The star image column stands in for the rating item, because the USER_RATING data
            // column itself is never shown by this menu.
            string starImageColumnName = this.filelist.DataGridView.GetStartImageColumnName();

            // clickIndex is the clicked header's display position, not its index in the Columns
            // collection, and it is later used as an insert position in the sorted list.
            int clickIndex = this.filelist.DataGridView.Columns[clickColumnIndex].DisplayIndex;

            // コンテキストメニュー項目から、表示情報を取得する
            DisplayItemInfo info = GetDisplayItemInfoByItemId((DisplayItemId)menuItem.Tag);

            // The column to toggle is found by this loop; every other visible column goes into
            // selectedColumns, which is renumbered afterwards.
            DataGridViewColumn changingColoum = null;
            List<DataGridViewColumn> selectedColumns = new List<DataGridViewColumn>();

            int columnsCount = this.filelist.DataGridView.Columns.Count;
            for (int i = 0; i < columnsCount; i++)
            {
                DataGridViewColumn column = this.filelist.DataGridView.Columns[i];
                // For the rating item the star column is the one toggled, the USER_RATING data
                // column is always skipped, and the column named by the settings item is the one
                // toggled; otherwise only visible columns are collected.
                if ((column.Name.Equals(starImageColumnName)) && (info.itemId.Equals(DisplayItemId.Rating)))
                {
                    // 変更列が評価列の場合
                    changingColoum = column;
                }
                else if ((column.Name.Equals("USER_RATING")))
                {
                    continue;
                }
                else if (column.Name == info.columnName)
                {
                    changingColoum = column;
                }
                else if (column.Visible == true)
                {
                    selectedColumns.Add(column);
                }
            }

            // 表示されている項目をDisplayIndexでソートする。
            selectedColumns.Sort(this._columnCompareByDisplayIndex);

            // A checked item means the column is shown now, so it is hidden; because it is not in
            // selectedColumns, the renumbering below leaves it out.
            if (menuItem.Checked == true)
            {
                // 表示から非表示へ切り替え
                this.filelist.DataGridView.Columns[changingColoum.Name].Visible = false;
            }
            else
            {
                // The column is inserted at the clicked header's position, so it appears just
                // before that header. For example, with visible columns sorted as [P, A, B] and a
                // click on B at display index 2, it lands between A and B. Index 0 is bumped to 1
                // so that nothing is placed ahead of the first column.
                int changingIndex = clickIndex;
                if (clickIndex == 0)
                {
                    changingIndex = 1;
                }

                selectedColumns.Insert(changingIndex, changingColoum);
            }

            // The remaining visible columns are renumbered from 0 with no gaps and all set
            // visible, which also shows the column that was just inserted.
            int index = 0;
            int selectedColumnsCounts = selectedColumns.Count;
            for (int i = 0; i < selectedColumnsCounts; i++)
            {
                DataGridViewColumn column = selectedColumns[i];
                column.DisplayIndex = index;
                column.Visible = true;
                index++;
            }

            // Every settings item takes its visibility, position and width back from the grid, so
            // the saved file matches what is on screen, including widths the user dragged.
            List<DisplayItemInfo> settingItems = this._userSettingAccesser.Items;
            int settingItemsCount = settingItems.Count;
            for (int i = 0; i < settingItemsCount; i++)
            {
                DisplayItemInfo tmp = settingItems[i];
                DataGridViewColumn column = this.filelist.DataGridView.Columns[tmp.columnName];
                // The rating item reads the star image column, because the settings still name the
                // USER_RATING data column.
                if (tmp.itemId == DisplayItemId.Rating)
                {
                    column = this.filelist.DataGridView.Columns[starImageColumnName];
                }

                tmp.visible = column.Visible;
                tmp.position = column.DisplayIndex;
                tmp.width = column.Width;
            }

            // ファイルに保存する
            _userSettingAccesser.Items = settingItems;
            // The updated item list is written back and saved at once, so every toggle from this
            // menu is stored.
            this._userSettingAccesser.Save();
        }

        /// <summary>
        /// The GetTargetIdForFileListView
        /// </summary>
        /// <returns>The <see cref="uint"/></returns>
        public uint GetTargetIdForFileListView()
        {
            // Both groups of node types return the node's TargetID; any node type not listed
            // leaves the result at 0.
            uint targetId = 0;
            IxdavoLibraryTargetTreeNode selectedNode = this.libraryTargetTreeView.GetSelectedNode();
            switch (selectedNode.Type)
            {
                case IxdavoLibraryTargetTreeViewNodeType.Library: // 未選択
                case IxdavoLibraryTargetTreeViewNodeType.LibraryAllSongs:
                case IxdavoLibraryTargetTreeViewNodeType.MusicCategory: // ライブラリ選択
                case IxdavoLibraryTargetTreeViewNodeType.DetailMusicCategory: // ライブラリの詳細カテゴリより選択された場合
                    targetId = selectedNode.TargetID;
                    break;

                case IxdavoLibraryTargetTreeViewNodeType.Target:
                case IxdavoLibraryTargetTreeViewNodeType.TargetAllSongs: //全曲選択。この時はターゲットのID
                case IxdavoLibraryTargetTreeViewNodeType.Playlist:
                    targetId = selectedNode.TargetID;
                    break;
            }

            return targetId;
        }

        /// <summary>
        /// The UpdateNowTargetIdForFileListView
        /// </summary>
        private void UpdateNowTargetIdForFileListView()
        {
            // The grid keeps its own copy of the target from the current selection parameters, and
            // the rating update and the delete check read it from there.
            this.filelist.DataGridView.NowTargetID = this._songSelectParams.TargetDevice;
        }

        /// <summary>
        /// The GetDisplayedColumnInfo
        /// </summary>
        /// <returns>The <see cref="List{DisplayItemInfo}"/></returns>
        private List<DisplayItemInfo> GetDisplayedColumnInfo()
        {
            // A visible column yields only its name and display index, sorted with
            // DisplayItemInfo's ordering, and SetDisplayedColumnInfo can later apply such a list
            // back to the grid.
            List<DisplayItemInfo> currentSettings = new List<DisplayItemInfo>();

            int columnsCount = this.filelist.DataGridView.Columns.Count;
            for (int i = 0; i < columnsCount; i++)
            {
                DataGridViewColumn column = this.filelist.DataGridView.Columns[i];
                if (column.Visible == true)
                {
                    DisplayItemInfo info = new DisplayItemInfo();
                    info.position = column.DisplayIndex;
                    info.columnName = column.Name;
                    currentSettings.Add(info);
                }
            }

            currentSettings.Sort();

            return currentSettings;
        }

        /// <summary>
        /// The SetDisplayedColumnInfo
        /// </summary>
        /// <param name="itemInfoList">The itemInfoList<see cref="List{DisplayItemInfo}"/></param>
        private void SetDisplayedColumnInfo(List<DisplayItemInfo> itemInfoList)
        {
            // Positions are applied in list order; each DisplayIndex assignment makes the grid
            // shift the other columns, so the order of the list affects the final layout.
            int itemInfosCount = itemInfoList.Count;
            for (int i = 0; i < itemInfosCount; i++)
            {
                DisplayItemInfo info = itemInfoList[i];
                try
                {
                    DataGridViewColumn column = this.filelist.DataGridView.Columns[info.columnName];
                    column.DisplayIndex = info.position;
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
        }
        #endregion //private methods

        #region 楽曲削除時の共通処理

        /// <summary>
        /// The IsFileDeleteMenuAvailable
        /// </summary>
        /// <returns>The <see cref="bool"/></returns>
        private bool IsFileDeleteMenuAvailable()
        {
            // 選択している項目があるかどうか
            bool bAvailable = false;
            // With no selected row the menu is unavailable. The all-songs and all-videos modes,
            // and any mode other than playlist, allow deletion.
            if (this.filelist.DataGridView.Rows.GetRowCount(DataGridViewElementStates.Selected) > 0)
            {
                uint targetId = this.filelist.DataGridView.NowTargetID;
                if (this.filelist.DataGridView.DisplayMode == Zalnodor.Controls.DISPLAY_MODE.TARGET_ALLSONGS)
                {
                    bAvailable = true;
                }
                else if (this.filelist.DataGridView.DisplayMode == Zalnodor.Controls.DISPLAY_MODE.TARGET_ALLVIDEOS)
                {
                    bAvailable = true;
                }
                else if (this.filelist.DataGridView.DisplayMode == Zalnodor.Controls.DISPLAY_MODE.TARGET_PLAYLIST)
                {
                    // In playlist mode, the playlist name from the selection parameters together
                    // with the target ID decides the playlist's type.
                    string playlistName = this._songSelectParams.PlaylistName;

                    // 削除を受付け可能なリスト種別かどうか
                    PlaylistTypeInfo playlistType = this.GetTargetPlaylistType(targetId, playlistName);
                    // Static playlists allow deletion, dynamic ones with live update do not, and
                    // other dynamic subtypes do; a playlist type outside these two matches no case
                    // and leaves the result false.
                    switch (playlistType.PlaylistTypes)
                    {
                        case PlaylistTypes.Static:
                            // 常に表示、削除を受け付ける
                            bAvailable = true;
                            break;

                        case PlaylistTypes.Dynamic:
                            switch (playlistType.PlaylistSubTypes)
                            {
                                case PlaylistSubTypes.WithLiveUpdate:
                                    // 削除をさせない(リストから削除されてしまうため)
                                    bAvailable = false;
                                    break;
                                case PlaylistSubTypes.NoLiveUpdate:
                                default:
                                    // 削除を受け付ける
                                    bAvailable = true;
                                    break;
                            }

                            break;
                    }
                }
                else
                {
                    bAvailable = true;
                }
            }

            return bAvailable;
        }

        /// <summary>
        /// The UpdateFileListViewTitle
        /// </summary>
        /// <param name="title">The title<see cref="string"/></param>
        private void UpdateFileListViewTitle(string title)
        {
            // The title text goes straight to the label above the grid.
            this.filelist.DataGridLabel.Text = title;
        }

        /// <summary>
        /// The EnableFileListViewUpdate
        /// </summary>
        private void EnableFileListViewUpdate()
        {
            // The flag is a plain boolean with no count, so a single enable clears it however many
            // times it was disabled.
            _fileListViewUpdateDisable = false;
        }

        /// <summary>
        /// The DisableFileListViewUpdate
        /// </summary>
        private void DisableFileListViewUpdate()
        {
            // The flag is set here and read back through FileListViewUpdateDisabled.
            _fileListViewUpdateDisable = true;
        }

        /// <summary>
        /// Gets a value indicating whether FileListViewUpdateDisabled
        /// </summary>
        private bool FileListViewUpdateDisabled
        {
            get
            {
                return _fileListViewUpdateDisable;
            }
        }
        #endregion //楽曲削除時の共通処理
        #region new PLAY_STATUS processing

        /// <summary>
        /// 選択中の楽曲ファイルの有無と再生可否を確認し、再生状態を更新する
        /// </summary>
        private void timerFileListSelect_Tick(object sender, EventArgs e)
        {
            // The timer is one-shot: it stops on its first tick and is started again by
            // `_timerFileListSelect_Tick`.
            timerFileListSelect.Stop();
            // The check runs only when exactly one row is selected; an empty list or a multiple
            // selection returns at once.
            if (this.filelist.DataGridView.Rows.Count <= 0 || this.filelist.DataGridView.SelectedRows.Count != 1)
            {
                return;
            }
            // The row and its song ID are captured now, so the UI callback can tell whether the
            // selection changed while the file check was running.
            DataGridViewRow before_row = this.filelist.DataGridView.SelectedRows[0];
            string before_songID = (string)before_row.Cells["SONG_ID"].Value;
            // The stored import folder is wrapped as a managed path, and the worker resolves it to
            // a real folder.
            ManagedFilePath mpath = new ManagedFilePath((string)before_row.Cells["IMPORT_FOLDER"].Value);
            string folder = string.Empty;
            string fileName = (string)before_row.Cells["FILE_NAME"].Value;

            // `folder` and `bExists` are written by the worker and read by guiAction only after
            // the worker posts it with BeginInvoke, so the UI side sees the finished values.
            bool bExists = false;

            // guiAction is declared before the worker lambda so the worker can capture it; it is
            // assigned below, before the worker is started.
            SubDelegate guiAction = null;
            // The worker resolves the real folder, tests whether the file exists, then posts
            // guiAction to the UI thread with the form's BeginInvoke.
            SubDelegate a = new SubDelegate(() =>
            {
                ManagedPathContext pathContext = ManagedPathContext.Create();
                folder = pathContext.GetRealPath(mpath);
                if (!string.IsNullOrEmpty(folder))
                {
                    // The path is the folder and the file name joined with a backslash; when the
                    // folder is null or empty, no check is made and bExists stays false.
                    bExists = System.IO.File.Exists(string.Format(@"{0}\{1}", folder, fileName));
                }
                this.BeginInvoke(guiAction);
            });

            guiAction = new SubDelegate(() =>
            {
                try
                {
                    // 予約タイマーで遅延実行しているのでコントロール有効性、情報有効性のチェックが必要
                    if (this.filelist.IsDisposed == true) // 応答遅延が起こり得るためのisDisposedチェック
                    {
                        return;
                    }
                    // The selection is checked again on the UI thread, because the user may have
                    // changed it while the worker ran.
                    if (this.filelist.DataGridView.Rows.Count <= 0 || this.filelist.DataGridView.SelectedRows.Count != 1)
                    {
                        return;
                    }

                    DataGridViewRow current_row = this.filelist.DataGridView.SelectedRows[0];
                    string current_songID = (string)current_row.Cells["SONG_ID"].Value;
                    if (before_row != current_row || before_songID != current_songID)
                    {
                        // 確認中に次の楽曲を選択している可能性がある
                        return;
                    }

                    // The cell holds the current PlayStatus, and the new status starts equal to
                    // it, so the update below runs only on a change.
                    IxdavoDataGridView.PlayStatus nowStatus = (IxdavoDataGridView.PlayStatus)current_row.Cells["PLAY_STATUS_IMAGE"].Value;
                    IxdavoDataGridView.PlayStatus newStatus = nowStatus;

                    // An empty folder or a missing file gives NotFound, and a null folder also
                    // reaches NotFound because bExists stays false. An existing file gives
                    // PlayStatus.Min when the player accepts the file name, and CantPlay when it
                    // does not.
                    if (folder == "")
                    {
                        newStatus = IxdavoDataGridView.PlayStatus.NotFound;
                    }
                    else if (bExists == true)
                    {
                        if (this._musicPlayer.IsPlayerAvailable((string)current_row.Cells["FILE_NAME"].Value))
                        {
                            newStatus = IxdavoDataGridView.PlayStatus.Min;
                        }
                        else
                        {
                            newStatus = IxdavoDataGridView.PlayStatus.CantPlay;
                        }
                    }
                    else
                    {
                        newStatus = IxdavoDataGridView.PlayStatus.NotFound;
                    }

                    if (nowStatus != newStatus) // 曲選択毎ではなく、状態変化時のみUPDATEする。
                    {
                        // TryLock returns null when the lock is not taken; the master table is
                        // then left unchanged, but the grid is still updated below.
                        using (IDisposable lockSection = this._dbMaster.TryLock())
                        {
                            if (lockSection != null)
                            {
                                DataTable masterTable = _MasterDatabaseAccessor2.GetTable(this._dbMaster, "T_SONG_MASTER");

                                // The master row is found by its primary key, the song ID, and its
                                // PLAY_STATUS is set to the new status as an int.
                                DataRow row = masterTable.Rows.Find(current_songID);
                                row.BeginEdit();
                                row["PLAY_STATUS"] = (int)newStatus;
                                row.EndEdit();
                                row.AcceptChanges(); //本体SQLiteにupdateさせるため。
                            }
                        }
                        // The grid may be bound either to a DataView or to a DataTable; a table is
                        // reached through its DefaultView, so both cases are edited through a
                        // view.
                        DataView dataView = this.filelist.DataGridView.DataSource as DataView;
                        if (dataView == null)
                        {
                            DataTable dataTable = this.filelist.DataGridView.DataSource as DataTable;
                            if (dataTable != null)
                            {
                                // 表示順に合わせるためDataViewへと変換する。
                                dataView = dataTable.DefaultView;
                            }
                        }
                        if (dataView != null)
                        {
                            // The grid row index is used as the view index, which takes grid rows
                            // and view rows to be in the same order.
                            DataRowView dataRowView = dataView[current_row.Index];
                            dataRowView.BeginEdit();
                            dataRowView["PLAY_STATUS"] = (int)newStatus;
                            dataRowView.EndEdit();
                            // AcceptChanges on the view's table makes the edited value the row's
                            // current value.
                            dataView.Table.AcceptChanges();
                            // 画像の表示を更新する。これを行わないと画像が更新されない。
                            DataGridViewCell cell = this.filelist.DataGridView.Rows[current_row.Index].Cells["PLAY_STATUS_IMAGE"];
                            // The cell is marked selected and invalidated so that the status image
                            // is repainted with the new value.
                            cell.Selected = true;
                            this.filelist.DataGridView.InvalidateCell(cell);
                        }
                    }
                }
                catch (Exception)
                {
                }
            });

            // The worker runs asynchronously, so the existence check and path resolution stay off
            // the UI thread.
            a.BeginInvoke(null, null);
        }

        /// <summary>
        /// The _timerFileListSelect_Tick
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="EventArgs"/></param>
        private void _timerFileListSelect_Tick(object sender, EventArgs e)
        {
            // Each call restarts timerFileListSelect's countdown when exactly one row is selected,
            // so timerFileListSelect_Tick runs one interval after the last such call. With zero or
            // several selected rows, the timer is left stopped.
            this.timerFileListSelect.Stop();
            if (this.filelist.DataGridView.Rows.GetRowCount(DataGridViewElementStates.Selected) == 1)
            {
                this.timerFileListSelect.Start();
            }
        }

        #endregion new PLAY_STATUS processing

        #endregion FileListView
    }
}
