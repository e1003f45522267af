namespace Zalnodor
{
	/// <summary>
	/// プレイヤーパネルで再生準備中の曲の情報。
	/// The main window fills it when a row is made ready for playback and clears SongID when the
	/// song goes away; the player calls read the file, climax and intro-skip times from here.
	/// </summary>
	internal static class PlayerPanelInfo
	{
		/// <summary>再生準備中の曲のSongID（null なら曲なし）</summary>
		public static string SongID { get; set; }
		/// <summary>曲のMasterSongID</summary>
		public static string MasterSongID { get; set; }
		/// <summary>曲を表示しているターゲット（0 はライブラリ）</summary>
		public static uint TargetID { get; set; }
		/// <summary>曲を表示しているプレイリスト名（"" は全曲、"\t" は動画）</summary>
		public static string PlaylistName { get; set; }
		/// <summary>プレイリスト内の曲ID</summary>
		public static int ListSongId { get; set; }
		/// <summary>ファイル一覧での行番号</summary>
		public static int RowIndex { get; set; }
		/// <summary>曲ファイルのフルパス</summary>
		public static string FilePath { get; set; }
		/// <summary>曲の長さ（秒）</summary>
		public static int Duration { get; set; }
		/// <summary>クライマックス位置（秒）</summary>
		public static int ZapTime { get; set; }
		/// <summary>解析で得たクライマックス位置（秒）</summary>
		public static int OriginalZapTime { get; set; }
		/// <summary>クライマックス再生時間（秒）</summary>
		public static int ZapPlayTime { get; set; }
		/// <summary>クライマックス位置がユーザー設定ならtrue</summary>
		public static bool IsUserZapSetting { get; set; }
		/// <summary>解析結果（クライマックス・チャート座標）があればtrue</summary>
		public static bool IsZapReady { get; set; }
		/// <summary>チャートマップのX座標</summary>
		public static int ValueX { get; set; }
		/// <summary>チャートマップのY座標</summary>
		public static int ValueY { get; set; }

		/// <summary>
		/// 曲が再生準備されていればtrue
		/// </summary>
		public static bool IsReady
		{
			get { return SongID != null; }
		}
	}
}
