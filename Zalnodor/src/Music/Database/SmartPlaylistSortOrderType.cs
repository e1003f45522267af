namespace Zalnodor.Music.Database
{
    /// <summary>
    /// Order of the songs of a smart playlist; the column orders are named after their column.
    /// </summary>
    public enum SmartPlaylistSortOrderType
    {
        None,
        Random,
        GENRE_NAME,
        ARTIST_NAME,
        ALBUM_NAME,
        YEAR,
        CREATED,
        USER_RATING,
    }
}
