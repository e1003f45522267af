namespace Zalnodor.Music.Database
{
    /// <summary>
    /// Column names of the song attribute table (T_SONGATT).
    /// </summary>
    public static class SongAttTable
    {
        public static class Columns
        {
            public const string SONG_ID = "SONG_ID";
            public const string ATT_ID = "ATT_ID";
            public const string ATT_SUB_ID = "ATT_SUB_ID";
        }
    }
}
