namespace Zalnodor
{
    partial class PlaylistPropertyForm
    {
        /// <summary>
        /// 必要なデザイナ変数です。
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

        #region Windows フォーム デザイナで生成されたコード

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlaylistPropertyForm));
            this.labelPlaylistName = new System.Windows.Forms.Label();
            this.textBoxPlaylistName = new System.Windows.Forms.TextBox();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.groupBoxPlyalistInfo = new System.Windows.Forms.GroupBox();
            this.toolTipPlaylistProperty = new System.Windows.Forms.ToolTip(this.components);
            this.groupBoxPlyalistInfo.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelPlaylistName
            // 
            resources.ApplyResources(this.labelPlaylistName, "labelPlaylistName");
            this.labelPlaylistName.Name = "labelPlaylistName";
            // 
            // textBoxPlaylistName
            // 
            resources.ApplyResources(this.textBoxPlaylistName, "textBoxPlaylistName");
            this.textBoxPlaylistName.Name = "textBoxPlaylistName";
            // 
            // buttonOk
            // 
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // groupBoxPlyalistInfo
            // 
            resources.ApplyResources(this.groupBoxPlyalistInfo, "groupBoxPlyalistInfo");
            this.groupBoxPlyalistInfo.Controls.Add(this.textBoxPlaylistName);
            this.groupBoxPlyalistInfo.Controls.Add(this.labelPlaylistName);
            this.groupBoxPlyalistInfo.Name = "groupBoxPlyalistInfo";
            this.groupBoxPlyalistInfo.TabStop = false;
            // 
            // toolTipPlaylistProperty
            // 
            this.toolTipPlaylistProperty.AutoPopDelay = 10000;
            this.toolTipPlaylistProperty.InitialDelay = 0;
            this.toolTipPlaylistProperty.ReshowDelay = 100;
            // 
            // PlaylistPropertyForm
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.CancelButton = this.buttonCancel;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.groupBoxPlyalistInfo);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PlaylistPropertyForm";
            this.ShowInTaskbar = false;
            this.groupBoxPlyalistInfo.ResumeLayout(false);
            this.groupBoxPlyalistInfo.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label labelPlaylistName;
        private System.Windows.Forms.TextBox textBoxPlaylistName;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.GroupBox groupBoxPlyalistInfo;
        private System.Windows.Forms.ToolTip toolTipPlaylistProperty;
    }
}
