namespace Zalnodor.Music.Database
{
    /// <summary>
    /// Reports that now of max steps are done.
    /// </summary>
    public delegate void ReportProgressDelegate(long now, long max);
}
