using System.Windows.Forms;

namespace Zalnodor.Controls
{
	/// <summary>
	/// 複数選択可能なリストボックスのアイテムデータです。
	/// </summary>
	public class IxdavoMultiSelectableListBoxItemData
	{

		#region メンバ変数

		/// <summary>
		/// アイテムラベル
		/// </summary>
		private string			_text;
		/// <summary>
		/// 状態
		/// </summary>
		private int			_state;

		#endregion
		#region コンストラクタ

		/// <summary>
		/// state is stored as an opaque int; this class gives no meaning to its values.
		/// </summary>
		public IxdavoMultiSelectableListBoxItemData(string text, int state)
		{
			_text = text;
			_state = state;
		}

		#endregion
		#region メソッド
		/// <summary>
		/// アイテムを表示するために使用する文字列を返す
		/// </summary>
		public override string ToString()
		{
			// The list box shows this text, so changing Text changes the label on the next redraw.
			return _text;
		}
		#endregion
		#region プロパティ
		/// <summary>
		/// アイテムラベル
		/// </summary>
		public string Text
		{ 
			get{ return _text; }
			set{ _text = value; }
		}
		/// <summary>
		/// 状態
		/// </summary>
		public int State
		{ 
			get{ return _state; }
			set{ _state = value; }
		}
		#endregion
	}
}
