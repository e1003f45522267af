/*
 * Handles the main form's edits to the library/target tree: deleting a registered target, deleting
 * playlists, registering a newly attached USB target through a setup wizard, and judging and
 * packaging drag-and-drop data for the tree. Both delete handlers pause background work before
 * doing anything and restore it in a finally block, so that work stays paused while rows, files
 * and tree nodes change. Where several database rows change together, _dbMaster groups them in one
 * transaction. After that, the tree view, clipboard info, playback and file watcher are brought in
 * line with the new database state. Registration writes a config file to the target before any
 * database row or tree node is added. IsAllowDropOnTreeView reads the DataObject formats that
 * CreateDragDataForTreeView and the song views produce, and an actual drop is passed to
 * DropToLibraryTargetView.
 */
using Zalnodor.Common;
using Zalnodor.Controls;
using Zalnodor.Music.Database;
using Zalnodor.Music.File;
using Zalnodor.Music.Types;
using Zalnodor.Properties;
using Zalnodor.Utility;
using Zalnodor.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Zalnodor.AppControls;

namespace Zalnodor
{
    public partial class MainFrameForm : Form, IMessageFilter
    {
        /// <summary>
        /// IxdavoLibraryTargetTreeView の TargetDeleteEven イベントハンドラです
        /// </summary>
        /// <param name="targetNode"></param>
        private void LibraryTargetTreeView_TargetDeleteEvenHandler(IxdavoLibraryTargetTreeNode targetNode)
        {
            // A null node, a node with no target ID, or an ID missing from the database device
            // list ends the handler without any prompt and without pausing anything.
            if (targetNode == null)
            {
                return;
            }

            uint deviceId = targetNode.TargetID;

            if (deviceId <= 0)
            {
                return;
            }

            // The node carries only the ID. The device object needed for cleanup, folder lookup
            // and row deletion comes from the device list read from the database.
            ITargetDictionary devices = this._dbMaster.ReadDevices();

            ITargetDevice device;

            if (devices.TryGetValue(deviceId, out device))
            {
                try
                {
                    // Background work is paused before any prompt is shown. The finally block
                    // below restores it on every exit from this try, including the return inside
                    // the CD branch and any exception.
                    this.backgroundFP.Suspend();
                    this.BackgroundAnalyzeSuspend();

                    // ICDRDevice targets get their own three-way dialog instead of the yes/no box
                    // below. They always leave the method inside this branch, whatever the answer.
                    if (device is ICDRDevice)
                    {
                        // CDEX選曲用リムーバブルターゲットの場合
                        using (DeleteCdFolderForm dlg = new DeleteCdFolderForm())
                        {
                            DialogResult result = dlg.ShowDialog();
                            // Any result other than Cancel deletes the registration. Yes also
                            // removes linked songs and, further down, the config setting and the
                            // MyMusic folder. Any other non-cancel answer only drops the database
                            // row and tree node.
                            if (result != DialogResult.Cancel)
                            {
                                Cursor = Cursors.WaitCursor;
                                Win32API.PeekPaintMessage();

                                // "楽曲フォルダにある楽曲を削除する" 場合
                                if (result.Equals(DialogResult.Yes))
                                {
                                    // 連携済み楽曲削除
                                    this.CleanupTarget(device, true);
                                }

                                // ターゲット情報（監視対象フォルダなど）を削除。
                                using (IDbTransaction tran = this._dbMaster.BeginTrans())
                                {
                                    // The device row and the clipboard entries that refer to this
                                    // target change in one transaction. If either call throws,
                                    // Commit is skipped and the using block disposes the
                                    // uncommitted transaction.
                                    this._dbMaster.DeleteDevice(device);
                                    this.UpdateClipboardTargetInfoAfterDeleteTarget(deviceId);
                                    tran.Commit();
                                }

                                // Called before the config file and MyMusic folder are removed
                                // below, and after the device row is already gone.
                                this.StopTargetFileSystemWatcher();

                                // 監視対象フォルダに保存した『ターゲット情報』ファイルを削除
                                this.libraryTargetTreeView.RemoveTarget(deviceId);
                                if (result.Equals(DialogResult.Yes))
                                {
                                    // When the stored target folder resolves to null or an empty
                                    // string, the config and folder deletion are skipped. The
                                    // database and tree removal above have already happened either
                                    // way.
                                    string targetDeviceRealPath = this._managedPathContext.GetRealPath(device.TargetFolder);
                                    if ((targetDeviceRealPath != null) && (targetDeviceRealPath != ""))
                                    {
                                        this.DeleteTargetDeviceConfigSetting(targetDeviceRealPath);

                                        // ターゲットフォルダの中の 『MyMusic』フォルダを削除 (エラーは無視)
                                        DirectoryInfo myMusicFolder = new DirectoryInfo(targetDeviceRealPath + @"\MyMusic");
                                        // The folder is deleted recursively. Any exception is
                                        // swallowed, so a locked or missing file does not stop the
                                        // cursor reset, the playback stop or the menu update that
                                        // follow.
                                        if (myMusicFolder.Exists)
                                        {
                                            try
                                            {
                                                myMusicFolder.Delete(true);
                                            }
                                            catch (Exception)
                                            {
                                            }
                                        }
                                    }
                                }
                                Cursor = Cursors.Default;

                                // Playback and the create-playlist menu are updated only after the
                                // target has left both the database and the tree.
                                this.StopPlaybackAfterTargetDeleted(deviceId);

                                this.UpdateCreatePlaylistMenuEnabled();
                            }
                            // Returning here means a CD target never reaches the generic
                            // confirmation below, even after Cancel. The enclosing finally still
                            // resumes background work.
                            return;
                        }
                    }

                    // Other targets use a single yes/no prompt. No leaves the database, files and
                    // tree unchanged.
                    if (MessageBox.Show(Resources.String_RemoveDeviceInfoFromDB, this.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question).Equals(DialogResult.Yes))
                    {
                        Cursor = Cursors.WaitCursor;

                        string realPath = this._managedPathContext.GetRealPath(device.TargetFolder);
                        // Song files and the local config file are removed only when the target
                        // folder resolves to a real path, while the registration is removed either
                        // way. CleanupTarget gets false here, where the CD branch passes true.
                        if ((realPath != null) && (realPath != ""))
                        {
                            // 楽曲ファイル削除
                            this.CleanupTarget(device, false);
                            // ローカルコンフィグファイル削除
                            this.DeleteTargetDeviceConfigSetting(realPath);
                        }

                        // ターゲット情報（監視対象フォルダなど）を削除。
                        using (IDbTransaction tran = this._dbMaster.BeginTrans())
                        {
                            this._dbMaster.DeleteDevice(device);
                            this.UpdateClipboardTargetInfoAfterDeleteTarget(deviceId);
                            tran.Commit();
                        }

                        this.StopTargetFileSystemWatcher();

                        this.libraryTargetTreeView.RemoveTarget(deviceId);
                        Cursor = Cursors.Default;

                        this.StopPlaybackAfterTargetDeleted(deviceId);

                        // Unlike the CD branch, the device list is refreshed and the selection is
                        // moved to the library all-songs node. This way the tree's selection ends
                        // on a node that still exists after RemoveTarget.
                        this.UpdateTargetDevice();
                        this.libraryTargetTreeView.SelectedNode = this.libraryTargetTreeView.GetLibraryAllSongsNode();

                        this.UpdateCreatePlaylistMenuEnabled();
                    }
                }
                finally
                {
                    // Only one resume runs. If backgroundFP still reports suspended it is resumed;
                    // otherwise background analysis is resumed.
                    if (this.backgroundFP.IsSuspended)
                    {
                        this.backgroundFP.Resume();
                    }
                    else
                    {
                        this.BackgroundAnalyzeResume();
                    }

                }
            }
        }

