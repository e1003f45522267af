using System;

namespace Zalnodor.Controls
{
	/// <summary>
	/// リストボックスのドラッグイベントのデータを保持するクラスです。
	/// </summary>
	public class IxdavoListBoxDragEventArgs : EventArgs
	{
		#region フィールド

		/// <summary>
		/// ドロップされたアイテム
		/// </summary>
		private string _name = string.Empty;

		/// <summary>
		/// 全選択か否か
		/// </summary>
		private bool _isAll;

		#endregion
		#region コンストラクタ

		/// <summary>
		/// name is stored as given, so Name may be null if the caller passes null.
		/// </summary>
		public IxdavoListBoxDragEventArgs(string name, bool isAll)
		{
			_name = name;
			_isAll = isAll;
		}

		#endregion
		#region プロパティ

		/// <summary>
		/// ドロップされたアイテム
		/// </summary>
		public string Name
		{
			get{ return _name; }
		}

		/// <summary>
		/// 全選択か否か
		/// </summary>
		public bool IsAll
		{
			get{ return _isAll; }
		}

		#endregion
	}
}
