namespace Zalnodor
{
    partial class ConfirmFlushUpdateForm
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
            this.radioButtonUpdate = new System.Windows.Forms.RadioButton();
            this.radioButtonPending = new System.Windows.Forms.RadioButton();
            this.radioButtonDelete = new System.Windows.Forms.RadioButton();
            this.buttonYes = new System.Windows.Forms.Button();
            this.buttonNo = new System.Windows.Forms.Button();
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
            this.labelMessage.Size = new System.Drawing.Size(300, 32);
            this.labelMessage.TabIndex = 1;
            this.labelMessage.Text = "The player asks for its database to be updated. What do you want to do?";
            // 
            // radioButtonUpdate
            // 
            this.radioButtonUpdate.Location = new System.Drawing.Point(64, 52);
            this.radioButtonUpdate.Name = "radioButtonUpdate";
            this.radioButtonUpdate.Size = new System.Drawing.Size(290, 20);
            this.radioButtonUpdate.TabIndex = 2;
            this.radioButtonUpdate.TabStop = true;
            this.radioButtonUpdate.Text = "Update the database now";
            this.radioButtonUpdate.UseVisualStyleBackColor = true;
            // 
            // radioButtonPending
            // 
            this.radioButtonPending.Location = new System.Drawing.Point(64, 76);
            this.radioButtonPending.Name = "radioButtonPending";
            this.radioButtonPending.Size = new System.Drawing.Size(290, 20);
            this.radioButtonPending.TabIndex = 3;
            this.radioButtonPending.TabStop = true;
            this.radioButtonPending.Text = "Update it later";
            this.radioButtonPending.UseVisualStyleBackColor = true;
            // 
            // radioButtonDelete
            // 
            this.radioButtonDelete.Location = new System.Drawing.Point(64, 100);
            this.radioButtonDelete.Name = "radioButtonDelete";
            this.radioButtonDelete.Size = new System.Drawing.Size(290, 20);
            this.radioButtonDelete.TabIndex = 4;
            this.radioButtonDelete.TabStop = true;
            this.radioButtonDelete.Text = "Delete the update request";
            this.radioButtonDelete.UseVisualStyleBackColor = true;
            // 
            // buttonYes
            // 
            this.buttonYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.buttonYes.Location = new System.Drawing.Point(200, 132);
            this.buttonYes.Name = "buttonYes";
            this.buttonYes.Size = new System.Drawing.Size(75, 25);
            this.buttonYes.TabIndex = 5;
            this.buttonYes.Text = "OK";
            this.buttonYes.UseVisualStyleBackColor = true;
            // 
            // buttonNo
            // 
            this.buttonNo.DialogResult = System.Windows.Forms.DialogResult.No;
            this.buttonNo.Location = new System.Drawing.Point(281, 132);
            this.buttonNo.Name = "buttonNo";
            this.buttonNo.Size = new System.Drawing.Size(75, 25);
            this.buttonNo.TabIndex = 6;
            this.buttonNo.Text = "Cancel";
            this.buttonNo.UseVisualStyleBackColor = true;
            // 
            // ConfirmFlushUpdateForm
            // 
            this.AcceptButton = this.buttonYes;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.CancelButton = this.buttonNo;
            this.ClientSize = new System.Drawing.Size(368, 169);
            this.Controls.Add(this.buttonNo);
            this.Controls.Add(this.buttonYes);
            this.Controls.Add(this.radioButtonDelete);
            this.Controls.Add(this.radioButtonPending);
            this.Controls.Add(this.radioButtonUpdate);
            this.Controls.Add(this.labelMessage);
            this.Controls.Add(this.pictureBoxSysIcon);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfirmFlushUpdateForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSysIcon)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.PictureBox pictureBoxSysIcon;
        private System.Windows.Forms.Label labelMessage;
        private System.Windows.Forms.RadioButton radioButtonUpdate;
        private System.Windows.Forms.RadioButton radioButtonPending;
        private System.Windows.Forms.RadioButton radioButtonDelete;
        private System.Windows.Forms.Button buttonYes;
        private System.Windows.Forms.Button buttonNo;
    }
}
