using System;
using System.Collections.Generic;

namespace Zalnodor.Music.Types
{
    /// <summary>
    /// One row of T_SONGATT: an attribute ID and sub ID with up to five int and five string values.
    /// </summary>
    [Serializable]
    public class SongAttribute : ISongAttribute
    {
        /// <summary>
        /// Analysis result (SoundMERGE): INT_VALUE = category, 0, zap position, 2 when analysed, 0.
        /// </summary>
        public const int Category_ID = 1001;
        /// <summary>
        /// The lookup row (AMG, 1004) the import writes for a new song: all zero, not looked up yet,
        /// which the background lookup then takes.
        /// </summary>
        public const int Zap_Index = 1004;

        private IList<int> _intValue = new List<int>();
        private IList<string> _strValue = new List<string>();

        public int ATT_ID { get; set; }
        public int ATT_SUB_ID { get; set; }

        public IList<int> INT_VALUE
        {
            get { return _intValue; }
            set { _intValue = value ?? new List<int>(); }
        }

        public IList<string> STR_VALUE
        {
            get { return _strValue; }
            set { _strValue = value ?? new List<string>(); }
        }
    }
}
