/*
 * Shows the options dialog, loads each page's controls from the user settings and the master
 * database, and writes them back only when OK is clicked. The four-argument constructor builds
 * every page. The two-argument constructor keeps only the song-lookup page. Each Initialize method
 * fills one page, and okButton_Click calls the matching Finalize methods, so changes made before
 * Cancel are never stored. The watch-folder list view and _watchFoldersWorkList are kept in step,
 * and the CheckedChanged handlers keep at least one box checked in each group. The delete button
 * removes stored lookup data through a progress dialog, inside a database transaction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

using Zalnodor.Controls;
using Zalnodor.DataManager;
using Zalnodor.Music.Database;
using Zalnodor.Properties;

namespace Zalnodor
{
    public partial class OptionSettingForm : IxdavoForm
    {
        /// <summary>
        /// Source of the watch-folder list and the lookup-data tables, and the target of
        /// WriteWatchFolders when OK is pressed; it must be assigned before any Initialize method
        /// runs.
        /// </summary>
        private IMasterDatabase2 _dbMaster;
        /// <summary>
        /// Holds the display-item, transfer, file-type and lookup settings that the Initialize
        /// methods read and the Finalize methods write back.
        /// </summary>
        private UserSettingAccesser userSettingAccesser;
        private DataGridView _fileListView = null;
        /// <summary>
        /// Called by the update button with an UpdateLibraryEventArgs carrying the current working
        /// folder list; only the four-argument constructor sets it.
        /// </summary>
        private EventHandler _updateLibraryHandler;
        /// <summary>
        /// Left at its default of 0 (All) by the four-argument constructor; the lookup-only
        /// constructor sets OnlyLookupSongInfo, which limits what okButton_Click saves.
        /// </summary>
        private OptionSettingType _optionSettingType;
        /// <summary>
        /// Working copy of the watch folders, kept in step with folderPathListView. It is written
        /// to the database only on OK, and it is the instance passed to the update handler.
        /// </summary>
        private IList<string> _watchFoldersWorkList = new List<string>();
        /// <summary>
        /// Set once the stored lookup data has been deleted, so the caller can read
        /// IsDeleteArtistAlbumInfo after the dialog closes.
        /// </summary>
        private bool _isDeleteArtistAlbumInfo;

        /// <summary>
        /// Function:
        /// update library event args
        /// </summary>
        public class UpdateLibraryEventArgs : EventArgs
        {
            private IList<string> _WatchFolders;
            /// <summary>
            /// Initializes a new instance with the watch folders to update.
            /// </summary>
            /// <param name="watchFolders"></param>
            public UpdateLibraryEventArgs(IList<string> watchFolders)
            {
                // Keeps the reference it is given, so the handler sees the form's live working
                // list rather than a snapshot.
                _WatchFolders = watchFolders;
            }

            /// <summary>
            /// WatchFolders get;
            /// </summary>
            public IList<string> WatchFolders
            {
                get
                {
                    return _WatchFolders;
                }
            }
        }

        /// <summary>
        /// Function:
        /// LanguageInfo
        /// </summary>
        private class LanguageInfo : IComparable
        {
            string _displayName;
            string _languageTag;

            /// <summary>
            /// Pairs a language tag, used as the combo box ValueMember, with a display name, used
            /// as its DisplayMember.
            /// </summary>
            public LanguageInfo(string tag, string name)
            {
                _displayName = name;
                _languageTag = tag;
            }

            #region IComparable メンバ

            /// <summary>
            /// Orders by display name only, so two entries with the same name compare equal
            /// whatever their tags.
            /// </summary>
            public int CompareTo(object obj)
            {
                return string.Compare(this._displayName, (obj as LanguageInfo)._displayName);
            }

            public string DisplayName
            {
                get { return _displayName; }
                set { _displayName = value; }
            }

            public string LanguageTag
            {
                get { return _languageTag; }
                set { _languageTag = value; }
            }
            #endregion
        }

        /// <summary>
        /// Function:
        /// lasso Supported Language
        /// </summary>
        public class LassoSupportedLanguage
        {
            /// <summary>
            /// These tags are the values offered in the language combo box and saved with the
            /// lookup settings. Comparisons against stored values are case-insensitive, so "zh-cn"
            /// stored still matches Chinese.
            /// </summary>
            public const string Japanese = "ja";
            public const string English = "en";
            public const string French = "fr";
            public const string German = "de";
            public const string Spanish = "es";
            public const string Chinese = "zh-CN";
            public const string Korean = "ko";
        }

        /// <summary>
        /// オプション画面の表示種別.
        /// </summary>
        public enum OptionSettingType
        {
            /// <summary>
            /// All is the zero value, so a form that never assigns the type behaves as All.
            /// </summary>
            All = 0,
            OnlyLookupSongInfo = 1,
        }

        /// <summary>
        /// Initializes the dialog with all option pages.
        /// </summary>
        /// <param name="dataBaseMaster"></param>
        /// <param name="userSetting"></param>
        /// <param name="fileListView"></param>
        /// <param name="updateLibraryHandler"></param>
        public OptionSettingForm(IMasterDatabase2 dataBaseMaster, UserSettingAccesser userSetting, DataGridView fileListView, EventHandler updateLibraryHandler)
        {
            // Controls must exist before the Initialize calls below touch them, and those calls
            // read _dbMaster and userSettingAccesser, so both fields are assigned after
            // InitializeComponent and before the first Initialize call.
            this._updateLibraryHandler = updateLibraryHandler;
            InitializeComponent();
            this._dbMaster = dataBaseMaster;
            this.userSettingAccesser = userSetting;
            this._fileListView = fileListView;
            InitializeDisplayItem();
            InitializeFolderWatching();
            InitializeTransferSetting();
            InitializeFileSetting();
            InitializeLookupSongs();
        }

        /// <summary>
        /// Initializes the dialog with the song lookup page only.
        /// </summary>
        /// <param name="dataBaseMaster"></param>
        /// <param name="userSetting"></param>
        public OptionSettingForm(IMasterDatabase2 dataBaseMaster, UserSettingAccesser userSetting)
        {
            // Set before the pages are removed so okButton_Click later skips every Finalize except
            // the lookup one.
            this._optionSettingType = OptionSettingType.OnlyLookupSongInfo;
            InitializeComponent();
            this._dbMaster = dataBaseMaster;
            this.userSettingAccesser = userSetting;
            // Runs before InitializeLookupSongs, so only the lookup page remains; that method can
            // also remove it when AMGEnabled is off.
            this.RemoveTabPageExceptLookupSong();
            InitializeLookupSongs();
        }

        /// <summary>
        /// OnLoad.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OptionSettingForm_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// OnShown.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected override void OnShown(EventArgs e)
        {
            // Gives the tab strip keyboard focus when the dialog first appears, instead of
            // whichever control would get it by default.
            this.optionTabControl.Focus();
            base.OnShown(e);
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Form.Closing"></see> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.ComponentModel.CancelEventArgs"></see> that contains the event data.</param>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
        }

        /// <summary>
        /// 「OK」ボタン押下時に設定を反映する.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void okButton_Click(object sender, EventArgs e)
        {
            // Only the full dialog saves these four pages; in lookup-only mode their tab pages
            // were removed and their controls were never loaded.
            if (this._optionSettingType == OptionSettingType.All)
            {
                //表示項目
                this.FinalizeDisplaySetting();
                //フォルダ監視
                this.FinalizeFolderWatchingSetting();
                //転送時の動作
                this.FinalizeTransferSetting();
                //インポートファイルタイプ設定情報の登録
                this.FinalizeFileSettingInfo();
            }

            // This condition holds for both modes, so lookup settings are saved whenever
            // AMGEnabled is on. okButton has DialogResult.OK, so the form closes after this
            // handler returns.
            if (this._optionSettingType == OptionSettingType.All
                || OptionSettingType.OnlyLookupSongInfo == this._optionSettingType)
            {
                // The lookup controls are only loaded when AMGEnabled is on, so saving is gated by
                // the same flag to avoid writing values from unloaded controls.
                if (Settings.Default.AMGEnabled)
                {
                    //楽曲情報ルックアップ
                    this.FinalizeLookupSongInfo();
                }
            }
        }

        /// <summary>
        /// 表示項目を初期化する.
        /// </summary>
        private void InitializeDisplayItem( )
        {
            // Only items flagged visible tick a box; every box starts unchecked, so a hidden item
            // simply stays unchecked.
            List<DisplayItemInfo> dispItems = this.userSettingAccesser.SelectedItems;
            foreach ( DisplayItemInfo dispItem in dispItems )
            {
                if ( dispItem.visible )
                {
                    SetDisplayItemChecked( dispItem.itemId );
                }
            }

            if (!Zalnodor.Properties.Settings.Default.AMGEnabled)
            {
                checkBoxDisplayItem_TrackLookupStatus.Visible = false;
                checkBoxDisplayItem_TrackLookupStatus.Checked = false;
            }
            bool isVisivlAerly = false;
            bool isVisivlAnalyzeStatus = false;
            isVisivlAerly = true;
            isVisivlAnalyzeStatus = true;
            checkBoxDisplayItem_TrackLookupStatus.Visible = isVisivlAerly;
            checkBoxDisplayItem_AnalyzeStatus.Visible = isVisivlAnalyzeStatus;

            if (!isVisivlAerly)
            {
                if (isVisivlAnalyzeStatus)
                {
                    checkBoxDisplayItem_AnalyzeStatus.Location = checkBoxDisplayItem_TrackLookupStatus.Location;
                }
            }
        }

        /// <summary>
        /// 項目が有効（表示）する場合は、チェックをつける.
        /// </summary>
        /// <param name="itemId">The item id.</param>
        private void SetDisplayItemChecked( DisplayItemId itemId )
        {
            // Title アイテムはオプションの対象でないため省く
            switch ( itemId )
            {
                // Each DisplayItemId with a checkbox maps to exactly one box. Title and any other
                // id fall to default and leave every box as it is.
                case DisplayItemId.ArtistName:
                    checkBoxDisplayItem_Artist.Checked = true;
                    break;
                case DisplayItemId.AlbumName:
                    checkBoxDisplayItem_Album.Checked = true;
                    break;
                case DisplayItemId.Bitrate:
                    checkBoxDisplayItem_Bitrate.Checked = true;
                    break;
                case DisplayItemId.EncodeType:
                    checkBoxDisplayItem_EncodeFormat.Checked = true;
                    break;
                case DisplayItemId.Comment:
                    checkBoxDisplayItem_Comment.Checked = true;
                    break;
                case DisplayItemId.Composer:
                    checkBoxDisplayItem_Composer.Checked = true;
                    break;
                case DisplayItemId.Publisher:
                    checkBoxDisplayItem_Publisher.Checked = true;
                    break;
                case DisplayItemId.CreatedDay:
                    checkBoxDisplayItem_CreateDate.Checked = true;
                    break;
                case DisplayItemId.Duration:
                    checkBoxDisplayItem_Duration.Checked = true;
                    break;
                case DisplayItemId.FileName:
                    checkBoxDisplayItem_FileName.Checked = true;
                    break;
                case DisplayItemId.FilePath:
                    checkBoxDisplayItem_FilePath.Checked = true;
                    break;
                case DisplayItemId.FileSize:
                    checkBoxDisplayItem_FileSize.Checked = true;
                    break;
                case DisplayItemId.GenreName:
                    checkBoxDisplayItem_Genre.Checked = true;
                    break;
                case DisplayItemId.Rating:
                    checkBoxDisplayItem_Rating.Checked = true;
                    break;
                case DisplayItemId.RegisterdDay:
                    checkBoxDisplayItem_RegistrationDate.Checked = true;
                    break;
                case DisplayItemId.SamplingRate:
                    checkBoxDisplayItem_SamplingFrequency.Checked = true;
                    break;
                case DisplayItemId.TrackNumber:
                    checkBoxDIsplayItem_TrackNumber.Checked = true;
                    break;
                case DisplayItemId.SongWriter:
                    checkBoxDisplayItem_SongWriter.Checked = true;
                    break;
                case DisplayItemId.Year:
                    checkBoxDisplayItem_Year.Checked = true;
                    break;
                case DisplayItemId.AnalyzeStatus:
                    checkBoxDisplayItem_AnalyzeStatus.Checked = true;
                    break;
                case DisplayItemId.AlbumArt:
                    this.checkBoxDisplayItem_AlbumArt.Checked = true;
                    break;
                case DisplayItemId.LastSyncDate:
                    //ファイルと最終同期日時ではなく、最終同期日時
                    checkBoxDisplayItem_LastSyncDate.Checked = true;
                    break;
                case DisplayItemId.TrackLooupStatus:
                    this.checkBoxDisplayItem_TrackLookupStatus.Checked = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// オプション画面の表示アイテム設定を取得する.
        /// </summary>
        private void FinalizeDisplaySetting()
        {
            // Rebuilds the whole item list in its stored order and changes only each item's
            // visible flag, so column order and other fields pass through.
            List<DisplayItemInfo> items = this.userSettingAccesser.Items;
            List<DisplayItemInfo> dispItems = new List<DisplayItemInfo>();
            foreach ( DisplayItemInfo item in items )
            {
                DisplayItemInfo dispItem = new DisplayItemInfo();
                dispItem = item;
                switch ( item.itemId )
                {
                    // Title has no checkbox and is forced visible on every save.
                    case DisplayItemId.Title:
                        // タイトルは必須
                        dispItem.visible = true;
                        break;
                    case DisplayItemId.ArtistName:
                        dispItem.visible = this.checkBoxDisplayItem_Artist.Checked;
                        break;
                    case DisplayItemId.AlbumName:
                        dispItem.visible = this.checkBoxDisplayItem_Album.Checked;
                        break;
                    case DisplayItemId.Bitrate:
                        dispItem.visible = this.checkBoxDisplayItem_Bitrate.Checked;
                        break;
                    case DisplayItemId.EncodeType:
                        dispItem.visible = this.checkBoxDisplayItem_EncodeFormat.Checked;
                        break;
                    case DisplayItemId.Comment:
                        dispItem.visible = this.checkBoxDisplayItem_Comment.Checked;
                        break;
                    case DisplayItemId.Composer:
                        dispItem.visible = this.checkBoxDisplayItem_Composer.Checked;
                        break;
                    case DisplayItemId.Publisher:
                        dispItem.visible = this.checkBoxDisplayItem_Publisher.Checked;
                        break;
                    case DisplayItemId.CreatedDay:
                        dispItem.visible = this.checkBoxDisplayItem_CreateDate.Checked;
                        break;
                    case DisplayItemId.Duration:
                        dispItem.visible = this.checkBoxDisplayItem_Duration.Checked;
                        break;
                    case DisplayItemId.FileName:
                        dispItem.visible = this.checkBoxDisplayItem_FileName.Checked;
                        break;
                    case DisplayItemId.FilePath:
                        dispItem.visible = this.checkBoxDisplayItem_FilePath.Checked;
                        break;
                    case DisplayItemId.FileSize:
                        dispItem.visible = this.checkBoxDisplayItem_FileSize.Checked;
                        break;
                    case DisplayItemId.GenreName:
                        dispItem.visible = this.checkBoxDisplayItem_Genre.Checked;
                        break;
                    case DisplayItemId.Rating:
                        dispItem.visible = this.checkBoxDisplayItem_Rating.Checked;
                        break;
                    case DisplayItemId.RegisterdDay:
                        dispItem.visible = this.checkBoxDisplayItem_RegistrationDate.Checked;
                        break;
                    case DisplayItemId.SamplingRate:
                        dispItem.visible = this.checkBoxDisplayItem_SamplingFrequency.Checked;
                        break;
                    case DisplayItemId.TrackNumber:
                        dispItem.visible = this.checkBoxDIsplayItem_TrackNumber.Checked;
                        break;
                    case DisplayItemId.SongWriter:
                        dispItem.visible = this.checkBoxDisplayItem_SongWriter.Checked;
                        break;
                    case DisplayItemId.Year:
                        dispItem.visible = this.checkBoxDisplayItem_Year.Checked;
                        break;
                    case DisplayItemId.AnalyzeStatus:
                        dispItem.visible = this.checkBoxDisplayItem_AnalyzeStatus.Checked;
                        break;
                    case DisplayItemId.AlbumArt:
                        dispItem.visible = this.checkBoxDisplayItem_AlbumArt.Checked;
                        break;
                    case DisplayItemId.LastSyncDate:
                        dispItem.visible = this.checkBoxDisplayItem_LastSyncDate.Checked;
                        break;
                    case DisplayItemId.TrackLooupStatus:
                        dispItem.visible = this.checkBoxDisplayItem_TrackLookupStatus.Checked;
                        break;
                    default:
                        break;
                }

                // Items whose id hit the default branch are added with the visible value they
                // already had.
                dispItems.Add( dispItem );
            }

            // Assigns the rebuilt list back in one step rather than editing items in place through
            // the accessor.
            this.userSettingAccesser.Items = dispItems;
        }

        /// <summary>
        /// 監視フォルダの初期化する.
        /// </summary>
        private void InitializeFolderWatching( )
        {
            // 起動時Update
            startupUpdateLibraryCheckBox.Checked = this.userSettingAccesser.EnableStartupFolderWatching;

            // 監視フォルダのリスト取得
            IList<string> libraryPaths = this._dbMaster.ReadWatchFolders();
            // SetFolderPath drops duplicates, so a path stored twice appears once in both the list
            // view and the working list.
            foreach (string fullPath in libraryPaths)
            {
                SetFolderPath(fullPath);
            }
            // Sets the update, startup and delete controls to match the loaded list; an empty list
            // also clears the startup checkbox.
            UpdateLibraryButtonEnabled();
        }

        /// <summary>
        /// 監視フォルダ設定情報を登録する.
        /// </summary>
        private void FinalizeFolderWatchingSetting( )
        {
            // 起動時Update
            this.userSettingAccesser.EnableStartupFolderWatching = startupUpdateLibraryCheckBox.Checked;

            // 監視フォルダのリストを保存
            _dbMaster.WriteWatchFolders( _watchFoldersWorkList );
        }

        /// <summary>
        /// 監視フォルダを追加するボタンが押下された場合.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void addFolderButton_Click(object sender, EventArgs e)
        {
            // The dialog is reused for every add, so the description is set each time before
            // showing it.
            folderWatcherBrowserDialog.Description = Resources.String_Option_AddFolderWatchingDiscription;
            // A cancelled browse changes nothing; a chosen path goes through SetFolderPath, so
            // re-adding an existing folder is ignored.
            if (folderWatcherBrowserDialog.ShowDialog().Equals(DialogResult.OK))
            {
                string selectedPath = folderWatcherBrowserDialog.SelectedPath;
                SetFolderPath(selectedPath);

                UpdateLibraryButtonEnabled();
            }
        }

        /// <summary>
        /// 監視フォルダを削除するボタンが押下された場合.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void deleteFolderButton_Click(object sender, EventArgs e)
        {
            if (folderPathListView.SelectedItems.Count > 0)
            {
                // Selected items are copied first because removing them from Items while
                // enumerating SelectedItems would change the collection being enumerated.
                List<ListViewItem> removeList = new List<ListViewItem>();
                foreach (ListViewItem item in folderPathListView.SelectedItems)
                {
                    removeList.Add(item);
                }
                // BeginUpdate and EndUpdate wrap the loop so the list view repaints once after all
                // removals rather than once per item.
                this.folderPathListView.BeginUpdate();
                foreach (ListViewItem item in removeList)
                {
                    this.folderPathListView.Items.Remove(item);
                    // Removal is by the item's text, which matches the path string SetFolderPath
                    // added to the working list.
                    _watchFoldersWorkList.Remove(item.Text);
                }
                this.folderPathListView.EndUpdate();

                UpdateLibraryButtonEnabled();
            }
        }

        /// <summary>
        /// update library button on click.
        /// フォルダを選択してライブラリを更新するボタンが押下された場合
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void updateLibraryButton_Click(object sender, EventArgs e)
        {
            // With no folders there is nothing to update, so the handler is not called; the button
            // is normally disabled in this state anyway.
            if (this._watchFoldersWorkList.Count == 0)
            {
                return;
            }

            // Passes the unsaved working list, so folders added in this session are updated even
            // though they reach the database only on OK.
            this._updateLibraryHandler.Invoke(this, new UpdateLibraryEventArgs(this._watchFoldersWorkList));
        }

        /// <summary>
        /// フォルダウォッチャーのパスを登録する.
        /// </summary>
        /// <param name="folderPath">The folder path.</param>
        private void SetFolderPath(string folderPath)
        {
            // List.Contains uses string equality, so paths that differ only in letter case or a
            // trailing separator count as different folders.
            if (_watchFoldersWorkList.Contains(folderPath).Equals(false))
            {
                ListViewItem item = new ListViewItem(folderPath);
                this.folderPathListView.BeginUpdate();
                this.folderPathListView.Items.Add(item);
                this.folderPathListView.EndUpdate();
                _watchFoldersWorkList.Add(folderPath);
            }
        }

        /// <summary>
        /// フォルダウォッチャーのパスを取得する.
        /// </summary>
        /// <returns>フォルダウォッチャーのパス</returns>
        private string[] GetFolderWatcherPaths( )
        {
            string[] result = new string[this.folderPathListView.Items.Count];

            int i = 0;
            foreach ( ListViewItem var in this.folderPathListView.Items )
            {
                result[i] = var.Text;
                i++;
            }

            return result;
        }

        /// <summary>
        /// 登録パスが0件の場合、ライブラリを更新するボタンを非活性にする
        /// </summary>
        private void UpdateLibraryButtonEnabled()
        {
            // The update button and startup checkbox need at least one folder; the delete button
            // also needs a current selection in the list view.
            if (this._watchFoldersWorkList.Count > 0)
            {
                this.updateButton.Enabled = true;
                this.startupUpdateLibraryCheckBox.Enabled = true;
                if (this.folderPathListView.SelectedItems.Count > 0)
                {
                    this.deleteFolderButton.Enabled = true;
                }
                else
                {
                    this.deleteFolderButton.Enabled = false;
                }
            }
            else
            {
                this.updateButton.Enabled = false;
                this.startupUpdateLibraryCheckBox.Enabled = false;
                // Clearing the checkbox when the list is empty means OK then saves startup
                // updating as off.
                this.startupUpdateLibraryCheckBox.Checked = false;
                this.deleteFolderButton.Enabled = false;
            }
        }

        /// <summary>
        /// 転送設定を初期化する.
        /// </summary>
        private void InitializeTransferSetting( )
        {
            SetTranferSetting();
        }

        /// <summary>
        /// 転送設定をUIに反映させる.
        /// </summary>
        private void SetTranferSetting( )
        {
            // 同名ファイルの場合
            int sameName = this.userSettingAccesser.SameNameSetting;
            // A stored value that matches no case falls to the default label and selects
            // LatestOverwrite, the same value FinalizeTransferSetting starts from.
            switch ( (TrnasSettingSameName)sameName )
            {
                case TrnasSettingSameName.AlwaysOverwrite:	// 常に上書き
                    this.radioButton_SameName_AlwaysOverwrite.Checked = true;
                    break;
                case TrnasSettingSameName.LatestOverwrite:	// 新しいファイルは上書き（古いファイルは転送しない）
                // Placing default beside LatestOverwrite makes that option the fallback for
                // unknown stored values.
                default:
                    this.radioButton_SameName_LatestOverwrite.Checked = true;
                    break;
                case TrnasSettingSameName.NotOverwrite:	// 上書きしない
                    this.radioButton_SameName_NotOverwrite.Checked = true;
                    break;
                case TrnasSettingSameName.StopAndDialog:	// 途中で止めてダイアログを表示する
                    this.radioButton_SameName_StopAndDialog.Checked = true;
                    break;
            }

            // 転送されない場合
            int notTrans = this.userSettingAccesser.NotTransferSetting;
            // Any value other than Continue, including unknown ones, selects StopAndDialog.
            switch ( (TrnasSettingNotTrnas)notTrans )
            {
                case TrnasSettingNotTrnas.StopAndDialog:	// 途中で止めてダイアログを表示する
                default:
                    this.radioButton_NotTrans_StopAndDialog.Checked = true;
                    break;
                case TrnasSettingNotTrnas.Continue:		// 途中であっても続行する
                    this.radioButton_NotTrans_Continue.Checked = true;
                    break;
            }
        }

        /// <summary>
        /// 転送設定の選択内容を登録する.
        /// </summary>
        private void FinalizeTransferSetting( )
        {
            // 同名ファイルの転送設定
            int sameName = (int)TrnasSettingSameName.LatestOverwrite;
            // The radio buttons share one group box, so at most one is checked; the starting value
            // only survives when none is checked.
            if ( this.radioButton_SameName_AlwaysOverwrite.Checked )
            {
                sameName = (int)TrnasSettingSameName.AlwaysOverwrite;
            }
            else if ( this.radioButton_SameName_LatestOverwrite.Checked )
            {
                sameName = (int)TrnasSettingSameName.LatestOverwrite;
            }
            else if ( this.radioButton_SameName_NotOverwrite.Checked )
            {
                sameName = (int)TrnasSettingSameName.NotOverwrite;
            }
            else if ( this.radioButton_SameName_StopAndDialog.Checked )
            {
                sameName = (int)TrnasSettingSameName.StopAndDialog;
            }
            this.userSettingAccesser.SameNameSetting = sameName;

            // 転送されない場合の動作設定
            int notTrans = (int)TrnasSettingNotTrnas.StopAndDialog;
            // StopAndDialog is both the starting value and the first test, so an unset group is
            // saved as StopAndDialog.
            if ( this.radioButton_NotTrans_StopAndDialog.Checked )
            {
                notTrans = (int)TrnasSettingNotTrnas.StopAndDialog;
            }
            else if ( this.radioButton_NotTrans_Continue.Checked )
            {
                notTrans = (int)TrnasSettingNotTrnas.Continue;
            }
            this.userSettingAccesser.NotTransferSetting = notTrans;
        }

        /// <summary>
        /// インポートファイル設定の初期化.
        /// </summary>
        private void InitializeFileSetting( )
        {
            // Setting a box to true raises checkBoxFileType_CheckedChanged, but at least one box
            // is then checked, so that handler never re-checks anything during loading.
            UserSettingEnableFileType fileType = this.userSettingAccesser.LoadFileSettingInfo();

            this.checkBoxFileTypeMP3.Checked = fileType.EnableMP3;
            this.checkBoxFileTypeWMA.Checked = fileType.EnableWMA;
            this.checkBoxFileTypeWAV.Checked = fileType.EnableWAV;
            this.checkBoxFileTypeM4A.Checked = fileType.EnabelM4A;
            this.checkBoxFileTypeFLAC.Checked = fileType.EnableFLAC;

            this.checkBoxVideoFileTypeMP4.Checked = fileType.EnableMP4;
            this.checkBoxVideoFileTypeWMV.Checked = fileType.EnableWMV;
            this.checkBoxVideoFileTypeAVI.Checked = fileType.EnableAVI;

            // The three video flags are folded into one value for the empty-selection check below.
            bool checkedVideo = ( fileType.EnableMP4
                               || fileType.EnableWMV
                               || fileType.EnableAVI );

            // If the stored settings enable no type at all, MP3 is ticked so the import always has
            // at least one file type. Example: all eight flags false leaves MP3 checked and
            // nothing else.
            if (!checkBoxFileTypeMP3.Checked && 
                !checkBoxFileTypeWMA.Checked &&
                !checkBoxFileTypeWAV.Checked &&
                !checkBoxFileTypeM4A.Checked &&
                !checkBoxFileTypeFLAC.Checked &&
                !checkedVideo)
            {
                checkBoxFileTypeMP3.Checked = true;
            }
        }

        /// <summary>
        /// インポートファイル設定情報の登録.
        /// </summary>
        private void FinalizeFileSettingInfo()
        {
            // Builds a fresh settings object from the eight checkboxes, so every flag is written
            // on each save.
            UserSettingEnableFileType enableFileType = new UserSettingEnableFileType();

            enableFileType.EnableMP3 = this.checkBoxFileTypeMP3.Checked;
            enableFileType.EnableWMA = this.checkBoxFileTypeWMA.Checked;
            enableFileType.EnableWAV = this.checkBoxFileTypeWAV.Checked;
            enableFileType.EnabelM4A = this.checkBoxFileTypeM4A.Checked;
            enableFileType.EnableFLAC = this.checkBoxFileTypeFLAC.Checked;

            enableFileType.EnableMP4 = this.checkBoxVideoFileTypeMP4.Checked;
            enableFileType.EnableWMV = this.checkBoxVideoFileTypeWMV.Checked;
            enableFileType.EnableAVI = this.checkBoxVideoFileTypeAVI.Checked;

            this.userSettingAccesser.SaveFileSettingInfo(enableFileType);
        }
        /// <summary>
        /// 楽曲情報ルックアップを初期化する.
        /// </summary>
        private void InitializeLookupSongs()
        {
            // When AMGEnabled is off the lookup controls are not loaded and the page is removed
            // from the tab control.
            if (Zalnodor.Properties.Settings.Default.AMGEnabled)
            {
                LookupSongSettingInfo info = userSettingAccesser.LoadLookupSongSettingInfo();

                //コンボボックスアイテムの作成
                List<LanguageInfo> infos = this.GetLanguageInfoList();

                //comboBoxに表示アイテム追加
                comboBoxLanguage.DisplayMember = "DisplayName";
                comboBoxLanguage.ValueMember = "LanguageTag";
                // DisplayMember and ValueMember are set before DataSource so the bound items show
                // their display names as soon as they are bound.
                comboBoxLanguage.DataSource = infos;

                LanguageInfo selectedLanguage = null;
                LanguageInfo defauldLanguage = null;
                //表示コンボボックス言語を前回で設定した位置に移動
                foreach (LanguageInfo language in comboBoxLanguage.Items)
                {
                    // Stops at the first tag matching the stored language, ignoring case. English
                    // is remembered while scanning, so if nothing matches, the loop runs to the
                    // end and English is always found. Example: stored "it" matches nothing, so
                    // English is selected.
                    if (language.LanguageTag.ToLower() == info.Language.ToLower())
                    {
                        selectedLanguage = language;
                        break;
                    }
                    else if (language.LanguageTag.ToLower() == LassoSupportedLanguage.English.ToLower())
                    {
                        defauldLanguage = language;
                    }
                }

                // Falls back to English when the stored language is not one of the seven offered.
                if (selectedLanguage != null)
                {
                    comboBoxLanguage.SelectedItem = selectedLanguage;
                }
                else
                {
                    comboBoxLanguage.SelectedItem = defauldLanguage;
                }

                // Each box reflects one bit of the stored mask. Setting a box to true raises
                // checkBox_LookupReplaceData_CheckedChanged, but a box left false raises nothing,
                // so a mask with no bits set leaves all eight unchecked.
                checkBox_LookupSongName.Checked = this.IsReplaceData(info.MaskFlag, AmgReplaceDataFlags.SongName);
                checkBox_LookupAlbumName.Checked = this.IsReplaceData(info.MaskFlag, AmgReplaceDataFlags.AlbumName);
                checkBox_LookupArtistName.Checked = this.IsReplaceData(info.MaskFlag, AmgReplaceDataFlags.ArtistName);
                checkBox_LookupGenreName.Checked = this.IsReplaceData(info.MaskFlag, AmgReplaceDataFlags.GenreName);
                checkBox_LookupTrackNo.Checked = this.IsReplaceData(info.MaskFlag, AmgReplaceDataFlags.TrackNo);
                checkBox_LookupYear.Checked = this.IsReplaceData(info.MaskFlag, AmgReplaceDataFlags.Year);
                checkBox_LookupPublisher.Checked = this.IsReplaceData(info.MaskFlag, AmgReplaceDataFlags.Publisher);
                checkBox_LookupComposer.Checked = this.IsReplaceData(info.MaskFlag, AmgReplaceDataFlags.Composer);

                // The delete button starts disabled when the two lookup tables have no rows that
                // pass GetLassoInfoCount's filters.
                long infoCount = GetLassoInfoCount();
                if (infoCount == 0)
                {
                    this.buttonDelete.Enabled = false;
                }
            }
            else
            {
                // Removing the page also takes its controls out of the tab control, and
                // okButton_Click skips the lookup save under the same flag.
                this.optionTabControl.Controls.Remove(this.lookupSongTabPage);
            }
        }

        /// <summary>
        /// 楽曲情報の置換え項目が指定したフラグであるかどうかを判定する.
        /// </summary>
        /// <param name="mask">検査対象</param>
        /// <param name="flag">検査フラグ</param>
        /// <returns>true:フラグが立っている　false:フラグが立っていない</returns>
        private bool IsReplaceData(uint mask, AmgReplaceDataFlags flag)
        {
            // True only when every bit of flag is set in mask. Example: mask 0b0101 with flag
            // 0b0100 gives 0b0100, so true; with flag 0b0010 it gives 0, so false.
            if ((mask & (uint)flag) == (uint)flag)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 楽曲情報ルックアップで対応している言語をリストで返す.
        /// </summary>
        /// <returns></returns>
        private List<LanguageInfo> GetLanguageInfoList()
        {
            // The list order is the order passed to the combo box; names come from resources, so
            // the display text follows the resource language.
            List<LanguageInfo> infos = new List<LanguageInfo>();
            infos.Add(new LanguageInfo(LassoSupportedLanguage.Japanese, Resources.String_Lang_Japanese));
            infos.Add(new LanguageInfo(LassoSupportedLanguage.English, Resources.String_Lang_English));
            infos.Add(new LanguageInfo(LassoSupportedLanguage.French, Resources.String_Lang_French));
            infos.Add(new LanguageInfo(LassoSupportedLanguage.German, Resources.String_Lang_German));
            infos.Add(new LanguageInfo(LassoSupportedLanguage.Spanish, Resources.String_Lang_Spanish));
            infos.Add(new LanguageInfo(LassoSupportedLanguage.Chinese, Resources.String_Lang_Chinese));
            infos.Add(new LanguageInfo(LassoSupportedLanguage.Korean, Resources.String_Lang_Korean));
            return infos;
        }

        /// <summary>
        /// LookupSongタブ以外を削除する.
        /// </summary>
        private void RemoveTabPageExceptLookupSong()
        {
            // The lookup page is the only one left, which matches the lookup-only type set by the
            // two-argument constructor.
            this.optionTabControl.Controls.Remove(this.displayItemTabPage);
            this.optionTabControl.Controls.Remove(this.folderWatchingTabPage);
            this.optionTabControl.Controls.Remove(this.transferTabPage);
            this.optionTabControl.Controls.Remove(this.fileTabPage);

            // The delete group is hidden in lookup-only mode, so stored lookup data can only be
            // deleted from the full dialog.
            this.groupBoxDeleteLookupSongInfo.Visible = false;
        }

        /// <summary>
        /// 楽曲情報ルックアップの設定情報をDBに登録する.
        /// </summary>
        private void FinalizeLookupSongInfo()
        {
            // Starts from None and ORs in one flag per checked box; the result is saved as an
            // unsigned mask that IsReplaceData reads back. Example: only song name and year
            // checked gives SongName | Year.
            AmgReplaceDataFlags flag = AmgReplaceDataFlags.None;
            if (this.checkBox_LookupSongName.Checked)
            {
                flag = flag | AmgReplaceDataFlags.SongName;
            }
            if (this.checkBox_LookupAlbumName.Checked)
            {
                flag = flag | AmgReplaceDataFlags.AlbumName;
            }
            if (this.checkBox_LookupArtistName.Checked)
            {
                flag = flag | AmgReplaceDataFlags.ArtistName;
            }
            if (this.checkBox_LookupGenreName.Checked)
            {
                flag = flag | AmgReplaceDataFlags.GenreName;
            }
            if (this.checkBox_LookupTrackNo.Checked)
            {
                flag = flag | AmgReplaceDataFlags.TrackNo;
            }
            if (this.checkBox_LookupYear.Checked)
            {
                flag = flag | AmgReplaceDataFlags.Year;
            }
            if (this.checkBox_LookupPublisher.Checked)
            {
                flag = flag | AmgReplaceDataFlags.Publisher;
            }
            if (this.checkBox_LookupComposer.Checked)
            {
                flag = flag | AmgReplaceDataFlags.Composer;
            }

            // Saves the tag of the selected entry, not its display name, so the setting does not
            // depend on the interface language.
            string language = (this.comboBoxLanguage.SelectedItem as LanguageInfo).LanguageTag;

            // The mask and language are saved together as one settings object.
            LookupSongSettingInfo info = new LookupSongSettingInfo((uint)flag, language);
            userSettingAccesser.SaveLookupSongSettingInfo(info);
        }

        /// <summary>
        /// Read by the caller after the dialog closes; buttonDelete_Click sets it to true once
        /// deletion has run.
        /// </summary>
        public bool IsDeleteArtistAlbumInfo
        {
            get
            {
                return _isDeleteArtistAlbumInfo;
            }
            set
            {
                _isDeleteArtistAlbumInfo = value;
            }
        }

        /// <summary>
        /// Amgルックアップ情報を削除する.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void buttonDelete_Click(object sender, EventArgs e)
        {
            // Nothing is deleted unless the user confirms; answering No leaves the data and the
            // button as they are.
            if (MessageBox.Show(Resources.String_Message_AlbumArtistInformationWillBeDeleted, this.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                try
                {
                    // The wait cursor is restored in the finally block, even if the progress
                    // dialog or the deletion throws.
                    this.Cursor = Cursors.WaitCursor;

                    using (GeneralProgressForm dlg = new GeneralProgressForm())
                    {
                        // BackgroundWorkerMethod is handed to the progress form as its work
                        // method, with a null argument.
                        dlg.Setup(BackgroundWorkerMethod, null);
                        dlg.Description = Resources.String_Message_DeleteArtistAndAlbumInfomation;
                        // ShowDialog blocks until the progress form closes, so the lines below run
                        // after the deletion has ended.
                        dlg.ShowDialog();
                    }

                    //終わったら削除はできなくする.
                    buttonDelete.Enabled = false;

                    // Set after the dialog closes, so the caller knows stored lookup data was
                    // removed even if the user later clicks Cancel.
                    this.IsDeleteArtistAlbumInfo = true;

                }
                finally
                {
                    // Runs on every path out of the try block.
                    this.Cursor = Cursors.Default;

                }
            }
        }

        /// <summary>
        /// Adds the counts of rows matching two row filters, one on the song attribute table and
        /// one on the info table. The result only decides whether the delete button starts enabled.
        /// </summary>
        private long GetLassoInfoCount()
        {
            DataView dv = new DataView();
            dv.Table = this._dbMaster.GetSongAttTable();
            // Formats to the filter text "ATT_ID=1004 and ATT_SUB_ID=1 and INT_VALUE1<>0", so a
            // row needs all three conditions to be counted.
            dv.RowFilter = string.Format("{0}={1} and {2}={3} and {4}<>{5}", "ATT_ID", 1004
                                                                           , "ATT_SUB_ID", 1, "INT_VALUE1", 0);

            int count = dv.Count;
            dv.Dispose();

            DataView dv2 = new DataView();
            dv2.Table = this._dbMaster.GetInfoTable();
            // Formats to "ATT_ID=1004 and (ATT_SUB_ID=3 or ATT_SUB_ID=1 or ATT_SUB_ID=2)",
            // counting rows with any of the three sub ids.
            dv2.RowFilter = string.Format("{0}={1} and ({2}={3} or {4}={5} or {6}={7})", "ATT_ID", 1004,
                                                                                         "ATT_SUB_ID", 3,
                                                                                         "ATT_SUB_ID", 1,
                                                                                         "ATT_SUB_ID", 2);
            int count2 = dv2.Count;
            dv2.Dispose();

            // Each int count is widened to long before adding, so the sum cannot overflow int.
            long totalCount = (long)count + (long)count2;
            return totalCount;
        }

        private void BackgroundWorkerMethod(object sender, DoWorkEventArgs e)
        {
            // BeginTrans2 is reached through the MasterDBObject3 type, so the injected database
            // must be that type for this path to work.
            MasterDBObject3 dbMaster = this._dbMaster as MasterDBObject3;
            // The deletion runs inside one transaction; an exception skips Commit, and the using
            // block then disposes the transaction.
            using (IDbTransaction trans = dbMaster.BeginTrans2())
            {
                DeleteAllAlbumArtistInfo(sender, e);
                // Commit runs only after DeleteAllAlbumArtistInfo has returned normally.
                trans.Commit();
            }
        }

        private void DeleteAllAlbumArtistInfo(object sender, DoWorkEventArgs e)
        {
            // The worker comes from sender and is used only to report progress from the deletion
            // callback.
            BackgroundWorker bw = sender as BackgroundWorker;
            int nowPercentage = 0;
            int lastPercentage = 0;
            // The callback receives the current and total counts from DeleteAllAmgLassoInfo and
            // turns them into a whole-number percentage for the progress dialog.
            _dbMaster.DeleteAllAmgLassoInfo((long now, long max) => //作成済みAMG情報とトラックルックアップステータスを削除する.
            {
                nowPercentage = GetPercentage(now, max);
                // Progress is reported only when the whole percentage changes, so a run over
                // 100,000 rows makes at most about 100 reports. Because lastPercentage starts at
                // 0, a 0% value is never reported.
                if (lastPercentage != nowPercentage)
                {
                    bw.ReportProgress(nowPercentage);
                    lastPercentage = nowPercentage;
                }
            });//作成済みAMG情報とトラックルックアップステータスを削除するここまで

            // Marks the worker's result as OK so the progress form can read it after the work
            // finishes.
            e.Result = DialogResult.OK;
        }

        /// <summary>
        /// 現在の値から百分率の値を返します
        /// </summary>
        /// <param name="now">現在の値</param>
        /// <param name="max">最大値</param>
        /// <returns></returns>
        private int GetPercentage(long now, long max)
        {
            // The cast truncates toward zero. Example: now 2 of max 3 is 66.67, which gives 66;
            // now 333 of max 1000 gives 33; now equal to max gives 100.
            int progress = (int)(((double)now / (double)max) * 100);

            return progress;

        }

        private void folderPathListView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            // Re-evaluates the button states on each selection change, so the delete button is
            // enabled only while something is selected.
            UpdateLibraryButtonEnabled();
        }

        private void checkBoxFileType_CheckedChanged(object sender, EventArgs e)
        {
            // Every file-type checkbox on the page is wired to this handler and appears in this
            // array, so the count covers audio and video together.
            CheckBox[] targets = { checkBoxFileTypeMP3, checkBoxFileTypeWMA, checkBoxFileTypeM4A, checkBoxFileTypeFLAC
                                    ,checkBoxFileTypeWAV, checkBoxVideoFileTypeMP4, checkBoxVideoFileTypeWMV, checkBoxVideoFileTypeAVI};
            int checkedValue = 0;
            foreach (CheckBox checkbox in targets)
            {
                if (checkbox.Checked)
                {
                    checkedValue++;
                }
            }
            // If this change would leave no type checked, the box just unchecked is checked again.
            // That raises this handler a second time, which counts one checked box and stops.
            if (checkedValue == 0)
            {
                ((CheckBox)sender).Checked = true;
            }
        }

        private void checkBoxVideoFileType_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox[] targets = { checkBoxVideoFileTypeMP4, checkBoxVideoFileTypeWMV, checkBoxVideoFileTypeAVI };
            int checkedValue = 0;
            foreach (CheckBox checkbox in targets)
            {
                if (checkbox.Checked)
                {
                    checkedValue++;
                }
            }
            if (checkedValue == 0)
            {
                ((CheckBox)sender).Checked = true;
            }
        }

        /// <summary>
        /// Function:
        /// SetupVideoBrowseMode
        /// 動画表示用にアルバム・アーティスト・ジャンルの表示名を切り替える
        /// </summary>
        public void SetupVideoBrowseMode()
        {
            // Only the label text changes; the boxes still map to the same album, artist and genre
            // display items when settings are loaded or saved.
            this.checkBoxDisplayItem_Album.Text = Resources.String_Video_Album;
            this.checkBoxDisplayItem_Artist.Text = Resources.String_Video_Artist;
            this.checkBoxDisplayItem_Genre.Text = Resources.String_Video_Category;
        }

        private void checkBox_LookupReplaceData_CheckedChanged(object sender, EventArgs e)
        {
            // ルックアップ情報の上書き指定
            CheckBox[] targets = { checkBox_LookupAlbumName, checkBox_LookupArtistName, checkBox_LookupComposer, checkBox_LookupGenreName, checkBox_LookupPublisher, checkBox_LookupSongName, checkBox_LookupTrackNo, checkBox_LookupYear };
            // Counts checked boxes among all eight lookup items, each of which is wired to this
            // handler.
            int checkedValue = 0;
            foreach (CheckBox checkbox in targets)
            {
                if (checkbox.Checked)
                {
                    checkedValue++;
                }
            }
            // Unchecking the last lookup item checks it again, so a saved mask always has at least
            // one bit once any box has been changed; the re-check fires this handler once more,
            // which then sees one checked box.
            if (checkedValue == 0)
            {
                ((CheckBox)sender).Checked = true;
            }
        }
    }
}
