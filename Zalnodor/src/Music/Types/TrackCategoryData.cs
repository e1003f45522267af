namespace Zalnodor.Music.Types
{
    /// <summary>
    /// ATT_SUB_ID of the analysis attribute (SongAttribute.Category_ID).
    /// </summary>
    public enum TrackCategoryData
    {
        CategoryClassical = 0,
    }
}
