namespace Zalnodor
{
    partial class FlashUpdate_AlbumSelectForm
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
            this.components = new System.ComponentModel.Container();
            this.lblMessage = new System.Windows.Forms.Label();
            this.dataGridView = new System.Windows.Forms.DataGridView();
            this.Column_Enable = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.Column_AlbumArt = new System.Windows.Forms.DataGridViewImageColumn();
            this.Column_TocID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_AlbumID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_MediaNum = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Title = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_ArtistName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_TrackCount = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Button = new System.Windows.Forms.DataGridViewButtonColumn();
            this.contextMenuStripWebSearch = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.webSearchWikipediaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.webSearchAmazonToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.labelAlbumName = new System.Windows.Forms.Label();
            this.albumNameTextBox = new System.Windows.Forms.TextBox();
            this.labelArtistName = new System.Windows.Forms.Label();
            this.artistNameTextBox = new System.Windows.Forms.TextBox();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.contextMenuStripWebSearch.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblMessage
            // 
            this.lblMessage.Location = new System.Drawing.Point(12, 12);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(576, 20);
            this.lblMessage.TabIndex = 0;
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column_Enable,
            this.Column_AlbumArt,
            this.Column_TocID,
            this.Column_AlbumID,
            this.Column_MediaNum,
            this.Column_Title,
            this.Column_ArtistName,
            this.Column_TrackCount,
            this.Column_Button});
            this.dataGridView.ContextMenuStrip = this.contextMenuStripWebSearch;
            this.dataGridView.Location = new System.Drawing.Point(12, 36);
            this.dataGridView.MultiSelect = false;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.Size = new System.Drawing.Size(576, 260);
            this.dataGridView.TabIndex = 1;
            this.dataGridView.CurrentCellDirtyStateChanged += new System.EventHandler(this.dataGridView_CurrentCellDirtyStateChanged);
            this.dataGridView.DataBindingComplete += new System.Windows.Forms.DataGridViewBindingCompleteEventHandler(this.dataGridView_DataBindingComplete);
            this.dataGridView.SelectionChanged += new System.EventHandler(this.dataGridView_SelectionChanged);
            // 
            // Column_Enable
            // 
            this.Column_Enable.DataPropertyName = "Enabled";
            this.Column_Enable.HeaderText = "Write";
            this.Column_Enable.Name = "Column_Enable";
            this.Column_Enable.Width = 45;
            // 
            // Column_AlbumArt
            // 
            this.Column_AlbumArt.DataPropertyName = "AlbumArt";
            this.Column_AlbumArt.HeaderText = "Art";
            this.Column_AlbumArt.ImageLayout = System.Windows.Forms.DataGridViewImageCellLayout.Zoom;
            this.Column_AlbumArt.Name = "Column_AlbumArt";
            this.Column_AlbumArt.ReadOnly = true;
            this.Column_AlbumArt.Visible = false;
            this.Column_AlbumArt.Width = 48;
            // 
            // Column_TocID
            // 
            this.Column_TocID.DataPropertyName = "TocID";
            this.Column_TocID.HeaderText = "TOC";
            this.Column_TocID.Name = "Column_TocID";
            this.Column_TocID.ReadOnly = true;
            this.Column_TocID.Visible = false;
            // 
            // Column_AlbumID
            // 
            this.Column_AlbumID.DataPropertyName = "AlbumID";
            this.Column_AlbumID.HeaderText = "Album ID";
            this.Column_AlbumID.Name = "Column_AlbumID";
            this.Column_AlbumID.ReadOnly = true;
            this.Column_AlbumID.Visible = false;
            // 
            // Column_MediaNum
            // 
            this.Column_MediaNum.DataPropertyName = "MediaNum";
            this.Column_MediaNum.HeaderText = "Disc";
            this.Column_MediaNum.Name = "Column_MediaNum";
            this.Column_MediaNum.ReadOnly = true;
            this.Column_MediaNum.Visible = false;
            // 
            // Column_Title
            // 
            this.Column_Title.DataPropertyName = "Title";
            this.Column_Title.HeaderText = "Album";
            this.Column_Title.Name = "Column_Title";
            this.Column_Title.ReadOnly = true;
            this.Column_Title.Width = 200;
            // 
            // Column_ArtistName
            // 
            this.Column_ArtistName.DataPropertyName = "ArtistName";
            this.Column_ArtistName.HeaderText = "Artist";
            this.Column_ArtistName.Name = "Column_ArtistName";
            this.Column_ArtistName.ReadOnly = true;
            this.Column_ArtistName.Width = 170;
            // 
            // Column_TrackCount
            // 
            this.Column_TrackCount.DataPropertyName = "TrackCount";
            this.Column_TrackCount.HeaderText = "Tracks";
            this.Column_TrackCount.Name = "Column_TrackCount";
            this.Column_TrackCount.ReadOnly = true;
            this.Column_TrackCount.Width = 55;
            // 
            // Column_Button
            // 
            this.Column_Button.DataPropertyName = "SearchResult";
            this.Column_Button.HeaderText = "Other";
            this.Column_Button.Name = "Column_Button";
            this.Column_Button.Width = 50;
            // 
            // contextMenuStripWebSearch
            // 
            this.contextMenuStripWebSearch.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.webSearchWikipediaToolStripMenuItem,
            this.webSearchAmazonToolStripMenuItem});
            this.contextMenuStripWebSearch.Name = "contextMenuStripWebSearch";
            this.contextMenuStripWebSearch.Size = new System.Drawing.Size(220, 48);
            // 
            // webSearchWikipediaToolStripMenuItem
            // 
            this.webSearchWikipediaToolStripMenuItem.Name = "webSearchWikipediaToolStripMenuItem";
            this.webSearchWikipediaToolStripMenuItem.Size = new System.Drawing.Size(219, 22);
            // 
            // webSearchAmazonToolStripMenuItem
            // 
            this.webSearchAmazonToolStripMenuItem.Name = "webSearchAmazonToolStripMenuItem";
            this.webSearchAmazonToolStripMenuItem.Size = new System.Drawing.Size(219, 22);
            // 
            // labelAlbumName
            // 
            this.labelAlbumName.Location = new System.Drawing.Point(12, 307);
            this.labelAlbumName.Name = "labelAlbumName";
            this.labelAlbumName.Size = new System.Drawing.Size(60, 20);
            this.labelAlbumName.TabIndex = 2;
            this.labelAlbumName.Text = "Album:";
            // 
            // albumNameTextBox
            // 
            this.albumNameTextBox.Location = new System.Drawing.Point(76, 304);
            this.albumNameTextBox.Name = "albumNameTextBox";
            this.albumNameTextBox.ReadOnly = true;
            this.albumNameTextBox.Size = new System.Drawing.Size(512, 20);
            this.albumNameTextBox.TabIndex = 3;
            // 
            // labelArtistName
            // 
            this.labelArtistName.Location = new System.Drawing.Point(12, 333);
            this.labelArtistName.Name = "labelArtistName";
            this.labelArtistName.Size = new System.Drawing.Size(60, 20);
            this.labelArtistName.TabIndex = 4;
            this.labelArtistName.Text = "Artist:";
            // 
            // artistNameTextBox
            // 
            this.artistNameTextBox.Location = new System.Drawing.Point(76, 330);
            this.artistNameTextBox.Name = "artistNameTextBox";
            this.artistNameTextBox.ReadOnly = true;
            this.artistNameTextBox.Size = new System.Drawing.Size(512, 20);
            this.artistNameTextBox.TabIndex = 5;
            // 
            // buttonOk
            // 
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Location = new System.Drawing.Point(432, 362);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(75, 25);
            this.buttonOk.TabIndex = 6;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(513, 362);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 25);
            this.buttonCancel.TabIndex = 7;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // FlashUpdate_AlbumSelectForm
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(600, 399);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.artistNameTextBox);
            this.Controls.Add(this.labelArtistName);
            this.Controls.Add(this.albumNameTextBox);
            this.Controls.Add(this.labelAlbumName);
            this.Controls.Add(this.dataGridView);
            this.Controls.Add(this.lblMessage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FlashUpdate_AlbumSelectForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.contextMenuStripWebSearch.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        public System.Windows.Forms.Label lblMessage;
        public System.Windows.Forms.DataGridView dataGridView;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Column_Enable;
        private System.Windows.Forms.DataGridViewImageColumn Column_AlbumArt;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_TocID;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_AlbumID;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_MediaNum;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Title;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_ArtistName;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_TrackCount;
        private System.Windows.Forms.DataGridViewButtonColumn Column_Button;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripWebSearch;
        public System.Windows.Forms.ToolStripMenuItem webSearchWikipediaToolStripMenuItem;
        public System.Windows.Forms.ToolStripMenuItem webSearchAmazonToolStripMenuItem;
        private System.Windows.Forms.Label labelAlbumName;
        public System.Windows.Forms.TextBox albumNameTextBox;
        private System.Windows.Forms.Label labelArtistName;
        public System.Windows.Forms.TextBox artistNameTextBox;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;
    }
}
