namespace Zalnodor.Lasso
{
    /// <summary>
    /// Song attribute IDs (ATT_ID) used with the lookup: 1004 holds a song's AMG-Lasso result.
    /// </summary>
    public enum AttributeId
    {
        ExpandInfo = 1004
    }
}
