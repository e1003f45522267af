/*
 * Holds one song's editable property values together with its grid row, and orders instances by
 * their index field.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zalnodor
{
    public class PropertyInfo : IComparable<PropertyInfo>
    {
        #region フィールド

        internal struct AlbumArt
        {
            internal Image image;
            internal bool IsChange;
        }

        internal string songId;
        internal bool modified;
        internal int index;
        internal string songName;
        internal string artsitName;
        internal string albumName;
        internal int albumTrack;
        internal string genreName;
        internal string year;
        internal int userRating;
        internal string composer;
        internal  AlbumArt albumArtInfo;
        internal DataGridViewRow row;
        #endregion
        #region 公開メソッド

        /// <summary>
        /// Sorting a list of these restores the index order; a null argument throws
        /// NullReferenceException, since mi.index is read without a check.
        /// </summary>
        public int CompareTo(PropertyInfo mi)
        {
            return index.CompareTo(mi.index);
        }

        #endregion
    }
}
