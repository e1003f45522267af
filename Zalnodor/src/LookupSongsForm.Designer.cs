namespace Zalnodor
{
    partial class LookupSongsForm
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
            this.labelMessage = new System.Windows.Forms.Label();
            this.dataGridView = new System.Windows.Forms.DataGridView();
            this.Column_Apply = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.Column_SongName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_ArtistName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Status = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_FoundSongName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_FoundArtistName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_FoundAlbumName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.buttonSuspend = new System.Windows.Forms.Button();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // labelMessage
            // 
            this.labelMessage.Location = new System.Drawing.Point(12, 12);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Size = new System.Drawing.Size(636, 20);
            this.labelMessage.TabIndex = 0;
            this.labelMessage.Text = "The selected songs are looked up by their sound. Tick the songs whose found information is to be used.";
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column_Apply,
            this.Column_SongName,
            this.Column_ArtistName,
            this.Column_Status,
            this.Column_FoundSongName,
            this.Column_FoundArtistName,
            this.Column_FoundAlbumName});
            this.dataGridView.Location = new System.Drawing.Point(12, 36);
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.Size = new System.Drawing.Size(660, 280);
            this.dataGridView.TabIndex = 1;
            // 
            // Column_Apply
            // 
            this.Column_Apply.HeaderText = "Use";
            this.Column_Apply.Name = "Column_Apply";
            this.Column_Apply.Width = 40;
            // 
            // Column_SongName
            // 
            this.Column_SongName.HeaderText = "Title";
            this.Column_SongName.Name = "Column_SongName";
            this.Column_SongName.ReadOnly = true;
            this.Column_SongName.Width = 130;
            // 
            // Column_ArtistName
            // 
            this.Column_ArtistName.HeaderText = "Artist";
            this.Column_ArtistName.Name = "Column_ArtistName";
            this.Column_ArtistName.ReadOnly = true;
            this.Column_ArtistName.Width = 100;
            // 
            // Column_Status
            // 
            this.Column_Status.HeaderText = "Status";
            this.Column_Status.Name = "Column_Status";
            this.Column_Status.ReadOnly = true;
            this.Column_Status.Width = 80;
            // 
            // Column_FoundSongName
            // 
            this.Column_FoundSongName.HeaderText = "Found title";
            this.Column_FoundSongName.Name = "Column_FoundSongName";
            this.Column_FoundSongName.ReadOnly = true;
            this.Column_FoundSongName.Width = 110;
            // 
            // Column_FoundArtistName
            // 
            this.Column_FoundArtistName.HeaderText = "Found artist";
            this.Column_FoundArtistName.Name = "Column_FoundArtistName";
            this.Column_FoundArtistName.ReadOnly = true;
            this.Column_FoundArtistName.Width = 90;
            // 
            // Column_FoundAlbumName
            // 
            this.Column_FoundAlbumName.HeaderText = "Found album";
            this.Column_FoundAlbumName.Name = "Column_FoundAlbumName";
            this.Column_FoundAlbumName.ReadOnly = true;
            this.Column_FoundAlbumName.Width = 90;
            // 
            // buttonSuspend
            // 
            this.buttonSuspend.Location = new System.Drawing.Point(12, 326);
            this.buttonSuspend.Name = "buttonSuspend";
            this.buttonSuspend.Size = new System.Drawing.Size(120, 25);
            this.buttonSuspend.TabIndex = 2;
            this.buttonSuspend.UseVisualStyleBackColor = true;
            this.buttonSuspend.Click += new System.EventHandler(this.buttonSuspend_Click);
            // 
            // buttonOk
            // 
            this.buttonOk.Location = new System.Drawing.Point(516, 326);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(75, 25);
            this.buttonOk.TabIndex = 3;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(597, 326);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 25);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // LookupSongsForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(684, 363);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LookupSongsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonSuspend);
            this.Controls.Add(this.dataGridView);
            this.Controls.Add(this.labelMessage);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelMessage;
        private System.Windows.Forms.DataGridView dataGridView;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Column_Apply;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_SongName;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_ArtistName;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Status;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_FoundSongName;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_FoundArtistName;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_FoundAlbumName;
        private System.Windows.Forms.Button buttonSuspend;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;
    }
}
