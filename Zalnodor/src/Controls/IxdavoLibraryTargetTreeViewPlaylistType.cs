namespace Zalnodor.Controls
{
    /// <summary>
    /// IxdavoLibraryTargetTreeViewで表示可能なプレイリスト種別
    /// </summary>
    public enum IxdavoLibraryTargetTreeViewPlaylistType
    {
        /// <summary>
        /// 静的プレイリスト
        /// </summary>
        StaticPlaylist = 0,
        /// <summary>
        /// 動的プレイリスト
        /// </summary>
        DynamicPlaylist,
        /// <summary>
        /// クロスフェードプレイリスト
        /// </summary>
        CrossfadePlaylist
    }
}
