/*
 * Drives the main frame's library/target tree, the target info and SD-ripping panels, the search
 * bar and the web search menus. Selecting a node sets _songSelectParams, clears _songFilterParams
 * and the search bar, and then takes a new snapshot into _songSnapshot for the song list. Volume
 * arrival and removal messages, and the start-up scan, reconcile the tree's top-level nodes with
 * the database's targets and with the attached target drives. Edits in the target info panel go
 * through StoreTargetInfo, which writes to the database row and to the drive's management folder.
 * The search bar narrows the snapshot's filtered view with a row filter built from the text or the
 * star count. The web search items open Amazon or Wikipedia pages in the browser.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Zalnodor.Common;
using Zalnodor.Controls;
using Zalnodor.DataManager;
using Zalnodor.Music.Database;
using Zalnodor.Music.File;
using Zalnodor.Music.Types;
using Zalnodor.Properties;
using Zalnodor.Utility;

namespace Zalnodor
{
    /// <summary>
    /// メインフレームのうち、ライブラリ・ターゲットツリー、ターゲット情報パネル、検索欄、Web検索の処理
    /// </summary>
    public partial class MainFrameForm : Form, IMessageFilter
    {
        /// <summary>次曲再生の遅延呼び出し先（OnPlaybackCallback の実体）</summary>
        private DelegateNextPlaybackSong gy;

        #region 初期化

        /// <summary>
        /// ライブラリ・ターゲットツリーを初期化し、ツリーとそのコンテキストメニューのイベントを結ぶ
        /// </summary>
        private void InitializeLibraryTargetView()
        {
            // Sets the titles of the library root node and of the all-songs and all-videos nodes.
            this.libraryTargetTreeView.SetupControl(Resources.String_LibraryViewTitle, Resources.String_AllSongs, Resources.String_AllVideos);

            // The tree calls these four delegates during drag-and-drop to build the drag data,
            // accept or reject a drop, and show or hide the drag image.
            this.libraryTargetTreeView.CreateDragDataMethod = this.CreateDragDataForTreeView;
            this.libraryTargetTreeView.IsAllowedDropMethod = this.IsAllowDropOnTreeView;
            this.libraryTargetTreeView.BeginDragImageMethod = this.BeginDragImage;
            this.libraryTargetTreeView.EndDragImageMethod = this.EndDragImage;
            this.libraryTargetTreeView.AfterSelect += new TreeViewEventHandler(this.LibraryTargetTreeView_AfterSelect);
            this.libraryTargetTreeView.DragDrop += new DragEventHandler(this.LibraryTargetTreeView_DragDrop);
            this.libraryTargetTreeView.MouseDoubleClick += new MouseEventHandler(this.libraryTargetTreeView_MouseDoubleClick);
            this.libraryTargetTreeView.DeleteKeyUp += new IxdavoLibraryTargetTreeView.DeleteKeyEventHandlerDelegate(this.LibraryTargetTreeView_DeleteKeyUp);
            this.libraryTargetTreeView.BeforeLabelEdit += new NodeLabelEditEventHandler(this.LibraryTargetTreeView_BeforeLabelEdit);
            this.libraryTargetTreeView.AfterLabelEdit += new NodeLabelEditEventHandler(this.LibraryTargetTreeView_AfterLabelEdit);

            this.libraryTargetContextMenu_Delete.Click += new EventHandler(this.LibraryTargetContextMenu_Delete_Click);
            this.libraryTargetContextMenu_Rename.Click += new EventHandler(this.libraryTargetContextMenu_Rename_Click);
            // The song and video new-playlist items share the File menu's New Playlist handler.
            this.libraryTargetContextMenu_NewPlaylist.Click += new EventHandler(this.mainMenu_FileMenu_NewPlaylist_Click);
            this.libraryTargetContextMenu_NewVideoPlaylist.Click += new EventHandler(this.mainMenu_FileMenu_NewPlaylist_Click);
            this.libraryTargetContextMenu_NewDynamicPlaylist.Click += new EventHandler(this.mainMenu_FileMenu_AutoPlaylist_Click);
            this.libraryTargetContextMenu_Property.Click += new EventHandler(this.LibraryTargetContextMenu_Property_Click);
        }

        /// <summary>
        /// 選ばれたノード（ライブラリ、カテゴリ、ターゲット、プレイリスト）の曲を読み直し、検索とアーティスト・アルバムの絞り込みを解いて一覧に出す
        /// </summary>
        private void LibraryTargetTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            IxdavoLibraryTargetTreeNode node = this.libraryTargetTreeView.GetSelectedNode();
            bool sdRipping = false;
            if (node != null)
            {
                // A target's own node shows its target info panel (the sync panel) over the song list.
                this.panelTargetInfo.Visible = (node.Type == IxdavoLibraryTargetTreeViewNodeType.Target);
                if (this.panelTargetInfo.Visible)
                {
                    this.panelTargetInfo.BringToFront();
                    this.ShowTargetInfo(node.TargetID);
                }
                // A registered player's node has no drive letter: its drive is found from its folder, if attached.
                ITargetDevice device;
                // A drive is found from the target folder only when the node has no letter and its
                // id is a registered target. Example: a real path "E:\Music" gives DriveInfo.Name
                // "E:\". A folder that is not attached gives a null path and a null drive.
                string drive = node.DriveLetter;
                if (string.IsNullOrEmpty(drive) && this._dbMaster.TargetDevices.TryGetValue(node.TargetID, out device))
                {
                    string realPath = this._managedPathContext.GetRealPath(device.TargetFolder);
                    drive = string.IsNullOrEmpty(realPath) ? null : new DriveInfo(realPath).Name;
                }
                // A card of songs ripped on an SD player (its update request left pending) shows the SD-ripping panel;
                // any other database update request that a player left on its drive is answered when its node is selected.
                sdRipping = node.IsSdRippingNode && !string.IsNullOrEmpty(drive);
                if (sdRipping)
                {
                    // Only the drive letter character is passed, for example 'E' from "E:\".
                    this.panelSDRipping.TargetDrive = drive[0];
                    // The delete-database button is enabled only when the card already has the
                    // player database file.
                    this.panelSDRipping.ButtonDeleteDatabase.Enabled = this.isMusicDapExists(drive[0]);
                    this.panelSDRipping.BringToFront();
                }
                else if (node.IsFlashUpdateNode && !string.IsNullOrEmpty(drive))
                {
                    // BeginInvoke posts the confirmation so it runs after this selection event has
                    // finished.
                    this.BeginInvoke(new ConfirmFalshUpdateFormDisplayDelegate(this.ConfirmFalshUpdateFormDisplay), node);
                }
            }
            // This is set outside the node block, so the panel is hidden whenever no SD-ripping
            // node with a drive is selected.
            this.panelSDRipping.Visible = sdRipping;
            // An unregistered player's node shows its panel, with the Register and Create-database buttons.
            this.unregist.Visible = (node != null) && (node.Type == IxdavoLibraryTargetTreeViewNodeType.UnresistTarget) && !sdRipping;
            if (this.unregist.Visible)
            {
                this.unregist.BringToFront();
            }
            // With no selection, or an unregistered player's node, the song list and the selection
            // parameters stay as they were.
            if ((node == null) || (node.Type == IxdavoLibraryTargetTreeViewNodeType.UnresistTarget))
            {
                return;
            }
            // "" is all songs, "\t" all videos, any other name a playlist or a library category.
            string playlistName = node.Text;
            // Example: a target node or its all-songs node gives "", its all-videos node gives
            // "\t", and a playlist node keeps its own text as the name.
            switch (node.Type)
            {
                case IxdavoLibraryTargetTreeViewNodeType.Library:
                case IxdavoLibraryTargetTreeViewNodeType.LibraryAllSongs:
                case IxdavoLibraryTargetTreeViewNodeType.Target:
                case IxdavoLibraryTargetTreeViewNodeType.TargetAllSongs:
                    playlistName = string.Empty;
                    break;
                case IxdavoLibraryTargetTreeViewNodeType.LibraryAllVideos:
                case IxdavoLibraryTargetTreeViewNodeType.TargetAllVideos:
                    playlistName = "\t";
                    break;
            }
            this._songSelectParams.TargetDevice = node.TargetID;
            this._songSelectParams.PlaylistName = playlistName;

            // The search bar is cleared with its change event suppressed, and the artist/album
            // filter is emptied before the snapshot is taken. This way the new list starts
            // unfiltered.
            this.ClearSearchBar();
            this._songFilterParams.Clear();
            ((ISongSnapshotSelector)this._dbMaster).SelectSnapshot(this._songSnapshot, this._songSelectParams, this._songFilterParams);
            this.RefreshViewWithoutTargetView(true);
            // The target info panel's Update and Change Icon handlers read this field to find the
            // target they act on.
            this._selectedTargetNode = node;
            this.UpdateCreatePlaylistMenuEnabled();
            // The sync button and the free space shown follow the selected target.
            this.UpdateSyncButtonEnabled();
            this.UpdateTargetFreeSpace();
        }

        /// <summary>
        /// ターゲット情報パネル（同期パネル）とSDリッピングパネルのボタンを結び、同期中に使えなくするコントロールを登録する
        /// </summary>
        private void InitilizeTargetInforPanel()
        {
            // Each handler is attached once; calling this again would attach each one twice.
            this.panelTargetInfo.syncExcuteButton.Click += new EventHandler(this.syncExcuteButton_Click);
            this.panelTargetInfo.buttonUpdateTargetInfo.Click += new EventHandler(this.panelTargetInfo_buttonUpdateTargetInfo_Click);
            this.panelTargetInfo.buttonChangeIcon.Click += new EventHandler(this.panelTargetInfo_buttonChangeIcon_Click);
            this.panelSDRipping.ButtonCreateDatabase.Click += new EventHandler(this.panelSDRipping_ButtonCreateDatabase_Click);
            this.panelSDRipping.ButtonDeleteDatabase.Click += new EventHandler(this.panelSDRipping_ButtonDeleteDatabase_Click);
            this.unregist.ButtonRegist.Click += new EventHandler(this.unregist_ButtonRegist_Click);
            this.unregist.ButtonCreateDatabase.Click += new EventHandler(this.unregist_ButtonCreateDatabase_Click);

            // The sync button itself stays usable during a sync, because a second click aborts it.
            this._disableControlForSync.Add(this.panelTargetInfo.textBoxTargetNameValue);
            this._disableControlForSync.Add(this.panelTargetInfo.textBoxTargetFolderPathValue);
            this._disableControlForSync.Add(this.panelTargetInfo.buttonChangeIcon);
            this._disableControlForSync.Add(this.panelTargetInfo.buttonUpdateTargetInfo);
        }

        /// <summary>
        /// 登録済みターゲットの名前、機種、メディア容量、フォルダとアイコンをターゲット情報パネルに出す
        /// </summary>
        private void ShowTargetInfo(uint targetId)
        {
            // An id that is not a registered target leaves the panel showing its previous values.
            ITargetDevice device;
            if (!this._dbMaster.TargetDevices.TryGetValue(targetId, out device))
            {
                return;
            }
            string modelName = TargetExtendInfo.GetTargetExtendInfo(device).ModelName;
            string realPath = this._managedPathContext.GetRealPath(device.TargetFolder);
            // The icon is the drive's icon.png while the drive is attached, else the one the database keeps.
            Image icon = null;
            if (!string.IsNullOrEmpty(realPath))
            {
                // The path is made full before DriveInfo reads the root drive from it.
                realPath = Path.GetFullPath(realPath);
                icon = this.LoadTargetDeviceIcon(new DriveInfo(realPath).Name);
            }
            this.panelTargetInfo.textBoxTargetNameValue.Text = device.TargetName;
            this.panelTargetInfo.labelTargetModelNameValue.Text = string.IsNullOrEmpty(modelName) ? Resources.String_ModelName_NotSpecified : modelName;
            // TargetSize is in units of 2^20 bytes, and it is widened to long before the shift so
            // large values don't overflow. Example: 4096 << 20 gives 4,294,967,296 bytes, which an
            // int shift would wrap.
            this.panelTargetInfo.labelTargetMediaSizeValue.Text = MemorySizeUtility.ToDisplayString((long)device.TargetSize << 20);
            this.panelTargetInfo.textBoxTargetFolderPathValue.Text = realPath;
            // The previous image is disposed only after the new one is assigned; PictureBox does
            // not dispose a replaced image itself.
            using (Image shown = this.panelTargetInfo.pictureBoxTargetIcon.Image)
            {
                this.panelTargetInfo.pictureBoxTargetIcon.Image = icon ?? device.Icon.CreateBitmap();
            }
        }

        /// <summary>
        /// 更新: 確認のうえ、編集した名前をターゲットの名前として保存する（空の名前は登録ウィザードと同じく「名前なし」）
        /// </summary>
        private void panelTargetInfo_buttonUpdateTargetInfo_Click(object sender, EventArgs e)
        {
            ITargetDevice device;
            // This relies on _selectedTargetNode being set by AfterSelect, which is also the only
            // place that shows this panel for a target node.
            if (!this._dbMaster.TargetDevices.TryGetValue(this._selectedTargetNode.TargetID, out device)
                || !MsgBoxUtility.Confirm(Resources.String_Message_ConfirmUpdateTargetInfo))
            {
                return;
            }
            string name = this.panelTargetInfo.textBoxTargetNameValue.Text.Trim();
            // Example: "   " trims to "", so the target is stored with the no-name resource text,
            // as the registration wizard does.
            device.TargetName = name.Length == 0 ? Resources.String_NoTargetName : name;
            this.StoreTargetInfo(device);
            this.libraryTargetTreeView.ChangeTargetInfo(device.TargetID, device.TargetName, null, this._selectedTargetNode.UserData);
        }

        /// <summary>
        /// アイコンの変更: 選んだアイコンファイルをターゲットのアイコンとして保存する（登録ウィザードと同じ読み方）
        /// </summary>
        private void panelTargetInfo_buttonChangeIcon_Click(object sender, EventArgs e)
        {
            ITargetDevice device;
            if (!this._dbMaster.TargetDevices.TryGetValue(this._selectedTargetNode.TargetID, out device))
            {
                return;
            }
            Bitmap icon = TargetInitWizardForm.ChooseIcon(this);
            // A null result from the chooser leaves the icon and the database untouched.
            if (icon == null)
            {
                return;
            }
            device.Icon = PictureContents.FromImage(icon);
            this.StoreTargetInfo(device);
            // A null name tells the tree to change only the node's icon.
            this.libraryTargetTreeView.ChangeTargetInfo(device.TargetID, null, device.Icon.CreateBitmap(), this._selectedTargetNode.UserData);
        }

        /// <summary>
        /// ターゲットの情報を、登録と同じくデータベースの行と、ドライブがあればその zalnodor.dap の icon.png と config.settings に保存し、パネルに出し直す
        /// （WriteTargetDeviceConfigSetting と違い、ドライブのデータベースは消さない）
        /// </summary>
        private void StoreTargetInfo(ITargetDevice device)
        {
            // The database row is written first, so it is updated even when the drive is missing
            // or writing to the drive fails.
            this._dbMaster.UpdateDevice(device);
            string realPath = this._managedPathContext.GetRealPath(device.TargetFolder);
            if (!string.IsNullOrEmpty(realPath))
            {
                // The management folder sits directly under the target folder's real path, for
                // example "E:\Music\" followed by the folder name.
                string managementFolderPath = realPath + "\\" + TargetDeviceSettingDefines.ManagementFolderName;
                try
                {
                    // The panel's icon, read by Image.FromFile, holds icon.png open until it is disposed.
                    using (Image shown = this.panelTargetInfo.pictureBoxTargetIcon.Image)
                    {
                        this.panelTargetInfo.pictureBoxTargetIcon.Image = null;
                    }
                    // The icon is written again from the stored contents, replacing any icon.png
                    // already on the drive.
                    device.Icon.CreateBitmap().Save(Path.GetFullPath(managementFolderPath + "\\" + TargetDeviceSettingDefines.IconFileName), System.Drawing.Imaging.ImageFormat.Png);
                    // File.Create truncates an existing config file before the device's settings
                    // are serialized into it.
                    using (Stream fs = File.Create(managementFolderPath + "\\" + TargetDeviceSettingDefines.ConfigSettingFileName))
                    {
                        new ConfigSettingsFormatter().Serialize(fs, device);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while writing to the drive is only reported; the database change
                    // made above is kept.
                    MessageBox.Show(ex.Message, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            // Reloading the panel reads icon.png again, after the earlier image was released so
            // the file could be overwritten.
            this.ShowTargetInfo(device.TargetID);
        }

        /// <summary>
        /// 検索欄のお気に入り（星）ボタンを、検索文字列の変更として検索欄に伝える
        /// </summary>
        private void InitilalizeSearchStarButton()
        {
            // Each change in the star selection is passed to the search text control as a star
            // change.
            this.searchPanel.SearchFavoriteButton.OnSelectedChanged += delegate(object sender, EventArgs e)
            {
                this.searchPanel.SearchText.SetFarvariteStar(this.searchPanel.SearchFavoriteButton.SelectedStars, e);
            };
        }

        /// <summary>
        /// 登録済みターゲットと接続中の未登録ターゲットをツリーに並べ、ターゲットの監視を始める
        /// </summary>
        private void InitializeTargetDeviceManager()
        {
            // While the flag is set, DeviceChangeWindowMessageHandler ignores volume messages, so
            // the first scan is not re-entered. The finally block clears the flag even if the
            // watcher setup throws.
            this._initializingDeviceManager = true;
            try
            {
                this.RefreshLibraryTargetViewForTargetDevice();
                this.InitializeFileSystemWatcher();
            }
            finally
            {
                this._initializingDeviceManager = false;
            }
        }

        #endregion

        #region ターゲットデバイス

        /// <summary>
        /// WM_DEVICECHANGE: ボリュームの到着・取り外しでツリーのターゲットを更新する
        /// </summary>
        private void DeviceChangeWindowMessageHandler(IntPtr wParam, IntPtr lParam)
        {
            const int DBT_DEVICEARRIVAL = 0x8000;
            const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
            const int DBT_DEVTYP_VOLUME = 2;

            // Only volume arrival and complete removal matter here; every other device-change
            // event returns at once.
            int eventType = wParam.ToInt32();
            if ((eventType != DBT_DEVICEARRIVAL) && (eventType != DBT_DEVICEREMOVECOMPLETE))
            {
                return;
            }
            // DEV_BROADCAST_VOLUME: dbcv_size, dbcv_devicetype, dbcv_reserved, dbcv_unitmask.
            if ((lParam == IntPtr.Zero) || (Marshal.ReadInt32(lParam, 4) != DBT_DEVTYP_VOLUME))
            {
                return;
            }
            // The unit mask read at offset 12 names drives by bit, bit 0 being A; a mask of 0x10
            // names "E:".
            string drive = FirstDriveFromMask((uint)Marshal.ReadInt32(lParam, 12)) + ":";

            // The tree and the target list are left alone while a sync writes to a device.
            if (this.IsSynchronousProcessing || this._initializingDeviceManager)
            {
                return;
            }
            // On removal the unregistered node for that drive goes first, moving the selection to
            // All Songs if it was selected; the full refresh follows in both cases.
            if (eventType == DBT_DEVICEREMOVECOMPLETE)
            {
                this.RemoveUnresisteredDeviceFromLibraryTargetTreeView(drive);
            }
            this.RefreshLibraryTargetViewForTargetDevice();
        }

        /// <summary>
        /// ドライブを調べ直し、登録済みターゲットと未登録ターゲットのノードをツリーに合わせる
        /// </summary>
        private void RefreshLibraryTargetViewForTargetDevice()
        {
            // The path context is refreshed first so that GetRealPath and GetTargetDrives below
            // reflect the drives attached now.
            this._managedPathContext.Refresh();
            this._dbDevices = this._dbMaster.ReadDevices();

            this.libraryTargetTreeView.BeginUpdateTreeView();
            try
            {
                List<string> registeredDrives = new List<string>();
                foreach (ITargetDevice device in this._dbDevices.Values)
                {
                    string realPath = this._managedPathContext.GetRealPath(device.TargetFolder);
                    string driveLetter = null;
                    try
                    {
                        // The name is cut to two characters to match the tree's drive letter form:
                        // "E:\" becomes "E:".
                        driveLetter = string.IsNullOrEmpty(realPath) ? null : new DriveInfo(realPath).Name.Substring(0, 2);
                    }
                    catch (ArgumentException)
                    {
                        // The device's drive is not attached.
                    }
                    // Only drives of attached registered targets are collected; they are excluded
                    // from the unregistered list below.
                    if (driveLetter != null)
                    {
                        registeredDrives.Add(driveLetter);
                    }
                    // An existing node is not renamed or re-iconed here; only a target without a
                    // node gets one, along with its playlist nodes.
                    if (this.libraryTargetTreeView.GetTargetNode(device.TargetID) == null)
                    {
                        this.libraryTargetTreeView.AddTargetNode(device.TargetName, device.TargetID, device.Icon.CreateBitmap(), driveLetter,
                            new FlashUpdateTargetUserData(IxdavoLibraryTargetTreeViewUserData.UpdateChecker_None));
                        this.RefreshTargetPlaylist(device.TargetID, null);
                    }
                }

                // Targets removed from the database lose their node.
                List<uint> removedTargets = new List<uint>();
                // Only top-level nodes are checked, and ids are collected first so the Nodes
                // collection is not changed while it is enumerated.
                foreach (TreeNode n in this.libraryTargetTreeView.Nodes)
                {
                    IxdavoLibraryTargetTreeNode node = (IxdavoLibraryTargetTreeNode)n;
                    if ((node.Type == IxdavoLibraryTargetTreeViewNodeType.Target) && !this._dbDevices.ContainsKey(node.TargetID))
                    {
                        removedTargets.Add(node.TargetID);
                    }
                }
                foreach (uint targetId in removedTargets)
                {
                    this.libraryTargetTreeView.RemoveTarget(targetId);
                }

                // Attached target drives that no registered device uses are shown as unregistered targets.
                IDictionary<char, uint> serials = this._managedPathContext.GetLetterSerialMap();
                List<string> attachedDrives = new List<string>();
                foreach (DriveInfo drive in this._managedPathContext.GetTargetDrives())
                {
                    string driveLetter = drive.RootDirectory.Name.Substring(0, 2);
                    attachedDrives.Add(driveLetter);
                    // A drive already owned by a registered target, or already listed as
                    // unregistered, gets no second node.
                    if (registeredDrives.Contains(driveLetter) || this.libraryTargetTreeView.IsExistUnregistTarget(driveLetter))
                    {
                        continue;
                    }
                    uint serial;
                    serials.TryGetValue(driveLetter[0], out serial);
                    // The volume label is read only from a ready drive; an empty label or a drive
                    // that is not ready shows the no-name text.
                    string name = drive.IsReady && !string.IsNullOrEmpty(drive.VolumeLabel) ? drive.VolumeLabel : Resources.String_NoTargetName;
                    this.libraryTargetTreeView.AddUnregistTarget(name, driveLetter, serial, CommonImageResource.unknown_device);
                }
                List<string> detachedDrives = new List<string>();
                // Unregistered nodes whose drive is no longer a target drive are collected here
                // and removed after the loop, for the same enumeration reason.
                foreach (TreeNode n in this.libraryTargetTreeView.Nodes)
                {
                    IxdavoLibraryTargetTreeNode node = (IxdavoLibraryTargetTreeNode)n;
                    if ((node.Type == IxdavoLibraryTargetTreeViewNodeType.UnresistTarget) && !attachedDrives.Contains(node.DriveLetter))
                    {
                        detachedDrives.Add(node.DriveLetter);
                    }
                }
                foreach (string driveLetter in detachedDrives)
                {
                    // Removal goes through the helper so a selected unregistered node gives way to
                    // All Songs.
                    this.RemoveUnresisteredDeviceFromLibraryTargetTreeView(driveLetter);
                }
            }
            finally
            {
                // EndUpdateTreeView runs in finally so the tree repaints even if a database or
                // drive call above throws.
                this.libraryTargetTreeView.EndUpdateTreeView();
            }

            // If removals left nothing selected, All Songs is selected, which raises AfterSelect
            // and reloads the song list.
            if (this.libraryTargetTreeView.SelectedNode == null)
            {
                this.libraryTargetTreeView.SelectedNode = this.libraryTargetTreeView.GetLibraryAllSongsNode();
            }
            this.UpdateTargetDevice();
        }

        /// <summary>
        /// 取り外された未登録ターゲットのノードをツリーから除く（選択中なら全曲ノードを選ぶ）
        /// </summary>
        /// <param name="driveLetter">"E:" の形のドライブ</param>
        private void RemoveUnresisteredDeviceFromLibraryTargetTreeView(string driveLetter)
        {
            IxdavoLibraryTargetTreeNode selected = this.libraryTargetTreeView.GetSelectedNode();
            // Whether the node was selected is worked out before removal, because afterwards the
            // node is gone from the tree.
            bool wasSelected = (selected != null)
                && (selected.Type == IxdavoLibraryTargetTreeViewNodeType.UnresistTarget)
                && (selected.DriveLetter == driveLetter);

            // The selection moves only when RemoveTarget reports a node removed and that node was
            // the selected one.
            if (this.libraryTargetTreeView.RemoveTarget(driveLetter) && wasSelected)
            {
                this.libraryTargetTreeView.SelectedNode = this.libraryTargetTreeView.GetLibraryAllSongsNode();
            }
        }

        /// <summary>
        /// ターゲット一覧を読み直し、同期ボタンと空き領域表示を更新する
        /// </summary>
        private void UpdateTargetDevice()
        {
            this._dbDevices = this._dbMaster.ReadDevices();
            this.UpdateSyncButtonEnabled();
            this.UpdateTargetFreeSpace();
        }

        /// <summary>
        /// ターゲットのプレイリストノードを作り直す
        /// </summary>
        private void RefreshTargetPlaylist(uint targetId)
        {
            this.RefreshTargetPlaylist(targetId, null);
        }

        /// <summary>
        /// ターゲットのプレイリストノードを作り直し、指定のプレイリストを選ぶ
        /// </summary>
        /// <param name="playlistName">選ぶプレイリスト（"":全曲 "\t":全ビデオ null:選ばない）</param>
        private void RefreshTargetPlaylist(uint targetId, string playlistName)
        {
            this.RefreshTargetPlaylist(this.libraryTargetTreeView.GetTargetNode(targetId), playlistName);
        }

        private void RefreshTargetPlaylist(IxdavoLibraryTargetTreeNode targetNode, string playlistName)
        {
            // An id without a target node, as returned by GetTargetNode, does nothing.
            if (targetNode == null)
            {
                return;
            }
            uint targetId = targetNode.TargetID;

            this.libraryTargetTreeView.BeginUpdateTreeView();
            try
            {
                // The target's child nodes are cleared and rebuilt: song playlists first, then
                // video playlists, each with an icon for auto or static.
                this.libraryTargetTreeView.ClearNodes(targetNode);
                foreach (string name in this._dbMaster.GetAllPlaylistNames(targetId, PlaylistContentsKind.Song).Values)
                {
                    this.libraryTargetTreeView.AddPlaylist(targetId, name, this.GetPlaylistNodeIcon(targetId, name));
                }
                foreach (string name in this._dbMaster.GetAllPlaylistNames(targetId, PlaylistContentsKind.Video).Values)
                {
                    this.libraryTargetTreeView.AddVideoPlaylist(targetId, name, this.GetPlaylistNodeIcon(targetId, name));
                }
                targetNode.ExpandAll();
            }
            finally
            {
                this.libraryTargetTreeView.EndUpdateTreeView();
            }

            // Selection happens after EndUpdateTreeView, so the selection event runs against the
            // finished tree.
            if (playlistName == null)
            {
                return;
            }
            // The names use the same codes AfterSelect stores: "" means all songs, "\t" means all
            // videos, and any other text selects the playlist of that name.
            switch (playlistName)
            {
                case "":
                    this.libraryTargetTreeView.SelectTargetAllSongs(targetId);
                    break;
                case "\t":
                    this.libraryTargetTreeView.SelectTargetAllVideos(targetId);
                    break;
                default:
                    this.libraryTargetTreeView.SelectPlaylist(targetId, playlistName);
                    break;
            }
        }

        private IxdavoLibraryTargetTreeViewNodeIconIndex GetPlaylistNodeIcon(uint targetId, string playlistName)
        {
            // Only the auto-playlist icon kind maps to the dynamic node icon; every other kind
            // shows as static.
            return (this.GetTargetPlaylistIcon(targetId, playlistName) == TreeViewPlaylistIcon.AutoPlaylist)
                ? IxdavoLibraryTargetTreeViewNodeIconIndex.DynamicPlaylist
                : IxdavoLibraryTargetTreeViewNodeIconIndex.StaticPlaylist;
        }

        /// <summary>
        /// ターゲットに同期した曲を消す。CD-R以外のターゲットではプレーヤーのデータベースと同期記録も消す
        /// </summary>
        /// <param name="device">ターゲット</param>
        /// <param name="isCDRTarget">CD-R（CD書込み用フォルダ）のターゲットか</param>
        private void CleanupTarget(ITargetDevice device, bool isCDRTarget)
        {
            // The watcher is stopped before files are deleted on the target.
            this.StopTargetFileSystemWatcher();
            try
            {
                // The progress callback always returns true, so the sync continues. Every file
                // problem is answered with Skip, so one bad file doesn't stop the cleanup.
                SOLRITOSynchronizer synchronizer = new SOLRITOSynchronizer(this._dbMaster, device,
                    delegate(int now, int max) { return true; },
                    delegate(FileSyncProblem problem, string fileRead, string fileWrite, Exception exception) { return FileSyncAnswer.Skip; });
                synchronizer.SyncDelete();
                if (!isCDRTarget)
                {
                    // Only non-CD-R targets also lose the player database and sync records; a CD-R
                    // target keeps them.
                    synchronizer.DeleteSystemFiles();
                }
            }
            catch (Exception ex)
            {
                // Any failure is only logged; callers see no error.
                ExceptionLog.Write(ex, "CleanupTarget");
            }
        }

        /// <summary>
        /// ツリーのノードを削除する（ターゲットは登録の削除、全曲・全ビデオ・プレイリストはプレイリストの削除）
        /// </summary>
        private void DeleteNode(IxdavoLibraryTargetTreeNode node)
        {
            // Nothing is deleted during a sync or with no node selected.
            if ((node == null) || this.IsSynchronousProcessing)
            {
                return;
            }
            if (node.Type == IxdavoLibraryTargetTreeViewNodeType.Target)
            {
                this.LibraryTargetTreeView_TargetDeleteEvenHandler(node);
            }
            else
            {
                this.LibraryTargetViewDeleteEventHandler(node);
            }
        }

        private void LibraryTargetContextMenu_Delete_Click(object sender, EventArgs e)
        {
            this.DeleteNode(this.libraryTargetTreeView.GetSelectedNode());
        }

        /// <summary>
        /// プレイリストのプロパティ（通常のプレイリストは名前、オートプレイリストは条件と名前）
        /// </summary>
        private void LibraryTargetContextMenu_Property_Click(object sender, EventArgs e)
        {
            IxdavoLibraryTargetTreeNode node = this.libraryTargetTreeView.GetSelectedNode();
            // Only playlist nodes are handled, and nodes whose TargetID is 0 are skipped.
            if ((node == null) || (node.Type != IxdavoLibraryTargetTreeViewNodeType.Playlist) || (node.TargetID == 0))
            {
                return;
            }
            uint targetId = node.TargetID;
            string orgName = node.Text;
            string newName = orgName;

            if (this.GetTargetPlaylistType(targetId, orgName).PlaylistTypes == PlaylistTypes.Static)
            {
                // For a static playlist this handler only takes the new name from the dialog; no
                // rename call is made here.
                using (PlaylistPropertyForm dlg = new PlaylistPropertyForm(this._dbMaster, targetId, orgName))
                {
                    if ((dlg.ShowDialog() != DialogResult.OK) || !dlg.IsNameChaned)
                    {
                        return;
                    }
                    newName = dlg.PlaylistName;
                }
            }
            else
            {
                const int autoPlaylistSettingKind = 2002;
                SmartPlaylistProperty setting = SmartPlaylistFunction.FromString(this.GetPlaylistRowValue(targetId, orgName, "_DYN_DAT") as string);
                using (SmartPlaylistForm dlg = new SmartPlaylistForm(AutoplaylistEditMode.Propery, setting))
                {
                    dlg.PlaylistName = orgName;
                    // The dialog asks for auto-complete values through this handler while the user
                    // edits the rule.
                    dlg.AutoCompleteDataRequested += new SmartPlaylistAutoCompleteDataRequestEventHandler(SmartPlaylist_AutoCompleteDataRequested);
                    if (dlg.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }
                    // An empty name or an unchanged name keeps the playlist under its old name.
                    if (!string.IsNullOrEmpty(dlg.PlaylistName) && (dlg.PlaylistName != orgName))
                    {
                        this._dbMaster.RenamePlaylist(targetId, orgName, dlg.PlaylistName);
                        newName = dlg.PlaylistName;
                    }
                }
                // The playlist id is looked up by the name in effect after any rename above.
                string playlistId = this._dbMaster.GetPlaylistID(targetId, newName);
                string func = SmartPlaylistFunction.ToString(setting);
                // As at creation (mainMenu_FileMenu_AutoPlaylist_Click): a playlist without auto update keeps
                // the songs the rule selects now.
                if (!setting.AutoUpdate)
                {
                    // The rule is stored with flag 1 before the view is built, and then the songs
                    // it yields are fixed in the playlist. The flag is rewritten below with the
                    // setting's own value.
                    this._dbMaster.SetPlaylistAtt(targetId, playlistId, autoPlaylistSettingKind, 1, new int[] { 1 }, new string[] { func });
                    List<string> songIds = new List<string>();
                    using (DataView view = this._dbMaster.CreateCustomFilteredView(targetId, newName, null, null))
                    {
                        for (int i = 0; i < view.Count; ++i)
                        {
                            songIds.Add((string)view[i][FieldNames.SONG_ID]);
                        }
                    }
                    this._dbMaster.ReplacePlaylistSong(targetId, newName, songIds);
                }
                else
                {
                    // A playlist with auto update on keeps no stored songs, so its stored song
                    // list is emptied.
                    this._dbMaster.ReplacePlaylistSong(targetId, newName, new string[] { });
                }
                // Example: with AutoUpdate false the flag ends as 0 after the songs have been
                // fixed; with AutoUpdate true it is 1.
                this._dbMaster.SetPlaylistAtt(targetId, playlistId, autoPlaylistSettingKind, 1, new int[] { setting.AutoUpdate ? 1 : 0 }, new string[] { func });
                this.StopPlaybackAfterDynamincPlaylistChanged(targetId, newName);
            }

            // Playback is told of a rename only when the name actually changed.
            if (newName != orgName)
            {
                this.PlaybackPlaylistNameChanged(targetId, newName, orgName);
            }
            // The song list is read again when it shows this playlist.
            if ((this._songSelectParams.TargetDevice == targetId) && (this._songSelectParams.PlaylistName == orgName))
            {
                this._songSelectParams.PlaylistName = newName;
                ((ISongSnapshotSelector)this._dbMaster).SelectSnapshot(this._songSnapshot, this._songSelectParams, this._songFilterParams);
                this.RefreshViewWithoutTargetView();
            }
            // The target's playlist nodes are rebuilt and the edited playlist is selected under
            // its current name.
            this.RefreshTargetPlaylist(targetId, newName);
            this.UpdateTargetFreeSpace();
        }

        /// <summary>T_PLAYLIST の行の値（行が無ければ null）</summary>
        private object GetPlaylistRowValue(uint targetId, string playlistName, string columnName)
        {
            using (DataView dv = new DataView())
            {
                dv.Table = _MasterDatabaseAccessor2.GetTable(this._dbMaster, "T_PLAYLIST");
                // The sort order fixes the key order that Find expects: target id as an int first,
                // then the playlist name.
                dv.Sort = "TARGET_ID, PLAYLIST_NAME";
                int index = dv.Find(new object[] { (int)targetId, playlistName });
                // Find returns a negative index when no row matches, giving null.
                return (0 <= index) ? dv[index].Row[columnName] : null;
            }
        }

        /// <summary>
        /// 同期の前に、ターゲットへ送る曲とビデオの合計を拡張情報に記録する（値は+1して保存する）
        /// </summary>
        private void UpdateExtInfoBeforeSynchronization()
        {
            // The target is the one the song list currently shows, not the tree's selected node.
            uint targetId = this._songSelectParams.TargetDevice;
            ITargetDevice device;
            if (!this._dbMaster.TargetDevices.TryGetValue(targetId, out device))
            {
                return;
            }
            int songCount = 0;
            int videoCount = 0;
            // The counts are filled in through ref while the totals are returned.
            ulong songSize = this.GetTotalSongFileSize(targetId, ref songCount);
            ulong videoSize = this.GetTotalVideoFileSize(targetId, ref videoCount);

            TargetExtendInfo extInfo = TargetExtendInfo.GetTargetExtendInfo(device);
            extInfo.TotalSongFileSize = songSize + 1;
            extInfo.TotalSongCount = songCount + 1;
            extInfo.TotalVideoFileSize = videoSize + 1;
            TargetExtendInfo.SetTargetExtendInfo(device, extInfo);
            this._dbMaster.UpdateDevice(device);
        }

        /// <summary>
        /// 同期中はターゲット情報パネルの編集用コントロールを使えなくする
        /// </summary>
        private void TargetInfoPanelEnabledForSync(bool enabled)
        {
            // Passing false disables every control registered in InitilizeTargetInforPanel, and
            // true enables them again.
            foreach (Control control in this._disableControlForSync)
            {
                control.Enabled = enabled;
            }
        }

        /// <summary>
        /// ドライブのプレーヤー用データベース（zalnodor.dap\music.dap）があるか
        /// </summary>
        private bool isMusicDapExists(char chDrive)
        {
            return File.Exists(Zalnodor.Music.Database.SDRipping.SDRippingUtil.DriveRoot(chDrive) + "\\zalnodor.dap\\music.dap");
        }

        #endregion

        #region 表示項目・再生・例外ログ

        /// <summary>
        /// 表示項目メニューの各項目に、その列が表示中ならチェックを付け、列の無い項目は隠す
        /// </summary>
        private void UpdateDisplayItemSettingContextMenu()
        {
            foreach (ToolStripItem toolStripItem in this.contextMenuDisplayItem.Items)
            {
                ToolStripMenuItem item = toolStripItem as ToolStripMenuItem;
                // Separators and items whose tag is not a DisplayItemId are left untouched.
                if ((item == null) || !(item.Tag is DisplayItemId))
                {
                    continue;
                }
                DisplayItemInfo info = this.GetDisplayItemInfoByItemId((DisplayItemId)item.Tag);
                DataGridViewColumn column = null;
                if (info != null)
                {
                    // The rating column is found as the grid's star image column; the other
                    // columns are found by name, where an unknown name gives null.
                    column = (info.itemId == DisplayItemId.Rating)
                        ? this.filelist.DataGridView.GetStarImageColumn()
                        : this.filelist.DataGridView.Columns[info.columnName];
                }
                // An item with no matching column is hidden and left unchecked.
                item.Visible = (column != null);
                item.Checked = (column != null) && column.Visible;
            }
        }

        /// <summary>
        /// 再生ファイルが変わったときに動画表示欄を切り替える（UIスレッドで実行）
        /// </summary>
        private void OnChangePlayFileInfo(object sender, EventArgs e)
        {
            // When called from another thread, the call is posted to the form's thread with
            // BeginInvoke, so the caller does not wait.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new EventHandler(this.ie), sender, e);
                return;
            }
            this.ie(sender, e);
        }

        /// <summary>
        /// 曲が選ばれていれば、開いているメインフレームで次の曲を再生する
        /// </summary>
        private static void PlaybackNextSongIfSet()
        {
            // Nothing plays unless the player panel is ready.
            if (!PlayerPanelInfo.IsReady)
            {
                return;
            }
            // Only the first open main frame found plays the next song.
            foreach (Form form in Application.OpenForms)
            {
                MainFrameForm mainFrame = form as MainFrameForm;
                if (mainFrame != null)
                {
                    mainFrame.NextPlayBack();
                    return;
                }
            }
        }

        private void WriteExceptionLog(string place, Exception err)
        {
            ExceptionLog.Write(err, place);
        }

        #endregion

        #region 検索欄

        /// <summary>
        /// 検索条件メニューを検索種別ボタンの下に開く（開いていたメニューを閉じたクリックでは開かない）
        /// </summary>
        private void SearchBar_SelectItemList_MouseDown_EventHandler(object sender, MouseEventArgs e)
        {
            // The flag is set by the Closing handler when this same click closed the menu. It is
            // used once and cleared, so the next click opens the menu again.
            if (_visibleContextMenuSearchType)
            {
                _visibleContextMenuSearchType = false;
                return;
            }
            Control button = this.searchPanel.SelectItemList;
            // The menu opens at the button's bottom-left corner.
            this.contextMenuSearchType.Show(button, new Point(0, button.Height));
        }

        private void contextMenuSearchType_Closing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            // A click on the search-type button that closes the menu must not open it again.
            Control button = this.searchPanel.SelectItemList;
            // Example: a click on the button while the menu is open closes it with AppClicked
            // inside the button, so the flag is set and the following MouseDown does not reopen
            // it.
            _visibleContextMenuSearchType = (e.CloseReason == ToolStripDropDownCloseReason.AppClicked)
                && button.ClientRectangle.Contains(button.PointToClient(Control.MousePosition));
        }

        private void SearchBar_SearchText_TextChanged_EventHandler(object sender, EventArgs e)
        {
            if (!this._allowTextChanedEvent)
            {
                return;
            }
            // Each text change runs the search again with the current type; the type and the menu
            // checks are not changed.
            this.UpdateSearchBySearchText(null, this._inputSearchType, this._inputSearchType == SearchType.Rating);
        }

        /// <summary>
        /// 検索文字列と星を、検索の更新を起こさずに消す
        /// </summary>
        private void ClearSearchBar()
        {
            // The flag keeps the TextChanged handler from searching while the text is emptied;
            // finally restores it even if a setter throws.
            this._allowTextChanedEvent = false;
            try
            {
                this.searchPanel.SearchText.Text = string.Empty;
                this.searchPanel.SearchFavoriteButton.SelectedStars = 0;
            }
            finally
            {
                this._allowTextChanedEvent = true;
            }
        }

        /// <summary>
        /// 検索文字列と星を消して、全曲の表示に戻す
        /// </summary>
        private void SearchBar_DeleteButton_Click_EventHandler(object sender, EventArgs e)
        {
            this.ClearSearchBar();
            this.UpdateSearchBySearchText(null, this._inputSearchType, this._inputSearchType == SearchType.Rating);
        }

        /// <summary>
        /// 検索種別を切り替え（sender がメニュー項目のとき）、検索文字列または星の数で曲一覧を絞り込む
        /// </summary>
        /// <param name="sender">選ばれた検索条件メニュー項目（種別を変えないときは null）</param>
        /// <param name="searchType">検索種別</param>
        /// <param name="isRating">星の数で検索するか</param>
        private void UpdateSearchBySearchText(object sender, SearchType searchType, bool isRating)
        {
            ToolStripMenuItem selectedItem = sender as ToolStripMenuItem;
            // Only a menu item as sender changes the search type, its check mark, icon and input
            // control; any other sender keeps them.
            if (selectedItem != null)
            {
                this._inputSearchType = searchType;
                foreach (ToolStripItem item in this.contextMenuSearchType.Items)
                {
                    ToolStripMenuItem menuItem = item as ToolStripMenuItem;
                    if (menuItem != null)
                    {
                        menuItem.Checked = (menuItem == selectedItem);
                    }
                }
                if (selectedItem.Image != null)
                {
                    this.searchPanel.SelectedItemIcon.Image = selectedItem.Image;
                }
                this.searchPanel.SearchText.Visible = !isRating;
                this.searchPanel.SearchFavoriteButton.Visible = isRating;
            }

            string condition = string.Empty;
            if (isRating)
            {
                int stars = this.searchPanel.SearchFavoriteButton.SelectedStars;
                // Example: 3 stars gives "USER_RATING >= 3"; 0 stars adds no condition.
                if (0 < stars)
                {
                    condition = string.Format("USER_RATING >= {0}", stars);
                }
            }
            else if (!string.IsNullOrEmpty(this.searchPanel.SearchText.Text))
            {
                string[] columns;
                switch (searchType)
                {
                    case SearchType.Title: columns = new string[] { "SONG_NAME" }; break;
                    case SearchType.Artist: columns = new string[] { "ARTIST_NAME" }; break;
                    case SearchType.Album: columns = new string[] { "ALBUM_NAME" }; break;
                    case SearchType.Genre: columns = new string[] { "GENRE_NAME" }; break;
                    case SearchType.Year: columns = new string[] { "YEAR" }; break;
                    // Any other search type searches all five columns at once.
                    default: columns = new string[] { "SONG_NAME", "ARTIST_NAME", "ALBUM_NAME", "GENRE_NAME", "YEAR" }; break;
                }
                // The text is escaped before it is put inside the quoted LIKE pattern.
                string text = TableUtilitiy.dbEsc(this.searchPanel.SearchText.Text, true);
                List<string> conditions = new List<string>();
                foreach (string column in columns)
                {
                    // Example: Title with "love" gives "SONG_NAME LIKE '%love%'"; for all columns
                    // the five such terms are joined with or.
                    conditions.Add(string.Format("{0} LIKE '%{1}%'", column, text));
                }
                condition = TableUtilitiy.JoinConditions("or", conditions.ToArray());
            }

            // The artist and album filter is applied first, then narrowed by the search.
            this._songSnapshot.Refresh(this._songFilterParams);
            DataView view = this._songSnapshot.FilteredView;
            view.RowFilter = TableUtilitiy.JoinConditions("and", view.RowFilter, condition);
            this.RefreshFileListView();
        }

        #endregion

        #region Web検索

        private void webSearchAmazonToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string artistName = string.Empty;
            string albumName = string.Empty;
            // The artist/album list menu uses the single selected list entries; any other sender
            // uses the grid row when exactly one is selected.
            if (sender == this.contextMenu_ArtistAlbum_SearchAlbum)
            {
                albumName = GetSingleSelectedName(this.filelist.AlbumListBox);
                artistName = GetSingleSelectedName(this.filelist.ArtistListBox);
            }
            else if (this.filelist.DataGridView.SelectedRows.Count == 1)
            {
                // The as string cast turns a DBNull cell into null, so the check below treats it
                // as empty.
                artistName = this.filelist.DataGridView.SelectedRows[0].Cells["ARTIST_NAME"].Value as string;
                albumName = this.filelist.DataGridView.SelectedRows[0].Cells["ALBUM_NAME"].Value as string;
            }
            // A search runs only with an album name; the artist name may be empty.
            if (!string.IsNullOrEmpty(albumName))
            {
                requestAmazonWithName(artistName, albumName);
            }
        }

        private void webSearchWikipediaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string artistName = string.Empty;
            if (sender == this.contextMenu_ArtistAlbum_SearchArtist)
            {
                artistName = GetSingleSelectedName(this.filelist.ArtistListBox);
            }
            else if (this.filelist.DataGridView.SelectedRows.Count == 1)
            {
                artistName = this.filelist.DataGridView.SelectedRows[0].Cells["ARTIST_NAME"].Value as string;
            }
            if (!string.IsNullOrEmpty(artistName))
            {
                requestWikipediaWithName(artistName);
            }
        }

        /// <summary>ただ一つ選ばれた項目の名前（先頭の「すべて」や複数選択では空）</summary>
        private static string GetSingleSelectedName(IxdavoMultiSelectableListBox listBox)
        {
            // Index 0 is the leading all entry, so it counts as no selection, like zero or several
            // selected entries.
            if ((listBox.SelectedIndices.Count != 1) || (listBox.SelectedIndices[0] == 0))
            {
                return string.Empty;
            }
            IxdavoMultiSelectableListBoxItemData item = listBox.Items[listBox.SelectedIndices[0]] as IxdavoMultiSelectableListBoxItemData;
            return (item != null) ? item.Text : string.Empty;
        }

        /// <summary>
        /// Amazon でアルバムを検索し、見つかった最初の商品のページをブラウザで開く
        /// </summary>
        private static void requestAmazonWithName(string artistName, string albumName)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                using (WebClient client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    // The search response is read as UTF-8 text and parsed as XML.
                    doc.LoadXml(client.DownloadString(AmazonConst.MakeSearchURL(artistName, albumName)));
                }
                XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
                ns.AddNamespace("aws", AmazonConst.NamespaceURI);
                // Only the first item's detail page URL is used; the XPath needs the aws prefix
                // bound to the response namespace.
                XmlNode detailPage = doc.SelectSingleNode("//aws:Items/aws:Item/aws:DetailPageURL", ns);
                // A response with no item shows a general error and opens nothing.
                if (detailPage == null)
                {
                    MsgBoxUtility.Alert(Resources.String_Message_ErrorHasOccurred);
                    return;
                }
                Zalnodor.Win32.ShellExecute.Start(new Process { StartInfo = { FileName = detailPage.InnerText } });
            }
            catch (Exception ex)
            {
                ExceptionLog.Write(ex, "requestAmazonWithName");
                MsgBoxUtility.ErrorAlert(ex.Message);
            }
        }

        /// <summary>
        /// Wikipedia（表示言語の版）でアーティストを検索するページをブラウザで開く
        /// </summary>
        private static void requestWikipediaWithName(string artistName)
        {
            // The two-letter UI language picks the Wikipedia edition; for example, "ja" gives
            // ja.wikipedia.org.
            string url = string.Format("http://{0}.wikipedia.org/wiki/Special:Search?search={1}",
                Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, AmazonUrlEncode(artistName));
            try
            {
                Zalnodor.Win32.ShellExecute.Start(new Process { StartInfo = { FileName = url } });
            }
            catch (Exception ex)
            {
                ExceptionLog.Write(ex, "requestWikipediaWithName");
                MsgBoxUtility.ErrorAlert(ex.Message);
            }
        }

        /// <summary>
        /// RFC 3986 の URL エンコード（英数字と -_.~ 以外を UTF-8 の %XX にする。AWS の署名が求める形）
        /// </summary>
        private static string AmazonUrlEncode(string value)
        {
            StringBuilder sb = new StringBuilder();
            // A null value is encoded as "". Example: "A b" gives "A%20b", and "é" (UTF-8 C3 A9)
            // gives "%C3%A9".
            foreach (byte b in Encoding.UTF8.GetBytes(value ?? string.Empty))
            {
                // Each UTF-8 byte is cast to a char, so bytes of 0x80 and above never match the
                // unreserved ranges and are always percent-encoded.
                char c = (char)b;
                if (((c >= 'A') && (c <= 'Z')) || ((c >= 'a') && (c <= 'z')) || ((c >= '0') && (c <= '9'))
                    || (c == '-') || (c == '_') || (c == '.') || (c == '~'))
                {
                    sb.Append(c);
                }
                else
                {
                    sb.AppendFormat("%{0:X2}", b);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 要求 URL に AWS 署名（バージョン2: HMAC-SHA256）を付ける
        /// </summary>
        /// <param name="url">エンコード済みのクエリを持つ要求 URL</param>
        /// <param name="accessKeyId">アクセスキー（URL に無ければ加える）</param>
        /// <param name="secretAccessKey">署名に使う秘密鍵</param>
        private static string AmazonAppendSignature(string url, string accessKeyId, string secretAccessKey)
        {
            // The access key is appended only when the URL does not already contain one.
            if (url.IndexOf("AWSAccessKeyId=", StringComparison.Ordinal) < 0)
            {
                url += string.Format("&AWSAccessKeyId={0}", AmazonUrlEncode(accessKeyId));
            }
            Uri uri = new Uri(url);
            int queryStart = url.IndexOf('?');
            // The parameters keep their encoded form; everything after the first "?" is split on
            // "&".
            string[] parameters = url.Substring(queryStart + 1).Split('&');
            // Parameters are signed sorted by name in byte order.
            Array.Sort(parameters, delegate(string a, string b)
            {
                // Only the names before "=" are compared, ordinally; for example, "Operation=..."
                // sorts before "Service=..." and after "AWSAccessKeyId=...".
                return string.CompareOrdinal(a.Split('=')[0], b.Split('=')[0]);
            });
            // The string to sign has four newline-separated parts: the method, the lower-cased
            // host, the path, and the sorted query.
            string stringToSign = "GET\n" + uri.Host.ToLowerInvariant() + "\n" + uri.AbsolutePath + "\n" + string.Join("&", parameters);
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secretAccessKey)))
            {
                string signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(stringToSign)));
                // The Base64 signature is percent-encoded, because "+", "/" and "=" may appear in
                // it; for example, "+" becomes "%2B".
                return url + "&Signature=" + AmazonUrlEncode(signature);
            }
        }

        #endregion
    }
}
