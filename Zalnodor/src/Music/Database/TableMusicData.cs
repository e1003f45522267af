namespace Zalnodor.Music.Database
{
    /// <summary>
    /// Column names of the song table used in filter expressions.
    /// </summary>
    public static class TableMusicData
    {
        public static class ColumnName
        {
            public const string SONG_ID = "SONG_ID";
            public const string GENRE_NAME = "GENRE_NAME";
        }
    }
}