        /// <summary>
        /// Deletes one playlist node, or every playlist directly under a target's all-songs or
        /// all-videos node, after a confirmation chosen by node type. It then reselects the song
        /// snapshot and rebuilds the views.
        /// </summary>
        private void LibraryTargetViewDeleteEventHandler(IxdavoLibraryTargetTreeNode node)
        {
            #region メッセージ (TargetTreeNodeTypeをキーに)
            // The map also lists the node types that can be deleted. A type missing from it, such
            // as Target, makes the handler return before any prompt.
            Dictionary<IxdavoLibraryTargetTreeViewNodeType, string> mapTargetTreeNodeType2Message = new Dictionary<IxdavoLibraryTargetTreeViewNodeType, string>()
            {
                {IxdavoLibraryTargetTreeViewNodeType.TargetAllSongs, Resources.String_DoYouWantToDeleteAllMusic},
                {IxdavoLibraryTargetTreeViewNodeType.TargetAllVideos, Resources.String_DoYouWantToDeleteAllVideos},
                {IxdavoLibraryTargetTreeViewNodeType.Playlist, Resources.String_DeleteMessage_Playlist},
            };
            #endregion // ターゲットツリービューのノードタイプからメッセージを決定する

            #region ガード
            if (node == null)
            {
                return;
            }

            uint deviceId = node.TargetID;

            // Null nodes, nodes with target ID 0 and node types outside the map all return here,
            // before background work is paused.
            if (deviceId == 0)
            {
                return;
            }

            if (!mapTargetTreeNodeType2Message.ContainsKey(node.Type))
            {
                return;
            }

            #endregion // ガード節

            try
            {
                // Background work is paused before the prompt. Answering No returns through the
                // finally block, which still updates free space and resumes the work.
                this.backgroundFP.Suspend();
                this.BackgroundAnalyzeSuspend();

                List<string> playlistNames = new List<string>();

                if (MessageBox.Show(mapTargetTreeNodeType2Message[node.Type], this.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    return;
                }

                Cursor = Cursors.WaitCursor;
                Win32API.PeekPaintMessage();

                switch (node.Type)
                {
                    case IxdavoLibraryTargetTreeViewNodeType.Playlist:    // プレイリスト直下削除
                        // Playback is stopped for this one playlist before its name is collected
                        // for deletion.
                        this.StopPlaybackAfterPlaylistDeleted(deviceId, node.Text);

                        // The selection moves to the next sibling, else the previous one, so the
                        // refreshed list shows a neighbouring playlist. Example: deleting B from
                        // A, B, C selects C. Deleting a sole audio playlist clears the name, while
                        // a sole video playlist stores a tab character instead.
                        playlistNames.Add(node.Text);
                        // 選択ノード情報更新
                        if (node.NextNode != null)
                        {
                            this._songSelectParams.PlaylistName = node.NextNode.Text;
                        }
                        else if (node.PrevNode != null)
                        {
                            this._songSelectParams.PlaylistName = node.PrevNode.Text;
                        }
                        else if (node is IxdavoLibraryTargetVideoPlaylistNode)
                        {
                            this._songSelectParams.PlaylistName = "\t";
                        }
                        else
                        {
                            this._songSelectParams.PlaylistName = string.Empty;
                        }
                        break;
                    case IxdavoLibraryTargetTreeViewNodeType.TargetAllSongs:  // ターゲットで選択（『最初の曲フォルダ直下』）
                    case IxdavoLibraryTargetTreeViewNodeType.TargetAllVideos: // ターゲットで選択（『最初のビデオフォルダ直下』）
                        // Stops playback for the whole target, then collects the names of direct
                        // child nodes of type Playlist. Deeper nodes and other child types are
                        // skipped, and this method deletes only the playlists collected.
                        this.StopPlaybackAfterTargetDeleted(deviceId);

                        // プレイリスト名取得
                        foreach (IxdavoLibraryTargetTreeNode n in node.Nodes)
                        {
                            if (n.Type == IxdavoLibraryTargetTreeViewNodeType.Playlist)
                            {
                                playlistNames.Add(n.Text);
                            }
                        }
                        break;
                }

                DataGridView dataGrid = this.filelist.DataGridView;
                // When the grid has rows, the current cell moves to the first row in the same
                // column before the rows are reselected.
                if (0 < dataGrid.Rows.Count)
                {
                    dataGrid.CurrentCell = dataGrid.Rows[0].Cells[dataGrid.CurrentCell.ColumnIndex];
                }

                // All collected playlists are deleted in one transaction, so an exception on any
                // name skips Commit for all of them. Each ID is looked up before its
                // DeletePlaylist call, while the name still resolves, and is used to purge
                // matching clipboard entries.
                if (playlistNames.Count > 0)
                {
                    using (IDbTransaction tran = this._dbMaster.BeginTrans())
                    {
                        foreach (string playlistName in playlistNames)
                        {
                            // クリップボードに格納したプレイリスト情報を削除
                            this.UpdateClipboardPlaylistInfoAfterDeletePlaylist(deviceId, this._dbMaster.GetPlaylistID(node.TargetID, playlistName));
                            // プレイリスト削除処理
                            this._dbMaster.DeletePlaylist(node.TargetID, playlistName);
                        }
                        tran.Commit();
                    }
                }

                // Filters are reset, then the snapshot is reselected with the PlaylistName set
                // above. The list therefore shows the neighbouring playlist, or none.
                this._songFilterParams.Clear();
                ((ISongSnapshotSelector)this._dbMaster).SelectSnapshot(this._songSnapshot, this._songSelectParams, this._songFilterParams);

                // The rest of the view is refreshed first. Then the target's playlist nodes are
                // rebuilt, with the node found again by ID and the stored playlist name selected.
                this.RefreshViewWithoutTargetView();
                this.RefreshTargetPlaylist(libraryTargetTreeView.GetTargetNode(deviceId), this._songSelectParams.PlaylistName);
            }
            finally
            {
                // Runs on every exit after the guards, including the No answer, so free space is
                // recalculated and the cursor reset even when nothing was deleted.
                this.UpdateTargetFreeSpace();
                Cursor = Cursors.Default;

                if (this.backgroundFP.IsSuspended)
                {
                    this.backgroundFP.Resume();
                }
                else
                {
                    this.BackgroundAnalyzeResume();
                }

            }

        }

        #region MTP登録／CDネック物理DBの場合の登録ウィザード
        /// <summary>
        /// Appends the fixed update-request XML subpath to the root that DriveRoot returns for the
        /// drive letter.
        /// </summary>
        static string MakeUpdateRequestFilePath(char chDrive)
        {
            return Zalnodor.Music.Database.SDRipping.SDRippingUtil.DriveRoot(chDrive) + "\\zalnodor.dap\\dbupdaterequest.xml";
        }
        /// <summary>
        /// True when the update-request file exists. Registration uses this to decide whether the
        /// node's flash-update icon applies.
        /// </summary>
        static bool ExistsTocRequest(char chDrive)
        {
            string filePath = MakeUpdateRequestFilePath(chDrive);
            return File.Exists(filePath);
        }
        /// <summary>
        /// Returns null when the file is missing, or when the TocRequest constructor throws, in
        /// which case the exception is logged. Callers must check for null.
        /// </summary>
        static TocRequest ReadTocRequest(char chDrive)
        {
            string filePath = MakeUpdateRequestFilePath(chDrive);
            if (!File.Exists(filePath))
            { return null; }

            try
            {
                TocRequest tocRequest = new TocRequest(filePath);
                return tocRequest;
            }
            catch (Exception ex)
            {
                ExceptionLog.Write(ex, "ReadTocRequest");
                return null;
            }
        }
        /// <summary>
        /// Appends the fixed subpath of the SD ripping album database to the drive root.
        /// </summary>
        static string MakeSdRippingDatabaseFilePath(char chDrive)
        {
            return Zalnodor.Music.Database.SDRipping.SDRippingUtil.DriveRoot(chDrive) + "\\zalnodor.direct.rec\\memory13\\db\\MemoryAlbumList.jdb2";
        }
        /// <summary>
        /// During registration this is checked only when no update-request file was found on the
        /// same drive.
        /// </summary>
        static bool ExistsSdRippingDatabase(char chDrive)
        {
            return File.Exists(MakeSdRippingDatabaseFilePath(chDrive));
        }

        /// <summary>
        /// USB接続CDネックのターゲット初期化ウィザード呼び出し
        /// </summary>
        /// <param name="sDriveLetter">ターゲットのドライブレター</param>
        /// /// <param name="sVolumeSerial">ターゲットのボリュームシリアル</param>
        /// /// <param name="sTargetName">ターゲット名</param>
        /// <param name="operationMode">ウィザードの実行モード（USBターゲット登録が前提）</param>
        /// <returns>true：初期化実行、false：初期化キャンセル</returns>
        private bool execTargetRegistWidzerd_USB(string sDriveLetter, string sVolumeSerial, string sTargetName, ConfirmNewTargetOperationMode operationMode)
        {
            // The method returns false at the early exits below: drive not ready, write-protected
            // drive or cancelled wizard. Paths that reach the end return this value.
            bool returnMake = true;

            DriveInfo di = new DriveInfo(sDriveLetter);

            // For a drive that is not ready, the default DriveNotFoundException message is shown,
            // managed paths are refreshed and the unregistered node is removed by drive name.
            // Example: root "E:\" gives "E:" through Substring(0, 2).
            if (!di.IsReady)
            {
                string msg = new DriveNotFoundException().Message;
                MessageBox.Show(msg, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                this._managedPathContext.Refresh();
                this.RemoveUnresisteredDeviceFromLibraryTargetTreeView(di.RootDirectory.Name.Substring(0, 2));
                return false;
            }
            // ResisterTarget registers the drive as a new target.
            // CreateDataBaseOnlyWithoutResistration only writes a database to the drive and then
            // drops its unregistered node. Any other mode goes straight to the final return.
            switch (operationMode)
            {
                // Both modes refuse write-protected drives before opening any dialog, because each
                // writes to the drive.
                case ConfirmNewTargetOperationMode.ResisterTarget:
                    // 書込み禁止ターゲットの場合はエラーメッセージを出して終了する
                    if (!this.CheckWriteProtectAndShowErrorMessage(sDriveLetter[0]))
                    {
                        return false;
                    }

                    // Set only when the wizard closes with OK. The wizard is opened with the
                    // drive's total size and total free space formatted for display.
                    TargetSettingInfo setupInfo;

                    // 初期化ダイアログ起動
                    using (TargetInitWizardForm dialog = new TargetInitWizardForm(sVolumeSerial, sTargetName, MemorySizeUtility.ToDisplayString(di.TotalSize), MemorySizeUtility.ToDisplayString(di.TotalFreeSpace)))
                    {
                        if (dialog.ShowDialog() != DialogResult.OK)
                        {
                            return false;
                        }

                        setupInfo = dialog.TargetSettingInfo;
                    }

                    // Any exception from building the device, writing the config, adding the
                    // database row or updating the tree is logged and shown in a message box. The
                    // inner finally has already reset the cursor.
                    try
                    {
                        // ターゲット情報
                        ITargetDevice targetInfo = makeUSBTargetInfo(setupInfo, di, this._managedPathContext);
                        // 拡張情報を取得
                        TargetExtendInfo targetExtendInfo = TargetExtendInfo.GetTargetExtendInfo(targetInfo);

                        // Repaints the form after the wizard closes and before the wait cursor and
                        // the slow work.
                        this.Refresh();

                        Cursor = Cursors.WaitCursor;
                        try
                        {
                            // The config file is written to the target folder first. The database
                            // row, tree node, playlists, watcher and button state change only when
                            // that write reports success.
                            string realFilePath = this._managedPathContext.GetRealPath(targetInfo.TargetFolder);
                            bool result = this.WriteTargetDeviceConfigSetting(realFilePath, targetInfo);
                            if (result)
                            {
                                // ターゲットデーターベースに追加
                                this._dbMaster.AddDevice(targetInfo);

                                // アイコン
                                Image icon = setupInfo.targetIcon;

                                #region CDネック物理DBウィザードの結果チェック
                                // CDネック物理DBウィザードの結果チェック
                                IxdavoLibraryTargetTreeNode nd = this.libraryTargetTreeView.FindNode(node => (node.Type == IxdavoLibraryTargetTreeViewNodeType.UnresistTarget) && (node.DriveLetter == sDriveLetter));
                                // The icon keeps the wizard's choice unless the unregistered node
                                // for this drive letter exists and carries the matching flag. The
                                // request-file check wins: when that file exists, the SD ripping
                                // database is not checked, even for a node that is not a
                                // flash-update node.
                                if (nd != null)
                                {
                                    // The letter of the real path's drive is used for the
                                    // request-file check.
                                    if (ExistsTocRequest(new DriveInfo(realFilePath).Name[0]))
                                    {
                                        if (nd.IsFlashUpdateNode)
                                            icon = CommonImageResource.FlashUpdateDevice;
                                    }
                                    else if (ExistsSdRippingDatabase(new DriveInfo(realFilePath).Name[0]))
                                    {
                                        if (nd.IsSdRippingNode)
                                            icon = this.C_SD_RIPPING_ICON;
                                    }
                                }
                                #endregion // CDネック物理DBウィザードの結果チェック

                                // ターゲットツリービューに追加
                                this.libraryTargetTreeView.TargetRegistration(sDriveLetter, uint.Parse(sVolumeSerial), targetInfo.TargetID, setupInfo.targetName, icon);
                                // Tree redraws are held while default playlists are created and
                                // the playlist nodes rebuilt. uint.Parse above throws
                                // FormatException for a volume serial that is not decimal, and the
                                // outer catch reports it.
                                this.libraryTargetTreeView.BeginUpdateTreeView();

                                // One model type code gets its own default playlist set. Every
                                // other type, including an empty one, gets the standard set.
                                if (targetExtendInfo.ModelType == "09WWN")
                                {
                                    // Conectucar2 - 海外向け車種の場合
                                    this.CreateDefaultPaylistsForWWN(targetInfo);
                                }
                                else
                                {
                                    // プレイリストを表示
                                    this.CreateDefaultPaylists(targetInfo);
                                }
                                this.RefreshTargetPlaylist(targetInfo.TargetID, null);

                                this.libraryTargetTreeView.EndUpdateTreeView();

                                // ターゲット全曲ルートを選択
                                this.libraryTargetTreeView.SelectTargetAllSongs(targetInfo.TargetID);

                                // ターゲットディレクトリが存在するのでファイルウォッチャ更新
                                this.UpdateTargetFileSystemWatcher();

                                // フリーエリアサイズを更新
                                this.UpdateTargetFreeSpace();

                                // ターゲットデバイスが追加されたので、同期ボタンの Enabled 状態を更新
                                this.UpdateSyncButtonEnabled();
                            }
                        }
                        finally
                        {
                            Cursor = Cursors.Default;
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionLog.Write(ex, "execTargetRegistWizerd_USB");
                        MessageBox.Show(ex.Message, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                    break;

                case ConfirmNewTargetOperationMode.CreateDataBaseOnlyWithoutResistration:
                    // 書込み禁止ターゲットの場合はエラーメッセージを出して終了する
                    if (!this.CheckWriteProtectAndShowErrorMessage(sDriveLetter[0]))
                    {
                        return false;
                    }

                    // Only background analysis is paused here, not backgroundFP. It is resumed in
                    // the finally block whether the output succeeds or throws.
                    this.BackgroundAnalyzeSuspend();
                    try
                    {
                        // プログレスバー付きＤＢ出力
                        using (DataBaseOutputProgressForm progressDialog = new DataBaseOutputProgressForm(sDriveLetter))
                        {
                            // 同期処理コールバック
                            Zalnodor.Music.Types.FileSyncCallback callBack = delegate(Zalnodor.Music.Types.FileSyncProblem fsProblem, string readFile, string writeFile, Exception exception)
                            {
                                // Builds the message from the exception text when one is given,
                                // otherwise from a generic error string, followed by a blank line
                                // and the read file path when that is non-empty. The callback
                                // answers Stop every time it is called.
                                StringWriter strWriter = new StringWriter();
                                if (exception != null)
                                {
                                    strWriter.WriteLine(exception.Message);
                                }
                                else
                                {
                                    strWriter.WriteLine(Resources.String_Message_ErrorHasOccurred);
                                }
                                if ((readFile != null) && (readFile != string.Empty))
                                {
                                    strWriter.WriteLine();
                                    strWriter.WriteLine(readFile);
                                }
                                strWriter.Flush();

                                string msg = strWriter.ToString();
                                // The main form is the owner of the message box, so it opens over
                                // the main window while the progress dialog is running.
                                MessageBox.Show(this, msg, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);

                                return FileSyncAnswer.Stop;
                            };


                            // On success the unregistered node is removed by drive letter and the
                            // selection moves to the library all-songs node. On failure the tree
                            // is left as it is.
                            if (progressDialog.Run(this._managedPathContext, callBack))
                            {
                                //データーベースをつくった時点でターゲットの登録に成功しているので、ターゲットをツリービューから削除して画面表示を更新。
                                this.libraryTargetTreeView.RemoveTarget(sDriveLetter);
                                this.libraryTargetTreeView.SelectedNode = this.libraryTargetTreeView.GetLibraryAllSongsNode();
                            }
                        }
                    }
                    finally
                    {
                        this.BackgroundAnalyzeResume();
                    }
                    break;
            }

            return returnMake;
        }

        /// <summary>
        /// ＵＳＢデバイス用ターゲット情報生成
        /// </summary>
        /// <param name="setupInfo"></param>
        /// <param name="driveInfo"></param>
        /// <param name="_managedPathContext"></param>
        /// <returns></returns>
        private static ITargetDevice makeUSBTargetInfo(TargetSettingInfo setupInfo, DriveInfo driveInfo, ManagedPathContext _managedPathContext)
        {
            // Converts the drive size from bytes to whole megabytes by shifting right 20 bits,
            // which drops the remainder. Example: 8,000,000,000 bytes gives 7629.
            uint totalSizeMB = (uint)(driveInfo.TotalSize >> 20);
            // The drive root directory, such as "E:\", is turned into a managed path for a
            // removable target before the device is created.
            IManagedFilePath path = _managedPathContext.GetManagedPathForRemovableTarget(driveInfo.RootDirectory.FullName);
            ITargetDevice targetDev = StandardTargetDevice.CreateUSBDevice(setupInfo.targetName, path, totalSizeMB, PictureContents.FromImage(setupInfo.targetIcon), setupInfo.mediaFormatMask);
            targetDev.TargetPlayer = setupInfo.modelName;
            // Extended settings are built from the wizard's model data and attached to the device
            // before it is returned. This lets GetTargetExtendInfo read them back during
            // registration.
            TargetExtendInfo targetExtendInfo = new TargetExtendInfo();
            targetExtendInfo.RegisterdProduct = C_RegisterdProductForDevice;
            targetExtendInfo.ModelType = setupInfo.modelType;
            targetExtendInfo.ModelName = setupInfo.modelName;
            // Supported model types start with album art and normalize on. Specific codes then
            // override single flags, and later blocks win because they run in order.
            // EnableUpdateTag is set only in the override blocks; otherwise it keeps the value a
            // new TargetExtendInfo holds.
            if (IsConditionalSettingAvailableModel(setupInfo.modelType))
            {
                // アルバムアート
                targetExtendInfo.EnableAlbumArt = true;
                // ノーマライズ
                targetExtendInfo.EnableNormalize = true;
                // イントロスキャン
                if (setupInfo.modelType == "08TOS")
                {
                    // Intro scan is off for this one model code and on for every other supported
                    // type, before the overrides below run.
                    targetExtendInfo.EnableSabiIntroScan = false;
                }
                else
                {
                    targetExtendInfo.EnableSabiIntroScan = true;
                }
                // SWMにおいて対象そのものがない機能の実装
                // Conectucar2 - 海外向け車種の場合
                if (setupInfo.modelType == "09WWN")
                {
                    // Example: a 09WWN model ends with album art and tag updates on and normalize
                    // and intro scan off, whatever the lines above set.
                    targetExtendInfo.EnableAlbumArt = true;
                    targetExtendInfo.EnableNormalize = false;
                    targetExtendInfo.EnableSabiIntroScan = false;
                    targetExtendInfo.EnableUpdateTag = true;
                }
                // Fusion3 - 車種(M824, M825)の場合
                if (setupInfo.modelType == "11JJN")
                {
                    targetExtendInfo.EnableAlbumArt = true;
                    targetExtendInfo.EnableNormalize = false;
                    targetExtendInfo.EnableSabiIntroScan = true;
                    targetExtendInfo.EnableUpdateTag = false;
                }
                // 機種タイプ未設定の場合 (タグ更新のみ)
                if (setupInfo.modelType == string.Empty)
                {
                    // Reached only if the supported-model check above accepted an empty model
                    // type. The result is tag updates only.
                    targetExtendInfo.EnableAlbumArt = false;
                    targetExtendInfo.EnableNormalize = false;
                    targetExtendInfo.EnableSabiIntroScan = false;
                    targetExtendInfo.EnableUpdateTag = true;
                }
                // M3Uプレイリスト
                targetExtendInfo.EnableM3UPlaylist = false;
            }
            else
            {
                // アルバムアート
                targetExtendInfo.EnableAlbumArt = false;
                // ノーマライズ
                targetExtendInfo.EnableNormalize = false;
                // イントロスキャン (他車種は未対応)
                targetExtendInfo.EnableSabiIntroScan = false;
                // M3Uプレイリスト
                targetExtendInfo.EnableM3UPlaylist = false;
            }
            // 空き容量
            targetExtendInfo.AvailableAreaSize = (ulong)driveInfo.AvailableFreeSpace;
            // 拡張情報の更新日付を保存
            targetExtendInfo.Sync_Store(Assembly.GetExecutingAssembly().GetName().Version, 1);
            // 拡張情報を保存
            TargetExtendInfo.SetTargetExtendInfo(targetDev, targetExtendInfo);
            // The returned device carries the extended info, the drive's free space available to
            // the current user at this moment, and the running assembly version stored through
            // Sync_Store.
            return targetDev;
        }
        #endregion // MTP登録／CDネック物理DBの場合の登録ウィザード

        #region マウスドラッグ＆ドロップ処理

        // 20061101 Drag And Drop
        private bool IsAllowDropOnTreeView(DragEventArgs e, TreeNode hitTreeNode)
        {
            // Decides whether the dragged data may drop on the hovered node. Some branches also
            // expand a collapsed node as a side effect so that its children can be reached. A node
            // that is not this tree's node class never accepts a drop.
            IxdavoLibraryTargetTreeNode hitNode = hitTreeNode as IxdavoLibraryTargetTreeNode;
            if (hitNode == null)
            {
                return false;
            }

            // Formats are checked in a fixed order and only the first one present is judged. For
            // example, data carrying both ArtistName and AlbumName goes through the artist branch.
            // Dropped files are allowed on the library nodes, and on a target node only when
            // IsPlaylistFile accepts them.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                if ((hitNode.Type == IxdavoLibraryTargetTreeViewNodeType.Library) || (hitNode.Type == IxdavoLibraryTargetTreeViewNodeType.LibraryAllVideos) || (hitNode.Type == IxdavoLibraryTargetTreeViewNodeType.LibraryAllSongs) ||
                    ((hitNode.Type == IxdavoLibraryTargetTreeViewNodeType.Target) && IsPlaylistFile(e.Data)))
                {
                    return true;
                }
            }
            // ライブラリーターゲットノード
            else if (e.Data.GetDataPresent(DragDropDataFormats.LibraryTargetDragNode))
            {
                // Tree-node drags are judged only between different target IDs. Any drop onto a
                // node with the same target ID as the source is refused.
                IxdavoLibraryTargetTreeNode srcNode = (IxdavoLibraryTargetTreeNode)e.Data.GetData(DragDropDataFormats.LibraryTargetDragNode);
                if (hitNode.TargetID != srcNode.TargetID)
                {
                    switch (srcNode.Type)
                    {
                        // Library all-songs or all-videos sources are accepted only by a playlist
                        // that accepts drops and has the same media kind as the source. Over any
                        // other node the drag is refused, but a collapsed node of a matching kind
                        // is expanded so that a playlist can be reached.
                        case IxdavoLibraryTargetTreeViewNodeType.LibraryAllSongs:
                        case IxdavoLibraryTargetTreeViewNodeType.LibraryAllVideos:
                            // ドロップ先が『プレイリスト』の場合
                            if (hitNode.Type == IxdavoLibraryTargetTreeViewNodeType.Playlist)
                            {
                                // DropToTreeViewの逆
                                if ((this.IsAllowDropToPlaylist(hitNode) == true)
                                 && (nodeIsVideo(hitNode) == nodeIsVideo(srcNode)))                                // 動画プレイリストには音楽ライブラリからはドロップできない
                                {
                                    return true;
                                }
                            }
                            else
                            {
                                if (hitNode.IsExpanded == false)
                                {
                                    switch (hitNode.Type)
                                    {
                                        case IxdavoLibraryTargetTreeViewNodeType.Target:
                                            hitNode.Expand();
                                            break;
                                        case IxdavoLibraryTargetTreeViewNodeType.TargetAllSongs:
                                            if (nodeIsVideo(srcNode) == false)          // 動画ライブラリをドロップ先のノードが音楽ターゲットでは展開しない
                                            {
                                                hitNode.Expand();
                                            }
                                            break;
                                        case IxdavoLibraryTargetTreeViewNodeType.TargetAllVideos:
                                            if (nodeIsVideo(srcNode) == true)           // 音楽ライブラリをドロップ先のノードが動画ターゲットでは展開しない
                                            {
                                                hitNode.Expand();
                                            }
                                            break;
                                    }
                                }
                            }
                            break;
                        // A playlist source is accepted only by the all-songs or all-videos node
                        // of its own media kind, for example a video playlist onto
                        // TargetAllVideos. Collapsed nodes are expanded on the way, as above.
                        case IxdavoLibraryTargetTreeViewNodeType.Playlist:
                            if (hitNode.IsExpanded == false)
                            {
                                switch (hitNode.Type)
                                {
                                    case IxdavoLibraryTargetTreeViewNodeType.Target:
                                        hitNode.Expand();
                                        break;
                                    case IxdavoLibraryTargetTreeViewNodeType.TargetAllSongs:
                                        if (nodeIsVideo(srcNode) == false)          // 動画ライブラリをドロップ先のノードが音楽ターゲットでは展開しない
                                        {
                                            hitNode.Expand();
                                        }
                                        break;
                                    case IxdavoLibraryTargetTreeViewNodeType.TargetAllVideos:
                                        if (nodeIsVideo(srcNode) == true)           // 音楽ライブラリをドロップ先のノードが動画ターゲットでは展開しない
                                        {
                                            hitNode.Expand();
                                        }
                                        break;
                                }
                            }
                            if (nodeIsVideo(srcNode) == true)
                            {
                                if (hitNode.Type == IxdavoLibraryTargetTreeViewNodeType.TargetAllVideos)
                                {
                                    return true;
                                }
                            }
                            else
                            {
                                if (hitNode.Type == IxdavoLibraryTargetTreeViewNodeType.TargetAllSongs)
                                {
                                    return true;
                                }
                            }
                            break;
                        // Music categories are accepted only on TargetAllSongs, and video
                        // categories only on TargetAllVideos. The category type fixes the media
                        // kind, so no separate kind check is needed.
                        case IxdavoLibraryTargetTreeViewNodeType.MusicCategory:
                        case IxdavoLibraryTargetTreeViewNodeType.DetailMusicCategory:
                            if (hitNode.IsExpanded == false)
                            {
                                switch (hitNode.Type)
                                {
                                    case IxdavoLibraryTargetTreeViewNodeType.Target:
                                    case IxdavoLibraryTargetTreeViewNodeType.TargetAllSongs:
                                        hitNode.Expand();
                                        break;
                                }
                            }
                            if (hitNode.Type == IxdavoLibraryTargetTreeViewNodeType.TargetAllSongs)
                            {
                                return true;
                            }
                            break;
                        case IxdavoLibraryTargetTreeViewNodeType.VideoCategory:
                            if (hitNode.IsExpanded == false)
                            {
                                switch (hitNode.Type)
                                {
                                    case IxdavoLibraryTargetTreeViewNodeType.Target:
                                    case IxdavoLibraryTargetTreeViewNodeType.TargetAllVideos:
                                        hitNode.Expand();
                                        break;
                                }
                            }
                            if (hitNode.Type == IxdavoLibraryTargetTreeViewNodeType.TargetAllVideos)
                            {
                                return true;
                            }
                            break;
                    }
                }
            }
            else if (e.Data.GetDataPresent(DragDropDataFormats.ArtistName))
            {
                // Artist, album and song-list drags are accepted only on a playlist other than the
                // currently selected node. That playlist must accept drops and match the selected
                // node's media kind, because these checks take the kind from the selection, not
                // from the data.
                DragDropDataArtistAlbum artistAlbum = (DragDropDataArtistAlbum)e.Data.GetData(DragDropDataFormats.ArtistName);

                switch (hitNode.Type)
                {
                    case IxdavoLibraryTargetTreeViewNodeType.Playlist:
                        if ((this._selectedTargetNode != null) && (this._selectedTargetNode != hitNode) &&
                            this.IsAllowDropToPlaylist(hitNode) && (nodeIsVideo(hitNode) == nodeIsVideo(this._selectedTargetNode)))
                        {
                            return true;
                        }
                        break;
                }

            }
            else if (e.Data.GetDataPresent(DragDropDataFormats.AlbumName))
            {
                DragDropDataArtistAlbum artistAlbum = (DragDropDataArtistAlbum)e.Data.GetData(DragDropDataFormats.AlbumName);
                switch (hitNode.Type)
                {
                    case IxdavoLibraryTargetTreeViewNodeType.Playlist:
                        if ((this._selectedTargetNode != null) && (this._selectedTargetNode != hitNode) &&
                            this.IsAllowDropToPlaylist(hitNode) && (nodeIsVideo(hitNode) == nodeIsVideo(this._selectedTargetNode)))
                        {
                            return true;
                        }
                        break;
                }

            }
            // 楽曲リストビュードラッグ
            else if (e.Data.GetDataPresent(DragDropDataFormats.SongID) && e.Data.GetDataPresent(DragDropDataFormats.TargetId))
            {
                // Song-list drags need both the song ID and the target ID formats present. They
                // then follow the same playlist rule as the artist and album branches.
                uint nTargetID = (uint)e.Data.GetData(DragDropDataFormats.TargetId);

                switch (hitNode.Type)
                {
                    case IxdavoLibraryTargetTreeViewNodeType.Playlist:
                        if ((this._selectedTargetNode != null) && (this._selectedTargetNode != hitNode) && this.IsAllowDropToPlaylist(hitNode) && (nodeIsVideo(hitNode) == nodeIsVideo(this._selectedTargetNode)))
                        {
                            return true;
                        }
                        break;
                }
            }

            return false;
        }

        /// <summary>
        /// 動画のターゲット、もしくはライブラリのノードであるかどうかを判定します
        /// </summary>
        /// <param name="treeNode"></param>
        /// <returns></returns>
        private static bool nodeIsVideo(IxdavoLibraryTargetTreeNode treeNode)
        {
            // Library, category and target nodes are judged by type, and playlists by their class.
            // A null node counts as not video, so two nulls compare as the same kind.
            if (treeNode == null)
            {
                return false;
            }

            if ((treeNode.Type == IxdavoLibraryTargetTreeViewNodeType.LibraryAllVideos)
                || (treeNode.Type == IxdavoLibraryTargetTreeViewNodeType.VideoCategory)
                || (treeNode.Type == IxdavoLibraryTargetTreeViewNodeType.TargetAllVideos)
                || (treeNode is IxdavoLibraryTargetVideoPlaylistNode))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only playlist nodes can accept drops: static ones always, and dynamic ones only with the
        /// WithoutLiveUpdate subtype. Every other type, subtype or node is refused. destNode must
        /// not be null, because its Type is read directly.
        /// </summary>
        private bool IsAllowDropToPlaylist(IxdavoLibraryTargetTreeNode destNode)
        {


            if (destNode.Type == IxdavoLibraryTargetTreeViewNodeType.Playlist)
            {
                // プレイリストタイプ情報取得
                PlaylistTypeInfo playlistTypeInfo = GetTargetPlaylistType(destNode.TargetID, destNode.Text);

                switch (playlistTypeInfo.PlaylistTypes)
                {
                    case PlaylistTypes.Static:
                        return true;

                    case PlaylistTypes.Dynamic:
                        switch (playlistTypeInfo.PlaylistSubTypes)
                        {
                            case PlaylistSubTypes.WithoutLiveUpdate:
                                return true;
                        }
                        break;
                }
            }

            return false;
        }

        /// <summary>
        /// ドラグ＆ドロップ用のデータ作成
        /// </summary>
        /// <param name="e"></param>
        /// <returns>データ</returns>
        // 20061101 Drag And Drop
        private DataObject CreateDragDataForTreeView(ItemDragEventArgs e)
        {
            // e.Item must be this tree's node class, or the cast throws InvalidCastException.
            IxdavoLibraryTargetTreeNode targetNode = (IxdavoLibraryTargetTreeNode)e.Item;
            DataObject dataObject = new DataObject();
            // Every drag carries the target ID and the node object, which IsAllowDropOnTreeView
            // reads back under LibraryTargetDragNode. Playlist drags also carry the playlist's
            // database ID, looked up by target ID and name.
            dataObject.SetData(DragDropDataFormats.TargetId, targetNode.TargetID);
            dataObject.SetData(DragDropDataFormats.LibraryTargetDragNode, targetNode);
            if (targetNode.Type == IxdavoLibraryTargetTreeViewNodeType.Playlist)
            {
                string playlistId = this._dbMaster.GetPlaylistID(targetNode.TargetID, targetNode.Text);
                dataObject.SetData(DragDropDataFormats.TargetPlaylist, playlistId);
            }

            return dataObject;
        }

        /// <summary>
        /// ライブラリ表示画面内のターゲットにドロップした時の動作
        /// </summary>
        /// <param name="sender">ライブラリ表示画面のボディ部分(DataGridView)</param>
        /// <param name="e"></param>
        private void LibraryTargetTreeView_DragDrop(object sender, DragEventArgs e)
        {
            // Drop coordinates arrive in screen space and are converted to the view's client space
            // before the hit test. A drop on empty space does nothing.
            IxdavoLibraryTargetTreeView view = (IxdavoLibraryTargetTreeView)sender;
            TreeViewHitTestInfo hitTestInfo = view.HitTest(view.PointToClient(new Point(e.X, e.Y)));
            if (hitTestInfo.Node == null)
            {
                return;
            }

            // The cast assumes every node in this view is the tree's own node class.
            // DropToLibraryTargetView then carries out the drop with the dropped data.
            IxdavoLibraryTargetTreeNode hitNode = (IxdavoLibraryTargetTreeNode)hitTestInfo.Node;
            // ターゲットビューにドロップ
            DropToLibraryTargetView(hitNode, e.Data, false);
        }

        #endregion // マウスドラッグ＆ドロップ処理
    }
}
