/*
 * Hosts the artist list, album list and file data grid built by InitializeComponent, and forwards
 * context menus to them so a host can attach menus without touching the child controls directly.
 */
using System.Windows.Forms;

using Zalnodor.Controls;

namespace Zalnodor.AppControls
{
    /// <summary>
    /// ファイルリスト/ブラウズパネルコントロール
    /// </summary>
    public partial class AppFileListBrowsePanel : AppControlBase
    {
        public AppFileListBrowsePanel()
        {
            // Creates every child control, so the forwarding properties below depend on this
            // having run first.
            InitializeComponent();
        }

        /// <summary>
        /// リソース破棄処理
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // components owns the tooltip, so disposing it releases that too.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region パブリック プロパティ

        public ContextMenuStrip ContextMenu_ArtistListBox
        {
            get { return ArtistListBox.ContextMenuStrip; }
            set { ArtistListBox.ContextMenuStrip = value; }
        }

        public ContextMenuStrip ContextMenu_AlbumListBox
        {
            get { return AlbumListBox.ContextMenuStrip; }
            set { AlbumListBox.ContextMenuStrip = value; }
        }

        public ContextMenuStrip ContextMenu_DataGridView
        {
            get { return DataGridView.ContextMenuStrip; }
            set { DataGridView.ContextMenuStrip = value; }
        }

        /// <summary>
        /// データ表示用アイテムのコンテキストメニュー
        /// </summary>
        public ContextMenuStrip ContextMenu_DataGridView_DisplayItem
        {
            // Unlike ContextMenu_DataGridView, this sets the grid's DisplayItemContextMenu rather
            // than its own ContextMenuStrip.
            get { return DataGridView.DisplayItemContextMenu; }
            set { DataGridView.DisplayItemContextMenu = value; }
        }
        /// <summary>
        /// Only hides the inherited property from the designer's property grid; get and set still
        /// pass straight to the base.
        /// </summary>
        [global::System.ComponentModel.Browsable(false)]
        public new System.Windows.Forms.ContextMenuStrip ContextMenuStrip
        {
            get
            {
                return base.ContextMenuStrip;
            }
            set
            {
                base.ContextMenuStrip = value;
            }
        }
        #endregion
    }
}
