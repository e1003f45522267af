/*
 * Builds the filter of the file-import dialog from the per-format settings and runs file and
 * folder imports through MusicFileImportForm, refreshing the library snapshot and the player panel
 * afterwards. It also wires the window lifecycle: Load rebuilds the file-list grid's columns in
 * the order of the song master table and hooks virtual-mode cell lookup and header-click sorting,
 * Shown starts the analysis modules, and FormClosing stops them and saves settings unless a
 * synchronisation is running, before FormClosed closes the database. Menu handlers route Edit
 * commands by which control has focus, Play commands to the player panel, and Tool commands to
 * library update and option setting. Handlers that open a modal dialog first suspend background
 * analysis (and usually backgroundFP). Afterwards, if backgroundFP reports itself suspended, they
 * resume only it and return; BackgroundAnalyzeResume runs only when it does not.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Zalnodor;
using Zalnodor.Music;
using Zalnodor.Music.Database;
using Zalnodor.Music.Database.DataTables;
using Zalnodor.Music.Player;
using Zalnodor.Music.Types;
using Zalnodor.Controls;
using Zalnodor.Utility;

namespace Zalnodor
{
    public partial class MainFrameForm : Form, IMessageFilter
    {
        #region MainFrameForm_SelfDefine_Method

        /// <summary>
        /// Sets openFileImportDialog.Filter from the saved format settings. When every one of the
        /// eight formats is enabled, the filter is just String_FileImportFilter. When at least one
        /// is disabled, a custom "description|patterns|" pair listing only the enabled formats is
        /// put in front of it. For example, with only WAV and MP3 enabled this gives ImportableFile
        /// + "(" + wav + ";" + mp3 + ")" + "|" + wav + ";" + mp3 + "|" followed by the resource
        /// filter.
        /// </summary>
        private void UpdateFileImportDialogFilter()
        {
            Zalnodor.DataManager.UserSettingEnableFileType fileSettingInfo = _userSettingAccesser.LoadFileSettingInfo();

            string filter = string.Empty;

            // filterCount is only compared with zero, to decide whether a ";" separator is needed
            // and whether the custom pair is emitted at all. Its exact value is never used, so
            // FLAC adding 2 for its two patterns has no effect beyond that.
            int filterCount = 0;
            // The custom pair is built only when some format is off. If all eight are off,
            // filterCount stays 0 and no custom pair is produced either.
            if (!fileSettingInfo.EnableWMA ||
                !fileSettingInfo.EnableMP3 ||
                !fileSettingInfo.EnableWAV ||
                !fileSettingInfo.EnableFLAC ||
                !fileSettingInfo.EnabelM4A ||
                !fileSettingInfo.EnableAVI ||
                !fileSettingInfo.EnableMP4 ||
                !fileSettingInfo.EnableWMV)
            {
                string wavFilter = Zalnodor.Properties.Resources.String_Filter_EXT_WAV;
                string wmaFilter = Zalnodor.Properties.Resources.String_Filter_EXT_WMA;
                string mp3Filter = Zalnodor.Properties.Resources.String_Filter_EXT_MP3;
                string m4aFilter = Zalnodor.Properties.Resources.String_Filter_EXT_M4A;

                // The title and the extension list grow in step. The title carries the patterns in
                // parentheses as readable text, and filterExtension carries the same patterns
                // between "|" separators as the actual match part of the pair.
                string filterTitle = string.Format("{0}(", Zalnodor.Properties.Resources.String_Filter_ImportableFile);
                string filterExtension = "|";

                // Formats are appended in a fixed order: WAV, WMA, MP3, M4A, FLAC/FLA, AVI, MP4,
                // WMV. Each one after the first enabled format is preceded by ";".
                if (fileSettingInfo.EnableWAV)
                {
                    filterTitle += wavFilter;
                    filterExtension += wavFilter;

                    ++filterCount;
                }
                if (fileSettingInfo.EnableWMA)
                {
                    if (0 < filterCount)
                    {
                        filterTitle += ";";
                        filterExtension += ";";
                    }

                    filterTitle += wmaFilter;
                    filterExtension += wmaFilter;

                    ++filterCount;
                }
                if (fileSettingInfo.EnableMP3)
                {
                    if (0 < filterCount)
                    {
                        filterTitle += ";";
                        filterExtension += ";";
                    }

                    filterTitle += mp3Filter;
                    filterExtension += mp3Filter;

                    ++filterCount;
                }
                if (fileSettingInfo.EnabelM4A)
                {
                    if (0 < filterCount)
                    {
                        filterTitle += ";";
                        filterExtension += ";";
                    }

                    filterTitle += m4aFilter;
                    filterExtension += m4aFilter;

                    ++filterCount;
                }
                if (fileSettingInfo.EnableFLAC)
                {
                    if (0 < filterCount)
                    {
                        filterTitle += ";";
                        filterExtension += ";";
                    }

                    // FLAC contributes two patterns joined by ";" because both the FLAC and FLA
                    // extensions are accepted when the FLAC setting is on.
                    string flacFilter = string.Format("{0};{1}", Zalnodor.Properties.Resources.String_Filter_EXT_FLAC, Zalnodor.Properties.Resources.String_Filter_EXT_FLA);

                    filterTitle += flacFilter;
                    filterExtension += flacFilter;

                    filterCount+=2;
                }
                if (fileSettingInfo.EnableAVI)
                {
                    if (0 < filterCount)
                    {
                        filterTitle += ";";
                        filterExtension += ";";
                    }
                    filterTitle += Zalnodor.Properties.Resources.String_Filter_EXT_AVI;
                    filterExtension += Zalnodor.Properties.Resources.String_Filter_EXT_AVI;

                    ++filterCount;
                }
                if (fileSettingInfo.EnableMP4)
                {
                    if (0 < filterCount)
                    {
                        filterTitle += ";";
                        filterExtension += ";";
                    }
                    filterTitle += Zalnodor.Properties.Resources.String_Filter_EXT_MP4;
                    filterExtension += Zalnodor.Properties.Resources.String_Filter_EXT_MP4;

                    ++filterCount;
                }
                if (fileSettingInfo.EnableWMV)
                {
                    if (0 < filterCount)
                    {
                        filterTitle += ";";
                        filterExtension += ";";
                    }
                    filterTitle += Zalnodor.Properties.Resources.String_Filter_EXT_WMV;
                    filterExtension += Zalnodor.Properties.Resources.String_Filter_EXT_WMV;

                    ++filterCount;
                }

                // The closing ")" and the trailing "|" are added only when something was listed.
                // The trailing "|" is what lets the resource filter appended next form the
                // following description|pattern pair.
                if (0 < filterCount)
                {
                    filterTitle += ")";
                    filterExtension += "|";

                    filter = string.Concat(filterTitle, filterExtension);
                }
            }

            filter += Zalnodor.Properties.Resources.String_FileImportFilter;

            openFileImportDialog.Filter = filter;
            openFileImportDialog.FilterIndex = 0;
        }

        /// <summary>
        /// Wraps a single path, such as the folder chosen in the folder-import dialog, into a
        /// one-element array for the array overload.
        /// </summary>
        private int FileImportExecute(string filePath, bool IsDragDrop)
        {
            string[] fileArray = new string[] { filePath };
            return FileImportExecute(fileArray, IsDragDrop);
        }

        /// <summary>
        /// Imports without a target playlist: targetId 0 and a null playlist name are passed
        /// through to MusicFileImportForm.
        /// </summary>
        private int FileImportExecute(string[] filePaths, bool IsDragDrop)
        {
            return this.FileImportExecute(filePaths, IsDragDrop, 0, null);
        }

        /// <summary>
        /// Returns the number of imported files. A null array returns 0 at once, with no dialog, no
        /// refresh and no player panel update.
        /// </summary>
        private int FileImportExecute(string[] filePaths, bool IsDragDrop, uint targetId, string playlistName)
        {
            if (filePaths == null)
            {
                return 0;
            }

            int ret = 0;

            using (MusicFileImportForm musicFileImportForm = new MusicFileImportForm(_dbMaster, IsDragDrop, targetId,
                playlistName, false, Zalnodor.Properties.Resources.String_FileCheckingTitle,
                Zalnodor.Properties.Resources.String_ImportFileChecking,
                Zalnodor.Properties.Resources.String_ImportingFileTitle,
                Zalnodor.Properties.Resources.String_ImportedFileNumber))
            {
                // The import form receives the current file-type mask from settings, so formats
                // disabled in the options are filtered out during the scan as well as in the open
                // dialog.
                musicFileImportForm.SetImportFileMask(_userSettingAccesser.LoadFileSettingFileMask());
                musicFileImportForm.FilePaths = filePaths;

                try
                {
                    musicFileImportForm.ShowDialog();
                }
                catch (System.Exception err)
                {
                    // Any exception escaping the import dialog is logged and reported as
                    // instability, and the main window is closed. The count imported so far is
                    // returned without the snapshot refresh, the analysis progress update or the
                    // player panel update below.
                    WriteExceptionLog("FileImportExecute", err);

                    string messaageTitle;
                    using (StringWriter sw = new StringWriter())
                    {
                        sw.WriteLine(Zalnodor.Properties.Resources.String_Message_SystemIsUnstable);
                        sw.WriteLine(Zalnodor.Properties.Resources.String_Message_ApplicationWillBeTerminated);
                        sw.Flush();
                        messaageTitle = sw.ToString();
                    }
                    MessageBox.Show(messaageTitle
                        , this.ProductName
                        , MessageBoxButtons.OK,
                            MessageBoxIcon.Hand);
                    Close();
                    return musicFileImportForm.ImportedFileNumber;
                }

                // The snapshot is reselected only when at least one file was imported, so a
                // cancelled or empty import leaves the current list untouched.
                ret = musicFileImportForm.ImportedFileNumber;
                if (0 < ret)
                {
                    // Library表示内容を更新
                    _dbMaster.SelectSnapshot(_songSnapshot, _songSelectParams, _songFilterParams);
                    RefreshViewWithoutTargetView();
                }

                // バックグラウンド解析で更新する件数を設定
                int backgroundAnalyzeTargetNumber = musicFileImportForm.ImportedFileNumberWithoutAnalysis;
                // Files imported without analysis raise the background analyzer's maximum progress
                // value. This is done even when the number is zero.
                _backgroundAnalyzeModule.AddMaxProgressValue(backgroundAnalyzeTargetNumber);
            }

            // プレイヤーパネルの表示を更新
            // ライブラリの新規取込みが重複した場合
            // プレイヤーパネルに表示中の音楽データを他の箇所で書き換えた場合
            UpdatePlayerPanelInfoByPropertySetting();

            return ret;
        }

        #endregion MainFrameForm_SelfDefine_Method

        /// <summary>
        /// Initialisation order matters here. _managedPathContext is refreshed before
        /// InitializeFileListViewControl receives it, and the grid columns are rebuilt before the
        /// later calls hide them, name their headers and restore the sorted column.
        /// </summary>
        private void MainFrameForm_Load(object sender, EventArgs e)
        {
            using (Zalnodor.Utility.DebugUtility.AutoTrace())
            {
                this.Text = this.ProductName;

                _managedPathContext.Refresh();

                InitializeSyncPanel();

                InitializeTargetDeviceManager();

                #region FILELIST
                InitializeFileListViewControl(_managedPathContext);

                // 再設定が必要
                filelist.DataGridView.BorderStyle = BorderStyle.FixedSingle;

                {
                    // ファイルリストのDataSourceを再設定

                    DataTable dtSource = new DataTable("tblGrid");

                    // Rebuilds the grid's columns so that bound columns follow the column order of
                    // T_SONG_MASTER. Columns with no DataPropertyName stay in place and get a data
                    // column of the same name in dtSource.
                    IxdavoDataGridView grid = filelist.DataGridView;

                    // Columnの再作成
                    // DataPropertyNameに重複がないかのチェックと、定義されていない列の待避
                    Dictionary<string, DataGridViewColumn> unionColumns = new Dictionary<string, DataGridViewColumn>(StringComparer.InvariantCultureIgnoreCase);
                    List<DataGridViewColumn> unknownColumns = new List<DataGridViewColumn>();
                    // The columns are copied into a separate list first, because the loop removes
                    // bound columns from grid.Columns while it iterates.
                    foreach (DataGridViewColumn column in new List<DataGridViewColumn>(Zalnodor.Utility.CastUtility.Cast<DataGridViewColumn>(grid.Columns)))
                    {
                        if (string.IsNullOrEmpty(column.DataPropertyName))
                        {
                            DataColumn dataColumn = new DataColumn(column.Name, column.ValueType);
                            dtSource.Columns.Add(dataColumn);
                        }
                        else
                        {
                            // The first column seen for a DataPropertyName is kept for reuse.
                            // Later columns with the same name are parked in unknownColumns and
                            // appended after the master columns.
                            if (!unionColumns.ContainsKey(column.DataPropertyName))
                            {
                                unionColumns.Add(column.DataPropertyName, column);
                            }
                            else
                            {
                                unknownColumns.Add(column);
                            }

                            grid.Columns.Remove(column);
                        }

                    }

                    // For each master column a matching DataColumn is added to dtSource. The grid
                    // then gets either the designer column bound to that name, moved to this
                    // position, or a new column whose header and DataPropertyName are the column
                    // name and whose sorting is programmatic, so clicks are handled by the header
                    // handler below.
                    T_SONG_MASTER song = new T_SONG_MASTER();
                    foreach (DataColumn datacolumn in song.Columns)
                    {
                        DataColumn dataColumn = new DataColumn(datacolumn.ColumnName, datacolumn.DataType);
                        dtSource.Columns.Add(dataColumn);

                        if (unionColumns.ContainsKey(dataColumn.ColumnName))
                        {
                            grid.Columns.Add(unionColumns[dataColumn.ColumnName]);
                        }
                        else
                        {
                            int index = grid.Columns.Add(dataColumn.ColumnName, dataColumn.ColumnName);
                            DataGridViewColumn column = grid.Columns[index];
                            column.DataPropertyName = dataColumn.ColumnName;
                            column.SortMode = DataGridViewColumnSortMode.Programmatic;
                        }

                    }
                    // The T_SONG_MASTER instance is only used to read its column schema, so it is
                    // disposed once the loop has copied the names and types.
                    song.Dispose();

                    // Only the duplicate-name columns collected above are appended here, after all
                    // master-order columns.
                    foreach (DataGridViewColumn column in unknownColumns)
                    {
                        // 未知の列は待避したものを復旧
                        grid.Columns.Add(column);
                    }

                    DataColumn dataColumnForImages = new DataColumn("FAVARIT_STAR_IMAGE", typeof(object));
                    dataColumnForImages.DefaultValue = 0;
                    dtSource.Columns.Add(dataColumnForImages);

                    // The grid is bound to the snapshot table and switched to virtual mode, so
                    // cell values come from the CellValueNeeded handler below.
                    filelist.DataGridView.DataSource = _songSnapshot.SnapshotTable;
                    filelist.DataGridView.VirtualMode = true;

                    // Resolves DataSource either as a DataView or as a DataTable, using the
                    // table's DefaultView, so that sorting and filtering done on the view are
                    // reflected in the cells shown.
                    filelist.DataGridView.CellValueNeeded += delegate(object s, DataGridViewCellValueEventArgs ev)
                    {
                        IxdavoDataGridView dgv = (IxdavoDataGridView)s;
                        DataView dv = dgv.DataSource as DataView;

                        DataTable dt = null;
                        if (dv == null)
                        {
                            dt = (DataTable)dgv.DataSource;
                            dv = dt.DefaultView;
                        }
                        else
                        {
                            dt = dv.Table;
                        }

                        // A row past the end of the view, for example RowIndex 10 when the view
                        // holds 10 rows, yields 0 instead of throwing an index exception while the
                        // grid is still catching up with a shrunken snapshot.
                        if (dv.Count <= ev.RowIndex)
                        {
                            ev.Value = 0;
                            return;
                        }

                        // The grid column index is used directly as the table column index. Grid
                        // columns beyond the table's column count yield 0, and values land
                        // correctly only while the two column orders line up.
                        if (dt.Columns.Count <= ev.ColumnIndex)
                        {
                            ev.Value = 0;
                            return;
                        }

                        ev.Value = dv[ev.RowIndex][ev.ColumnIndex];

                    };
                    
                    // Clicking a header sorts by that column. An ascending glyph flips to
                    // descending and any other state becomes ascending. PLAY_STATUS_IMAGE always
                    // gets no glyph, so it is always sorted descending, because the direction
                    // passed to Sort depends only on the glyph being Ascending.
                    DataGridViewCellMouseEventHandler sortOrder = delegate(object s, DataGridViewCellMouseEventArgs arg)
                    {
                        try
                        {
                            IxdavoDataGridView liststView = (IxdavoDataGridView)s;

                            // Clicks on the row-header column report a negative column index and
                            // are ignored.
                            if (arg.ColumnIndex < 0)
                            {
                                return;
                            }

                            // The column is looked up in the grid captured from
                            // filelist.DataGridView, which is the same control that raises this
                            // event.
                            DataGridViewColumn col = grid.Columns[arg.ColumnIndex];

                            // ソート不可の場合は何もしない
                            if (col.SortMode == DataGridViewColumnSortMode.NotSortable)
                            {
                                return;
                            }

                            if (col.Name == "PLAY_STATUS_IMAGE")
                            {
                                col.HeaderCell.SortGlyphDirection = SortOrder.None;
                            }
                            else if (col.HeaderCell.SortGlyphDirection == SortOrder.Ascending)
                            {
                                col.HeaderCell.SortGlyphDirection = SortOrder.Descending;
                            }
                            else
                            {
                                // 新規 または 降順の場合は昇順にする。
                                col.HeaderCell.SortGlyphDirection = SortOrder.Ascending;
                            }

                            // Glyphs on all other columns are cleared, so that at most one header
                            // shows a sort arrow.
                            foreach (DataGridViewColumn column in liststView.Columns)
                            {
                                if (column != col)
                                {
                                    column.HeaderCell.SortGlyphDirection = SortOrder.None;
                                }
                            }

                            liststView.Sort(col,
                                col.HeaderCell.SortGlyphDirection == SortOrder.Ascending ?
                                ListSortDirection.Ascending : ListSortDirection.Descending);

                            liststView.Invalidate();
                        }
                        catch (Exception err)
                        {
                            // Sorting failures are logged and shown as a generic error rather than
                            // propagating out of the mouse event.
                            ExceptionLog.Write(err, "Column Header Click");
                            MsgBoxUtility.ErrorAlert(Properties.Resources.String_Message_ErrorHasOccurred);
                        }

                    };
                    grid.ColumnHeaderMouseClick += sortOrder;

                }

                SetAllColumnUnvisible();

                SetFileListViewColumnHeaderName();

                SetSortedColumnToFileList();

                #endregion FILELIST

                // アーティストリストビューとアルバムリストビューの列表示幅情報を反映
                StartupPlayerPanelInfoDisplay();

                // TargetView にフォーカスを置く
                libraryTargetTreeView.Focus();

                SetStartupWindowPosition();

                // スライダーの初期化
                playerPanel.Volume.Initialize();

                InitilaizeIdleProcess();
            }
        }

        /// <summary>
        /// Runs once the window is visible. The splash screen is closed and the window activated
        /// before the COM check, and the library-update message is posted so that it is handled
        /// after startup processing.
        /// </summary>
        private void MainFrameForm_Shown(object sender, EventArgs e)
        {
            using (Zalnodor.Utility.DebugUtility.AutoTrace())
            {
                SplashScreenClose();
                Activate();

                CheckCOMCompornentExist();

                //フレームワーク終了後にライブラリ情報を更新する。
                PostMessageForUpdateLibrary();

                // The background analyzer starts enabled only when the saved background-analysis
                // setting is nonzero. The pinpoint analyzer always starts with false.
                _backgroundAnalyzeModule.Start(_userSettingAccesser.LoadBackgroundAnalysisSetting() != 0);
                _pinpointAnalyzeModule.Start(false);

                UpdateCreatePlaylistMenuEnabled();

                // When the database import left a non-empty list of deleted playlists, the result
                // dialog is shown once. The list is then cleared and set to null, so later Shown
                // events skip it.
                if (this._deletePlaylistByImportedSOLBETOR2DB != null
                     && this._deletePlaylistByImportedSOLBETOR2DB.Count > 0)
                {
                    using (ImportedDatabaseResultForm form
                           = new ImportedDatabaseResultForm(
                                   this._deletePlaylistByImportedSOLBETOR2DB,
                                   this.imgaeList_LibraryTargetView))
                    {
                        form.ShowDialog();
                    }
                    this._deletePlaylistByImportedSOLBETOR2DB.Clear();
                    this._deletePlaylistByImportedSOLBETOR2DB = null;
                }
            }
        }

        /// <summary>
        /// While synchronisation is running, closing triggers the abort handler and cancels this
        /// close, so the user has to close the window again once the sync has stopped.
        /// </summary>
        private void MainFrameForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // 同期処理中の場合は終了出来ない
            if (IsSynchronousProcessing)
            {
                syncAbortButton_Click(this, System.EventArgs.Empty);
                e.Cancel = true;
            }
            else
            {
                // Removing this form as a message filter stops it seeing application messages
                // while it shuts down.
                Application.RemoveMessageFilter(this);

                // ロード中に変更してフォームを終了
                Cursor cur = Cursor;
                // The wait cursor is shown only while the two analysis modules stop, then the
                // previous cursor is restored before the remaining steps.
                Cursor = Cursors.WaitCursor;

                _backgroundAnalyzeModule.Stop();
                _pinpointAnalyzeModule.Stop();

                Cursor = cur;

                FinalizeDiplayItemInfo();

                // The window position is saved, and the player finalised, before
                // _userSettingAccesser.Save(), so that both are included in the saved settings.
                SetWindowPosition();
                FinalizeMusicPlayer();

                _userSettingAccesser.Save();

            }

            // The player is disposed only when the close was not cancelled, either here or by
            // another FormClosing handler that set Cancel before this one.
            if (!e.Cancel && _musicPlayer != null)
            {
                _musicPlayer.Dispose();
            }
        }

        /// <summary>
        /// Exceptions from closing the database are swallowed so that shutdown always completes.
        /// </summary>
        private void MainFrameForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                _dbMaster.CloseDatabase();
            }
            catch (Exception)
            {
            }
        }

        private void MainFrameForm_Resize(object sender, EventArgs e)
        { 
            CheckSplitContainerSizeAfterFormSized();
        }

        /// <summary>
        /// Location and size are recorded only in the Normal state, so maximised or minimised
        /// bounds never overwrite the last restorable window size.
        /// </summary>
        private void MainFrameForm_ResizeEnd(object sender, EventArgs e)
        {
            //最大化のときと最小化のとき以外は位置情報を保持する
            if (WindowState == FormWindowState.Normal)
            {
                _lastLocation = Location;
                _lastSize = Size;
            }
        }

        private void mainMenu_FileMenu_FileImport_Click(object sender, EventArgs e)
        {
            BackgroundAnalyzeSuspend();
            backgroundFP.Suspend();

            // The filter is rebuilt on every open so that format changes made in the option dialog
            // take effect immediately.
            UpdateFileImportDialogFilter();

            // Clearing FileName stops the previous selection from being offered again. FileNames
            // can hold several files, all of which are imported in one run.
            openFileImportDialog.FileName = string.Empty;
            if (openFileImportDialog.ShowDialog().Equals(DialogResult.OK))
            {
                string[] filePaths = openFileImportDialog.FileNames;

                FileImportExecute(filePaths, false);
                this.Refresh();
            }

            if (backgroundFP.IsSuspended)
            {
                backgroundFP.Resume();
                return;
            }
            BackgroundAnalyzeResume();
        }

        private void mainMenu_FileMenu_FolderImport_Click(object sender, EventArgs e)
        {
            BackgroundAnalyzeSuspend();
            backgroundFP.Suspend();

            if (folderImportBrowserDialog.ShowDialog().Equals(DialogResult.OK))
            {
                // Only the one selected folder path is passed on, and MusicFileImportForm handles
                // what lies inside it.
                string filePath = folderImportBrowserDialog.SelectedPath;
                FileImportExecute(filePath, false);
                this.Refresh();
            }

            if (backgroundFP.IsSuspended)
            {
                backgroundFP.Resume();
                return;
            }
            BackgroundAnalyzeResume();
        }

        private void mainMenu_FileMenu_NewPlaylist_Click(object sender, EventArgs e)
        {
            // The menu item that was clicked selects the kind: the video item in the tree's
            // context menu creates a video playlist, and any other sender creates a song playlist.
            if (sender == this.libraryTargetContextMenu_NewVideoPlaylist)
            {
                CreateNewStaticPlaylist(PlaylistContentsKind.Video);
            }
            else
            {
                CreateNewStaticPlaylist(PlaylistContentsKind.Song);
            }
        }

        private void mainMenu_FileMenu_AutoPlaylist_Click(object sender, EventArgs e)
        {
            // The auto-playlist needs a selected tree node with a nonzero target ID. Otherwise
            // nothing happens.
            IxdavoLibraryTargetTreeNode currentNode = libraryTargetTreeView.GetSelectedNode();
            if (currentNode == null)
            {
                return;
            }

            uint targetId = currentNode.TargetID;
            if (targetId <= 0)
            {
                return;
            }

            try
            {
                // 2002 is the attribute kind under which the smart-playlist rule and its
                // auto-update flag are stored, and the same value is used for both SetPlaylistAtt
                // calls.
                const int autoPlaylistSettingKind = 2002;

                SmartPlaylistProperty setting = new SmartPlaylistProperty();
                using (SmartPlaylistForm dlg = new SmartPlaylistForm(AutoplaylistEditMode.New, setting))
                {
                    // autocompletecombobox用のデータを設定する為にイベントハンドラをセット
                    dlg.AutoCompleteDataRequested += new SmartPlaylistAutoCompleteDataRequestEventHandler(SmartPlaylist_AutoCompleteDataRequested);

                    // プレイリストタイプをしていてOKで戻ってきた場合処理継続
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        // isAutoUpdate is stored as 1 or 0 alongside the rule text that
                        // SmartPlaylistFunction.ToString produces from the dialog's settings.
                        int isAutoUpdate = setting.AutoUpdate ? 1 : 0;
                        string strAutoPlaylistFunc = SmartPlaylistFunction.ToString(setting);

                        // CreateNewPlylist returns the name actually created, which is used for
                        // all later lookups. An empty result means no playlist was made and the
                        // rest is skipped.
                        string playlistName = CreateNewPlylist(targetId, TreeViewPlaylistIcon.AutoPlaylist, dlg.PlaylistName, PlaylistContentsKind.Song);
                        if (!string.IsNullOrEmpty(playlistName))
                        {
                            string playlistId = _dbMaster.GetPlaylistID(targetId, playlistName);
                            // For a playlist that does not update automatically, the rule is first
                            // stored with flag 1 and the filtered view is built from it. The
                            // SONG_IDs in the view's current order are then saved as fixed
                            // contents, and the final SetPlaylistAtt overwrites the flag with 0.
                            if (!setting.AutoUpdate)
                            {
                                // オートプレイリスト設定時はチェック時点のソート順を保持するので表示順を取得
                                _dbMaster.SetPlaylistAtt(
                                    targetId,
                                    playlistId,
                                    autoPlaylistSettingKind,
                                    1, new int[] { 1 }, new string[] { strAutoPlaylistFunc });
                                List<string> displaysongIDList = new List<string>();
                                using (DataView displayDataView = _dbMaster.CreateCustomFilteredView(targetId, playlistName, null, null))
                                {
                                    for (int index = 0; index < displayDataView.Count; ++index)
                                    {
                                        displaysongIDList.Add((string)displayDataView[index][FieldNames.SONG_ID]);
                                    }
                                }
                                _dbMaster.ReplacePlaylistSong(targetId, playlistName, displaysongIDList);
                            }
                            else
                            {
                                // An auto-updating playlist stores no fixed songs, so its song
                                // list is replaced with an empty one.
                                _dbMaster.ReplacePlaylistSong(targetId, playlistName, new string[] { });
                            }
                            _dbMaster.SetPlaylistAtt(
                                targetId,
                                playlistId,
                                autoPlaylistSettingKind,
                                1, new int[] { isAutoUpdate }, new string[] { strAutoPlaylistFunc });

                            RefreshTargetPlaylist(targetId, playlistName);

                            UpdateTargetFreeSpace();
                        }
                    }
                }
            }
            catch (Exception err)
            {
                // Errors are shown with the exception's own message and are not logged.
                MessageBox.Show(err.Message
                           , this.ProductName
                           , MessageBoxButtons.OK,
                           MessageBoxIcon.Hand);
            }
        }
        private void mainMenu_FileMenu_NewVideoPlaylist_Click(object sender, EventArgs e)
        {
            CreateNewStaticPlaylist(PlaylistContentsKind.Video);
        }

        private void CreateNewStaticPlaylist(PlaylistContentsKind kind)
        {
            // Creates a song or video playlist on the selected node's target, using the matching
            // default name. The tree icon is Playlist for both kinds, and target ID 0 does
            // nothing.
            IxdavoLibraryTargetTreeNode currentNode = libraryTargetTreeView.GetSelectedNode();
            uint targetId = currentNode.TargetID;
            if (targetId > 0)
            {
                string newname = Zalnodor.Properties.Resources.String_NewPlaylistName;
                TreeViewPlaylistIcon icon = TreeViewPlaylistIcon.Playlist;
                if (kind == PlaylistContentsKind.Video)
                {
                    newname = Zalnodor.Properties.Resources.String_NewVideoPlaylistName;
                }
                string playlistName = CreateNewPlylist(targetId, icon, newname, kind);
                if (!string.IsNullOrEmpty(playlistName))
                {
                    RefreshTargetPlaylist(targetId, playlistName);
                }
            }
        }

        private void mainMenu_FileMenu_ImportPlaylist_Click(object sender, EventArgs e)
        {
            // Only background analysis is suspended around this dialog. backgroundFP is not
            // touched here.
            BackgroundAnalyzeSuspend();

            playlistImportFileDialog.Title = Zalnodor.Properties.Resources.String_ImportPlaylist;
            playlistImportFileDialog.Filter = Zalnodor.Properties.Resources.String_ImportPlaylistFilter;
            playlistImportFileDialog.FilterIndex = 1;
            playlistImportFileDialog.FileName = string.Empty;
            if (playlistImportFileDialog.ShowDialog().Equals(DialogResult.OK))
            {
                string filename = playlistImportFileDialog.FileName;
                // The playlist is imported into the target device currently selected in
                // _songSelectParams. A device ID of 0 skips the import without a message.
                uint targetdeviceId = _songSelectParams.TargetDevice;
                if (targetdeviceId > 0)
                {
                    ImportPlaylist(targetdeviceId, filename);
                }
            }

            BackgroundAnalyzeResume();
        }

        private void mainMenu_FileMenu_Exit_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void mainMenu_EditMenu_Copy_Click(object sender, EventArgs e)
        {
            // Focus decides what is copied, checked in this order: tracks when the grid has focus,
            // then the playlist when the tree has focus, then artist or album names when one of
            // the list boxes has focus.
            bool videoFlag = nodeIsVideo(_selectedTargetNode);

            // リストビュー側にフォーカスしていればトラックのコピー
            if (filelist.DataGridView.Focused)
            {
                CopyMusicInfo(videoFlag);
            }
            // プレイリスト側にフォーカスしていればプレイリストのコピー
            else if (libraryTargetTreeView.Focused)
            {
                CopyTargetPlaylistInfo(videoFlag);
            }
            // ArtistListBoxかAlbumListBoxにフォーカスしていればアーティスト名かアルバム名のコピー
            else if (filelist.ArtistListBox.Focused || filelist.AlbumListBox.Focused)
            {
                //選択が無い場合は何もしない
                ListBox targetListBox = filelist.ArtistListBox.Focused ? filelist.ArtistListBox : filelist.AlbumListBox;
                string listTypeName = filelist.ArtistListBox.Focused ? DragDropDataFormats.ArtistName : DragDropDataFormats.AlbumName;
                // All選択時は名前空欄扱いなのでコピーしない
                if ((0 < targetListBox.SelectedIndices.Count) && !targetListBox.SelectedIndices.Contains(0))
                {
                    string[] itemArray = new string[targetListBox.SelectedIndices.Count];
                    for (int idx = 0; idx < itemArray.Length; ++idx)
                    {
                        int lstSelectedIdx = targetListBox.SelectedIndices[idx];
                        itemArray[idx] = targetListBox.Items[lstSelectedIdx].ToString();
                    }
                    CopyArtistOrAlbumInfo(
                        listTypeName,
                        _songSelectParams.TargetDevice,
                        _songSelectParams.PlaylistName,
                        videoFlag,
                        itemArray);
                }
            }
        }

        private void mainMenu_EditMenu_Paste_Click(object sender, EventArgs e)
        {
            // プレイリスト側またはリスト側にフォーカスしている場合はプレイリストに貼り付け
            if (libraryTargetTreeView.Focused || filelist.DataGridView.Focused)
            {
                // Pasting reuses the drop logic: the clipboard data is dropped onto the selected
                // tree node, and the snapshot is then reselected so that the list shows the new
                // contents.
                DropToLibraryTargetView(libraryTargetTreeView.GetSelectedNode(),
                                        Clipboard.GetDataObject(),
                                        true);

                _dbMaster.SelectSnapshot(_songSnapshot, _songSelectParams, _songFilterParams);
                RefreshViewWithoutTargetView();
            }
        }

        private void mainMenu_EditMenu_Property_Click(object sender, EventArgs e)
        {
            // プレイリスト側にフォーカスしていればプレイリストのプロパティ
            if(libraryTargetTreeView.Focused)
            {
                LibraryTargetContextMenu_Property_Click(sender, e);
            }
            else
            {
                // ファイルリスト側にフォーカスしていれば楽曲のプロパティ
                // ArtistListBoxかAlbumListBoxにフォーカスしていればファイルリスト画面のアーティスト／アルバム選択状態に依存しないように全曲選択としてから反映
                if (filelist.ArtistListBox.Focused || filelist.AlbumListBox.Focused)
                {
                    // Selecting every row first makes the song property dialog cover the whole
                    // displayed list, regardless of the artist or album selection.
                    filelist.DataGridView.SelectAll();
                }
                fileListContext_Property_Click(sender, System.EventArgs.Empty);
            }
        }

        private void mainMenu_EditMenu_Delete_Click(object sender, EventArgs e)
        {
            if (filelist.DataGridView.Focused)
            {
                DeleteSelectedSongInfo();
            }
            else if (libraryTargetTreeView.Focused)
            {
                LibraryTargetContextMenu_Delete_Click(sender, e);
            }
        }

        private void mainMenu_EditMenu_SelectAll_Click(object sender, EventArgs e)
        {
            // A focused search box gets a text select-all. Otherwise the list boxes or the grid
            // are used, but only when IsSelectAllMenuAvailable is true.
            if (searchPanel.SearchText.Focused)
            {
                searchPanel.SearchText.SelectAll();
                return;
            }

            if (this.IsSelectAllMenuAvailable)
            {
                if (this.filelist.ArtistListBox.Focused)
                {
                    this.filelist.ArtistListBox.SelectAll();
                    return;
                }

                if (this.filelist.AlbumListBox.Focused)
                {
                    this.filelist.AlbumListBox.SelectAll();
                    return;
                }

                // When neither list box has focus, the grid is focused before selecting all, so
                // that later Edit commands, which route by focus, act on the selected rows.
                this.filelist.DataGridView.Focus();
                this.filelist.DataGridView.SelectAll();
            }
        }

        private void mainMenu_PlayMenu_Play_Click(object sender, EventArgs e)
        {
            // The menu shares the play/pause button logic, and null is passed as the mouse event
            // arguments.
            playerPanel_ButtonPlayPause_MouseUp(this, null);
        }

        private void mainMenu_PlayMenu_IntroSkipPlay_Click(object sender, EventArgs e)
        {
            if (!playerPanel.ButtonZapPlaybackChange.Checked)
            {
                playerPanel.ButtonZapPlaybackChange.Checked = true;
            }
            else
            {
                playerPanel.ButtonZapPlaybackChange.Checked = false;
            }
        }

        private void mainMenu_PlayMenu_Next_Click(object sender, EventArgs e)
        {
            // The menu item is passed as the sender so that the shared handler can tell a menu
            // call from a button click.
            playerPanel_ButtonForward_Click(mainMenu_PlayMenu_Next, EventArgs.Empty);
        }

        private void mainMenu_PlayMenu_Previou_Click(object sender, EventArgs e)
        {
            playerPanel_ButtonBackward_Click(mainMenu_PlayMenu_Previous, EventArgs.Empty);
        }

        private void mainMenu_PlayMenu_VolumeUp_Click(object sender, EventArgs e)
        {
            // Volume steps up by 5 and is capped at 100. For example, 90 becomes 95, while 95 and
            // 97 both become 100.
            if (playerPanel.Volume.NowVolumeValue <= 95)
            {
                playerPanel.Volume.NowVolumeValue = playerPanel.Volume.NowVolumeValue + 5;
            }
            else
            { 
                playerPanel.Volume.NowVolumeValue = 100;
            }
        }

        private void mainMenu_PlayMenu_VolumeDown_Click(object sender, EventArgs e)
        {
            // Volume steps down by 5 and stops at 0. For example, 6 becomes 1, while 5 and 3 both
            // become 0.
            if (playerPanel.Volume.NowVolumeValue > 5)
            {
                playerPanel.Volume.NowVolumeValue = playerPanel.Volume.NowVolumeValue - 5;
            }
            else
            {
                playerPanel.Volume.NowVolumeValue = 0;
            }
        }

        private void mainMenu_PlayMenu_VolumeMute_Click(object sender, EventArgs e)
        {
            playerPanel.Volume.VolumeMute = !playerPanel.Volume.VolumeMute;
        }

        /// <summary>
        /// Updates the Play menu each time it opens. During synchronisation the whole menu is
        /// disabled; otherwise the Play item reads Pause while playing or intro-skip playing, and
        /// the check marks mirror the intro-skip button and the mute state.
        /// </summary>
        private void mainMenu_PlayMenu_DropDownOpening(object sender, EventArgs e)
        {
            if (IsSynchronousProcessing)
            {
                this.PlayMenuEnabledForSynchronousProcessing(false);
            }
            else
            {
                this.PlayMenuEnabledForSynchronousProcessing(true);
                UpdatePlaybackButtonEnabled();

                if (_musicPlayer.PlayState == PlayState.Playing ||
                _musicPlayer.PlayState == PlayState.ZapPlaying)
                {
                    mainMenu_PlayMenu_Play.Text = Zalnodor.Properties.Resources.String_PlayMenu_Pause; // Pause
                }
                else
                {
                    mainMenu_PlayMenu_Play.Text = Zalnodor.Properties.Resources.String_PlayMenu_Play; // Play
                }

                if (playerPanel.ButtonZapPlaybackChange.Checked)
                {
                    mainMenu_PlayMenu_IntroSkipPlay.Checked = true;	// チェック
                }
                else
                {
                    mainMenu_PlayMenu_IntroSkipPlay.Checked = false;	// チェックを外す。
                }

                if (playerPanel.Volume.VolumeMute)
                {
                    mainMenu_PlayMenu_VolumeMute.Checked = true;	// チェック
                }
                else
                {
                    mainMenu_PlayMenu_VolumeMute.Checked = false;	// チェックを外す。
                }
            }
        }

        /// <summary>
        /// ライブラリファイル一覧表示のエンターキー押下時の単曲再生処理
        /// </summary>
        private void PlaybackByEnterKey()
        {
            // SelectedRows is not assumed to be in row order, so the smallest selected index is
            // searched for. For example, with rows 7, 3 and 5 selected, playback starts at row 3.
            if (filelist.DataGridView.SelectedRows.Count <= 0)
            {
                return;
            }
            int selectLowerIndex = filelist.DataGridView.SelectedRows[0].Index;
            foreach (DataGridViewRow temprow in filelist.DataGridView.SelectedRows)
            {
                if (selectLowerIndex > temprow.Index)
                {
                    selectLowerIndex = temprow.Index;
                }
            }
            PlaybackStartByIndex(selectLowerIndex);
        }

        private void mainMenu_ToolMenu_UpdateLibrary_Click(object sender, EventArgs e)
        {
            // オンライン購入機能のDB更新完了後の呼び出しでない場合
            if (sender is OptionSettingForm == false)
            {
                BackgroundAnalyzeSuspend();
                backgroundFP.Suspend();
            }

            // ライブラリ立ち上げ時のフォルダ取込みページでスキャンフォルダ項目を手動変更している場合は
            // そこで指定したフォルダパスを使用する
            // それ以外の場合は監視フォルダを使用する
            IList<string> scanFolderList = this._dbMaster.ReadWatchFolders();
            if (e is MainFrameForm.HDDScan)
            {
                List<string> startupStateFolderList = new List<string>();
                foreach (ConfirmStartupFileImportForm.ScanPathInfo item in ConfirmStartupFileImportForm.GetScanPath())
                {
                    startupStateFolderList.Add(item.FolderPath);
                }
                scanFolderList = startupStateFolderList;
            }
            else if (e is OptionSettingForm.UpdateLibraryEventArgs)
            {
                OptionSettingForm.UpdateLibraryEventArgs evtArgs = (OptionSettingForm.UpdateLibraryEventArgs)e;
                scanFolderList = evtArgs.WatchFolders;
            }
 
            // An empty folder list shows the "watched folder is not set" message instead of
            // running an update.
            if (scanFolderList.Count > 0)
            {
                string[] filePaths = new string[scanFolderList.Count];
                int index = 0;
                foreach (string fp in scanFolderList)
                {
                    filePaths[index] = fp;
                    ++index;
                }

                // ライブラリ更新時は監視フォルダの指定パスが不正であっても起動できる
                using (MusicFileImportForm musicFileImportForm = new MusicFileImportForm(_dbMaster, false, 0, null, true,
                Zalnodor.Properties.Resources.String_FileCheckingTitle, Zalnodor.Properties.Resources.String_UpdatingFileChecking,
                Zalnodor.Properties.Resources.String_UpdatingFileTitle, Zalnodor.Properties.Resources.String_UpdatedFileNumber))
                {
                    musicFileImportForm.SetImportFileMask(_userSettingAccesser.LoadFileSettingFileMask());
                    musicFileImportForm.FilePaths = filePaths;
                    try
                    {
                        musicFileImportForm.ShowDialog();
                    }
                    catch (System.Exception err)
                    {
                        // As in FileImportExecute, a failure logs the error, warns the user and
                        // closes the window. The early return also skips the resume steps at the
                        // end.
                        WriteExceptionLog("UpdateLibrary", err);

                        string messaageTitle;
                        using (StringWriter sw = new StringWriter())
                        {
                            sw.WriteLine(Zalnodor.Properties.Resources.String_Message_SystemIsUnstable);
                            sw.WriteLine(Zalnodor.Properties.Resources.String_Message_ApplicationWillBeTerminated);
                            sw.Flush();
                            messaageTitle = sw.ToString();
                        }
                        MessageBox.Show(messaageTitle
                            , this.ProductName
                            , MessageBoxButtons.OK,
                                MessageBoxIcon.Hand);
                        Close();
                        return;
                    }

                    if (0 < musicFileImportForm.ImportedFileNumber)
                    {
                        // Library表示内容を更新
                        _dbMaster.SelectSnapshot(_songSnapshot, _songSelectParams, _songFilterParams);
                        RefreshViewWithoutTargetView();
                    }

                    // Files updated without analysis raise the background analyzer's maximum
                    // progress value, as they do after an import.
                    int backgroundAnalyzeTargetNumber = musicFileImportForm.ImportedFileNumberWithoutAnalysis;
                    _backgroundAnalyzeModule.AddMaxProgressValue(backgroundAnalyzeTargetNumber);
                }
                // プレイヤーパネルの表示を更新
                // ライブラリの新規取込みが重複した場合
                // プレイヤーパネルに表示中の音楽データを他の箇所で書き換えた場合
                UpdatePlayerPanelInfoByPropertySetting();
            }
            else
            {
                MessageBox.Show(Zalnodor.Properties.Resources.String_WatchedFolderIsNotSet
                    , this.ProductName
                    , MessageBoxButtons.OK,
                        MessageBoxIcon.Hand);
            }


            // オンライン購入機能のDB更新完了後の呼び出しでない場合
            if (sender is OptionSettingForm == false)
            {
                if (backgroundFP.IsSuspended)
                {
                    backgroundFP.Resume();
                    return;
                }
                BackgroundAnalyzeResume();
            }
        }
        private void mainMenu_ToolMenu_OptionSetting_Click(object sender, EventArgs e)
        {
            BackgroundAnalyzeSuspend();
            backgroundFP.Suspend();

            // The dialog receives mainMenu_ToolMenu_UpdateLibrary_Click so it can trigger a
            // library update itself, with the dialog as the sender.
            using (OptionSettingForm dlg = new OptionSettingForm(_dbMaster, _userSettingAccesser, filelist.DataGridView, mainMenu_ToolMenu_UpdateLibrary_Click))
            {
                // In a video node the dialog is switched to its video browse mode before being
                // shown.
                if (nodeIsVideo(_selectedTargetNode))
                {
                    dlg.SetupVideoBrowseMode();
                }

                bool bSettingChanged = false;
                // Settings are saved and column visibility refreshed only after OK. A cancelled
                // dialog leaves both as they were.
                if (dlg.ShowDialog().Equals(DialogResult.OK))
                {
                    bSettingChanged = true;
                }

                // [DBの都合で発生した制限事項]
                // 新規取込み監視フォルダ設定を"取り込む"として使用フォルダを監視フォルダ以外に変更した場合
                // 何らかの理由でプログラム終了した場合後始末処理が正常に動作せず正しく使用フォルダが変更されないことがある
                // この問題を避けるために、オプション設定ダイアログを閉じる前に詳細設定タブのDB更新完了後に
                // DB操作をしたので閉じた後にもUserSettingの"Setting.xml"保存する必要がある
                if (bSettingChanged)
                {
                    _userSettingAccesser.Save();

                    UpdateFileListColumVisible();
                }

                // Artist and album deletion is checked whether or not OK was pressed, so a
                // deletion made inside the dialog is always reflected in the list.
                if (dlg.IsDeleteArtistAlbumInfo)
                {
                    // artist、albumの情報が削除されていたらそれを反映させる
                    _dbMaster.SelectSnapshot(_songSnapshot, _songSelectParams, _songFilterParams);
                    RefreshViewWithoutTargetView();
                }
            }

            if (backgroundFP.IsSuspended)
            {
                backgroundFP.Resume();
                return;
            }
            BackgroundAnalyzeResume();
        }

    }
}
