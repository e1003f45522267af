using System;
using System.IO;
using System.Data;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Zalnodor.Controls;
using Zalnodor.AppControls;
using Zalnodor.Music.Analyze;
using Zalnodor.Music.Database;
using Zalnodor.Music.Types;
using Zalnodor.DataManager;
using Zalnodor.Lasso;
using Zalnodor.Common;
using Zalnodor.Utility;
using Zalnodor.Win32;

using SounDecoder;

namespace Zalnodor
{
    /// <summary>
    /// メインフレームフォーム
    /// </summary>
    public partial class MainFrameForm : Form, IMessageFilter
    {
        #region ヘルプメニューのメソッド
        // 目次（ヘルプの表示）
        private void mainMenu_HelpMenu_Help_Click(object sender, EventArgs e)
        {
            // The help path is the application's startup folder joined with a resource file name;
            // checking that the file exists first means a missing file gives an error box instead
            // of a launch attempt on a nonexistent path.
            string helpPath = Application.StartupPath + "\\" + Properties.Resources.String_HelpFileName;

            if( System.IO.File.Exists( helpPath ) )
            {
                // Only the file name of the shared executeProcess is replaced before launching, so
                // any other StartInfo settings already on that object are reused as they are.
                executeProcess.StartInfo.FileName = helpPath;
                ShellExecute.Start( executeProcess );
            }
            else
            {
                MessageBox.Show( Properties.Resources.String_HelpFileNotFound, this.ProductName , MessageBoxButtons.OK, MessageBoxIcon.Error );
            }
        }

        // ソフトウエア更新情報
        private void mainMenu_HelpMenu_UpdateInfomation_Click( object sender, EventArgs e )
        {
            // The update-information address comes from resources and goes through the same
            // executeProcess launcher as the help file.
            executeProcess.StartInfo.FileName = Properties.Resources.String_UpdaInfoZalnodorURL;
            ShellExecute.Start( executeProcess );
        }

        // バージョン情報
        private void mainMenu_HelpMenu_Version_Click( object sender, EventArgs e )
        {
            // A null Version is replaced with an empty string before the dialog is built; the
            // using block disposes the form once the modal dialog closes.
            using( var form = new VersionForm( AssemblyInfoAccesser.ProductName, AssemblyInfoAccesser.Version ?? "", AssemblyInfoAccesser.Copyright ) )
            {
                form.ShowDialog();
            }
        }
        #endregion ヘルプメニューのメソッド

        /// <summary>
        /// Read-only view of the _selectedLibraryView flag; nothing in these methods writes it.
        /// </summary>
        private bool IsSelectedLibraryView
        {
            get { return this._selectedLibraryView; }
        }

        private void PostCancelLabelEdit( TreeView view, string editNodeText )
        {
            // Control.BeginInvoke posts the call to the UI thread's message queue, so
            // CancelLabelEdit runs asynchronously after the current event handler has returned
            // rather than inside it.
            BeginInvoke( new CancelLabelEditHandler( CancelLabelEdit ), view, editNodeText );
        }

        private void CancelLabelEdit( TreeView view, string editNodeText )
        {
            // Only the top-level Nodes collection is walked; child nodes in edit mode are not
            // reached. BeginUpdate and EndUpdate hold off repainting while edits end.
            view.BeginUpdate();
            foreach( TreeNode node in view.Nodes )
            {
                if( node.IsEditing )
                {
                    // EndEdit(true) cancels the edit, so whatever text was typed into the label is
                    // discarded and the node keeps its previous text.
                    node.EndEdit( true );
                }
            }
            view.EndUpdate();
        }

        #region 編集メニュー（コピー）のメソッド
        /// <summary>
        /// ファイルリストからコピー
        /// </summary>
        private bool CopyMusicInfo(bool isVideo)
        {
            bool b_ret = false;

            // With no selected rows nothing is written to the clipboard and false is returned,
            // leaving any earlier clipboard contents in place.
            if (this.filelist.DataGridView.SelectedRows.Count > 0)
            {
                List<string> selectItems = filelist.DataGridView.GetSelectedRowList();

                // The selected IDs are copied into a string array because the delete-pruning code
                // below reads the SongID entry back with a cast to string[].
                string[] songIds = new string[selectItems.Count];
                uint nowTargetId = filelist.DataGridView.NowTargetID;

                int i = 0;
                foreach (string item in selectItems)
                {
                    songIds[i] = item;
                    i++;
                }
                DataObject clipBoardData = new DataObject();

                // SongID, TargetId and IsVideo are written together; IsPasteMenuAvialable needs
                // TargetId and IsVideo present alongside SongID before it offers paste, and the
                // delete paths compare TargetId to know which device the IDs belong to.
                clipBoardData.SetData(DragDropDataFormats.SongID, songIds);
                clipBoardData.SetData(DragDropDataFormats.TargetId, nowTargetId);
                clipBoardData.SetData(DragDropDataFormats.IsVideo, isVideo);
                Clipboard.SetDataObject(clipBoardData);

                b_ret = true;
            }

            return b_ret;
        }

        /// <summary>
        /// ライブラリービューからコピー （プレイリスト単位）
        /// </summary>
        private bool CopyTargetPlaylistInfo( bool isVideo )
        {
            bool b_ret = false;
            // Copying from the tree works only for a selected Playlist node; no selection returns
            // false, and any other node type returns false before the clipboard is touched.
            IxdavoLibraryTargetTreeNode selectedNode = libraryTargetTreeView.GetSelectedNode();
            if( selectedNode != null )
            {
                if (selectedNode.Type != IxdavoLibraryTargetTreeViewNodeType.Playlist)
                {
                    return false;
                }
                DataObject clipBoardData = new DataObject();

                // The playlist ID is looked up from the node's target ID and its displayed text,
                // so the copy refers to the playlist by ID rather than by name.
                string playlistId = _dbMaster.GetPlaylistID( selectedNode.TargetID, selectedNode.Text );

                // TargetId and TargetPlaylist are the pair that
                // UpdateClipboardPlaylistInfoAfterDeletePlaylist later compares against a deleted
                // playlist, and IsPasteMenuAvialable checks TargetPlaylist for its cross-target
                // playlist paste case.
                clipBoardData.SetData( DragDropDataFormats.TargetId, selectedNode.TargetID );
                clipBoardData.SetData( DragDropDataFormats.TargetPlaylist, playlistId );
                // The drag-node format is stored with an empty string as its value.
                clipBoardData.SetData( DragDropDataFormats.LibraryTargetDragNode, string.Empty );
                clipBoardData.SetData( DragDropDataFormats.IsVideo, isVideo );
                Clipboard.SetDataObject( clipBoardData, false );
                b_ret = true;
            }
            return b_ret;
        }

