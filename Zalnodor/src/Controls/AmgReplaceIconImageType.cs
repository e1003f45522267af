namespace Zalnodor.Controls
{
    /// <summary>
    /// 楽曲情報ルックアップの置換えセルに表示するアイコンの種類
    /// </summary>
    public enum AmgReplaceIconImageType
    {
        /// <summary>アイコンなし</summary>
        None = 0,
        /// <summary>現在の値と同じ</summary>
        Equal,
        /// <summary>置き換えられる</summary>
        CanChange,
        /// <summary>置き換えられない</summary>
        CannotChange
    }
}
