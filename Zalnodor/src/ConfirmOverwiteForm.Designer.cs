namespace Zalnodor
{
    partial class ConfirmOverwiteForm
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
            this.buttonYes = new System.Windows.Forms.Button();
            this.buttonAllYes = new System.Windows.Forms.Button();
            this.buttonOverwrite = new System.Windows.Forms.Button();
            this.buttonNo = new System.Windows.Forms.Button();
            this.buttonAllNo = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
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
            // buttonYes
            // 
            this.buttonYes.Location = new System.Drawing.Point(12, 84);
            this.buttonYes.Name = "buttonYes";
            this.buttonYes.Size = new System.Drawing.Size(75, 25);
            this.buttonYes.TabIndex = 3;
            this.buttonYes.Tag = Zalnodor.ConfirmDialogResult.Yes;
            this.buttonYes.Text = "Yes";
            this.buttonYes.UseVisualStyleBackColor = true;
            this.buttonYes.Click += new System.EventHandler(this.button_Click);
            // 
            // buttonAllYes
            // 
            this.buttonAllYes.Location = new System.Drawing.Point(93, 84);
            this.buttonAllYes.Name = "buttonAllYes";
            this.buttonAllYes.Size = new System.Drawing.Size(75, 25);
            this.buttonAllYes.TabIndex = 4;
            this.buttonAllYes.Tag = Zalnodor.ConfirmDialogResult.AllYes;
            this.buttonAllYes.Text = "Yes to all";
            this.buttonAllYes.UseVisualStyleBackColor = true;
            this.buttonAllYes.Click += new System.EventHandler(this.button_Click);
            // 
            // buttonOverwrite
            // 
            this.buttonOverwrite.Location = new System.Drawing.Point(174, 84);
            this.buttonOverwrite.Name = "buttonOverwrite";
            this.buttonOverwrite.Size = new System.Drawing.Size(75, 25);
            this.buttonOverwrite.TabIndex = 5;
            this.buttonOverwrite.Tag = Zalnodor.ConfirmDialogResult.Overwrite;
            this.buttonOverwrite.Text = "If newer";
            this.buttonOverwrite.UseVisualStyleBackColor = true;
            this.buttonOverwrite.Click += new System.EventHandler(this.button_Click);
            // 
            // buttonNo
            // 
            this.buttonNo.Location = new System.Drawing.Point(255, 84);
            this.buttonNo.Name = "buttonNo";
            this.buttonNo.Size = new System.Drawing.Size(75, 25);
            this.buttonNo.TabIndex = 6;
            this.buttonNo.Tag = Zalnodor.ConfirmDialogResult.No;
            this.buttonNo.Text = "No";
            this.buttonNo.UseVisualStyleBackColor = true;
            this.buttonNo.Click += new System.EventHandler(this.button_Click);
            // 
            // buttonAllNo
            // 
            this.buttonAllNo.Location = new System.Drawing.Point(336, 84);
            this.buttonAllNo.Name = "buttonAllNo";
            this.buttonAllNo.Size = new System.Drawing.Size(75, 25);
            this.buttonAllNo.TabIndex = 7;
            this.buttonAllNo.Tag = Zalnodor.ConfirmDialogResult.AllNo;
            this.buttonAllNo.Text = "No to all";
            this.buttonAllNo.UseVisualStyleBackColor = true;
            this.buttonAllNo.Click += new System.EventHandler(this.button_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(417, 84);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 25);
            this.buttonCancel.TabIndex = 8;
            this.buttonCancel.Tag = Zalnodor.ConfirmDialogResult.Cancel;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.button_Click);
            // 
            // ConfirmOverwiteForm
            // 
            this.AcceptButton = this.buttonYes;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(498, 121);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonAllNo);
            this.Controls.Add(this.buttonNo);
            this.Controls.Add(this.buttonOverwrite);
            this.Controls.Add(this.buttonAllYes);
            this.Controls.Add(this.buttonYes);
            this.Controls.Add(this.textBoxFilePath);
            this.Controls.Add(this.labelMessage);
            this.Controls.Add(this.pictureBoxSysIcon);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfirmOverwiteForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSysIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.PictureBox pictureBoxSysIcon;
        private System.Windows.Forms.Label labelMessage;
        private System.Windows.Forms.TextBox textBoxFilePath;
        private System.Windows.Forms.Button buttonYes;
        private System.Windows.Forms.Button buttonAllYes;
        private System.Windows.Forms.Button buttonOverwrite;
        private System.Windows.Forms.Button buttonNo;
        private System.Windows.Forms.Button buttonAllNo;
        private System.Windows.Forms.Button buttonCancel;
    }
}
