namespace Zalnodor.Music.Database
{
    /// <summary>
    /// Values of the SYNC_ACTION column: 0 create or update, 1 delete.
    /// </summary>
    public enum SyncActions
    {
        Delete = 1,
    }
}
