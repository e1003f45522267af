using System;

namespace Zalnodor.Music.Database
{
    /// <summary>
    /// プレイリスト属性テーブルのカラム名
    /// </summary>
    public class PlaylistAttTableColumnName
    {
        /// <summary>
        /// スマートプレイリストの属性値
        /// </summary>
        public class SmartPlaylist
        {
            /// <summary>ATT_ID</summary>
            public const Int32 ATT_ID = 0x000007D2;

            /// <summary>ATT_SUB_ID</summary>
            public const Int32 ATT_SUB_ID = 0x00000001;
        }
    
        /// <summary>
        /// ビデオプレイリストの属性値
        /// </summary>
        public class VideoPlaylist
        {
            /// <summary>ATT_ID</summary>
            public const Int32 ATT_ID = 0x00000836;

            /// <summary>ATT_SUB_ID</summary>
            public const Int32 ATT_SUB_ID = 0x00000001;
        }

        /// <summary>
        /// プレイリスト属性のカラム名
        /// </summary>
        public static class ColumnName
        {
            /// <summary>TARGET_IDカラム</summary>
            public const String TARGET_ID = "TARGET_ID";

            /// <summary>PLAYLIST_IDカラム</summary>
            public const String PLAYLIST_ID= "PLAYLIST_ID";

            /// <summary>ATT_IDカラム</summary>
            public const String ATT_ID = "ATT_ID";

            /// <summary>ATT_SUB_IDカラム</summary>
            public const String ATT_SUB_ID = "ATT_SUB_ID";

            /// <summary>INT_VALUE1カラム</summary>
            public const String INT_VALUE1 = "INT_VALUE1";

            /// <summary>INT_VALUE2カラム</summary>
            public const String INT_VALUE2 = "INT_VALUE2";

            /// <summary>INT_VALUE3カラム</summary>
            public const String INT_VALUE3 = "INT_VALUE3";

            /// <summary>INT_VALUE4カラム</summary>
            public const String INT_VALUE4 = "INT_VALUE4";

            /// <summary>STR_VALUE1カラム</summary>
            public const String STR_VALUE1 = "STR_VALUE1";

            /// <summary>STR_VALUE2カラム</summary>
            public const String STR_VALUE2 = "STR_VALUE2";

            /// <summary>STR_VALUE3カラム</summary>
            public const String STR_VALUE3 = "STR_VALUE3";

            /// <summary>STR_VALUE4カラム</summary>
            public const String STR_VALUE4 = "STR_VALUE4";

            /// <summary>STR_VALUE5カラム</summary>
            public const String STR_VALUE5 = "STR_VALUE5";
        }
    }
}
