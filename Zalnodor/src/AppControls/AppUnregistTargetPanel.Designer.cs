namespace Zalnodor.AppControls
{
    partial class AppUnregistTargetPanel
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

        #region コンポーネント デザイナで生成されたコード

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AppUnregistTargetPanel));
            this.ButtonCreateDatabase = new System.Windows.Forms.Button();
            this.ButtonRegist = new System.Windows.Forms.Button();
            this.DescriptionLabel = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // ButtonCreateDatabase
            // 
            resources.ApplyResources(this.ButtonCreateDatabase, "ButtonCreateDatabase");
            this.ButtonCreateDatabase.Name = "ButtonCreateDatabase";
            this.ButtonCreateDatabase.UseVisualStyleBackColor = true;
            // 
            // ButtonRegist
            // 
            resources.ApplyResources(this.ButtonRegist, "ButtonRegist");
            this.ButtonRegist.Name = "ButtonRegist";
            this.ButtonRegist.UseVisualStyleBackColor = true;
            // 
            // DescriptionLabel
            // 
            resources.ApplyResources(this.DescriptionLabel, "DescriptionLabel");
            this.DescriptionLabel.Name = "DescriptionLabel";
            // 
            // AppUnregistTargetPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.ButtonCreateDatabase);
            this.Controls.Add(this.ButtonRegist);
            this.Controls.Add(this.DescriptionLabel);
            this.Name = "AppUnregistTargetPanel";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        public System.Windows.Forms.Button ButtonCreateDatabase;
        public System.Windows.Forms.Button ButtonRegist;
        public System.Windows.Forms.Label DescriptionLabel;
        private System.Windows.Forms.ToolTip toolTip;
    }
}
