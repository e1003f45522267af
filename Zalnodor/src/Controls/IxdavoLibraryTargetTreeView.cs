/*
 * Builds and maintains a tree of one library root and device target nodes, and holds back the
 * reporting of selection changes. The library root sits first with fixed all songs and all videos
 * children, unregistered targets are inserted right after it, and registered targets are appended
 * at the end. Each registered target gets an all songs child at index 0 and an all videos child at
 * index 1, and playlists and categories hang under those. Lookups walk the root nodes by TargetID
 * or drive letter and search playlists by name, descending into child nodes. Each selection starts
 * a delayed call through _delayInvoker; until it runs, SelectedNode keeps reporting the previous
 * node, removals and Delete handling are skipped, and double clicks are queued to replay
 * afterwards. SetupControl must run first, since it stores the child node names and builds the
 * root.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using Zalnodor.Utility;

namespace Zalnodor.Controls
{
    /// <summary>
    /// ZALNODORのライブラリ・ターゲット構造のツリービューのクラスです。
    /// </summary>
    public class IxdavoLibraryTargetTreeView : IxdavoBasicTreeView
    {
        /// <summary>
        /// Delay value that OnAfterSelect hands to _delayInvoker.Invoke; the selection reaches the
        /// base class handler only after it elapses.
        /// </summary>
        private const int DELAY_INVOKE_TIME = 300;

        /// <summary>
        /// Runs the deferred select handling; cancelled by cancelInvoke and by OnDispose.
        /// </summary>
        private IDelayInvoker _delayInvoker = new DelayInvokerTimerImpl();
        /// <summary>
        /// Double click that arrived while a selection was pending; the delayed callback replays it
        /// and then clears it.
        /// </summary>
        private System.Windows.Forms.MouseEventArgs _delayMouseEventInfo = null;
        /// <summary>
        /// Last selection committed by the delayed callback or by cancelInvoke; SelectedNode
        /// returns it while a delay is pending.
        /// </summary>
        private System.Windows.Forms.TreeNode _preSelectedNode = null;
        /// <summary>
        /// Labels for the all songs and all videos nodes, stored by SetupControl and reused by
        /// AddLibraryNode, CreateAllSongsNode and CreateAllVideosNode; they are empty until
        /// SetupControl runs.
        /// </summary>
        private string _allSongsName = string.Empty;
        private string _allVideosName = string.Empty;

        /// <summary>
        /// Holds components created by InitializeComponent; disposed in Dispose(bool) only when
        /// disposing is true.
        /// </summary>
        private IContainer components;

        public IxdavoLibraryTargetTreeView()
            : base()
        {
            InitializeComponent();

            // Label editing and dropping are switched on for the whole tree; which node types
            // qualify is answered by OnIsAvailableLabelEditNode and OnIsAvailableDragNode.
            this.LabelEdit = true;
            this.AllowDrop = true;

            // Once the control is disposed, any pending delayed select callback is cancelled
            // through this handler.
            this.Disposed += new EventHandler(OnDispose);
        }

        /// <summary>
        /// Only the designer container is released here; the pending delayed call is cancelled
        /// separately by OnDispose through the Disposed event.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        #region LibraryControl初期化

        /// <summary>
        /// LibraryControlの初期化を行います。
        /// </summary>
        /// <param name="libraryName">ルートノードの名称</param>
        /// <param name="allSongsName">全曲ノードの名称</param>
        /// <param name="allVideosName">全ビデオノードの名称</param>
        public void SetupControl(string libraryName, string allSongsName, string allVideosName)
        {
            // The names are stored before AddLibraryNode because it reads them for the library
            // children, and they are reused for every target added later. Calling this again
            // clears every root node, targets included, and rebuilds the library.
            _allSongsName = allSongsName;
            _allVideosName = allVideosName;
            AddLibraryNode(libraryName);
        }

        #endregion

        #region ターゲット＆お気に入り追加・削除・変更

        /// <summary>
        /// ライブラリーノードを追加します。
        /// </summary>
        /// <param name="libraryName">ルートノードの名称</param>
        private void AddLibraryNode(string libraryName)
        {
            // The rebuild is wrapped in BeginUpdateTreeView and EndUpdateTreeView from the base
            // class; the Clear below drops every existing root node, registered and unregistered
            // targets included.
            this.BeginUpdateTreeView();
            // ライブラリーノード
            this.Nodes.Clear();
            // The library root is added first so it sits at index 0, which AddUnregistTarget
            // relies on by inserting at index 1.
            IxdavoLibraryTargetTreeNode libraryNode = new IxdavoLibraryTargetTreeNode(
                IxdavoLibraryTargetTreeViewNodeType.Library,
                libraryName,
                0,
                IxdavoLibraryTargetTreeViewNodeIconIndex.Library);
            this.Nodes.Add(libraryNode);
            // ライブラリーの全曲ノード
            IxdavoLibraryTargetTreeNode allSongsNode = new IxdavoLibraryTargetTreeNode(
                IxdavoLibraryTargetTreeViewNodeType.LibraryAllSongs,
                _allSongsName,
                0,
                IxdavoLibraryTargetTreeViewNodeIconIndex.LibraryAllSongs);
            // Child order matters: GetLibraryAllSongsNode and AddMusicCategoryNode read Nodes[0],
            // while GetLibraryAllVideosNode and AddVideoCategoryNode read Nodes[1].
            libraryNode.Nodes.Add(allSongsNode);
            // ライブラリーの全ビデオノード
            IxdavoLibraryTargetTreeNode allVideosNode = new IxdavoLibraryTargetTreeNode(
                IxdavoLibraryTargetTreeViewNodeType.LibraryAllVideos,
                _allVideosName,
                0,
                IxdavoLibraryTargetTreeViewNodeIconIndex.LibraryAllVideos);
            libraryNode.Nodes.Add(allVideosNode);
            //-----------------------------------
            libraryNode.Expand();
            // The assignment goes through the base setter, so the selection is reported only after
            // the delay started in OnAfterSelect; the root itself can't take the selection because
            // OnBeforeSelect cancels it.
            this.SelectedNode = GetLibraryAllSongsNode();
            this.EndUpdateTreeView();
        }

        /// <summary>
        /// ターゲットノードを追加します。
        /// </summary>
        /// <param name="targetName">ターゲット名称</param>
        /// <param name="targetId">ターゲットID</param>
        /// <param name="iconImage">同期できないターゲットアイコン</param>
        /// <param name="userData">ユーザーデータ</param>
        /// <returns>追加位置（0:先頭 -1:エラー）</returns>
        public int AddTargetNode(string targetName, uint targetId, Image iconImage, string driveLetter, object userData)
        {
            // The node is appended as the last root node through AddNewTarget without being
            // selected; the value returned is the index Nodes.Add reports for that new last
            // position.
            int index = AddNewTarget(targetId, targetName, iconImage, driveLetter, userData, false);
            return index;
        }

        /// <summary>
        /// 非同期ターゲットを追加する。
        /// </summary>
        /// <param name="targetName">ターゲット名</param>
        /// <param name="driveLetter">ドライブレター</param>
        /// <param name="volumeSerial">ボリュームシリアル</param>
        /// <param name="iconImage">アイコン画像</param>
        /// <returns>ターゲットを挿入したインデックス</returns>
        public int AddUnregistTarget(String targetName, string driveLetter, uint volumeSerial, Image iconImage)
        {
            int index = 1;//LibraryNode(0)の次にくるように、固定する。
            // FlashUpdateTargetUserData(0) becomes the node's user data, which TargetRegistration
            // later carries over to the registered node. volumeSerial goes in the constructor slot
            // where AddNewTarget passes the target ID, and TargetRegistration compares it against
            // TargetID.
            IxdavoLibraryTargetTreeNode newNode = new IxdavoLibraryTargetTreeNode(
                IxdavoLibraryTargetTreeViewNodeType.UnresistTarget,
                targetName, driveLetter, volumeSerial,
                new FlashUpdateTargetUserData(0),
                iconImage);
            // Each call inserts at 1, so the newest unregistered target comes first: with
            // [Library, U1], a new U2 gives [Library, U2, U1].
            this.Nodes.Insert(index, newNode);
            return index;
        }

        /// <summary>
        /// ライブラリーノードと非同期ターゲットの後ろに、非同期ターゲットを追加する。
        /// </summary>
        /// <param name="targetName">ターゲット名</param>
        /// <param name="driveLetter">ドライブレター</param>
        /// <param name="volumeSerial">ボリュームシリアル</param>
        /// <param name="userData">ユーザーデータ</param>
        /// <param name="iconImage">アイコン画像</param>
        /// <returns>ターゲットを挿入したインデックス（0:挿入しなかった）</returns>
        public int AddFlashUpdateTarget(String targetName, string driveLetter, uint volumeSerial, object userData, Image iconImage)
        {
            // index counts the leading run of Library and UnresistTarget root nodes and becomes
            // the insert position. Example: [Library, U1, U2, Target A] stops at Target A with
            // index 3, so the new node goes between U2 and Target A.
            int index = 0;
            int targetCount = this.Nodes.Count;
            IxdavoLibraryTargetTreeNode checkNode = null;
            for (int i = 0; i < targetCount; ++i)
            {
                checkNode = (IxdavoLibraryTargetTreeNode)this.Nodes[i];
                if ((checkNode.Type == IxdavoLibraryTargetTreeViewNodeType.Library) ||
                    (checkNode.Type == IxdavoLibraryTargetTreeViewNodeType.UnresistTarget))
                {
                    ++index;
                }
                else
                {
                    break;
                }
            }
            // If the first root node is neither Library nor UnresistTarget, or the tree is empty,
            // index stays 0 and nothing is inserted. The new node is also typed UnresistTarget, so
            // later calls place their nodes after it.
            if (index > 0)
            {
                IxdavoLibraryTargetTreeNode newNode = new IxdavoLibraryTargetTreeNode(
                    IxdavoLibraryTargetTreeViewNodeType.UnresistTarget,
                    targetName, driveLetter, volumeSerial, userData, iconImage);
                this.Nodes.Insert(index, newNode);
            }
            return index;
        }

        /// <summary>
        /// プレイリストノードを登録する。
        /// </summary>
        /// <param name="targetId">ターゲットID</param>
        /// <param name="playlistName">プレイリストの名称</param>
        /// <param name="iconIndex">アイコン</param>
        /// <returns>登録したインデックス</returns>
        public int AddPlaylist(uint targetId, string playlistName, IxdavoLibraryTargetTreeViewNodeIconIndex iconIndex)
        {
            // Stays -1 when no root node has this TargetID; otherwise it becomes the position
            // inside the target's all songs child.
            int index = -1;
            TreeNode target = GetTargetNode(targetId);
            if (target != null)
            {
                IxdavoLibraryTargetTreeNode newNode = new IxdavoLibraryTargetTreeNode(
                    IxdavoLibraryTargetTreeViewNodeType.Playlist, playlistName, targetId, iconIndex);
                // Playlists go under child 0 of the target, and video playlists under child 1. A
                // target without that child throws here.
                index = target.Nodes[0].Nodes.Add(newNode);
            }
            return index;
        }

        /// <summary>
        /// 動画プレイリストノードを登録する。
        /// </summary>
        /// <param name="targetId">ターゲットID</param>
        /// <param name="playlistName">プレイリストの名称</param>
        /// <param name="iconIndex">アイコン</param>
        /// <returns>登録したインデックス</returns>
        public int AddVideoPlaylist(uint targetId, string playlistName, IxdavoLibraryTargetTreeViewNodeIconIndex iconIndex)
        {
            int index = -1;
            TreeNode target = GetTargetNode(targetId);
            if (target != null)
            {
                // Video playlists use IxdavoLibraryTargetVideoPlaylistNode but the same Playlist
                // type, so IsPlaylistNodeSelected, label editing, dragging and Delete handling
                // treat them like music playlists, and GetPlaylistNode finds them through the
                // TargetAllVideos branch.
                IxdavoLibraryTargetTreeNode newNode = new IxdavoLibraryTargetVideoPlaylistNode(
                    IxdavoLibraryTargetTreeViewNodeType.Playlist, playlistName, targetId, iconIndex);
                // Child 1 is the all videos node built by AddNewTarget or ClearNodes;
                // GetTargetPlaylistNames reads only child 0, so these names are not listed there.
                index = target.Nodes[1].Nodes.Add(newNode);
            }
            return index;
        }

        /// <summary>
        /// プレイリストカテゴリーのノードを追加する.
        /// </summary>
        /// <param name="items">ライブラリーを追加する事のないようにプレイリストカテゴリーのリストが与えられる。</param>
        public void AddMusicCategoryNode(MusicCategoryList items)
        {
            // The category block goes under the library's all songs child; each call adds another
            // block, and nothing checks for an existing one with the same text.
            IxdavoLibraryTargetTreeNode libNode = GetLibraryNode();
            IxdavoLibraryTargetTreeViewNodeTag libTag = new IxdavoLibraryTargetTreeViewNodeTag(
                IxdavoLibraryTargetTreeViewNodeType.MusicCategory,
                items.ParentIconIndex,
                items.ParentCategoryID);
            IxdavoLibraryTargetTreeNode libCateNode = new IxdavoLibraryTargetTreeNode(
                IxdavoLibraryTargetTreeViewNodeType.MusicCategory,
                items.ParentText,
                0,
                items.ParentIconIndex);
            libCateNode.Tag = libTag;

            foreach (MusicCategoryItemData item in items.Items)
            {
                // The tag marks the item as DetailMusicCategory and carries the item's category
                // ID, but it takes the parent's icon index.
                IxdavoLibraryTargetTreeViewNodeTag tag = new IxdavoLibraryTargetTreeViewNodeTag(
                    IxdavoLibraryTargetTreeViewNodeType.DetailMusicCategory,
                    items.ParentIconIndex,
                    item.CategoryID);
                // The node itself is typed MusicCategory and shows the item's own icon index;
                // GetPlaylistNode and OnIsAvailableDragNode go by this node Type, not by the tag.
                IxdavoLibraryTargetTreeNode cateItemNode = new IxdavoLibraryTargetTreeNode(
                    IxdavoLibraryTargetTreeViewNodeType.MusicCategory,
                    item.Text,
                    0,
                    item.IconIndex);
                cateItemNode.Tag = tag;
                libCateNode.Nodes.Add(cateItemNode);
            }
            // Nodes[0] of the library node is its all songs child; if no Library root exists,
            // GetLibraryNode returns the last root or null, and this line then uses that node or
            // throws.
            libNode.Nodes[0].Nodes.Add(libCateNode);
        }

        /// <summary>
        /// ビデオカテゴリーのノードを追加する.
        /// </summary>
        /// <param name="items">ライブラリーを追加する事のないようにプレイリストカテゴリーのリストが与えられる。</param>
        public void AddVideoCategoryNode(MusicCategoryList items)
        {
            // Unlike AddMusicCategoryNode, items.Items is not read here: only the parent node is
            // created, under the library's all videos child at Nodes[1].
            IxdavoLibraryTargetTreeNode libNode = GetLibraryNode();
            IxdavoLibraryTargetTreeViewNodeTag libTag = new IxdavoLibraryTargetTreeViewNodeTag(
                IxdavoLibraryTargetTreeViewNodeType.VideoCategory,
                items.ParentIconIndex,
                items.ParentCategoryID);
            IxdavoLibraryTargetTreeNode libCateNode = new IxdavoLibraryTargetTreeNode(
                IxdavoLibraryTargetTreeViewNodeType.VideoCategory,
                items.ParentText,
                0,
                items.ParentIconIndex);
            libCateNode.Tag = libTag;

            libNode.Nodes[1].Nodes.Add(libCateNode);
        }


        /// <summary>
        /// ターゲットノードを削除します。
        /// </summary>
        /// <param name="targetID">ターゲットID</param>
        public void RemoveTarget(uint targetId)
        {
            // Nothing is removed while a selection delay is pending; IsWaitingUpdateDisplay
            // reports that state.
            if (_isWaitDelayExpired)
            {
                return;
            }
            IxdavoLibraryTargetTreeNode node = GetTargetNode(targetId);
            if (node != null)
            {
                node.Nodes.Clear();
                this.Nodes.Remove(node);
            }
        }
        /// <summary>
        /// 非同期ターゲットを削除する。
        /// </summary>
        /// <param name="driveLetter">ドライブレター</param>
        public bool RemoveTarget(string driveLetter)
        {
            // Returns false both while a selection delay is pending and when no unregistered
            // target has this drive letter.
            if (_isWaitDelayExpired)
            {
                return false;
            }
            int numNode = this.Nodes.Count;
            IxdavoLibraryTargetTreeNode targetNode;
            for (int i = 0; i < numNode; ++i)
            {
                targetNode = (IxdavoLibraryTargetTreeNode)this.Nodes[i];
                // Only UnresistTarget roots are considered, the drive letter is compared as an
                // exact, case-sensitive string, and only the first match is removed.
                if (targetNode.Type != IxdavoLibraryTargetTreeViewNodeType.UnresistTarget)
                {
                    continue;
                }
                if (targetNode.DriveLetter != driveLetter)
                {
                    continue;
                }
                targetNode.Nodes.Clear();
                this.Nodes.Remove(targetNode);
                return true;
            }
            return false;
        }


        /// <summary>
        /// ターゲット登録
        /// </summary>
        /// <param name="driveLetter">ドライブレター</param>
        /// <param name="volumeSerial">ボリュームシリアル</param>
        /// <param name="targetId">ターゲットID（AnyCut Manager で発行したID）</param>
        /// <param name="targetName">ターゲット名</param>
        /// <param name="iconImage">ターゲットアイコン</param>
        /// <returns>ターゲットを挿入した位置</returns>
        public int TargetRegistration(string driveLetter, uint volumeSerial, uint targetId, string targetName, Image iconImage)
        {
            // Stays -1 when no matching unregistered node is found, and the tree is then left
            // unchanged.
            int selectTargetIndex = -1;
            this.BeginUpdateTreeView();
            int numNode = this.Nodes.Count;
            IxdavoLibraryTargetTreeNode targetNode;
            IxdavoLibraryTargetTreeNode removeNode = null;
            //--------------------------------------
            //対象となる非同期ターゲットを検索する。
            //--------------------------------------
            for (int i = 0; i < numNode; ++i)
            {
                // A match needs the same drive letter, the UnresistTarget type and a TargetID
                // equal to volumeSerial. The loop does not stop at a match, so with duplicates the
                // last one is taken.
                targetNode = (IxdavoLibraryTargetTreeNode)this.Nodes[i];
                if ((targetNode.DriveLetter == driveLetter) &&
                    (targetNode.TargetID == volumeSerial) &&
                    (targetNode.Type == IxdavoLibraryTargetTreeViewNodeType.UnresistTarget))
                {
                    removeNode = targetNode;
                }
            }
            if (removeNode != null)
            {
                //--------------------------------------
                //ターゲットを登録する
                //--------------------------------------
                object userdata = removeNode.UserData;
                // The unregistered node is removed and a registered node is appended at the end
                // with the same user data, so the target moves from just after the library to the
                // bottom. The new node gets a null drive letter.
                this.Nodes.Remove(removeNode);
                // forceSelected is true, so the new node takes the selection, and that selection
                // is reported after the delay.
                selectTargetIndex = AddNewTarget(targetId, targetName, iconImage, null, userdata, true);
                // AddNewTarget has already expanded the node, so this call finds it expanded and
                // changes nothing.
                ExpandTarget(targetId, true);
            }
            this.EndUpdateTreeView();
            return selectTargetIndex;
        }

        /// <summary>
        /// 指定したドライブレターの非同期ターゲットが存在するか判定する。
        /// </summary>
        /// <param name="driveLetter">ドライブレター</param>
        /// <returns>true:非同期ターゲットが存在する</returns>
        public bool IsExistUnregistTarget(string driveLetter)
        {
            int numNode = this.Nodes.Count;
            IxdavoLibraryTargetTreeNode targetNode = null;
            for (int i = 0; i < numNode; ++i)
            {
                targetNode = (IxdavoLibraryTargetTreeNode)this.Nodes[i];
                if ((targetNode.Type == IxdavoLibraryTargetTreeViewNodeType.UnresistTarget) &&
                    (targetNode.DriveLetter == driveLetter))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// ターゲットの名前とアイコンとユーザーデータを変更する。
        /// </summary>
        /// <param name="targetId">ターゲットID</param>
        /// <param name="newTargetName">ターゲット名</param>
        /// <param name="newIconImage">ターゲットアイコン</param>
        /// <param name="newUserData">新しいユーザーデータ</param>
        /// <returns>変更したターゲットノード</returns>
        public IxdavoLibraryTargetTreeNode ChangeTargetInfo(uint targetId, string newTargetName, Image newIconImage, object newUserData)
        {
            // Returns null when no root matches; otherwise the same node comes back with the new
            // values applied.
            IxdavoLibraryTargetTreeNode resultNode = GetTargetNode(targetId);
            if ((resultNode != null) && (resultNode.TargetID == targetId))
            {
                // An empty or null name and a null icon keep the old values, but the user data is
                // always replaced, even by null.
                if (!string.IsNullOrEmpty(newTargetName))
                {
                    resultNode.Text = newTargetName;
                }
                if (newIconImage != null)
                {
                    resultNode.IconImage = newIconImage;
                }
                resultNode.UserData = newUserData;
                this.Invalidate();
            }
            return resultNode;
        }

        /// <summary>
        /// 指定したプレイリストのプレイリストタイプを変更する.
        /// </summary>
        /// <param name="targetId">ターゲットID</param>
        /// <param name="playlistName">プレイリスト名</param>
        /// <param name="iconIndex">新しいプレイリストタイプ</param>
        public void ReplacePlaylistType(uint targetId, string playlistName,
            IxdavoLibraryTargetTreeViewNodeIconIndex iconIndex)
        {
            // A missing target or name is ignored; the name search also reaches categories and
            // video playlists, since GetPlaylistNode looks there too.
            IxdavoLibraryTargetTreeNode node = GetPlaylistNode(targetId, playlistName);
            if (node != null)
            {
                node.IconIndex = (int)iconIndex;
            }
        }

        #endregion

        #region ターゲット＆お気に入り検索

        /// <summary>
        /// 選択中のノードを返します。
        /// </summary>
        /// <returns>選択中のノード</returns>
        public IxdavoLibraryTargetTreeNode GetSelectedNode()
        {
            // Reads this class's delay-aware SelectedNode, so while a selection is pending this is
            // the previously committed node; the cast throws if the selected node is not an
            // IxdavoLibraryTargetTreeNode.
            IxdavoLibraryTargetTreeNode resualt = (IxdavoLibraryTargetTreeNode)this.SelectedNode;
            return resualt;
        }

        /// <summary>
        /// 選択中のノードののタイプを返します。
        /// </summary>
        /// <returns>選択中のノードののタイプ</returns>
        public IxdavoLibraryTargetTreeViewNodeType GetSelectedNodeType()
        {
            IxdavoLibraryTargetTreeNode node = GetSelectedNode();
            if (node != null)
            {
                return node.Type;
            }
            return IxdavoLibraryTargetTreeViewNodeType.None;
        }

        /// <summary>
        /// 選択中のターゲットIDを返します。
        /// </summary>
        /// <returns>選択中のターゲットID</returns>
        public uint GetSelectedTargetID()
        {
            uint targetID = 0;
            IxdavoLibraryTargetTreeNode node = GetSelectedNode();
            if (node != null)
            {
                IxdavoLibraryTargetTreeViewNodeType type = node.Type;
                // Unregistered targets report 0, as does having no selection; for every other node
                // type, the library nodes included, the stored TargetID is returned.
                if (type != IxdavoLibraryTargetTreeViewNodeType.UnresistTarget)
                {
                    targetID = node.TargetID;
                }
            }
            return targetID;
        }
        /// <summary>
        /// 指定したプレイリストを選択状態にする。
        /// </summary>
        /// <param name="targetId">ターゲットID</param>
        /// <param name="playlistName">プレイリスト名</param>
        /// <returns>true:対象が見つかったので、選択状態になった</returns>
        public bool SelectPlaylist(uint targetId, string playlistName)
        {
            IxdavoLibraryTargetTreeNode node = GetPlaylistNode(targetId, playlistName);
            if (node != null)
            {
                // The assignment goes through the base setter, so the AfterSelect handling for
                // this node is still delayed.
                SelectedNode = node;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 指定したターゲットの全曲ノードを選択状態にする。
        /// </summary>
        /// <param name="targetId">ターゲットID</param>
        /// <returns>true:対象が見つかったので、選択状態にした</returns>
        public bool SelectTargetAllSongs(uint targetId)
        {
            TreeNode node = GetTargetNode(targetId);
            // Child 0 is the target's all songs node, as built by AddNewTarget and ClearNodes.
            if ((node != null) && (node.Nodes.Count > 0))
            {
                this.SelectedNode = node.Nodes[0];
                return true;
            }
            return false;
        }

        public bool SelectTargetAllVideos(uint targetId)
        {
            TreeNode node = GetTargetNode(targetId);
            // Child 1 is the all videos node; the count check rules out a target with fewer than
            // two children.
            if ((node != null) && (node.Nodes.Count > 1))
            {
                this.SelectedNode = node.Nodes[1];
                return true;
            }
            return false;
        }

        /// <summary>
        /// ターゲット配下にあるプレイリストノードの名称リストを返す。
        /// </summary>
        /// <param name="targetId">ターゲットID</param>
        /// <returns>プレイリストノードの名称リスト</returns>
        public List<string> GetTargetPlaylistNames(uint targetId)
        {
            List<string> resList = new List<string>();
            IxdavoLibraryTargetTreeNode node = GetTargetNode(targetId);
            if (node != null)
            {
                TreeNode songsNode = node.Nodes[0];
                int numNode = songsNode.Nodes.Count;
                IxdavoLibraryTargetTreeNode playlistNode;
                // Only direct children of the all songs node are read, so nodes under categories
                // and video playlists under child 1 are not listed.
                for (int i = 0; i < numNode; ++i)
                {
                    playlistNode = (IxdavoLibraryTargetTreeNode)songsNode.Nodes[i];
                    // Playlists added by AddPlaylist sit under the target's all songs node, so
                    // its children are checked.
                    if (playlistNode.Type == IxdavoLibraryTargetTreeViewNodeType.Playlist)
                    {
                        resList.Add(playlistNode.Text);
                    }
                }
            }
            return resList;
        }

        /// <summary>
        /// ターゲットを展開または折りたたむ。
        /// </summary>
        /// <param name="targetId">ターゲットID</param>
        /// <param name="isExpanded">true:展開する false:折りたたむ</param>
        public void ExpandTarget(uint targetId, bool isExpanded)
        {
            TreeNode node = GetTargetNode(targetId);
            if (node != null)
            {
                if (isExpanded)
                {
                    if (!node.IsExpanded)
                    {
                        node.Expand();
                    }
                }
                else
                {
                    if (node.IsExpanded)
                    {
                        node.Collapse();
                    }
                }
            }
        }


        /// <summary>
        /// ライブラリの全曲ノードが選択状態か取得する。
        /// </summary>
        /// <returns>true:ライブラリの全曲を選択している</returns>
        public bool IsLibraryAllSongsNodeSelected
        {
            get
            {
                // Uses the delay-aware selection, so right after the user picks another node this
                // still answers for the previous one until the delay ends.
                IxdavoLibraryTargetTreeNode node = GetSelectedNode();
                if ((node != null) && (node.Type == IxdavoLibraryTargetTreeViewNodeType.LibraryAllSongs))
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsPlaylistNodeSelected
        {
            get
            {
                // Also true for video playlists, because AddVideoPlaylist gives them the Playlist
                // type.
                IxdavoLibraryTargetTreeNode node = GetSelectedNode();
                if ((node != null) && (node.Type == IxdavoLibraryTargetTreeViewNodeType.Playlist))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// ターゲットノード配下のノードを削除する。
        /// 「全曲」「全ビデオ」ノードは作り直して残す。
        /// </summary>
        /// <param name="targetNode">ターゲットノード</param>
        public void ClearNodes(IxdavoLibraryTargetTreeNode targetNode)
        {
            // Rebuilding in this order keeps all songs at index 0 and all videos at index 1, which
            // AddPlaylist, AddVideoPlaylist and the Select methods index into; the labels come
            // from the names stored by SetupControl.
            targetNode.Nodes.Clear();
            IxdavoLibraryTargetTreeNode node = CreateAllSongsNode(targetNode.TargetID);
            targetNode.Nodes.Add(node);

            IxdavoLibraryTargetTreeNode videoNode = CreateAllVideosNode(targetNode.TargetID);
            targetNode.Nodes.Add(videoNode);
        }

        /// <summary>
        /// 指定したターゲットの位置を返す。
        /// </summary>
        /// <param name="targetId">ターゲットID</param>
        /// <returns>ターゲットの位置</returns>
        private int GetTargetNodeIndex(uint targetId)
        {
            int numNode = this.Nodes.Count;
            IxdavoLibraryTargetTreeNode targetNode;
            // Linear scan of root nodes only, without a Type check: the first root whose TargetID
            // equals targetId wins, and that can be an unregistered node, whose TargetID
            // TargetRegistration compares with a volume serial.
            for (int i = 0; i < numNode; i++)
            {
                targetNode = (IxdavoLibraryTargetTreeNode)this.Nodes[i];
                if (targetNode.TargetID == targetId)
                {
                    return i;
                }
            }
            return -1;
        }

        // ターゲットノードを返す
        public IxdavoLibraryTargetTreeNode GetTargetNode(uint targetId)
        {
            // An unknown ID gives null instead of an exception; the Add, Select and Change methods
            // check for that.
            int index = GetTargetNodeIndex(targetId);
            if (index < 0)
            {
                return null;
            }
            IxdavoLibraryTargetTreeNode node = (IxdavoLibraryTargetTreeNode)this.Nodes[index];
            return node;
        }

        public IxdavoLibraryTargetTreeNode GetPlaylistNode(uint targetId, string playlistName)
        {
            // A missing target gives null here, and the overload below then returns null.
            TreeNode target = GetTargetNode(targetId);
            return GetPlaylistNode(target, playlistName);
        }

        /// <summary>
        /// 指定したノード配下から、指定した名称のプレイリストノードを返す。
        /// </summary>
        /// <param name="targetNode">検索するノード</param>
        /// <param name="playlistName">プレイリスト名</param>
        /// <returns>見つかったノード（見つからない場合はnull）</returns>
        public IxdavoLibraryTargetTreeNode GetPlaylistNode(TreeNode targetNode, string playlistName)
        {
            // Depth-first search in child order with an exact, case-sensitive name match, where
            // the first hit wins. From a target node, a music playlist under all songs is found
            // before a video playlist of the same name under all videos. Each child is cast, so a
            // child of another TreeNode type throws.
            if (targetNode != null)
            {
                int numNode = targetNode.Nodes.Count;
                IxdavoLibraryTargetTreeNode playlistNode = null;
                for (int i = 0; i < numNode; ++i)
                {
                    playlistNode = (IxdavoLibraryTargetTreeNode)targetNode.Nodes[i];
                    if (playlistNode.Type == IxdavoLibraryTargetTreeViewNodeType.Playlist)
                    {
                        if (playlistNode.Text == playlistName)
                        {
                            return playlistNode;
                        }
                    }
                    else if (playlistNode.Type == IxdavoLibraryTargetTreeViewNodeType.MusicCategory)
                    {
                        // A category matches on its own text first, and only then are its children
                        // searched.
                        if (playlistNode.Text == playlistName)
                        {
                            return playlistNode;
                        }

                        if (playlistNode.Nodes.Count > 0)
                        {
                            IxdavoLibraryTargetTreeNode detailNode = GetPlaylistNode(playlistNode, playlistName);
                            if (detailNode != null)
                            {
                                return detailNode;
                            }
                        }
                    }
                    else if (playlistNode.Type == IxdavoLibraryTargetTreeViewNodeType.DetailMusicCategory)
                    {
                        // DetailMusicCategory nodes match on their text but are not searched
                        // below.
                        if (playlistNode.Text == playlistName)
                        {
                            return playlistNode;
                        }
                    }
                    else if (playlistNode.Type == IxdavoLibraryTargetTreeViewNodeType.VideoCategory)
                    {
                        // Video category nodes match on their text without descending;
                        // AddVideoCategoryNode gives them no children.
                        if (playlistNode.Text == playlistName)
                        {
                            return playlistNode;
                        }
                    }
                    else if (playlistNode.Type == IxdavoLibraryTargetTreeViewNodeType.Playlist)
                    {
                        if (playlistNode.Text == playlistName)
                        {
                            return playlistNode;
                        }
                    }
                    else if(playlistNode.Type == IxdavoLibraryTargetTreeViewNodeType.LibraryAllSongs ||
                            playlistNode.Type == IxdavoLibraryTargetTreeViewNodeType.LibraryAllVideos ||
                            playlistNode.Type == IxdavoLibraryTargetTreeViewNodeType.TargetAllSongs ||
                            playlistNode.Type == IxdavoLibraryTargetTreeViewNodeType.TargetAllVideos)
                    {
                        // The all songs and all videos nodes never match by name themselves; only
                        // their children are searched, which is how a search from a target or
                        // library node reaches its playlists and categories.
                        IxdavoLibraryTargetTreeNode detailNode = GetPlaylistNode(playlistNode, playlistName);
                        if (detailNode != null)
                        {
                            return detailNode;
                        }

                    }

                }
            }
            return null;
        }

        public IxdavoLibraryTargetTreeNode FindNode(FunctionDelegate<bool, IxdavoLibraryTargetTreeNode> f)
        {
            // Only root nodes are tested, not their children; the first one for which f returns
            // true is returned, or null if none does.
            foreach (Object o in Nodes)
            {
                IxdavoLibraryTargetTreeNode node = o as IxdavoLibraryTargetTreeNode;
                if (node != null && f(node))
                    return node;
            }
            return null;
        }

        /// <summary>
        /// 指定したプレイリストノードのプレイリストタイプを返す。
        /// </summary>
        /// <param name="targetId">ターゲットID</param>
        /// <param name="playlistName">プレイリスト名</param>
        /// <returns>プレイリストノードのプレイリストタイプ</returns>
        public IxdavoLibraryTargetTreeViewNodeIconIndex GetPlaylistType(uint targetId, string playlistName)
        {
            // Returns None when the target or a node of that name can't be found.
            IxdavoLibraryTargetTreeNode node = GetPlaylistNode(targetId, playlistName);
            if (node != null)
            {
                return node.ImageIconIndex;
            }
            return IxdavoLibraryTargetTreeViewNodeIconIndex.None;
        }

        /// <summary>
        /// 未認証のターゲットノードを選択しているか判定する。
        /// </summary>
        public bool IsUnregistTargetNode
        {
            get
            {
                // Answers for the delay-aware selection, like the other selection properties.
                IxdavoLibraryTargetTreeNode node = GetSelectedNode();
                if (node == null)
                {
                    return false;
                }
                if (node.Type == IxdavoLibraryTargetTreeViewNodeType.UnresistTarget)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// 指定したノードの左側が押下されたかどうかを返す。
        /// </summary>
        public bool IsNodeLeftAreaClick(TreeNode node, Point location)
        {
            if (node != null && node.Nodes.Count > 0)
            {
                // True only when the node has children and the click lies more than 20 pixels left
                // of the node bounds. Example: with Bounds.X 60, a click at X 30 gives 60 > 50,
                // which is true; a click at X 45 gives 60 > 65, which is false.
                if (node.Bounds.X > (location.X + 20))
                {
                    return true;
                }
            }
            return false;
        }


        #endregion

        #region ヘルパー

        /// <summary>
        /// 全曲ノードを作る
        /// </summary>
        /// <param name="targetId">ターゲットID</param>
        private IxdavoLibraryTargetTreeNode CreateAllSongsNode(uint targetId)
        {
            // Carries the owning target's ID, so GetSelectedTargetID returns that ID while this
            // node is selected.
            IxdavoLibraryTargetTreeNode node = new IxdavoLibraryTargetTreeNode(
                IxdavoLibraryTargetTreeViewNodeType.TargetAllSongs,
                _allSongsName,
                targetId,
                IxdavoLibraryTargetTreeViewNodeIconIndex.TargetAllSongs);
            return node;
        }
        /// <summary>
        /// 全ビデオノードを作る。
        /// </summary>
        /// <param name="targetId">ターゲットID</param>
        private IxdavoLibraryTargetTreeNode CreateAllVideosNode(uint targetId)
        {
            IxdavoLibraryTargetTreeNode node = new IxdavoLibraryTargetTreeNode(
                IxdavoLibraryTargetTreeViewNodeType.TargetAllVideos,
                _allVideosName,
                targetId,
                IxdavoLibraryTargetTreeViewNodeIconIndex.TargetAllVideos);
            return node;
        }

        /// <summary>
        /// 新規のターゲットノードを追加す。@return 追加位置（0:先頭 -1:エラー）
        /// </summary>
        /// <param name="targetId">ターゲットID</param>
        /// <param name="targetName">ターゲット名称</param>
        /// <param name="iconImage">ターゲットアイコン</param>
        /// <param name="userData">ユーザーデータ</param>
        /// <param name="forceSelected">true:追加したノードを選択状態にする</param>
        /// <returns>lターゲットノードを追加した位置。</returns>
        private int AddNewTarget(uint targetId, string targetName, Image iconImage, string driveLetter, object userData, bool forceSelected)
        {
            // The node is typed Target, and targetId goes into the slot that GetTargetNode later
            // matches as TargetID; driveLetter may be null, which is what TargetRegistration
            // passes.
            IxdavoLibraryTargetTreeNode targetNode = new IxdavoLibraryTargetTreeNode(
                IxdavoLibraryTargetTreeViewNodeType.Target, targetName, driveLetter, targetId, userData, iconImage);
            // A target gets an all songs child at index 0 and an all videos child at index 1,
            // the same children that ClearNodes rebuilds.
            int index = this.Nodes.Add(targetNode);
            IxdavoLibraryTargetTreeNode allSongsNode = CreateAllSongsNode(targetId);
            targetNode.Nodes.Add(allSongsNode);
            IxdavoLibraryTargetTreeNode allVideosNode = CreateAllVideosNode(targetId);
            targetNode.Nodes.Add(allVideosNode);
            // Selecting starts the delayed AfterSelect handling; AddTargetNode passes false, so a
            // target added that way leaves the current selection alone.
            if (forceSelected)
            {
                SelectedNode = targetNode;
            }
            // Expanded so that both child nodes are visible right away.
            targetNode.Expand();
            return index;
        }


        /// <summary>
        /// 一番上のライブラリーノードを返す
        /// </summary>
        /// <returns>ライブラリーノードを返す</returns>
        private IxdavoLibraryTargetTreeNode GetLibraryNode()
        {
            IxdavoLibraryTargetTreeNode node = null;
            // Returns the first root of type Library. If there is none, the loop ends with node
            // holding the last root it cast, and that node is returned; an empty tree gives null.
            foreach (TreeNode n in this.Nodes)
            {
                node = (IxdavoLibraryTargetTreeNode)n;
                if (node.Type == IxdavoLibraryTargetTreeViewNodeType.Library)
                {
                    return node;
                }
            }
            return node;
        }

        /// <summary>
        /// ライブラリノードの全曲ノードを返す
        /// </summary>
        /// <returns>ライブラリノードの全曲ノード</returns>
        public IxdavoLibraryTargetTreeNode GetLibraryAllSongsNode()
        {
            // Library child 0 is all songs, as built by AddLibraryNode; before SetupControl has
            // run there is no root, and this throws.
            IxdavoLibraryTargetTreeNode node = (IxdavoLibraryTargetTreeNode)GetLibraryNode().Nodes[0];
            return node;
        }

        /// <summary>
        /// ライブラリノードの全ビデオノードを返す
        /// </summary>
        /// <returns>ライブラリノードの全ビデオノード</returns>
        public IxdavoLibraryTargetTreeNode GetLibraryAllVideosNode()
        {
            // Library child 1 is all videos, as built by AddLibraryNode.
            IxdavoLibraryTargetTreeNode node = (IxdavoLibraryTargetTreeNode)GetLibraryNode().Nodes[1];
            return node;
        }

        /// <summary>
        /// 選択中のノードは選択されている場合でも、SelectNodeイベントを起こすようにする。
        /// </summary>
        public void SelectNodeChangedEvent()
        {
            // cancelInvoke stops the pending delayed call and commits the node the UI shows, so
            // the handler below sees a settled SelectedNode; the direct call below takes the place
            // of the cancelled callback's AfterSelect.
            cancelInvoke();
            TreeNode node = this.SelectedNode;
            if (node != null)
            {
                TreeViewEventArgs ev = new TreeViewEventArgs(node);
                // Calls the base handler directly, bypassing this class's OnAfterSelect, so no new
                // delay starts; it fires even if the selection did not change.
                base.OnAfterSelect(ev);
            }
        }
        #endregion
        #region ツリー描画画像処理
        /// <summary>
        /// そのノードが、ラベル編集ができる判定を行う。
        /// </summary>
        /// <remarks>
        /// ノードの種類「ターゲット」「プレイリスト」はラベル編集ができ、その他は「ラベル編集できない」と判定する。
        /// </remarks>
        /// <param name="node">ラベル編集ができるか調査する対象ノード。</param>
        /// <returns>
        /// <c>true</c>...ラベル編集ができる場合<br/>
        /// <c>false</c>...ラベル編集が出来ない場合
        /// </returns>
        public override bool OnIsAvailableLabelEditNode(TreeNode node)
        {
            // Video playlists also have the Playlist type and so are editable; library nodes, all
            // songs and all videos nodes, categories and unregistered targets are not.
            IxdavoLibraryTargetTreeNode k_node = node as IxdavoLibraryTargetTreeNode;
            if (k_node != null)
            {
                switch (k_node.Type)
                {
                    case IxdavoLibraryTargetTreeViewNodeType.Target:
                    case IxdavoLibraryTargetTreeViewNodeType.Playlist:
                        return true;
                    default:
                        break;
                }
            }
            return false;
        }

        /// <summary>
        /// ノードが、D&D処理が可能かどうかを判定する
        /// </summary>
        /// <remarks>
        /// ノードの種類が全曲・全ビデオ・プレイリスト・カテゴリーの場合「D&Dできる」とする。それ以外は「D&Dできない」とする。
        /// </remarks>
        /// <param name="node">D&DできるかどうかチェックするTreeノード。</param>
        /// <returns>
        /// <c>true</c>...D&Dが可能な場合<br/>
        /// <c>false</c>...D&Dが出来ない場合
        /// </returns>
        /// <seealso cref="DoDragDrop"/>
        public override bool OnIsAvailableDragNode(TreeNode node)
        {
            // Dragging is allowed from the library's all songs and all videos nodes, from
            // playlists and from categories, but not from target roots or a target's own all songs
            // and all videos nodes.
            IxdavoLibraryTargetTreeNode k_node = node as IxdavoLibraryTargetTreeNode;
            if (k_node != null)
            {
                switch (k_node.Type)
                {
                    case IxdavoLibraryTargetTreeViewNodeType.LibraryAllSongs:
                    case IxdavoLibraryTargetTreeViewNodeType.Playlist:
                    case IxdavoLibraryTargetTreeViewNodeType.MusicCategory:
                    case IxdavoLibraryTargetTreeViewNodeType.DetailMusicCategory:
                    case IxdavoLibraryTargetTreeViewNodeType.LibraryAllVideos:
                    case IxdavoLibraryTargetTreeViewNodeType.VideoCategory:
                        return true;
                    default:
                        break;
                }
            }
            return false;
        }


        #endregion

        #region ツリー操作

        /// <summary>
        /// キー押下時のイベント処理を行う。
        /// </summary>
        /// <remarks>
        /// ラベル編集不可になっている場合は、ラベル編集可にしてから
        /// TreeViewの標準動作を行う。
        /// </remarks>
        /// <param name="e">TreeViewのキーに関するイベントトリガー情報。</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // LabelEdit is set back to true on every key press before base handling, so a value
            // switched off elsewhere is restored on the next key press.
            if (!this.LabelEdit)
            {
                this.LabelEdit = true;
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Deleteキー入力が上がったとき、DeleteKeyUpイベントを発火する。
        /// </summary>
        /// <param name="e">KeyEventArgsイベント情報</param>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                // While a selection is pending, Delete is passed on to the base class without
                // raising DeleteKeyUp; at that moment GetSelectedNode would still report the
                // previous node.
                if (_isWaitDelayExpired)
                {
                    base.OnKeyUp(e);
                    return;
                }
                IxdavoLibraryTargetTreeNode deleteNode = GetSelectedNode();
                if (deleteNode != null)
                {
                    // DeleteKeyUp is raised only for target roots, their all songs and all videos
                    // nodes, and playlists, music or video; no other type raises it. The handler
                    // receives the node, and nothing is removed here.
                    switch (deleteNode.Type)
                    {
                        case IxdavoLibraryTargetTreeViewNodeType.Target:
                        case IxdavoLibraryTargetTreeViewNodeType.TargetAllSongs:
                        case IxdavoLibraryTargetTreeViewNodeType.Playlist:
                        case IxdavoLibraryTargetTreeViewNodeType.TargetAllVideos:
                            if (this.DeleteKeyUp != null)
                            {
                                this.DeleteKeyUp(deleteNode);
                            }
                            break;
                    }
                }
            }
            base.OnKeyUp(e);
        }

        /// <summary>
        /// 選択中のフラッシュ更新ノードを再度押下した場合、
        /// 遅延を解除してOnAfterSelectを発生させる。
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            // The hit node and the current selection are read before base.OnMouseDown, which can
            // move the selection, so the test below compares against the node selected before the
            // click.
            TreeViewHitTestInfo hit = this.HitTest(e.Location);
            IxdavoLibraryTargetTreeNode hitNode = hit.Node as IxdavoLibraryTargetTreeNode;
            IxdavoLibraryTargetTreeNode currentSelected = GetSelectedNode();
            base.OnMouseDown(e);
            // Clicking the node that is already selected does not start a new selection, so for a
            // flash update node the select handling is forced here: the pending delay is cancelled
            // and the base AfterSelect runs at once.
            if (hitNode != null && currentSelected == hitNode && hitNode.IsFlashUpdateNode)
            {
                TreeViewEventArgs ev = new TreeViewEventArgs(hitNode);
                cancelInvoke();
                base.OnAfterSelect(ev);
            }
        }

        #region "Select Node"を遅延させる機能

        // ツリービューのSelectイベントを遅延する為の機能群

        private bool _isWaitDelayExpired = false;

        /// <summary>
        /// Signature of DeleteKeyUp handlers; the node passed is the one selected when Delete was
        /// released.
        /// </summary>
        public delegate void DeleteKeyEventHandlerDelegate(IxdavoLibraryTargetTreeNode deleteNode);

        public event DeleteKeyEventHandlerDelegate DeleteKeyUp;

        /// <summary>
        /// Hides the base SelectedNode. While a selection delay is pending, reads return the node
        /// committed before it, so callers see a new selection only after the delay ends;
        /// GetCurrentNode gives the node the UI shows at any time.
        /// </summary>
        public TreeNode SelectedNode
        {
            get
            {
                if (_isWaitDelayExpired) return _preSelectedNode;
                return base.SelectedNode;
            }
            set
            {
                // Writes go straight to the base, which runs the before and after select handling,
                // so a programmatic selection starts the delay as well.
                base.SelectedNode = value;
            }
        }

        /// <summary>
        /// Commits the selection the UI shows as the one SelectedNode reports; called when the
        /// delay ends or is cancelled.
        /// </summary>
        private void updateSelectedNode()
        {
            _preSelectedNode = base.SelectedNode;
        }

        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            // The library root can never be selected: the change is cancelled, and the base
            // handler is not called for it.
            if (e.Node == GetLibraryNode())
            {
                e.Cancel = true;
            }
            else
            {
                base.OnBeforeSelect(e);
            }
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            // From here until the callback runs, SelectedNode returns the previous node,
            // RemoveTarget does nothing and Delete is not reported.
            _isWaitDelayExpired = true;

            // The delegate captures this call's e, so the base handler later receives the node
            // selected at this point.
            _delayInvoker.Invoke(DELAY_INVOKE_TIME, delegate
            {
                _isWaitDelayExpired = false;

                // The flag is cleared and the selection committed before the base handler runs, so
                // handlers that read SelectedNode get the new node.
                updateSelectedNode();

                invokeAfterSelectEvent(e);

                // A double click queued during the delay is replayed after the select handling, so
                // it acts on the newly selected node.
                if (_delayMouseEventInfo != null)
                {
                    invokeMouseDoubleClickEvent(_delayMouseEventInfo);
                    _delayMouseEventInfo = null;
                }
            });
        }

        ///<summary> 基底クラスのOnAfterSelectを呼び出す。 </summary>
        private void invokeAfterSelectEvent(TreeViewEventArgs e)
        {
            base.OnAfterSelect(e);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            // 遅延中でなければすぐに実行し、遅延中なら遅延終了後に実行する
            if (!_isWaitDelayExpired)
            {
                invokeMouseDoubleClickEvent(e);
                _delayMouseEventInfo = null;
            }
            else
            {
                // Only the latest double click is kept; the base handler is not called now and
                // waits for the delayed callback.
                _delayMouseEventInfo = e;
            }
        }

        ///<summary> 基底クラスのOnMouseDoubleClickを呼び出す。 </summary>
        private void invokeMouseDoubleClickEvent(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
        }

        /// <summary>
        /// 現在選択中のノードを返す。
        /// </summary>
        /// <remarks>
        /// 遅延中でも、UI上で選択されているノードを返す。
        /// </remarks>
        /// <returns>UI上で選択されているノード</returns>
        public TreeNode GetCurrentNode()
        {
            return base.SelectedNode;
        }

        private void OnDispose(object sender, EventArgs e)
        {
            _delayInvoker.Cancel();
        }

        /// <summary>
        /// Used by SelectNodeChangedEvent and OnMouseDown before they call the base AfterSelect
        /// directly; clearing the flag and committing the UI node stops SelectedNode from reporting
        /// the stale node afterwards.
        /// </summary>
        private void cancelInvoke()
        {
            _delayInvoker.Cancel();
            _isWaitDelayExpired = false;
            updateSelectedNode();
        }
        #endregion
        /// <summary>
        /// Selectイベントの遅延中かどうかを返す。
        /// </summary>
        /// <returns>true:遅延中</returns>
        public bool IsWaitingUpdateDisplay()
        {
            // True from a selection until its delayed callback runs or cancelInvoke is called.
            return _isWaitDelayExpired;
        }
        #endregion
    }
}
