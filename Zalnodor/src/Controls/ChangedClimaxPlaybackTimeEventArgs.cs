using System;


namespace Zalnodor.Controls
{
	/// <summary>
	/// クライマックスの位置調整イベントで発生したデータを保持するクラスです
	/// </summary>
	public class ChangedClimaxPlaybackTimeEventArgs : EventArgs
	{
		#region フィールド

		/// <summary>
		/// 新しいクライマックスの再生開始からの相対時間（ミリ秒）
		/// </summary>
		public readonly int ClimaxPlaybackTime;

		/// <summary>
		/// クライマックスの開始時間を変更しようとしたのか、終了時間を変更しようとしたのか
		/// </summary>
		public readonly ClimaxTimeChangedAction Action;

		/// <summary>
		/// ClimaxTimeChangingイベントで、これを true にすると次のイベントにはキャンセルされた動作としてClimaxTimeChangedイベントが発生します
		/// </summary>
		public bool Cancel;

		/// <summary>
		/// フィールドを初期化し、新しいインスタンスを生成します。
		/// </summary>
		/// <param name="newClimaxPlaybackTime">int：新しいクライマックスの再生開始からの相対時間（ミリ秒）</param>
		/// <param name="action">ClimaxTimeChangedAction：クライマックスの開始時間を変更しようとしたのか、終了時間を変更しようとしたのか</param>
		public ChangedClimaxPlaybackTimeEventArgs(int newClimaxPlaybackTime, ClimaxTimeChangedAction action)
		{
			// Unlike ChangedClimaxTimeEventArgs, this time is measured from playback start, not
			// from the climax centre.
			ClimaxPlaybackTime = newClimaxPlaybackTime;
			Action = action;
			// Starts false; a ClimaxTimeChanging handler sets it true to turn the following
			// ClimaxTimeChanged into a cancelled action.
			Cancel = false;
		}

		#endregion
	}
}
