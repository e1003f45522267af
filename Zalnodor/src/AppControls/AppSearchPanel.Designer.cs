using System.ComponentModel;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using Zalnodor.Controls;

namespace Zalnodor.AppControls
{
    /// <summary>
    /// 分類：Zalnodor.AppControls
    /// API 名稱：AppSearchPanel
    /// 描述：應用程式優先使用搜尋區
    /// </summary>
    public partial class AppSearchPanel
    {
        private System.ComponentModel.IContainer components;
        private IxdavoRoundBoarderPanel ixdavoRoundBoarderPanel1;
        public IxdavoImagePanel SelectedItemIcon;
        public IxdavoImagePanel SearchIcon;
        public IxdavoStarRatingButton SearchFavoriteButton;
        public IxdavoImageButton ButtonDeleteSearchText;
        public IxdavoSearchTextBox SearchText;
        public IxdavoImageButton SelectItemList;

        public System.Windows.Forms.ToolTip toolTip;

        /// <summary>
        /// 以資源釋放
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AppSearchPanel));
            this.SelectedItemIcon = new IxdavoImagePanel();
            this.SearchIcon = new IxdavoImagePanel();
            this.ixdavoRoundBoarderPanel1 = new IxdavoRoundBoarderPanel();
            this.SelectItemList = new IxdavoImageButton();
            this.SearchFavoriteButton = new IxdavoStarRatingButton();
            this.SearchText = new IxdavoSearchTextBox();
            this.ButtonDeleteSearchText = new IxdavoImageButton();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.ixdavoRoundBoarderPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // SelectedItemIcon
            // 
            resources.ApplyResources(this.SelectedItemIcon, "SelectedItemIcon");
            this.SelectedItemIcon.Image = CommonImageResource.sar_all;
            this.SelectedItemIcon.Name = "SelectedItemIcon";
            this.SelectedItemIcon.TabStop = false;
            this.toolTip.SetToolTip(this.SelectedItemIcon, resources.GetString("SelectedItemIcon.ToolTip"));
            // 
            // SearchIcon
            // 
            resources.ApplyResources(this.SearchIcon, "SearchIcon");
            this.SearchIcon.Image = CommonImageResource.sarch;
            this.SearchIcon.Name = "SearchIcon";
            this.SearchIcon.TabStop = false;
            // 
            // ixdavoRoundBoarderPanel1
            // 
            resources.ApplyResources(this.ixdavoRoundBoarderPanel1, "ixdavoRoundBoarderPanel1");
            this.ixdavoRoundBoarderPanel1.BackColor = System.Drawing.Color.White;
            this.ixdavoRoundBoarderPanel1.Controls.Add(this.SelectItemList);
            this.ixdavoRoundBoarderPanel1.Controls.Add(this.SearchFavoriteButton);
            this.ixdavoRoundBoarderPanel1.Controls.Add(this.SearchText);
            this.ixdavoRoundBoarderPanel1.Controls.Add(this.ButtonDeleteSearchText);
            this.ixdavoRoundBoarderPanel1.Name = "ixdavoRoundBoarderPanel1";
            this.ixdavoRoundBoarderPanel1.TabStop = false;
            // 
            // SelectItemList
            // 
            this.SelectItemList.AllowClick = true;
            resources.ApplyResources(this.SelectItemList, "SelectItemList");
            this.SelectItemList.AutoCheck = true;
            this.SelectItemList.BackColor = System.Drawing.Color.Transparent;
            this.SelectItemList.Checked = false;
            this.SelectItemList.CheckedHoverImage = null;
            this.SelectItemList.CheckedInactiveImage = null;
            this.SelectItemList.CheckedNormalImage = null;
            this.SelectItemList.CheckedPressImage = null;
            this.SelectItemList.IconImage = null;
            this.SelectItemList.Name = "SelectItemList";
            this.SelectItemList.RegionStyle = Zalnodor.Controls.IxdavoImageButton.ButtonRegionStyles.Square;
            this.SelectItemList.TabStop = false;
            this.toolTip.SetToolTip(this.SelectItemList, resources.GetString("SelectItemList.ToolTip"));
            this.SelectItemList.TwoState = false;
            this.SelectItemList.UncheckedHoverImage = CommonImageResource.searchbtn02;
            this.SelectItemList.UncheckedInactiveImage = CommonImageResource.searchbtn05;
            this.SelectItemList.UncheckedNormalImage = CommonImageResource.searchbtn01;
            this.SelectItemList.UncheckedPressImage = CommonImageResource.searchbtn03;
            // 
            // SearchFavoriteButton
            // 
            this.SearchFavoriteButton.BackColor = System.Drawing.Color.White;
            this.SearchFavoriteButton.DrawClearButton = false;
            resources.ApplyResources(this.SearchFavoriteButton, "SearchFavoriteButton");
            this.SearchFavoriteButton.MaximumSize = new System.Drawing.Size(120, 18);
            this.SearchFavoriteButton.MinimumSize = new System.Drawing.Size(120, 18);
            this.SearchFavoriteButton.Name = "SearchFavoriteButton";
            this.SearchFavoriteButton.NumberOfStars = 5;
            this.SearchFavoriteButton.SelectedStars = 0;
            this.SearchFavoriteButton.TabStop = false;
            // 
            // SearchText
            // 
            resources.ApplyResources(this.SearchText, "SearchText");
            this.SearchText.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.SearchText.ControlEnabled = true;
            this.SearchText.ForeColor = System.Drawing.Color.Black;
            this.SearchText.Name = "SearchText";
            this.toolTip.SetToolTip(this.SearchText, resources.GetString("SearchText.ToolTip"));
            // 
            // ButtonDeleteSearchText
            // 
            this.ButtonDeleteSearchText.AllowClick = true;
            this.ButtonDeleteSearchText.AutoCheck = true;
            this.ButtonDeleteSearchText.BackColor = System.Drawing.Color.Transparent;
            this.ButtonDeleteSearchText.Checked = false;
            this.ButtonDeleteSearchText.CheckedHoverImage = null;
            this.ButtonDeleteSearchText.CheckedInactiveImage = null;
            this.ButtonDeleteSearchText.CheckedNormalImage = null;
            this.ButtonDeleteSearchText.CheckedPressImage = null;
            this.ButtonDeleteSearchText.IconImage = null;
            resources.ApplyResources(this.ButtonDeleteSearchText, "ButtonDeleteSearchText");
            this.ButtonDeleteSearchText.Name = "ButtonDeleteSearchText";
            this.ButtonDeleteSearchText.RegionStyle = Zalnodor.Controls.IxdavoImageButton.ButtonRegionStyles.Square;
            this.ButtonDeleteSearchText.TabStop = false;
            this.ButtonDeleteSearchText.TwoState = false;
            this.ButtonDeleteSearchText.UncheckedHoverImage = CommonImageResource.favorite_clear;
            this.ButtonDeleteSearchText.UncheckedInactiveImage = CommonImageResource.favorite_clear_disable;
            this.ButtonDeleteSearchText.UncheckedNormalImage = CommonImageResource.favorite_clear;
            this.ButtonDeleteSearchText.UncheckedPressImage = CommonImageResource.favorite_clear;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Silver;
            this.Controls.Add(this.ixdavoRoundBoarderPanel1);
            this.Controls.Add(this.SelectedItemIcon);
            this.Controls.Add(this.SearchIcon);
            this.Name = "AppSearchPanel";
            this.ixdavoRoundBoarderPanel1.ResumeLayout(false);
            this.ixdavoRoundBoarderPanel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
