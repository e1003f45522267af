using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Zalnodor.Controls;

namespace Zalnodor
{
    /// <summary>
    /// 取込データベース結果ダイアログ
    /// Shown once after an older database was taken over: the targets that were dropped because
    /// their player model is not supported, each with the playlists removed with it.
    /// </summary>
    public partial class ImportedDatabaseResultForm : IxdavoForm
    {
        public ImportedDatabaseResultForm(IDictionary<uint, DeleteTargetPlaylistItem> deletedTargets, IxdavoImgaeList imageList)
        {
            InitializeComponent();
            this.Text = this.ProductName;
            this.pictureBoxSysIcon.Image = SystemIcons.Information.ToBitmap();

            // 0..n-1: the tree view icons, then one icon per target.
            if (imageList != null && imageList.Items != null)
            {
                foreach (IxdavoImgaeList.IxdavoImageItem item in imageList.Items)
                {
                    this.imageListIcons.Images.Add(item.IconImage ?? new Bitmap(16, 16));
                }
            }
            this.treeViewTargets.BeginUpdate();
            foreach (DeleteTargetPlaylistItem target in deletedTargets.Values)
            {
                int targetIcon = -1;
                if (target.TargetIcon != null)
                {
                    this.imageListIcons.Images.Add(target.TargetIcon);
                    targetIcon = this.imageListIcons.Images.Count - 1;
                }
                TreeNode targetNode = new TreeNode(target.TargetName, targetIcon, targetIcon);
                foreach (DeletePlaylisItem playlist in target.PlaylistInfos)
                {
                    int icon = playlist.IconIndex < this.imageListIcons.Images.Count ? playlist.IconIndex : -1;
                    targetNode.Nodes.Add(new TreeNode(playlist.PlaylistName, icon, icon));
                }
                this.treeViewTargets.Nodes.Add(targetNode);
            }
            this.treeViewTargets.ExpandAll();
            this.treeViewTargets.EndUpdate();
        }
    }
}
