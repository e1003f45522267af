namespace Zalnodor.Controls
{
    /// <summary>
    /// 楽曲一覧（IxdavoDataGridView）に表示中のリストの種類
    /// </summary>
    public enum DISPLAY_MODE
    {
        /// <summary>ライブラリの全曲</summary>
        LIBRARY_ALLSONGS = 0,
        /// <summary>ライブラリのプレイリスト（カテゴリ）</summary>
        LIBRARY_PLAYLIST,
        /// <summary>ライブラリの全ビデオ</summary>
        LIBRARY_ALLVIDEOS,
        /// <summary>ターゲットの全曲</summary>
        TARGET_ALLSONGS,
        /// <summary>ターゲットのプレイリスト</summary>
        TARGET_PLAYLIST,
        /// <summary>ターゲットの全ビデオ</summary>
        TARGET_ALLVIDEOS
    }
}
