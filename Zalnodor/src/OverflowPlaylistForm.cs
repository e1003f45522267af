using System;
using System.Windows.Forms;
using Zalnodor.Controls;

namespace Zalnodor
{
    /// <summary>
    /// あふれたプレイリストの一覧ダイアログ
    /// Lists the playlists that do not fit in the tree view. The main window keeps its lists of
    /// such playlists (for the library and for the targets) as PlaylistInfo items.
    /// </summary>
    public partial class OverflowPlaylistForm : IxdavoForm
    {
        /// <summary>
        /// あふれたプレイリストの情報
        /// </summary>
        public class PlaylistInfo
        {
        }

        public OverflowPlaylistForm()
        {
            InitializeComponent();
            this.Text = this.ProductName;
        }
    }
}
