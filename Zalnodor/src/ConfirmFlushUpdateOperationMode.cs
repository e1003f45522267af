namespace Zalnodor
{
    /// <summary>
    /// The answer to a player's database update request: update it now, leave it pending, or
    /// delete the request.
    /// </summary>
    public enum ConfirmFlushUpdateOperationMode
    {
        Update,
        Pending,
        Delete,
    }
}
