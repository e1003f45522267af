namespace Zalnodor.Lasso
{
    /// <summary>
    /// Sub IDs (ATT_SUB_ID) of AttributeId.ExpandInfo: 1 holds the lookup states (track, album, performer)
    /// and the track, performer, genre and album IDs.
    /// </summary>
    public enum ExpandInfoKind
    {
        LassoPerformerMusicType = 1
    }
}
