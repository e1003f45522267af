namespace Zalnodor.Music.Database
{
    /// <summary>
    /// Fills a snapshot with the songs of a selection and narrows its view with a filter.
    /// </summary>
    public interface ISongSnapshotSelector
    {
        void SelectSnapshot(ISongSnapshot result, ISongSelectParams baseParam, ISongFilterParams filter);
    }
}
