namespace Zalnodor
{
    partial class ConfirmImportFileOverwriteForm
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
            this.labelDescription = new System.Windows.Forms.Label();
            this.textBoxFilePath = new System.Windows.Forms.TextBox();
            this.buttonYes = new System.Windows.Forms.Button();
            this.buttonYesToAll = new System.Windows.Forms.Button();
            this.buttonNo = new System.Windows.Forms.Button();
            this.buttonNoToAll = new System.Windows.Forms.Button();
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
            // labelDescription
            // 
            this.labelDescription.Location = new System.Drawing.Point(56, 12);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new System.Drawing.Size(340, 32);
            this.labelDescription.TabIndex = 1;
            // 
            // textBoxFilePath
            // 
            this.textBoxFilePath.Location = new System.Drawing.Point(56, 50);
            this.textBoxFilePath.Name = "textBoxFilePath";
            this.textBoxFilePath.ReadOnly = true;
            this.textBoxFilePath.Size = new System.Drawing.Size(340, 20);
            this.textBoxFilePath.TabIndex = 2;
            // 
            // buttonYes
            // 
            this.buttonYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.buttonYes.Location = new System.Drawing.Point(76, 84);
            this.buttonYes.Name = "buttonYes";
            this.buttonYes.Size = new System.Drawing.Size(75, 25);
            this.buttonYes.TabIndex = 3;
            this.buttonYes.Text = "Yes";
            this.buttonYes.UseVisualStyleBackColor = true;
            // 
            // buttonYesToAll
            // 
            this.buttonYesToAll.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonYesToAll.Location = new System.Drawing.Point(157, 84);
            this.buttonYesToAll.Name = "buttonYesToAll";
            this.buttonYesToAll.Size = new System.Drawing.Size(75, 25);
            this.buttonYesToAll.TabIndex = 4;
            this.buttonYesToAll.Text = "Yes to all";
            this.buttonYesToAll.UseVisualStyleBackColor = true;
            // 
            // buttonNo
            // 
            this.buttonNo.DialogResult = System.Windows.Forms.DialogResult.No;
            this.buttonNo.Location = new System.Drawing.Point(238, 84);
            this.buttonNo.Name = "buttonNo";
            this.buttonNo.Size = new System.Drawing.Size(75, 25);
            this.buttonNo.TabIndex = 5;
            this.buttonNo.Text = "No";
            this.buttonNo.UseVisualStyleBackColor = true;
            // 
            // buttonNoToAll
            // 
            this.buttonNoToAll.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonNoToAll.Location = new System.Drawing.Point(319, 84);
            this.buttonNoToAll.Name = "buttonNoToAll";
            this.buttonNoToAll.Size = new System.Drawing.Size(75, 25);
            this.buttonNoToAll.TabIndex = 6;
            this.buttonNoToAll.Text = "No to all";
            this.buttonNoToAll.UseVisualStyleBackColor = true;
            // 
            // ConfirmImportFileOverwriteForm
            // 
            this.AcceptButton = this.buttonYes;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(408, 121);
            this.Controls.Add(this.buttonNoToAll);
            this.Controls.Add(this.buttonNo);
            this.Controls.Add(this.buttonYesToAll);
            this.Controls.Add(this.buttonYes);
            this.Controls.Add(this.textBoxFilePath);
            this.Controls.Add(this.labelDescription);
            this.Controls.Add(this.pictureBoxSysIcon);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfirmImportFileOverwriteForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSysIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.PictureBox pictureBoxSysIcon;
        private System.Windows.Forms.Label labelDescription;
        private System.Windows.Forms.TextBox textBoxFilePath;
        private System.Windows.Forms.Button buttonYes;
        private System.Windows.Forms.Button buttonYesToAll;
        private System.Windows.Forms.Button buttonNo;
        private System.Windows.Forms.Button buttonNoToAll;
    }
}
