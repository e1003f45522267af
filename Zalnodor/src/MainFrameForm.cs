/*
 * Connects two song-analysis engines, a background one and a pinpoint one, to the file list and
 * player panel of the main form. InitializeBackgroundAnalizeModule builds both engines over the
 * master database and subscribes to their events. Those events then drive the analysis file-name
 * label, the progress bar, the per-row analysis status in the grid and, for the song currently
 * loaded, the player panel and zap playback. Grid refreshes after each finished file are throttled
 * by a one-second timer. The suspend, resume and stop helpers gate the background engine by the
 * stored analysis setting. Small helpers read zap values from the song attribute table through
 * escaped filter expressions.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Threading;
using Zalnodor.AppControls;
using Zalnodor.Controls;
using Zalnodor.Music.Analyze;
using Zalnodor.Music.Database;
using Zalnodor.Music.File;
using Zalnodor.Music.Player;
using Zalnodor.Music.Types;
using Zalnodor.Properties;
using Zalnodor.Utility;
using Zalnodor.Common;
using Zalnodor.Lasso;
using Zalnodor.DataManager;

namespace Zalnodor
{
    public partial class MainFrameForm : Form, IMessageFilter
    {
        #region フィールド・定数
        private const string _bataVersionString = "";
        private const int C_DELETE_PROGRESS_ITEM_MIN_COUNT = 10;
        private const string C_RegisterdProductForDevice = "SOLBETOR-VX4";

        /// <summary>
        /// Both engines stay null until InitializeBackgroundAnalizeModule runs. Suspend, resume and
        /// stop test only the background engine for null, because the two engines are always
        /// created together.
        /// </summary>
        private BackgroundAnalyze _backgroundAnalyzeModule = null;
        private PinpointAnalyze _pinpointAnalyzeModule = null;
        /// <summary>
        /// Backing field for the tmRefreshBGAnalyze property, which creates the timer on first use.
        /// Read the timer through the property rather than this field.
        /// </summary>
        private System.Windows.Forms.Timer _tmRefreshBGAnalyze = null;

        private System.ComponentModel.IContainer components = null;

        #region メインメニュー

        private MenuStrip mainMenu;

        #region ファイル
        private ToolStripMenuItem mainMenu_FileMenu;
        private ToolStripMenuItem mainMenu_FileMenu_FileImport;
        private ToolStripMenuItem mainMenu_FileMenu_FolderImport;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem mainMenu_FileMenu_NewPlaylist;
        private ToolStripMenuItem mainMenu_FileMenu_AutoPlaylist;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItem mainMenu_FileMenu_Exit;
        #endregion

        #region 編集
        private ToolStripMenuItem mainMenu_EditMenu;
        private ToolStripMenuItem mainMenu_EditMenu_Copy;
        private ToolStripMenuItem mainMenu_EditMenu_Paste;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripMenuItem mainMenu_EditMenu_Property;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripMenuItem mainMenu_EditMenu_Delete;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripMenuItem mainMenu_EditMenu_SelectAll;
        #endregion

        #region ツール
        private ToolStripMenuItem mainMenu_ToolMenu;
        private ToolStripMenuItem mainMenu_ToolMenu_UpdateLibrary;
        private ToolStripSeparator toolStripSeparator7;
        private ToolStripMenuItem mainMenu_ToolMenu_OptionSetting;
        #endregion

        #region ヘルプ
        private ToolStripMenuItem mainMenu_HelpMenu;
        private ToolStripMenuItem mainMenu_HelpMenu_Help;
        private ToolStripSeparator toolStripSeparator8;
        private ToolStripMenuItem mainMenu_HelpMenu_UpdateInfomation;
        private ToolStripSeparator toolStripSeparator9;
        private ToolStripMenuItem mainMenu_HelpMenu_Version;
        #endregion

        #endregion

        #region ツールバー

        private ToolStrip toolBar;

        private IxdavoToolStripButton toolBar_FileImport;

        private IxdavoToolStripButton toolBar_FolderImport;

        private IxdavoToolStripButton toolBar_NewPlaylist;

        private IxdavoToolStripButton toolBar_AutoPlaylist;

        private IxdavoToolStripButton toolBar_OptionSetting;

        private IxdavoToolStripButton toolBar_Help;

        #endregion

        private IxdavoSplitContainerNF splitContainer_MainFrame;

        private Panel panel_Library;

        private OpenFileDialog openFileImportDialog;

        private FolderBrowserDialog folderImportBrowserDialog;

        private ContextMenuStrip fileListContext;
        private ToolStripMenuItem fileListContext_Property;
        private ToolStripSeparator toolStripSeparator12;
        private ToolStripMenuItem fileListContext_Delete;
        private ToolStripSeparator toolStripSeparator13;
        private ImageList dragImageList;
        private SaveFileDialog playlistExportFileDialog;
        private ToolTip toolTipMainFrame;
        private ToolStripMenuItem fileListContext_AnalyzeRequest;
        private ContextMenuStrip contextMenu_ClimaxTime;
        private ToolStripMenuItem contextMenu_ClimaxTime_Undo;
        private System.Windows.Forms.Timer timerFileListSelect;
        private ContextMenuStrip contextMenu_IntroSkipTime;
        private ToolStripMenuItem contextMenu_IntroSkipTime_Undo;
        private Panel panelUpper;
        private IxdavoToolStripButton toolBar_Property;
        private IxdavoToolStripButton toolBar_LibraryUpdate;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem webSearchAmazonToolStripMenuItem;
        private ToolStripMenuItem webSearchWikipediaToolStripMenuItem;
        private TableLayoutPanel tableLayoutPanelToolBar;

        private ContextMenuStrip contextMenuSearchType;
        private ToolStripMenuItem searchBar_Condition_All;
        private ToolStripMenuItem searchBar_Condition_Title;
        private ToolStripMenuItem searchBar_Condition_Artist;
        private ToolStripMenuItem searchBar_Condition_Album;
        private ToolStripMenuItem searchBar_Condition_Genre;
        private ToolStripMenuItem searchBar_Condition_Year;
        private ToolStripMenuItem searchBar_Condition_Favorite;
        private ToolStripMenuItem fileListContext_Favarite;
        private ToolStripMenuItem fileListContext_Favarite_None;
        private IxdavoToolStripFavariteMenuItem fileListContext_Favarite_1;
        private IxdavoToolStripFavariteMenuItem fileListContext_Favarite_2;
        private IxdavoToolStripFavariteMenuItem fileListContext_Favarite_3;
        private IxdavoToolStripFavariteMenuItem fileListContext_Favarite_4;
        private IxdavoToolStripFavariteMenuItem fileListContext_Favarite_5;
        private ToolStripMenuItem contextMenuDisplayItem_Album;
        private ToolStripMenuItem contextMenuDisplayItem_Artist;
        private ToolStripMenuItem contextMenuDisplayItem_Genre;
        private ToolStripMenuItem contextMenuDisplayItem_TrackNo;
        private ToolStripMenuItem contextMenuDisplayItem_Publisher;
        private ToolStripMenuItem contextMenuDisplayItem_Year;
        private ToolStripMenuItem contextMenuDisplayItem_Size;
        private ToolStripMenuItem contextMenuDisplayItem_Comment;
        private ToolStripMenuItem contextMenuDisplayItem_Duration;
        private ToolStripMenuItem contextMenuDisplayItem_EncFormat;
        private ToolStripMenuItem contextMenuDisplayItem_SamplingRate;
        private ToolStripMenuItem contextMenuDisplayItem_BitRate;
        private ToolStripMenuItem contextMenuDisplayItem_Favarite;
        private ToolStripMenuItem contextMenuDisplayItem_AnalysisState;
        private ToolStripMenuItem contextMenuDisplayItem_Writter;
        private ToolStripMenuItem contextMenuDisplayItem_Composer;
        private ToolStripMenuItem contextMenuDisplayItem_FileName;
        private ToolStripMenuItem contextMenuDisplayItem_FilePath;
        private ToolStripMenuItem contextMenuDisplayItem_ResistDate;
        private ToolStripMenuItem contextMenuDisplayItem_FileCreatedDate;
        private ContextMenuStrip contextMenuDisplayItem;
        private ToolStripMenuItem mainMenu_FileMenu_CleanupDatabase;
        private ToolStripSeparator toolStripSeparator20;
        private ToolStripMenuItem mainMenu_PlayMenu;
        private ToolStripMenuItem mainMenu_PlayMenu_Play;
        private ToolStripSeparator toolStripSeparator23;
        private ToolStripMenuItem mainMenu_PlayMenu_Next;
        private ToolStripMenuItem mainMenu_PlayMenu_Previous;
        private ToolStripSeparator toolStripSeparator24;
        private ToolStripMenuItem mainMenu_PlayMenu_VolumeUp;
        private ToolStripMenuItem mainMenu_PlayMenu_VolumeDown;
        private ToolStripMenuItem mainMenu_PlayMenu_VolumeMute;
        private ToolStripMenuItem mainMenu_PlayMenu_IntroSkipPlay;
        private ToolStripSeparator toolStripSeparator18;
        private ToolStripMenuItem fileListContext_LookupSong;
        private IxdavoImgaeList imgaeListArtistAlbumList;
        private ContextMenuStrip contextMenu_ArtistAlbum;
        private ToolStripMenuItem contextMenu_ArtistAlbum_Property;
        private ToolStripMenuItem contextMenuDisplayItem_LastSyncDate;
        private ToolStripMenuItem contextMenuDisplayItem_AlbumArtStatus;
        private ToolStripSeparator toolStripSeparator25;
        private ToolStripMenuItem contextMenu_ArtistAlbum_SearchAlbum;
        private ToolStripMenuItem contextMenu_ArtistAlbum_SearchArtist;
        private ToolStripSeparator toolStripSeparator26;
        private ToolStripMenuItem contextMenu_ArtistAlbum_LookupSong;
        private IxdavoLibraryTargetTreeView libraryTargetTreeView;
        private IxdavoImgaeList imgaeList_LibraryTargetView;
        private ContextMenuStrip libraryTargetContextMenu;
        private ToolStripMenuItem libraryTargetContextMenu_Delete;
        private ToolStripSeparator toolStripSeparator27;
        private ToolStripMenuItem libraryTargetContextMenu_Rename;
        private ToolStripSeparator toolStripSeparator28;
        private ToolStripMenuItem libraryTargetContextMenu_NewPlaylist;
        private ToolStripMenuItem libraryTargetContextMenu_NewDynamicPlaylist;
        private ToolStripSeparator toolStripSeparator29;
        private ToolStripMenuItem libraryTargetContextMenu_Property;
        private StatusStrip statusStrip_Target;
        private ToolStripStatusLabel statusStrip_Target_Label;
        private IxdavoImgaeList imgaeList_LassoBackAnalysis;
        private ToolStripMenuItem contextMenuDisplayItem_TrackLookupStatus;
        private ContextMenuStrip contextMenu_BackAnalysisSetting;
        private ToolStripMenuItem contextMenu_BackAnalysisSetting_Highest;
        private ToolStripMenuItem contextMenu_BackAnalysisSetting_Normal;
        private ToolStripMenuItem contextMenu_BackAnalysisSetting_Stop;
        private ToolStripMenuItem mainMenu_FileMenu_ImportPlaylist;
        private OpenFileDialog playlistImportFileDialog;
        private IxdavoLogoPanel pictureBoxZalnodorLogo;
        #endregion


        SyncPanel panelTargetInfo;

        AppPlayerControlPanel playerPanel;// プレーヤー操作系コントロール
        AppFileListBrowsePanel filelist;// ファイル一覧
        AppUnregistTargetPanel unregist;// 未同期警告・未同期一覧
        AppSearchPanel searchPanel;// 検索欄
        private Zalnodor.AppControls.AppPlayerViewPanel playerView;
        private ToolStripSeparator toolStripSeparator10;
        private ToolStripMenuItem contextMenu_ArtistAlbum_SlideShow;
        private ToolStripMenuItem libraryTargetContextMenu_NewVideoPlaylist;
        private ToolStripMenuItem libraryTargetContextMenu_SlidShow;
        private ToolStripMenuItem fileListContext_SlidShow;
        private System.Windows.Forms.SplitContainer splitTreeVideo;
        private ToolStripMenuItem mainMenu_FileMenu_NewVideoPlaylist;
        private AppSDRippingTargetPanel panelSDRipping;
        private System.Windows.Forms.Timer _amazonTimer;

        private IManagedFilePath _targetInfoManagedFolderPath;
        private uint _orgTargetId;
        private Image _orgIcon;
        private TargetExtendInfo _orgExtInfo;
        private IxdavoLibraryTargetTreeNode _selectedTargetNode;

        private bool _synchronousProcessing = false;
        private bool _syncCancel = false;

        private IUnSusuportedSongs syncUnsuporttedSongs;
        private Zalnodor.Utility.STABackgroundWorker backgroundWorkerSync;

        private MusicPlayer _musicPlayer;

        private AxWMPLib.AxWindowsMediaPlayer videoWMP;
        private AxQTOControlLib.AxQTControl videoQT;

        /// <summary>
        /// A field initializer cannot refer to instance members, so PlaybackNextSongIfSet must be a
        /// static method.
        /// </summary>
        DelegateNextPlaybackSong _nextPlaybackSongHandler = new DelegateNextPlaybackSong(PlaybackNextSongIfSet);

        private bool _lockfileListViewSort = false;

        private bool _resumePlayback = false;

        private System.Windows.Forms.Form _splash;
        #region BackgroundWorker
        private System.ComponentModel.BackgroundWorker _backgroundWorkerSplash;

        #endregion

        private bool _fileListViewContextMenuCancel = false;
        private bool _fileListViewUpdateDisable = false;
        private IMasterDatabase2 _dbMaster;
        private ISongSnapshot _songSnapshot;
        private string _dbConnectionString;
        private Dictionary<uint, DeleteTargetPlaylistItem> _deletePlaylistByImportedSOLBETOR2DB;
        private SearchType _inputSearchType;
        private IDictionary<uint, ITargetDevice> _dbDevices;

        private ManagedPathContext _managedPathContext;

        private bool _selectedLibraryView;
        private WordModeControl _wordModeControl;
        private Size _lastSize;
        private Point _lastLocation;
        private bool _bPendingRefreshFileListView;
        private bool _updateTargetFreeSpace;
        private bool _updateNumberOfFilesDisplay;
        private ImageList _dragImage;

        /// <summary>
        /// _dbMaster must already be assigned, because both engines are constructed with it, and
        /// filelist must exist, because the display reset dereferences it. The display is reset
        /// before the engines are created, so no stale label or bar is shown while they start. Both
        /// engines share the per-file finished handler and the status handler. Only the background
        /// engine reports analysis start, and each engine has its own completed handler.
        /// </summary>
        private void InitializeBackgroundAnalizeModule()
        {
            UpdateAnalysisFileName(null, 0);
            UpdateAnalysisProgressBar(-1, -1);

            this._backgroundAnalyzeModule = new BackgroundAnalyze(this, this._dbMaster);
            this._pinpointAnalyzeModule = new PinpointAnalyze(this, this._dbMaster);

            this._backgroundAnalyzeModule.OnAnalyzeStartNotify += BackgroundAnalyzeModule_OnAnalyzeStartNotify;
            this._backgroundAnalyzeModule.OnAnalizeFinishedFilesNotify += BackgroundAnalyzeFilsFinishNotifyEvent;
            this._backgroundAnalyzeModule.OnStatusNotify += BackgroundAnalyze_StatusNotifyEvent;
            this._backgroundAnalyzeModule.OnAnalyzeCompleted += BackgroundAnalyzeModule_OnAnalyzeCompleted;

            this._pinpointAnalyzeModule.OnAnalizeFinishedFilesNotify += BackgroundAnalyzeFilsFinishNotifyEvent;
            this._pinpointAnalyzeModule.OnStatusNotify += BackgroundAnalyze_StatusNotifyEvent;
            this._pinpointAnalyzeModule.OnAnalyzeCompleted += PinpointAnalyzeModule_OnAnalyzeCompleted;

            this.InitializeBackgroundAnalysisContextMenu();
        }

        void BackgroundAnalyzeModule_OnAnalyzeStartNotify(object sender, AnalyzeStartNotifyEventArgs e)
        {
            // A new file starts at 0 percent. Its progress position and total come straight from
            // the engine.
            UpdateAnalysisFileName(e.FileName, 0);
            UpdateAnalysisProgressBar(e.ProgressNow, e.ProgressMax);
        }

        /// <summary>
        ///     DataGridViewの更新回数削減用Timerを取得します。
        /// </summary>
        private System.Windows.Forms.Timer tmRefreshBGAnalyze
        {
            get
            {
                // The timer is created on first access, with a 1000 ms interval and no pending
                // work. Tag holds the pending refresh delegate. Tick runs that delegate at most
                // once, and only if the form is not disposed. The finally block then disables the
                // timer and clears Tag, so the timer stops even when the callback throws.
                if (this._tmRefreshBGAnalyze == null)
                {
                    this._tmRefreshBGAnalyze = new System.Windows.Forms.Timer();
                    this._tmRefreshBGAnalyze.Interval = 1000;
                    this._tmRefreshBGAnalyze.Tag = null;
                    this._tmRefreshBGAnalyze.Tick += (s, a) =>
                    {
                        try
                        {
                            var callback = this._tmRefreshBGAnalyze.Tag as SubDelegate;
                            if (callback != null && !this.IsDisposed) { callback(); }
                        }
                        finally
                        {
                            this._tmRefreshBGAnalyze.Enabled = false;
                            this._tmRefreshBGAnalyze.Tag = null;
                        }
                    };
                }
                return this._tmRefreshBGAnalyze;
            }
        }

        private void BackgroundAnalyzeFilsFinishNotifyEvent(object sender, AnalizFinishedFileNotifyEventArgs e)
        {
            // A fatal result shows an error message and closes the form. None of the row or player
            // updates below run in that case.
            if (e.Result == BackAnalyisResult.FatalError)
            {
                // フォームクローズ
                using (var message = new StringWriter())
                {
                    message.WriteLine(Resources.String_Message_SystemIsUnstable);
                    message.WriteLine(Resources.String_Message_ApplicationWillBeTerminated);
                    message.Flush();
                    MessageBox.Show(message.ToString(),
                        base.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                this.Close();
            }
            else
            {
                // A first-time success from the pinpoint engine adds one to the background
                // engine's progress count. This keeps songs analysed on demand in the overall
                // count. A re-analysis is not counted again.
                if (sender == this._pinpointAnalyzeModule && e.Result == BackAnalyisResult.Successed && !e.IsReAnalyze)
                {
                    this._backgroundAnalyzeModule.AddProgressValue(1);
                }
                // レコメン解析結果をプレーヤーコントロールに反映
                if (PlayerPanelInfo.IsReady)
                {
                    // The finished song matches the loaded one either by song ID or by a non-null
                    // master song ID equal to the event's.
                    if (PlayerPanelInfo.SongID.Equals(e.SongId)
                        || (PlayerPanelInfo.MasterSongID != null && PlayerPanelInfo.MasterSongID == e.masterSongID))
                    {
                        UpdatePlayerPanelInfoByPropertySetting();
                        // Zap playback is restarted with the newly computed zap times only when
                        // three things hold: the zap button is checked, the user has not set zap
                        // values by hand, and the player is currently zap-playing. Otherwise the
                        // new values take effect on the next play.
                        if (playerPanel.ButtonZapPlaybackChange.Checked
                            && !PlayerPanelInfo.IsUserZapSetting
                            && this._musicPlayer.PlayState == PlayState.ZapPlaying)
                        {
                            this._musicPlayer.ZapPlay(PlayerPanelInfo.ZapTime,
                                PlayerPanelInfo.ZapPlayTime);
                        }
                    }
                }
                // With the background analysis setting at 0, the status display is hidden after
                // every finished file. This covers the case where the file came from the pinpoint
                // engine.
                if (this._userSettingAccesser.LoadBackgroundAnalysisSetting() == 0)
                {
                    HideAnalysisStatusDisplay();
                }

                // 表示対象の行データを更新
                var setDataGridView = new SubDelegate(() =>
                {
                    filelist.DataGridView.SetAnalyzingStatus(e.SongId, 101);
                    // 楽曲一覧データを再取得（Snapshot方式）
                    this._dbMaster.SelectSnapshot(this._songSnapshot, this._songSelectParams, this._songFilterParams);
                    this.RefreshViewWithoutTargetView();
                });

                // Throttling works like this. The first notification at t=0 refreshes immediately
                // and starts the timer. Notifications at t=0.3 s and t=0.7 s each overwrite Tag,
                // so at t=1.0 s only the t=0.7 s refresh runs and the timer stops. A notification
                // at t=1.2 s then refreshes immediately again.
                if (this.tmRefreshBGAnalyze.Enabled)
                {
                    this.tmRefreshBGAnalyze.Tag = setDataGridView;
                }
                else
                {
                    setDataGridView();
                    // Tag is cleared after an immediate refresh, so the following tick does
                    // nothing unless another notification arrives first.
                    this.tmRefreshBGAnalyze.Tag = null;
                    this.tmRefreshBGAnalyze.Start();
                }
            }
        }

        private void BackgroundAnalyze_StatusNotifyEvent(object sender, StatusNotifyEventArgs e)
        {
            // The song under analysis is remembered so that BackgroundAnalyzeSuspend can reset
            // that row's status later.
            analyzingSongID = e.SongId;

            // The row percentage is updated for events from either engine. The file-name label and
            // the progress bar below follow only the background engine.
            filelist.DataGridView.SetAnalyzingStatus(e.SongId, e.Percentage);

            if (sender == this._backgroundAnalyzeModule)
            {
                UpdateAnalysisFileName(e.FilePath, e.Percentage);

                // 解析不能プログレスバーの初回表示時には、切り替える。
                if (filelist.AnalysisProgressBar.ProgressBarColor == Color.Gray)
                {
                    // A gray bar is switched to blue on the first status event from the background
                    // engine. Later events find it already blue and leave it unchanged.
                    filelist.AnalysisProgressBar.ProgressBarColor =
                        Color.FromArgb(27, 91, 157);
                }

                UpdateAnalysisProgressBar(e.ProgressNow, e.ProgressMax);
            }
        }

        /// <summary>
        /// 音分解析処理完了を通知します。
        /// <br>プログレスバーリセット処理を行います</br>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BackgroundAnalyzeModule_OnAnalyzeCompleted(object sender, EventArgs e)
        {
            // Completion of the background engine hides the label and the progress bar through the
            // same sentinel values used elsewhere.
            HideAnalysisStatusDisplay();
        }

        /// <summary>
        /// 音解析処理完了を通知します。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PinpointAnalyzeModule_OnAnalyzeCompleted(object sender, EventArgs e)
        {
            // Fingerprint解析後に、音分AnalyzeCompleted
            // イベントを受け取るThread
            if (this.backgroundFP.IsSuspended)
            {
                // When the pinpoint engine finishes, a suspended fingerprint worker takes priority
                // and is resumed. Only if it is not suspended does the background engine resume,
                // and that still depends on the user setting.
                this.backgroundFP.Resume();
            }
            else
            {
                this.BackgroundAnalyzeResume();
            }
        }

        private void BackgroundAnalyzeSuspend()
        {
            if (this._backgroundAnalyzeModule != null)
            {
                // The pinpoint engine is suspended alongside the background one. The row of the
                // last song reported by a status event is set to 101, so it no longer shows a
                // partial percentage.
                this._backgroundAnalyzeModule.Suspend();
                this._pinpointAnalyzeModule.Suspend();
                this.filelist.DataGridView.SetAnalyzingStatus(this.analyzingSongID, 101);
            }

            // The status display is hidden even when the engines have not been created yet.
            HideAnalysisStatusDisplay();
        }

        private void BackgroundAnalyzeResume()
        {
            // A background analysis setting of 0 keeps the background engine suspended, so a
            // resume request has no effect. The pinpoint engine is never resumed here.
            if ((this._backgroundAnalyzeModule != null)
                && (this._userSettingAccesser.LoadBackgroundAnalysisSetting() != 0))
            {
                this._backgroundAnalyzeModule.Resume();
            }
        }

        /// <summary>
        /// 音楽解析処理を停止します。（ぶった切ります。）
        /// 主に、アプリケーション終了時に使用します。
        /// </summary>
        internal void StopWorkerThreads()
        {
            if (this._backgroundAnalyzeModule != null)
            {
                // Only the background engine is stopped here. The pinpoint engine is not touched.
                this._backgroundAnalyzeModule.Stop();
            }
        }

        private void UpdateAnalysisState(string songId,
            BackAnalyisResult result, int category, int zapTime)
        {
            // Works only when the grid is bound directly to a DataTable. Any other data source
            // leaves the grid unchanged.
            DataTable dataTable = this.filelist.DataGridView.DataSource as DataTable;

            if (dataTable != null)
            {
                // A temporary view sorted by SONG_ID lets Find locate the song by key. The using
                // block disposes the view after the update.
                using (DataView dataView = new DataView())
                {
                    dataView.Table = dataTable;
                    dataView.Sort = SongTable.Columns.SONG_ID;

                    int idx = dataView.Find(songId);
                    if (idx >= 0)
                    {
                        // The loop walks forward from the found index and stops at the first row
                        // whose SONG_ID differs. This way, adjacent rows for the same song in the
                        // sorted view are all updated.
                        for (; idx < dataView.Count; idx++)
                        {
                            DataRowView dataRow = dataView[idx];
                            if ((string)dataRow[SongTable.Columns.SONG_ID] != songId)
                            {
                                break;
                            }

                            // The mapping is: success gives Analyzed, failure gives Failure, and
                            // cancel keeps the row's current _SOM_STAT. Any other result writes
                            // NotYet.
                            AnalzeStatus analysisState = AnalzeStatus.NotYet;

                            switch (result)
                            {
                                case BackAnalyisResult.Successed:
                                    analysisState = AnalzeStatus.Analyzed;
                                    break;
                                case BackAnalyisResult.Failed:
                                    analysisState = AnalzeStatus.Failure;
                                    category = -1;
                                    break;
                                case BackAnalyisResult.Canceled:
                                    analysisState = (AnalzeStatus)dataRow["_SOM_STAT"];
                                    break;
                            }

                            dataRow.BeginEdit();
                            dataRow["_SOM_STAT"] = (int)analysisState;
                            // Category, the _ANA_F flag value 2 and the zap time are written only
                            // on success. The zap time is written only while the _ZAP_S column is
                            // visible.
                            if (result == BackAnalyisResult.Successed)
                            {
                                dataRow["_SOM_X"] = category;
                                dataRow["_ANA_F"] = 2;
                                if (this.filelist.DataGridView.Columns["_ZAP_S"].Visible)
                                {
                                    dataRow["_ZAP_S"] = zapTime;
                                }
                            }
                            // BeginEdit and EndEdit commit the status and the success values to
                            // the row as one edit.
                            dataRow.EndEdit();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 指定した曲IDに対応するユーザデータ、MusicSommelierのザップ情報を取得します。
        /// ユーザデータ優先で探索し、ユーザデータが見つからない場合MusicSommelierのザップ情報を取得します。
        /// 見つからない場合はNoneを返します。
        /// </summary>
        /// <param name="searchSongId">検索対象の曲ID</param>
        /// <param name="valueX">超解析X</param>
        /// <param name="valueY">超解析Y</param>
        /// <param name="zapTime">ザップ</param>
        /// <param name="musicSommelierDataType">musicSommelier or UserData</param>
        /// <returns>データ登録有無に対するミュージックソムリエ/ユーザデータを取得</returns>
        private MusicSommelierDataType GetZapTime(string searchSongId, out int valueX, out int valueY
            , out int zapTime, MusicSommelierDataType musicSommelierDataType)
        {
            // The search runs over indexes start up to end−1. Index 0 is user data (attribute
            // 1001, sub ID 1). Index 1 is sommelier data (attribute 1001, sub ID 0, with a nonzero
            // INT_VALUE4).
            MusicSommelierDataType result = MusicSommelierDataType.None;
            int start = 0;
            int end = 2;

            string[] condition = new string[2];
            condition[0] = string.Format("SONG_ID='{0}' and ATT_ID={1} and ATT_SUB_ID={2}",
                                    EscapeFilterValue(searchSongId), 1001, 1);
            condition[1] = string.Format("SONG_ID='{0}' and ATT_ID={1} and ATT_SUB_ID={2} and INT_VALUE4<>0",
                                    EscapeFilterValue(searchSongId), 1001, 0);

            MusicSommelierDataType[] sommelierType = { MusicSommelierDataType.UserData, MusicSommelierDataType.MusicSommelier };
            // musicSommelierDataTypeないなら、全検索、その他は強制
            if (MusicSommelierDataType.MusicSommelier == musicSommelierDataType)
            {
                start = 1;
            }
            else if (MusicSommelierDataType.UserData == musicSommelierDataType)
            {
                end = 1;
            }
            DataTable attTable = this._dbMaster.GetSongAttTable();
            // All outputs start at zero, so a search with no match returns None with X, Y and zap
            // time all 0.
            valueX = 0;
            valueY = 0;
            zapTime = 0;
            for (int i = start; i < end; i++)
            {
                IList<DataRow> rows = attTable.Select(condition[i]);
                int count = rows.Count;
                // Only the first matching row is read. X and Y come only from a sommelier row; for
                // a user-data row they stay 0. Example: a request with None, no user row, and a
                // sommelier row with INT_VALUE1=3, INT_VALUE2=7 and INT_VALUE3=40 returns
                // MusicSommelier with X=3, Y=7 and zap time 40.
                if (count > 0)
                {
                    if (sommelierType[i] == MusicSommelierDataType.MusicSommelier)
                    {
                        valueX = (int)rows[0]["INT_VALUE1"];
                        valueY = (int)rows[0]["INT_VALUE2"];
                    }
                    zapTime = (int)rows[0]["INT_VALUE3"];
                    result = sommelierType[i];
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// 指定した曲IDに対応するユーザデータのザップ再生時間を取得します。
        /// 見つからない場合は0を設定し、falseを返します。
        /// </summary>
        /// <param name="songId">検索対象の曲ID</param>
        /// <param name="zapPlaybackTime">自動再生時間</param>
        /// <returns>データ取得成否</returns>
        private bool GetZapPlaybackTime(string songId, out int zapPlaybackTime)
        {
            bool result = false;
            zapPlaybackTime = 0;

            // A null or empty ID returns false with a playback time of 0, without querying the
            // table.
            if (string.IsNullOrEmpty(songId))
            {
                return false;
            }

            DataTable attTable = this._dbMaster.GetSongAttTable();
            // 再生時間はユーザー解析値固定
            string expression = string.Format("{0}='{1}' and {2}={3} and {4}={5}",
                SongAttTable.Columns.SONG_ID, EscapeFilterValue(songId), SongAttTable.Columns.ATT_ID, 1001,
                SongAttTable.Columns.ATT_SUB_ID, 2);
            DataRow[] rows = attTable.Select(expression);
            // If several rows match, the last row's INT_VALUE4 is the one kept.
            foreach (DataRow row in rows)
            {
                zapPlaybackTime = (int)row["INT_VALUE4"];
                result = true;
            }
            return result;
        }

        /// <summary>
        ///     DataTableの検索条件に埋め込む文字列値をエスケープします。
        /// </summary>
        /// <param name="value">埋め込む値</param>
        /// <returns>エスケープ後の値</returns>
        private static string EscapeFilterValue(string value)
        {
            // Single quotes are doubled so the value stays inside the quoted literal of a
            // DataTable.Select expression. For example, it's becomes it''s. A null value returns
            // null, which string.Format formats as an empty string.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        ///     背景解析状況表示を隠蔽します。
        /// </summary>
        private void HideAnalysisStatusDisplay()
        {
            // A null file name and a maximum of −1 are the sentinels that the two update methods
            // treat as "hide".
            UpdateAnalysisFileName(null, 0);
            UpdateAnalysisProgressBar(-1, -1);
        }

        /// <summary>
        ///     指定した情報に応じて解析ファイル名表示を更新します。
        /// </summary>
        /// <param name="fileName">解析中ファイル名。空文字列は表示消去。</param>
        /// <param name="percentage">解析完了率</param>
        private void UpdateAnalysisFileName(string fileName, int percentage)
        {
            // 解析対象が未選択の場合の処理
            if ((fileName == null) || (fileName == String.Empty))
            {
                // Clearing repaints the label immediately with Refresh. The non-empty path only
                // sets the text and the tooltip, so it repaints at the next normal paint.
                filelist.AnalysisFileName.Text = string.Empty;
                filelist.AnalysisFileName.Refresh();
                return;
            }

            // The label shows the name followed by the percentage, for example "song.mp3 (42%)".
            // The tooltip carries the bare name, which stays readable even when the label is
            // clipped.
            filelist.AnalysisFileName.Text = string.Format("{0} ({1}%)", fileName, percentage);
            filelist.toolTip.SetToolTip(filelist.AnalysisFileName, fileName);
        }

        /// <summary>
        ///     指定した情報に応じて解析進捗状況表示を更新します。
        /// </summary>
        /// <param name="now">現在曲数</param>
        /// <param name="max">全体曲数</param>
        private void UpdateAnalysisProgressBar(int now, int max)
        {
            // 状況表示終了を意味する。
            if (max == -1)
            {
                // A maximum of −1 hides the bar, zeroes its value and detaches the click handler.
                // Removing a handler that is not attached has no effect, so repeated hides are
                // harmless.
                filelist.AnalysisProgressBar.MouseClick -=
                    new MouseEventHandler(this.analysisProgressBar_MouseClick);
                filelist.AnalysisProgressBar.Visible = false;
                filelist.AnalysisProgressBar.ProgressValue = 0;
                filelist.AnalysisProgressBar.Refresh();
                return;
            }

            if (!filelist.AnalysisProgressBar.Visible)
            {
                filelist.AnalysisProgressBar.Visible = true;
            }
            // 進捗状況はmaxを超えないように修正
            if (now > max)
            {
                // The current count is clamped to the maximum. For example, now=12 with max=10
                // shows the bar full and the text "10 / 10".
                now = max;
            }
            // The value and the maximum are assigned only when they differ from what the bar
            // already holds. Unchanged progress events therefore do not reassign these properties.
            if (filelist.AnalysisProgressBar.ProgressValue != now)
            {
                filelist.AnalysisProgressBar.ProgressValue = now;
            }

            if (filelist.AnalysisProgressBar.ProgressMaximumValue != max)
            {
                filelist.AnalysisProgressBar.ProgressMaximumValue = max;
            }

            filelist.AnalysisProgressBar.DisplayText = string.Format("{0} / {1}", now, max);
        }


        #region UserSetting
        #endregion
    }
}
