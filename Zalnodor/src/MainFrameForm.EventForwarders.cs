/*
 * Part of the main window: it builds signed album-search URLs for a regional web service,
 * registers a LASSO init callback in the shared _PartialInitializer list, rebuilds the album list
 * box, and hooks child-control events to thin forwarders. Most forwarders pass their arguments
 * straight on to a matching *_EventHandler method, and mouse variants drop any button other than
 * left. RefreshAlbumList reads _songSnapshot and writes back into _songFilterParams, re-running
 * the snapshot whenever the album selection changes. Drag feedback is a three-step sequence:
 * BeginDragImage fills _dragImage and starts the drag image,
 * EachViewQueryContinueDrag_EventHandler moves it, and EndDragImage ends it. The
 * *_SetupChildControlEvent methods must run before the child controls raise events, or the
 * forwarders never fire.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Zalnodor.Controls;
using Zalnodor.Music;
using Zalnodor.Music.Database;
using Zalnodor.Music.Player;
using Zalnodor.Music.Types;
using Zalnodor.AppControls;
using Zalnodor.Utility;
using Zalnodor.Common;

namespace Zalnodor
{
    /// <summary>
    /// メインフレームのフォームクラス
    /// </summary>
    public partial class MainFrameForm : Form, IMessageFilter
    {
        /// <summary>パーシャルクラスを初期化するデリゲート。</summary>
        internal static List<SubDelegate<MainFrameForm>> _PartialInitializer = new List<SubDelegate<MainFrameForm>>();

        /// <summary>
        /// Amazon 関連の定数定義
        /// </summary>
        private class AmazonConst
        {
            #region constants
            /// <summary>
            /// 購読ID
            /// </summary>
            public const string SubscriptionId = "YOUR_AWS_ACCESS_KEY_ID";
            /// <summary>
            /// 秘密鍵
            /// </summary>
            public const string SecretAccessKey = "YOUR_AWS_SECRET_ACCESS_KEY";

            /// <summary>
            /// サービス
            /// </summary>
            public const string Service = "AWSECommerceService";
            /// <summary>
            /// バージョン
            /// </summary>
            public const string Version = "2009-03-31";
            /// <summary>
            /// アクション
            /// </summary>
            public const string Operation = "ItemSearch";
            /// <summary>
            /// コンテンツタイプ
            /// </summary>
            public const string ContentType = "text/xml";
            /// <summary>
            /// サーチインデックス
            /// </summary>
            public const string SearchIndex = "Music";
            /// <summary>
            /// インフォメーションタイプ
            /// </summary>
            public const string ResponseGroup = "Images,Small";
            /// <summary>
            /// 名前空間
            /// </summary>
            public const string NamespaceURI = "http://webservices.amazon.com/AWSECommerceService/2009-03-31";
            #endregion

            /// <summary>
            /// 国によって変わる上記の AWS アクセスサーバー URL
            /// </summary>
            public static string URL
            {
                get
                {
                    // Chooses the endpoint from the two-letter code of the current Windows region.
                    // Five codes have their own regional host; any other code, such as "US" or
                    // "AU", falls through to the default host.
                    switch (RegionInfo.CurrentRegion.TwoLetterISORegionName)
                    {
                        case "GB":
                            return "http://ecs.amazonaws.co.uk/onca/xml";
                        case "DE":
                            return "http://ecs.amazonaws.de/onca/xml";
                        case "JP":
                            return "http://ecs.amazonaws.jp/onca/xml";
                        case "FR":
                            return "http://ecs.amazonaws.fr/onca/xml";
                        case "CA":
                            return "http://ecs.amazonaws.ca/onca/xml";
                        default:
                            return "http://ecs.amazonaws.com/onca/xml";
                    }
                }
            }

            /// <summary>
            /// Amazon の検索 URL を作成する
            /// </summary>
            /// <param name="artist">artist</param>
            /// <param name="album">album</param>
            /// <returns>URL</returns>
            public static string MakeSearchURL(string artist, string album)
            {
                // Builds the query by appending parameters in a fixed order to the regional URL
                // from the URL property. The finished string and both credential constants are
                // then handed to AmazonAppendSignature.
                using (StringWriter w = new StringWriter())
                {
                    w.Write(URL);

                    // Every value, constants included, goes through AmazonUrlEncode before it is
                    // written. The first parameter starts with '?' and every later one starts with
                    // '&'.
                    w.Write("?Service={0}", AmazonUrlEncode(Service));
                    w.Write("&Version={0}", AmazonUrlEncode(Version));
                    w.Write("&Operation={0}", AmazonUrlEncode(Operation));
                    w.Write("&ContentType={0}", AmazonUrlEncode(ContentType));
                    w.Write("&AWSAccessKeyId={0}", AmazonUrlEncode(SubscriptionId));
                    w.Write("&SearchIndex={0}", AmazonUrlEncode(SearchIndex));
                    // Artist and album are optional, and a null or empty value leaves its
                    // parameter out entirely. For example, an empty artist with album "X" adds
                    // only the Title parameter, and with both empty the query searches the index
                    // with no artist or title term.
                    if (!string.IsNullOrEmpty(artist))
                    {
                        w.Write("&Artist={0}", AmazonUrlEncode(artist));
                    }
                    if (!string.IsNullOrEmpty(album))
                    {
                        w.Write("&Title={0}", AmazonUrlEncode(album));
                    }
                    w.Write("&ResponseGroup={0}", AmazonUrlEncode(ResponseGroup));
                    // The timestamp is taken from DateTime.UtcNow at call time, so two calls with
                    // the same artist and album still produce different URLs.
                    w.Write("&Timestamp={0}", AmazonUrlEncode(StringFunctions.FormatISO8601DateTime(DateTime.UtcNow)));

                    w.Flush();

                    // The returned string is whatever AmazonAppendSignature produces from the
                    // unsigned URL and the two credentials, not the StringWriter text itself.
                    return AmazonAppendSignature(w.ToString(), SubscriptionId, SecretAccessKey);
                } // using StringWriter
            } // MakeSearchURL()
        }// AmazonConst

        /// <summary>LASSO 関連の定数定義</summary>
        internal static class LassoConst
        {
            /// <summary>LASSO サーバーアドレス</summary>
            public const string Server = "http://dmr.allmusic.com";

            /// <summary>秘密鍵</summary>
            public static readonly string SAK;

            /// <summary>静的コンストラクタ</summary>
            static LassoConst()
            {
                // 秘密鍵を乱数で並べ替えて作る
                char[] sak_key = "YOUR_LASSO_SECRET_KEY".ToCharArray();

                // Rearranges the characters in place by swapping each position with a random
                // position, which may be the same one. The generator is seeded with the array
                // length, so a string of a given length is always permuted the same way on every
                // run and in every process.
                int length = sak_key.Length;
                Random rand = new System.Random(length);
                for (int i = 0; i < length; i++)
                {
                    // n is drawn from 0 to length - 1, so it is always a valid index.
                    int n = rand.Next(length);

                    char c = sak_key[i];
                    sak_key[i] = sak_key[n];
                    sak_key[n] = c;
                }
                // SAK is assigned only here, and the static constructor runs once before
                // LassoConst is first used, so every reader sees the same permuted value.
                SAK = new string(sak_key);
            }
        }

        /// <summary>
        /// LassoInit 部分クラス初期化クラス
        /// </summary>
        /// <seealso cref="MainFrameForm.InitializeMainFrame()"/>
        private class LassoInit
        {
            /// <summary>
            /// コンストラクタ
            /// </summary>
            public LassoInit()
            {
                // Each LassoInit instance appends another delegate to the static
                // _PartialInitializer list. Creating two instances would register form_constructor
                // twice, and lassoInit would then run twice for each form that runs the list.
                _PartialInitializer.Add(form_constructor);
            }

            /// <summary>
            /// フォーム初期化
            /// </summary>
            /// <param name="f">MainFrameForm</param>
            /// <seealso cref="MainFrameForm.InitializeMainFrame()"/>
            private static void form_constructor(MainFrameForm f)
            {
                // Adapts the static delegate signature that _PartialInitializer expects to the
                // form's instance method lassoInit.
                f.lassoInit();
            }
        }


        /// <summary>
        /// Toc と AlbumID と MediaNum を纏めた構造体
        /// </summary>
        /// <seealso cref="MainFrameForm.startBackgroundAnalysis(List&lt;FileListData&gt;)"/>
        private class TocAlbumMedia
        {
            /// <summary>toc</summary>
            public string Toc;
            /// <summary>album_id</summary>
            public string AlbumID;
            /// <summary>media_num</summary>
            public int MediaNum;
            /// <summary>コンストラクタ</summary>
            /// <param name="toc">toc</param>
            /// <param name="albumID">album_id</param>
            /// <param name="mediaNum">media_num</param>
            public TocAlbumMedia(string toc, string albumID, int mediaNum)
            {
                // The constructor only copies its three arguments and performs no validation, so
                // null strings and any media number are accepted as given.
                Toc = toc;
                AlbumID = albumID;
                MediaNum = mediaNum;
            }
        }

        /// <summary>
        /// LookupAlbumForm 表示用
        /// </summary>
        /// <seealso cref="MainFrameForm.contextMenu_ArtistAlbum_Property_Click(Object, EventArgs)"/>
        private partial class LookupAlbumDisplayItem
        {
            /// <summary>
            /// get/set toc
            /// </summary>
            public List<string> Tocs;
            /// <summary>
            /// get/set title (表示アルバム名)
            /// </summary>
            public string Title;
            /// <summary>
            /// get/set group_id
            /// </summary>
            public string AlbumID;
        }

        /// <summary>
        /// アルバムリストを更新する
        /// </summary>
        /// <param name="isReset">選択状態をリセットする場合は true</param>
        /// <returns>常に false</returns>
        private bool RefreshAlbumList(bool isReset)
        {
            // hasItem is never changed after this point, which is why the method's result is
            // fixed.
            bool hasItem = false;

            System.Collections.Generic.IList<string> albumNames
                = _songSnapshot.AlbumNames;
            // -1 means the list was empty before the refresh, so there is no top row to restore.
            int currentTopIndex = -1;
            string currentTopAlbumName = string.Empty;
            System.Collections.Generic.Dictionary<string, string> savedAlbumNames
                = new System.Collections.Generic.Dictionary<string, string>();
            // On reset, no album names are saved, so the rebuild below selects nothing and leaves
            // _songFilterParams untouched.
            if (isReset)
            {
                if (filelist.AlbumListBox.Items.Count > 0)
                {
                    currentTopIndex = 0;
                    currentTopAlbumName = ((IxdavoMultiSelectableListBoxItemData)filelist.AlbumListBox.Items[currentTopIndex]).Text;
                }
            }
            else
            {
                if (filelist.AlbumListBox.Items.Count > 0)
                {
                    // Without a reset, the scroll position is remembered so the same top row can
                    // be shown again after the list is rebuilt.
                    currentTopIndex = filelist.AlbumListBox.TopIndex;
                    currentTopAlbumName = ((IxdavoMultiSelectableListBoxItemData)filelist.AlbumListBox.Items[currentTopIndex]).Text;
                }
                // Saved names are keyed by their upper-case form, so matching against the new
                // names is case-insensitive. For example, a saved "abbey road" re-selects a listed
                // "Abbey Road". Two saved names that differ only in case would produce the same
                // key, and Add throws on a duplicate key.
                foreach (string savedAlbumName in _songFilterParams.AlbumNames)
                {
                    savedAlbumNames.Add(savedAlbumName.ToUpper(), savedAlbumName);
                }
                // When the filter holds no album names, the current on-screen selection is used as
                // the fallback source for what to re-select.
                if (savedAlbumNames.Count == 0)
                {
                    foreach (IxdavoMultiSelectableListBoxItemData albumItemData in filelist.AlbumListBox.SelectedItems)
                    {
                        savedAlbumNames.Add(albumItemData.Text.ToUpper(), albumItemData.Text);
                    }
                }
            }

            // Updates are batched and selection notifications are turned off while items are
            // cleared and re-added. Without this, each SelectedIndices.Add below would raise the
            // list box's selection event part-way through the rebuild.
            filelist.AlbumListBox.BeginUpdate();
            filelist.AlbumListBox.AllowSelectedEventNotify = false;
            filelist.AlbumListBox.ClearItems();

            int selectedIndex = 0;
            bool selected = false;

            IxdavoMultiSelectableListBoxItemData item;
            ListBoxAMGRequestState amgRequestState = ListBoxAMGRequestState.None;
            // Indexing this dictionary assumes GetAlbumLookupState returns an entry for every
            // album name. A missing name throws KeyNotFoundException inside the update block.
            System.Collections.Generic.Dictionary<string, ListBoxAMGRequestState>
                albumNameAmgState = GetAlbumLookupState(albumNames);
            foreach (string albumName in albumNames)
            {
                amgRequestState = albumNameAmgState[albumName];
                // The lookup state is stored in the item as its int value, next to the album name
                // shown in the list.
                item = new IxdavoMultiSelectableListBoxItemData(albumName, (int)amgRequestState);
                selectedIndex = filelist.AlbumListBox.Items.Add(item);
                if (savedAlbumNames.ContainsKey(albumName.ToUpper()))
                {
                    filelist.AlbumListBox.SelectedIndices.Add(selectedIndex);
                    selected = true;
                }
            }

            // Saved names existed but none of them is still in the snapshot, for example because
            // the selected album was deleted. The album filter is then dropped and the snapshot is
            // re-run, so the song list is no longer narrowed by albums that no longer exist.
            if ((savedAlbumNames.Count != 0) && (!selected))
            {
                filelist.AlbumListBox.SelectedIndices.Clear();

                _songFilterParams.AlbumNames.Clear();
                _songSnapshot.Refresh(_songFilterParams);

            }
            else if (selected)
            {
                int count = filelist.AlbumListBox.SelectedItems.Count;
                string[] selectedAlbumNames = new string[count];
                for (int i = 0; i < count; i++)
                {
                    selectedAlbumNames[i] = ((IxdavoMultiSelectableListBoxItemData)filelist.AlbumListBox.SelectedItems[i]).Text;
                }
                // The old top index is restored only while it is still below the new item count.
                // If the list shrank below that row, the scroll position is left as the rebuild
                // left it.
                if (filelist.AlbumListBox.Items.Count > currentTopIndex)
                {
                    filelist.AlbumListBox.TopIndex = currentTopIndex;
                }
                _songFilterParams.AlbumNames.Clear();
                _songFilterParams.AlbumNames.AddRange(selectedAlbumNames);
                _songSnapshot.Refresh(_songFilterParams);
            }

            // Notifications are re-enabled before EndUpdate. This pairs every BeginUpdate/false
            // above with its matching call on every path through the method.
            filelist.AlbumListBox.AllowSelectedEventNotify = true;
            filelist.AlbumListBox.EndUpdate();

            // Runs after the album filter has been settled, so it sees the final selection state.
            UpdateIsAllArtistAlbumSelected();
            return hasItem;
        }

        /// <summary>ヘッダー クリックイベントハンドラ [ データベース ] </summary>
        /// <remarks>ヘッダー領域をクリックした場合、表示されている項目を全て選択する</remarks>
        /// <param name="sender">送出元オブジェクト</param>
        /// <param name="e">event arguments</param>
        private void headerStrip_Click(object sender, EventArgs e)
        {
            // Equals is used to tell which header raised the shared Click, because all three
            // headers are wired to this one handler in filelist_SetupChildControlEvent.
            if (sender.Equals(filelist.AlbumHeader))
            {
                // Focus is moved to the list before SelectAll, so the selection is made in the
                // focused control.
                filelist.AlbumListBox.Select();
                filelist.AlbumListBox.SelectAll();
            }
            else if (sender.Equals(filelist.ArtistHeader))
            {
                filelist.ArtistListBox.Select();
                filelist.ArtistListBox.SelectAll();
            }
            else if (sender.Equals(filelist.DataGridHeader))
            {
                filelist.DataGridView.Select();
                // Row 0 exists only when the grid has rows, so the scroll reset is skipped on an
                // empty grid. The grid has no select-all step here; clicking its header only
                // focuses the grid and scrolls it to the top.
                if (filelist.DataGridView.Rows.Count != 0)
                {
                    filelist.DataGridView.FirstDisplayedScrollingRowIndex = 0;
                }
            }
        }

        private void EachViewQueryContinueDrag(object sender, System.Windows.Forms.QueryContinueDragEventArgs e)
        {
            EachViewQueryContinueDrag_EventHandler(sender, e);
        }


        private void Playback_DoubleClick(object sender, EventArgs e)
        {
            Playback_DoubleClick_EventHandler(sender, e);
        }


        private void fileListContext_Favarite_Click(object sender, EventArgs e)
        {
            FileListContext_Favarite_Click_EventHandler(sender, e);
        }

        private void syncExcuteButton_Click(object sender, EventArgs e)
        {
            SyncExcuteButton_Click_EventHandler(sender, e);
        }


        /// <summary>
        /// Hooked to MouseUp in playerPanel_SetupChildControlEvent, so the action fires on release.
        /// A right-button or middle-button release does nothing.
        /// </summary>
        private void playerPanel_ButtonForward_MouseClick(object sender, MouseEventArgs e)
        {
            // 左ボタンしか実行してはならない
            if (e.Button == MouseButtons.Left) this.playerPanel_ButtonForward_Click(sender, e);
        }

        private void playerPanel_ButtonForward_Click(object sender, EventArgs e)
        {
            PlayerPanel_ButtonForward_Click_EventHandler(sender, e);
        }

        /// <summary>
        /// Wired to MouseUp the same way as the forward button, and only a left-button release
        /// reaches the backward handler.
        /// </summary>
        private void playerPanel_ButtonBackward_MouseClick(object sender, MouseEventArgs e)
        {
            // 左ボタンしか実行してはならない
            if (e.Button == MouseButtons.Left) this.playerPanel_ButtonBackward_Click(sender, e);
        }

        private void playerPanel_ButtonBackward_Click(object sender, EventArgs e)
        {
            PlayerPanel_ButtonBackward_Click_EventHandler(sender, e);
        }

        /// <summary>
        /// Subscribed to the play/pause button's MouseUp. It lets only the left button through to
        /// the handler, which also receives the MouseEventArgs.
        /// </summary>
        private void PlayerPanel_buttonPlayPause_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left) this.playerPanel_ButtonPlayPause_MouseUp(sender, e);
        }

        private void playerPanel_ButtonPlayPause_MouseUp(object sender, MouseEventArgs e)
        {
            PlayerPanel_ButtonPlayPause_MouseUp_EventHandler(sender, e);
        }

        /// <summary>
        /// 検索リストボックスマウスダウンイベントハンドラ.
        /// </summary>
        /// 
        /// <param name="sender">送出元オブジェクト</param>
        /// <param name="e">マウスイベントアーギュメント</param>
        private void searchBar_SelectItemList_MouseDown(object sender, MouseEventArgs e)
        {
            // 左ボタンの押下以外は動作させない
            if (e.Button != MouseButtons.Left)
            {
                return;
            }

            SearchBar_SelectItemList_MouseDown_EventHandler(sender, e);
        }

        private void searchBar_SearchText_TextChanged(object sender, EventArgs e)
        {
            SearchBar_SearchText_TextChanged_EventHandler(sender, e);
        }


        /// <summary>
        /// Wired to MouseUp, and only a left-button release shows the song. buttonShowSong_Click
        /// can also be called directly with plain EventArgs.
        /// </summary>
        private void playerPanel_ButtonShowSong_MouseClick(object sender, MouseEventArgs e)
        {
            // 左ボタンしか実行してはならない
            if (e.Button == MouseButtons.Left) this.buttonShowSong_Click(sender, e);
        }

        /// <summary>曲表示ボタンクリックハンドラ [ プレイヤー ]</summary>
        /// 
        /// <param name="sender">送出元のオブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void buttonShowSong_Click(object sender, EventArgs e)
        {
            BbuttonShowSong_Click_EventHandler(sender, e);
        }

        private void playerPanel_Volume_OnVolumeChanged(object sender, Zalnodor.Controls.VolumeChangedEvent volumeChanged)
        {
            PlayerPanel_Volume_OnVolumeChanged_EventHandler(sender, volumeChanged);
        }

        private void playerPanel_Volume_MuteChanged(object sender, VolumeMuteEventArgs e)
        {
            PlayerPanel_Volume_MuteChanged_EventHandler(sender, e);
        }

        private void playerPanel_TimeBar_OnChangedClimaxPlaybackTime(object sender, ChangedClimaxPlaybackTimeEventArgs e)
        {
            PlayerPanel_TimeBar_OnChangedClimaxPlaybackTime_EventHandler(sender, e);
        }

        private void playerPanel_TimeBar_OnClimaxArrowButtonHovered(object sender, ClimaxPositionGaugeHoverEventArgs e)
        {
            PlayerPanel_TimeBar_OnClimaxArrowButtonHovered_EventHandler(sender, e);
        }

        private void playerPanel_TimeBar_OnChangedClimaxTime(object sender, Zalnodor.Controls.ChangedClimaxTimeEventArgs e)
        {
            PlayerPanel_TimeBar_OnChangedClimaxTime_EventHandler(sender, e);
        }

        private void playerPanel_TimeBar_OnDragTimeBarChanged(object sender, Zalnodor.Controls.DragTimeBarEventArgs e)
        {
            PlayerPanel_TimeBar_OnDragTimeBarChanged_EventHandler(sender, e);
        }

        private void playerPanel_AlbumArt_DragDrop(object sender, DragEventArgs e)
        {
            PlayerPanel_AlbumArt_DragDrop_EventHandler(sender, e);
        }

        private void playerPanel_AlbumArt_DragEnter(object sender, DragEventArgs e)
        {
            PlayerPanel_AlbumArt_DragEnter_EventHandler(sender, e);
        }

        private void playerPanel_AlbumArt_AlbumArtChange(object sender, EventArgs e)
        {
            PlayerPanel_AlbumArt__AlbumArtChange_EventHandler(sender, e);
        }

        private void playerPanel_ButtonZapPlaybackChange_CheckedChange(object sender, EventArgs e)
        {
            playerPanel_ButtonZapPlaybackChange_CheckedChange_EventHandler(sender, e);
        }

        /// <summary>
        /// 検索文字列削除クリックイベントハンドラ 
        /// </summary>
        /// 
        /// <param name="sender">送出元オブジェクト</param>
        /// <param name="e">イベントアーギュメント</param>
        private void searchBar_DeleteButton_Click(object sender, EventArgs e)
        {
            SearchBar_DeleteButton_Click_EventHandler(sender, e);
        }

        private void fileListDataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            FileListDataGridView_CellDoubleClick_EventHandler(sender, e);
        }

        private void fileListDataGridView_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            FileListDataGridView_CellMouseDown_EventHandler(sender, e);
        }

        private void fileListDataGridView_DragOver(object sender, DragEventArgs e)
        {
            FileListDataGridView_DragOver_EventHandler(sender, e);
        }

        private void fileListDataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            FileListDataGridView_CellFormatting_EventHandler(sender, e);
        }

        private void fileListDataGridView_DragEnter(object sender, DragEventArgs e)
        {
            FileListDataGridView_DragEnter_EventHandler(sender, e);
        }

        private void fileListDataGridView_KeyDown(object sender, KeyEventArgs e)
        {
            FileListDataGridView_KeyDown_EventHadler(sender, e);
        }

        private void fileListDataGridView_OnColumnSorted(object sender, EventArgs e)
        {
            FileListDataGridView_OnColumnSorted_EventHandler(sender, e);
        }

        private void fileListDataGridView_SelectionChanged(object sender, EventArgs e)
        {
            FileListDataGridView_SelectionChanged_EventHandler(sender, e);
        }

        private void fileListDataGridView_DragDrop(object sender, DragEventArgs e)
        {
            FileListDataGridView_DragDrop_EventHandler(sender, e);
        }

        /// <summary>
        /// バックアナライズ 開始・再開ボタンクリックイベントハンドラ
        /// </summary>
        /// <param name="sender">送出元オブジェクト</param>
        /// <param name="e">event arguments</param>
        private void buttonLassoBackAnalysis_Click(object sender, EventArgs e)
        {
            ButtonLassoBackAnalysis_Click_EventHandler(sender, e);
        }

        /// <summary>
        /// バックアナライズ 開始・再開ボタンクリックイベントハンドラ 
        /// <para>左クリック以外では実行しない</para>
        /// </summary>
        /// <param name="sender">送出元オブジェクト</param>
        /// <param name="e">マウスイベントアーギュメント</param>
        private void buttonLassoBackAnalysis_MouseClick(object sender, MouseEventArgs e)
        {
            // 左ボタンしか実行してはならない
            if (e.Button == MouseButtons.Left)
            {
                this.buttonLassoBackAnalysis_Click(sender, e);
            }
        }

        /// <summary>解析情報表示 メニューバー ポップアップ</summary>
        private void contextMenu_ArtistAlbum_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ContextMenu_ArtistAlbum_Opening_EventHandler(sender, e);
        }

        /// <summary>
        /// 解析情報表示 メニューバー プロパティクリックイベントハンドラ
        /// </summary>
        /// <param name="sender">送出元オブジェクト</param>
        /// <param name="e">メニュークリックイベントアーギュメント</param>
        private void contextMenu_ArtistAlbum_Property_Click(object sender, EventArgs e)
        {
            ContextMenu_ArtistAlbum_Property_Click_EventHandler(sender, e);
        }

        private void contextMenu_ArtistAlbum_LookupSong_Click(object sender, EventArgs e)
        {
            contextMenu_ArtistAlbum_LookupSong_Click_EventHandler(sender, e);
        }


        /// <summary>
        /// Enables the analysis button only while there is at least one song left to analyse. The
        /// table is read while _dbMaster is locked, and the lock is released by the using block
        /// before the UI is touched.
        /// </summary>
        private void UpdateLassoBackAnalysisButtonEnebled()
        {
            bool enabled = false;

            using (_dbMaster.Lock())
            {
                DataTable table = _MasterDatabaseAccessor2.GetTable(_dbMaster, "T_SONG_MASTER");

                // A row counts as pending when _AMG_TRK_STS is 0 and its encoding is one of the
                // five listed types. For example, a library whose only status-0 row has any other
                // encoding leaves the button disabled.
                DataRow[] rows = table.Select("_AMG_TRK_STS = 0 and (ENC_TYPE='mp3' or ENC_TYPE='m4a' or ENC_TYPE='wma' or ENC_TYPE='flac' or ENC_TYPE='wav')");

                enabled = (0 < rows.Length);
            }
            // Enabled is assigned only when the value actually changes, so a repeated call with
            // the same result does not set the property again.
            if (filelist.ButtonLassoBackAnalysis.Enabled != enabled)
            {
                filelist.ButtonLassoBackAnalysis.Enabled = enabled;
            }
        }

        /// <summary>
        /// バックグランド解析設定ボタンマウスクリックイベントハンドラ
        /// </summary>
        private void buttonBackgroundAnalysisSetting_MouseClick(object sender, MouseEventArgs e)
        {
            ButtonBackgroundAnalysisSetting_MouseClick_EventHandler(sender, e);
        }

        /// <summary>バックグラウンド解析設定ポップアップ クリックイベントハンドラ</summary>
        /// <param name="sender">送出元オブジェクト</param>
        /// <param name="e">メニュークリックイベントアーギュメント</param>
        private void contextMenu_BackAnalysisSetting_Click(object sender, EventArgs e)
        {
            ContextMenu_BackAnalysisSetting_Click(sender, e);
        }

        private static bool _visibleContextMenuSearchType = false;

        /// <summary>選択した対象機がRegisterdProductに指定された文字列か判定する</summary>
        /// <param name="target">判定対象の機種</param>
        /// <returns>指定された対象機であれば、true</returns>
        private bool IsRegisterdProduct(ITargetDevice target)
        {
            // The product string comes from the target's extended info.
            TargetExtendInfo extInfo = TargetExtendInfo.GetTargetExtendInfo(target);
            string regProduct = extInfo.RegisterdProduct;
            //　指定がない場合はKME3を指定
            if (String.IsNullOrEmpty(regProduct))
            {
                // A target with no registered product is treated as if it carried this default
                // string before the comparison.
                regProduct = "SOLBETOR3";
            }
            // The comparison uses ordinal string equality, so it is case-sensitive and exact.
            return (regProduct == C_RegisterdProductForDevice);
        }

        /// <summary>
        /// Each search-condition menu item passes its own SearchType. The Favorite item alone maps
        /// to Rating and passes true as the last argument; the other six pass false.
        /// </summary>
        private void searchBar_Condition_All_Click(object sender, EventArgs e)
        {
            UpdateSearchBySearchText(sender, Zalnodor.Common.SearchType.All, false);
        }
        private void searchBar_Condition_Title_Click(object sender, EventArgs e)
        {
            UpdateSearchBySearchText(sender, Zalnodor.Common.SearchType.Title, false);
        }
        private void searchBar_Condition_Artist_Click(object sender, EventArgs e)
        {
            UpdateSearchBySearchText(sender, Zalnodor.Common.SearchType.Artist, false);
        }
        private void searchBar_Condition_Album_Click(object sender, EventArgs e)
        {
            UpdateSearchBySearchText(sender, Zalnodor.Common.SearchType.Album, false);
        }
        private void searchBar_Condition_Genre_Click(object sender, EventArgs e)
        {
            UpdateSearchBySearchText(sender, Zalnodor.Common.SearchType.Genre, false);
        }
        private void searchBar_Condition_Year_Click(object sender, EventArgs e)
        {
            UpdateSearchBySearchText(sender, Zalnodor.Common.SearchType.Year, false);
        }
        private void searchBar_Condition_Favorite_Click(object sender, EventArgs e)
        {
            UpdateSearchBySearchText(sender, Zalnodor.Common.SearchType.Rating, true);
        }

        /// <summary>子コントロールのイベント設定 [プレイヤー]</summary>
        /// <param name="sender">送出元オブジェクト</param>
        /// <param name="e">イベントアーギュメント</param>
        private void playerPanel_SetupChildControlEvent(object sender, EventArgs e)
        {
            // Each call adds another subscription, so running this method twice would make every
            // listed handler fire twice. The three transport buttons and the show-song button are
            // hooked on MouseUp so that their forwarders can filter by mouse button.
            this.playerPanel.ButtonBackward.MouseUp += new MouseEventHandler(this.playerPanel_ButtonBackward_MouseClick);
            this.playerPanel.ButtonPlayPause.MouseUp += new MouseEventHandler(this.PlayerPanel_buttonPlayPause_MouseClick);
            this.playerPanel.ButtonForward.MouseUp += new MouseEventHandler(this.playerPanel_ButtonForward_MouseClick);
            this.playerPanel.ButtonZapPlaybackChange.CheckedChange += new Zalnodor.Controls.IxdavoImageButton.CheckedChangeEventHandler(this.playerPanel_ButtonZapPlaybackChange_CheckedChange);
            this.playerPanel.ButtonShowSong.MouseUp += new MouseEventHandler(this.playerPanel_ButtonShowSong_MouseClick);
            this.playerPanel.Volume.MuteChanged += new Zalnodor.Controls.IxdavoVolume.VolumeMuteChangedEventhandler(playerPanel_Volume_MuteChanged);
            this.playerPanel.Volume.OnVolumeChanged += new IxdavoVolume.VolumeChangedEventHandler(playerPanel_Volume_OnVolumeChanged);
        }

        private void filelist_SetupChildControlEvent(object sender, EventArgs e)
        {
            // Both list headers and the grid header share headerStrip_Click, both list boxes share
            // the double-click and drag forwarders, and every grid event goes to its own
            // forwarder. Like the other setup methods, calling it again adds duplicate
            // subscriptions.
            this.filelist.ArtistHeader.Click += new EventHandler(headerStrip_Click);
            this.filelist.AlbumHeader.Click += new EventHandler(headerStrip_Click);
            this.filelist.ArtistListBox.DoubleClick += new EventHandler(Playback_DoubleClick);
            this.filelist.ArtistListBox.QueryContinueDrag += new System.Windows.Forms.QueryContinueDragEventHandler(this.EachViewQueryContinueDrag);
            this.filelist.AlbumListBox.DoubleClick += new EventHandler(Playback_DoubleClick);
            this.filelist.AlbumListBox.QueryContinueDrag += new System.Windows.Forms.QueryContinueDragEventHandler(this.EachViewQueryContinueDrag);
            this.filelist.DataGridHeader.Click += new EventHandler(headerStrip_Click);
            this.filelist.DataGridView.CellDoubleClick += new DataGridViewCellEventHandler(fileListDataGridView_CellDoubleClick);
            this.filelist.DataGridView.CellFormatting += new DataGridViewCellFormattingEventHandler(fileListDataGridView_CellFormatting);
            this.filelist.DataGridView.CellMouseDown += new DataGridViewCellMouseEventHandler(fileListDataGridView_CellMouseDown);
            this.filelist.DataGridView.DragDrop += new DragEventHandler(fileListDataGridView_DragDrop);
            this.filelist.DataGridView.DragEnter += new DragEventHandler(fileListDataGridView_DragEnter);
            this.filelist.DataGridView.DragOver += new DragEventHandler(fileListDataGridView_DragOver);
            this.filelist.DataGridView.KeyDown += new KeyEventHandler(fileListDataGridView_KeyDown);
            this.filelist.DataGridView.OnColumnSorted += new IxdavoDataGridView.ColumnSortedEventHandler(fileListDataGridView_OnColumnSorted);
            this.filelist.DataGridView.SelectionChanged += new EventHandler(fileListDataGridView_SelectionChanged);
            // Besides wiring events, this gives the analysis button its icon list.
            this.filelist.ButtonLassoBackAnalysis.MouseUp += new MouseEventHandler(this.buttonLassoBackAnalysis_MouseClick);
            this.filelist.ButtonLassoBackAnalysis.IconImageList = this.imgaeList_LassoBackAnalysis;
            this.filelist.ButtonBackgroundAnalysisSetting.MouseUp += new MouseEventHandler(this.buttonBackgroundAnalysisSetting_MouseClick);
        }

        private void searchPanel_SetupChildControlEvent(object sender, EventArgs e)
        {
            // Hooks the search bar's clear button, text box and item list. The item-list hook is
            // MouseDown, where only the left button is let through.
            this.searchPanel.ButtonDeleteSearchText.Click += new EventHandler(searchBar_DeleteButton_Click);
            this.searchPanel.SearchText.TextChanged += new EventHandler(searchBar_SearchText_TextChanged);
            this.searchPanel.SelectItemList.MouseDown += new MouseEventHandler(searchBar_SelectItemList_MouseDown);
        }

        private void playerView_SetupChildControlEvent(object sender, EventArgs e)
        {
            // The album-art and time-bar events of playerView are routed to forwarders whose names
            // begin with playerPanel_.
            this.playerView.AlbumArt.AlbumArtChange += new IxdavoAlbumArtPictureBox.AlbumArtChangeEventHandler(playerPanel_AlbumArt_AlbumArtChange);
            this.playerView.AlbumArt.DragDrop += new DragEventHandler(playerPanel_AlbumArt_DragDrop);
            this.playerView.AlbumArt.DragEnter += new DragEventHandler(playerPanel_AlbumArt_DragEnter);
            this.playerView.TimeBar.OnChangedClimaxPlaybackTime += new IxdavoPlayTimeBar.ChangedClimaxPlaybackTimeEventhandler(playerPanel_TimeBar_OnChangedClimaxPlaybackTime);
            this.playerView.TimeBar.OnChangedClimaxTime += new IxdavoPlayTimeBar.ChangedClimaxTimeEventhandler(playerPanel_TimeBar_OnChangedClimaxTime);
            this.playerView.TimeBar.OnClimaxArrowButtonHovered += new IxdavoPlayTimeBar.ClimaxArrowButtonHoveredEventhandler(playerPanel_TimeBar_OnClimaxArrowButtonHovered);
            this.playerView.TimeBar.OnDragTimeBarChanged += new IxdavoPlayTimeBar.DragTimeBarEventhandler(playerPanel_TimeBar_OnDragTimeBarChanged);
        }

        private void executeProcess__Exited(object sender, EventArgs e)
        {
        }

        private void contextMenu_ArtistAlbum_SlideShow_Click(object sender, EventArgs e)
        {
            // The slideshow starts only when exactly one album is selected. No selection, or two
            // or more, returns without showing anything.
            IxdavoMultiSelectableListBox listBox = filelist.AlbumListBox;

            if (listBox.SelectedIndices.Count != 1)
            {
                return;
            }

            int selectedIndex = listBox.SelectedIndex;
            // The as-cast returns null for an item of another type, and that case is skipped
            // quietly instead of throwing.
            IxdavoMultiSelectableListBoxItemData itemData = listBox.Items[selectedIndex] as IxdavoMultiSelectableListBoxItemData;
            if (itemData == null)
            {
                return;
            }
            string albumName = itemData.Text;

            // _dbMaster is cast directly to MasterDBObject3, so any other runtime type throws
            // InvalidCastException here.
            SlideshowForm.ShowDialog(this, albumName, (MasterDBObject3)_dbMaster);
        }

        private void fileListContext_SlidShow_Click(object sender, EventArgs e)
        {
            IxdavoDataGridView dataGridView = filelist.DataGridView;

            // With several rows selected, only the entry at SelectedRows[0] is used.
            if (dataGridView.SelectedRows.Count < 1)
            {
                return;
            }

            // The as-cast also gives null for a DBNull or non-string cell, and that case ends in
            // the empty check below.
            string albumName = dataGridView.SelectedRows[0].Cells["ALBUM_NAME"].Value as string;

            if (string.IsNullOrEmpty(albumName))
            {
                return;
            }

            SlideshowForm.ShowDialog(this, albumName, (MasterDBObject3)_dbMaster);
        }

        private void libraryTargetContextMenu_SlidShow_Click(object sender, EventArgs e)
        {
            uint playlistID = _selectedTargetNode.TargetID;
            string playlistName = _selectedTargetNode.Text;
            // The slideshow is shown only for a real playlist node: its ID must be non-zero, its
            // type must be Playlist, it must not be a video playlist node, and its name must be
            // non-empty. Failing any one of these returns without showing anything.
            if (playlistID == 0 || _selectedTargetNode.Type != IxdavoLibraryTargetTreeViewNodeType.Playlist || _selectedTargetNode is IxdavoLibraryTargetVideoPlaylistNode || string.IsNullOrEmpty(playlistName)) {
                return;
            }

            // This overload takes the playlist ID and name instead of an album name.
            SlideshowForm.ShowDialog(this, playlistID, playlistName, (MasterDBObject3)_dbMaster);
        }

        private void MainFrameForm_KeyDown(object sender, KeyEventArgs e)
        {
            // F5 refreshes the target tree view. Setting Handled marks the key as consumed.
            if (e.KeyCode == Keys.F5)
            {
                RefreshLibraryTargetViewForTargetDevice();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Copies the row area of a control into a bitmap and starts a drag image from it. The
        /// method returns true only when both the begin call and the enter call succeed, and any
        /// exception turns the result into false.
        /// </summary>
        private bool BeginDragImage(Control ctl, Rectangle itemRect)
        {
            bool result = false;
            try
            {
                // Rectangle is a value type, so these edits change only the local copy. The source
                // area starts 2 pixels in from the left, is shifted down by 2 pixels, and is 22
                // pixels narrower than the control.
                itemRect.X = 2;
                itemRect.Y += 2;
                itemRect.Width = ctl.Width - 22;

                // かなり無茶な処理だけど。拡大しつつ画像を作っていたので小さくさせるようにします
                itemRect.Width = Math.Min(itemRect.Width, 256);
                // Both sides are capped at 256 pixels. For example, a 300-pixel-wide control gives
                // a width of 278, which is cut to 256, while a 20-pixel row height stays 20.
                itemRect.Height = Math.Min(itemRect.Height, 256);

                // tmpBitmap is not disposed here, because it is handed to the image list below.
                Bitmap tmpBitmap = new Bitmap(itemRect.Width, itemRect.Height);
                using (Bitmap bitmap = new Bitmap(ctl.Width, ctl.Height))
                {
                    // 画像に書き出す
                    ctl.DrawToBitmap(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
                    using (Graphics g = Graphics.FromImage(tmpBitmap))
                    {
                        // Copies only the itemRect part of the full-control snapshot into
                        // tmpBitmap at its top-left corner.
                        g.DrawImage(bitmap, 0, 0, itemRect, GraphicsUnit.Pixel);
                    }
                }
                _dragImage = new ImageList();
                _dragImage.ColorDepth = ColorDepth.Depth32Bit;
                // ImageSize is set before Add so the bitmap keeps its own size. Otherwise it would
                // be scaled to the image list's default size.
                _dragImage.ImageSize = new Size(itemRect.Width, itemRect.Height);
                _dragImage.Images.Add(tmpBitmap);

                // ドラック画像の開始
                if (result = Win32.Win32API.DragHelper.ImageList_BeginDrag(_dragImage.Handle, 0, 0, 0))
                {
                    // ドラック画像の表示
                    result = Win32.Win32API.DragHelper.ImageList_DragEnter(IntPtr.Zero, MousePosition.X, MousePosition.Y);
                }
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }

        private void EndDragImage()
        {
            try
            {
                // Exceptions are swallowed so that ending a drag never throws into the drag code
                // that calls it. Invalidate repaints the form after the drag image is removed.
                Win32.Win32API.DragHelper.ImageList_EndDrag();
                this.Invalidate();
            }
            catch (Exception)
            {
            }
        }

        private void EachViewQueryContinueDrag_EventHandler(object sender, System.Windows.Forms.QueryContinueDragEventArgs e)
        {
            // The image is moved only when _dragImage holds an image, that is, after
            // BeginDragImage has filled it.
            if (_dragImage.Images.Count != 0)
            {
                Point p = MousePosition;
                Win32.Win32API.DragHelper.ImageList_DragMove(p.X, MousePosition.Y);
            }
        }

        #region
        /// <summary>
        /// Shows or hides the video area to match the file now playing. Panel2 is expanded only
        /// when a file is loaded and the checker reports it as a movie, and an empty playFileInfo
        /// always collapses it.
        /// </summary>
        private void ie(Object sender, EventArgs arg)
        {
            MusicPlayer.PlayFileInfo playFileInfo = this._musicPlayer.GetPlayFileInfo();

            IAvailableChecker checker = AvailableMap.Default["11JJN"];

            bool visiblePlayVideo = !this.splitTreeVideo.Panel2Collapsed;
            bool currentPlayVideo = !playFileInfo.IsEmpty && checker.CheckMovie(playFileInfo.FilePath);

            // Panel2Collapsed is written only when the visible state differs from the wanted one,
            // which avoids a needless relayout.
            if (visiblePlayVideo != currentPlayVideo)
            {
                this.splitTreeVideo.Panel2Collapsed = !currentPlayVideo;
            }


            // Slot 0 belongs to videoWMP and slot 1 to videoQT. A media type found in lookup turns
            // on its own slot only, so at most one video control ends up visible, and any other
            // type leaves both hidden.
            bool[] visibles = new bool[2];
            Dictionary<MusicLibraryType, int> lookup = new Dictionary<MusicLibraryType, int>()
                    {
                        {MusicLibraryType.WindowsMediaPlayer, 0},
                        {MusicLibraryType.QuickTime, 1},
                    };

            MusicLibraryType mediaType = this._musicPlayer.CheckMediaType(playFileInfo.FilePath);

            if (lookup.ContainsKey(mediaType))
            {
                visibles[lookup[mediaType]] = true;
            }

            // Each video control is null-checked on its own. A visible control is resized to fill
            // Panel2's client area.
            if (videoWMP != null)
            {
                this.videoWMP.Visible = visibles[lookup[MusicLibraryType.WindowsMediaPlayer]];
                if (this.videoWMP.Visible)
                {
                    this.videoWMP.Size = this.splitTreeVideo.Panel2.ClientSize;
                }
            }

            if (videoQT != null)
            {
                this.videoQT.Visible = visibles[lookup[MusicLibraryType.QuickTime]];
                if (this.videoQT.Visible)
                {
                    this.videoQT.Size = this.splitTreeVideo.Panel2.ClientSize;
                }
            }
        }
        #endregion

        #region メンバ

        #region その他

        /// <summary>
        /// A static field initializer runs once, when the type is first initialised. It records the
        /// managed thread ID of the thread that first uses MainFrameForm.
        /// </summary>
        private static int MainThreadID = Thread.CurrentThread.ManagedThreadId;

        #endregion
        #endregion
    }
}
