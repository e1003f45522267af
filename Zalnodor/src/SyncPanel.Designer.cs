namespace Zalnodor
{
    partial class SyncPanel
    {
        /// <summary> 
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナーで生成されたコード

        /// <summary> 
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SyncPanel));
            this.buttonUpdateTargetInfo = new System.Windows.Forms.Button();
            this.textBoxTargetFolderPathValue = new System.Windows.Forms.TextBox();
            this.textBoxTargetNameValue = new System.Windows.Forms.TextBox();
            this.labelTargetMediaSizeValue = new System.Windows.Forms.Label();
            this.labelTargetModelNameValue = new System.Windows.Forms.Label();
            this.labelTargetFolderPath = new System.Windows.Forms.Label();
            this.labelTargetMediaSize = new System.Windows.Forms.Label();
            this.labelTargetName = new System.Windows.Forms.Label();
            this.labelTargetModelName = new System.Windows.Forms.Label();
            this.buttonChangeIcon = new System.Windows.Forms.Button();
            this.pictureBoxTargetIcon = new System.Windows.Forms.PictureBox();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabSync = new System.Windows.Forms.TabPage();
            this.contextMenuVideo = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuVideo_AddFile = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuVideo_AddFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuVideo_NewPlaylist = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuVideo_MoveUpTrack = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuVideo_MoveDownTrack = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuVideo_Delete = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuVideo_Properties = new System.Windows.Forms.ToolStripMenuItem();
            this.imageListIcon = new System.Windows.Forms.ImageList(this.components);
            this.labelSyncButton = new System.Windows.Forms.Label();
            this.panelSyncButton = new System.Windows.Forms.Panel();
            this.syncExcuteButton = new Zalnodor.Controls.IxdavoSyncButton();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxTargetIcon)).BeginInit();
            this.tabControl.SuspendLayout();
            this.tabSync.SuspendLayout();
            this.contextMenuVideo.SuspendLayout();
            this.panelSyncButton.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonUpdateTargetInfo
            // 
            resources.ApplyResources(this.buttonUpdateTargetInfo, "buttonUpdateTargetInfo");
            this.buttonUpdateTargetInfo.Name = "buttonUpdateTargetInfo";
            this.buttonUpdateTargetInfo.UseVisualStyleBackColor = true;
            // 
            // textBoxTargetFolderPathValue
            // 
            resources.ApplyResources(this.textBoxTargetFolderPathValue, "textBoxTargetFolderPathValue");
            this.textBoxTargetFolderPathValue.Name = "textBoxTargetFolderPathValue";
            this.textBoxTargetFolderPathValue.ReadOnly = true;
            // 
            // textBoxTargetNameValue
            // 
            resources.ApplyResources(this.textBoxTargetNameValue, "textBoxTargetNameValue");
            this.textBoxTargetNameValue.Name = "textBoxTargetNameValue";
            // 
            // labelTargetMediaSizeValue
            // 
            resources.ApplyResources(this.labelTargetMediaSizeValue, "labelTargetMediaSizeValue");
            this.labelTargetMediaSizeValue.Name = "labelTargetMediaSizeValue";
            // 
            // labelTargetModelNameValue
            // 
            resources.ApplyResources(this.labelTargetModelNameValue, "labelTargetModelNameValue");
            this.labelTargetModelNameValue.Name = "labelTargetModelNameValue";
            // 
            // labelTargetFolderPath
            // 
            resources.ApplyResources(this.labelTargetFolderPath, "labelTargetFolderPath");
            this.labelTargetFolderPath.Name = "labelTargetFolderPath";
            // 
            // labelTargetMediaSize
            // 
            resources.ApplyResources(this.labelTargetMediaSize, "labelTargetMediaSize");
            this.labelTargetMediaSize.Name = "labelTargetMediaSize";
            // 
            // labelTargetName
            // 
            resources.ApplyResources(this.labelTargetName, "labelTargetName");
            this.labelTargetName.Name = "labelTargetName";
            // 
            // labelTargetModelName
            // 
            resources.ApplyResources(this.labelTargetModelName, "labelTargetModelName");
            this.labelTargetModelName.Name = "labelTargetModelName";
            // 
            // buttonChangeIcon
            // 
            resources.ApplyResources(this.buttonChangeIcon, "buttonChangeIcon");
            this.buttonChangeIcon.Name = "buttonChangeIcon";
            this.buttonChangeIcon.UseVisualStyleBackColor = true;
            // 
            // pictureBoxTargetIcon
            // 
            resources.ApplyResources(this.pictureBoxTargetIcon, "pictureBoxTargetIcon");
            this.pictureBoxTargetIcon.Name = "pictureBoxTargetIcon";
            this.pictureBoxTargetIcon.TabStop = false;
            // 
            // tabControl
            // 
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.Controls.Add(this.tabSync);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            // 
            // tabSync
            // 
            resources.ApplyResources(this.tabSync, "tabSync");
            this.tabSync.BackColor = System.Drawing.Color.White;
            this.tabSync.Controls.Add(this.textBoxTargetFolderPathValue);
            this.tabSync.Controls.Add(this.textBoxTargetNameValue);
            this.tabSync.Controls.Add(this.buttonUpdateTargetInfo);
            this.tabSync.Controls.Add(this.labelTargetModelName);
            this.tabSync.Controls.Add(this.labelTargetMediaSizeValue);
            this.tabSync.Controls.Add(this.pictureBoxTargetIcon);
            this.tabSync.Controls.Add(this.labelTargetModelNameValue);
            this.tabSync.Controls.Add(this.buttonChangeIcon);
            this.tabSync.Controls.Add(this.labelTargetFolderPath);
            this.tabSync.Controls.Add(this.labelTargetName);
            this.tabSync.Controls.Add(this.labelTargetMediaSize);
            this.tabSync.Name = "tabSync";
            // 
            // contextMenuVideo
            // 
            this.contextMenuVideo.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuVideo_AddFile,
            this.mnuVideo_AddFolder,
            this.toolStripSeparator1,
            this.mnuVideo_NewPlaylist,
            this.toolStripMenuItem1,
            this.mnuVideo_MoveUpTrack,
            this.mnuVideo_MoveDownTrack,
            this.toolStripMenuItem2,
            this.mnuVideo_Delete,
            this.toolStripSeparator2,
            this.mnuVideo_Properties});
            this.contextMenuVideo.Name = "contextMenuPlaylist";
            resources.ApplyResources(this.contextMenuVideo, "contextMenuVideo");
            // 
            // mnuVideo_AddFile
            // 
            this.mnuVideo_AddFile.Name = "mnuVideo_AddFile";
            resources.ApplyResources(this.mnuVideo_AddFile, "mnuVideo_AddFile");
            // 
            // mnuVideo_AddFolder
            // 
            this.mnuVideo_AddFolder.Name = "mnuVideo_AddFolder";
            resources.ApplyResources(this.mnuVideo_AddFolder, "mnuVideo_AddFolder");
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // mnuVideo_NewPlaylist
            // 
            this.mnuVideo_NewPlaylist.Name = "mnuVideo_NewPlaylist";
            resources.ApplyResources(this.mnuVideo_NewPlaylist, "mnuVideo_NewPlaylist");
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            // 
            // mnuVideo_MoveUpTrack
            // 
            this.mnuVideo_MoveUpTrack.Name = "mnuVideo_MoveUpTrack";
            resources.ApplyResources(this.mnuVideo_MoveUpTrack, "mnuVideo_MoveUpTrack");
            // 
            // mnuVideo_MoveDownTrack
            // 
            this.mnuVideo_MoveDownTrack.Name = "mnuVideo_MoveDownTrack";
            resources.ApplyResources(this.mnuVideo_MoveDownTrack, "mnuVideo_MoveDownTrack");
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
            // 
            // mnuVideo_Delete
            // 
            this.mnuVideo_Delete.Name = "mnuVideo_Delete";
            resources.ApplyResources(this.mnuVideo_Delete, "mnuVideo_Delete");
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // mnuVideo_Properties
            // 
            this.mnuVideo_Properties.Name = "mnuVideo_Properties";
            resources.ApplyResources(this.mnuVideo_Properties, "mnuVideo_Properties");
            // 
            // imageListIcon
            // 
            this.imageListIcon.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            resources.ApplyResources(this.imageListIcon, "imageListIcon");
            this.imageListIcon.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // labelSyncButton
            // 
            resources.ApplyResources(this.labelSyncButton, "labelSyncButton");
            this.labelSyncButton.Name = "labelSyncButton";
            // 
            // panelSyncButton
            // 
            resources.ApplyResources(this.panelSyncButton, "panelSyncButton");
            this.panelSyncButton.BackColor = System.Drawing.Color.White;
            this.panelSyncButton.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelSyncButton.Controls.Add(this.syncExcuteButton);
            this.panelSyncButton.Controls.Add(this.labelSyncButton);
            this.panelSyncButton.Name = "panelSyncButton";
            // 
            // syncExcuteButton
            // 
            resources.ApplyResources(this.syncExcuteButton, "syncExcuteButton");
            this.syncExcuteButton.AnimationIntervalTime = 100;
            this.syncExcuteButton.BackColor = System.Drawing.Color.Transparent;
            this.syncExcuteButton.ButtonAnimationImage01 = global::Zalnodor.CommonImageResource.transmit_ani_01;
            this.syncExcuteButton.ButtonAnimationImage02 = global::Zalnodor.CommonImageResource.transmit_ani_02;
            this.syncExcuteButton.ButtonAnimationImage03 = global::Zalnodor.CommonImageResource.transmit_ani_03;
            this.syncExcuteButton.ButtonAnimationImage04 = global::Zalnodor.CommonImageResource.transmit_ani_04;
            this.syncExcuteButton.ButtonAnimationImage05 = global::Zalnodor.CommonImageResource.transmit_ani_05;
            this.syncExcuteButton.ButtonAnimationImage06 = global::Zalnodor.CommonImageResource.transmit_ani_06;
            this.syncExcuteButton.ButtonAnimationImage07 = global::Zalnodor.CommonImageResource.transmit_ani_07;
            this.syncExcuteButton.ButtonAnimationImage08 = global::Zalnodor.CommonImageResource.transmit_ani_08;
            this.syncExcuteButton.ButtonAnimationImage09 = global::Zalnodor.CommonImageResource.transmit_ani_09;
            this.syncExcuteButton.ButtonAnimationImage10 = global::Zalnodor.CommonImageResource.transmit_ani_10;
            this.syncExcuteButton.ButtonAnimationImage11 = global::Zalnodor.CommonImageResource.transmit_ani_11;
            this.syncExcuteButton.ButtonAnimationImage12 = global::Zalnodor.CommonImageResource.transmit_ani_12;
            this.syncExcuteButton.ButtonHoverImage = global::Zalnodor.CommonImageResource.transmit02;
            this.syncExcuteButton.ButtonInactiveImage = global::Zalnodor.CommonImageResource.transmit05;
            this.syncExcuteButton.ButtonNormalImage = global::Zalnodor.CommonImageResource.transmit01;
            this.syncExcuteButton.ButtonPressedImage = global::Zalnodor.CommonImageResource.transmit03;
            this.syncExcuteButton.Name = "syncExcuteButton";
            this.syncExcuteButton.Percentage = 0;
            this.syncExcuteButton.ProgressImage01 = global::Zalnodor.CommonImageResource.progress_ani01;
            this.syncExcuteButton.ProgressImage02 = global::Zalnodor.CommonImageResource.progress_ani02;
            this.syncExcuteButton.ProgressImage03 = global::Zalnodor.CommonImageResource.progress_ani03;
            this.syncExcuteButton.ProgressImage04 = global::Zalnodor.CommonImageResource.progress_ani04;
            this.syncExcuteButton.ProgressImage05 = global::Zalnodor.CommonImageResource.progress_ani05;
            this.syncExcuteButton.ProgressImage06 = global::Zalnodor.CommonImageResource.progress_ani06;
            this.syncExcuteButton.ProgressImage07 = global::Zalnodor.CommonImageResource.progress_ani07;
            this.syncExcuteButton.ProgressImage08 = global::Zalnodor.CommonImageResource.progress_ani08;
            this.syncExcuteButton.ProgressImage09 = global::Zalnodor.CommonImageResource.progress_ani09;
            this.syncExcuteButton.ProgressImage10 = global::Zalnodor.CommonImageResource.progress_ani10;
            this.syncExcuteButton.TabStop = false;
            // 
            // SyncPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.panelSyncButton);
            this.Controls.Add(this.tabControl);
            this.Name = "SyncPanel";
            resources.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxTargetIcon)).EndInit();
            this.tabControl.ResumeLayout(false);
            this.tabSync.ResumeLayout(false);
            this.tabSync.PerformLayout();
            this.contextMenuVideo.ResumeLayout(false);
            this.panelSyncButton.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        internal System.Windows.Forms.Button buttonUpdateTargetInfo;
        internal Zalnodor.Controls.IxdavoSyncButton syncExcuteButton;
        internal System.Windows.Forms.TextBox textBoxTargetFolderPathValue;
        internal System.Windows.Forms.TextBox textBoxTargetNameValue;
        internal System.Windows.Forms.Label labelTargetMediaSizeValue;
        internal System.Windows.Forms.Label labelTargetModelNameValue;
        internal System.Windows.Forms.Label labelTargetFolderPath;
        internal System.Windows.Forms.Label labelTargetMediaSize;
        internal System.Windows.Forms.Label labelTargetName;
        internal System.Windows.Forms.Label labelTargetModelName;
        internal System.Windows.Forms.Button buttonChangeIcon;
        internal System.Windows.Forms.PictureBox pictureBoxTargetIcon;
        internal System.Windows.Forms.TabControl tabControl;
        internal System.Windows.Forms.TabPage tabSync;
        private System.Windows.Forms.ContextMenuStrip contextMenuVideo;
        private System.Windows.Forms.ToolStripMenuItem mnuVideo_NewPlaylist;
        private System.Windows.Forms.ToolStripMenuItem mnuVideo_Delete;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem mnuVideo_MoveUpTrack;
        private System.Windows.Forms.ToolStripMenuItem mnuVideo_MoveDownTrack;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem mnuVideo_AddFolder;
        private System.Windows.Forms.ToolStripMenuItem mnuVideo_AddFile;
        private System.Windows.Forms.ToolStripMenuItem mnuVideo_Properties;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ImageList imageListIcon;
        private System.Windows.Forms.Label labelSyncButton;
        private System.Windows.Forms.Panel panelSyncButton;
        
    }
}
