using System;

using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace Zalnodor.Controls
{
	/// <summary>
	/// サビの時間変更イベントで発生したデータを保持するクラスです
	/// </summary>
	public class ChangedClimaxTimeEventArgs : EventArgs
	{
		#region フィールド

		/// <summary>
		/// 新しいクライマックスの中心からの相対時間（ミリ秒）
		/// </summary>
		public readonly int ClimaxTime;

		/// <summary>
		/// サビの開始時間を変更しようとしたのか、終了時間を変更しようとしたのか
		/// </summary>
		public readonly ClimaxTimeChangedAction Action;

		/// <summary>
		/// ClimaxTimeChangingイベントで、これを true にすると次のイベントにはキャンセルされた動作としてClimaxTimeChangedイベントが発生します
		/// </summary>
		public bool Cancel;

		/// <summary>
		/// フィールドを初期化し、新しいインスタンスを生成します。
		/// </summary>
		/// <param name="newClimaxTime">int：新しいクライマックスの中心からの相対時間（ミリ秒）</param>
		/// <param name="action">ClimaxTimeChangedAction：サビの開始時間を変更しようとしたのか、終了時間を変更しようとしたのか</param>
		public ChangedClimaxTimeEventArgs(int newClimaxTime,ClimaxTimeChangedAction action)
		{
			// The time is relative to the climax centre, not to playback start, so it can be
			// negative.
			ClimaxTime = newClimaxTime;
			Action = action;
			// Cancel always starts false; only a ClimaxTimeChanging handler setting it true marks
			// the next ClimaxTimeChanged as cancelled.
			Cancel = false;
		}

		#endregion
	}

	/// <summary>
	/// マウスカーソルがゲージ上にホバーされたときに表示されるツールチップの表示を制御するためのイベントのデータを提供します。
	/// </summary>
	public class ClimaxPositionGaugeHoverEventArgs : EventArgs
	{

		#region フィールド

		/// <summary>
		/// ツールチップが表示されているか
		/// </summary>
		public readonly bool ToolTipDisplayed;

		/// <summary>
		/// フィールドを初期化し、新しいインスタンスを生成します。
		/// </summary>
		/// <param name="displayed">bool：ツールチップが表示されて入ればtrue、表示されていなければ false</param>
		public ClimaxPositionGaugeHoverEventArgs(bool displayed)
		{
			// Reports whether the tooltip is shown, so handlers can tell show from hide.
			ToolTipDisplayed = displayed;
		}

		#endregion
	}

}
