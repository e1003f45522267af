namespace Zalnodor.Music.Database
{
    /// <summary>
    /// Column names of the song list views.
    /// </summary>
    public static class FieldNames
    {
        public const string SONG_ID = "SONG_ID";
    }
}
