namespace Zalnodor.Music.Types
{
	/// <summary>
	/// PlayerException のエラー理由をプレイヤースレッドの呼び名で表す。
	/// NONE is a reason apart from every PlayerException.Reason value: an exception that carries it
	/// is not logged, but still raises the thread's fatal flag.
	/// </summary>
	internal static class PlayerErrorReason
	{
		/// <summary>エラー理由なし</summary>
		public const PlayerException.Reason PLAYER_ERROR_REASON_NONE = (PlayerException.Reason)(-2);
	}
}
