using System;

namespace Zalnodor.Controls
{
    /// <summary>
    /// A structure that hold the song row index and song ID for drag and drop.
    /// </summary>
    public class DragSongInfo : IComparable<DragSongInfo>
    {
        #region Public Members

        public int RowIndex;
        public string SongId;
        public DragSongInfo(int rowIndex, string songId)
        {
            RowIndex = rowIndex;
            SongId = songId;
        }

        #endregion
        #region IComparable<DragSongInfo> Members

        /// <summary>
        /// Orders by RowIndex only, so sorting puts dragged songs in row order. SongId is ignored,
        /// and a null argument would throw.
        /// </summary>
        public int CompareTo(DragSongInfo songInfo)
        {
            return RowIndex.CompareTo(songInfo.RowIndex);
        }

        #endregion
    }
}
