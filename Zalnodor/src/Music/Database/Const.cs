/*
 * Groups the music database's shared constants and one small record type. Const holds two sets of
 * category identifiers written as GUID text, a helper that turns a numeric target ID into a
 * container ID string, a playlist song cap and two playlist identifier values.
 * PlaylistAttTableInfo is a mutable holder for one playlist attribute record: a playlist ID, an
 * attribute ID pair, five int slots and five string slots. Its IntValues and StrValues properties
 * return those slots as new lists in slot order 1 to 5.
 */
namespace Zalnodor.Music.Database
{
    public class Const
    {

        /// <summary>
        /// Eight SOM_CATEGORY identifiers, all stored as lowercase GUID text; as plain strings, any
        /// ordinary equality check against them is case-sensitive.
        /// </summary>
        public const string
            SOM_CATEGORY_WAKUWAKU = "13277d3f-fbe8-4158-9907-da61c85b99d9",
            SOM_CATEGORY_DOKIDOKI = "b5ff37ef-da91-4451-b3ba-05449a3c2cc0",
            SOM_CATEGORY_KIRAKIRA = "09205891-76e4-4451-ab91-30c9410f3208",
            SOM_CATEGORY_URUURU = "2326dea7-c25b-4f4c-a206-d1f041a6e2f9",
            SOM_CATEGORY_HONWAKA = "d0999564-6816-42e3-9a1a-24666cdb810b",
            SOM_CATEGORY_NORINORI = "20857e18-95b0-46b3-be98-536253db0670",
            SOM_CATEGORY_YURAYURA = "f10b1d0c-3da8-4188-994b-f41cae4996e0",
            SOM_CATEGORY_GANGAN = "42bb1957-233e-4ff3-a617-8d6c592a3d48"
            ;

        /// <summary>
        /// Sixteen SN_CATEGORY identifiers. The first four are lowercase, while the rest mix
        /// uppercase and lowercase groups, so matching them with ordinary string equality needs the
        /// exact casing written here.
        /// </summary>
        public const string
            SN_CATEGORY_KEYWORD_SOFT = "6b543020-c34a-4a22-9b5e-1bb1accc5379",
            SN_CATEGORY_KEYWORD_STANDARD = "ecd56503-4fab-4263-9772-8928fcdcf71c",
            SN_CATEGORY_KEYWORD_URBAN = "2814e8da-0cd1-4187-a24b-43c71f545a20",
            SN_CATEGORY_KEYWORD_POWERFUL = "41232664-06ea-4e98-9a95-9bdf20a96821",
            SN_CATEGORY_SILENT = "4F2C8271-E0F4-4d4b-8ACD-AEFAD2F27A5C",
            SN_CATEGORY_SIMPLE = "BD918FE2-5140-4cf7-BC4F-855140ECF1D2",
            SN_CATEGORY_VELVETY = "FAAF5B76-8430-49f7-AF15-92D595E5FEC4",
            SN_CATEGORY_CALM = "85409CED-F987-4295-AD00-26B3BA3C4C78",
            SN_CATEGORY_AMBER = "4DF83C2C-4F41-45dd-9254-B9E8FACE6F24",
            SN_CATEGORY_ORTHODOX = "C1FB53F3-092B-425d-AA6F-98C2249D8C19",
            SN_CATEGORY_UPBEAT = "0369906A-4BCF-4f67-ADF2-2A173DF3B6F3",
            SN_CATEGORY_DRIFT = "4023ABF8-B49B-4759-A4AA-2D422709F26F",
            SN_CATEGORY_SYNC = "1148BD46-C32D-4157-9931-D68D471E859C",
            SN_CATEGORY_SLEDGE = "059E1AB6-972D-454c-9F9A-8BAE94C36852",
            SN_CATEGORY_POWERFUL = "9E286252-FA6D-4b1a-A614-4D7F49B337F0",
            SN_CATEGORY_CRAZY = "28F7B455-F99D-4f9d-8B4C-EE38C2CFA696"
            ;

        /// <summary>
        /// Casts to int before formatting, so in the default unchecked context values above
        /// int.MaxValue wrap to negative: 5 gives "5", 2147483648 gives "-2147483648" and
        /// 4294967295 gives "-1".
        /// </summary>
        public static string GetDefaultContainerID(uint targetID)
        {
            return ((int)targetID).ToString();
        }

