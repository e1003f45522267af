/*
 * Handles drops and pastes onto the library target tree, double-clicks and Delete on that tree,
 * the flash-update confirmation for a target drive, and the background fingerprint lookup that
 * writes results into the library. A drop is routed by the data format it carries: files go to
 * import while background work is paused, and tree nodes, artists, albums and song IDs are copied
 * into the destination playlist, with the file list refreshed when that playlist is on screen.
 * lassoInit attaches handlers and hands findSong and updateLookupData to backgroundFP.
 * updateLookupData suspends the analyzer, writes a batch of results in one transaction on a
 * background task, and resumes the analyzer when that task completes or fails. The flash-update
 * path reads a request from the drive, asks the user, tests that the drive can be written, and
 * then runs, defers or discards the update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AMG.Lasso;
using Zalnodor.AppControls;
using Zalnodor.Common;
using Zalnodor.Controls;
using Zalnodor.Lasso;
using Zalnodor.Music.Database;
using Zalnodor.Music.File;
using Zalnodor.Music.Types;
using Zalnodor.Properties;
using Zalnodor.Utility;
using Zalnodor.Win32;
using System.Xml;
namespace Zalnodor
{
    public partial class MainFrameForm : Form, IMessageFilter
    {
        /// <summary>
        /// Routes a drop or paste by the first data format present, checked in this order: file
        /// drop, tree node, artist name, album name, then song IDs paired with a target ID. Only
        /// one branch runs. The artist, album and song-ID branches do nothing unless dropNode is a
        /// Playlist node with a nonzero TargetID. The tree-node branch does not check dropNode
        /// before using it.
        /// </summary>
        private void DropToLibraryTargetView(IxdavoLibraryTargetTreeNode dropNode, IDataObject dropDataObject, bool isPaste)
        {
            // from file or folder
            if (dropDataObject.GetDataPresent(DataFormats.FileDrop))
            {
                // A playlist file goes to asynchronous playlist import. Any other file drop goes
                // through the regular file import.
                if (IsPlaylistFile(dropDataObject))
                {
                    // Assume user dropping a single playlist
                    string[] droppedFiles = dropDataObject.GetData(DataFormats.FileDrop) as string[];
                    // Only the first path is imported. If three playlists are dropped, the second
                    // and third are ignored.
                    if (droppedFiles != null && droppedFiles.Length > 0)
                    {
                        AsyncImportPlaylist(dropNode.TargetID, droppedFiles[0]);
                    }
                }
                else
                {
                    string[] files = (string[])dropDataObject.GetData(DataFormats.FileDrop);
                    // サイズ計算のスレッドが増えないようにIdle処理を止める
                    this.backgroundFP.Suspend();
                    BackgroundAnalyzeSuspend();

                    // The import runs between the suspend calls above and the resume below.
                    FileImportExecute(files, true, 0, null);

                    // Which one is resumed depends on backgroundFP.IsSuspended after the import.
                    // If it is still suspended, only the fingerprint analyzer is resumed here and
                    // BackgroundAnalyzeResume is not called. Otherwise only the background
                    // analyzer is resumed.
                    if (this.backgroundFP.IsSuspended)
                    {
                        this.backgroundFP.Resume();
                    }
                    else
                    {
                        BackgroundAnalyzeResume();
                    }
                }
            }
            else if (dropDataObject.GetDataPresent(DragDropDataFormats.LibraryTargetDragNode))
            {
                // from IxdavoLibraryTargetTreeView
                IxdavoLibraryTargetTreeNode dragNode = dropDataObject.GetData(DragDropDataFormats.LibraryTargetDragNode) as IxdavoLibraryTargetTreeNode;
                // The target ID is unboxed straight to uint before the node type is examined, so
                // this branch expects the data object to carry a TargetId entry next to the node.
                uint targetId = (uint)dropDataObject.GetData(DragDropDataFormats.TargetId);
                string dragPlaylistName;
                // Dragging All Songs or All Videos copies every song ID in the current file list
                // into the destination playlist, after the user confirms.
                if (dragNode != null
                    && (dragNode.Type == IxdavoLibraryTargetTreeViewNodeType.LibraryAllSongs
                        || dragNode.Type == IxdavoLibraryTargetTreeViewNodeType.LibraryAllVideos))
                {
                    //Playlist へCopy操作
                    if (IsAllowDropToPlaylist(dropNode) && nodeIsVideo(dragNode) == nodeIsVideo(dropNode))
                    {
                        // With an empty file list, no question is asked and nothing is copied.
                        if (filelist.DataGridView.Rows.Count > 0)
                        {
                            string message = Resources.String_AllSongsCopy_IsOk;
                            if (nodeIsVideo(dragNode))
                            {
                                message = Resources.String_AllVideosCopy_IsOk;
                            }
                            //copy
                            if (MessageBox.Show(message,
                                                ProductName,
                                                MessageBoxButtons.YesNo,
                                                MessageBoxIcon.Question,
                                                MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                            {
                                Win32API.PeekPaintMessage();
                                // The IDs come from the file list grid, not from the dragged node,
                                // so the copy holds whatever the grid currently shows.
                                string[] ids = filelist.DataGridView.GetSongIds();
                                AddSongsToPlaylistForTarget(dropNode.TargetID, dropNode.Text, ids);
                            }
                        }
                    }
                }
                else if (dragNode != null
                         && (dragNode.Type == IxdavoLibraryTargetTreeViewNodeType.MusicCategory
                             || dragNode.Type == IxdavoLibraryTargetTreeViewNodeType.DetailMusicCategory))
                {
                    //Keyword リスト　SONG　タイプ　Copy　強制
                    IxdavoLibraryTargetTreeViewNodeTag keyWordTag = (IxdavoLibraryTargetTreeViewNodeTag)dragNode.Tag;
                    // For a music keyword category, the keyword is the string in the node tag's
                    // UserData. It is passed with the node text, the grid's song IDs, the flag
                    // true and the Song content kind.
                    string keyWord = keyWordTag.UserData as string;
                    string[] ids = filelist.DataGridView.GetSongIds();
                    AddKewordToTarget(dropNode.TargetID, keyWord, dragNode.Text, ids, true, PlaylistContentsKind.Song);
                }
                else if (dragNode != null
                         && dragNode.Type == IxdavoLibraryTargetTreeViewNodeType.VideoCategory)
                {
                    //Keyword リスト　Video タイプ　Copy　強制
                    IxdavoLibraryTargetTreeViewNodeTag keyWordTag = (IxdavoLibraryTargetTreeViewNodeTag)dragNode.Tag;
                    // Same handling as the music category above, except that the Video content
                    // kind is passed.
                    string keyWord = keyWordTag.UserData as string;
                    string[] ids = filelist.DataGridView.GetSongIds();
                    AddKewordToTarget(dropNode.TargetID, keyWord, dragNode.Text, ids, true, PlaylistContentsKind.Video);
                }
                else
                {
                    //from other target playlist
                    dragPlaylistName = (string)dropDataObject.GetData(DragDropDataFormats.TargetPlaylist);
                    // Any other dragged node, including a null one, is treated as a playlist on
                    // another target. The name carried in the data object is resolved through the
                    // database for the source target, and then copied to the destination target.
                    // isPaste is forwarded only on this path.
                    string sPlaylistName = _dbMaster.GetPlaylistName(targetId, dragPlaylistName);
                    CopyPlaylistToCurrentTarget(dropNode.TargetID, targetId, sPlaylistName, isPaste);
                }
            }
            else if (dropDataObject.GetDataPresent(DragDropDataFormats.ArtistName))
            {
                // The artist payload carries the source target ID, the artist name and the source
                // playlist name.
                DragDropDataArtistAlbum dropObject = (DragDropDataArtistAlbum)dropDataObject.GetData(DragDropDataFormats.ArtistName);
                string currentPlaylistName = string.Empty;
                if (dropNode == null || dropNode.TargetID == 0
                    || dropNode.Type != IxdavoLibraryTargetTreeViewNodeType.Playlist)
                {
                    return;
                }

                bool isVideo;
                if (dropDataObject.GetDataPresent(DragDropDataFormats.IsVideo))
                {
                    isVideo = (bool)dropDataObject.GetData(DragDropDataFormats.IsVideo);
                }
                else
                {
                    isVideo = nodeIsVideo(_selectedTargetNode);
                }
                //dropNode は ドロップ　ターゲット,LibraryTargetDragNodeはソースターゲット
                currentPlaylistName = dropNode.Text;
                // Adds the artist's songs from the source into the playlist on the destination
                // target that dropNode.Text names.
                this.AddArtistSongsToTarget(dropNode.TargetID, currentPlaylistName, dropObject.TaregetID
                    , dropObject.ArtistName, dropObject.PlaylistName);
                // When the destination playlist is the selected node, the snapshot is reselected
                // with the current parameters so the file list shows the added songs.
                if (dropNode.Type == IxdavoLibraryTargetTreeViewNodeType.Playlist
                    && dropNode.IsSelected)
                {
                    ((ISongSnapshotSelector)_dbMaster).SelectSnapshot(_songSnapshot, _songSelectParams, _songFilterParams);
                    RefreshFileListView();
                }
            }
            else if (dropDataObject.GetDataPresent(DragDropDataFormats.AlbumName))
            {
                // The album drop mirrors the artist drop, using the album name from the payload.
                DragDropDataArtistAlbum dropObject = (DragDropDataArtistAlbum)dropDataObject.GetData(DragDropDataFormats.AlbumName);
                string currentPlaylistName = string.Empty;
                if (dropNode == null || dropNode.TargetID == 0
                    || dropNode.Type != IxdavoLibraryTargetTreeViewNodeType.Playlist)
                {
                    return;
                }
                bool isVideo;
                if (dropDataObject.GetDataPresent(DragDropDataFormats.IsVideo))
                {
                    isVideo = (bool)dropDataObject.GetData(DragDropDataFormats.IsVideo);
                }
                else
                {
                    isVideo = nodeIsVideo(_selectedTargetNode);
                }
                currentPlaylistName = dropNode.Text;
                this.AddAlbumSongsToTarget(dropNode.TargetID, currentPlaylistName, dropObject.TaregetID
                    , dropObject.AlbumName, dropObject.PlaylistName);
                if (dropNode.Type == IxdavoLibraryTargetTreeViewNodeType.Playlist
                    && dropNode.IsSelected)
                {
                    ((ISongSnapshotSelector)_dbMaster).SelectSnapshot(_songSnapshot, _songSelectParams, _songFilterParams);
                    RefreshFileListView();
                }
            }
            else if (dropDataObject.GetDataPresent(DragDropDataFormats.SongID)
                    && dropDataObject.GetDataPresent(DragDropDataFormats.TargetId))
            {
                //OriginalFolder または PC　Music からのDrag Drop
                string[] sID = (string[])dropDataObject.GetData(DragDropDataFormats.SongID);
                // Each entry of sID is a song ID or a path, as the comment below says. targetID is
                // read but only the destination node's TargetID is used for the add.
                uint targetID = (uint)dropDataObject.GetData(DragDropDataFormats.TargetId);

                //Song ID(またはPath)の配列、TargetID
                if (dropNode == null || dropNode.TargetID == 0
                    || dropNode.Type != IxdavoLibraryTargetTreeViewNodeType.Playlist)
                {
                    return;
                }
                bool isVideo;
                if (dropDataObject.GetDataPresent(DragDropDataFormats.IsVideo))
                {
                    isVideo = (bool)dropDataObject.GetData(DragDropDataFormats.IsVideo);
                }
                else
                {
                    isVideo = nodeIsVideo(_selectedTargetNode);
                }
                // Adds the dragged IDs to the playlist named by dropNode.Text on the destination
                // target.
                this.AddSongsToPlaylistForTarget(dropNode.TargetID, dropNode.Text, sID);
                // Unlike the artist and album branches, this tests whether dropNode is the tree's
                // selected node by reference. It also clears the filter parameters before
                // reselecting, so an earlier filter cannot hide the newly added songs. The refresh
                // leaves the target tree untouched.
                if (object.ReferenceEquals(dropNode, this.libraryTargetTreeView.GetSelectedNode()))
                {
                    this._songFilterParams.Clear();
                    ((ISongSnapshotSelector)_dbMaster).SelectSnapshot(_songSnapshot, _songSelectParams, _songFilterParams);
                    RefreshViewWithoutTargetView();
                }
            }
        }

        /// <summary>
        /// Only left-button double-clicks are forwarded to the double-click handler.
        /// </summary>
        private void libraryTargetTreeView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                libraryTargetTreeView_DoubleClick(sender, e);
            }
        }

        private void libraryTargetTreeView_DoubleClick(object sender, EventArgs e)
        {
            // The cast expects a selected node. Top-level nodes (Level 0) do not start playback,
            // and any deeper node does.
            IxdavoLibraryTargetTreeNode currentNode = (IxdavoLibraryTargetTreeNode)this.libraryTargetTreeView.SelectedNode;
            if (currentNode.Level != 0)
            {
                this.Playback_DoubleClick(sender, e);
            }
        }

        private void LibraryTargetTreeView_DeleteKeyUp(IxdavoLibraryTargetTreeNode deleteNode)
        {
            // The Delete key deletes the node through the same DeleteNode routine.
            DeleteNode(deleteNode);
        }

        /// <summary>
        /// フラッシュアップデート確認画面を表示する
        /// </summary>
        /// <param name="node">現在のターゲットノード</param>
        private bool ConfirmFalshUpdateFormDisplay(IxdavoLibraryTargetTreeNode node)
        {
            // Returns false for a null node or a node that is not a flash-update node. Returns
            // true without showing a dialog when no update request can be read from the drive.
            // Otherwise returns true whenever the user answered Yes and no exception escaped the
            // chosen operation.
            if (node == null)
            {
                return false;
            }
            if (!node.IsFlashUpdateNode)
            {
                return false;
            }
            // A node without a drive letter takes the drive of its target folder's real path, for
            // example "E:". If the target is not found, drive stays empty and
            // drive[0] below throws.
            string drive = node.DriveLetter;
            if (string.IsNullOrEmpty(node.DriveLetter))
            {
                ITargetDevice targetDevice;
                if (_dbMaster.TargetDevices.TryGetValue(node.TargetID, out targetDevice))
                {
                    string targetFolder = _managedPathContext.GetRealPath(targetDevice.TargetFolder);
                    // DriveInfo.Name is the root of the path, such as "E:\\". Taking two
                    // characters keeps the letter and the colon.
                    drive = new DriveInfo(targetFolder).Name.Substring(0, 2);
                }
            }
            //NewDatabaseシステムエリアより、DatabaseUpdate.tocを読み込む
            TocRequest tocs = ReadTocRequest(drive[0]);
            if (tocs == null)
            {
                return true;
            }

            //更新リクエストファイルのパスを作成する
            string fileName = MakeUpdateRequestFilePath(drive[0]);

            //確認ウィンドウ表示
            bool ret = false;
            // The dialog is disposed by the using block whatever the user chooses.
            using (ConfirmFlushUpdateForm frm = new ConfirmFlushUpdateForm())
            {
                if (frm.ShowDialog() == DialogResult.Yes)
                {
                    try
                    {
                        switch (frm.OperationMode)
                        {
                            // Update first tests that the drive can be written and leaves the
                            // switch if it cannot. If the update succeeds, the request file is
                            // removed. A Target node is reset to its device icon with no pending
                            // update. Any other node is removed from the tree by drive letter, and
                            // the selection moves to All Songs. The input files are deleted last.
                            case ConfirmFlushUpdateOperationMode.Update:
                                {
                                    if (this.CheckWriteProtectAndShowErrorMessage(drive[0]) == false)
                                    {
                                        break;
                                    }
                                    if (this.execFlushupdate(tocs, drive[0]))
                                    {
                                        if (File.Exists(fileName))
                                        {
                                            File.Delete(fileName);
                                        }

                                        if (node.Type == IxdavoLibraryTargetTreeViewNodeType.Target)
                                        {
                                            ITargetDevice targetDevice = this._dbMaster.TargetDevices[node.TargetID];
                                            libraryTargetTreeView.ChangeTargetInfo(node.TargetID, null, targetDevice.Icon.CreateBitmap(), new FlashUpdateTargetUserData(IxdavoLibraryTargetTreeViewUserData.UpdateChecker_None));
                                        }
                                        else
                                        {
                                            libraryTargetTreeView.RemoveTarget(drive);
                                            libraryTargetTreeView.SelectedNode = this.libraryTargetTreeView.GetLibraryAllSongsNode();
                                        }
                                        tocs.DeleteInputFiles(this);
                                    }
                                    break;
                                }
                            case ConfirmFlushUpdateOperationMode.Pending:
                                // Pending changes nothing on disk and only updates the node's icon
                                // and user data. An SD ripping database on the drive takes
                                // precedence over the node-type cases below.
                                if (ExistsSdRippingDatabase(drive[0]))
                                {
                                    libraryTargetTreeView.ChangeTargetInfo(node.TargetID, null, C_SD_RIPPING_ICON, new FlashUpdateTargetUserData(IxdavoLibraryTargetTreeViewUserData.UpdateChecker_Sd_Ripping));
                                }
                                else if (node.Type == IxdavoLibraryTargetTreeViewNodeType.Target)
                                {
                                    ITargetDevice targetDevice = this._dbMaster.TargetDevices[node.TargetID];
                                    libraryTargetTreeView.ChangeTargetInfo(node.TargetID, null, targetDevice.Icon.CreateBitmap(), new FlashUpdateTargetUserData(IxdavoLibraryTargetTreeViewUserData.UpdateChecker_None));
                                }
                                else
                                {
                                    // Non-Target nodes without SD ripping data show the
                                    // unknown-device image with no pending-update state.
                                    libraryTargetTreeView.ChangeTargetInfo(node.TargetID, null, CommonImageResource.unknown_device, new FlashUpdateTargetUserData(IxdavoLibraryTargetTreeViewUserData.UpdateChecker_None));
                                }
                                break;
                            // Delete also requires a writable drive. It discards the request file
                            // and the input files without running the update, and resets the node
                            // to the no-pending state.
                            case ConfirmFlushUpdateOperationMode.Delete:
                                {
                                    if (this.CheckWriteProtectAndShowErrorMessage(drive[0]) == false)
                                    {
                                        break;
                                    }
                                    if (File.Exists(fileName))
                                    {
                                        File.Delete(fileName);
                                    }
                                    if (node.Type == IxdavoLibraryTargetTreeViewNodeType.Target)
                                    {
                                        ITargetDevice targetDevice = this._dbMaster.TargetDevices[node.TargetID];
                                        libraryTargetTreeView.ChangeTargetInfo(node.TargetID, null, targetDevice.Icon.CreateBitmap(), new FlashUpdateTargetUserData(IxdavoLibraryTargetTreeViewUserData.UpdateChecker_None));
                                    }
                                    else
                                    {
                                        libraryTargetTreeView.ChangeTargetInfo(node.TargetID, null, CommonImageResource.unknown_device, new FlashUpdateTargetUserData(IxdavoLibraryTargetTreeViewUserData.UpdateChecker_None));
                                    }
                                    tocs.DeleteInputFiles(this);
                                    break;
                                }
                        }
                        // This is reached after any case finishes without an exception, including
                        // the early break when the write test fails, so ret is true in those cases
                        // too.
                        ret = true;
                    }
                    catch (Exception ex)
                    {
                        // An exception from any operation is logged and shown, and ret stays
                        // false.
                        ExceptionLog.Write(ex, "FlushUpdate");
                        MessageBox.Show(this, ex.Message, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Reports true when the tree's current selection is a different object from the cached
        /// _selectedTargetNode. The comparison is by reference, so two distinct node objects count
        /// as a change.
        /// </summary>
        private bool IsSelectedNodeChanged
        {
            get
            {
                IxdavoLibraryTargetTreeNode targetNode = this.libraryTargetTreeView.GetSelectedNode();
                if (!object.ReferenceEquals(this._selectedTargetNode, targetNode))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Checks whether the drive can be written by creating an empty temporary file in its root
        /// and then deleting it. The GUID in the name keeps it from colliding with an existing
        /// file. Any exception is logged and shown to the user, and false is returned.
        /// </summary>
        private bool CheckWriteProtectAndShowErrorMessage(char chDrive)
        {
            bool ret;
            try
            {
                string path = string.Format("{0}\\zalnodor_writetest_{1}.tmp", Zalnodor.Music.Database.SDRipping.SDRippingUtil.DriveRoot(chDrive), Guid.NewGuid().ToString());
                System.IO.File.WriteAllBytes(path, new byte[0]);
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                ret = true;
            }
            catch (Exception e)
            {
                ExceptionLog.Write(e, "CheckWriteProtect");
                MessageBox.Show(this, e.Message, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                ret = false;
            }
            return ret;
        }
        
        /// <summary>
        ///　Fingerprintをライブラリに追加する
        /// </summary>
        internal void lassoInit()
        {
            // Suspend and resume notifications drive the start/stop button image, and the
            // completion notification reports errors and stops the analysis.
            this.backgroundFP.NotifyCompletedEvent += backgroundFP_NotifyCompletedEvent;
            this.backgroundFP.NotifyLookupSuspendedResumedEvent += backgroundFP_NotifyLookupSuspendedResumedEvent;

            // Supplies the song attribute table, the info table and the song master table,
            // together with findSong, which resolves a song ID to a file, and updateLookupData,
            // which writes lookup results back.
            this.backgroundFP.SetupForFingerPrint("http://dmr.allmusic.com",
                MainFrameForm.LassoConst.SAK,
                this._dbMaster.GetSongAttTable(),
                this.findSong,
                this._dbMaster.GetInfoTable(),
                _MasterDatabaseAccessor2.GetTable(this._dbMaster, "T_SONG_MASTER"),
                this.updateLookupData);
            // The background-analysis button is shown only once the fingerprint setup call has
            // returned.
            filelist.ButtonLassoBackAnalysis.Visible = true;
        }
        /// <summary>
        /// Writes one batch of lookup results in two passes inside one transaction. The first pass
        /// writes each row to its table and collects which songs map to which track key and which
        /// release IDs to process. The second pass reads each release's XML, matches tracks to
        /// songs, and updates song fields as the replace settings allow.
        /// </summary>
        private void updateLookupData(IList<BackgroundFingerPrintAnalyzer.TableUpdateData> list)
        {
            // Fingerprint analysis is paused while these results are written, and resumed from
            // the Complete branch of the task state handler below. A Failed task also calls
            // Resume there.
            this.backgroundFP.Suspend();
            List<string> songIDs = new List<string>();
            List<string> artists = new List<string>();
            List<string> albums = new List<string>();
            // Copies the list so the background task works on its own list, even if the caller
            // changes the original after this call returns.
            list = new List<BackgroundFingerPrintAnalyzer.TableUpdateData>(list);
            TaskMethodHandler handler = delegate(int requestID, object userParams)
            {
                MasterDBObject3 db3 = _dbMaster as MasterDBObject3;
                // A batch of at least C_DELETE_PROGRESS_ITEM_MIN_COUNT items uses BeginTrans2 when
                // _dbMaster is a MasterDBObject3. Smaller batches and other database types use
                // BeginTrans.
                FunctionDelegate<IDbTransaction> fun = delegate() {
                    return db3 != null
                        && list.Count >= C_DELETE_PROGRESS_ITEM_MIN_COUNT
                        ? db3.BeginTrans2() : _dbMaster.BeginTrans();
                };
                // Both passes share this transaction, and it is committed only at the end. An
                // exception before Commit leaves the using block, which disposes the transaction
                // uncommitted.
                using (IDbTransaction trans = fun())
                {
                    List<string> artistIDs = new List<string>();
                    // These caches are keyed by info-row key and hold parsed release and performer
                    // XML, so each document is parsed at most once per batch.
                    Dictionary<string, XmlDocument> xmlReleaseDocs = new Dictionary<string, XmlDocument>();
                    Dictionary<string, XmlDocument> xmlPerformerDocs = new Dictionary<string, XmlDocument>();
                    // Maps the string in StrValues[0] to every song ID that carries it. Its keys
                    // are later matched against trackID values in the release XML.
                    Dictionary<string, List<string>> xmlSongMapping = new Dictionary<string, List<string>>();

                    foreach (BackgroundFingerPrintAnalyzer.TableUpdateData data in list)
                    {
                        switch (data.TableType)
                        {
                            case BackgroundFingerPrintAnalyzer.TableUpdateData.TableTypeEnum.SongAttTable:
                                _dbMaster.SetSongAtt(data.Key, data.AttID, data.SubID, data.IntValues, data.StrValues);
                                if (!songIDs.Contains(data.Key))
                                {
                                    songIDs.Add(data.Key);
                                }
                                // Artist and album names are collected without duplicates, and
                                // empty names are skipped.
                                ISongInfo info = _dbMaster.FindSongByID(0, data.Key);
                                if (info != null)
                                {
                                    if (info.ARTIST_NAME != string.Empty && !artists.Contains(info.ARTIST_NAME))
                                    {
                                        artists.Add(info.ARTIST_NAME);
                                    }
                                    if (info.ALBUM_NAME != string.Empty && !albums.Contains(info.ALBUM_NAME))
                                    {
                                        albums.Add(info.ALBUM_NAME);
                                    }
                                }
                                // This reads IntValues[0] and StrValues[0], and the check below
                                // reads StrValues[3], so song attribute rows must carry at least
                                // two ints and four strings. For example, rows with keys S1 and S2
                                // that share StrValues[0] "T1" give the mapping T1 → [S1, S2], so
                                // one matching track updates both songs.
                                if (data.IntValues[0] == 2)
                                {
                                    string url = data.StrValues[0];
                                    List<string> songids;
                                    if (xmlSongMapping.ContainsKey(url))
                                    {
                                        songids = xmlSongMapping[url];
                                    }
                                    else
                                    {
                                        songids = new List<string>();
                                        xmlSongMapping.Add(url, songids);
                                    }
                                    songids.Add(data.Key);
                                }
                                if (data.IntValues[1] == 2)
                                {
                                    string id = data.StrValues[3];
                                    if (!artistIDs.Contains(id))
                                    {
                                        artistIDs.Add(id);
                                    }
                                }
                                break;
                            case BackgroundFingerPrintAnalyzer.TableUpdateData.TableTypeEnum.InfoTable:
                                _dbMaster.SetInfoTableValue(data.AttID, data.SubID, data.Key, data.IntValues, data.StrValues);
                                // Info rows with AttID 1004 are also parsed as XML: SubID 1 goes
                                // to the release cache and SubID 2 to the performer cache. Other
                                // SubIDs are only written. If a key repeats, the first document is
                                // kept.
                                if (data.AttID == 1004)
                                {
                                    Dictionary<string, XmlDocument> dic = null;
                                    switch (data.SubID)
                                    {
                                        case 1:
                                            dic = xmlReleaseDocs;
                                            break;
                                        case 2:
                                            dic = xmlPerformerDocs;
                                            break;
                                    }
                                    if (dic != null && !dic.ContainsKey(data.Key))
                                    {
                                        XmlDocument doc = new XmlDocument();
                                        doc.LoadXml(data.StrValues[0]);
                                        dic.Add(data.Key, doc);
                                    }
                                }
                                break;
                        }
                    }
                    // The replace settings are read once and apply to every track in the batch.
                    LassoPropertyReplaceSettingsChecker checker = new LassoPropertyReplaceSettingsChecker();
                    // Each release ID collected in the first pass takes its document from the
                    // batch cache, or else from the info table.
                    foreach (string id in artistIDs)
                    {
                        XmlDocument release = null;
                        if (xmlReleaseDocs.ContainsKey(id))
                        {
                            release = xmlReleaseDocs[id];
                        }
                        else
                        {
                            // Single quotes are doubled for DataTable.Select, and a null ID
                            // becomes empty. For example, O'Neil becomes 'O''Neil' in the filter.
                            string filter = string.Format("{0}={1} and {2}={3} and {4}='{5}'", "ATT_ID", 1004, "ATT_SUB_ID", 1, "KEY", (id ?? string.Empty).Replace("'", "''"));
                            DataRow[] rows = _dbMaster.GetInfoTable().Select(filter);
                            if (0 < rows.Length)
                            {
                                // Only the first matching row is used. Its STR_VALUE1 holds the
                                // XML, which is parsed and cached for later IDs.
                                string xmlResult = (string)rows[0]["STR_VALUE1"];
                                release = new XmlDocument();
                                release.LoadXml(xmlResult);
                                xmlReleaseDocs.Add(id, release);
                            }
                        }
                        if (release != null)
                        {
                            string album = string.Empty;
                            string year = string.Empty;
                            string publisher = string.Empty;
                            // Album, date and label are read below the first child of the document
                            // element.
                            XmlNode node = release.DocumentElement.FirstChild;
                            album = XMLUtil.GetNodeValueIndirect(node, "title");
                            // The predicate keeps only release entries whose media is non-empty
                            // and is neither DVD nor VHS.
                            string date = XMLUtil.GetNodeValueIndirect(node, "releases/release[\r\n                                releaseMedia != '' and\r\n                                releaseMedia != 'DVD' and\r\n                                releaseMedia != 'VHS']/date");
                            if (!string.IsNullOrEmpty(date))
                            {
                                // The year is the first space-separated token when it parses as an
                                // integer. For example, "1999 x" gives "1999" and "0999 x" gives
                                // "999". A date such as "May 1999" fails the parse, and the year
                                // stays empty.
                                string[] splittedDate = date.Split(' ');
                                int intval;
                                if (0 < splittedDate.Length && Int32.TryParse(splittedDate[0], out intval))
                                {
                                    year = intval.ToString();
                                }
                            }
                            publisher = XMLUtil.GetNodeValueIndirect(node, "releases/release[\r\n                                releaseMedia != '' and\r\n                                releaseMedia != 'DVD' and\r\n                                releaseMedia != 'VHS']/releaseLabel");
                            // Tracks are numbered by their position within each disc, starting at
                            // 1, so the first track of the second disc is also number 1.
                            foreach (XmlNode disc in node.SelectNodes("discs/disc"))
                            {
                                XmlNodeList tracks = disc.SelectNodes("tracks/track");
                                for (int trackIndex = 0; trackIndex < tracks.Count; trackIndex++)
                                {
                                    XmlNode track = tracks[trackIndex];
                                    string trackID = XMLUtil.GetNodeValueIndirect(track, "trackID");
                                    // Only tracks whose trackID was collected from a song
                                    // attribute row in this batch are updated.
                                    if (xmlSongMapping.ContainsKey(trackID))
                                    {
                                        int trackNo = trackIndex + 1;
                                        string song = XMLUtil.GetNodeValueIndirect(track, "title");
                                        // Slot 0 holds the performer ID and slot 1 the composer
                                        // ID. Each name is taken from performer XML, either from
                                        // the batch cache or from an info-table row with SubID 2.
                                        // A missing document gives an empty name.
                                        string[] rolesID = new string[]{XMLUtil.GetNodeValueIndirect(track, "performers/shortPerformer/ID")
                                                    , XMLUtil.GetNodeValueIndirect(track, "composers/shortComposer/ID")};
                                        string[] roles = new string[rolesID.Length];
                                        string genre = string.Empty;
                                        genre = XMLUtil.GetNodeValueIndirect(track, "genreDesc");
                                        for (int iCnt = 0; iCnt < rolesID.Length; iCnt++)
                                        {
                                            string currID = rolesID[iCnt];
                                            XmlDocument roleCheck = null;
                                            if (xmlPerformerDocs.ContainsKey(currID))
                                            {
                                                roleCheck = xmlPerformerDocs[currID];
                                            }
                                            else
                                            {
                                                string filter = string.Format("{0}={1} and {2}={3} and {4}='{5}'", "ATT_ID", 1004, "ATT_SUB_ID", 2, "KEY", (currID ?? string.Empty).Replace("'", "''"));
                                                DataRow[] rows = _dbMaster.GetInfoTable().Select(filter);
                                                if (0 < rows.Length)
                                                {
                                                    string xmlResult = (string)rows[0]["STR_VALUE1"];
                                                    roleCheck = new XmlDocument();
                                                    roleCheck.LoadXml(xmlResult);
                                                    xmlPerformerDocs.Add(currID, roleCheck);
                                                }
                                            }
                                            if (roleCheck != null)
                                            {
                                                roles[iCnt] = XMLUtil.GetNodeValueIndirect(roleCheck, "/dmrResponse/performer/performerName");
                                            }
                                            else
                                            {
                                                roles[iCnt] = string.Empty;
                                            }
                                        }
                                        // Builds a sparse SongInfo holding only the fields that
                                        // the settings allow and that have a value. The mask tells
                                        // UpdateSongs which fields to write. For example, if only
                                        // song-name and year replacement are enabled and both
                                        // values exist, the mask is SONG_NAME | YEAR.
                                        ISongInfo info = new SongInfo();
                                        UpdateSongsMask mask = UpdateSongsMask.None;
                                        if (checker.IsReplaceSongName && !string.IsNullOrEmpty(song))
                                        {
                                            info.SONG_NAME = song;
                                            mask |= UpdateSongsMask.SONG_NAME;
                                        }
                                        if (checker.IsReplaceArtistName && !string.IsNullOrEmpty(roles[0]))
                                        {
                                            info.ARTIST_NAME = roles[0];
                                            mask |= UpdateSongsMask.ARTIST_NAME;
                                        }
                                        if (checker.IsReplaceAlbumName && !string.IsNullOrEmpty(album))
                                        {
                                            info.ALBUM_NAME = album;
                                            mask |= UpdateSongsMask.ALBUM_NAME;
                                        }
                                        if (checker.IsReplaceGenreName && !string.IsNullOrEmpty(genre))
                                        {
                                            info.GENRE_NAME = genre;
                                            mask |= UpdateSongsMask.GENRE_NAME;
                                        }
                                        // trackNo is at least 1 here, so this field depends only
                                        // on the setting.
                                        if (checker.IsReplaceAlbumTrack && trackNo != 0)
                                        {
                                            info.ALBUM_TRACK = trackNo;
                                            mask |= UpdateSongsMask.ALBUM_TRACK;
                                        }
                                        if (checker.IsReplaceYear && !string.IsNullOrEmpty(year))
                                        {
                                            info.YEAR = year;
                                            mask |= UpdateSongsMask.YEAR;
                                        }
                                        if (checker.IsReplacePublisher && !string.IsNullOrEmpty(publisher))
                                        {
                                            info.PUBLISHER = publisher;
                                            mask |= UpdateSongsMask.PUBLISHER;
                                        }
                                        if (checker.IsReplaceComposerName && !string.IsNullOrEmpty(roles[1]))
                                        {
                                            info.COMPOSER_NAME = roles[1];
                                            mask |= UpdateSongsMask.COMPOSER_NAME;
                                        }
                                        // When no field qualifies, nothing is written. Otherwise
                                        // one call updates every song mapped to this trackID.
                                        if (mask != UpdateSongsMask.None)
                                        {
                                            this._dbMaster.UpdateSongs(0, xmlSongMapping[trackID], mask, info);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The commit happens only after both passes have finished.
                    trans.Commit();
                }
            };
            // Failed logs any exception and resumes the analyzer. Complete refreshes the player
            // panel, reselects the snapshot, refreshes the views, updates the button state when
            // the analyzer has stopped, and then resumes it. Either way, the Suspend at the top of
            // updateLookupData is balanced.
            TaskStateChangeEventHandler taskStateChangeHandler = delegate(ITaskStateChangeArgs args)
            {
                switch (args.TaskState)
                {
                    case TaskState.Failed:
                        {
                            if (args.OccuredException != null)
                            {
                                ExceptionLog.Write(args.OccuredException, "Background Lookup Database Update");
                            }
                            backgroundFP.Resume();
                            break;
                        }
                    case TaskState.Complete:
                        {
                            SafeTick tick = new SafeTick();
                            UpdatePlayerPanelInfoByPropertySetting();

                            ((ISongSnapshotSelector)_dbMaster).SelectSnapshot(_songSnapshot, _songSelectParams, _songFilterParams);
                            RefreshViewWithoutTargetView();
                            if (backgroundFP.IsStopped)
                            {
                                UpdateLassoBackAnalysisButtonEnebled();
                            }
                            backgroundFP.Resume();
                            break;
                        }
                }
            };
            // A new task manager is created for each batch, and the handler is attached before the
            // request is queued.
            IBackgroundTaskManager backgroundTask = new DelegateBackgroundTaskManagerImpl(1);
            backgroundTask.TaskStateChangeEvent += taskStateChangeHandler;
            backgroundTask.AddRequest(handler, null);
        }

        /// <summary>
        /// A suspended analyzer gets the image for false, and a resumed one gets the image for
        /// true.
        /// </summary>
        private void backgroundFP_NotifyLookupSuspendedResumedEvent(bool suspended)
        {
            if (suspended)
            {
                SetLassoBackgroundStartStopButtonImage(false);
            }
            else
            {
                SetLassoBackgroundStartStopButtonImage(true);
            }
        }

        /// <summary>
        /// Shows a message for server, network and other errors. OK, FingerprintError and unknown
        /// results are silent. Every result then stops the fingerprint analysis and resumes general
        /// background analysis.
        /// </summary>
        private void backgroundFP_NotifyCompletedEvent(BackgroundFingerPrintAnalyzer.AnalysisResut result)
        {
            switch (result)
            {
                case BackgroundFingerPrintAnalyzer.AnalysisResut.UnavailableAmgServer:
                    MessageBox.Show(Resources.String_Message_NotAvailableAmgServer, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    break;
                case BackgroundFingerPrintAnalyzer.AnalysisResut.UnavailableNetwork:
                    MessageBox.Show(Resources.String_Message_NotAvailableNetwork, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    break;
                case BackgroundFingerPrintAnalyzer.AnalysisResut.OtherError:
                    MessageBox.Show(Resources.String_Message_ErrorHasOccurred, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    break;
                case BackgroundFingerPrintAnalyzer.AnalysisResut.OK:
                case BackgroundFingerPrintAnalyzer.AnalysisResut.FingerprintError:
                default:
                    break;
            }

            StopLassoBackgroundAnalysis();
            BackgroundAnalyzeResume();
        }

        /// <summary>
        /// Resolves a song ID for the analyzer. It returns false when the song is not in the
        /// database, when the path resolves to empty, or when SongFinder finds no file. songFile is
        /// null on every false return, but songInfo may already be set. Only the first found file
        /// is returned.
        /// </summary>
        private bool findSong(string songID, out ISongInfo songInfo, out ISongFile songFile)
        {
            songFile = null;
            songInfo = _dbMaster.FindSongByID(0, songID);
            if (songInfo == null)
            {
                return false;
            }
            string path = songInfo.FILE_DIR.ToString();
            string fileName = songInfo.FILE_NAME;
            // FILE_DIR and FILE_NAME are joined with no separator added before the path is mapped
            // to a real path.
            string fullPath = _managedPathContext.GetRealPath(new ManagedFilePath(path + fileName));
            if (string.IsNullOrEmpty(fullPath))
            {
                return false;
            }
            var files = SongFinder.find(fullPath);
            if (files.Count < 1)
            {
                return false;
            }
            songFile = files[0];

            return true;
        }

        #region Flashupdate
        /// <summary>
        /// Returns false without updating when the serial check fails. An exception from the check
        /// or the core update is logged and shown, and false is returned.
        /// </summary>
        private bool execFlushupdate(TocRequest tocs, char chDrive)
        {
            try
            {
                if (!SerialCheckForm.CheckSerial())
                {
                    return false;
                }
                return this._execFlushUpdateCore(tocs, chDrive);
            }
            catch (Exception e)
            {
                ExceptionLog.Write(e, "FlushUpdate");
                MessageBox.Show(this, e.Message, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            return false;
        }
        #endregion
    }
}
