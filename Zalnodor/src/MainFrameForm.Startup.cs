/*
 * Sets up the main window at startup and holds the routines that run around it. The constructor
 * shows a splash screen, prepares the path context and database object, and builds the designer
 * controls. It then runs application setup and each registered partial initializer before
 * installing the message filter. Database setup opens or creates the local song database, prunes
 * targets and their dynamic playlists, and records the pruned playlists per target. Window
 * placement is restored from and saved to the user-setting accessor through _lastLocation and
 * _lastSize. The cleanup menu handler pauses background work, deletes rows whose files are gone,
 * vacuums on a worker thread, then refreshes and resumes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using Zalnodor.AppControls;
using Zalnodor.Common;
using Zalnodor.Controls;
using Zalnodor.DataManager;
using Zalnodor.DeviceManager;
using Zalnodor.Music.Analyze;
using Zalnodor.Music.Database;
using Zalnodor.Music.File;
using Zalnodor.Music.Types;
using Zalnodor.Utility;
using Zalnodor.Win32;
using Zalnodor.Music;
using Zalnodor.Properties;
using System.Globalization;
using System.Threading;
using System.Web;

namespace Zalnodor
{
    public partial class MainFrameForm : Form, IMessageFilter
    {
        #region [VX4] Word Search

        /// <summary>
        /// Maps a sound-navigator category number to its icon in the library/target image list.
        /// Unclassifiable, NotProcessed and any number outside the listed cases leave the result
        /// null, so callers must cope with a null image.
        /// </summary>
        private Image GetSongCategoryImage(int categoryID)
        {
            Image categoryImage = null;

            switch ((SoundNavigator.CategoryID)categoryID)
            {
                case SoundNavigator.CategoryID.Silent:
                    categoryImage = GetCategoryImageFromImageList(IxdavoLibraryTargetTreeViewNodeIconIndex.SN_Silent);
                    break;
                case SoundNavigator.CategoryID.Simple:
                    categoryImage = GetCategoryImageFromImageList(IxdavoLibraryTargetTreeViewNodeIconIndex.SN_Simple);
                    break;
                case SoundNavigator.CategoryID.Velvety:
                    categoryImage = GetCategoryImageFromImageList(IxdavoLibraryTargetTreeViewNodeIconIndex.SN_Velvety);
                    break;
                case SoundNavigator.CategoryID.Calm:
                    categoryImage = GetCategoryImageFromImageList(IxdavoLibraryTargetTreeViewNodeIconIndex.SN_Calm);
                    break;
                case SoundNavigator.CategoryID.Amber:
                    categoryImage = GetCategoryImageFromImageList(IxdavoLibraryTargetTreeViewNodeIconIndex.SN_Ambler);
                    break;
                case SoundNavigator.CategoryID.Orthodox:
                    categoryImage = GetCategoryImageFromImageList(IxdavoLibraryTargetTreeViewNodeIconIndex.SN_Orthodox);
                    break;
                case SoundNavigator.CategoryID.Upbeat:
                    categoryImage = GetCategoryImageFromImageList(IxdavoLibraryTargetTreeViewNodeIconIndex.SN_Upbeat);
                    break;
                case SoundNavigator.CategoryID.Drift:
                    categoryImage = GetCategoryImageFromImageList(IxdavoLibraryTargetTreeViewNodeIconIndex.SN_Drift);
                    break;
                case SoundNavigator.CategoryID.Urban:
                    categoryImage = GetCategoryImageFromImageList(IxdavoLibraryTargetTreeViewNodeIconIndex.SN_Urban);
                    break;
                case SoundNavigator.CategoryID.Sync:
                    categoryImage = GetCategoryImageFromImageList(IxdavoLibraryTargetTreeViewNodeIconIndex.SN_Sync);
                    break;
                case SoundNavigator.CategoryID.Sledge:
                    categoryImage = GetCategoryImageFromImageList(IxdavoLibraryTargetTreeViewNodeIconIndex.SN_Sledge);
                    break;
                case SoundNavigator.CategoryID.Powerful:
                    categoryImage = GetCategoryImageFromImageList(IxdavoLibraryTargetTreeViewNodeIconIndex.SN_Powerful);
                    break;
                case SoundNavigator.CategoryID.Crazy:
                    categoryImage = GetCategoryImageFromImageList(IxdavoLibraryTargetTreeViewNodeIconIndex.SN_Crazy);
                    break;
                case SoundNavigator.CategoryID.Unclassifiable:
                    break;
                case SoundNavigator.CategoryID.NotProcessed:
                    break;
            }

            return categoryImage;
        }

        /// <summary>
        /// Indexes the list by the enum's integer value, so the enum order must match the order
        /// ImageListBuilder.BuidLibraryTargetViewIcons produces. It is only usable after
        /// initializeImageList has filled the list.
        /// </summary>
        private Image GetCategoryImageFromImageList(IxdavoLibraryTargetTreeViewNodeIconIndex index)
        {
            IxdavoImgaeList.IxdavoImageItem item = imgaeList_LibraryTargetView.Items[(int)index];
            return item.IconImage;
        }

        #endregion

        #region [VX4] Video

        /// <summary>
        /// 選択可能なビデオカテゴリのリストを取得/設定します。
        /// </summary>
        public static IList<string> DefaultVideoCategoryList { get; private set; }

        #endregion

        #region Env

        private string analyzingSongID = "";

        private bool _allowTextChanedEvent = true;

        private string _orgTargetName = string.Empty;

        private List<Control> _disableControlForSync = new List<Control>();

        private readonly System.Drawing.Bitmap C_SD_RIPPING_ICON = CommonImageResource.sar_album;

        /// <summary>
        /// Starts as an empty anonymous delegate so it can be invoked without a null check before
        /// anything else is assigned.
        /// </summary>
        Utility.SubDelegate _onAfterDelayUpdateFileListView = delegate() { };

        /// <summary>
        /// The cleanup handler suspends this analyzer on entry and resumes it on leave if it is
        /// still suspended.
        /// </summary>
        Zalnodor.Lasso.BackgroundFingerPrintAnalyzer backgroundFP = new Zalnodor.Lasso.BackgroundFingerPrintAnalyzer();

        LassoInit _lassoInit = new LassoInit();

        List<OverflowPlaylistForm.PlaylistInfo> _otherPlaylistListForLibrary =
            new List<OverflowPlaylistForm.PlaylistInfo>();

        List<OverflowPlaylistForm.PlaylistInfo> _otherPlaylistListForTarget =
            new List<OverflowPlaylistForm.PlaylistInfo>();

        Point _displayItemContextMenuClickPoint = Point.Empty;

        /// <summary>
        /// These two parameter objects are passed with _songSnapshot to SelectSnapshot when the
        /// song view is reselected after database cleanup.
        /// </summary>
        ISongSelectParams _songSelectParams = new SongSelectParams();
        ISongFilterParams _songFilterParams = new SongFilterParams();

        /// <summary>
        /// Full path of the local database file under the user's local application data folder.
        /// InitializeDataBase creates the file when it is missing and also uses this path as the
        /// connection string.
        /// </summary>
        string _localAppDataPath =
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) +
            @"\JVCZALNODOR_Corporation\SOLRITO4\zalnodor.db";
        /// <summary>
        /// Persists user settings such as the last window placement and the file-list column
        /// layout.
        /// </summary>
        UserSettingAccesser _userSettingAccesser = new UserSettingAccesser();

        private bool _initializingDeviceManager = true;

        private Process executeProcess = new Process();

        /// <summary>
        /// The cleanup handler stops this watcher while it works and restarts it through
        /// UpdateTargetFileSystemWatcher afterwards.
        /// </summary>
        private TargetDeviceFileSystemWatcher _targetFileSystemWatcher = new TargetDeviceFileSystemWatcher();

        #endregion

        #region Constractor

        public MainFrameForm()
        {
            // The trace scope covers the whole constructor, including the path that closes the
            // splash screen and rethrows.
            using (DebugUtility.AutoTrace())
            {
                this.Icon = CommonImageResource.desktop_icon;

                // スプラッシュ・スクリーンの表示
                this.SplashScreenShow();

                try
                {
                    // Registers the product-registration callback before ManagedPathContext.Create
                    // builds the context two lines below.
                    ManagedPathContext.Setup(
                        new ManagedPathContext.IsRegisterdProductDelegate(IsRegisterdProduct));

                    // CDObjectsの取得
                    _dbMaster = DatabaseObjectBuilder.CreateMasterDBObject2();
                    _managedPathContext = ManagedPathContext.Create();

                    // Sets the UI culture before InitializeComponent, so resource lookups on this
                    // thread, including those made while the controls are built, resolve against
                    // Japanese.
                    GetCommandLineStartUpArgs();

                    InitializeComponent();

                    // These two menu items exist in the designer layout but are hidden here, after
                    // InitializeComponent has created them.
                    this.contextMenu_ArtistAlbum_SearchAlbum.Visible = false;
                    this.webSearchAmazonToolStripMenuItem.Visible = false;
                    // The list is static, so each construction of the form replaces it for every
                    // user of DefaultVideoCategoryList.
                    DefaultVideoCategoryList = new List<string> { Resources.String_VideoCategory_Movie, Resources.String_VideoCategory_Drama, Resources.String_VideoCategory_Music };

                    // Fills the image lists that GetCategoryImageFromImageList and other icon
                    // lookups index by enum value.
                    this.initializeImageList();
                    this.InitializeSplitContainer();

                    this.InitializeApplication();

                    // Runs every initializer registered in _PartialInitializer. This happens after
                    // InitializeApplication, so the database and the controls it sets up exist by
                    // then.
                    foreach (SubDelegate<MainFrameForm> del in _PartialInitializer)
                    {
                        del.Invoke(this);
                    }

                    // The empty handler suppresses data errors. Without any DataError handler,
                    // DataGridView shows its own error dialog for each bad cell value.
                    this.filelist.DataGridView.DataError +=
                        new DataGridViewDataErrorEventHandler(
                            delegate(object sender1, DataGridViewDataErrorEventArgs arg1)
                            {
                                // do nothing.
                            });

                    // Word search starts in song mode.
                    _wordModeControl = new WordModeControl(this,
                        MainFrameForm.WordModeControl.WordMode.Song);
                }
                catch (Exception)
                {
                    // Closes the splash screen so a failed startup does not leave it on screen.
                    // The bare throw keeps the original exception and its stack trace.
                    this.SplashScreenClose();
                    throw;
                }

                // ウィンドウフォーム内に挿入したコントロールがマウスのホイールイベントを処理できるように仕様変更
                Application.AddMessageFilter(this);
            }
        }

        /// <summary>
        /// Reads no command-line arguments. It only switches the current thread's UI culture to
        /// Japanese.
        /// </summary>
        private void GetCommandLineStartUpArgs()
        {
            Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture("ja");
        }

        #endregion

        #region Window messages

        /// <summary>
        /// Handles the device-change and library-update messages, then passes every message,
        /// handled or not, on to base.WndProc so default window handling still runs.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case 0x0219: // WM_DEVICECHANGE
                    DeviceChangeWindowMessageHandler(m.WParam, m.LParam);
                    break;
                case Win32API.WM.WM_KMM_UPDATELIBRARY:
                    // The message's WParam is passed to the handler as an int.
                    UpUpdateLibraryUserMessaheHandler(m.WParam.ToInt32());
                    break;
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Returns the drive letter of the lowest set bit in a drive bitmask, with bit 0 as A.
        /// Example: mask 0x0C (binary 1100) is shifted twice before bit 0 is set, so i is 2 and the
        /// result is "C".
        /// </summary>
        private string FirstDriveFromMask(uint unitmask)
        {
            int i;
            for (i = 0; i < 26; i++)
            {
                if ((unitmask & 0x1) == 0x1)
                {
                    break;
                }
                unitmask = unitmask >> 1;
            }
            return ((char)(i + 'A')).ToString();
        }

        #endregion

        #region Initializer

        /// <summary>
        /// The left pane starts exactly at its minimum width, because SplitterDistance equals
        /// Panel1MinSize (198).
        /// </summary>
        private void InitializeSplitContainer()
        {
            this.splitContainer_MainFrame.Panel1MinSize = 198;
            this.splitContainer_MainFrame.Panel2MinSize = 550;

            this.splitContainer_MainFrame.SplitterDistance = 198;

            this.filelist.splitContainer_NavigationFileListSplit.Panel1MinSize = 80;
            this.filelist.splitContainer_NavigationFileListSplit.Panel2MinSize = 150;

        }

        /// <summary>
        /// After a resize, pulls the splitters back so the right pane and the lower file-list pane
        /// keep their minimum sizes. Example: client width 1000, distance 600, right pane 500,
        /// splitter 4 gives 1104, which exceeds 1000, so the distance becomes 1000 - 550 = 450.
        /// </summary>
        void CheckSplitContainerSizeAfterFormSized()
        {
            System.Drawing.Size size = this.ClientSize;
            // Adjusts only when the window is wider than the right pane's minimum. Otherwise the
            // subtraction below would produce a negative splitter distance.
            if (size.Width > this.splitContainer_MainFrame.Panel2MinSize)
            {
                if (this.splitContainer_MainFrame.SplitterDistance +
                    this.splitContainer_MainFrame.Panel2.Width +
                    this.splitContainer_MainFrame.SplitterWidth >
                    this.ClientSize.Width)
                {
                    this.splitContainer_MainFrame.SplitterDistance =
                        this.ClientSize.Width - this.splitContainer_MainFrame.Panel2MinSize;
                }
            }
            
            // Applies the same correction vertically to the navigation/file-list split, based on
            // the height of the main right pane.
            if (this.splitContainer_MainFrame.Panel2.Height >
                    this.filelist.splitContainer_NavigationFileListSplit.Panel2MinSize)
            {
                int filelistSplitterDistance =
                this.filelist.splitContainer_NavigationFileListSplit.SplitterDistance +
                this.filelist.splitContainer_NavigationFileListSplit.Panel2.Height +
                this.filelist.splitContainer_NavigationFileListSplit.SplitterWidth;

                if (filelistSplitterDistance > this.splitContainer_MainFrame.Panel2.Height)
                {
                    this.filelist.splitContainer_NavigationFileListSplit.SplitterDistance =
                    this.splitContainer_MainFrame.Panel2.Height -
                    this.filelist.splitContainer_NavigationFileListSplit.Panel2MinSize;
                }
            }
        }

        /// <summary>
        /// The library/target list must be built in the order of
        /// IxdavoLibraryTargetTreeViewNodeIconIndex, because icons are fetched by that enum's
        /// value.
        /// </summary>
        void initializeImageList()
        {
            imgaeList_LibraryTargetView.Items = ImageListBuilder.BuidLibraryTargetViewIcons();
            imgaeList_LassoBackAnalysis.Items = ImageListBuilder.BuidLassoBackAnalysisAnimeImages();
            imgaeListArtistAlbumList.Items = ImageListBuilder.BuildLassoStatusIcons();

        }

        /// <summary>
        /// Process-wide settings such as the tool-strip renderer and the unit labels are set first.
        /// The database is opened after the views are set up and before the background analysis
        /// module and the player.
        /// </summary>
        private void InitializeApplication()
        {
            // Toolstrip Renderer
            ToolStripManager.Renderer = new IxdavoToolStripRenderer();

            // Supplies the localized unit labels used when sizes, sample rates and bit rates are
            // formatted as text.
            MemorySizeUtility.Initialize(Resources.String_Unit_GB, Resources.String_Unit_MB);
            MusicFileInfoUtility.Initialize(Resources.String_Unit_kHz, Resources.String_Unit_kbps);

            this.openFileImportDialog.Title = Resources.String_FileOpneDlalogTitle;
            this.openFileImportDialog.Filter = Resources.String_FileImportFilter;

            this.folderImportBrowserDialog.Description = Resources.String_FolderOpenDlalogDiscription;
            // The folder import dialog starts in the user's My Music folder.
            this.folderImportBrowserDialog.SelectedPath =
                Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);

            DragDropDataFormats.Initialize(true);
            this.InitializeLibraryTargetView();
            this.InitializeArtistAlbumListBox();
            this.InitializeDataBase();

            this.InitializeBackgroundAnalizeModule();

            this.InitionalizeMusicPlayer();

            this.InitilalizeSearchStarButton();
            this.InitilizeTargetInforPanel();

        }

        /// <summary>
        /// Applies the saved placement only when all four edges are nonzero. A never-saved default
        /// structure, and a saved window whose edge lies exactly at 0, both leave the designer's
        /// size and position in place.
        /// </summary>
        private void SetStartupWindowPosition()
        {
            Win32API.WINDOWPLACEMENT userSettingWinPosData = _userSettingAccesser.LastWinPos;

            if (!(userSettingWinPosData.rcNormalPosition.top.Equals(0)) &&
               !(userSettingWinPosData.rcNormalPosition.left.Equals(0)) &&
               !(userSettingWinPosData.rcNormalPosition.bottom.Equals(0)) &&
               !(userSettingWinPosData.rcNormalPosition.right.Equals(0)))
            {
                // Example: left 100 and right 900 give a width of 800; top 50 and bottom 650 give
                // a height of 600.
                int width = userSettingWinPosData.rcNormalPosition.right - userSettingWinPosData.rcNormalPosition.left;
                int height = userSettingWinPosData.rcNormalPosition.bottom - userSettingWinPosData.rcNormalPosition.top;

                this.Size = new Size(width, height);
                // Records the restored bounds as the last normal bounds, so SetWindowPosition
                // writes the same rectangle back unless they are updated later.
                this._lastSize = this.Size;
                // The saved position, not the designer's CenterScreen (which Mono applies after Load).
                this.StartPosition = FormStartPosition.Manual;
                this.Location = new Point(userSettingWinPosData.rcNormalPosition.left, userSettingWinPosData.rcNormalPosition.top);
                this._lastLocation = this.Location;

                // Any showCmd other than minimized or maximized restores the window as normal.
                switch (userSettingWinPosData.showCmd)
                {
                    default:
                        this.WindowState = FormWindowState.Normal;
                        break;
                    case Win32API.SW_SHOWMINIMIZED:
                        this.WindowState = FormWindowState.Minimized;
                        break;
                    case Win32API.SW_SHOWMAXIMIZED:
                        this.WindowState = FormWindowState.Maximized;
                        break;
                }
            }
        }

        //画面のウインドウ位置情報をレジストリに保存する
        private void SetWindowPosition()
        {
            // The rectangle is built from _lastLocation and _lastSize rather than the form's
            // current bounds. SetStartupWindowPosition reads this same rectangle back on the next
            // start.
            Win32API.WINDOWPLACEMENT userSettingWinPosData = default(Win32API.WINDOWPLACEMENT);

            // WINDOWPLACEMENT構造体の初期設定
            userSettingWinPosData.Length = Marshal.SizeOf(userSettingWinPosData);

            userSettingWinPosData.rcNormalPosition.top = _lastLocation.Y;
            userSettingWinPosData.rcNormalPosition.bottom = _lastLocation.Y + _lastSize.Height;
            userSettingWinPosData.rcNormalPosition.left = _lastLocation.X;
            userSettingWinPosData.rcNormalPosition.right = _lastLocation.X + _lastSize.Width;

            // Maps the window state to the showCmd value that SetStartupWindowPosition translates
            // back on the next start.
            switch (this.WindowState)
            {
                case FormWindowState.Maximized:
                    userSettingWinPosData.showCmd = Win32API.SW_SHOWMAXIMIZED;
                    break;
                case FormWindowState.Minimized:
                    userSettingWinPosData.showCmd = Win32API.SW_SHOWMINIMIZED;
                    break;
                case FormWindowState.Normal:
                    userSettingWinPosData.showCmd = Win32API.SW_SHOWNORMAL;
                    break;
            }

            this._userSettingAccesser.LastWinPos = userSettingWinPosData;
        }

        //外部COMコンポーネントの存在チェック
        private void CheckCOMCompornentExist()
        {

            // When the external playback component is required but not available, the notice is
            // shown only while the setting allows it, and answering OK turns the notice off for
            // good. In every other case the flag is switched back on, so the notice returns if the
            // component goes missing again.
            if (QuicktimeRequire.IsQuickTimeRequire && !QuicktimeAvailable.IsQuickTimeAvailable)
            {
                QuickTimeNotInstalledForm frm;

                Boolean displayStatus = Zalnodor.Properties.Settings.Default.IsDisplayUnavailableQT;

                if (displayStatus.Equals(true))
                {
                    frm = new QuickTimeNotInstalledForm();

                    try
                    {
                        if (frm.ShowDialog().Equals(DialogResult.OK))
                        {
                            Zalnodor.Properties.Settings.Default.IsDisplayUnavailableQT = false;
                            Zalnodor.Properties.Settings.Default.Save();
                        }
                    }
                    finally
                    {
                        // Disposing in finally releases the dialog even if ShowDialog throws.
                        frm.Dispose();
                    }
                }
            }
            else
            {
                if (Zalnodor.Properties.Settings.Default.IsDisplayUnavailableQT.Equals(false))
                {
                    Zalnodor.Properties.Settings.Default.IsDisplayUnavailableQT = true;
                    Zalnodor.Properties.Settings.Default.Save();
                }
            }
        }

        private void StartupPlayerPanelInfoDisplay()
        {
            // Resets the player panel to an empty display with "0" before any song is loaded, then
            // refreshes which playback buttons are enabled.
            this.UpdatePlayerPanelDisplay(null, null, null, "0", null);
            this.UpdatePlaybackButtonEnabled();
        }

        /// <summary>
        /// Rewrites the saved column layout from the grid's current columns. Visible columns come
        /// first and hidden ones after, each group ordered by DisplayItemInfo's own comparison,
        /// then renumbered consecutively. Example: two visible columns and one hidden column get
        /// positions 0, 1 and 2.
        /// </summary>
        void FinalizeDiplayItemInfo()
        {
            string startColumn = filelist.DataGridView.GetStartImageColumnName();

            List<DisplayItemInfo> sortedDisplayItemInfoList = _userSettingAccesser.Items;

            List<DisplayItemInfo> visibleItemList = new List<DisplayItemInfo>();
            List<DisplayItemInfo> invisibleItemList = new List<DisplayItemInfo>();

            foreach (DisplayItemInfo itemInfo in _userSettingAccesser.Items)
            {
                // Each saved column name, except for the rating item, must exist in the grid. A
                // name that is not found returns null, and the property reads below would then
                // throw.
                DataGridViewColumn currentColumn = filelist.DataGridView.Columns[itemInfo.columnName];
                DisplayItemInfo currentInfo = new DisplayItemInfo();

                // The rating item takes its state and name from the grid's start-image column, not
                // from the column name stored with the setting.
                if (itemInfo.itemId.Equals(DisplayItemId.Rating))
                {
                    currentColumn = filelist.DataGridView.Columns[startColumn];
                    currentInfo.position = currentColumn.DisplayIndex;
                    currentInfo.visible = currentColumn.Visible;
                    currentInfo.width = currentColumn.Width;
                    currentInfo.columnName = currentColumn.Name;
                    currentInfo.columnHeaderText = itemInfo.columnHeaderText;
                    currentInfo.itemId = itemInfo.itemId;
                }
                else
                {
                    currentInfo.position = currentColumn.DisplayIndex;
                    currentInfo.visible = currentColumn.Visible;
                    currentInfo.width = currentColumn.Width;
                    currentInfo.columnName = currentColumn.Name;
                    currentInfo.columnHeaderText = itemInfo.columnHeaderText;
                    currentInfo.itemId = itemInfo.itemId;
                }

                if (currentColumn.Visible)
                {
                    visibleItemList.Add(currentInfo);
                }
                else
                {
                    invisibleItemList.Add(currentInfo);
                }
            }

            visibleItemList.Sort();
            invisibleItemList.Sort();

            List<DisplayItemInfo> writeSettingItem = new List<DisplayItemInfo>();
            int writeSettingItemPosition = 0;
            foreach (DisplayItemInfo setTableInfo in visibleItemList)
            {
                DisplayItemInfo insertData = new DisplayItemInfo();
                insertData = setTableInfo;
                // Overwrites each position with a running counter, so saved positions are dense
                // and continue from the visible group into the hidden group.
                insertData.position = writeSettingItemPosition;
                writeSettingItem.Add(insertData);
                writeSettingItemPosition++;
            }

            foreach (DisplayItemInfo setTableInfo in invisibleItemList)
            {
                DisplayItemInfo insertData = new DisplayItemInfo();
                insertData = setTableInfo;
                insertData.position = writeSettingItemPosition;
                writeSettingItem.Add(insertData);
                writeSettingItemPosition++;
            }

            _userSettingAccesser.Items = writeSettingItem;

            _userSettingAccesser.Items = writeSettingItem;

        }

        #endregion

        #region behavior

        /// <summary>
        /// Adds a playlist of the given kind to a target and returns its name. It returns an empty
        /// string after showing an error when the per-kind limit is reached or the database add
        /// fails.
        /// </summary>
        private string CreateNewPlylist(uint targetId, TreeViewPlaylistIcon iconType,
                                string defauleName, PlaylistContentsKind kind)
        {
            bool result = false;
            bool playlistContainsError = false;

            Dictionary<string, string> playlistNames = null;
            Dictionary<string, string> altogetherPlaylists = null;

            playlistNames = _dbMaster.GetAllPlaylistNames(targetId, kind);
            altogetherPlaylists = _dbMaster.GetAllPlaylistNames(targetId, PlaylistContentsKind.All);

            // The limit counts only playlists of the requested kind, while name uniqueness below
            // is checked against playlists of all kinds.
            if (playlistNames.Count >= (int)(PlaylistDefines.MaxPlaylistAllowLimit))
            {
                playlistContainsError = true;
            }

            if (playlistContainsError.Equals(true))
            {
                MessageBox.Show(Resources.String_PlaylistExeedAllowLimit, this.ProductName,
                   MessageBoxButtons.OK, MessageBoxIcon.Error);

                return string.Empty;
            }

            string newPlaylistName = CreateNewPlaylistName(altogetherPlaylists, defauleName);

            try
            {
                _dbMaster.AddNewPlaylist(targetId,
                newPlaylistName, kind);

                result = true;

            }
            catch (MusicRecordException ex)
            {
                string message = null;

                // A RecordExists error gets the duplicate-name message. Every other database error
                // gets the generic failure message.
                if (ex.errorType == MusicRecordException.ErrorType.RecordExists)
                {
                    message = Resources.String_SamePlaylistNameErrorForAddNewPlaylist;
                }
                else
                {
                    message = Resources.String_UnknownErrorForAddNewPlaylist;
                }

                MessageBox.Show(message, this.ProductName,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            playlistNames.Clear();
            playlistNames = null;

            altogetherPlaylists.Clear();
            altogetherPlaylists = null;

            if (!result)
            {
                return string.Empty;
            }

            return newPlaylistName;
        }

        /// <summary>
        /// Appends "(n)" with the smallest n until no existing value matches. Example: with "List"
        /// and "List(1)" present, the result is "List(2)". Matching is against the dictionary's
        /// values, using ordinary case-sensitive string equality.
        /// </summary>
        private string CreateNewPlaylistName(Dictionary<string, string> dictPlaylistName, string candidateName)
        {
            int idx = 0;
            string newName = candidateName;
            while (dictPlaylistName.ContainsValue(newName))
            {
                idx++;
                newName = candidateName + "(" + idx.ToString() + ")";
            }
            return newName;
        }

        /// <summary>
        /// Creates the database file when it is missing, runs cleanup, opens it and takes the song
        /// snapshot. It then removes unavailable targets and their dynamic playlists, and builds a
        /// per-target record of the removed playlists with their icons before reading the device
        /// list.
        /// </summary>
        private void InitializeDataBase()
        {
            // Check if AppData DB exist
            if (!File.Exists(_localAppDataPath))
            {
                DatabaseUpdater.CreateDatabase(_localAppDataPath);
            }

            DatabaseUpdater.CleanupEvery(_localAppDataPath);

            // The connection string handed to OpenDatabase is just the file path.
            _dbConnectionString = _localAppDataPath;

            this._dbMaster.OpenDatabase(_dbConnectionString);
            this._songSnapshot = _dbMaster.CreateSnapshot();


            // Starts empty and is passed to both delete calls. The loop below works on whatever
            // targets the list holds afterwards.
            IList<TargetModel> targets = new List<TargetModel>();

            DatabaseUpdater.DeleteUnavailableTarget(
                this._dbMaster,
                ModelBrowseForm.GetSOLBETORModels(ModelBrowseForm.DeviceType.USB |
                    ModelBrowseForm.DeviceType.CD),
                targets);

            // 存在しないターゲットに属する動的プレイリストを削除します。
            DatabaseUpdater.DeleteUnavailableDynamicPlaylist(this._dbMaster, targets);

            // 削除対象のプレイリスト情報を作成
            _deletePlaylistByImportedSOLBETOR2DB = new Dictionary<uint, DeleteTargetPlaylistItem>();
            // Targets that share an ID share one entry, and their playlists are appended to the
            // same list.
            foreach (TargetModel target in targets)
            {
                List<DeletePlaylisItem> playlistData = new List<DeletePlaylisItem>();
                DeleteTargetPlaylistItem itemInfos = null;

                if (_deletePlaylistByImportedSOLBETOR2DB.ContainsKey(target.ID))
                {
                    itemInfos = _deletePlaylistByImportedSOLBETOR2DB[target.ID];
                }
                else
                {
                    itemInfos = new DeleteTargetPlaylistItem(target.Name, target.Icon.CreateBitmap(), playlistData);

                    _deletePlaylistByImportedSOLBETOR2DB.Add(target.ID, itemInfos);
                }

                foreach (PlaylistModel playlist in target.Playlists)
                {
                    // Defaults to the static-playlist icon. Only Dynamic switches it, so any other
                    // kind keeps the static icon.
                    IxdavoLibraryTargetTreeViewNodeIconIndex imgIdx =
                        IxdavoLibraryTargetTreeViewNodeIconIndex.StaticPlaylist;

                    switch (playlist.Kind)
                    {
                        case PlaylistModel.EnumKind.Static:
                            break;

                        case PlaylistModel.EnumKind.Dynamic:
                            imgIdx = IxdavoLibraryTargetTreeViewNodeIconIndex.DynamicPlaylist;
                            break;
                    }

                    itemInfos.PlaylistInfos.Add(
                        new DeletePlaylisItem(playlist.Name, imgIdx));
                }
            }

            this._dbDevices = this._dbMaster.ReadDevices();

        }

        #endregion

        #region MainMenu - Database: Cleanup

        private void mainMenu_FileMenu_CleanupDatabase_Click(object sender, EventArgs e)
        {
            string caption = Resources.String_CleanupDatabase;

            string message;
            using (var sw = new StringWriter())
            {
                sw.WriteLine(Resources.String_Message_OptimizeDatabase);
                sw.WriteLine(Resources.String_Message_RequiresLongTime);
                sw.Write(Resources.String_Confirm_Execute);
                sw.Flush();
                message = sw.ToString();
            }

            // The busy state is entered before the confirmation dialog, so background work is
            // already paused while the user decides. The No branch leaves it again at once.
            SubDelegate fnEnterSpecialBusy = delegate()
            {
                //この中に注入された処理の間はBG系の処理が止まる。
                this.BackgroundAnalyzeSuspend();
                this.backgroundFP.Suspend();
                this.PlaybackSuspendBeforeSynchronization();
                StopTargetFileSystemWatcher();
            };

            Utility.SubDelegate fnLeaveSpecialBusy = delegate()
            {
                // Resumes exactly one of the two: the fingerprint analyzer if it is still
                // suspended, otherwise the general background analysis. The watcher and playback
                // are restored in either case.
                if (this.backgroundFP.IsSuspended)
                {
                    this.backgroundFP.Resume();
                }
                else
                {
                    this.BackgroundAnalyzeResume();
                }
                UpdateTargetFileSystemWatcher();
                this.PlaybackResumeAfterSynchronization();
            };

            fnEnterSpecialBusy();

            // No is the default button, so pressing Enter does not start the long operation.
            if (MessageBox.Show(this,
                                message, caption,
                                MessageBoxButtons.YesNo,
                                MessageBoxIcon.Question,
                                MessageBoxDefaultButton.Button2) == DialogResult.No)
            {
                fnLeaveSpecialBusy();
                return;
            }

            ProgressForm frm = new ProgressForm();
            try
            {
                // Set by FormClosing whenever a close goes ahead. The scan loop and the delete
                // callback poll it to stop early.
                bool bCancel = false;

                frm.cancelButton.Click
                    += delegate(object s1, EventArgs e1)
                    {
                        frm.Close();
                    };

                frm.FormClosing +=
                    delegate(object send1, FormClosingEventArgs arg1)
                    {
                        // While the cancel button is disabled during the vacuum, user close
                        // attempts are refused. Programmatic Close is also reported as
                        // UserClosing, which is why closeDelegate re-enables the button before
                        // closing.
                        if (arg1.CloseReason == CloseReason.UserClosing)
                        {
                            if (!frm.cancelButton.Enabled)
                            {
                                arg1.Cancel = true;   // do not close yet.
                                return;
                            }
                        }

                        bCancel = true;
                    };

                var closeDelegate = new Zalnodor.Utility.SubDelegate(
                    delegate()
                    {
                        frm.cancelButton.Enabled = true;
                        frm.Close();
                    });

                frm.Text = this.ProductName;
                frm.filePathLabel.Text = Resources.String_Message_Wait;
                frm.fileImportProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;

                // The scan and the delete run inside Shown on the UI thread, with DoEvents keeping
                // the dialog responsive. Only the vacuum runs on another thread.
                frm.Shown +=
                    delegate(object s1, EventArgs e1)
                    {

                        var missings = new List<string>();

                        using (var itemView = new DataView())
                        {
                            itemView.Table = _MasterDatabaseAccessor2.GetTable(_dbMaster, "T_SONG_MASTER");

                            // set view sort key so that DataTable.Select will be efficient
                            itemView.Sort = "IMPORT_FOLDER, FILE_NAME";

                            if (0 < itemView.Count) {
                                frm.fileImportProgressBar.Minimum = 0;
                                frm.fileImportProgressBar.Maximum = itemView.Count;
                                frm.fileImportProgressBar.Value = 0;

                                // switch to determined (not Marquee) mode
                                frm.fileImportProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Blocks;
                                frm.filePathLabel.Text = Resources.String_Progress_ScanMissingFiles;
                                frm.fileNumberLabel.Text = "0%";
                            }

                            // Progress shows the share of rows already passed. Example: with 200
                            // rows, i = 50 shows "25%"; the last row, i = 199, shows 99%.
                            foreach (var i in LoopContext.Counter(itemView.Count))
                            {
                                var dataRow = itemView[i].Row;

                                string SONG_ID = (string)dataRow["SONG_ID"];
                                string FILE_NAME = (string)dataRow["FILE_NAME"];
                                string IMPORT_FOLDER = (string)dataRow["IMPORT_FOLDER"];

                                // A row counts as missing when its import folder cannot be
                                // resolved to a real path, or when the file is not in that folder.
                                string realPath = _managedPathContext.GetRealPath(new ManagedFilePath(IMPORT_FOLDER));
                                if (realPath == string.Empty || !File.Exists(Path.Combine(realPath, FILE_NAME)))
                                {
                                    missings.Add(SONG_ID);
                                }

                                frm.fileImportProgressBar.Value = i;
                                frm.fileNumberLabel.Text = string.Format("{0}%", i * 100 / itemView.Count);

                                Application.DoEvents();

                                if (bCancel)
                                {
                                    // BeginInvoke defers the close until after this Shown handler
                                    // has returned.
                                    frm.BeginInvoke(closeDelegate);
                                    return;
                                }
                            }
                        }

                        if (0 < missings.Count)
                        {
                            frm.fileImportProgressBar.Minimum = 0;
                            frm.fileImportProgressBar.Maximum = missings.Count;
                            frm.fileImportProgressBar.Value = 0;

                            // switch to determined (not Marquee) mode
                            frm.fileImportProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Blocks;
                            frm.filePathLabel.Text = Resources.String_Progress_CleanupRecoeds;
                            frm.fileNumberLabel.Text = "0%";
                        }

                        // Deletes the collected song IDs, reporting progress per phase. Example:
                        // phase 3 of 12 shows "25%". Returning false from the callback asks the
                        // delete to stop once cancel is set.
                        this._dbMaster.DeleteSongs(0, missings,
                            delegate(int nPhase, int nTotalPhase)
                            {
                                frm.fileImportProgressBar.Value = nPhase;
                                frm.fileNumberLabel.Text = string.Format("{0}%", nPhase * 100 / nTotalPhase);

                                Application.DoEvents();

                                return !bCancel;
                            });

                        if (bCancel)
                        {
                            frm.BeginInvoke(closeDelegate);
                            return;
                        }

                        frm.fileImportProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
                        frm.filePathLabel.Text = Resources.String_Progress_VacuumDatabase;
                        frm.fileNumberLabel.Text = string.Empty;

                        // Disabling cancel makes FormClosing refuse user closes, because the
                        // vacuum call takes no cancel callback.
                        frm.cancelButton.Enabled = false;

                        // Runs Vacuum on a thread-pool thread through the delegate's BeginInvoke.
                        // The completion callback marshals the close back to the dialog's UI
                        // thread with frm.BeginInvoke.
                        Zalnodor.Utility.SubDelegate by
                            = new Zalnodor.Utility.SubDelegate(this._dbMaster.Vacuum);
                        by.BeginInvoke(
                            new AsyncCallback(
                                delegate(IAsyncResult ar)
                                {
                                    frm.BeginInvoke(closeDelegate);
                                }), null);
                    };

                frm.ShowDialog(this);
            }
            finally
            {
                // Runs on every path once the dialog ends, including cancellation partway through.
                // It resets analysis progress, disposes the dialog, reselects the song snapshot,
                // refreshes the views and leaves the busy state.
                if (_backgroundAnalyzeModule != null)
                {
                    _backgroundAnalyzeModule.ResetProgress();
                }

                frm.Dispose();

                ((ISongSnapshotSelector)this._dbMaster).SelectSnapshot(
                    this._songSnapshot,
                    this._songSelectParams,
                    this._songFilterParams);

                RefreshViewWithoutTargetView();

                fnLeaveSpecialBusy();

            }
        }

        #endregion
    }
}
