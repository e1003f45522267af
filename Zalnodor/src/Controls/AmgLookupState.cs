namespace Zalnodor.Controls
{
    /// <summary>
    /// IxdavoAmgReplaceDataGridView の行のルックアップ状態
    /// </summary>
    public enum AmgLookupState
    {
        /// <summary>まだルックアップしていない</summary>
        NotYet = 0
    }
}
