namespace Zalnodor.Music.Database
{
    /// <summary>
    /// Column names of the song table (T_SONG_MASTER).
    /// </summary>
    public static class SongTable
    {
        public static class Columns
        {
            public const string SONG_ID = "SONG_ID";
        }
    }
}
