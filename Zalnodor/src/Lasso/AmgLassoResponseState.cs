namespace Zalnodor.Lasso
{
    /// <summary>
    /// State of one AMG-Lasso request: not answered yet, answered, answered without a match, or failed.
    /// </summary>
    public enum AmgLassoResponseState
    {
        None,
        Completed,
        NoData,
        Failed
    }
}
