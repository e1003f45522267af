using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Zalnodor.Controls;

namespace Zalnodor
{
    /// <summary>
    /// 楽曲一覧ダイアログ
    /// Lists songs of a song table (title, artist, album, file name) under a message, for example
    /// the songs a sync could not copy.
    /// </summary>
    public partial class SongListForm : IxdavoForm
    {
        public SongListForm()
        {
            InitializeComponent();
            this.Text = this.ProductName;
        }

        /// <summary>
        /// 指定した曲の一覧を表示する
        /// </summary>
        /// <param name="songTable">SONG_ID, SONG_NAME, ARTIST_NAME, ALBUM_NAME, FILE_NAME 列を持つ表</param>
        /// <param name="songIDs">表示する曲のID</param>
        /// <param name="message">一覧の上に表示するメッセージ</param>
        public static DialogResult ShowDialog(DataTable songTable, IEnumerable<string> songIDs, string message)
        {
            using (SongListForm form = new SongListForm())
            {
                form.labelMessage.Text = message;
                HashSet<string> ids = new HashSet<string>(songIDs);
                form.listViewSongs.BeginUpdate();
                foreach (DataRow row in songTable.Rows)
                {
                    if (row.RowState == DataRowState.Deleted || !ids.Contains(row["SONG_ID"] as string ?? string.Empty))
                    {
                        continue;
                    }
                    form.listViewSongs.Items.Add(new ListViewItem(new string[] {
                        Convert.ToString(row["SONG_NAME"]),
                        Convert.ToString(row["ARTIST_NAME"]),
                        Convert.ToString(row["ALBUM_NAME"]),
                        Convert.ToString(row["FILE_NAME"]) }));
                }
                form.listViewSongs.EndUpdate();
                return form.ShowDialog();
            }
        }
    }
}
