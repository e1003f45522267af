namespace Zalnodor
{
    /// <summary>
    /// スマートプレイリストの条件行の増減の種類
    /// </summary>
    public enum ConditionCountChangedTypes
    {
        /// <summary>条件を追加する</summary>
        Add = 0,
        /// <summary>条件を削除する</summary>
        Delete
    }
}
