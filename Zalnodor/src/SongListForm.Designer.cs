namespace Zalnodor
{
    partial class SongListForm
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
            this.listViewSongs = new System.Windows.Forms.ListView();
            this.columnHeaderSongName = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderArtistName = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderAlbumName = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderFileName = new System.Windows.Forms.ColumnHeader();
            this.buttonOk = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelMessage
            // 
            this.labelMessage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.labelMessage.Location = new System.Drawing.Point(12, 12);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Size = new System.Drawing.Size(536, 32);
            this.labelMessage.TabIndex = 0;
            // 
            // listViewSongs
            // 
            this.listViewSongs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.listViewSongs.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderSongName,
            this.columnHeaderArtistName,
            this.columnHeaderAlbumName,
            this.columnHeaderFileName});
            this.listViewSongs.FullRowSelect = true;
            this.listViewSongs.Location = new System.Drawing.Point(12, 48);
            this.listViewSongs.Name = "listViewSongs";
            this.listViewSongs.Size = new System.Drawing.Size(536, 260);
            this.listViewSongs.TabIndex = 1;
            this.listViewSongs.UseCompatibleStateImageBehavior = false;
            this.listViewSongs.View = System.Windows.Forms.View.Details;
            // 
            // columnHeaderSongName
            // 
            this.columnHeaderSongName.Text = "Title";
            this.columnHeaderSongName.Width = 150;
            // 
            // columnHeaderArtistName
            // 
            this.columnHeaderArtistName.Text = "Artist";
            this.columnHeaderArtistName.Width = 110;
            // 
            // columnHeaderAlbumName
            // 
            this.columnHeaderAlbumName.Text = "Album";
            this.columnHeaderAlbumName.Width = 110;
            // 
            // columnHeaderFileName
            // 
            this.columnHeaderFileName.Text = "File name";
            this.columnHeaderFileName.Width = 150;
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Location = new System.Drawing.Point(473, 318);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(75, 25);
            this.buttonOk.TabIndex = 2;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            // 
            // SongListForm
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.CancelButton = this.buttonOk;
            this.ClientSize = new System.Drawing.Size(560, 355);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.listViewSongs);
            this.Controls.Add(this.labelMessage);
            this.MinimizeBox = false;
            this.Name = "SongListForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label labelMessage;
        private System.Windows.Forms.ListView listViewSongs;
        private System.Windows.Forms.ColumnHeader columnHeaderSongName;
        private System.Windows.Forms.ColumnHeader columnHeaderArtistName;
        private System.Windows.Forms.ColumnHeader columnHeaderAlbumName;
        private System.Windows.Forms.ColumnHeader columnHeaderFileName;
        private System.Windows.Forms.Button buttonOk;
    }
}
