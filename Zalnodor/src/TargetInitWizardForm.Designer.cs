namespace Zalnodor
{
    partial class TargetInitWizardForm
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
            this.labelDescription = new System.Windows.Forms.Label();
            this.labelName = new System.Windows.Forms.Label();
            this.textBoxTargetName = new System.Windows.Forms.TextBox();
            this.labelModel = new System.Windows.Forms.Label();
            this.textBoxModel = new System.Windows.Forms.TextBox();
            this.buttonBrowseModel = new System.Windows.Forms.Button();
            this.labelIcon = new System.Windows.Forms.Label();
            this.pictureBoxIcon = new System.Windows.Forms.PictureBox();
            this.buttonChangeIcon = new System.Windows.Forms.Button();
            this.labelCapacity = new System.Windows.Forms.Label();
            this.labelCapacityValue = new System.Windows.Forms.Label();
            this.labelFree = new System.Windows.Forms.Label();
            this.labelFreeValue = new System.Windows.Forms.Label();
            this.labelSerial = new System.Windows.Forms.Label();
            this.labelSerialValue = new System.Windows.Forms.Label();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // labelDescription
            // 
            this.labelDescription.Location = new System.Drawing.Point(12, 12);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new System.Drawing.Size(356, 32);
            this.labelDescription.TabIndex = 0;
            this.labelDescription.Text = "Register this player as a target. Enter its name and choose its model and icon.";
            // 
            // labelName
            // 
            this.labelName.Location = new System.Drawing.Point(12, 55);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(80, 20);
            this.labelName.TabIndex = 1;
            this.labelName.Text = "Name:";
            // 
            // textBoxTargetName
            // 
            this.textBoxTargetName.Location = new System.Drawing.Point(96, 52);
            this.textBoxTargetName.MaxLength = 64;
            this.textBoxTargetName.Name = "textBoxTargetName";
            this.textBoxTargetName.Size = new System.Drawing.Size(272, 20);
            this.textBoxTargetName.TabIndex = 2;
            // 
            // labelModel
            // 
            this.labelModel.Location = new System.Drawing.Point(12, 85);
            this.labelModel.Name = "labelModel";
            this.labelModel.Size = new System.Drawing.Size(80, 20);
            this.labelModel.TabIndex = 3;
            this.labelModel.Text = "Model:";
            // 
            // textBoxModel
            // 
            this.textBoxModel.Location = new System.Drawing.Point(96, 82);
            this.textBoxModel.Name = "textBoxModel";
            this.textBoxModel.ReadOnly = true;
            this.textBoxModel.Size = new System.Drawing.Size(191, 20);
            this.textBoxModel.TabIndex = 4;
            // 
            // buttonBrowseModel
            // 
            this.buttonBrowseModel.Location = new System.Drawing.Point(293, 80);
            this.buttonBrowseModel.Name = "buttonBrowseModel";
            this.buttonBrowseModel.Size = new System.Drawing.Size(75, 25);
            this.buttonBrowseModel.TabIndex = 5;
            this.buttonBrowseModel.Text = "Browse...";
            this.buttonBrowseModel.UseVisualStyleBackColor = true;
            this.buttonBrowseModel.Click += new System.EventHandler(this.buttonBrowseModel_Click);
            // 
            // labelIcon
            // 
            this.labelIcon.Location = new System.Drawing.Point(12, 118);
            this.labelIcon.Name = "labelIcon";
            this.labelIcon.Size = new System.Drawing.Size(80, 20);
            this.labelIcon.TabIndex = 6;
            this.labelIcon.Text = "Icon:";
            // 
            // pictureBoxIcon
            // 
            this.pictureBoxIcon.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBoxIcon.Location = new System.Drawing.Point(96, 112);
            this.pictureBoxIcon.Name = "pictureBoxIcon";
            this.pictureBoxIcon.Size = new System.Drawing.Size(34, 34);
            this.pictureBoxIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBoxIcon.TabIndex = 7;
            this.pictureBoxIcon.TabStop = false;
            // 
            // buttonChangeIcon
            // 
            this.buttonChangeIcon.Location = new System.Drawing.Point(140, 116);
            this.buttonChangeIcon.Name = "buttonChangeIcon";
            this.buttonChangeIcon.Size = new System.Drawing.Size(75, 25);
            this.buttonChangeIcon.TabIndex = 8;
            this.buttonChangeIcon.Text = "Change...";
            this.buttonChangeIcon.UseVisualStyleBackColor = true;
            this.buttonChangeIcon.Click += new System.EventHandler(this.buttonChangeIcon_Click);
            // 
            // labelCapacity
            // 
            this.labelCapacity.Location = new System.Drawing.Point(12, 158);
            this.labelCapacity.Name = "labelCapacity";
            this.labelCapacity.Size = new System.Drawing.Size(80, 20);
            this.labelCapacity.TabIndex = 9;
            this.labelCapacity.Text = "Capacity:";
            // 
            // labelCapacityValue
            // 
            this.labelCapacityValue.Location = new System.Drawing.Point(96, 158);
            this.labelCapacityValue.Name = "labelCapacityValue";
            this.labelCapacityValue.Size = new System.Drawing.Size(272, 20);
            this.labelCapacityValue.TabIndex = 10;
            // 
            // labelFree
            // 
            this.labelFree.Location = new System.Drawing.Point(12, 180);
            this.labelFree.Name = "labelFree";
            this.labelFree.Size = new System.Drawing.Size(80, 20);
            this.labelFree.TabIndex = 11;
            this.labelFree.Text = "Free space:";
            // 
            // labelFreeValue
            // 
            this.labelFreeValue.Location = new System.Drawing.Point(96, 180);
            this.labelFreeValue.Name = "labelFreeValue";
            this.labelFreeValue.Size = new System.Drawing.Size(272, 20);
            this.labelFreeValue.TabIndex = 12;
            // 
            // labelSerial
            // 
            this.labelSerial.Location = new System.Drawing.Point(12, 202);
            this.labelSerial.Name = "labelSerial";
            this.labelSerial.Size = new System.Drawing.Size(80, 20);
            this.labelSerial.TabIndex = 13;
            this.labelSerial.Text = "Serial:";
            // 
            // labelSerialValue
            // 
            this.labelSerialValue.Location = new System.Drawing.Point(96, 202);
            this.labelSerialValue.Name = "labelSerialValue";
            this.labelSerialValue.Size = new System.Drawing.Size(272, 20);
            this.labelSerialValue.TabIndex = 14;
            // 
            // buttonOk
            // 
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Location = new System.Drawing.Point(212, 234);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(75, 25);
            this.buttonOk.TabIndex = 15;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(293, 234);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 25);
            this.buttonCancel.TabIndex = 16;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // TargetInitWizardForm
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(380, 271);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.labelSerialValue);
            this.Controls.Add(this.labelSerial);
            this.Controls.Add(this.labelFreeValue);
            this.Controls.Add(this.labelFree);
            this.Controls.Add(this.labelCapacityValue);
            this.Controls.Add(this.labelCapacity);
            this.Controls.Add(this.buttonChangeIcon);
            this.Controls.Add(this.pictureBoxIcon);
            this.Controls.Add(this.labelIcon);
            this.Controls.Add(this.buttonBrowseModel);
            this.Controls.Add(this.textBoxModel);
            this.Controls.Add(this.labelModel);
            this.Controls.Add(this.textBoxTargetName);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.labelDescription);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TargetInitWizardForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelDescription;
        private System.Windows.Forms.Label labelName;
        private System.Windows.Forms.TextBox textBoxTargetName;
        private System.Windows.Forms.Label labelModel;
        private System.Windows.Forms.TextBox textBoxModel;
        private System.Windows.Forms.Button buttonBrowseModel;
        private System.Windows.Forms.Label labelIcon;
        private System.Windows.Forms.PictureBox pictureBoxIcon;
        private System.Windows.Forms.Button buttonChangeIcon;
        private System.Windows.Forms.Label labelCapacity;
        private System.Windows.Forms.Label labelCapacityValue;
        private System.Windows.Forms.Label labelFree;
        private System.Windows.Forms.Label labelFreeValue;
        private System.Windows.Forms.Label labelSerial;
        private System.Windows.Forms.Label labelSerialValue;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;
    }
}
