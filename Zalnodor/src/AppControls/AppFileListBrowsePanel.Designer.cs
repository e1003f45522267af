namespace Zalnodor.AppControls
{
    partial class AppFileListBrowsePanel
    {
        private System.ComponentModel.IContainer components;

        #region コンポーネント デザイナで生成されたコード

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AppFileListBrowsePanel));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            this.splitContainer_NavigationFileListSplit = new Zalnodor.Controls.IxdavoSplitContainerNF();
            this.splitContainer_NavigationSplit = new Zalnodor.Controls.IxdavoSplitContainerNF();
            this.ArtistListBox = new Zalnodor.Controls.IxdavoMultiSelectableListBox();
            this.ArtistHeader = new Zalnodor.Controls.IxdavoHeaderStrip();
            this.ArtistLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.AlbumListBox = new Zalnodor.Controls.IxdavoMultiSelectableListBox();
            this.AlbumHeader = new Zalnodor.Controls.IxdavoHeaderStrip();
            this.AlbumLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.ButtonLassoBackAnalysis = new Zalnodor.Controls.IxdavoAnimationIconButton();
            this.ButtonBackgroundAnalysisSetting = new Zalnodor.Controls.IxdavoImageButton();
            this.AnalysisProgressBar = new Zalnodor.Controls.IxdavoAnalysisProgressBar();
            this.AnalysisFileName = new Zalnodor.Controls.IxdavoAnalysisFileNameLable();
            this.DataGridView = new Zalnodor.Controls.IxdavoDataGridView();
            this.DataGridHeader = new Zalnodor.Controls.IxdavoHeaderStrip();
            this.DataGridLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.labelLassoBackAnalysisButton = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusStrip_FileList = new System.Windows.Forms.StatusStrip();
            this.StatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.splitContainer_NavigationFileListSplit.Panel1.SuspendLayout();
            this.splitContainer_NavigationFileListSplit.Panel2.SuspendLayout();
            this.splitContainer_NavigationFileListSplit.SuspendLayout();
            this.splitContainer_NavigationSplit.Panel1.SuspendLayout();
            this.splitContainer_NavigationSplit.Panel2.SuspendLayout();
            this.splitContainer_NavigationSplit.SuspendLayout();
            this.ArtistHeader.SuspendLayout();
            this.AlbumHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DataGridView)).BeginInit();
            this.DataGridHeader.SuspendLayout();
            this.statusStrip_FileList.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer_NavigationFileListSplit
            // 
            resources.ApplyResources(this.splitContainer_NavigationFileListSplit, "splitContainer_NavigationFileListSplit");
            this.splitContainer_NavigationFileListSplit.DrawBackground = false;
            this.splitContainer_NavigationFileListSplit.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer_NavigationFileListSplit.Name = "splitContainer_NavigationFileListSplit";
            // 
            // splitContainer_NavigationFileListSplit.Panel1
            // 
            this.splitContainer_NavigationFileListSplit.Panel1.Controls.Add(this.splitContainer_NavigationSplit);
            resources.ApplyResources(this.splitContainer_NavigationFileListSplit.Panel1, "splitContainer_NavigationFileListSplit.Panel1");
            // 
            // splitContainer_NavigationFileListSplit.Panel2
            // 
            this.splitContainer_NavigationFileListSplit.Panel2.Controls.Add(this.ButtonLassoBackAnalysis);
            this.splitContainer_NavigationFileListSplit.Panel2.Controls.Add(this.ButtonBackgroundAnalysisSetting);
            this.splitContainer_NavigationFileListSplit.Panel2.Controls.Add(this.AnalysisProgressBar);
            this.splitContainer_NavigationFileListSplit.Panel2.Controls.Add(this.AnalysisFileName);
            this.splitContainer_NavigationFileListSplit.Panel2.Controls.Add(this.DataGridView);
            this.splitContainer_NavigationFileListSplit.Panel2.Controls.Add(this.DataGridHeader);
            this.splitContainer_NavigationFileListSplit.Panel2.Controls.Add(this.statusStrip_FileList);
            resources.ApplyResources(this.splitContainer_NavigationFileListSplit.Panel2, "splitContainer_NavigationFileListSplit.Panel2");
            this.splitContainer_NavigationFileListSplit.TabStop = false;
            // 
            // splitContainer_NavigationSplit
            // 
            resources.ApplyResources(this.splitContainer_NavigationSplit, "splitContainer_NavigationSplit");
            this.splitContainer_NavigationSplit.DrawBackground = false;
            this.splitContainer_NavigationSplit.Name = "splitContainer_NavigationSplit";
            // 
            // splitContainer_NavigationSplit.Panel1
            // 
            this.splitContainer_NavigationSplit.Panel1.Controls.Add(this.ArtistListBox);
            this.splitContainer_NavigationSplit.Panel1.Controls.Add(this.ArtistHeader);
            resources.ApplyResources(this.splitContainer_NavigationSplit.Panel1, "splitContainer_NavigationSplit.Panel1");
            // 
            // splitContainer_NavigationSplit.Panel2
            // 
            this.splitContainer_NavigationSplit.Panel2.Controls.Add(this.AlbumListBox);
            this.splitContainer_NavigationSplit.Panel2.Controls.Add(this.AlbumHeader);
            resources.ApplyResources(this.splitContainer_NavigationSplit.Panel2, "splitContainer_NavigationSplit.Panel2");
            this.splitContainer_NavigationSplit.TabStop = false;
            // 
            // ArtistListBox
            // 
            this.ArtistListBox.AllowSelectedEventNotify = true;
            this.ArtistListBox.BackColor = System.Drawing.Color.White;
            this.ArtistListBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.ArtistListBox, "ArtistListBox");
            this.ArtistListBox.DrawItemImage = false;
            this.ArtistListBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.ArtistListBox.FormattingEnabled = true;
            this.ArtistListBox.Name = "ArtistListBox";
            this.ArtistListBox.SelectionActiveColorEnd = System.Drawing.Color.FromArgb(146, 138, 253);
            this.ArtistListBox.SelectionActiveColorStart = System.Drawing.Color.FromArgb(39, 0, 61);
            this.ArtistListBox.SelectionActiveGradMode = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
            this.ArtistListBox.SelectionDeactiveColorEnd = System.Drawing.Color.FromArgb(230, 235, 248);
            this.ArtistListBox.SelectionDeactiveColorStart = System.Drawing.Color.FromArgb(192, 205, 228);
            this.ArtistListBox.SelectionDeactiveGradMode = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
            this.ArtistListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            // 
            // ArtistHeader
            // 
            resources.ApplyResources(this.ArtistHeader, "ArtistHeader");
            this.ArtistHeader.IsActive = false;
            this.ArtistHeader.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ArtistLabel});
            this.ArtistHeader.Name = "ArtistHeader";
            this.ArtistHeader.RenderMode = System.Windows.Forms.ToolStripRenderMode.ManagerRenderMode;
            this.ArtistHeader.SizingGrip = false;
            // 
            // ArtistLabel
            // 
            this.ArtistLabel.ForeColor = System.Drawing.Color.White;
            this.ArtistLabel.Margin = new System.Windows.Forms.Padding(5, 3, 0, 2);
            this.ArtistLabel.Name = "ArtistLabel";
            resources.ApplyResources(this.ArtistLabel, "ArtistLabel");
            // 
            // AlbumListBox
            // 
            this.AlbumListBox.AllowSelectedEventNotify = true;
            this.AlbumListBox.BackColor = System.Drawing.Color.White;
            this.AlbumListBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.AlbumListBox, "AlbumListBox");
            this.AlbumListBox.DrawItemImage = false;
            this.AlbumListBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.AlbumListBox.FormattingEnabled = true;
            this.AlbumListBox.Name = "AlbumListBox";
            this.AlbumListBox.SelectionActiveColorEnd = System.Drawing.Color.FromArgb(146, 138, 253);
            this.AlbumListBox.SelectionActiveColorStart = System.Drawing.Color.FromArgb(39, 0, 61);
            this.AlbumListBox.SelectionActiveGradMode = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
            this.AlbumListBox.SelectionDeactiveColorEnd = System.Drawing.Color.FromArgb(230, 235, 248);
            this.AlbumListBox.SelectionDeactiveColorStart = System.Drawing.Color.FromArgb(192, 205, 228);
            this.AlbumListBox.SelectionDeactiveGradMode = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
            this.AlbumListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            // 
            // AlbumHeader
            // 
            resources.ApplyResources(this.AlbumHeader, "AlbumHeader");
            this.AlbumHeader.IsActive = false;
            this.AlbumHeader.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.AlbumLabel});
            this.AlbumHeader.Name = "AlbumHeader";
            this.AlbumHeader.RenderMode = System.Windows.Forms.ToolStripRenderMode.ManagerRenderMode;
            this.AlbumHeader.SizingGrip = false;
            // 
            // AlbumLabel
            // 
            this.AlbumLabel.ForeColor = System.Drawing.Color.White;
            this.AlbumLabel.Margin = new System.Windows.Forms.Padding(5, 3, 0, 2);
            this.AlbumLabel.Name = "AlbumLabel";
            resources.ApplyResources(this.AlbumLabel, "AlbumLabel");
            // 
            // ButtonLassoBackAnalysis
            // 
            resources.ApplyResources(this.ButtonLassoBackAnalysis, "ButtonLassoBackAnalysis");
            this.ButtonLassoBackAnalysis.BackColor = System.Drawing.Color.Black;
            this.ButtonLassoBackAnalysis.IconImageList = null;
            this.ButtonLassoBackAnalysis.ImageButtonDisabled = CommonImageResource.btn_w30h20_05;
            this.ButtonLassoBackAnalysis.ImageButtonHover = CommonImageResource.btn_w30h20_02;
            this.ButtonLassoBackAnalysis.ImageButtonNormal = CommonImageResource.btn_w30h20_01;
            this.ButtonLassoBackAnalysis.ImageButtonPressed = CommonImageResource.btn_w30h20_03;
            this.ButtonLassoBackAnalysis.MaximumSize = new System.Drawing.Size(30, 20);
            this.ButtonLassoBackAnalysis.MinimumSize = new System.Drawing.Size(30, 20);
            this.ButtonLassoBackAnalysis.Name = "ButtonLassoBackAnalysis";
            this.ButtonLassoBackAnalysis.TabStop = false;
            this.toolTip.SetToolTip(this.ButtonLassoBackAnalysis, resources.GetString("ButtonLassoBackAnalysis.ToolTip"));
            // 
            // ButtonBackgroundAnalysisSetting
            // 
            this.ButtonBackgroundAnalysisSetting.AllowClick = true;
            resources.ApplyResources(this.ButtonBackgroundAnalysisSetting, "ButtonBackgroundAnalysisSetting");
            this.ButtonBackgroundAnalysisSetting.AutoCheck = false;
            this.ButtonBackgroundAnalysisSetting.BackColor = System.Drawing.Color.Transparent;
            this.ButtonBackgroundAnalysisSetting.Checked = false;
            this.ButtonBackgroundAnalysisSetting.CheckedHoverImage = null;
            this.ButtonBackgroundAnalysisSetting.CheckedInactiveImage = null;
            this.ButtonBackgroundAnalysisSetting.CheckedNormalImage = null;
            this.ButtonBackgroundAnalysisSetting.CheckedPressImage = null;
            this.ButtonBackgroundAnalysisSetting.IconImage = CommonImageResource.icon_analysis;
            this.ButtonBackgroundAnalysisSetting.Name = "ButtonBackgroundAnalysisSetting";
            this.ButtonBackgroundAnalysisSetting.RegionStyle = Zalnodor.Controls.IxdavoImageButton.ButtonRegionStyles.Square;
            this.ButtonBackgroundAnalysisSetting.TabStop = false;
            this.toolTip.SetToolTip(this.ButtonBackgroundAnalysisSetting, resources.GetString("ButtonBackgroundAnalysisSetting.ToolTip"));
            this.ButtonBackgroundAnalysisSetting.TwoState = false;
            this.ButtonBackgroundAnalysisSetting.UncheckedHoverImage = CommonImageResource.btn_w30h20_02;
            this.ButtonBackgroundAnalysisSetting.UncheckedInactiveImage = CommonImageResource.btn_w30h20_05;
            this.ButtonBackgroundAnalysisSetting.UncheckedNormalImage = CommonImageResource.btn_w30h20_01;
            this.ButtonBackgroundAnalysisSetting.UncheckedPressImage = CommonImageResource.btn_w30h20_03;
            // 
            // AnalysisProgressBar
            // 
            resources.ApplyResources(this.AnalysisProgressBar, "AnalysisProgressBar");
            this.AnalysisProgressBar.BackColor = System.Drawing.Color.Transparent;
            this.AnalysisProgressBar.DisplayText = "99999 / 99999";
            this.AnalysisProgressBar.EdgeLeftImage = CommonImageResource.sendbar_left;
            this.AnalysisProgressBar.EdgeMidImage = CommonImageResource.sendbar_middle;
            this.AnalysisProgressBar.EdgeRightImage = CommonImageResource.sendbar_right;
            this.AnalysisProgressBar.MinimumSize = new System.Drawing.Size(50, 11);
            this.AnalysisProgressBar.Name = "AnalysisProgressBar";
            this.AnalysisProgressBar.PercentageValue = 0;
            this.AnalysisProgressBar.ProgressBarColor = System.Drawing.Color.FromArgb(27, 91, 157);
            this.AnalysisProgressBar.ProgressBarDrawStartPointX = 2;
            this.AnalysisProgressBar.ProgressBarHight = 3;
            this.AnalysisProgressBar.ProgressMaximumValue = ((long)(100));
            this.AnalysisProgressBar.ProgressValue = ((long)(0));
            this.AnalysisProgressBar.TabStop = false;
            // 
            // AnalysisFileName
            // 
            resources.ApplyResources(this.AnalysisFileName, "AnalysisFileName");
            this.AnalysisFileName.BackColor = System.Drawing.Color.White;
            this.AnalysisFileName.Name = "AnalysisFileName";
            this.AnalysisFileName.TabStop = false;
            // 
            // DataGridView
            // 
            this.DataGridView.AllowDrop = true;
            this.DataGridView.AllowUserToAddRows = false;
            this.DataGridView.AllowUserToDeleteRows = false;
            this.DataGridView.AllowUserToOrderColumns = true;
            this.DataGridView.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.DataGridView.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.DataGridView.AnalyzeStateIconAnalyzed = CommonImageResource.kaiseki_finish;
            this.DataGridView.AnalyzeStateIconFailure = CommonImageResource.kaiseki_mis;
            this.DataGridView.AnalyzeStateIconNotYet = CommonImageResource.kaiseki_no;
            this.DataGridView.AnalyzeStateIconSemiAnalyzed = CommonImageResource.kaiseki_nofinish;
            this.DataGridView.BackgroundColor = System.Drawing.Color.White;
            this.DataGridView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.DataGridView.ColumnGridColor = System.Drawing.Color.FromArgb(58, 58, 58);
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.Color.FromArgb(112, 112, 112);
            dataGridViewCellStyle2.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.Color.White;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.DataGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.DataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.DataGridView.DataGridManagedPathContext = null;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.Color.White;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.Color.White;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.DataGridView.DefaultCellStyle = dataGridViewCellStyle3;
            this.DataGridView.DisplayItemContextMenu = null;
            this.DataGridView.DisplayMode = Zalnodor.Controls.DISPLAY_MODE.LIBRARY_ALLSONGS;
            resources.ApplyResources(this.DataGridView, "DataGridView");
            this.DataGridView.EnableHeadersVisualStyles = false;
            this.DataGridView.GridColor = System.Drawing.Color.FromArgb(181, 181, 181);
            this.DataGridView.IsAutoPlaylist = false;
            this.DataGridView.IsSelectedAllAtristAndAlbbum = false;
            this.DataGridView.IsSerchText = false;
            this.DataGridView.Name = "DataGridView";
            this.DataGridView.NowTargetID = ((uint)(0u));
            this.DataGridView.PlayStateIconCantPlay = CommonImageResource.cant_play;
            this.DataGridView.PlayStateIconDefault = CommonImageResource.transparent16x16;
            this.DataGridView.PlayStateIconGeneratingFingerprint = CommonImageResource.transparent16x16;
            this.DataGridView.PlayStateIconLookup = CommonImageResource.transparent16x16;
            this.DataGridView.PlayStateIconLookupWait = CommonImageResource.transparent16x16;
            this.DataGridView.PlayStateIconNotFound = CommonImageResource.caution_mark;
            this.DataGridView.PlayStateIconPause = CommonImageResource.pouse_mark;
            this.DataGridView.PlayStateIconPlay = CommonImageResource.play_mark;
            this.DataGridView.ReadOnly = true;
            this.DataGridView.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle4.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("MS UI Gothic", 8F);
            dataGridViewCellStyle4.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle4.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.DataGridView.RowHeadersDefaultCellStyle = dataGridViewCellStyle4;
            this.DataGridView.RowHeadersVisible = false;
            this.DataGridView.RowTemplate.Height = 18;
            this.DataGridView.SelectionActiveColorEnd = System.Drawing.Color.FromArgb(146, 138, 253);
            this.DataGridView.SelectionActiveColorStart = System.Drawing.Color.FromArgb(39, 0, 61);
            this.DataGridView.SelectionActiveGradMode = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
            this.DataGridView.SelectionDeactiveColorEnd = System.Drawing.Color.FromArgb(230, 235, 248);
            this.DataGridView.SelectionDeactiveColorStart = System.Drawing.Color.FromArgb(192, 205, 228);
            this.DataGridView.SelectionDeactiveGradMode = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
            this.DataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.DataGridView.ShowCellToolTips = false;
            this.DataGridView.SortImageAscending = CommonImageResource.icon_sort_ascending;
            this.DataGridView.SortImageDescending = CommonImageResource.icon_sort_descending;
            this.DataGridView.StandardTab = true;
            this.DataGridView.StartImage = CommonImageResource.favorite;
            // 
            // DataGridHeader
            // 
            resources.ApplyResources(this.DataGridHeader, "DataGridHeader");
            this.DataGridHeader.IsActive = false;
            this.DataGridHeader.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.DataGridLabel,
            this.labelLassoBackAnalysisButton});
            this.DataGridHeader.Name = "DataGridHeader";
            this.DataGridHeader.RenderMode = System.Windows.Forms.ToolStripRenderMode.ManagerRenderMode;
            this.DataGridHeader.SizingGrip = false;
            // 
            // DataGridLabel
            // 
            this.DataGridLabel.ForeColor = System.Drawing.Color.White;
            this.DataGridLabel.Margin = new System.Windows.Forms.Padding(5, 3, 0, 2);
            this.DataGridLabel.Name = "DataGridLabel";
            resources.ApplyResources(this.DataGridLabel, "DataGridLabel");
            this.DataGridLabel.Spring = true;
            // 
            // labelLassoBackAnalysisButton
            // 
            resources.ApplyResources(this.labelLassoBackAnalysisButton, "labelLassoBackAnalysisButton");
            this.labelLassoBackAnalysisButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.labelLassoBackAnalysisButton.Name = "labelLassoBackAnalysisButton";
            // 
            // statusStrip_FileList
            // 
            this.statusStrip_FileList.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.StatusLabel});
            resources.ApplyResources(this.statusStrip_FileList, "statusStrip_FileList");
            this.statusStrip_FileList.Name = "statusStrip_FileList";
            this.statusStrip_FileList.RenderMode = System.Windows.Forms.ToolStripRenderMode.ManagerRenderMode;
            // 
            // StatusLabel
            // 
            this.StatusLabel.Margin = new System.Windows.Forms.Padding(5, 3, 0, 2);
            this.StatusLabel.Name = "StatusLabel";
            resources.ApplyResources(this.StatusLabel, "StatusLabel");
            // 
            // AppFileListBrowsePanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(0, 64, 64);
            this.Controls.Add(this.splitContainer_NavigationFileListSplit);
            this.Name = "AppFileListBrowsePanel";
            resources.ApplyResources(this, "$this");
            this.splitContainer_NavigationFileListSplit.Panel1.ResumeLayout(false);
            this.splitContainer_NavigationFileListSplit.Panel2.ResumeLayout(false);
            this.splitContainer_NavigationFileListSplit.Panel2.PerformLayout();
            this.splitContainer_NavigationFileListSplit.ResumeLayout(false);
            this.splitContainer_NavigationSplit.Panel1.ResumeLayout(false);
            this.splitContainer_NavigationSplit.Panel1.PerformLayout();
            this.splitContainer_NavigationSplit.Panel2.ResumeLayout(false);
            this.splitContainer_NavigationSplit.Panel2.PerformLayout();
            this.splitContainer_NavigationSplit.ResumeLayout(false);
            this.ArtistHeader.ResumeLayout(false);
            this.ArtistHeader.PerformLayout();
            this.AlbumHeader.ResumeLayout(false);
            this.AlbumHeader.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DataGridView)).EndInit();
            this.DataGridHeader.ResumeLayout(false);
            this.DataGridHeader.PerformLayout();
            this.statusStrip_FileList.ResumeLayout(false);
            this.statusStrip_FileList.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private Zalnodor.Controls.IxdavoSplitContainerNF splitContainer_NavigationSplit;
        private System.Windows.Forms.ToolStripStatusLabel labelLassoBackAnalysisButton;
        private System.Windows.Forms.StatusStrip statusStrip_FileList;
        public Zalnodor.Controls.IxdavoAnalysisProgressBar AnalysisProgressBar;
        public Zalnodor.Controls.IxdavoMultiSelectableListBox ArtistListBox;
        public System.Windows.Forms.ToolStripStatusLabel ArtistLabel;
        public Zalnodor.Controls.IxdavoMultiSelectableListBox AlbumListBox;
        public System.Windows.Forms.ToolStripStatusLabel AlbumLabel;
        public System.Windows.Forms.ToolStripStatusLabel DataGridLabel;
        public System.Windows.Forms.ToolStripStatusLabel StatusLabel;
        public Zalnodor.Controls.IxdavoImageButton ButtonBackgroundAnalysisSetting;
        public Zalnodor.Controls.IxdavoHeaderStrip ArtistHeader;
        public Zalnodor.Controls.IxdavoHeaderStrip AlbumHeader;
        public Zalnodor.Controls.IxdavoHeaderStrip DataGridHeader;
        public Zalnodor.Controls.IxdavoDataGridView DataGridView;
        public Zalnodor.Controls.IxdavoAnimationIconButton ButtonLassoBackAnalysis;
        public Zalnodor.Controls.IxdavoAnalysisFileNameLable AnalysisFileName;
        public Zalnodor.Controls.IxdavoSplitContainerNF splitContainer_NavigationFileListSplit;
        public System.Windows.Forms.ToolTip toolTip;
    }
}
