namespace Zalnodor.Music.Database
{
    /// <summary>
    /// Field a smart-playlist rule tests. Except for AnalyzedResult each name is the song table
    /// column it reads.
    /// </summary>
    public enum SmartPlaylistTarget
    {
        AnalyzedResult,
        ARTIST_NAME,
        ALBUM_NAME,
        GENRE_NAME,
        ALBUM_TRACK,
        PUBLISHER,
        YEAR,
        FILE_SIZE,
        DESCRIPTION,
        DURATION,
        ENC_TYPE,
        SAMPLE_RATE,
        BIT_RATE,
        USER_RATING,
        WRITER_NAME,
        COMPOSER_NAME,
        CREATED,
        FILE_CREATE_DATE,
        SYNCHRONIZED,
    }
}
