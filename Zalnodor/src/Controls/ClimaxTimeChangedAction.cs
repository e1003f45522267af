namespace Zalnodor.Controls
{
    /// <summary>
    /// クライマックス（サビ）位置の変更操作の段階
    /// </summary>
    public enum ClimaxTimeChangedAction
    {
        /// <summary>操作なし</summary>
        NoAction = 0,
        /// <summary>マウスボタンが押された</summary>
        MouseDown,
        /// <summary>変更を開始した</summary>
        Start,
        /// <summary>変更中</summary>
        Changing,
        /// <summary>変更を終了した</summary>
        End
    }
}
