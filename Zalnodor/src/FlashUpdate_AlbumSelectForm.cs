using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Zalnodor.Controls;

namespace Zalnodor
{
    /// <summary>
    /// アルバム選択ダイアログ（データベース更新）
    /// Lists one album per CD TOC (tblTocs, filled by the caller) so the user can choose which
    /// albums are written to the player. On OK the table holds what the user left: the Enabled
    /// flag of each row and the album the detail button picked.
    /// </summary>
    public partial class FlashUpdate_AlbumSelectForm : IxdavoForm
    {
        /// <summary>
        /// 行に結び付けた検索結果（Tag）
        /// </summary>
        public class ItemInfo
        {
            public Bitmap Bitmap { get; set; }
            public string Url { get; set; }
        }

        /// <summary>
        /// TOC ごとのアルバム。列の順は Rows.Add の引数順：
        /// Enabled, TocID, AlbumID, MediaNum, MediaPart, ArtistName, Title, TrackCount,
        /// CandidateCount, SearchResult; その後に AlbumArt, Url, AlbumArtAmazon, UrlAmazon。
        /// </summary>
        public readonly DataTable tblTocs = new DataTable("Tocs");

        public FlashUpdate_AlbumSelectForm()
        {
            tblTocs.Columns.Add("Enabled", typeof(bool));
            tblTocs.Columns.Add("TocID", typeof(string));
            tblTocs.Columns.Add("AlbumID", typeof(string));
            tblTocs.Columns.Add("MediaNum", typeof(string));
            tblTocs.Columns.Add("MediaPart", typeof(string));
            tblTocs.Columns.Add("ArtistName", typeof(string));
            tblTocs.Columns.Add("Title", typeof(string));
            tblTocs.Columns.Add("TrackCount", typeof(int));
            tblTocs.Columns.Add("CandidateCount", typeof(int));
            tblTocs.Columns.Add("SearchResult", typeof(string));
            tblTocs.Columns.Add("AlbumArt", typeof(object));
            tblTocs.Columns.Add("Url", typeof(string));
            tblTocs.Columns.Add("AlbumArtAmazon", typeof(object));
            tblTocs.Columns.Add("UrlAmazon", typeof(string));

            InitializeComponent();
            this.Text = this.ProductName;
            this.webSearchWikipediaToolStripMenuItem.Text = Properties.Resources.String_WebSearchArtist;
            this.webSearchAmazonToolStripMenuItem.Text = Properties.Resources.String_WebSearchAlbum;
            this.dataGridView.AutoGenerateColumns = false;
            this.dataGridView.DataSource = tblTocs;
        }

        /// <summary>
        /// アルバムアート列を表示する
        /// </summary>
        public void EnableArtwork()
        {
            this.Column_AlbumArt.Visible = true;
        }

        private void dataGridView_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            // Every row carries its own ItemInfo, also rows made again when the table changes.
            foreach (DataGridViewRow row in this.dataGridView.Rows)
            {
                if (row.Tag == null)
                {
                    row.Tag = new ItemInfo();
                }
            }
        }

        private void dataGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // A ticked box reaches the table at once, not only when the cell is left.
            if (this.dataGridView.IsCurrentCellDirty)
            {
                this.dataGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        private void dataGridView_SelectionChanged(object sender, EventArgs e)
        {
            DataGridViewRow row = this.dataGridView.CurrentRow;
            this.albumNameTextBox.Text = row == null ? string.Empty : Convert.ToString(row.Cells["Column_Title"].Value);
            this.artistNameTextBox.Text = row == null ? string.Empty : Convert.ToString(row.Cells["Column_ArtistName"].Value);
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            this.dataGridView.EndEdit();
            this.BindingContext[tblTocs].EndCurrentEdit();
        }
    }
}
