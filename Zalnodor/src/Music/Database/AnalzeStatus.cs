namespace Zalnodor.Music.Database
{
    /// <summary>
    /// Analysis state of a song as kept in the _SOM_STAT column: 0 when the analysis flag is not 2,
    /// 1 when analysed, 2 (the column default) when no analysis result is stored.
    /// </summary>
    public enum AnalzeStatus
    {
        NotYet = 0,
        Analyzed = 1,
        Failure = 2,
        Analyzing = 3,
    }
}