        /// <summary>
        /// Upper bound on songs per playlist; as a const it is copied into callers at compile time,
        /// so changing it means rebuilding every assembly that uses it.
        /// </summary>
        public const int MaxPlaylistSongAllowLimit = 9999;

        public const string Playlist_AllSongs = "";

        /// <summary>
        /// A single tab character, which keeps this identifier distinct from Playlist_AllSongs and
        /// from any playlist ID that contains no tab.
        /// </summary>
        public const string Playlist_AllVideos = "\t";
    }


    /// <summary>
    /// Plain data record with no validation: every setter stores its value as given, including null
    /// for the string slots.
    /// </summary>
    public class PlaylistAttTableInfo
    {
        /// <summary>
        /// String slots start as string.Empty rather than null, so a fresh record reads back
        /// non-null strings until a caller stores null.
        /// </summary>
        private string _playlistId = string.Empty;

        public string PLAYLIST_ID
        {
            get
            {
                return _playlistId;
            }
            set
            {
                _playlistId = value;
            }
        }

        private int _attId;

        public int ATT_ID
        {
            get
            {
                return _attId;
            }
            set
            {
                _attId = value;
            }
        }

        private int _attSubId;

        public int ATT_SUB_ID
        {
            get
            {
                return _attSubId;
            }
            set
            {
                _attSubId = value;
            }
        }

        private int _intValue1;

        public int INT_VALUE1
        {
            get
            {
                return _intValue1;
            }
            set
            {
                _intValue1 = value;
            }
        }

        private int _intValue2;

        public int INT_VALUE2
        {
            get
            {
                return _intValue2;
            }
            set
            {
                _intValue2 = value;
            }
        }

        private int _intValue3;

        public int INT_VALUE3
        {
            get
            {
                return _intValue3;
            }
            set
            {
                _intValue3 = value;
            }
        }

        private int _intValue4;

        public int INT_VALUE4
        {
            get
            {
                return _intValue4;
            }
            set
            {
                _intValue4 = value;
            }
        }

        private int _intValue5;

        public int INT_VALUE5
        {
            get
            {
                return _intValue5;
            }
            set
            {
                _intValue5 = value;
            }
        }

        private string _strValue1 = string.Empty;

        public string STR_VALUE1
        {
            get
            {
                return _strValue1;
            }
            set
            {
                _strValue1 = value;
            }
        }

        private string _strValue2 = string.Empty;

        public string STR_VALUE2
        {
            get
            {
                return _strValue2;
            }
            set
            {
                _strValue2 = value;
            }
        }

        private string _strValue3 = string.Empty;

        public string STR_VALUE3
        {
            get
            {
                return _strValue3;
            }
            set
            {
                _strValue3 = value;
            }
        }

        private string _strValue4 = string.Empty;

        public string STR_VALUE4
        {
            get
            {
                return _strValue4;
            }
            set
            {
                _strValue4 = value;
            }
        }

        private string _strValue5 = string.Empty;

        public string STR_VALUE5
        {
            get
            {
                return _strValue5;
            }
            set
            {
                _strValue5 = value;
            }
        }

        /// <summary>
        /// Builds a new list on each read, copying INT_VALUE1 through INT_VALUE5 in that order;
        /// editing the returned list does not change the properties, and later property changes do
        /// not show up in a list already returned.
        /// </summary>
        public System.Collections.Generic.IList<int> IntValues
        {
            get
            {
                return new System.Collections.Generic.List<int> { INT_VALUE1, INT_VALUE2, INT_VALUE3, INT_VALUE4, INT_VALUE5 };
            }
        }

        /// <summary>
        /// Same snapshot behaviour for STR_VALUE1 through STR_VALUE5; the list may hold null where
        /// a slot was set to null.
        /// </summary>
        public System.Collections.Generic.IList<string> StrValues
        {
            get
            {
                return new System.Collections.Generic.List<string> { STR_VALUE1, STR_VALUE2, STR_VALUE3, STR_VALUE4, STR_VALUE5 };
            }
        }
    }
}