        private bool CopyArtistOrAlbumInfo( string type, uint targetID, string playlistName, bool isVideo, string[] name )
        {
            // Only the ArtistName and AlbumName format names are accepted as type; any other
            // string returns false without touching the clipboard.
            if( type != DragDropDataFormats.ArtistName && type != DragDropDataFormats.AlbumName )
            {
                return false;
            }

            DataObject clipBoardData = new DataObject();

            // The payload carries the source target and playlist name, and the selected names go
            // into ArtistName or AlbumName according to type.
            var argArtistAlbum = new DragDropDataArtistAlbum( targetID, playlistName );

            if( type == DragDropDataFormats.ArtistName )
            {
                argArtistAlbum.ArtistName = name;
            }else
            if( type == DragDropDataFormats.AlbumName )
            {
                argArtistAlbum.AlbumName = name;
            }else
            {
                return false;
            }

            clipBoardData.SetData( DragDropDataFormats.TargetId, targetID );
            // The payload is stored under the format named by type itself, so
            // GetDataPresent(ArtistName) or GetDataPresent(AlbumName) in IsPasteMenuAvialable
            // recognises which kind was copied.
            clipBoardData.SetData( type, argArtistAlbum );
            clipBoardData.SetData(DragDropDataFormats.IsVideo, isVideo);
            Clipboard.SetDataObject( clipBoardData, false );
            return true;
        }
        #endregion 編集メニュー（コピー）のメソッド

        #region 編集メニュー（クリップボードのクリア）のメソッド
        /// <summary>
        /// Called after a playlist is deleted: if the clipboard holds a playlist copy, it is
        /// cleared so that a paste cannot refer to the removed playlist.
        /// </summary>
        private void UpdateClipboardPlaylistInfoAfterDeletePlaylist( uint deleteTargetId, string deletePlaylistId )
        {
            if( Clipboard.ContainsData( DragDropDataFormats.TargetPlaylist ) && Clipboard.ContainsData( DragDropDataFormats.TargetId ) )
            {
                IDataObject clipBoardDataObject = Clipboard.GetDataObject();
                string srcPlaylistId    = (string)clipBoardDataObject.GetData( DragDropDataFormats.TargetPlaylist );
                uint srcDBTypeId        = (uint)clipBoardDataObject.GetData( DragDropDataFormats.TargetId );
                // Both values must match; a playlist with the same ID on a different target leaves
                // the clipboard untouched.
                if( srcPlaylistId == deletePlaylistId && srcDBTypeId == deleteTargetId )
                {
                    Clipboard.Clear();
                }
            }
        }

