/*
 * Renames target and playlist nodes in place in the library/target tree, started from the context
 * menu's rename command or by editing a label directly. BeforeLabelEdit saves the node's current
 * text in _orgTargetName. AfterLabelEdit reads that field to find the playlist being renamed and
 * to tell whether anything changed. AfterLabelEdit always cancels the tree's own label change and
 * writes the new name to the database instead. A playlist's nodes are then rebuilt; a target's
 * node gets the new name.
 */
using System;
using System.Windows.Forms;
using Zalnodor.Controls;
using Zalnodor.Music.Types;
using Zalnodor.Properties;

namespace Zalnodor
{
    /// <summary>
    /// メインフレームのうち、ライブラリ・ターゲットツリーのラベル編集（F2、コンテキストメニューの「名前の変更」）
    /// </summary>
    public partial class MainFrameForm : Form, IMessageFilter
    {
        /// <summary>
        /// 選択中のノード（ターゲット、プレイリスト）のラベル編集を始める
        /// </summary>
        private void libraryTargetContextMenu_Rename_Click(object sender, EventArgs e)
        {
            IxdavoLibraryTargetTreeNode node = this.libraryTargetTreeView.GetSelectedNode();
            if (node != null)
            {
                // Starting the edit raises BeforeLabelEdit now and AfterLabelEdit when the user
                // finishes; a null selection does nothing.
                node.BeginEdit();
            }
        }

        /// <summary>
        /// 編集前の名前を覚える
        /// </summary>
        private void LibraryTargetTreeView_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            // This must be saved here because AfterLabelEdit's event arguments carry only the new
            // text, and the database lookup needs the old name.
            this._orgTargetName = e.Node.Text;
        }

        /// <summary>
        /// 編集した名前をプレイリスト名またはターゲット名として保存する（空の名前、同名のプレイリストは元に戻す）
        /// </summary>
        private void LibraryTargetTreeView_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            IxdavoLibraryTargetTreeNode node = e.Node as IxdavoLibraryTargetTreeNode;
            // The label is null when the user cancels or leaves the text as it was; trimming turns
            // a whitespace-only name into "".
            string newName = (e.Label == null) ? null : e.Label.Trim();
            // The node keeps its text; a successful rename rebuilds it from the database.
            e.CancelEdit = true;
            // Example: old name "Rock" edited to "  Rock " trims to "Rock" and is ignored. An
            // empty name or a running sync also leaves the old text, because the edit is already
            // cancelled.
            if ((node == null) || string.IsNullOrEmpty(newName) || (newName == this._orgTargetName) || this.IsSynchronousProcessing)
            {
                return;
            }
            uint targetId = node.TargetID;

            if (node.Type == IxdavoLibraryTargetTreeViewNodeType.Playlist)
            {
                try
                {
                    // The old name identifies the playlist row. On a duplicate name RenamePlaylist
                    // throws RecordExists and a message is shown; other record errors return
                    // silently, and the node keeps its old text either way.
                    this._dbMaster.RenamePlaylist(targetId, this._orgTargetName, newName);
                }
                catch (MusicRecordException ex)
                {
                    if (ex.errorType == MusicRecordException.ErrorType.RecordExists)
                    {
                        MessageBox.Show(Resources.String_SamePlaylistNameError, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    return;
                }
                // Playback is told before the selection parameters change, so the comparison below
                // still matches the old name.
                this.PlaybackPlaylistNameChanged(targetId, newName, this._orgTargetName);
                bool selected = (this._songSelectParams.TargetDevice == targetId) && (this._songSelectParams.PlaylistName == this._orgTargetName);
                if (selected)
                {
                    this._songSelectParams.PlaylistName = newName;
                }
                // With null the playlist nodes are rebuilt and nothing is selected; with the new
                // name the renamed node is selected again.
                this.RefreshTargetPlaylist(targetId, selected ? newName : null);
            }
            else if (node.Type == IxdavoLibraryTargetTreeViewNodeType.Target)
            {
                ITargetDevice device;
                if (this._dbMaster.TargetDevices.TryGetValue(targetId, out device))
                {
                    // The device object is changed and then written back as a whole row; an id
                    // missing from TargetDevices leaves everything unchanged.
                    device.TargetName = newName;
                    this._dbMaster.UpdateDevice(device);
                    // A null icon keeps the node's image, and the node's user data is passed back
                    // unchanged.
                    this.libraryTargetTreeView.ChangeTargetInfo(targetId, newName, null, node.UserData);
                }
            }
        }
    }
}
