namespace Zalnodor.Controls
{
    /// <summary>
    /// IxdavoLibraryTargetTreeViewのノード種別
    /// </summary>
    public enum IxdavoLibraryTargetTreeViewNodeType
    {
        /// <summary>種別なし（ノード未選択）</summary>
        None = 0,
        /// <summary>ライブラリ（ルート）</summary>
        Library,
        /// <summary>ライブラリの全曲</summary>
        LibraryAllSongs,
        /// <summary>ライブラリの全ビデオ</summary>
        LibraryAllVideos,
        /// <summary>音楽カテゴリ</summary>
        MusicCategory,
        /// <summary>音楽カテゴリの詳細カテゴリ</summary>
        DetailMusicCategory,
        /// <summary>ビデオカテゴリ</summary>
        VideoCategory,
        /// <summary>登録済みターゲット</summary>
        Target,
        /// <summary>ターゲットの全曲</summary>
        TargetAllSongs,
        /// <summary>ターゲットの全ビデオ</summary>
        TargetAllVideos,
        /// <summary>プレイリスト</summary>
        Playlist,
        /// <summary>未登録ターゲット（TargetIDにはボリュームシリアルが入る）</summary>
        UnresistTarget
    }
}
