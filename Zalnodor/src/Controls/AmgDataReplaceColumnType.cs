namespace Zalnodor.Controls
{
    /// <summary>
    /// IxdavoAmgReplaceDataGridView に追加する列の種類
    /// </summary>
    public enum AmgDataReplaceColumnType
    {
        /// <summary>楽曲ID（非表示）</summary>
        SongID = 0,
        /// <summary>チェックボックス</summary>
        CheckBox,
        /// <summary>ルックアップ状態</summary>
        State,
        /// <summary>テキスト</summary>
        Text
    }
}
