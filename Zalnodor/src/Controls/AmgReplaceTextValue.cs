/*
 * Holds one replacement cell's data: the current text, the replacement text and an icon image. The
 * constructor sets all three, and each can be read or replaced afterwards through the matching
 * property. No member checks or converts its values, so null text or a null image is stored as
 * given.
 */
namespace Zalnodor.Controls
{
	/// <summary>
	/// 新旧両方の値を保存可能な置き換えセル情報
	/// </summary>
	public class AmgReplaceTextValue
	{
		/// <summary>元の情報</summary>
		private string _nowText;

		/// <summary>表示する情報</summary>
		private string _newText;

		/// <summary>表示するアイコン画像</summary>
		private System.Drawing.Image _iconImage;


		/// <summary>
		/// 置き換えセルに情報をコンストラクターで設定する。
		/// </summary>
		/// <param name="NowText">元の情報</param>
		/// <param name="newText">新しい情報</param>
		/// <param name="iconImage">表示するアイコン画像</param>
		public AmgReplaceTextValue(string NowText, string newText, System.Drawing.Image iconImage)
		{
			this._nowText = NowText;
			this._newText = newText;
			this._iconImage = iconImage;
		}


		/// <summary>ノーマルの情報</summary>
		public string NowText
		{
			get { return this._nowText; }
			set { this._nowText = value; }
		}

		/// <summary>新しいテキスト</summary>
		public string NewText
		{
			get { return this._newText; }
			set { this._newText = value; }
		}

		/// <summary>表示するアイコン</summary>
		public System.Drawing.Image IconImage
		{
			get { return this._iconImage; }
			set { this._iconImage = value; }
		}
	}
}
