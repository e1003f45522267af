namespace Zalnodor.Music.Analyze
{
    /// <summary>
    /// Outcome of analysing one file in the background.
    /// </summary>
    public enum BackAnalyisResult
    {
        Successed,
        Failed,
        Canceled,
        /// <summary>
        /// The analyser itself failed; analysis cannot go on.
        /// </summary>
        FatalError,
    }
}
