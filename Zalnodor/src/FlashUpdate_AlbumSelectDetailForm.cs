using System;
using System.Data;
using System.Windows.Forms;
using Zalnodor.Controls;

namespace Zalnodor
{
    /// <summary>
    /// アルバム詳細選択ダイアログ（データベース更新）
    /// Lets the user pick one of the albums found for a CD TOC. The caller fills cmbAlbum and the
    /// tracks of every album (tblTrack) and filters the track list on the chosen album; OK keeps
    /// the choice.
    /// </summary>
    public partial class FlashUpdate_AlbumSelectDetailForm : IxdavoForm
    {
        /// <summary>
        /// 候補アルバムの曲。列: TrackID, AlbumID, MediaNum, TrackNo, Title, Time (秒)
        /// </summary>
        public readonly DataTable tblTrack = new DataTable("Tracks");

        public FlashUpdate_AlbumSelectDetailForm()
        {
            tblTrack.Columns.Add("TrackID", typeof(string));
            tblTrack.Columns.Add("AlbumID", typeof(string));
            tblTrack.Columns.Add("MediaNum", typeof(string));
            tblTrack.Columns.Add("TrackNo", typeof(int));
            tblTrack.Columns.Add("Title", typeof(string));
            tblTrack.Columns.Add("Time", typeof(int));

            InitializeComponent();
            this.Text = this.ProductName;
            this.labelMessage.Text = Properties.Resources.String_SelectAlbumForMusicInfo;
            this.dataGridView.DataSource = tblTrack;
        }
    }
}
