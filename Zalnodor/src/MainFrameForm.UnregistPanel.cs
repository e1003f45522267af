/*
 * Both buttons of the unregistered-target panel call execUnregistTarget, which checks the tree's
 * selected node and passes its drive letter, target ID and text to execTargetRegistWidzerd_USB;
 * the two buttons differ only in the operation mode they pass.
 */
using System;

using Zalnodor.Controls;

namespace Zalnodor
{
    /// <summary>
    /// メインフレームのうち、未登録ターゲットパネル（unregist）のボタン
    /// </summary>
    public partial class MainFrameForm
    {
        /// <summary>
        /// 選択中の未登録ターゲットを登録する（登録ウィザード）
        /// </summary>
        private void unregist_ButtonRegist_Click(object sender, EventArgs e)
        {
            this.execUnregistTarget(ConfirmNewTargetOperationMode.ResisterTarget);
        }

        /// <summary>
        /// 選択中の未登録ターゲットに、登録せずにデータベースだけを作る
        /// </summary>
        private void unregist_ButtonCreateDatabase_Click(object sender, EventArgs e)
        {
            this.execUnregistTarget(ConfirmNewTargetOperationMode.CreateDataBaseOnlyWithoutResistration);
        }

        private void execUnregistTarget(ConfirmNewTargetOperationMode operationMode)
        {
            IxdavoLibraryTargetTreeNode node = this.libraryTargetTreeView.GetSelectedNode();
            // Does nothing when no node is selected or the selected node is not an unregistered
            // target, so such clicks are silently ignored.
            if ((node != null) && (node.Type == IxdavoLibraryTargetTreeViewNodeType.UnresistTarget))
            {
                // The unregistered node keeps the drive's volume serial in its TargetID.
                this.execTargetRegistWidzerd_USB(node.DriveLetter, node.TargetID.ToString(), node.Text, operationMode);
            }
        }
    }
}
