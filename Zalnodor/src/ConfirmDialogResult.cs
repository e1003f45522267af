namespace Zalnodor
{
    /// <summary>
    /// The button a sync confirmation dialog was closed with: the overwrite dialog gives Yes, AllYes,
    /// Overwrite (only when newer), No, AllNo or Cancel; the write error dialog gives Abort, Retry or
    /// Ignore.
    /// </summary>
    public enum ConfirmDialogResult
    {
        Yes,
        No,
        AllYes,
        AllNo,
        Overwrite,
        Cancel,
        Abort,
        Retry,
        Ignore,
    }
}
