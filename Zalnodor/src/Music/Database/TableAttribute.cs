namespace Zalnodor.Music.Database
{
    /// <summary>
    /// Column names and attribute ids of the attribute tables (T_SONGATT and the like).
    /// </summary>
    public static class TableAttribute
    {
        public static class ColumnName
        {
            public const string SONG_ID = "SONG_ID";
            public const string ATT_ID = "ATT_ID";
            public const string ATT_SUB_ID = "ATT_SUB_ID";
            public const string INT_VALUE1 = "INT_VALUE1";
            public const string INT_VALUE2 = "INT_VALUE2";
            public const string INT_VALUE3 = "INT_VALUE3";
            public const string INT_VALUE4 = "INT_VALUE4";
            public const string STR_VALUE1 = "STR_VALUE1";
            public const string STR_VALUE4 = "STR_VALUE4";
        }

        /// <summary>
        /// ATT_ID values: 1001 analysis and zap settings, 1002 file creation date (sub id 0,
        /// STR_VALUE1), 1004 AMG lookup.
        /// </summary>
        public enum Attribute
        {
            SoundMERGE = 1001,
            Emotion_Specs = 1002,
            iTunes = 1003,
            AMG = 1004,
            LimitProtectedContentID = 1005,
        }

        /// <summary>
        /// ATT_SUB_ID values under SoundMERGE (1001).
        /// </summary>
        public enum SoundMERGE
        {
            Analyze = 0,
            User_Zap_Direction = 1,
            User_Zap_Threshold = 2,
        }

        /// <summary>
        /// ATT_SUB_ID values under AMG (1004).
        /// </summary>
        public enum AMG
        {
            Extended = 1,
        }
    }
}
