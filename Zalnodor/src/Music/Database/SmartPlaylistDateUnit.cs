namespace Zalnodor.Music.Database
{
    /// <summary>
    /// Unit of the count of a Within or NotWithin date rule.
    /// </summary>
    public enum SmartPlaylistDateUnit
    {
        None,
        Day,
        Week,
        Month,
    }
}
