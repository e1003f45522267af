/*
 * A UserControl base that turns on double-buffered, user-drawn painting with transparent
 * back-color support and repaint on resize. When the control is created it raises
 * SetupChildControlEvent, so outside code can hook events on the child controls that a subclass
 * exposes.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace Zalnodor.AppControls
{
	public class AppControlBase : UserControl
	{
		// Constructor
		public AppControlBase()
		{
			// ダブルバッファーを使用してウィンドウを再描画する
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			// ユーザ定義コードで描画を行う
			this.SetStyle(ControlStyles.UserPaint, true);
			// WM_PAINTメッセージ処理中にコントロールの背景を消去しない
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			// クライアント領域のサイズが変更されたときにコントロール表示を更新するには
			this.SetStyle(ControlStyles.ResizeRedraw, true);
			// ユーザ コントロールのBackColor プロパティを透明にする
			this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
		}

		// クラス外からコントロールでのイベント設定の機会を与える
		[Description("クライアントにユーザコントロールが公開する子コントロールのイベントを設定する機会を与えます。")]
		public event EventHandler SetupChildControlEvent;

		// Method

		// 外部からの子コントロールのイベント接続を許可
		protected virtual void OnSetupChildControlEvent()
		{
			if (this.SetupChildControlEvent != null)
			{
				this.SetupChildControlEvent(this, new EventArgs());
			}
		}

		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			// Raised after the base creation step rather than in the constructor, because at
			// construction time no subscriber could have attached yet.
			OnSetupChildControlEvent();
		}
	}
}
