namespace Zalnodor.Music.Database
{
    /// <summary>
    /// Comparison of a smart-playlist rule: text (Included, NotIncluded), value (Equal, NotEqual,
    /// Bigger, Smaller) and date (After, Before, Within, NotWithin).
    /// </summary>
    public enum SmartPlaylistOperatorType
    {
        Included,
        NotIncluded,
        Equal,
        NotEqual,
        Bigger,
        Smaller,
        After,
        Before,
        Within,
        NotWithin,
    }
}
