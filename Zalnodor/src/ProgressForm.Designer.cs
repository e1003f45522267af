namespace Zalnodor
{
    partial class ProgressForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.filePathLabel = new System.Windows.Forms.Label();
            this.fileImportProgressBar = new System.Windows.Forms.ProgressBar();
            this.fileNumberLabel = new System.Windows.Forms.Label();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // filePathLabel
            // 
            this.filePathLabel.AutoEllipsis = true;
            this.filePathLabel.Location = new System.Drawing.Point(12, 12);
            this.filePathLabel.Name = "filePathLabel";
            this.filePathLabel.Size = new System.Drawing.Size(396, 30);
            this.filePathLabel.TabIndex = 0;
            // 
            // fileImportProgressBar
            // 
            this.fileImportProgressBar.Location = new System.Drawing.Point(12, 48);
            this.fileImportProgressBar.Name = "fileImportProgressBar";
            this.fileImportProgressBar.Size = new System.Drawing.Size(396, 20);
            this.fileImportProgressBar.TabIndex = 1;
            // 
            // fileNumberLabel
            // 
            this.fileNumberLabel.Location = new System.Drawing.Point(12, 82);
            this.fileNumberLabel.Name = "fileNumberLabel";
            this.fileNumberLabel.Size = new System.Drawing.Size(300, 20);
            this.fileNumberLabel.TabIndex = 2;
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(333, 78);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 25);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // ProgressForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(420, 115);
            this.ControlBox = false;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.fileNumberLabel);
            this.Controls.Add(this.fileImportProgressBar);
            this.Controls.Add(this.filePathLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProgressForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);

        }

        #endregion

        public System.Windows.Forms.Label filePathLabel;
        public System.Windows.Forms.ProgressBar fileImportProgressBar;
        public System.Windows.Forms.Label fileNumberLabel;
        public System.Windows.Forms.Button cancelButton;
    }
}
