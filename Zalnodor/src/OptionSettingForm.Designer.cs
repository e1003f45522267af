namespace Zalnodor
{
    partial class OptionSettingForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TabControl optionTabControl;
        private System.Windows.Forms.TabPage folderWatchingTabPage;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button deleteFolderButton;
        private System.Windows.Forms.Button addFolderButton;
        private System.Windows.Forms.ListView folderPathListView;
        private System.Windows.Forms.CheckBox startupUpdateLibraryCheckBox;
        private System.Windows.Forms.TabPage displayItemTabPage;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ColumnHeader folderPath;
        private System.Windows.Forms.GroupBox groupBoxDisplayItem;
        private System.Windows.Forms.CheckBox checkBoxDisplayItem_Rating;
        private System.Windows.Forms.CheckBox checkBoxDisplayItem_Publisher;
        private System.Windows.Forms.CheckBox checkBoxDisplayItem_SongWriter;
        private System.Windows.Forms.CheckBox checkBoxDisplayItem_Composer;
        private System.Windows.Forms.CheckBox checkBoxDisplayItem_CreateDate;
        private System.Windows.Forms.CheckBox checkBoxDisplayItem_RegistrationDate;
        private System.Windows.Forms.CheckBox checkBoxDisplayItem_Year;
        private System.Windows.Forms.CheckBox checkBoxDisplayItem_FilePath;
        private System.Windows.Forms.CheckBox checkBoxDIsplayItem_TrackNumber;
        private System.Windows.Forms.CheckBox checkBoxDisplayItem_Duration;
        private System.Windows.Forms.CheckBox checkBoxDisplayItem_FileName;
        private System.Windows.Forms.CheckBox checkBoxDisplayItem_FileSize;
        private System.Windows.Forms.CheckBox checkBoxDisplayItem_EncodeFormat;
        private System.Windows.Forms.CheckBox checkBoxDisplayItem_SamplingFrequency;
        private System.Windows.Forms.CheckBox checkBoxDisplayItem_Comment;
        private System.Windows.Forms.CheckBox checkBoxDisplayItem_Bitrate;
        private System.Windows.Forms.CheckBox checkBoxDisplayItem_Album;
        private System.Windows.Forms.CheckBox checkBoxDisplayItem_Genre;
        private System.Windows.Forms.TabPage transferTabPage;
        private System.Windows.Forms.GroupBox groupBoxTransfer_DoNotTransfer;
        private System.Windows.Forms.GroupBox groupBoxTransfer_SameName;
        private System.Windows.Forms.FolderBrowserDialog folderWatcherBrowserDialog;
        private System.Windows.Forms.CheckBox checkBoxDisplayItem_Artist;
        private System.Windows.Forms.RadioButton radioButton_NotTrans_Continue;
        private System.Windows.Forms.RadioButton radioButton_NotTrans_StopAndDialog;
        private System.Windows.Forms.RadioButton radioButton_SameName_StopAndDialog;
        private System.Windows.Forms.RadioButton radioButton_SameName_NotOverwrite;
        private System.Windows.Forms.RadioButton radioButton_SameName_LatestOverwrite;
        private System.Windows.Forms.RadioButton radioButton_SameName_AlwaysOverwrite;
        private System.Windows.Forms.Button updateButton;
        private System.Windows.Forms.CheckBox checkBoxDisplayItem_AnalyzeStatus;
        private System.Windows.Forms.TabPage fileTabPage;
        private System.Windows.Forms.GroupBox groupBoxImportFileType;
        private System.Windows.Forms.CheckBox checkBoxFileTypeMP3;
        private System.Windows.Forms.CheckBox checkBoxFileTypeM4A;
        private System.Windows.Forms.CheckBox checkBoxFileTypeWMA;
        private System.Windows.Forms.Label labelFileTypeM4ADescription;
        private System.Windows.Forms.Label labelFileTypeWMADescription;
        private System.Windows.Forms.Label labelFileTypeMP3Description;
        private System.Windows.Forms.TabPage lookupSongTabPage;
        private System.Windows.Forms.GroupBox groupBoxDateReplaceItem;
        private System.Windows.Forms.CheckBox checkBox_LookupSongName;
        private System.Windows.Forms.GroupBox groupBoxLanguage;
        private System.Windows.Forms.ComboBox comboBoxLanguage;
        private System.Windows.Forms.Label labelPriorityLanguage;
        private System.Windows.Forms.GroupBox groupBoxDeleteLookupSongInfo;
        private System.Windows.Forms.CheckBox checkBox_LookupPublisher;
        private System.Windows.Forms.CheckBox checkBox_LookupYear;
        private System.Windows.Forms.CheckBox checkBox_LookupTrackNo;
        private System.Windows.Forms.CheckBox checkBox_LookupGenreName;
        private System.Windows.Forms.CheckBox checkBox_LookupAlbumName;
        private System.Windows.Forms.CheckBox checkBox_LookupArtistName;
        private System.Windows.Forms.Button buttonDelete;
        private System.Windows.Forms.Label labelLookupSongDeleteDescription;
        private System.Windows.Forms.CheckBox checkBoxDisplayItem_AlbumArt;
        private System.Windows.Forms.CheckBox checkBoxDisplayItem_LastSyncDate;
        private System.Windows.Forms.CheckBox checkBoxDisplayItem_TrackLookupStatus;
        private System.Windows.Forms.CheckBox checkBox_LookupComposer;
        private System.Windows.Forms.Label labelFileTypeFLACDescription;
        private System.Windows.Forms.CheckBox checkBoxFileTypeFLAC;
        private System.Windows.Forms.CheckBox checkBoxVideoFileTypeAVI;
        private System.Windows.Forms.Label labelFileTypeAVIDescription;
        private System.Windows.Forms.Label labelFileTypeWMVDescription;
        private System.Windows.Forms.Label labelFileTypeMP4Description;
        private System.Windows.Forms.CheckBox checkBoxVideoFileTypeMP4;
        private System.Windows.Forms.CheckBox checkBoxVideoFileTypeWMV;
        private System.Windows.Forms.Label labelFileTypeWAVDescription;
        private System.Windows.Forms.CheckBox checkBoxFileTypeWAV;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionSettingForm));
            this.optionTabControl = new System.Windows.Forms.TabControl();
            this.displayItemTabPage = new System.Windows.Forms.TabPage();
            this.groupBoxDisplayItem = new System.Windows.Forms.GroupBox();
            this.checkBoxDisplayItem_TrackLookupStatus = new System.Windows.Forms.CheckBox();
            this.checkBoxDisplayItem_AlbumArt = new System.Windows.Forms.CheckBox();
            this.checkBoxDisplayItem_LastSyncDate = new System.Windows.Forms.CheckBox();
            this.checkBoxDisplayItem_AnalyzeStatus = new System.Windows.Forms.CheckBox();
            this.checkBoxDisplayItem_Artist = new System.Windows.Forms.CheckBox();
            this.checkBoxDisplayItem_Rating = new System.Windows.Forms.CheckBox();
            this.checkBoxDisplayItem_Publisher = new System.Windows.Forms.CheckBox();
            this.checkBoxDisplayItem_SongWriter = new System.Windows.Forms.CheckBox();
            this.checkBoxDisplayItem_Composer = new System.Windows.Forms.CheckBox();
            this.checkBoxDisplayItem_CreateDate = new System.Windows.Forms.CheckBox();
            this.checkBoxDisplayItem_RegistrationDate = new System.Windows.Forms.CheckBox();
            this.checkBoxDisplayItem_Year = new System.Windows.Forms.CheckBox();
            this.checkBoxDisplayItem_FilePath = new System.Windows.Forms.CheckBox();
            this.checkBoxDIsplayItem_TrackNumber = new System.Windows.Forms.CheckBox();
            this.checkBoxDisplayItem_Duration = new System.Windows.Forms.CheckBox();
            this.checkBoxDisplayItem_FileName = new System.Windows.Forms.CheckBox();
            this.checkBoxDisplayItem_FileSize = new System.Windows.Forms.CheckBox();
            this.checkBoxDisplayItem_EncodeFormat = new System.Windows.Forms.CheckBox();
            this.checkBoxDisplayItem_SamplingFrequency = new System.Windows.Forms.CheckBox();
            this.checkBoxDisplayItem_Comment = new System.Windows.Forms.CheckBox();
            this.checkBoxDisplayItem_Bitrate = new System.Windows.Forms.CheckBox();
            this.checkBoxDisplayItem_Album = new System.Windows.Forms.CheckBox();
            this.checkBoxDisplayItem_Genre = new System.Windows.Forms.CheckBox();
            this.folderWatchingTabPage = new System.Windows.Forms.TabPage();
            this.updateButton = new System.Windows.Forms.Button();
            this.deleteFolderButton = new System.Windows.Forms.Button();
            this.addFolderButton = new System.Windows.Forms.Button();
            this.folderPathListView = new System.Windows.Forms.ListView();
            this.folderPath = new System.Windows.Forms.ColumnHeader();
            this.startupUpdateLibraryCheckBox = new System.Windows.Forms.CheckBox();
            this.transferTabPage = new System.Windows.Forms.TabPage();
            this.groupBoxTransfer_DoNotTransfer = new System.Windows.Forms.GroupBox();
            this.radioButton_NotTrans_Continue = new System.Windows.Forms.RadioButton();
            this.radioButton_NotTrans_StopAndDialog = new System.Windows.Forms.RadioButton();
            this.groupBoxTransfer_SameName = new System.Windows.Forms.GroupBox();
            this.radioButton_SameName_StopAndDialog = new System.Windows.Forms.RadioButton();
            this.radioButton_SameName_NotOverwrite = new System.Windows.Forms.RadioButton();
            this.radioButton_SameName_LatestOverwrite = new System.Windows.Forms.RadioButton();
            this.radioButton_SameName_AlwaysOverwrite = new System.Windows.Forms.RadioButton();
            this.fileTabPage = new System.Windows.Forms.TabPage();
            this.groupBoxImportFileType = new System.Windows.Forms.GroupBox();
            this.checkBoxVideoFileTypeAVI = new System.Windows.Forms.CheckBox();
            this.checkBoxFileTypeM4A = new System.Windows.Forms.CheckBox();
            this.labelFileTypeAVIDescription = new System.Windows.Forms.Label();
            this.labelFileTypeM4ADescription = new System.Windows.Forms.Label();
            this.labelFileTypeWAVDescription = new System.Windows.Forms.Label();
            this.checkBoxFileTypeWAV = new System.Windows.Forms.CheckBox();
            this.labelFileTypeFLACDescription = new System.Windows.Forms.Label();
            this.checkBoxFileTypeFLAC = new System.Windows.Forms.CheckBox();
            this.labelFileTypeWMVDescription = new System.Windows.Forms.Label();
            this.labelFileTypeWMADescription = new System.Windows.Forms.Label();
            this.labelFileTypeMP4Description = new System.Windows.Forms.Label();
            this.labelFileTypeMP3Description = new System.Windows.Forms.Label();
            this.checkBoxVideoFileTypeMP4 = new System.Windows.Forms.CheckBox();
            this.checkBoxVideoFileTypeWMV = new System.Windows.Forms.CheckBox();
            this.checkBoxFileTypeMP3 = new System.Windows.Forms.CheckBox();
            this.checkBoxFileTypeWMA = new System.Windows.Forms.CheckBox();
            this.lookupSongTabPage = new System.Windows.Forms.TabPage();
            this.groupBoxDeleteLookupSongInfo = new System.Windows.Forms.GroupBox();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.labelLookupSongDeleteDescription = new System.Windows.Forms.Label();
            this.groupBoxDateReplaceItem = new System.Windows.Forms.GroupBox();
            this.checkBox_LookupComposer = new System.Windows.Forms.CheckBox();
            this.checkBox_LookupPublisher = new System.Windows.Forms.CheckBox();
            this.checkBox_LookupYear = new System.Windows.Forms.CheckBox();
            this.checkBox_LookupTrackNo = new System.Windows.Forms.CheckBox();
            this.checkBox_LookupGenreName = new System.Windows.Forms.CheckBox();
            this.checkBox_LookupAlbumName = new System.Windows.Forms.CheckBox();
            this.checkBox_LookupArtistName = new System.Windows.Forms.CheckBox();
            this.checkBox_LookupSongName = new System.Windows.Forms.CheckBox();
            this.groupBoxLanguage = new System.Windows.Forms.GroupBox();
            this.comboBoxLanguage = new System.Windows.Forms.ComboBox();
            this.labelPriorityLanguage = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.listView1 = new System.Windows.Forms.ListView();
            this.folderWatcherBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.optionTabControl.SuspendLayout();
            this.displayItemTabPage.SuspendLayout();
            this.groupBoxDisplayItem.SuspendLayout();
            this.folderWatchingTabPage.SuspendLayout();
            this.transferTabPage.SuspendLayout();
            this.groupBoxTransfer_DoNotTransfer.SuspendLayout();
            this.groupBoxTransfer_SameName.SuspendLayout();
            this.fileTabPage.SuspendLayout();
            this.groupBoxImportFileType.SuspendLayout();
            this.lookupSongTabPage.SuspendLayout();
            this.groupBoxDeleteLookupSongInfo.SuspendLayout();
            this.groupBoxDateReplaceItem.SuspendLayout();
            this.groupBoxLanguage.SuspendLayout();
            this.SuspendLayout();
            // 
            // optionTabControl
            // 
            resources.ApplyResources(this.optionTabControl, "optionTabControl");
            this.optionTabControl.Controls.Add(this.displayItemTabPage);
            this.optionTabControl.Controls.Add(this.folderWatchingTabPage);
            this.optionTabControl.Controls.Add(this.transferTabPage);
            this.optionTabControl.Controls.Add(this.fileTabPage);
            this.optionTabControl.Controls.Add(this.lookupSongTabPage);
            this.optionTabControl.Name = "optionTabControl";
            this.optionTabControl.SelectedIndex = 0;
            // 
            // displayItemTabPage
            // 
            this.displayItemTabPage.BackColor = System.Drawing.SystemColors.Control;
            this.displayItemTabPage.Controls.Add(this.groupBoxDisplayItem);
            resources.ApplyResources(this.displayItemTabPage, "displayItemTabPage");
            this.displayItemTabPage.Name = "displayItemTabPage";
            // 
            // groupBoxDisplayItem
            // 
            this.groupBoxDisplayItem.Controls.Add(this.checkBoxDisplayItem_TrackLookupStatus);
            this.groupBoxDisplayItem.Controls.Add(this.checkBoxDisplayItem_AlbumArt);
            this.groupBoxDisplayItem.Controls.Add(this.checkBoxDisplayItem_LastSyncDate);
            this.groupBoxDisplayItem.Controls.Add(this.checkBoxDisplayItem_AnalyzeStatus);
            this.groupBoxDisplayItem.Controls.Add(this.checkBoxDisplayItem_Artist);
            this.groupBoxDisplayItem.Controls.Add(this.checkBoxDisplayItem_Rating);
            this.groupBoxDisplayItem.Controls.Add(this.checkBoxDisplayItem_Publisher);
            this.groupBoxDisplayItem.Controls.Add(this.checkBoxDisplayItem_SongWriter);
            this.groupBoxDisplayItem.Controls.Add(this.checkBoxDisplayItem_Composer);
            this.groupBoxDisplayItem.Controls.Add(this.checkBoxDisplayItem_CreateDate);
            this.groupBoxDisplayItem.Controls.Add(this.checkBoxDisplayItem_RegistrationDate);
            this.groupBoxDisplayItem.Controls.Add(this.checkBoxDisplayItem_Year);
            this.groupBoxDisplayItem.Controls.Add(this.checkBoxDisplayItem_FilePath);
            this.groupBoxDisplayItem.Controls.Add(this.checkBoxDIsplayItem_TrackNumber);
            this.groupBoxDisplayItem.Controls.Add(this.checkBoxDisplayItem_Duration);
            this.groupBoxDisplayItem.Controls.Add(this.checkBoxDisplayItem_FileName);
            this.groupBoxDisplayItem.Controls.Add(this.checkBoxDisplayItem_FileSize);
            this.groupBoxDisplayItem.Controls.Add(this.checkBoxDisplayItem_EncodeFormat);
            this.groupBoxDisplayItem.Controls.Add(this.checkBoxDisplayItem_SamplingFrequency);
            this.groupBoxDisplayItem.Controls.Add(this.checkBoxDisplayItem_Comment);
            this.groupBoxDisplayItem.Controls.Add(this.checkBoxDisplayItem_Bitrate);
            this.groupBoxDisplayItem.Controls.Add(this.checkBoxDisplayItem_Album);
            this.groupBoxDisplayItem.Controls.Add(this.checkBoxDisplayItem_Genre);
            resources.ApplyResources(this.groupBoxDisplayItem, "groupBoxDisplayItem");
            this.groupBoxDisplayItem.Name = "groupBoxDisplayItem";
            this.groupBoxDisplayItem.TabStop = false;
            // 
            // checkBoxDisplayItem_TrackLookupStatus
            // 
            resources.ApplyResources(this.checkBoxDisplayItem_TrackLookupStatus, "checkBoxDisplayItem_TrackLookupStatus");
            this.checkBoxDisplayItem_TrackLookupStatus.Name = "checkBoxDisplayItem_TrackLookupStatus";
            this.checkBoxDisplayItem_TrackLookupStatus.UseVisualStyleBackColor = true;
            // 
            // checkBoxDisplayItem_AlbumArt
            // 
            resources.ApplyResources(this.checkBoxDisplayItem_AlbumArt, "checkBoxDisplayItem_AlbumArt");
            this.checkBoxDisplayItem_AlbumArt.Name = "checkBoxDisplayItem_AlbumArt";
            this.checkBoxDisplayItem_AlbumArt.UseVisualStyleBackColor = true;
            // 
            // checkBoxDisplayItem_LastSyncDate
            // 
            resources.ApplyResources(this.checkBoxDisplayItem_LastSyncDate, "checkBoxDisplayItem_LastSyncDate");
            this.checkBoxDisplayItem_LastSyncDate.Name = "checkBoxDisplayItem_LastSyncDate";
            this.checkBoxDisplayItem_LastSyncDate.UseVisualStyleBackColor = true;
            // 
            // checkBoxDisplayItem_AnalyzeStatus
            // 
            resources.ApplyResources(this.checkBoxDisplayItem_AnalyzeStatus, "checkBoxDisplayItem_AnalyzeStatus");
            this.checkBoxDisplayItem_AnalyzeStatus.Name = "checkBoxDisplayItem_AnalyzeStatus";
            this.checkBoxDisplayItem_AnalyzeStatus.UseVisualStyleBackColor = true;
            // 
            // checkBoxDisplayItem_Artist
            // 
            resources.ApplyResources(this.checkBoxDisplayItem_Artist, "checkBoxDisplayItem_Artist");
            this.checkBoxDisplayItem_Artist.Name = "checkBoxDisplayItem_Artist";
            this.checkBoxDisplayItem_Artist.UseVisualStyleBackColor = true;
            // 
            // checkBoxDisplayItem_Rating
            // 
            resources.ApplyResources(this.checkBoxDisplayItem_Rating, "checkBoxDisplayItem_Rating");
            this.checkBoxDisplayItem_Rating.Name = "checkBoxDisplayItem_Rating";
            this.checkBoxDisplayItem_Rating.UseVisualStyleBackColor = true;
            // 
            // checkBoxDisplayItem_Publisher
            // 
            resources.ApplyResources(this.checkBoxDisplayItem_Publisher, "checkBoxDisplayItem_Publisher");
            this.checkBoxDisplayItem_Publisher.Name = "checkBoxDisplayItem_Publisher";
            this.checkBoxDisplayItem_Publisher.UseVisualStyleBackColor = true;
            // 
            // checkBoxDisplayItem_SongWriter
            // 
            resources.ApplyResources(this.checkBoxDisplayItem_SongWriter, "checkBoxDisplayItem_SongWriter");
            this.checkBoxDisplayItem_SongWriter.Name = "checkBoxDisplayItem_SongWriter";
            this.checkBoxDisplayItem_SongWriter.UseVisualStyleBackColor = true;
            // 
            // checkBoxDisplayItem_Composer
            // 
            resources.ApplyResources(this.checkBoxDisplayItem_Composer, "checkBoxDisplayItem_Composer");
            this.checkBoxDisplayItem_Composer.Name = "checkBoxDisplayItem_Composer";
            this.checkBoxDisplayItem_Composer.UseVisualStyleBackColor = true;
            // 
            // checkBoxDisplayItem_CreateDate
            // 
            resources.ApplyResources(this.checkBoxDisplayItem_CreateDate, "checkBoxDisplayItem_CreateDate");
            this.checkBoxDisplayItem_CreateDate.Name = "checkBoxDisplayItem_CreateDate";
            this.checkBoxDisplayItem_CreateDate.UseVisualStyleBackColor = true;
            // 
            // checkBoxDisplayItem_RegistrationDate
            // 
            resources.ApplyResources(this.checkBoxDisplayItem_RegistrationDate, "checkBoxDisplayItem_RegistrationDate");
            this.checkBoxDisplayItem_RegistrationDate.Name = "checkBoxDisplayItem_RegistrationDate";
            this.checkBoxDisplayItem_RegistrationDate.UseVisualStyleBackColor = true;
            // 
            // checkBoxDisplayItem_Year
            // 
            resources.ApplyResources(this.checkBoxDisplayItem_Year, "checkBoxDisplayItem_Year");
            this.checkBoxDisplayItem_Year.Name = "checkBoxDisplayItem_Year";
            this.checkBoxDisplayItem_Year.UseVisualStyleBackColor = true;
            // 
            // checkBoxDisplayItem_FilePath
            // 
            resources.ApplyResources(this.checkBoxDisplayItem_FilePath, "checkBoxDisplayItem_FilePath");
            this.checkBoxDisplayItem_FilePath.Name = "checkBoxDisplayItem_FilePath";
            this.checkBoxDisplayItem_FilePath.UseVisualStyleBackColor = true;
            // 
            // checkBoxDIsplayItem_TrackNumber
            // 
            resources.ApplyResources(this.checkBoxDIsplayItem_TrackNumber, "checkBoxDIsplayItem_TrackNumber");
            this.checkBoxDIsplayItem_TrackNumber.Name = "checkBoxDIsplayItem_TrackNumber";
            this.checkBoxDIsplayItem_TrackNumber.UseVisualStyleBackColor = true;
            // 
            // checkBoxDisplayItem_Duration
            // 
            resources.ApplyResources(this.checkBoxDisplayItem_Duration, "checkBoxDisplayItem_Duration");
            this.checkBoxDisplayItem_Duration.Name = "checkBoxDisplayItem_Duration";
            this.checkBoxDisplayItem_Duration.UseVisualStyleBackColor = true;
            // 
            // checkBoxDisplayItem_FileName
            // 
            resources.ApplyResources(this.checkBoxDisplayItem_FileName, "checkBoxDisplayItem_FileName");
            this.checkBoxDisplayItem_FileName.Name = "checkBoxDisplayItem_FileName";
            this.checkBoxDisplayItem_FileName.UseVisualStyleBackColor = true;
            // 
            // checkBoxDisplayItem_FileSize
            // 
            resources.ApplyResources(this.checkBoxDisplayItem_FileSize, "checkBoxDisplayItem_FileSize");
            this.checkBoxDisplayItem_FileSize.Name = "checkBoxDisplayItem_FileSize";
            this.checkBoxDisplayItem_FileSize.UseVisualStyleBackColor = true;
            // 
            // checkBoxDisplayItem_EncodeFormat
            // 
            resources.ApplyResources(this.checkBoxDisplayItem_EncodeFormat, "checkBoxDisplayItem_EncodeFormat");
            this.checkBoxDisplayItem_EncodeFormat.Name = "checkBoxDisplayItem_EncodeFormat";
            this.checkBoxDisplayItem_EncodeFormat.UseVisualStyleBackColor = true;
            // 
            // checkBoxDisplayItem_SamplingFrequency
            // 
            resources.ApplyResources(this.checkBoxDisplayItem_SamplingFrequency, "checkBoxDisplayItem_SamplingFrequency");
            this.checkBoxDisplayItem_SamplingFrequency.Name = "checkBoxDisplayItem_SamplingFrequency";
            this.checkBoxDisplayItem_SamplingFrequency.UseVisualStyleBackColor = true;
            // 
            // checkBoxDisplayItem_Comment
            // 
            resources.ApplyResources(this.checkBoxDisplayItem_Comment, "checkBoxDisplayItem_Comment");
            this.checkBoxDisplayItem_Comment.Name = "checkBoxDisplayItem_Comment";
            this.checkBoxDisplayItem_Comment.UseVisualStyleBackColor = true;
            // 
            // checkBoxDisplayItem_Bitrate
            // 
            resources.ApplyResources(this.checkBoxDisplayItem_Bitrate, "checkBoxDisplayItem_Bitrate");
            this.checkBoxDisplayItem_Bitrate.Name = "checkBoxDisplayItem_Bitrate";
            this.checkBoxDisplayItem_Bitrate.UseVisualStyleBackColor = true;
            // 
            // checkBoxDisplayItem_Album
            // 
            resources.ApplyResources(this.checkBoxDisplayItem_Album, "checkBoxDisplayItem_Album");
            this.checkBoxDisplayItem_Album.Name = "checkBoxDisplayItem_Album";
            this.checkBoxDisplayItem_Album.UseVisualStyleBackColor = true;
            // 
            // checkBoxDisplayItem_Genre
            // 
            resources.ApplyResources(this.checkBoxDisplayItem_Genre, "checkBoxDisplayItem_Genre");
            this.checkBoxDisplayItem_Genre.Name = "checkBoxDisplayItem_Genre";
            this.checkBoxDisplayItem_Genre.UseVisualStyleBackColor = true;
            // 
            // folderWatchingTabPage
            // 
            this.folderWatchingTabPage.BackColor = System.Drawing.SystemColors.Control;
            this.folderWatchingTabPage.Controls.Add(this.updateButton);
            this.folderWatchingTabPage.Controls.Add(this.deleteFolderButton);
            this.folderWatchingTabPage.Controls.Add(this.addFolderButton);
            this.folderWatchingTabPage.Controls.Add(this.folderPathListView);
            this.folderWatchingTabPage.Controls.Add(this.startupUpdateLibraryCheckBox);
            resources.ApplyResources(this.folderWatchingTabPage, "folderWatchingTabPage");
            this.folderWatchingTabPage.Name = "folderWatchingTabPage";
            // 
            // updateButton
            // 
            resources.ApplyResources(this.updateButton, "updateButton");
            this.updateButton.Name = "updateButton";
            this.updateButton.UseVisualStyleBackColor = true;
            this.updateButton.Click += new System.EventHandler(this.updateLibraryButton_Click);
            // 
            // deleteFolderButton
            // 
            resources.ApplyResources(this.deleteFolderButton, "deleteFolderButton");
            this.deleteFolderButton.Name = "deleteFolderButton";
            this.deleteFolderButton.UseVisualStyleBackColor = true;
            this.deleteFolderButton.Click += new System.EventHandler(this.deleteFolderButton_Click);
            // 
            // addFolderButton
            // 
            resources.ApplyResources(this.addFolderButton, "addFolderButton");
            this.addFolderButton.Name = "addFolderButton";
            this.addFolderButton.UseVisualStyleBackColor = true;
            this.addFolderButton.Click += new System.EventHandler(this.addFolderButton_Click);
            // 
            // folderPathListView
            // 
            resources.ApplyResources(this.folderPathListView, "folderPathListView");
            this.folderPathListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.folderPath});
            this.folderPathListView.FullRowSelect = true;
            this.folderPathListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.folderPathListView.Name = "folderPathListView";
            this.folderPathListView.UseCompatibleStateImageBehavior = false;
            this.folderPathListView.View = System.Windows.Forms.View.Details;
            this.folderPathListView.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.folderPathListView_ItemSelectionChanged);
            // 
            // folderPath
            // 
            resources.ApplyResources(this.folderPath, "folderPath");
            // 
            // startupUpdateLibraryCheckBox
            // 
            resources.ApplyResources(this.startupUpdateLibraryCheckBox, "startupUpdateLibraryCheckBox");
            this.startupUpdateLibraryCheckBox.Name = "startupUpdateLibraryCheckBox";
            this.startupUpdateLibraryCheckBox.UseVisualStyleBackColor = true;
            // 
            // transferTabPage
            // 
            this.transferTabPage.BackColor = System.Drawing.SystemColors.Control;
            this.transferTabPage.Controls.Add(this.groupBoxTransfer_DoNotTransfer);
            this.transferTabPage.Controls.Add(this.groupBoxTransfer_SameName);
            resources.ApplyResources(this.transferTabPage, "transferTabPage");
            this.transferTabPage.Name = "transferTabPage";
            // 
            // groupBoxTransfer_DoNotTransfer
            // 
            this.groupBoxTransfer_DoNotTransfer.Controls.Add(this.radioButton_NotTrans_Continue);
            this.groupBoxTransfer_DoNotTransfer.Controls.Add(this.radioButton_NotTrans_StopAndDialog);
            resources.ApplyResources(this.groupBoxTransfer_DoNotTransfer, "groupBoxTransfer_DoNotTransfer");
            this.groupBoxTransfer_DoNotTransfer.Name = "groupBoxTransfer_DoNotTransfer";
            this.groupBoxTransfer_DoNotTransfer.TabStop = false;
            // 
            // radioButton_NotTrans_Continue
            // 
            resources.ApplyResources(this.radioButton_NotTrans_Continue, "radioButton_NotTrans_Continue");
            this.radioButton_NotTrans_Continue.Name = "radioButton_NotTrans_Continue";
            this.radioButton_NotTrans_Continue.TabStop = true;
            this.radioButton_NotTrans_Continue.UseVisualStyleBackColor = true;
            // 
            // radioButton_NotTrans_StopAndDialog
            // 
            resources.ApplyResources(this.radioButton_NotTrans_StopAndDialog, "radioButton_NotTrans_StopAndDialog");
            this.radioButton_NotTrans_StopAndDialog.Name = "radioButton_NotTrans_StopAndDialog";
            this.radioButton_NotTrans_StopAndDialog.TabStop = true;
            this.radioButton_NotTrans_StopAndDialog.UseVisualStyleBackColor = true;
            // 
            // groupBoxTransfer_SameName
            // 
            this.groupBoxTransfer_SameName.Controls.Add(this.radioButton_SameName_StopAndDialog);
            this.groupBoxTransfer_SameName.Controls.Add(this.radioButton_SameName_NotOverwrite);
            this.groupBoxTransfer_SameName.Controls.Add(this.radioButton_SameName_LatestOverwrite);
            this.groupBoxTransfer_SameName.Controls.Add(this.radioButton_SameName_AlwaysOverwrite);
            resources.ApplyResources(this.groupBoxTransfer_SameName, "groupBoxTransfer_SameName");
            this.groupBoxTransfer_SameName.Name = "groupBoxTransfer_SameName";
            this.groupBoxTransfer_SameName.TabStop = false;
            // 
            // radioButton_SameName_StopAndDialog
            // 
            resources.ApplyResources(this.radioButton_SameName_StopAndDialog, "radioButton_SameName_StopAndDialog");
            this.radioButton_SameName_StopAndDialog.Name = "radioButton_SameName_StopAndDialog";
            this.radioButton_SameName_StopAndDialog.TabStop = true;
            this.radioButton_SameName_StopAndDialog.UseVisualStyleBackColor = true;
            // 
            // radioButton_SameName_NotOverwrite
            // 
            resources.ApplyResources(this.radioButton_SameName_NotOverwrite, "radioButton_SameName_NotOverwrite");
            this.radioButton_SameName_NotOverwrite.Name = "radioButton_SameName_NotOverwrite";
            this.radioButton_SameName_NotOverwrite.TabStop = true;
            this.radioButton_SameName_NotOverwrite.UseVisualStyleBackColor = true;
            // 
            // radioButton_SameName_LatestOverwrite
            // 
            resources.ApplyResources(this.radioButton_SameName_LatestOverwrite, "radioButton_SameName_LatestOverwrite");
            this.radioButton_SameName_LatestOverwrite.Name = "radioButton_SameName_LatestOverwrite";
            this.radioButton_SameName_LatestOverwrite.TabStop = true;
            this.radioButton_SameName_LatestOverwrite.UseVisualStyleBackColor = true;
            // 
            // radioButton_SameName_AlwaysOverwrite
            // 
            resources.ApplyResources(this.radioButton_SameName_AlwaysOverwrite, "radioButton_SameName_AlwaysOverwrite");
            this.radioButton_SameName_AlwaysOverwrite.Name = "radioButton_SameName_AlwaysOverwrite";
            this.radioButton_SameName_AlwaysOverwrite.TabStop = true;
            this.radioButton_SameName_AlwaysOverwrite.UseVisualStyleBackColor = true;
            // 
            // fileTabPage
            // 
            this.fileTabPage.BackColor = System.Drawing.SystemColors.Control;
            this.fileTabPage.Controls.Add(this.groupBoxImportFileType);
            resources.ApplyResources(this.fileTabPage, "fileTabPage");
            this.fileTabPage.Name = "fileTabPage";
            // 
            // groupBoxImportFileType
            // 
            this.groupBoxImportFileType.Controls.Add(this.checkBoxVideoFileTypeAVI);
            this.groupBoxImportFileType.Controls.Add(this.checkBoxFileTypeM4A);
            this.groupBoxImportFileType.Controls.Add(this.labelFileTypeAVIDescription);
            this.groupBoxImportFileType.Controls.Add(this.labelFileTypeM4ADescription);
            this.groupBoxImportFileType.Controls.Add(this.labelFileTypeWAVDescription);
            this.groupBoxImportFileType.Controls.Add(this.checkBoxFileTypeWAV);
            this.groupBoxImportFileType.Controls.Add(this.labelFileTypeFLACDescription);
            this.groupBoxImportFileType.Controls.Add(this.checkBoxFileTypeFLAC);
            this.groupBoxImportFileType.Controls.Add(this.labelFileTypeWMVDescription);
            this.groupBoxImportFileType.Controls.Add(this.labelFileTypeWMADescription);
            this.groupBoxImportFileType.Controls.Add(this.labelFileTypeMP4Description);
            this.groupBoxImportFileType.Controls.Add(this.labelFileTypeMP3Description);
            this.groupBoxImportFileType.Controls.Add(this.checkBoxVideoFileTypeMP4);
            this.groupBoxImportFileType.Controls.Add(this.checkBoxVideoFileTypeWMV);
            this.groupBoxImportFileType.Controls.Add(this.checkBoxFileTypeMP3);
            this.groupBoxImportFileType.Controls.Add(this.checkBoxFileTypeWMA);
            resources.ApplyResources(this.groupBoxImportFileType, "groupBoxImportFileType");
            this.groupBoxImportFileType.Name = "groupBoxImportFileType";
            this.groupBoxImportFileType.TabStop = false;
            // 
            // checkBoxVideoFileTypeAVI
            // 
            resources.ApplyResources(this.checkBoxVideoFileTypeAVI, "checkBoxVideoFileTypeAVI");
            this.checkBoxVideoFileTypeAVI.Name = "checkBoxVideoFileTypeAVI";
            this.checkBoxVideoFileTypeAVI.UseVisualStyleBackColor = true;
            this.checkBoxVideoFileTypeAVI.CheckedChanged += new System.EventHandler(this.checkBoxFileType_CheckedChanged);
            // 
            // checkBoxFileTypeM4A
            // 
            resources.ApplyResources(this.checkBoxFileTypeM4A, "checkBoxFileTypeM4A");
            this.checkBoxFileTypeM4A.Name = "checkBoxFileTypeM4A";
            this.checkBoxFileTypeM4A.UseVisualStyleBackColor = true;
            this.checkBoxFileTypeM4A.CheckedChanged += new System.EventHandler(this.checkBoxFileType_CheckedChanged);
            // 
            // labelFileTypeAVIDescription
            // 
            resources.ApplyResources(this.labelFileTypeAVIDescription, "labelFileTypeAVIDescription");
            this.labelFileTypeAVIDescription.Name = "labelFileTypeAVIDescription";
            // 
            // labelFileTypeM4ADescription
            // 
            resources.ApplyResources(this.labelFileTypeM4ADescription, "labelFileTypeM4ADescription");
            this.labelFileTypeM4ADescription.Name = "labelFileTypeM4ADescription";
            // 
            // labelFileTypeWAVDescription
            // 
            resources.ApplyResources(this.labelFileTypeWAVDescription, "labelFileTypeWAVDescription");
            this.labelFileTypeWAVDescription.Name = "labelFileTypeWAVDescription";
            // 
            // checkBoxFileTypeWAV
            // 
            resources.ApplyResources(this.checkBoxFileTypeWAV, "checkBoxFileTypeWAV");
            this.checkBoxFileTypeWAV.Name = "checkBoxFileTypeWAV";
            this.checkBoxFileTypeWAV.UseVisualStyleBackColor = true;
            this.checkBoxFileTypeWAV.CheckedChanged += new System.EventHandler(this.checkBoxFileType_CheckedChanged);
            // 
            // labelFileTypeFLACDescription
            // 
            resources.ApplyResources(this.labelFileTypeFLACDescription, "labelFileTypeFLACDescription");
            this.labelFileTypeFLACDescription.Name = "labelFileTypeFLACDescription";
            // 
            // checkBoxFileTypeFLAC
            // 
            resources.ApplyResources(this.checkBoxFileTypeFLAC, "checkBoxFileTypeFLAC");
            this.checkBoxFileTypeFLAC.Name = "checkBoxFileTypeFLAC";
            this.checkBoxFileTypeFLAC.UseVisualStyleBackColor = true;
            this.checkBoxFileTypeFLAC.CheckedChanged += new System.EventHandler(this.checkBoxFileType_CheckedChanged);
            // 
            // labelFileTypeWMVDescription
            // 
            resources.ApplyResources(this.labelFileTypeWMVDescription, "labelFileTypeWMVDescription");
            this.labelFileTypeWMVDescription.Name = "labelFileTypeWMVDescription";
            // 
            // labelFileTypeWMADescription
            // 
            resources.ApplyResources(this.labelFileTypeWMADescription, "labelFileTypeWMADescription");
            this.labelFileTypeWMADescription.Name = "labelFileTypeWMADescription";
            // 
            // labelFileTypeMP4Description
            // 
            resources.ApplyResources(this.labelFileTypeMP4Description, "labelFileTypeMP4Description");
            this.labelFileTypeMP4Description.Name = "labelFileTypeMP4Description";
            // 
            // labelFileTypeMP3Description
            // 
            resources.ApplyResources(this.labelFileTypeMP3Description, "labelFileTypeMP3Description");
            this.labelFileTypeMP3Description.Name = "labelFileTypeMP3Description";
            // 
            // checkBoxVideoFileTypeMP4
            // 
            resources.ApplyResources(this.checkBoxVideoFileTypeMP4, "checkBoxVideoFileTypeMP4");
            this.checkBoxVideoFileTypeMP4.Name = "checkBoxVideoFileTypeMP4";
            this.checkBoxVideoFileTypeMP4.UseVisualStyleBackColor = true;
            this.checkBoxVideoFileTypeMP4.CheckedChanged += new System.EventHandler(this.checkBoxFileType_CheckedChanged);
            // 
            // checkBoxVideoFileTypeWMV
            // 
            resources.ApplyResources(this.checkBoxVideoFileTypeWMV, "checkBoxVideoFileTypeWMV");
            this.checkBoxVideoFileTypeWMV.Name = "checkBoxVideoFileTypeWMV";
            this.checkBoxVideoFileTypeWMV.UseVisualStyleBackColor = true;
            this.checkBoxVideoFileTypeWMV.CheckedChanged += new System.EventHandler(this.checkBoxFileType_CheckedChanged);
            // 
            // checkBoxFileTypeMP3
            // 
            resources.ApplyResources(this.checkBoxFileTypeMP3, "checkBoxFileTypeMP3");
            this.checkBoxFileTypeMP3.Name = "checkBoxFileTypeMP3";
            this.checkBoxFileTypeMP3.UseVisualStyleBackColor = true;
            this.checkBoxFileTypeMP3.CheckedChanged += new System.EventHandler(this.checkBoxFileType_CheckedChanged);
            // 
            // checkBoxFileTypeWMA
            // 
            resources.ApplyResources(this.checkBoxFileTypeWMA, "checkBoxFileTypeWMA");
            this.checkBoxFileTypeWMA.Name = "checkBoxFileTypeWMA";
            this.checkBoxFileTypeWMA.UseVisualStyleBackColor = true;
            this.checkBoxFileTypeWMA.CheckedChanged += new System.EventHandler(this.checkBoxFileType_CheckedChanged);
            // 
            // lookupSongTabPage
            // 
            this.lookupSongTabPage.BackColor = System.Drawing.SystemColors.Control;
            this.lookupSongTabPage.Controls.Add(this.groupBoxDeleteLookupSongInfo);
            this.lookupSongTabPage.Controls.Add(this.groupBoxDateReplaceItem);
            this.lookupSongTabPage.Controls.Add(this.groupBoxLanguage);
            resources.ApplyResources(this.lookupSongTabPage, "lookupSongTabPage");
            this.lookupSongTabPage.Name = "lookupSongTabPage";
            // 
            // groupBoxDeleteLookupSongInfo
            // 
            this.groupBoxDeleteLookupSongInfo.Controls.Add(this.buttonDelete);
            this.groupBoxDeleteLookupSongInfo.Controls.Add(this.labelLookupSongDeleteDescription);
            resources.ApplyResources(this.groupBoxDeleteLookupSongInfo, "groupBoxDeleteLookupSongInfo");
            this.groupBoxDeleteLookupSongInfo.Name = "groupBoxDeleteLookupSongInfo";
            this.groupBoxDeleteLookupSongInfo.TabStop = false;
            // 
            // buttonDelete
            // 
            resources.ApplyResources(this.buttonDelete, "buttonDelete");
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // labelLookupSongDeleteDescription
            // 
            resources.ApplyResources(this.labelLookupSongDeleteDescription, "labelLookupSongDeleteDescription");
            this.labelLookupSongDeleteDescription.Name = "labelLookupSongDeleteDescription";
            // 
            // groupBoxDateReplaceItem
            // 
            this.groupBoxDateReplaceItem.Controls.Add(this.checkBox_LookupComposer);
            this.groupBoxDateReplaceItem.Controls.Add(this.checkBox_LookupPublisher);
            this.groupBoxDateReplaceItem.Controls.Add(this.checkBox_LookupYear);
            this.groupBoxDateReplaceItem.Controls.Add(this.checkBox_LookupTrackNo);
            this.groupBoxDateReplaceItem.Controls.Add(this.checkBox_LookupGenreName);
            this.groupBoxDateReplaceItem.Controls.Add(this.checkBox_LookupAlbumName);
            this.groupBoxDateReplaceItem.Controls.Add(this.checkBox_LookupArtistName);
            this.groupBoxDateReplaceItem.Controls.Add(this.checkBox_LookupSongName);
            resources.ApplyResources(this.groupBoxDateReplaceItem, "groupBoxDateReplaceItem");
            this.groupBoxDateReplaceItem.Name = "groupBoxDateReplaceItem";
            this.groupBoxDateReplaceItem.TabStop = false;
            // 
            // checkBox_LookupComposer
            // 
            resources.ApplyResources(this.checkBox_LookupComposer, "checkBox_LookupComposer");
            this.checkBox_LookupComposer.Name = "checkBox_LookupComposer";
            this.checkBox_LookupComposer.UseVisualStyleBackColor = true;
            this.checkBox_LookupComposer.CheckedChanged += new System.EventHandler(this.checkBox_LookupReplaceData_CheckedChanged);
            // 
            // checkBox_LookupPublisher
            // 
            resources.ApplyResources(this.checkBox_LookupPublisher, "checkBox_LookupPublisher");
            this.checkBox_LookupPublisher.Name = "checkBox_LookupPublisher";
            this.checkBox_LookupPublisher.UseVisualStyleBackColor = true;
            this.checkBox_LookupPublisher.CheckedChanged += new System.EventHandler(this.checkBox_LookupReplaceData_CheckedChanged);
            // 
            // checkBox_LookupYear
            // 
            resources.ApplyResources(this.checkBox_LookupYear, "checkBox_LookupYear");
            this.checkBox_LookupYear.Name = "checkBox_LookupYear";
            this.checkBox_LookupYear.UseVisualStyleBackColor = true;
            this.checkBox_LookupYear.CheckedChanged += new System.EventHandler(this.checkBox_LookupReplaceData_CheckedChanged);
            // 
            // checkBox_LookupTrackNo
            // 
            resources.ApplyResources(this.checkBox_LookupTrackNo, "checkBox_LookupTrackNo");
            this.checkBox_LookupTrackNo.Name = "checkBox_LookupTrackNo";
            this.checkBox_LookupTrackNo.UseVisualStyleBackColor = true;
            this.checkBox_LookupTrackNo.CheckedChanged += new System.EventHandler(this.checkBox_LookupReplaceData_CheckedChanged);
            // 
            // checkBox_LookupGenreName
            // 
            resources.ApplyResources(this.checkBox_LookupGenreName, "checkBox_LookupGenreName");
            this.checkBox_LookupGenreName.Name = "checkBox_LookupGenreName";
            this.checkBox_LookupGenreName.UseVisualStyleBackColor = true;
            this.checkBox_LookupGenreName.CheckedChanged += new System.EventHandler(this.checkBox_LookupReplaceData_CheckedChanged);
            // 
            // checkBox_LookupAlbumName
            // 
            resources.ApplyResources(this.checkBox_LookupAlbumName, "checkBox_LookupAlbumName");
            this.checkBox_LookupAlbumName.Name = "checkBox_LookupAlbumName";
            this.checkBox_LookupAlbumName.UseVisualStyleBackColor = true;
            this.checkBox_LookupAlbumName.CheckedChanged += new System.EventHandler(this.checkBox_LookupReplaceData_CheckedChanged);
            // 
            // checkBox_LookupArtistName
            // 
            resources.ApplyResources(this.checkBox_LookupArtistName, "checkBox_LookupArtistName");
            this.checkBox_LookupArtistName.Name = "checkBox_LookupArtistName";
            this.checkBox_LookupArtistName.UseVisualStyleBackColor = true;
            this.checkBox_LookupArtistName.CheckedChanged += new System.EventHandler(this.checkBox_LookupReplaceData_CheckedChanged);
            // 
            // checkBox_LookupSongName
            // 
            resources.ApplyResources(this.checkBox_LookupSongName, "checkBox_LookupSongName");
            this.checkBox_LookupSongName.Name = "checkBox_LookupSongName";
            this.checkBox_LookupSongName.UseVisualStyleBackColor = true;
            this.checkBox_LookupSongName.CheckedChanged += new System.EventHandler(this.checkBox_LookupReplaceData_CheckedChanged);
            // 
            // groupBoxLanguage
            // 
            this.groupBoxLanguage.Controls.Add(this.comboBoxLanguage);
            this.groupBoxLanguage.Controls.Add(this.labelPriorityLanguage);
            resources.ApplyResources(this.groupBoxLanguage, "groupBoxLanguage");
            this.groupBoxLanguage.Name = "groupBoxLanguage";
            this.groupBoxLanguage.TabStop = false;
            // 
            // comboBoxLanguage
            // 
            this.comboBoxLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxLanguage.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxLanguage, "comboBoxLanguage");
            this.comboBoxLanguage.Name = "comboBoxLanguage";
            this.comboBoxLanguage.Sorted = true;
            // 
            // labelPriorityLanguage
            // 
            resources.ApplyResources(this.labelPriorityLanguage, "labelPriorityLanguage");
            this.labelPriorityLanguage.Name = "labelPriorityLanguage";
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // button2
            // 
            resources.ApplyResources(this.button2, "button2");
            this.button2.Name = "button2";
            this.button2.UseVisualStyleBackColor = true;
            // 
            // button3
            // 
            resources.ApplyResources(this.button3, "button3");
            this.button3.Name = "button3";
            this.button3.UseVisualStyleBackColor = true;
            // 
            // checkBox1
            // 
            resources.ApplyResources(this.checkBox1, "checkBox1");
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.UseVisualStyleBackColor = true;
            // 
            // listView1
            // 
            resources.ApplyResources(this.listView1, "listView1");
            this.listView1.Name = "listView1";
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            // 
            // folderWatcherBrowserDialog
            // 
            this.folderWatcherBrowserDialog.ShowNewFolderButton = false;
            // 
            // OptionSettingForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.CancelButton = this.cancelButton;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.optionTabControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OptionSettingForm";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.OptionSettingForm_Load);
            this.optionTabControl.ResumeLayout(false);
            this.displayItemTabPage.ResumeLayout(false);
            this.groupBoxDisplayItem.ResumeLayout(false);
            this.groupBoxDisplayItem.PerformLayout();
            this.folderWatchingTabPage.ResumeLayout(false);
            this.folderWatchingTabPage.PerformLayout();
            this.transferTabPage.ResumeLayout(false);
            this.groupBoxTransfer_DoNotTransfer.ResumeLayout(false);
            this.groupBoxTransfer_DoNotTransfer.PerformLayout();
            this.groupBoxTransfer_SameName.ResumeLayout(false);
            this.groupBoxTransfer_SameName.PerformLayout();
            this.fileTabPage.ResumeLayout(false);
            this.groupBoxImportFileType.ResumeLayout(false);
            this.groupBoxImportFileType.PerformLayout();
            this.lookupSongTabPage.ResumeLayout(false);
            this.groupBoxDeleteLookupSongInfo.ResumeLayout(false);
            this.groupBoxDateReplaceItem.ResumeLayout(false);
            this.groupBoxDateReplaceItem.PerformLayout();
            this.groupBoxLanguage.ResumeLayout(false);
            this.groupBoxLanguage.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
