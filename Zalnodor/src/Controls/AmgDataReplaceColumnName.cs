namespace Zalnodor.Controls
{
	/// <summary>
	/// 表示用データの列名を表示するためのクラス
	/// </summary>
	public class AmgDataReplaceColumnName
	{
		#region ユーザーデファインされた定数宣言

		/// <summary>
		/// ID情報の列名
		/// </summary>
		public const string SongId = "SongId";
		/// <summary>
		/// Only SongId among these ID names is used by the grid shown.
		/// </summary>
		public const string ArtistId = "ArtistId";
		public const string AlbumId = "AlbumId";

		#endregion

		#region クラス変数宣言(変数型以外パブリック)
		/// <summary>
		/// 変換確認用チェックボックス
		/// </summary>
		public const string CheckBox = "CheckBox";

		/// <summary>
		/// 検索状態
		/// </summary>
		public const string LookupState = "LookupState";


		/// <summary>
		/// 検索状態(内部使用用)
		/// </summary>
		public const string LookupStateInternal = "LookupStateInternal";

		/// <summary>
		/// 曲情報 曲名
		/// </summary>
		public const string SongName = "SongName";

		/// <summary>
		/// 曲情報 アルバム名
		/// </summary>
		public const string AlbumName = "AlbumName";

		/// <summary>
		/// 曲情報 アーティスト名
		/// </summary>
		public const string ArtistName = "ArtistName";

		/// <summary>
		/// 曲情報 ジャンル
		/// </summary>
		public const string GenreName = "GenreName";

		/// <summary>
		/// 曲情報 トラック番号
		/// </summary>
		public const string TrackNo = "TrackNo";

		/// <summary>
		/// 曲情報 制作会社
		/// </summary>
		public const string Publisher = "Publisher";

		/// <summary>
		/// 曲情報 年
		/// </summary>
		public const string Year = "Year";

		/// <summary>
		/// 曲情報 アルバムアートワーク（小）
		/// </summary>
		public const string AlnumArt = "AlbumArt";

		/// <summary>
		/// 曲情報 INDEX番号
		/// </summary>
		public const string IndexNumber = "IndexNumber";

		/// <summary>
		/// 曲情報 DISC番号
		/// </summary>
		public const string DiscNumber = "DiscNumber";

		/// <summary>
		/// 曲情報 収録されている同アルバムの曲数
		/// </summary>
		public const string NumOfTracks = "NumOfTracks";

		/// <summary>
		/// 曲情報 作成されたグループID
		/// </summary>
		public const string GroupId = "GroupId";

		/// <summary>
		/// 曲情報 キー情報
		/// </summary>
		public const string KeyId = "keyId";

		/// <summary>
		/// 曲情報 再生時間
		/// </summary>
		public const string Duaration = "Daration";

		/// <summary>
		/// 曲情報 作曲者
		/// </summary>
		public const string Composer = "Composer";

		/// <summary>
		/// 曲情報 楽曲キー名
		/// </summary>
		public const string TrackKeyName = "TrackKeyName";

		/// <summary>
		/// 曲情報 アーティストキー名
		/// </summary>
		public const string ArtistKeyName = "ArtistKeyName";

		#endregion
	}
}
