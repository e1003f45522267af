/*
 * Exposes a playlist's crossfade settings as named, typed properties over a generic attribute row.
 * The constructor copies the five integer slots and five string slots of a PlaylistAttTableInfo,
 * and each property reads or writes one of those slots. Flags are stored as 1 or 0 and read as
 * true for any positive value.
 */
using System;

namespace Zalnodor.Music.Database
{
    public class CrossfadePlaylistAttTableInfo
    {
        public CrossfadePlaylistAttTableInfo(PlaylistAttTableInfo playlistAtt)
        {
            _intValue1 = playlistAtt.INT_VALUE1;
            _intValue2 = playlistAtt.INT_VALUE2;
            _intValue3 = playlistAtt.INT_VALUE3;
            _intValue4 = playlistAtt.INT_VALUE4;
            _intValue5 = playlistAtt.INT_VALUE5;

            _strValue1 = playlistAtt.STR_VALUE1;
            _strValue2 = playlistAtt.STR_VALUE2;
            _strValue3 = playlistAtt.STR_VALUE3;
            _strValue4 = playlistAtt.STR_VALUE4;
            _strValue5 = playlistAtt.STR_VALUE5;
        }

        /// <summary>
        /// Reads true for any value above 0, so a stored -1 reads false; writing always stores 1 or
        /// 0.
        /// </summary>
        public bool CrossfadeOnOff
        {
            get { return (_intValue1 > 0); }
            set
            {
                if (value)
                {
                    _intValue1 = 1;
                }
                else
                {
                    _intValue1 = 0;
                }
            }
        }
        public int OverlapTime
        {
            get { return _intValue2; }
            set { _intValue2 = value; }
        }
        public int QualitySetting
        {
            get { return _intValue3; }
            set { _intValue3 = value; }
        }
        public bool UpdateAction
        {
            get { return (_intValue4 > 0); }
            set
            {
                if (value)
                {
                    _intValue4 = 1;
                }
                else
                {
                    _intValue4 = 0;
                }
            }
        }
        /// <summary>
        /// Kept in a signed slot: the getter casts it to unsigned, and the setter's Convert.ToInt32
        /// throws OverflowException for sizes above Int32.MaxValue, such as 3,000,000,000.
        /// </summary>
        public UInt32 CrossfadeFileSize
        {
            get { return (UInt32)_intValue5; }
            set { _intValue5 = Convert.ToInt32(value); }
        }
        public string CrossfadeFileName
        {
            get { return _strValue1; }
            set { _strValue1 = value; }
        }
        public string CrossfadeFileLastUpdate
        {
            get { return _strValue2; }
            set { _strValue2 = value; }
        }
        public string PlaylistTableUpdate
        {
            get { return _strValue3; }
            set { _strValue3 = value; }
        }

        /// <summary>
        /// These start as 0 and empty strings, but the constructor assigns every one of them from
        /// the source row.
        /// </summary>
        private Int32 _intValue1 = 0;
        private Int32 _intValue2 = 0;
        private Int32 _intValue3 = 0;
        private Int32 _intValue4 = 0;
        private Int32 _intValue5 = 0;

        private String _strValue1 = String.Empty;
        private String _strValue2 = String.Empty;
        private String _strValue3 = String.Empty;
        private String _strValue4 = String.Empty;
        private String _strValue5 = String.Empty;

    }
}
