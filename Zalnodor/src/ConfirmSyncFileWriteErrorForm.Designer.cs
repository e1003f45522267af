namespace Zalnodor
{
    partial class ConfirmSyncFileWriteErrorForm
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
            this.pictureBoxSysIcon = new System.Windows.Forms.PictureBox();
            this.labelMessage = new System.Windows.Forms.Label();
            this.textBoxFilePath = new System.Windows.Forms.TextBox();
            this.buttonAbort = new System.Windows.Forms.Button();
            this.buttonRetry = new System.Windows.Forms.Button();
            this.buttonIgnore = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSysIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBoxSysIcon
            // 
            this.pictureBoxSysIcon.Location = new System.Drawing.Point(12, 12);
            this.pictureBoxSysIcon.Name = "pictureBoxSysIcon";
            this.pictureBoxSysIcon.Size = new System.Drawing.Size(32, 32);
            this.pictureBoxSysIcon.TabIndex = 0;
            this.pictureBoxSysIcon.TabStop = false;
            // 
            // labelMessage
            // 
            this.labelMessage.Location = new System.Drawing.Point(56, 12);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Size = new System.Drawing.Size(420, 32);
            this.labelMessage.TabIndex = 1;
            // 
            // textBoxFilePath
            // 
            this.textBoxFilePath.Location = new System.Drawing.Point(56, 50);
            this.textBoxFilePath.Name = "textBoxFilePath";
            this.textBoxFilePath.ReadOnly = true;
            this.textBoxFilePath.Size = new System.Drawing.Size(420, 20);
            this.textBoxFilePath.TabIndex = 2;
            // 
            // buttonAbort
            // 
            this.buttonAbort.Location = new System.Drawing.Point(239, 84);
            this.buttonAbort.Name = "buttonAbort";
            this.buttonAbort.Size = new System.Drawing.Size(75, 25);
            this.buttonAbort.TabIndex = 3;
            this.buttonAbort.Tag = Zalnodor.ConfirmDialogResult.Abort;
            this.buttonAbort.Text = "Stop";
            this.buttonAbort.UseVisualStyleBackColor = true;
            this.buttonAbort.Click += new System.EventHandler(this.button_Click);
            // 
            // buttonRetry
            // 
            this.buttonRetry.Location = new System.Drawing.Point(320, 84);
            this.buttonRetry.Name = "buttonRetry";
            this.buttonRetry.Size = new System.Drawing.Size(75, 25);
            this.buttonRetry.TabIndex = 4;
            this.buttonRetry.Tag = Zalnodor.ConfirmDialogResult.Retry;
            this.buttonRetry.Text = "Retry";
            this.buttonRetry.UseVisualStyleBackColor = true;
            this.buttonRetry.Click += new System.EventHandler(this.button_Click);
            // 
            // buttonIgnore
            // 
            this.buttonIgnore.Location = new System.Drawing.Point(401, 84);
            this.buttonIgnore.Name = "buttonIgnore";
            this.buttonIgnore.Size = new System.Drawing.Size(75, 25);
            this.buttonIgnore.TabIndex = 5;
            this.buttonIgnore.Tag = Zalnodor.ConfirmDialogResult.Ignore;
            this.buttonIgnore.Text = "Skip";
            this.buttonIgnore.UseVisualStyleBackColor = true;
            this.buttonIgnore.Click += new System.EventHandler(this.button_Click);
            // 
            // ConfirmSyncFileWriteErrorForm
            // 
            this.AcceptButton = this.buttonRetry;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.CancelButton = this.buttonAbort;
            this.ClientSize = new System.Drawing.Size(488, 121);
            this.Controls.Add(this.buttonIgnore);
            this.Controls.Add(this.buttonRetry);
            this.Controls.Add(this.buttonAbort);
            this.Controls.Add(this.textBoxFilePath);
            this.Controls.Add(this.labelMessage);
            this.Controls.Add(this.pictureBoxSysIcon);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfirmSyncFileWriteErrorForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Transfer error";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSysIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.PictureBox pictureBoxSysIcon;
        private System.Windows.Forms.Label labelMessage;
        private System.Windows.Forms.TextBox textBoxFilePath;
        private System.Windows.Forms.Button buttonAbort;
        private System.Windows.Forms.Button buttonRetry;
        private System.Windows.Forms.Button buttonIgnore;
    }
}