        /// <summary>
        /// Called after songs are deleted from a target: removes the deleted IDs from a song copy
        /// on the clipboard so later pastes only see songs that still exist.
        /// </summary>
        private void UpdateClipboardMusicInfoAfterDeleteMusic( uint deleteTargetId, List<string> deleteSongIds )
        {
            if( Clipboard.ContainsData( DragDropDataFormats.SongID ) && Clipboard.ContainsData( DragDropDataFormats.TargetId ) )
            {
                List<string> newClipboardSongId = new List<string>();
                IDataObject clipBoardDataObject = Clipboard.GetDataObject();
                uint srcDBTypeId;
                // クリップボードに設定されているID(srcDBTypeId)が削除ID(deleteTargetId)とかぶっているならば、
                // かぶっていない楽曲IDをクリップボードに戻す（かぶっている楽曲が残っていたら、他の操作の不具合にも影響がる可能性があるため
                srcDBTypeId = (uint)clipBoardDataObject.GetData( DragDropDataFormats.TargetId );
                // A clipboard copy taken from another target is left as it is, because its song
                // IDs belong to a different device.
                if( srcDBTypeId == deleteTargetId )
                {
                    string[] srcSongIds = (string[])clipBoardDataObject.GetData( DragDropDataFormats.SongID );
                    if( srcSongIds != null )
                    {
                        foreach( string srcSongId in srcSongIds )
                        {
                            // Example: clipboard {a, b, c} and deleted {b} gives
                            // newClipboardSongId {a, c}; deleted {a, b, c} gives an empty list.
                            if( !deleteSongIds.Contains( srcSongId ) )
                            {
                                newClipboardSongId.Add( srcSongId );
                            }
                        }
                    }
                    // 数が（削除して）減っているか
                    if( newClipboardSongId.Count != srcSongIds.Length )
                    {
                        Clipboard.Clear();
                        // When every copied song was deleted the clipboard stays empty; otherwise
                        // only the survivors are written back.
                        if( 0 < newClipboardSongId.Count )
                        {
                            // クリップボードの情報更新（アップデート）
                            DataObject newClipBoardData = new DataObject();
                            string[] newClipboardSongIdArr = newClipboardSongId.ToArray();
                            newClipBoardData.SetData( DragDropDataFormats.SongID, newClipboardSongIdArr );
                            // The rebuilt object carries only SongID and TargetId.
                            newClipBoardData.SetData( DragDropDataFormats.TargetId, srcDBTypeId );
                            Clipboard.SetDataObject( newClipBoardData );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called after a whole target is deleted: any clipboard content tagged with that target ID
        /// is cleared, whatever kind of data it is.
        /// </summary>
        private void UpdateClipboardTargetInfoAfterDeleteTarget( uint deleteTargetId )
        {
            if( Clipboard.ContainsData( DragDropDataFormats.TargetId ) )
            {
                IDataObject clipBoardDataObject = Clipboard.GetDataObject();
                uint srcDBTypeId = (uint)clipBoardDataObject.GetData( DragDropDataFormats.TargetId );
                if( srcDBTypeId == deleteTargetId )
                {
                    Clipboard.Clear();
                }
            }
        }
        #endregion 編集メニュー（クリップボードのクリア）のメソッド

        #region 編集メニュー（ペーストチェック）のメソッド
        private bool IsMusicInfoClipboardAvailable(ref uint srcTargetId)
        {
            // The out value is reset to 0 first, so callers see 0 whenever false is returned.
            srcTargetId = 0x00;

            IDataObject clipBoardDataObject = Clipboard.GetDataObject();

            // Song data counts as available only when both SongID and TargetId are on the
            // clipboard; srcTargetId is filled from TargetId only in that case.
            if ( clipBoardDataObject.GetDataPresent( DragDropDataFormats.SongID ) && clipBoardDataObject.GetDataPresent( DragDropDataFormats.TargetId ) )
            {
                srcTargetId = (uint)clipBoardDataObject.GetData( DragDropDataFormats.TargetId );
                return true;
            }
            return false;
        }

        private bool IsPlaylistInfoClipboardAvailable( ref uint srcTargetId )
        {
            // srcTargetId is set to 0 and is not filled from the clipboard by this check.
            srcTargetId = 0x00;
            IDataObject clipBoardDataObject = Clipboard.GetDataObject();

            // Only the presence of the PaylistInfo format is tested.
            if( clipBoardDataObject.GetDataPresent( DragDropDataFormats.PaylistInfo ) )
            {
                return true;
            }
            return false;
        }
        #endregion 編集メニュー（ペーストチェック）のメソッド

        #region 編集メニュー（有効チェック）のメソッド
        private bool IsCopyMenuAvialable
        {
            get
            {
                // Availability follows keyboard focus: only the focused control among grid, tree
                // and artist/album lists is consulted, checked in that order.
                if( filelist.DataGridView.Focused )
                {
                    if( 0 < filelist.DataGridView.SelectedRows.Count )
                    {
                        return true;
                    }
                }else
                if( libraryTargetTreeView.Focused )
                {
                    IxdavoLibraryTargetTreeNode selectedNode = libraryTargetTreeView.GetSelectedNode();
                    if( selectedNode != null )
                    {
                        // In the tree only Playlist nodes can be copied, matching what
                        // CopyTargetPlaylistInfo accepts.
                        if (selectedNode.Type == IxdavoLibraryTargetTreeViewNodeType.Playlist)
                        {
                            return true;
                        }
                    }
                }else
                if( filelist.ArtistListBox.Focused || filelist.AlbumListBox.Focused )
                {
                    ListBox listBox = filelist.ArtistListBox.Focused ? filelist.ArtistListBox : filelist.AlbumListBox;
                    // SelectedIndex must be above 0, so both no selection (-1) and the first entry
                    // (0) disable copy.
                    if (0 < listBox.SelectedIndex)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        private bool IsPasteMenuAvialable
        {
            get
            {
                try
                {
                    // ライブラリビューかファイルリストにフォーカスがないと判断できない
                    if( !libraryTargetTreeView.Focused && !filelist.DataGridView.Focused )
                    {
                        return false;
                    }

                    // Checked before any clipboard access.
                    if( libraryTargetTreeView.IsUnregistTargetNode )
                    {
                        // 未登録デバイス選択中は、貼り付けはできない
                        return false;
                    }

                    // TargetDevice of 0 means no target is chosen, and paste is refused then.
                    uint nowTargetId = _songSelectParams.TargetDevice; // (select target db id in a hierarchy at the moment)
                    string playlistName = _songSelectParams.PlaylistName;
                    if( nowTargetId == 0 )
                    {
                        return false;
                    }

                    IDataObject clipBoardDataObject = Clipboard.GetDataObject();
                    // Without a TargetId entry the clipboard holds nothing these copy methods
                    // produced, so paste stays disabled.
                    if( clipBoardDataObject == null || !clipBoardDataObject.GetDataPresent( DragDropDataFormats.TargetId ) )
                    {
                        return false;
                    }
                    uint srcDBTypeId = (uint)clipBoardDataObject.GetData( DragDropDataFormats.TargetId );

                    // クリップボードが楽曲情報の場合と、プレイリスト情報の場合とで分岐
                    bool isVideoPasted;
                    // Song, artist and album copies all take the branch that pastes into a
                    // playlist; a playlist copy takes the else branch.
                    if( clipBoardDataObject.GetDataPresent( DragDropDataFormats.SongID ) ||
                        clipBoardDataObject.GetDataPresent( DragDropDataFormats.ArtistName ) ||
                        clipBoardDataObject.GetDataPresent( DragDropDataFormats.AlbumName ) )
                    {
                        // The current playlist name must be neither empty nor a single tab
                        // character; DeleteSelectedSongInfo uses the same test to decide it is not
                        // in a playlist.
                        if( playlistName == "" || playlistName == "\t" )
                        {
                            return false;
                        }

                        if( _selectedTargetNode == null )
                        {
                            return false;
                        }

                        // A copy without the IsVideo flag is refused, since its media kind cannot
                        // be compared with the destination.
                        if (!clipBoardDataObject.GetDataPresent(DragDropDataFormats.IsVideo))
                        {
                            return false;
                        }
                        isVideoPasted = (bool)clipBoardDataObject.GetData(DragDropDataFormats.IsVideo);

                        // Paste is offered only when the destination node accepts drops and its
                        // video kind equals the copied IsVideo flag, so songs cannot be pasted
                        // into a video playlist or the reverse.
                        if ( IsAllowDropToPlaylist( _selectedTargetNode ) && isVideoPasted == nodeIsVideo(_selectedTargetNode))
                        {
                            return true;
                        }
                    }else
                    if( nowTargetId != srcDBTypeId && clipBoardDataObject.GetDataPresent( DragDropDataFormats.TargetPlaylist ) )
                    {
                        // A copied playlist can be pasted only onto a target other than the one it
                        // came from.
                        return true;
                    }
                }catch( Exception logException )
                {
                    // Any exception while reading the clipboard or selection is logged and treated
                    // as paste unavailable through the final return false.
                    ExceptionLog.Write( logException, "catch and continue, on IsPasteMenuAvialable" );
                }
                return false;
            }
        }

        private bool IsDeleteMenuAvialable
        {
            get
            {
                if( filelist.DataGridView.Focused )
                {
                    // For the grid the decision is passed to IsFileDeleteMenuAvailable.
                    if( IsFileDeleteMenuAvailable() )
                    {
                        return true;
                    }
                }else
                if( libraryTargetTreeView.Focused )
                {
                    IxdavoLibraryTargetTreeNode selectedNode = libraryTargetTreeView.GetSelectedNode();
                    if( selectedNode != null )
                    {
                        // Target, all-songs, all-videos and playlist nodes of a target can be
                        // deleted; library nodes and other types cannot.
                        if( selectedNode.Type == IxdavoLibraryTargetTreeViewNodeType.Target ||
                            selectedNode.Type == IxdavoLibraryTargetTreeViewNodeType.TargetAllSongs ||
                            selectedNode.Type == IxdavoLibraryTargetTreeViewNodeType.TargetAllVideos ||
                            selectedNode.Type == IxdavoLibraryTargetTreeViewNodeType.Playlist 
                            )
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// 情報編集(プロパティ)メニューの有効無効の設定
        /// </summary>
        public bool IsPropertyMenuAvailable
        {
            get
            {
                // Unlike the copy check, the list boxes here look at all selected indices, so a
                // multi-selection that includes entry 0 disables the menu.
                if (libraryTargetTreeView.Focused)
                {
                    if (libraryTargetTreeView.IsPlaylistNodeSelected)
                    {
                        return true;
                    }
                }
                else if (filelist.ArtistListBox.Focused)
                {
                    // An empty selection also enables the menu, because index 0 is then not among
                    // SelectedIndices.
                    if (!filelist.ArtistListBox.SelectedIndices.Contains(0)) // 全アーティストが選択されていない場合
                    {
                        return true;
                    }
                }
                else if (filelist.AlbumListBox.Focused)
                {
                    if (!filelist.AlbumListBox.SelectedIndices.Contains(0)) // 全アルバムが選択されていない場合
                    {
                        return true;
                    }
                }
                else if (filelist.DataGridView.Focused)
                {
                    if (filelist.DataGridView.SelectedRows.Count > 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        private bool IsSelectAllMenuAvailable
        {
            get
            {
                if( filelist.DataGridView.Focused )
                {
                    // With the grid focused, Select All needs at least one row.
                    int rowsCount = filelist.DataGridView.Rows.Count;
                    if( rowsCount.Equals( 0 ) )
                    {
                        return false;
                    }
                    return true;
                }
                else if( libraryTargetTreeView.Focused )
                {
                    // For the tree, only the node types listed below allow Select All, and then
                    // only when the grid currently shows rows; any other node type returns false.
                    IxdavoLibraryTargetTreeViewNodeType type = libraryTargetTreeView.GetSelectedNodeType();

                    switch( type )
                    {
                        case IxdavoLibraryTargetTreeViewNodeType.Library :
                        case IxdavoLibraryTargetTreeViewNodeType.LibraryAllSongs :
                        case IxdavoLibraryTargetTreeViewNodeType.TargetAllSongs :
                        case IxdavoLibraryTargetTreeViewNodeType.Playlist :
                        case IxdavoLibraryTargetTreeViewNodeType.MusicCategory :
                        case IxdavoLibraryTargetTreeViewNodeType.DetailMusicCategory :
                        case IxdavoLibraryTargetTreeViewNodeType.LibraryAllVideos :
                        case IxdavoLibraryTargetTreeViewNodeType.VideoCategory:
                        case IxdavoLibraryTargetTreeViewNodeType.TargetAllVideos:
                            int rowsCount = filelist.DataGridView.Rows.Count;
                            if( rowsCount.Equals( 0 ) )
                            {
                                return false;
                            }
                            break;

                        // This includes the Target node itself, so selecting a device node
                        // disables Select All.
                        default :
                            return false;
                    }
                    return true;
                }
                else if( filelist.ArtistListBox.Focused )
                {
                    // The artist and album lists always allow Select All, without checking their
                    // item counts.
                    return true;
                }
                else if( filelist.AlbumListBox.Focused )
                {
                    return true;
                }
                return false;
            }
        }
        #endregion 編集メニュー（有効チェック）のメソッド

        #region 有効処理
        private void mainMenu_EditMenu_DropDownOpening(object sender, EventArgs e)
        {
            // While synchronous processing runs the Edit menu is disabled as a whole and no other
            // check is made.
            if (IsSynchronousProcessing)
            {
                EditMenuEnabledForSynchronousProcessing(false);
                return;
            }

            // The shared disable runs first; Copy, Paste, Delete and Select All are then set one
            // by one from their availability properties, so their state reflects focus and
            // clipboard at the moment the menu opens.
            EditMenuEnabledForSynchronousProcessing(false);

            if( IsCopyMenuAvialable )
            {
                mainMenu_EditMenu_Copy.Enabled = true;
            }else
            {
                mainMenu_EditMenu_Copy.Enabled = false;
            }

            if( IsPasteMenuAvialable )
            {
                mainMenu_EditMenu_Paste.Enabled = true;
            }else
            {
                mainMenu_EditMenu_Paste.Enabled = false;
            }

            if( IsDeleteMenuAvialable )
            {
                mainMenu_EditMenu_Delete.Enabled = true;
            }else
            {
                mainMenu_EditMenu_Delete.Enabled = false;
            }

            if( IsSelectAllMenuAvailable )
            {
                mainMenu_EditMenu_SelectAll.Enabled = true;
            }else
            {
                mainMenu_EditMenu_SelectAll.Enabled = false;
            }
        }

        /// <summary>
        /// ツールメニューが開いている時の処理
        /// </summary>
        private void mainMenu_ToolMenu_DropDownOpening(object sender, EventArgs e)
        {
            // The Tool menu has no per-item checks: it is disabled during synchronous processing
            // and enabled otherwise.
            if (IsSynchronousProcessing)
            {
                ToolMenuEnabledForSynchronousProcessing(false);
                return;
            }
            ToolMenuEnabledForSynchronousProcessing(true);
        }
        #endregion 有効処理

        private bool DeleteSelectedSongInfo()
        {
            bool isCompletedDelete = false;

            // With no selected rows nothing is suspended or asked, and false is returned.
            if (filelist.DataGridView.SelectedRows.Count > 0)
            {
                try
                {
                    // Background FP work and background analysis are suspended for the whole
                    // dialog and delete; the finally block below resumes one of them.
                    backgroundFP.Suspend();
                    BackgroundAnalyzeSuspend();

                    // Nothing is deleted and false is returned unless the user answers Yes.
                    if (MessageBox.Show(Zalnodor.Properties.Resources.String_DeleteMessage_Music + "\r\n" + Zalnodor.Properties.Resources.String_DeleteMessage_MusicSubMessage, this.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question).Equals(DialogResult.Yes))
                    {
                        List<string> songIdList = new List<string>();
                        filelist.DataGridView.GetStartSeletedRowIndex();
                        uint targetId = filelist.DataGridView.NowTargetID;

                        // Playlist mode is chosen only for a target (ID above 0) whose current
                        // playlist name is neither empty nor a tab; the library (target 0) always
                        // takes the library branch because its name is forced to empty.
                        bool bIsPlaylistSelected = true;
                        string playlistName = null;
                        if (0 < targetId)
                        {
                            playlistName = this._songSelectParams.PlaylistName;
                        }
                        else
                        {
                            playlistName = String.Empty;
                        }
                        if (playlistName == "" || playlistName == "\t")
                        {
                            bIsPlaylistSelected = false;
                        }

                        // 再生リストから削除する場合
                        if (true == bIsPlaylistSelected)
                        {
                            // Removes only the playlist entries, not the songs themselves; the
                            // return value is not used.
                            DeleteSelectedPlaylistSongs(targetId, playlistName);
                        }
                        // ライブラリから削除する場合
                        else
                        {
                            // The current cursor is saved so the finally block restores it instead
                            // of resetting to the default.
                            Cursor current = Cursor;
                            try
                            {
                                // モーダルウィンドウで処理を行う
                                this.Cursor = Cursors.WaitCursor;

                                bool isDeletedPlayingSong = false;
                                string songId;

                                WaitModalForm frm = null;
                                List<string> songList = new List<string>();

                                int deletedNoAnalyzeSongCount = 0;

                                // 選択行数を取得する
                                int count = filelist.DataGridView.Rows.GetRowCount(DataGridViewElementStates.Selected);

                                // 選択行数が C_DELETE_PROGRESS_ITEM_MIN_COUNT 行を超えていたら、モーダルにする
                                if (count > MainFrameForm.C_DELETE_PROGRESS_ITEM_MIN_COUNT)
                                {
                                    // The WaitModalForm runs PrepareMethod to collect IDs and
                                    // DoWorkMethod to delete them; the delegates write songList,
                                    // deletedNoAnalyzeSongCount and isDeletedPlayingSong, which
                                    // are read after the dialog closes.
                                    frm = new WaitModalForm();
                                    frm.Text = this.ProductName;
                                    frm.Label.Text = Zalnodor.Properties.Resources.String_Message_Wait;
                                    frm.PrepareMethod = delegate
                                    {
                                        // This is the same row walk as the inline branch; rows
                                        // that belong to a dynamic playlist are skipped.
                                        filelist.DataGridView.Rows.GetFirstRow(DataGridViewElementStates.Selected);
                                        foreach (DataGridViewRow row in filelist.DataGridView.SelectedRows)
                                        {
                                            if (ContainsDynamicPlaylistSongs(row))
                                            {
                                                continue;
                                            }
                                            // Each kept row contributes its SONG_ID to songList
                                            // and its SONG_ID/LISTSONG_ID pair to
                                            // RemoveCurrentGridSelectionFromSaveList.
                                            songId = (string)row.Cells["SONG_ID"].Value;

                                            // 解析なし曲数を求める
                                            if (false == (row.Cells["_ANA_F"].Value is DBNull))
                                            {
                                                if ((int)row.Cells["_ANA_F"].Value == 0)
                                                {
                                                    deletedNoAnalyzeSongCount++;
                                                }
                                            }

                                            row.Selected = false;
                                            songList.Add(songId);
                                            filelist.DataGridView.RemoveCurrentGridSelectionFromSaveList(songId, (int)row.Cells["LISTSONG_ID"].Value);

                                            if (IsPlayingSongDeleted(targetId, songId) == true)
                                            {
                                                isDeletedPlayingSong = true;
                                            }
                                        }
                                        return true;
                                    };

                                    frm.DoWorkMethod = delegate
                                    {
                                        // All deletes run in one transaction that is committed
                                        // only after DeleteSongs returns.
                                        using (var tran = this._dbMaster.BeginTrans())
                                        {
                                            System.Windows.Forms.MethodInvoker fireTicker = delegate
                                            {
                                                // DoEvents lets the progress bar repaint and the
                                                // dialog process messages between steps.
                                                frm.ProgressBar.PerformStep();
                                                System.Windows.Forms.Application.DoEvents();
                                            };

                                            // 進捗反映は表示側に任せる
                                            _dbMaster.DeleteSongs(targetId, songList, delegate(int nPhase, int nTotalPhase)
                                            {
                                                frm.ProgressBar.BeginInvoke(fireTicker);
                                                return true;
                                            });

                                            tran.Commit();
                                        }
                                        frm.Close();
                                        return true;
                                    };

                                    try
                                    {
                                        // The flag is held true only while the dialog is shown and
                                        // is reset in finally even if ShowDialog throws.
                                        _bPendingRefreshFileListView = true;
                                        if (frm.ShowDialog() == DialogResult.Abort)
                                        {
                                            // ダイアログが中止された場合、楽曲を消したのか、消してないのかわからなくなったので、戻り値はfalseを返してみる。
                                            return false;
                                        }
                                    }
                                    finally
                                    {
                                        _bPendingRefreshFileListView = false;
                                    }
                                }
                                // 選択行数が C_DELETE_PROGRESS_ITEM_MIN_COUNT 行を超えていなかったら、モーダルにしない
                                else
                                {
                                    filelist.DataGridView.Rows.GetFirstRow(DataGridViewElementStates.Selected);
                                    // Records whether any selected row was skipped, so one message
                                    // can be shown after the loop.
                                    bool isContainDynamicPlaylistSongs = false;
                                    foreach (DataGridViewRow row in filelist.DataGridView.SelectedRows)
                                    {
                                        // Rows from a dynamic playlist are skipped and only set
                                        // the flag; the other rows are collected.
                                        if (ContainsDynamicPlaylistSongs(row) == false)
                                        {
                                            songId = (string)row.Cells["SONG_ID"].Value;

                                            // 解析なし曲数を求める
                                            if (false == (row.Cells["_ANA_F"].Value is DBNull))
                                            {
                                                if ((int)row.Cells["_ANA_F"].Value == 0)
                                                {
                                                    deletedNoAnalyzeSongCount++;
                                                }
                                            }

                                            row.Selected = false;
                                            songList.Add(songId);
                                            filelist.DataGridView.RemoveCurrentGridSelectionFromSaveList(songId, (int)row.Cells["LISTSONG_ID"].Value);

                                            if (IsPlayingSongDeleted(targetId, songId) == true)
                                            {
                                                isDeletedPlayingSong = true;
                                            }
                                        }
                                        else
                                        {
                                            isContainDynamicPlaylistSongs = true;
                                        }
                                    }
                                    if (true == isContainDynamicPlaylistSongs)
                                    {
                                        System.Windows.Forms.MessageBox.Show(Zalnodor.Properties.Resources.String_Message_CanNotDeleteDongInPlaylist, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                                    }

                                    // この時点で楽曲リストがない場合は、削除していないのでfalseを返却する
                                    if (0 == songList.Count)
                                    {
                                        return false;
                                    }

                                    using (var tran = this._dbMaster.BeginTrans())
                                    {
                                        // The inline path passes a callback that only returns
                                        // true, since there is no progress bar to advance.
                                        _dbMaster.DeleteSongs(targetId, songList, delegate (int nPhase, int nTotalPhase)
                                        {
                                            return true;
                                        });

                                        tran.Commit();
                                    }
                                }

                                // Checked after the delete so the player panel is cleared only
                                // when one of the removed songs was the one loaded there.
                                if (isDeletedPlayingSong)
                                {
                                    // クリアしておかないと、他の動作で「再生リスト楽曲」と認識している楽曲を削除したタイミングで、
                                    // PlayerPanelInfo が更新されていないので 代替ソング の処理が実行されてしまうなどの不具合があった。
                                    this.ClearPlayerPanelInfo();
                                    UpdatePlaybackButtonEnabled();
                                }

                                // 保持しているクリップボードの情報から削除処理した楽曲情報をクリア
                                UpdateClipboardMusicInfoAfterDeleteMusic(targetId, songList);

                                // バックグラウンド解析中ならば、削除した曲数をキャンセルする
                                if (_backgroundAnalyzeModule != null && 0 < deletedNoAnalyzeSongCount)
                                {
                                    _backgroundAnalyzeModule.AddMaxProgressValue(-deletedNoAnalyzeSongCount);
                                }

                            }
                            finally
                            {
                                Cursor = current;
                            }
                        }
                        // Free space is refreshed only for a device target, in both playlist and
                        // library mode.
                        if (targetId > 0)
                        {
                            // デバイスの空き容量を更新
                            UpdateTargetFreeSpace();
                        }
                        (_dbMaster as ISongSnapshotSelector).SelectSnapshot(_songSnapshot, _songSelectParams, _songFilterParams);
                        RefreshViewWithoutTargetView();

                        // True is returned only on this path, after a confirmed delete reached the
                        // refresh; isCompletedDelete stays false and is returned otherwise.
                        return true;
                    }
                }
                finally
                {
                    // If backgroundFP is still suspended it is resumed, and background analysis is
                    // resumed only in the other case.
                    if (backgroundFP.IsSuspended)
                    {
                        backgroundFP.Resume();
                    }
                    else
                    {
                        BackgroundAnalyzeResume();
                    }
                }
            }
            return isCompletedDelete;
        }

        private bool IsPlayingSongDeleted(uint targetID, string songId)
        {
            // Nothing counts as playing unless the player panel info is ready.
            if (PlayerPanelInfo.IsReady)
            {
                // Library deletes match on target and song ID, so every entry of that song on the
                // target counts.
                if (targetID == PlayerPanelInfo.TargetID && songId == PlayerPanelInfo.SongID)
                {
                    return true;
                }
            }
            return false;
        }
        private bool IsPlayingSongDeleted(uint targetID, string songId, string playlistName, int listSongId)
        {
            if (PlayerPanelInfo.IsReady)
            {
                // The playlist overload matches target, playlist name and list-song ID; the songId
                // argument takes no part in the comparison.
                if (targetID == PlayerPanelInfo.TargetID && playlistName == PlayerPanelInfo.PlaylistName && listSongId == PlayerPanelInfo.ListSongId)
                {
                    return true;
                }
            }
            return false;
        }
        private bool DeleteSelectedPlaylistSongs(uint targetId, string playlistName)
        {
            // A library target (0) or an empty playlist name returns false with no transaction
            // started.
            if (targetId == 0 || string.IsNullOrEmpty(playlistName))
            {
                return false;
            }
            bool bCompleted = false;
            // Collecting the entries and deleting them share one transaction, committed after
            // either path completes.
            using (var tran = this._dbMaster.BeginTrans())
            {
                string songId;
                int listSongId;

                WaitModalForm frm = null;
                // Playlist rows are removed by their LISTSONG_ID values.
                List<int> listSongIds = new List<int>();
                bool isDeletedPlayingSong = false;

                // 選択行数を取得する
                int count = filelist.DataGridView.Rows.GetRowCount(DataGridViewElementStates.Selected);

                // 選択行数が C_DELETE_PROGRESS_ITEM_MIN_COUNT 行を超えていたら、モーダルにする
                if (count > MainFrameForm.C_DELETE_PROGRESS_ITEM_MIN_COUNT)
                {
                    frm = new WaitModalForm();
                    frm.Text = this.ProductName;
                    frm.Label.Text = Zalnodor.Properties.Resources.String_Message_Wait;
                    // Same threshold as the library delete: above C_DELETE_PROGRESS_ITEM_MIN_COUNT
                    // selected rows the work runs under a WaitModalForm.
                    frm.PrepareMethod = delegate
                    {
                        filelist.DataGridView.Rows.GetFirstRow(DataGridViewElementStates.Selected);
                        foreach (DataGridViewRow row in filelist.DataGridView.SelectedRows)
                        {
                            songId = (string)row.Cells["SONG_ID"].Value;
                            listSongId = (int)row.Cells["LISTSONG_ID"].Value;
                            listSongIds.Add(listSongId);

                            filelist.DataGridView.RemoveCurrentGridSelectionFromSaveList(songId, listSongId);

                            if (IsPlayingSongDeleted(targetId, songId, playlistName, listSongId) == true)
                            {
                                isDeletedPlayingSong = true;
                            }

                            // DoEvents keeps the modal dialog responsive while many rows are
                            // walked.
                            Application.DoEvents();
                        }
                        return true;
                    };

                    frm.DoWorkMethod = delegate
                    {
                        // 戻り値は受けとらなくてOK
                        _dbMaster.DeletePlaylistSong(targetId, playlistName, listSongIds);

                        System.Windows.Forms.Application.DoEvents();

                        //モーダルフォームを閉じる
                        frm.ProgressBar.Maximum = 100;
                        frm.ProgressBar.Style = ProgressBarStyle.Blocks;
                        System.Windows.Forms.Application.DoEvents();
                        frm.Close();
                        return true;
                    };

                    // An aborted dialog returns false before Commit, so the using block disposes
                    // the transaction uncommitted and the player panel is not touched.
                    if (frm.ShowDialog() == DialogResult.Abort)
                    {
                        return false;
                    }
                }
                // 選択行数が C_DELETE_PROGRESS_ITEM_MIN_COUNT 行を超えていなかったら、モーダルにしない
                else
                {
                    foreach (System.Windows.Forms.DataGridViewRow row in filelist.DataGridView.SelectedRows)
                    {
                        songId = (string)row.Cells["SONG_ID"].Value;
                        listSongId = (int)row.Cells["LISTSONG_ID"].Value;
                        listSongIds.Add(listSongId);

                        filelist.DataGridView.RemoveCurrentGridSelectionFromSaveList(songId, listSongId);


                        if (IsPlayingSongDeleted(targetId, songId, playlistName, listSongId) == true)
                        {
                            isDeletedPlayingSong = true;
                        }
                    }

                    // 戻り値は受けとらなくてOK
                    _dbMaster.DeletePlaylistSong(targetId, playlistName, listSongIds);
                }

                tran.Commit();

                // Uses the playlist overload, so only the removed playlist entry that is loaded in
                // the player clears the panel.
                if (isDeletedPlayingSong)
                {
                    // クリアしておかないと、他の動作で「再生リスト楽曲」と認識している楽曲を削除したタイミングで、
                    // PlayerPanelInfo が更新されていないので 代替ソング の処理が実行されてしまうなどの不具合があった。
                    this.ClearPlayerPanelInfo();
                    UpdatePlaybackButtonEnabled();
                }
            }
            // DeleteSelectedSongInfo ignores this return value.
            return bCompleted;
        }

        private void AddSongsToPlaylistForTarget( uint targetId, string playlistName, string[] songIds )
        {
            // A null or empty playlist name, or a null ID array, returns without reading the
            // database or changing the cursor.
            if( string.IsNullOrEmpty( playlistName ) || songIds == null )
            {
                return;
            }

            bool limitExceeded = false;

            List<string> songIdList = new List<string>();

            // The source target passed to AddPlaylistSongs is the currently selected device, while
            // targetId is the destination.
            uint nowTargetId = _songSelectParams.TargetDevice;
            uint pasteTargetId = targetId;

            // The destination playlist's current size is read before anything is added, for the
            // limit check below.
            int playlistSongCount = this._dbMaster.ReadPlaylistSong( pasteTargetId, playlistName ).Count;

            try
            {
                this.Cursor = Cursors.WaitCursor;

                // A playlist already over the limit gets nothing added and only the error message.
                if( playlistSongCount > PlaylistDefines.MaxPlaylistSongAllowLimit )
                {
                    limitExceeded = true;
                }
                else
                if( ( playlistSongCount + songIds.Length ) > PlaylistDefines.MaxPlaylistSongAllowLimit )
                {
                    // Example with a limit of 100: a playlist of 95 and 10 pasted IDs gives
                    // reminedCount 5, so the first 5 IDs are added and the error is shown; a
                    // playlist of exactly 100 gives 0 and adds none.
                    int reminedCount = PlaylistDefines.MaxPlaylistSongAllowLimit - playlistSongCount;
                    for( int index = 0; index < reminedCount; index++ )
                    {
                        // The index check covers reminedCount being larger than the array.
                        if( index < songIds.Length )
                        {
                            songIdList.Add( songIds[index] );
                        }
                    }

                    limitExceeded = true;
                }else
                {
                    foreach( string songId in songIds )
                    {
                        songIdList.Add( songId );
                    }
                }

                // AddPlaylistSongs is skipped when the list is empty, as when the limit had
                // already been reached.
                if( 0 < songIdList.Count )
                {
                    _dbMaster.AddPlaylistSongs( pasteTargetId, playlistName, nowTargetId, songIdList, null );
                    if( libraryTargetTreeView.GetSelectedTargetID() > 0 )
                    {
                        // 本体の空き容量を更新
                        UpdateTargetFreeSpace();
                        // The file-count display is refreshed only when the paste went into the
                        // playlist shown now.
                        if( pasteTargetId == nowTargetId && playlistName == _songSelectParams.PlaylistName )
                        {
                            UpdateNumberOfFilesDisplay();
                        }
                    }
                }
            }
            finally
            {
                // The cursor is reset to Default, not to whatever it was before the call.
                this.Cursor = Cursors.Default;
            }

            // The error box is shown after the cursor is restored, whether some or none of the
            // songs were added.
            if( limitExceeded )
            {
                MessageBox.Show( Properties.Resources.String_SongInPlaylistExeedAllowLimit, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error );
            }
        }

        #region「ファイル」を使うメニュー機能
        private void mainMenu_FileMenu_DropDownOpening(object sender, EventArgs e)
        {
            // As in the Edit menu, synchronous processing disables the File menu and skips the
            // per-item checks.
            if (IsSynchronousProcessing)
            {
                FileMenuEnabledForSynchronousProcessing(false);
                return;

            }
            FileMenuEnabledForSynchronousProcessing(true);

            // Import Playlist is the one File menu item decided individually, from the tree
            // selection.
            if (IsImportPlaylistMenuAvailable)
            {
                mainMenu_FileMenu_ImportPlaylist.Enabled = true;
            }
            else
            {
                mainMenu_FileMenu_ImportPlaylist.Enabled = false;
            }
        }

        #region 再生リストの取り込みメニューの操作
        private string GetSelectedPlaylistName( uint targetId )
        {
            string playlistName = null;

            // Returns the selected node's text for a Playlist node; no selection or any other node
            // type gives null.
            IxdavoLibraryTargetTreeNode selectedNode = libraryTargetTreeView.GetSelectedNode();
            if( selectedNode != null )
            {
                if( selectedNode.Type == IxdavoLibraryTargetTreeViewNodeType.Playlist )
                {
                    playlistName = selectedNode.Text;
                }
            }
            return playlistName;
        }

        private bool IsImportPlaylistMenuAvailable
        {
            get
            {
                IxdavoLibraryTargetTreeNode node = libraryTargetTreeView.GetSelectedNode();
                if( node != null )
                {
                    // Importing is offered on a target node, its all-songs node, or a song
                    // playlist under it.
                    if( node.Type == IxdavoLibraryTargetTreeViewNodeType.Target || 
                        node.Type == IxdavoLibraryTargetTreeViewNodeType.TargetAllSongs )
                    {
                        return true;
                    }

                    if( node.Type == IxdavoLibraryTargetTreeViewNodeType.Playlist )
                    {
                        // Video playlist nodes are of type Playlist too, so they are told apart by
                        // their class and refused.
                        if ( node is IxdavoLibraryTargetVideoPlaylistNode)
                        {
                            return false;
                        }

                        return true;
                    }
                }
                return false;
            }
        }
        #endregion 再生リストの取り込みメニューの操作

        #region プレイリストの取り込みの操作
        private void ImportPlaylist( uint targetId, string playlistPath )
        {
            // A library target (0) or an empty path returns before the window is activated or
            // anything is suspended.
            if ( targetId == 0 || string.IsNullOrEmpty( playlistPath ) )
            {
                return;
            }
            // 自分自身がアクティブではない場合は、アクティブにする。
            if ( Form.ActiveForm != this )
            {
                Activate(); // 自身のアプリをアクティブにする。
            }

            // Background analysis is suspended for the whole import and resumed at the end,
            // including when playlist creation fails.
            this.BackgroundAnalyzeSuspend();

            // 再生リスト作成
            string newPlaylistId = CreateNewPlylist( targetId, TreeViewPlaylistIcon.Playlist, Path.GetFileNameWithoutExtension( playlistPath ), PlaylistContentsKind.Song );

            if( !string.IsNullOrEmpty( newPlaylistId ) )
            {
                // Encoding.Default is the system's default code page; a .m3u8 extension switches
                // to UTF-8.
                Encoding sjisEnc = Encoding.Default;
                string ext = Path.GetExtension( playlistPath );
                if( !string.IsNullOrEmpty( ext ) && ext.ToLower() == ".m3u8" )
                {
                    sjisEnc = Encoding.UTF8;
                }

                List<string> filepathList = new List<string>();
                try
                {
                    // With byte-order-mark detection on, a BOM in the file overrides the encoding
                    // chosen above.
                    using( var sr = new StreamReader( playlistPath, sjisEnc, true ) )
                    {
                        while( !sr.EndOfStream )
                        {
                            string line = sr.ReadLine();
                            // Empty lines are skipped; lines starting with '#' are M3U comments or
                            // directives and are skipped as well.
                            if( !string.IsNullOrEmpty( line ) )
                            {
                                if( !line.Contains( "\0" ) )
                                {
                                    if( !line.StartsWith( "#" ) )
                                    {
                                        try
                                        {
                                            // Each entry is resolved against a URI of the
                                            // playlist's folder, so a relative entry such as
                                            // sub/a.mp3 in C:\Music\list.m3u becomes
                                            // C:\Music\sub\a.mp3 while an absolute path stays as
                                            // it is; LocalPath also turns percent escapes back
                                            // into characters.
                                            string baseName = Path.GetDirectoryName( playlistPath ) + Path.DirectorySeparatorChar;
                                            Uri baseUri = new Uri( baseName );
                                            Uri relativeUri = new Uri( baseUri, line );
                                            string decodedFilePathName = relativeUri.LocalPath;
                                            filepathList.Add( decodedFilePathName );
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                                else
                                {
                                    // NULL文字が入っていたら、とりあえずプレイリストのインポートを停止する。
                                    filepathList.Clear();
                                    break;
                                }
                            }
                        }
                    }

                    // Files are imported only when at least one path was collected; the playlist
                    // created above remains even when empty.
                    if( 0 < filepathList.Count )
                    {
                        string[] filepathArr = filepathList.ToArray();
                        FileImportExecute( filepathArr, false, targetId, newPlaylistId );
                    }
                }
                catch
                {
                }
                finally
                {
                    // Runs on success and failure alike, so the tree shows the new playlist and
                    // the device's free space is updated in every case.
                    RefreshTargetPlaylist( targetId, newPlaylistId );
                    UpdateTargetFreeSpace();
                }
            }

            this.BackgroundAnalyzeResume();
        }
        #endregion プレイリストの取り込みの操作
        #endregion「ファイル」を使うメニュー機能
    }
}
