/*
 * Drives the main form's file list grid, the artist and album filter list boxes, the player pane's
 * album art and the startup splash screen. Choosing artists or albums rewrites the shared
 * _songFilterParams, refreshes _songSnapshot and then redraws the lists, while drags out of the
 * list boxes carry an artist or album name together with the current target and playlist. Drops on
 * the grid either import files from the shell or rewrite the current playlist's song order through
 * _dbMaster, after which the snapshot is reselected and the view redrawn. The context menu opening
 * handlers set item states from the selection, the focused box and whether the selected node is
 * video. StopPlaybackAfterRefreshView clears the player pane when its song has left the refreshed
 * view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using System.Data;



using Microsoft.Win32;

using Zalnodor.Controls;
using Zalnodor.Common;
using Zalnodor.Music.File;
using Zalnodor.Music.Database;
using Zalnodor.DataManager;
using Zalnodor.Utility;



namespace Zalnodor
{
    public partial class MainFrameForm : Form, IMessageFilter
    {
        /// <summary>
        /// ビュー更新後、プレイヤーが参照している楽曲がプレイリストに存在しなくなった場合はプレイヤーの情報をクリアする
        /// </summary>
        private void StopPlaybackAfterRefreshView()
        {
            // There is nothing to check when the player pane holds no song.
            if (PlayerPanelInfo.IsReady == true)
            {
                //プレイリストが削除されている場合は、適切な動作をするために、最初にプレイヤーの
                //ペインに表示しているのが、静的か動的か、あるいはどのような動的プレイリストであるかを記録しておきます
                bool isEmptyPlayerPanel = false;
                // listType and listSubType pick which key the lookup below uses. Both start as
                // None, and None takes the final branch, which matches on SONG_ID alone.
                PlaylistTypes listType = PlaylistTypes.None;
                PlaylistSubTypes listSubType = PlaylistSubTypes.None;
                string listName = string.Empty;
                listName = PlayerPanelInfo.PlaylistName;
                // A name that is empty or a single tab skips the playlist existence check, and the
                // view below is then built from that name as it is.
                if (listName != "" && listName != "\t")
                {
                    listName = PlayerPanelInfo.PlaylistName;
                    // A zero TargetID skips the playlist type lookup, so only the song check below
                    // applies.
                    if (PlayerPanelInfo.TargetID != 0)
                    {
                        PlaylistTypeInfo playlistTypeInfo = GetTargetPlaylistType(PlayerPanelInfo.TargetID, listName);
                        // A type of None means the playlist the pane was playing from no longer
                        // exists. The pane is cleared at once and the song lookup is skipped.
                        if (playlistTypeInfo.PlaylistTypes == PlaylistTypes.None)
                        {
                            ClearPlayerPanelInfo();
                            UpdatePlaybackButtonEnabled();
                            return;
                        }
                    }
                }

                // The view is filtered to the pane's target and playlist with no extra filters,
                // and it is disposed when the check ends.
                using (DataView dv = _dbMaster.CreateCustomFilteredView(PlayerPanelInfo.TargetID, listName, null, null))
                {
                    // DataView.Find needs Sort set first, takes its key values in the same order
                    // as the sort columns, and returns -1 when no row matches. Static lists must
                    // still hold the exact entry, matched by SongID and ListSongId, not just the
                    // song.
                    if (listType == PlaylistTypes.Static)
                    {
                        // 静的プレイリストの場合はLISTSONG_ID 
                        dv.Sort = string.Format("{0},{1}", "SONG_ID", "LISTSONG_ID");
                        int found = dv.Find(new object[] { PlayerPanelInfo.SongID, PlayerPanelInfo.ListSongId });
                        if (found < 0)
                        {
                            isEmptyPlayerPanel = true;
                        }
                    }
                    else if (listType == PlaylistTypes.Dynamic)
                    {
                        // Live-updating dynamic lists are matched by SONG_ID only, while other
                        // dynamic lists also need the same LISTSONG_ID entry.
                        if (listSubType == PlaylistSubTypes.WithLiveUpdate)
                        {
                            dv.Sort = "SONG_ID";
                            int found = dv.Find(PlayerPanelInfo.SongID);
                            if (found < 0)
                            {
                                isEmptyPlayerPanel = true;
                            }
                        }
                        else
                        {
                            dv.Sort = string.Format("{0},{1}", "SONG_ID", "LISTSONG_ID");
                            int found = dv.Find(new object[] { PlayerPanelInfo.SongID, PlayerPanelInfo.ListSongId });
                            if (found < 0)
                            {
                                isEmptyPlayerPanel = true;
                            }
                        }
                    }
                    else
                    {
                        // Any other type, None included, only requires the song itself to remain
                        // somewhere in the view.
                        dv.Sort = "SONG_ID";
                        int found = dv.Find(PlayerPanelInfo.SongID);
                        if (found < 0)
                        {
                            isEmptyPlayerPanel = true;
                        }
                    }
                    // Clearing the pane also refreshes the playback buttons' enabled state, so the
                    // buttons match an empty pane.
                    if (isEmptyPlayerPanel == true)
                    {
                        ClearPlayerPanelInfo();
                        UpdatePlaybackButtonEnabled();
                    }
                }
            }
        }
        /// <summary>
        /// 再生ボタン ダブルクリック イベント・ハンドラ
        /// </summary>
        private void Playback_DoubleClick_EventHandler
            (object sender, EventArgs e)
        {
            //ファイルリストが空のときは何もしない
            if (filelist.DataGridView.Rows.Count > 0)
            {
                // Playback starts from the first row. On an empty grid the double-click does
                // nothing.
                PlaybackStartByIndex(0);
            }
            return;
        }

        /// <summary>
        /// PlayerPanelのAlbumArt 変更イベント・ハンドラ
        /// 
        /// プレイヤーペインのアルバムアートの変更をデータベースに反映する
        /// </summary>
        private void PlayerPanel_AlbumArt__AlbumArtChange_EventHandler
            (object sender, System.EventArgs e)
        {
            // Row selection is locked while the database is updated and unlocked afterwards. The
            // song and target are read from the player pane, not from the grid selection.
            LockRowSelection();

            uint targetId = PlayerPanelInfo.TargetID;
            string songId = PlayerPanelInfo.SongID;

            Zalnodor.Music.Types.SongInfo songInfo=new Zalnodor.Music.Types.SongInfo();
            if (playerView.AlbumArt.AlbumArt != null)
            {
                // The new art is converted into picture contents. When the art has been removed,
                // null is stored so the song's picture is cleared.
                songInfo.PICT_ID = Zalnodor.Music.Types.PictureContents.FromImage(playerView.AlbumArt.AlbumArt);
            }
            else
            {
                songInfo.PICT_ID = null;
            }
            IList<string> songs_SongID=new List<string>();
            songs_SongID.Add(songId);
            // The PICT_ID mask makes UpdateSongs write only the picture field of this one song, so
            // the other fields of songInfo are left unused.
            _dbMaster.UpdateSongs(targetId,
                                      songs_SongID,
                                      Zalnodor.Music.Types.UpdateSongsMask.PICT_ID,
                                      songInfo);
            UnlockRowSelection();
            return;
        }

        /// <summary>
        /// プレーヤーペリンのアルバムアート DragEnter イベント ハンドラ
        /// </summary>
        private void PlayerPanel_AlbumArt_DragEnter_EventHandler
            (object sender, DragEventArgs e)
        {
            // Dropping art is refused while no song is loaded in the pane. Otherwise the album art
            // control decides the effect from the dragged data.
            if (!PlayerPanelInfo.IsReady)
            {
                e.Effect = DragDropEffects.None;
                return;
            }
            e.Effect = playerView.AlbumArt.AlbumArtDragEnter(e);
        }

        /// <summary>
        /// プレーヤーペインのアルバムアート DragDrop イベント ハンドラ
        /// </summary>
        private void PlayerPanel_AlbumArt_DragDrop_EventHandler
            (object sender, DragEventArgs e)
        {
            // This uses the same readiness rule as DragEnter. Unsupported files are reported with
            // the given message text.
            if (PlayerPanelInfo.IsReady)
            {
                playerView.AlbumArt.AlbumArtDragDrop(e, Properties.Resources.String_MsgBox_NotSupportedFile);
            }
        }

        /// <summary>
        /// アーティスト/アルバムリストボックスの初期化
        /// </summary>
        private void InitializeArtistAlbumListBox()
        {
            //all artist で先頭のアーティストリストボックスの初期化
            filelist.ArtistListBox.Initialize(Properties.Resources.String_AllArtist, 0, GetAlbumArtistStateImage);
            // Both list boxes share the same selection and drag handlers, which tell the two boxes
            // apart with IsArtistListBox.
            filelist.ArtistListBox.ValidSelectedIndexChanged += new EventHandler(artistAlbumListBox_SelectedIndexChanged);
            filelist.ArtistListBox.ItemDrag += new IxdavoMultiSelectableListBox.IxdavoListBoxItemDrag(artistAlbumListBox_ItemDrag);
            //all album で先頭のアルバムリストボックスの初期化
            filelist.AlbumListBox.Initialize(Properties.Resources.String_AllAlbum, 0, GetAlbumArtistStateImage);
            filelist.AlbumListBox.ValidSelectedIndexChanged += new EventHandler(artistAlbumListBox_SelectedIndexChanged);
            filelist.AlbumListBox.ItemDrag += new IxdavoMultiSelectableListBox.IxdavoListBoxItemDrag(artistAlbumListBox_ItemDrag);
            // アイテムのステータスアイコンの表示のON
            filelist.ArtistListBox.DrawItemImage = true;
            // With item images on, each row draws the icon that GetAlbumArtistStateImage returns
            // for its state number.
            filelist.AlbumListBox.DrawItemImage = true;
        }

        /// <summary>
        /// アーティスト/アルバムリストボックス選択変更イベント
        /// </summary>
        void artistAlbumListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            IxdavoMultiSelectableListBox SelectedListBox = ((IxdavoMultiSelectableListBox)sender);

            //選択された項目名を取得して配列に詰める
            //※先頭の項目の場合は要素数０の配列
            string[] selectedName = new string[0];
            // Index 0 is the all entry. An empty selection, or one that includes index 0, leaves
            // selectedName empty, which clears the filter. Selecting indices 2 and 5 instead
            // yields the Text of those two items, in SelectedIndices order.
            if ((0 < SelectedListBox.SelectedIndices.Count)
              && (!SelectedListBox.SelectedIndices.Contains(0)))
            {
                selectedName = new string[SelectedListBox.SelectedIndices.Count];
                for (int i = 0; i < selectedName.Length; i++)
                {
                    int selectedIndex = SelectedListBox.SelectedIndices[i];
                    selectedName[i] = ((IxdavoMultiSelectableListBoxItemData)SelectedListBox.Items[selectedIndex]).Text;
                }
            }

            //選択/非選択状態外された判定
            if (IsArtistListBox(SelectedListBox))
            {
                // An artist change can change which albums apply, so both the album list and the
                // file list are rebuilt from the refreshed snapshot.
                _songFilterParams.ArtistNames.Clear();
                _songFilterParams.ArtistNames.AddRange(selectedName);
                _songSnapshot.Refresh(_songFilterParams);
                RefreshFileListAndAlbumList();
            }
            else
            {
                //アルバムリストに選択された場合
                _songFilterParams.AlbumNames.Clear();
                // An album change leaves the artist list as it is. The all-selected flag is
                // updated before the file list is redrawn.
                _songFilterParams.AlbumNames.AddRange(selectedName);
                _songSnapshot.Refresh(_songFilterParams);
                UpdateIsAllArtistAlbumSelected();
                RefreshFileListView();
            }
        }

        /// <summary>
        /// アーティスト/アルバムリストボックス ItemDrag イベント
        /// </summary>
        void artistAlbumListBox_ItemDrag(object sender, IxdavoListBoxDragEventArgs e)
        {
            IxdavoMultiSelectableListBox listBox = (IxdavoMultiSelectableListBox)sender;
            //ドラッグ＆ドロップで渡す情報を作成する
            DataObject dragData = new DataObject();

            // Target and playlist come from _songSelectParams only in the six listed display
            // modes. In any other mode the payload carries target 0 and an empty playlist name.
            uint targetId = 0;
            string playlistName = string.Empty;
            switch (filelist.DataGridView.DisplayMode)
            {
                case DISPLAY_MODE.LIBRARY_ALLSONGS:
                case DISPLAY_MODE.LIBRARY_PLAYLIST:
                case DISPLAY_MODE.TARGET_ALLSONGS:
                case DISPLAY_MODE.TARGET_PLAYLIST:
                case DISPLAY_MODE.LIBRARY_ALLVIDEOS:
                case DISPLAY_MODE.TARGET_ALLVIDEOS:
                    targetId = _songSelectParams.TargetDevice;
                    playlistName = _songSelectParams.PlaylistName;
                    break;
            }
            // The target ID is added as a separate format for both artist and album drags.
            dragData.SetData(Music.Types.DragDropDataFormats.TargetId, targetId);
            //アーティスト名の場合
            if (IsArtistListBox(listBox))
            {
                DragDropDataArtistAlbum dragDataArtistAlbum = new DragDropDataArtistAlbum(targetId, playlistName);
                // Only the dragged item's name is sent, as a one-element array, even when several
                // items are selected.
                dragDataArtistAlbum.ArtistName = new string[] { e.Name };
                dragData.SetData(Music.Types.DragDropDataFormats.ArtistName, dragDataArtistAlbum);
            }
            //アルバム名の場合
            else
            {
                DragDropDataArtistAlbum dragDataArtistAlbum = new DragDropDataArtistAlbum(targetId, playlistName);
                dragDataArtistAlbum.AlbumName = new string[] { e.Name };
                dragData.SetData(Music.Types.DragDropDataFormats.AlbumName, dragDataArtistAlbum);
            }

            // The drag image uses the rectangle of SelectedIndex, and the drag runs only if the
            // image could be started. DoDragDrop blocks until the drop ends, so EndDragImage runs
            // after the whole drag.
            if (BeginDragImage(listBox, listBox.GetItemRectangle(listBox.SelectedIndex)))
            {
                //ドラッグを実行する
                listBox.DoDragDrop(dragData, DragDropEffects.Copy);
                EndDragImage();
            }
        }

        /// <summary>
        /// This compares by reference against the form's artist box. Any other list box, the album
        /// box included, is handled as the album side.
        /// </summary>
        private bool IsArtistListBox(IxdavoMultiSelectableListBox listbox)
        {
            if (listbox == this.filelist.ArtistListBox)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// アーティスト/アルバムリストボックスメニューオープンイベント
        /// </summary>
        void ContextMenu_ArtistAlbum_Opening_EventHandler(object sender, CancelEventArgs e)
        {
            IxdavoMultiSelectableListBox listbox = null;
            // Slide show starts disabled and is enabled only for a single album selection on a
            // non-video node.
            contextMenu_ArtistAlbum_SlideShow.Enabled = false;

            // The focused box decides the menu state. If neither box has focus, the items keep
            // their previous state and the menu is not cancelled.
            if (filelist.ArtistListBox.Focused == true)
            {
                listbox = filelist.ArtistListBox;
                // Artist search needs exactly one artist selected. Album search is always disabled
                // for the artist box.
                if (listbox.SelectedIndices.Count == 1)
                {
                    contextMenu_ArtistAlbum_SearchArtist.Enabled = true;
                }
                else
                {
                    contextMenu_ArtistAlbum_SearchArtist.Enabled = false;
                }
                contextMenu_ArtistAlbum_SearchAlbum.Enabled = false;
                // Song lookup is unavailable for video nodes in both boxes.
                if (nodeIsVideo(_selectedTargetNode))
                {
                    contextMenu_ArtistAlbum_LookupSong.Enabled = false;
                }
                else
                {
                    contextMenu_ArtistAlbum_LookupSong.Enabled = true;
                }
            }
            else if (filelist.AlbumListBox.Focused == true)
            {
                listbox = filelist.AlbumListBox;
                contextMenu_ArtistAlbum_SearchArtist.Enabled = false;
                if (listbox.SelectedIndices.Count == 1)
                {
                    contextMenu_ArtistAlbum_SearchAlbum.Enabled = true;
                    //動画はスライドショーを実行しない
                    if (!nodeIsVideo(_selectedTargetNode))
                    {
                        contextMenu_ArtistAlbum_SlideShow.Enabled = true;
                    }
                }
                else
                {
                    contextMenu_ArtistAlbum_SearchAlbum.Enabled = false;
                }
                if (nodeIsVideo(_selectedTargetNode))
                {
                    contextMenu_ArtistAlbum_LookupSong.Enabled = false;
                }
                else
                {
                    contextMenu_ArtistAlbum_LookupSong.Enabled = true;
                }
            }

            //リストボックスに AllowContextMenu=false が設定されている場合は、コンテキストメニューの表示をキャンセル
            if ((listbox != null) && (listbox.AllowContextMenu == false))
            {
                // The menu is cancelled when the focused box disallows its context menu, after the
                // item states have already been set.
                e.Cancel = true;
            }

            return;
        }

        /// <summary>
        /// アーティスト/アルバムリストボックス "設定"クリックイベント
        /// </summary>
        void ContextMenu_ArtistAlbum_Property_Click_EventHandler(object sender, EventArgs e)
        {
            // Selecting every grid row first makes the property dialog apply to all songs the
            // current artist and album filter shows.
            filelist.DataGridView.SelectAll();
            mainMenu_EditMenu_Property_Click(sender, e);
        }

        /// <summary>
        /// アーティスト/アルバムリストボックス "楽曲を調べる"クリックイベント
        /// </summary>
        void contextMenu_ArtistAlbum_LookupSong_Click_EventHandler(object sender, EventArgs e)
        {
            // Selecting every row first makes the lookup cover all songs in the filtered grid, as
            // with the property command.
            filelist.DataGridView.SelectAll();
            fileListContext_LookupSong_Click(sender, e);
        }

        /// <summary>
        /// ArtistListBoxのアルバム枚数取得リクエストステータスイメージを取得する
        /// </summary>
        /// <param name="state">指定するリスト項目のアルバム数取得リクエスト状態</param>
        /// <returns></returns>
        Image GetAlbumArtistStateImage(int state)
        {
            // Returns null when the image list is missing, for the None state, for any value
            // outside the listed enum cases, or when no image item has the matching name.
            Image img = null;
            if (imgaeListArtistAlbumList != null)
            {
                string key = string.Empty;
                switch ((ListBoxAMGRequestState)state)
                {
                    case ListBoxAMGRequestState.NotYet:
                        key = "StateNotYet";
                        break;
                    case ListBoxAMGRequestState.LookingUp:
                        key = "StateLookingUp";
                        break;
                    case ListBoxAMGRequestState.Finished:
                        key = "StateFinished";
                        break;
                    case ListBoxAMGRequestState.NoData:
                        key = "StateNoData";
                        break;
                    case ListBoxAMGRequestState.NoFinished:
                        key = "StateNoFinished";
                        break;
                    case ListBoxAMGRequestState.None:
                        break;
                }
                if (!string.IsNullOrEmpty(key))
                {
                    // Items are searched by Name in list order, and the first match wins.
                    int count = imgaeListArtistAlbumList.Items.Count;
                    for (int i = 0; i < count; i++)
                    {
                        if (imgaeListArtistAlbumList.Items[i].Name == key)
                        {
                            img = imgaeListArtistAlbumList.Items[i].IconImage;
                            break;
                        }
                    }
                }
            }
            return img;
        }
        
        /// <summary>
        /// スプラッシュを表示
        /// </summary>
        void SplashScreenShow()
        {
            //スプラッシュ画面を表示します
            _backgroundWorkerSplash = new BackgroundWorker();
            // Cancellation support is what lets SplashScreenClose end the polling loop below.
            _backgroundWorkerSplash.WorkerSupportsCancellation = true;
            _backgroundWorkerSplash.DoWork += (sender, e) =>
            {
                BackgroundWorker worker = (BackgroundWorker)sender;
                // The splash form is created, shown and refreshed on the worker's thread, not the
                // UI thread, and is kept in _splash while it is shown.
                using (SplashScreenForm splashForm = new SplashScreenForm(AssemblyInfoAccesser.ProductName,
                                                           AssemblyInfoAccesser.Version ?? "",
                                                           AssemblyInfoAccesser.Copyright))
                {
                    splashForm.Show();
                    splashForm.Refresh();
                    _splash = splashForm;
                    // The loop repaints the splash every 50 ms until CancelAsync is requested.
                    // Leaving the using block disposes the form before _splash is set to null.
                    while (worker.CancellationPending.Equals(false))
                    {
                        Thread.Sleep(50);
                        splashForm.Refresh();
                    }
                }
                _splash = null;
                return;
            };
            _backgroundWorkerSplash.RunWorkerCompleted += (sender, e) =>
            {
                // The worker clears its own field once it finishes.
                _backgroundWorkerSplash = null;
                return;
            };
            _backgroundWorkerSplash.RunWorkerAsync();
        }

        void SplashScreenClose()
        {
            // This needs _backgroundWorkerSplash to be set, so it must be called after
            // SplashScreenShow and before the worker has completed.
            _backgroundWorkerSplash.CancelAsync();
        }

        void InitializeFileListViewControl(ManagedPathContext managedPathContext)
        {
            // Status columns are added before the path context and database are attached. The
            // track lookup column exists only when the AMGEnabled setting is on.
            filelist.DataGridView.AddPlayStatusColumn();
            filelist.DataGridView.AddMusicSommelierAnalyzeStatusColumn();
            filelist.DataGridView.AddAlbumArtStatusColumn();
            if (Zalnodor.Properties.Settings.Default.AMGEnabled)
            {
                filelist.DataGridView.AddTrackLookupStatusColumn();
            }
            filelist.DataGridView.DataGridManagedPathContext = managedPathContext;
            filelist.DataGridView.MasterDataBase = _dbMaster;

            IntilaizeDisplayItemContextMenu();

            filelist.DataGridView.OnEnterKeyDown += this.fileListDataGridView_OnEnterKeyDown;
            filelist.DataGridView.PlayStateColumnHeaderClick += this.fileListDataGridView_PlayStateColumnHeaderClick;
            filelist.DataGridView.GetSongCategotyImage = this.GetSongCategoryImage;

            // The hidden diagnostic columns are added last, after the visible status columns and
            // event hookups.
            SetupShowStatusColumn();
        }
        void SetupShowStatusColumn()
        {
            // Each name serves as the column name, header and data property. These columns
            // therefore bind to same-named fields of the grid's data source, and they start
            // hidden.
            string[] sCols = new string[] 
            {
                // トラック認識情報
                "_AMG_TRK_STS",
                "_AMG_TRK_STS_SORT",
                "_AMG_TRK_ID",
                "_AMG_ART_STS",
                "_AMG_ART_ID",
                "_AMG_ALB_STS",
                "_AMG_ALB_ID",
                "_AMG_INF_TRK_STS",
                "_AMG_INF_TRK_NAM",
                "_AMG_INF_ART_STS",
                "_AMG_INF_ART_NAM",
                "_AMG_INF_ALB_STS",
                "_AMG_INF_ALB_NAM",
                // MusicSommelier情報
                "_ANA_F",
                "_SOM_X",
                "_SOM_Y",
                "_ZAP_S"
            };
            // 表示カラム
            foreach (string str in sCols)
            {
                DataGridViewColumn col = new DataGridViewTextBoxColumn();
                col.HeaderText = str;
                col.Visible = false;
                col.Name = str;
                col.DataPropertyName = str;
                filelist.DataGridView.Columns.Add(col);
            }
            //ロゴをShift+Ctrlを押しながらマウスの中ボタンでダブルクリックすると、状態カラムの表示・非表示を切り替える
            pictureBoxZalnodorLogo.DoubleClick += (object sender, EventArgs arg) =>
            {
                // Only MouseEventArgs from the middle button with both Shift and Control held
                // toggles the columns. Other modifiers held as well, such as Alt, still pass the
                // mask check.
                MouseEventArgs e = arg as MouseEventArgs;
                if (e == null) return;
                if (e.Button != MouseButtons.Middle) return;
                Keys modifierKeys = Control.ModifierKeys;
                if ((modifierKeys & (Keys.Shift | Keys.Control)) != (Keys.Shift | Keys.Control)) return;
                // Toggle visible
                foreach (string str in sCols)
                {
                    DataGridViewColumn col = filelist.DataGridView.Columns[str];
                    // Each column flips on its own, so all of them stay in step only while nothing
                    // else changes their visibility.
                    col.Visible = !col.Visible;
                }
            };
            //状態カラムに表示する文字列の変更箇所
            filelist.DataGridView.CellFormatting += (sender, arg) =>
            {
                // Row and column indexes outside the grid are rejected before the column is read.
                if (arg.ColumnIndex < 0 || arg.RowIndex < 0) return;
        if (filelist.DataGridView.Columns.Count <= arg.ColumnIndex ||
            filelist.DataGridView.RowCount <= arg.RowIndex)
        {
            return;
        }
        DataGridViewColumn column = filelist.DataGridView.Columns[arg.ColumnIndex];
            if ( ! sCols.Contains(column.Name) ) return;
            // In the diagnostic columns, DBNull, null and empty strings each show a distinct
            // marker text instead of a blank cell. Other values are shown as the grid formats
            // them.
            if ( arg.Value is System.DBNull ) arg.Value = "(DBNull)";
            else if ( arg.Value == null ) arg.Value = "(null)";
            else if ( arg.Value is string )
            {
                string str = (string)arg.Value;
                if ( str == "" ) arg.Value = "(Empty)";
            }
            return;
        };
        }

        // ファイルリスト ***

        /// <summary>
        /// filelist.DataGridView SelectionChanged イベント
        /// </summary>
        void FileListDataGridView_SelectionChanged_EventHandler
            ( object sender, EventArgs e )
        {
            // タイマーイベントがメインスレッド以外から発生した場合に備えて
            // BeginInvokeを利用してメインスレッド上でイベントハンドラを呼び出すようにする
            if (MainThreadID != System.Threading.Thread.CurrentThread.ManagedThreadId)
            {
                // メインスレッドからテーブルの内容を参照するためにインスタンスを引数として渡す
                BeginInvoke(new System.EventHandler(_timerFileListSelect_Tick), 
                    new object[] { filelist.DataGridView, new EventArgs() });
                // Returning here keeps the handler from also running on the calling thread. The
                // queued call runs later on the UI thread.
                return;
            }

            // On the main thread the tick handler runs directly and synchronously, with the grid
            // as sender.
            _timerFileListSelect_Tick(filelist.DataGridView, new EventArgs());
        }

        /// <summary>
        /// filelist.DataGridView KeyDown イベント
        /// </summary>
        private void FileListDataGridView_KeyDown_EventHadler(
            object sender, KeyEventArgs e )
        {
            // Delete only acts when the delete menu would be available, so the key and the menu
            // follow the same rule.
            if ( e.KeyCode == Keys.Delete && IsFileDeleteMenuAvailable() )
            {
                fileListContext_Delete_Click( this, new EventArgs() );
            }
            return;
        }

        /// <summary>
        /// filelist.DataGridView CellMouseDown イベント
        /// </summary>
        private void FileListDataGridView_CellMouseDown_EventHandler(
            object sender, DataGridViewCellMouseEventArgs e )
        {
            if ( e.Button.Equals( MouseButtons.Right ))
            {
                // 行が未選択の場合は、選択をクリアしてその行だけを選択する
                if (e.RowIndex.Equals(-1) == false)
                {
                    // A right-click on an unselected row replaces the selection with that row and
                    // moves the current cell there. A right-click on an already selected row keeps
                    // a multi-row selection.
                    if (filelist.DataGridView.Rows[e.RowIndex].Selected.Equals(false))
                    {
                        filelist.DataGridView.ClearSelection();
                        filelist.DataGridView.Rows[e.RowIndex].Selected = true;
                        filelist.DataGridView.CurrentCell = filelist.DataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
                    }

                    // This flag tells fileListContext_Opening whether to cancel the menu. A
                    // right-click on a data row allows it, while one on the header row (index -1)
                    // suppresses it. Other buttons leave the flag unchanged.
                    _fileListViewContextMenuCancel = false;
                    return;
                }
                else
                {
                    _fileListViewContextMenuCancel = true;
                    return;
                }
            }
        }

        /// <summary>
        /// filelist.DataGridView CellDoubleClick イベント
        /// </summary>
        private void FileListDataGridView_CellDoubleClick_EventHandler(
            object sender, DataGridViewCellEventArgs e )
        {
            // dbclickで再生
            PlaybackStartByIndex( e.RowIndex );
        }

        /// <summary>
        /// fileListDataGridView エンターキーによる再生起動イベントハンドラ
        /// </summary>
        void fileListDataGridView_OnEnterKeyDown(object sender, EventArgs e)
        {
            // Enter-key playback goes through PlaybackByEnterKey rather than a specific row index.
            PlaybackByEnterKey();
        }

        /// <summary>
        /// 「再生状態」カラムのヘッダ部分クリックによる再生状態のデータソートイベント
        /// </summary>
        void fileListDataGridView_PlayStateColumnHeaderClick(object sender, EventArgs e)
        {
            try
            {
                //ソート時のビジー状態のとき、タイマーを停止
                DisableFileListViewUpdate();
                LockRowSelection();

                // View updates stay disabled while the filters are reset. Both boxes return to
                // their all entry at index 0, and clearing the search box then refreshes the album
                // and file lists.
                filelist.ArtistListBox.SelectedIndex = 0;
                filelist.AlbumListBox.SelectedIndex = 0;

                // サーチボックスのクリア→アルバムリスト、ファイルリストの更新
                SearchBar_DeleteButton_Click_EventHandler(this, EventArgs.Empty);

                EnableFileListViewUpdate();
            }
            finally
            {
                // Row selection is unlocked even if the reset throws. The stored sort column
                // setting is cleared only when the grid currently allows sorting.
                UnlockRowSelection();

                if (this.filelist.DataGridView.IsSortAvailable)
                {
                    ClearSortedColumnStting();
                }
            }
        }

        /// <summary>
        /// filelist.DataGridView CellFormatting イベント
        /// </summary>
        void FileListDataGridView_CellFormatting_EventHandler(
            object sender, DataGridViewCellFormattingEventArgs e)
        {
            // The sender is cast, so this handler serves only an IxdavoDataGridView.
            IxdavoDataGridView view = (IxdavoDataGridView)sender;
            if (e.ColumnIndex < 0 || e.RowIndex < 0) return;
            if (view.Columns.Count <= e.ColumnIndex ||
                view.RowCount <= e.RowIndex)
            {
                return;
            }

            DataGridViewColumn column = view.Columns[e.ColumnIndex];

            // Date columns hold timestamp strings. DBNull becomes empty, and any non-empty value
            // is shown in local short date and time, or as empty if it cannot be parsed.
            if (column.Name == "FILE_CREATE_DATE"
                || column.Name == "MODIFIED"
                || column.Name == "CREATED")
            {
                if (e.Value is  DBNull)
                    e.Value = string.Empty;

                if ( (string)e.Value != "" )
                    e.Value = GetLocalizedTime( (string)e.Value );
            }
            
            else if( column.Name == "SYNCHRONIZED" )
            {
                // A null, empty or non-string value means the song was never synchronized, and the
                // not-synchronized text is shown instead.
                if (string.IsNullOrEmpty( e.Value as string ) )
                    e.Value = Properties.Resources.String_Status_NotSynchronizedSong;
                else
                    e.Value = GetLocalizedTime( (string)e.Value );
            }
            
            else if ( column.Name == "PLAY_STATUS_IMAGE" && e.Value == view.PlayStateIconDefault )
            {
                // Only rows still showing the default play icon are checked. When the player
                // cannot handle the row's FILE_NAME, the cannot-play icon is shown instead.
                string name = view.Rows[e.RowIndex].Cells["FILE_NAME"].Value as string;
                if ( ! _musicPlayer.IsPlayerAvailable( name ) )
                    e.Value = view.PlayStateIconCantPlay;
            }
            // This runs after the checks above, so for video nodes it overrides them: both status
            // icon columns show a hyphen image and SAMPLE_RATE is blank.
            if (nodeIsVideo(_selectedTargetNode))
            {
                switch (column.Name)
                {
                    case "ANALYZE_STATUS_IMAGE":
                    case "AMG_TRACK_STATUS_IMAGE":
                        e.Value = CommonImageResource.no_hyphen;
                        break;
                    case "SAMPLE_RATE":
                        e.Value = string.Empty;
                        break;
                }
            }
        }

        /// <summary>
        /// 時刻ストリング（ " 2007-08-09 16:57:32 " など ）をコンピュータのローカルの時刻に変換して表示する
        /// </summary>
        /// <param name="timeValue"></param>
        /// <returns>表示に適した/" 2007-08-09 16:57:32 " など "/のフォーマットの ローカル時間</returns>
        private string GetLocalizedTime( string timeValue )
        {
            string returnValue = string.Empty;
            try
            {
                // 時刻情報の文字列をDateTime型に変換する
                DateTime dt = Zalnodor.Utility.StringFunctions.ParseSOLBETORDateTime( timeValue ).ToLocalTime();

                // The parsed value is converted with ToLocalTime and joined as short date, one
                // space and short time, both in the current culture's formats. Any exception
                // during parsing or formatting yields an empty string.
                returnValue = dt.ToShortDateString() + " " + dt.ToShortTimeString();
            }
            catch (Exception)
            {
                returnValue = "";
            }

            return returnValue;
        }

        /// <summary>
        /// filelist.DataGridView DragDrop イベント
        /// </summary>
        void FileListDataGridView_DragDrop_EventHandler(object sender, DragEventArgs e) 
        {
            // Shell file drops import files, and drops the grid accepts as playlist reorders
            // rewrite the current playlist's order. Any other drop is ignored.
            if (filelist.DataGridView.IsAcceptedDragDropFromExplore(e))
            {
                string[] formats = e.Data.GetFormats();
                if ( e.Data.GetDataPresent( DataFormats.FileDrop ) )
                {
                    string[] inputName = (string[]) e.Data.GetData( DataFormats.FileDrop );
                    if ( inputName != null )
                    {
                        // The form is activated so it comes forward after a drag that started
                        // outside it.
                        Activate();

                        // 分析サスペンドを開始し、最後にレジュームする
                        BackgroundAnalyzeSuspend();
                        // Background analysis and backgroundFP are both suspended during the
                        // import. Afterwards backgroundFP is resumed if it is still suspended;
                        // otherwise background analysis is resumed.
                        backgroundFP.Suspend();
                        // Imported files are added to the current playlist, given by name.
                        FileImportExecute( inputName, true, 0, _songSelectParams.PlaylistName );
                        if ( backgroundFP.IsSuspended ) backgroundFP.Resume();
                        else BackgroundAnalyzeResume();
                    }
                }
            }
            else if (filelist.DataGridView.IsAcceptedDragDropForPlaylistNumberChange(e))
            {
                // DropRowIndex indexes the rows as they stood before the move, which is the layout
                // DropedSongList is built in below.
                int dropRowIndex = this.filelist.DataGridView.DropRowIndex;

                string[] songIdDragDroped = (string[])e.Data.GetData(Zalnodor.Music.Types.DragDropDataFormats.SongID);
                if (songIdDragDroped != null)
                {
                    int playbackIndex = -1;
                    // The playing row's index is taken before any row changes, so that row can be
                    // flagged in oldOrder.
                    bool isPlaybackInDisplayFileListView = IsPlaybackSongInDisplayFileListView(ref playbackIndex);

                    // The selected count is captured now because the loop below clears every row's
                    // selection, and it is needed to reselect afterwards.
                    int selectedRowCount = this.filelist.DataGridView.Rows.GetRowCount(DataGridViewElementStates.Selected);
                    //ファイルリストビューが保有する項目のリストを作成
                    List<PlaylistRowOrderChaged> oldOrder = new List<PlaylistRowOrderChaged>();
                    List<PlaylistRowOrderChaged> dragedRowList = new List<PlaylistRowOrderChaged>();
                    List<string> DropedSongListdra = new List<string>();
                    List<string> DropedSongList = new List<string>();
                    int listCount = this.filelist.DataGridView.Rows.Count;
                    DataGridViewRow thisRow;
                    // The loop builds three records. oldOrder keeps every row as it was.
                    // DropedSongList holds song IDs, with an empty placeholder where each selected
                    // (moved) row stood. DropedSongListdra marks kept rows false and placeholders
                    // empty, so the two lists stay the same length.
                    for (int index = 0; index < listCount; index++)
                    {
                        thisRow = this.filelist.DataGridView.Rows[index];
                        PlaylistRowOrderChaged aRow = new PlaylistRowOrderChaged((string)thisRow.Cells["SONG_ID"].Value,
                                                                                 (int)thisRow.Cells["LISTSONG_ID"].Value,
                                                                                 thisRow.Selected);
                        if (thisRow.Index == playbackIndex)
                        {
                            aRow.PlaybackSong = true;
                        }
                        oldOrder.Add(aRow);

                        if (thisRow.Selected)
                        {
                            //割り込ませる際にこちらを選択状態にしてたのでここで落としておく
                            PlaylistRowOrderChaged aUnSelectedRow = aRow.Clone();
                            aUnSelectedRow.Selected = false;
                            dragedRowList.Add(aUnSelectedRow);
                            DropedSongList.Add("");
                            thisRow.Selected = false;
                            DropedSongListdra.Add(string.Empty);
                        }
                        else
                        {
                            DropedSongList.Add(thisRow.Cells["SONG_ID"].Value.ToString());
                            DropedSongListdra.Add("false");
                        }
                    }

                    // 作成したリストのドロップ先に割込ませる
                    for (int index = 0; index < songIdDragDroped.Length; index++)
                    {
                        // Dropped IDs are inserted at the drop index in order and flagged true.
                        // Example: rows A, B, C, D with B selected and dropped at index 3 become
                        // A, placeholder, C, B, D.
                        DropedSongList.Insert(dropRowIndex + index, songIdDragDroped[index]);
                        DropedSongListdra.Insert(dropRowIndex + index, "true");
                    }

                    // 移動元の行（空文字）をリストから取り除く
                    while (DropedSongList.Remove(""))
                    {
                        // Each pass removes the first placeholder from both lists, keeping them
                        // aligned. The example becomes A, C, B, D with flags false, false, true,
                        // false.
                        DropedSongListdra.Remove(string.Empty);
                    }
                    // The new ID sequence replaces the playlist's songs for the current target in
                    // the database.
                    this._dbMaster.ReplacePlaylistSong(this._songSelectParams.TargetDevice,
                                                       this._songSelectParams.PlaylistName,
                                                       DropedSongList);
                    // ドラッグ＆ドロップ操作にともなって、プレイリスト内の楽曲の並びが変わったので、再度楽曲リスト内のスナップショットを取り直します。。
                    ((ISongSnapshotSelector)this._dbMaster).SelectSnapshot(_songSnapshot, _songSelectParams, _songFilterParams);
                    // The snapshot is reselected before the refresh, so the grid shows the new
                    // order.
                    RefreshFileListView();

                    //再度指定行を選択状態にする
                    if ( 0 < selectedRowCount)
                    {
                        // The first true flag marks where the dropped block now starts, index 2 in
                        // the example. That row becomes current in the previous column, and the
                        // next selectedRowCount rows are selected. This relies on the dropped
                        // songs matching the number of rows selected before.
                        int count = DropedSongListdra.IndexOf("true");
                        if ( 0 <= count)
                        {
                            DataGridViewCell thisCell = this.filelist.DataGridView.CurrentCell;
                            this.filelist.DataGridView.CurrentCell = this.filelist.DataGridView.Rows[count].Cells[thisCell.ColumnIndex];
                            for (int index = 0; index < selectedRowCount; index++)
                            {
                                this.filelist.DataGridView.Rows[count + index].Selected = true;
                            }
                        }
                    }

                    // 再生中の楽曲が表示中のプレイリストに含まれる場合は、
                    // 並び替え後の再生状態アイコン情報を更新する
                    if (isPlaybackInDisplayFileListView == true)
                    {
                            int index = 0;
                        // The playing entry's LISTSONG_ID is read before the inserts, because they
                        // shift indices in oldOrder.
                        int playPaneLsItemId = oldOrder[playbackIndex].ListSongId;
                        foreach (PlaylistRowOrderChaged item in dragedRowList)
                        {
                            // Unselected copies of the moved rows are inserted at the drop index,
                            // while the originals stay in place still marked selected. The
                            // combined list and the playing entry's ID then drive the status icon
                            // update.
                            oldOrder.Insert(dropRowIndex + index, item);
                            index++;
                        }
                        UpdatePlaybackStatusIconInfoForPlaylistOrderChange(oldOrder, playPaneLsItemId);
                    }
                }
            }
        }

        /// <summary>
        /// filelist.DataGridView DragEnter イベント
        /// </summary>
        void FileListDataGridView_DragEnter_EventHandler(object sender, DragEventArgs e)
        {
            if (filelist.DataGridView.IsAcceptedDragDropFromExplore(e))
            {
                // Only shell file drops get Copy here. Other drags keep whatever effect they
                // already have.
                e.Effect = DragDropEffects.Copy;
            }
        }

        /// <summary>
        /// filelist.DataGridView DragOver イベント
        /// </summary>
        void FileListDataGridView_DragOver_EventHandler(object sender, DragEventArgs e)
        {
            if (filelist.DataGridView.IsAcceptedDragDropFromExplore(e))
            {
                // This repeats on every DragOver, so the Copy effect holds while the pointer moves
                // over the grid.
                e.Effect = DragDropEffects.Copy;
            }
        }

        void fileListContext_Opening(object sender, CancelEventArgs e)
        {
            // Slide show starts disabled on each opening and is enabled again only for a single
            // non-video row selection.
            fileListContext_SlidShow.Enabled = false;

            // The menu never opens on an empty grid or when no row is selected.
            if ( filelist.DataGridView.Rows.Count < 1 )
            {
                e.Cancel = true;
                return;
            }
            if( filelist.DataGridView.Rows.GetRowCount(DataGridViewElementStates.Selected  ) < 1 )
            {
                e.Cancel = true;
                return;
            }

            // Cancel then follows the flag set by the last right mouse down. The item states below
            // are still updated either way.
            e.Cancel = this._fileListViewContextMenuCancel;

            AnalzeStatus thisSelectedRowAnalyzeStatus = filelist.DataGridView.GetSelectedRowAnalizeStatus();
            // For a single selected row, analysis can be requested unless it is still analyzing.
            // For several rows it is disabled, and with zero SelectedRows it keeps its previous
            // state.
            if (filelist.DataGridView.SelectedRows.Count == 1)
            {
                if (thisSelectedRowAnalyzeStatus == AnalzeStatus.Analyzed)
                {
                    fileListContext_AnalyzeRequest.Enabled = true;
                }
                else if (thisSelectedRowAnalyzeStatus == AnalzeStatus.Analyzing)
                {
                    fileListContext_AnalyzeRequest.Enabled = false;
                }
                else if (thisSelectedRowAnalyzeStatus == AnalzeStatus.Failure)
                {
                    fileListContext_AnalyzeRequest.Enabled = true;
                }
                else
                {
                    fileListContext_AnalyzeRequest.Enabled = true;
                }

                // The background analysis setting is reloaded from user settings while the menu
                // opens for a single row.
                _userSettingAccesser.LoadBackgroundAnalysisSetting();
                //スライドショーの有効化は動画以外かつ選択Fileが1行の場合
                if (!nodeIsVideo(_selectedTargetNode))
                {
                    fileListContext_SlidShow.Enabled = true;
                }
            }
            else if (filelist.DataGridView.SelectedRows.Count > 1)
            {
                fileListContext_AnalyzeRequest.Enabled = false;
            }

            if (filelist.DataGridView.SelectedRows.Count != 1)
            {
                webSearchAmazonToolStripMenuItem.Enabled = false;
                webSearchWikipediaToolStripMenuItem.Enabled = false;
            }
            else
            {
                // Amazon search needs both artist and album names, while Wikipedia search needs
                // only the artist name.
                string artistName = (string)filelist.DataGridView.SelectedRows[0].Cells["ARTIST_NAME"].Value;
                string albumName = (string)filelist.DataGridView.SelectedRows[0].Cells["ALBUM_NAME"].Value;
                webSearchAmazonToolStripMenuItem.Enabled = (artistName != string.Empty && albumName != string.Empty);
                webSearchWikipediaToolStripMenuItem.Enabled = (artistName != string.Empty);
            }

            int selectedCount = filelist.DataGridView.Rows.GetRowCount(DataGridViewElementStates.Selected);
            // A single row checks the rating item matching its USER_RATING. Several rows pass -1,
            // which leaves every rating item unchecked.
            if (selectedCount == 1)
            {
                DataGridViewRow thisRow = filelist.DataGridView.SelectedRows[0];
                int thisRating = (int)thisRow.Cells["USER_RATING"].Value;
                fileListContext_SetFavaritesMenuChecked(thisRating);
            }
            else if ((selectedCount > 1))
            {
                fileListContext_SetFavaritesMenuChecked(-1);
            }

            if (IsFileDeleteMenuAvailable())
            {
                fileListContext_Delete.Enabled = true;
            }
            else
            {
                fileListContext_Delete.Enabled = false;
            }
            if ( filelist.DataGridView.Rows.GetRowCount(DataGridViewElementStates.Selected) > 0 )
            {
                fileListContext_LookupSong.Enabled = true;
            }
            else
            {
                fileListContext_LookupSong.Enabled = false;
            }
            // Video nodes disable lookup and analysis last, overriding the states set above.
            if (nodeIsVideo(_selectedTargetNode))
            {
                fileListContext_LookupSong.Enabled = false;
                fileListContext_AnalyzeRequest.Enabled = false;
            }
        }

        private void fileListContext_SetFavaritesMenuChecked(int value)
        {
            // Every drop-down item is cast to ToolStripMenuItem, so the rating submenu must
            // contain only menu items.
            foreach (ToolStripMenuItem favariteMenuItem in this.fileListContext_Favarite.DropDownItems)
            {
                favariteMenuItem.Checked = false;
            }

            // Values 0 through 5 check the matching item. Any other value, such as -1 for a mixed
            // selection, leaves all items unchecked.
            switch (value)
            {
                case 0: this.fileListContext_Favarite_None.Checked = true; break;
                case 1: this.fileListContext_Favarite_1.Checked = true; break;
                case 2: this.fileListContext_Favarite_2.Checked = true; break;
                case 3: this.fileListContext_Favarite_3.Checked = true; break;
                case 4: this.fileListContext_Favarite_4.Checked = true; break;
                case 5: this.fileListContext_Favarite_5.Checked = true; break;
            }
        }
    }
}
