/*
 * Restricts a combo box to digit entry and turns its text into a bounded integer. Key presses
 * other than control characters and digits are discarded. ToInteger later maps full-width digits
 * to ASCII, rejects any remaining non-digit, parses the text and checks the result against
 * MinValue and MaxValue, returning -1 on any failure. A successful conversion rewrites Text in its
 * ASCII form.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace Zalnodor.Controls 
{
	/// <summary>
	/// 数値のみ入力可能なコンボボックスです。
	/// </summary>
	public class IxdavoNumericComboBox : System.Windows.Forms.ComboBox
	{
		#region フィールド
			
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// このコントロールで設定可能な最大値
		/// </summary>
		private int		_maxValue = int.MaxValue;

		/// <summary>
		/// このコントロールで設定可能な最小値
		/// </summary>
		private int		_minValue = 0;

		#endregion
		#region 機能

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public IxdavoNumericComboBox()
		{		
			InitializeComponent();
		}

		/// <summary>
		/// リソースのクリーンアップ
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// コンポーネントを初期化します
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}

		/// <summary>
		/// onKeyPress
		///		数値以外は入力できないようにする
		/// </summary>
		protected override void OnKeyPress(KeyPressEventArgs e) 
		{
			base.OnKeyPress(e);
			// Char.IsDigit also accepts full-width digits such as '５', which is why ToInteger
			// normalises them before parsing; control characters such as backspace still pass
			// through.
			if (!Char.IsControl(e.KeyChar) && !Char.IsDigit(e.KeyChar))
				e.Handled = true;
		}

		/// <summary>
		///		Text プロパティを値を Integer に変換して返す
		/// </summary>
		/// <returns>Interger 型の Text プロパティの値</returns>
		public int ToInteger()
		{
			ArrayList			tempChar	= null;
			int					ret			= 0;
			string				workString	= null;

			if (this.Text.Length > 0)
			{
				// Example: Text "１２3" becomes the characters '1', '2', '3' and workString "123";
				// with the default range that parses to 123 and Text is rewritten to "123".
				tempChar = new ArrayList(this.TransZenkakuToHankaku(this.Text));
				workString = this.TransToString(tempChar);
				foreach (char c in tempChar)
				{
					// Any character still outside '0'–'9' after normalisation, including a sign or
					// a space, makes the result -1.
					if ((c < '0') || (c > '9'))
					{
						ret = -1;
						break;
					}
				}
			}
			else
			{
				ret = -1;
			}

			if (!ret.Equals(-1))
			{
				// TryParse fails for values beyond the int range, so "99999999999" also yields -1
				// instead of overflowing.
				if (!int.TryParse(workString, out ret))
				{
					ret = -1;
				}
				else if (ret > _maxValue)
				{
					ret = -1;
				}
				else if (ret < _minValue)
				{
					ret = -1;
				}
				else
				{
					this.Text = workString;
				}
			}
			return ret;
		}

		/// <summary>
		///		全角数値（０～９）を半角数値（０～９）に変換する。
		/// </summary>
		/// <param name="inputString"> 
		///		string 全角数値または、無効なデータを含む変換前のデータ。
		/// </param>
		/// <returns>
		///		char[] 半角数値（０～９）の文字配列。
		///		（全角で無い物はそのまま文字配列になります）
		/// </returns>
		private char[] TransZenkakuToHankaku(string inputString)
		{
			ArrayList		zen		= new ArrayList(new char[]{'０', '１', '２', '３', '４', '５', '６', '７', '８', '９'});
			char[]			tempIn	= inputString.ToCharArray();
			char[]			tempOut	= new char[inputString.Length];

			for (int i=0; i < tempIn.Length; i++)
			{
				tempOut[i] = tempIn[i];
				for (int j=0; j < zen.Count; j++)
				{
					if (((char)zen[j]).Equals(tempIn[i]))
					{
						// The table index equals the digit, so '５' at index 5 becomes (char)(5 +
						// '0'), which is '5'; characters not in the table keep the copy made
						// above.
						tempOut[i] = (char)(j + '0');
						break;    
					}
				}
			}
			return tempOut;
		}

		private string TransToString(ArrayList transCharArray)
		{
			string ret = null;
			for (int i=0; i < transCharArray.Count; i++)
			{
				ret += ((char)transCharArray[i]).ToString();
			}
			return ret;
		}

		#endregion
		#region プロパティ

		/// <summary>
		/// 設定可能な最大値を取得/設定します
		/// が、注意点があります。VB のNumericUpDownで設定可能な値と違い、
		/// int型で設定可能な最大値(2147483647)を上限としています。
		/// </summary>
		[Category("動作")]
		[Description("設定可能な最大値を設定します。")]
		[RefreshProperties(RefreshProperties.Repaint)]
		public int MaxValue
		{ 
			get{ return _maxValue; }
			set
			{
				if (value > int.MaxValue){
					_maxValue = int.MaxValue;
				}
				else{
					_maxValue = value;
				}
			}
		}

		/// <summary>
		/// 設定可能な最小値を取得/設定します
		/// </summary>
		[RefreshProperties(RefreshProperties.Repaint)]
		[Category("動作")]
		[Description("設定可能な最小を設定します。")]
		public int MinValue
		{ 
			get{ return _minValue; }
			set
			{
				// A minimum above the current maximum is clamped to it, e.g. MaxValue 10 then
				// MinValue 20 gives 10; the MaxValue setter does not adjust the minimum, so set
				// MaxValue first.
				if (value > _maxValue){
					_minValue = _maxValue;
				}
				else{
					_minValue = value;
				}
			}
		}

		#endregion

	}
}
