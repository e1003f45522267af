namespace Zalnodor
{
    partial class PropertySettingForm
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
            this.labelSongName = new System.Windows.Forms.Label();
            this.textBoxSongName = new System.Windows.Forms.TextBox();
            this.labelArtist = new System.Windows.Forms.Label();
            this.textBoxArtist = new System.Windows.Forms.TextBox();
            this.labelAlbum = new System.Windows.Forms.Label();
            this.textBoxAlbum = new System.Windows.Forms.TextBox();
            this.labelGenre = new System.Windows.Forms.Label();
            this.comboBoxGenre = new Zalnodor.Controls.IxdavoGenreComboBox();
            this.labelYear = new System.Windows.Forms.Label();
            this.comboBoxYear = new Zalnodor.Controls.IxdavoNumericComboBox();
            this.labelTrackNumber = new System.Windows.Forms.Label();
            this.comboBoxTrackNumber = new Zalnodor.Controls.IxdavoNumericComboBox();
            this.labelComposer = new System.Windows.Forms.Label();
            this.textBoxComposer = new System.Windows.Forms.TextBox();
            this.labelRating = new System.Windows.Forms.Label();
            this.starRatingButton = new Zalnodor.Controls.IxdavoStarRatingButton();
            this.labelComment = new System.Windows.Forms.Label();
            this.textBoxComment = new System.Windows.Forms.TextBox();
            this.groupBoxAlbumArt = new System.Windows.Forms.GroupBox();
            this.albumArtPictureBox = new Zalnodor.Controls.IxdavoAlbumArtPictureBox();
            this.buttonReference = new System.Windows.Forms.Button();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.groupBoxFileInfo = new System.Windows.Forms.GroupBox();
            this.labelFilePath = new System.Windows.Forms.Label();
            this.textBoxFilePathValue = new System.Windows.Forms.TextBox();
            this.labelSize = new System.Windows.Forms.Label();
            this.labelSizeValue = new System.Windows.Forms.Label();
            this.labelDuration = new System.Windows.Forms.Label();
            this.labelDurationValue = new System.Windows.Forms.Label();
            this.labelFormat = new System.Windows.Forms.Label();
            this.labelFormatValue = new System.Windows.Forms.Label();
            this.labelDrm = new System.Windows.Forms.Label();
            this.labelDrmValue = new System.Windows.Forms.Label();
            this.contextMenuWebSearch = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.contextMenuWebSearch_Artist = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuWebSearch_Album = new System.Windows.Forms.ToolStripMenuItem();
            this.buttonEditExtensionInfo = new System.Windows.Forms.Button();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.groupBoxAlbumArt.SuspendLayout();
            this.groupBoxFileInfo.SuspendLayout();
            this.contextMenuWebSearch.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.albumArtPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // labelSongName
            // 
            this.labelSongName.Location = new System.Drawing.Point(12, 15);
            this.labelSongName.Name = "labelSongName";
            this.labelSongName.Size = new System.Drawing.Size(80, 20);
            this.labelSongName.TabIndex = 0;
            this.labelSongName.Text = "Title:";
            // 
            // textBoxSongName
            // 
            this.textBoxSongName.Location = new System.Drawing.Point(96, 12);
            this.textBoxSongName.Name = "textBoxSongName";
            this.textBoxSongName.Size = new System.Drawing.Size(220, 20);
            this.textBoxSongName.TabIndex = 1;
            // 
            // labelArtist
            // 
            this.labelArtist.Location = new System.Drawing.Point(12, 43);
            this.labelArtist.Name = "labelArtist";
            this.labelArtist.Size = new System.Drawing.Size(80, 20);
            this.labelArtist.TabIndex = 2;
            this.labelArtist.Text = "Artist:";
            // 
            // textBoxArtist
            // 
            this.textBoxArtist.ContextMenuStrip = this.contextMenuWebSearch;
            this.textBoxArtist.Location = new System.Drawing.Point(96, 40);
            this.textBoxArtist.Name = "textBoxArtist";
            this.textBoxArtist.Size = new System.Drawing.Size(220, 20);
            this.textBoxArtist.TabIndex = 3;
            // 
            // labelAlbum
            // 
            this.labelAlbum.Location = new System.Drawing.Point(12, 71);
            this.labelAlbum.Name = "labelAlbum";
            this.labelAlbum.Size = new System.Drawing.Size(80, 20);
            this.labelAlbum.TabIndex = 4;
            this.labelAlbum.Text = "Album:";
            // 
            // textBoxAlbum
            // 
            this.textBoxAlbum.ContextMenuStrip = this.contextMenuWebSearch;
            this.textBoxAlbum.Location = new System.Drawing.Point(96, 68);
            this.textBoxAlbum.Name = "textBoxAlbum";
            this.textBoxAlbum.Size = new System.Drawing.Size(220, 20);
            this.textBoxAlbum.TabIndex = 5;
            // 
            // labelGenre
            // 
            this.labelGenre.Location = new System.Drawing.Point(12, 99);
            this.labelGenre.Name = "labelGenre";
            this.labelGenre.Size = new System.Drawing.Size(80, 20);
            this.labelGenre.TabIndex = 6;
            this.labelGenre.Text = "Genre:";
            // 
            // comboBoxGenre
            // 
            this.comboBoxGenre.Location = new System.Drawing.Point(96, 96);
            this.comboBoxGenre.Name = "comboBoxGenre";
            this.comboBoxGenre.Size = new System.Drawing.Size(220, 21);
            this.comboBoxGenre.Sorted = true;
            this.comboBoxGenre.TabIndex = 7;
            // 
            // labelYear
            // 
            this.labelYear.Location = new System.Drawing.Point(12, 127);
            this.labelYear.Name = "labelYear";
            this.labelYear.Size = new System.Drawing.Size(80, 20);
            this.labelYear.TabIndex = 8;
            this.labelYear.Text = "Year:";
            // 
            // comboBoxYear
            // 
            this.comboBoxYear.FormattingEnabled = true;
            this.comboBoxYear.Location = new System.Drawing.Point(96, 124);
            this.comboBoxYear.MaxValue = 9999;
            this.comboBoxYear.MinValue = 0;
            this.comboBoxYear.Name = "comboBoxYear";
            this.comboBoxYear.Size = new System.Drawing.Size(80, 21);
            this.comboBoxYear.Sorted = true;
            this.comboBoxYear.TabIndex = 9;
            // 
            // labelTrackNumber
            // 
            this.labelTrackNumber.Location = new System.Drawing.Point(190, 127);
            this.labelTrackNumber.Name = "labelTrackNumber";
            this.labelTrackNumber.Size = new System.Drawing.Size(60, 20);
            this.labelTrackNumber.TabIndex = 10;
            this.labelTrackNumber.Text = "Track:";
            // 
            // comboBoxTrackNumber
            // 
            this.comboBoxTrackNumber.FormattingEnabled = true;
            this.comboBoxTrackNumber.Location = new System.Drawing.Point(256, 124);
            this.comboBoxTrackNumber.MaxValue = 2147483647;
            this.comboBoxTrackNumber.MinValue = 0;
            this.comboBoxTrackNumber.Name = "comboBoxTrackNumber";
            this.comboBoxTrackNumber.Size = new System.Drawing.Size(60, 21);
            this.comboBoxTrackNumber.TabIndex = 11;
            // 
            // labelComposer
            // 
            this.labelComposer.Location = new System.Drawing.Point(12, 155);
            this.labelComposer.Name = "labelComposer";
            this.labelComposer.Size = new System.Drawing.Size(80, 20);
            this.labelComposer.TabIndex = 12;
            this.labelComposer.Text = "Composer:";
            // 
            // textBoxComposer
            // 
            this.textBoxComposer.Location = new System.Drawing.Point(96, 152);
            this.textBoxComposer.Name = "textBoxComposer";
            this.textBoxComposer.Size = new System.Drawing.Size(220, 20);
            this.textBoxComposer.TabIndex = 13;
            // 
            // labelRating
            // 
            this.labelRating.Location = new System.Drawing.Point(12, 183);
            this.labelRating.Name = "labelRating";
            this.labelRating.Size = new System.Drawing.Size(80, 20);
            this.labelRating.TabIndex = 14;
            this.labelRating.Text = "Rating:";
            // 
            // starRatingButton
            // 
            this.starRatingButton.DrawClearButton = true;
            this.starRatingButton.Location = new System.Drawing.Point(96, 180);
            this.starRatingButton.Name = "starRatingButton";
            this.starRatingButton.NumberOfStars = 5;
            this.starRatingButton.SelectedStars = 0;
            this.starRatingButton.Size = new System.Drawing.Size(110, 20);
            this.starRatingButton.TabStop = false;
            // 
            // labelComment
            // 
            this.labelComment.Location = new System.Drawing.Point(12, 211);
            this.labelComment.Name = "labelComment";
            this.labelComment.Size = new System.Drawing.Size(80, 20);
            this.labelComment.Text = "Comment:";
            // 
            // textBoxComment
            // 
            this.textBoxComment.Location = new System.Drawing.Point(96, 208);
            this.textBoxComment.Name = "textBoxComment";
            this.textBoxComment.Size = new System.Drawing.Size(352, 20);
            this.textBoxComment.TabIndex = 14;
            // 
            // groupBoxAlbumArt
            // 
            this.groupBoxAlbumArt.Controls.Add(this.buttonDelete);
            this.groupBoxAlbumArt.Controls.Add(this.buttonReference);
            this.groupBoxAlbumArt.Controls.Add(this.albumArtPictureBox);
            this.groupBoxAlbumArt.Location = new System.Drawing.Point(330, 6);
            this.groupBoxAlbumArt.Name = "groupBoxAlbumArt";
            this.groupBoxAlbumArt.Size = new System.Drawing.Size(118, 160);
            this.groupBoxAlbumArt.TabStop = false;
            this.groupBoxAlbumArt.Text = "Album art";
            // 
            // albumArtPictureBox
            // 
            this.albumArtPictureBox.BackColor = System.Drawing.Color.White;
            this.albumArtPictureBox.BackgroundImage = global::Zalnodor.CommonImageResource.icon_jacket;
            this.albumArtPictureBox.Location = new System.Drawing.Point(9, 20);
            this.albumArtPictureBox.Name = "albumArtPictureBox";
            this.albumArtPictureBox.Size = new System.Drawing.Size(100, 100);
            this.albumArtPictureBox.TabStop = false;
            // 
            // buttonReference
            // 
            this.buttonReference.Location = new System.Drawing.Point(9, 126);
            this.buttonReference.Name = "buttonReference";
            this.buttonReference.Size = new System.Drawing.Size(49, 25);
            this.buttonReference.TabIndex = 15;
            this.buttonReference.Text = "Browse";
            this.buttonReference.UseVisualStyleBackColor = true;
            this.buttonReference.Click += new System.EventHandler(this.buttonReference_Click);
            // 
            // buttonDelete
            // 
            this.buttonDelete.Location = new System.Drawing.Point(60, 126);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new System.Drawing.Size(49, 25);
            this.buttonDelete.TabIndex = 16;
            this.buttonDelete.Text = "Delete";
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // groupBoxFileInfo
            // 
            this.groupBoxFileInfo.Controls.Add(this.labelDrmValue);
            this.groupBoxFileInfo.Controls.Add(this.labelDrm);
            this.groupBoxFileInfo.Controls.Add(this.labelFormatValue);
            this.groupBoxFileInfo.Controls.Add(this.labelFormat);
            this.groupBoxFileInfo.Controls.Add(this.labelDurationValue);
            this.groupBoxFileInfo.Controls.Add(this.labelDuration);
            this.groupBoxFileInfo.Controls.Add(this.labelSizeValue);
            this.groupBoxFileInfo.Controls.Add(this.labelSize);
            this.groupBoxFileInfo.Controls.Add(this.textBoxFilePathValue);
            this.groupBoxFileInfo.Controls.Add(this.labelFilePath);
            this.groupBoxFileInfo.Location = new System.Drawing.Point(12, 238);
            this.groupBoxFileInfo.Name = "groupBoxFileInfo";
            this.groupBoxFileInfo.Size = new System.Drawing.Size(436, 128);
            this.groupBoxFileInfo.TabStop = false;
            this.groupBoxFileInfo.Text = "File";
            // 
            // labelFilePath
            // 
            this.labelFilePath.Location = new System.Drawing.Point(8, 19);
            this.labelFilePath.Name = "labelFilePath";
            this.labelFilePath.Size = new System.Drawing.Size(80, 20);
            this.labelFilePath.TabIndex = 17;
            this.labelFilePath.Text = "File path:";
            // 
            // textBoxFilePathValue
            // 
            this.textBoxFilePathValue.Location = new System.Drawing.Point(92, 17);
            this.textBoxFilePathValue.Name = "textBoxFilePathValue";
            this.textBoxFilePathValue.ReadOnly = true;
            this.textBoxFilePathValue.Size = new System.Drawing.Size(336, 20);
            this.textBoxFilePathValue.TabIndex = 18;
            // 
            // labelSize
            // 
            this.labelSize.Location = new System.Drawing.Point(8, 45);
            this.labelSize.Name = "labelSize";
            this.labelSize.Size = new System.Drawing.Size(80, 20);
            this.labelSize.TabIndex = 19;
            this.labelSize.Text = "Size:";
            // 
            // labelSizeValue
            // 
            this.labelSizeValue.Location = new System.Drawing.Point(92, 45);
            this.labelSizeValue.Name = "labelSizeValue";
            this.labelSizeValue.Size = new System.Drawing.Size(336, 20);
            this.labelSizeValue.TabIndex = 20;
            // 
            // labelDuration
            // 
            this.labelDuration.Location = new System.Drawing.Point(8, 65);
            this.labelDuration.Name = "labelDuration";
            this.labelDuration.Size = new System.Drawing.Size(80, 20);
            this.labelDuration.TabIndex = 21;
            this.labelDuration.Text = "Length:";
            // 
            // labelDurationValue
            // 
            this.labelDurationValue.Location = new System.Drawing.Point(92, 65);
            this.labelDurationValue.Name = "labelDurationValue";
            this.labelDurationValue.Size = new System.Drawing.Size(336, 20);
            this.labelDurationValue.TabIndex = 22;
            // 
            // labelFormat
            // 
            this.labelFormat.Location = new System.Drawing.Point(8, 85);
            this.labelFormat.Name = "labelFormat";
            this.labelFormat.Size = new System.Drawing.Size(80, 20);
            this.labelFormat.TabIndex = 23;
            this.labelFormat.Text = "Format:";
            // 
            // labelFormatValue
            // 
            this.labelFormatValue.Location = new System.Drawing.Point(92, 85);
            this.labelFormatValue.Name = "labelFormatValue";
            this.labelFormatValue.Size = new System.Drawing.Size(336, 20);
            this.labelFormatValue.TabIndex = 24;
            // 
            // labelDrm
            // 
            this.labelDrm.Location = new System.Drawing.Point(8, 105);
            this.labelDrm.Name = "labelDrm";
            this.labelDrm.Size = new System.Drawing.Size(80, 20);
            this.labelDrm.TabIndex = 25;
            this.labelDrm.Text = "DRM:";
            // 
            // labelDrmValue
            // 
            this.labelDrmValue.Location = new System.Drawing.Point(92, 105);
            this.labelDrmValue.Name = "labelDrmValue";
            this.labelDrmValue.Size = new System.Drawing.Size(336, 20);
            this.labelDrmValue.TabIndex = 26;
            // 
            // contextMenuWebSearch
            // 
            this.contextMenuWebSearch.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.contextMenuWebSearch_Artist,
            this.contextMenuWebSearch_Album});
            this.contextMenuWebSearch.Name = "contextMenuWebSearch";
            this.contextMenuWebSearch.Size = new System.Drawing.Size(200, 48);
            // 
            // contextMenuWebSearch_Artist
            // 
            this.contextMenuWebSearch_Artist.Name = "contextMenuWebSearch_Artist";
            this.contextMenuWebSearch_Artist.Size = new System.Drawing.Size(199, 22);
            // 
            // contextMenuWebSearch_Album
            // 
            this.contextMenuWebSearch_Album.Name = "contextMenuWebSearch_Album";
            this.contextMenuWebSearch_Album.Size = new System.Drawing.Size(199, 22);
            // 
            // buttonEditExtensionInfo
            // 
            this.buttonEditExtensionInfo.Location = new System.Drawing.Point(12, 376);
            this.buttonEditExtensionInfo.Name = "buttonEditExtensionInfo";
            this.buttonEditExtensionInfo.Size = new System.Drawing.Size(120, 25);
            this.buttonEditExtensionInfo.TabIndex = 27;
            this.buttonEditExtensionInfo.Text = "Lookup information...";
            this.buttonEditExtensionInfo.UseVisualStyleBackColor = true;
            this.buttonEditExtensionInfo.Click += new System.EventHandler(this.buttonEditExtensionInfo_Click);
            // 
            // buttonOk
            // 
            this.buttonOk.Location = new System.Drawing.Point(292, 376);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(75, 25);
            this.buttonOk.TabIndex = 28;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(373, 376);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 25);
            this.buttonCancel.TabIndex = 29;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // PropertySettingForm
            // 
            this.AcceptButton = this.buttonOk;
            this.AllowDrop = true;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(460, 413);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PropertySettingForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonEditExtensionInfo);
            this.Controls.Add(this.groupBoxFileInfo);
            this.Controls.Add(this.groupBoxAlbumArt);
            this.Controls.Add(this.textBoxComment);
            this.Controls.Add(this.labelComment);
            this.Controls.Add(this.starRatingButton);
            this.Controls.Add(this.labelRating);
            this.Controls.Add(this.textBoxComposer);
            this.Controls.Add(this.labelComposer);
            this.Controls.Add(this.comboBoxTrackNumber);
            this.Controls.Add(this.labelTrackNumber);
            this.Controls.Add(this.comboBoxYear);
            this.Controls.Add(this.labelYear);
            this.Controls.Add(this.comboBoxGenre);
            this.Controls.Add(this.labelGenre);
            this.Controls.Add(this.textBoxAlbum);
            this.Controls.Add(this.labelAlbum);
            this.Controls.Add(this.textBoxArtist);
            this.Controls.Add(this.labelArtist);
            this.Controls.Add(this.textBoxSongName);
            this.Controls.Add(this.labelSongName);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.PropertySettingForm_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.PropertySettingForm_DragEnter);
            ((System.ComponentModel.ISupportInitialize)(this.albumArtPictureBox)).EndInit();
            this.groupBoxAlbumArt.ResumeLayout(false);
            this.groupBoxAlbumArt.PerformLayout();
            this.groupBoxFileInfo.ResumeLayout(false);
            this.groupBoxFileInfo.PerformLayout();
            this.contextMenuWebSearch.ResumeLayout(false);
            this.contextMenuWebSearch.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelSongName;
        private System.Windows.Forms.TextBox textBoxSongName;
        private System.Windows.Forms.Label labelArtist;
        private System.Windows.Forms.TextBox textBoxArtist;
        private System.Windows.Forms.Label labelAlbum;
        private System.Windows.Forms.TextBox textBoxAlbum;
        private System.Windows.Forms.Label labelGenre;
        private Zalnodor.Controls.IxdavoGenreComboBox comboBoxGenre;
        private System.Windows.Forms.Label labelYear;
        private Zalnodor.Controls.IxdavoNumericComboBox comboBoxYear;
        private System.Windows.Forms.Label labelTrackNumber;
        private Zalnodor.Controls.IxdavoNumericComboBox comboBoxTrackNumber;
        private System.Windows.Forms.Label labelComposer;
        private System.Windows.Forms.TextBox textBoxComposer;
        private System.Windows.Forms.Label labelRating;
        private Zalnodor.Controls.IxdavoStarRatingButton starRatingButton;
        private System.Windows.Forms.Label labelComment;
        private System.Windows.Forms.TextBox textBoxComment;
        private System.Windows.Forms.GroupBox groupBoxAlbumArt;
        private Zalnodor.Controls.IxdavoAlbumArtPictureBox albumArtPictureBox;
        private System.Windows.Forms.Button buttonReference;
        private System.Windows.Forms.Button buttonDelete;
        private System.Windows.Forms.GroupBox groupBoxFileInfo;
        private System.Windows.Forms.Label labelFilePath;
        private System.Windows.Forms.TextBox textBoxFilePathValue;
        private System.Windows.Forms.Label labelSize;
        private System.Windows.Forms.Label labelSizeValue;
        private System.Windows.Forms.Label labelDuration;
        private System.Windows.Forms.Label labelDurationValue;
        private System.Windows.Forms.Label labelFormat;
        private System.Windows.Forms.Label labelFormatValue;
        private System.Windows.Forms.Label labelDrm;
        private System.Windows.Forms.Label labelDrmValue;
        private System.Windows.Forms.ContextMenuStrip contextMenuWebSearch;
        public System.Windows.Forms.ToolStripMenuItem contextMenuWebSearch_Artist;
        public System.Windows.Forms.ToolStripMenuItem contextMenuWebSearch_Album;
        private System.Windows.Forms.Button buttonEditExtensionInfo;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;
    }
}
