namespace Zalnodor.Controls
{
    /// <summary>
    /// アーティスト／アルバムリストの項目の楽曲情報取得状態
    /// </summary>
    public enum ListBoxAMGRequestState
    {
        /// <summary>状態なし（アイコンを表示しない）</summary>
        None = 0,
        /// <summary>未取得</summary>
        NotYet,
        /// <summary>取得中</summary>
        LookingUp,
        /// <summary>全て取得済み</summary>
        Finished,
        /// <summary>データなし</summary>
        NoData,
        /// <summary>一部未取得</summary>
        NoFinished
    }
}
