/*
 * A text box that can block non-digit typing and convert its contents into a bounded integer or a
 * year-month-day date string. OnKeyPress rejects characters that are neither control characters
 * nor digits while OnlyNumber is set. ToInteger converts full-width digits to ASCII, rejects any
 * other non-digit character, parses the text, checks it against MinValue and MaxValue, and on
 * success writes the normalised text back; every failure returns -1. ToDateTimeFormatString
 * returns the parsed date as yyyy-MM-dd, or null when the text is empty or unparsable.
 */
using System;
using System.ComponentModel;

namespace Zalnodor.Controls
{
    /// <summary>
    /// データが入ると制限を受けるテキストボックスを実現します。
    /// </summary>
    public class IxdavoSmartPlaylistTextBox : System.Windows.Forms.TextBox
    {
        /// <summary>
        /// With the default minimum of 0, ToInteger accepts values from 0 up to int.MaxValue.
        /// </summary>
        private int _maxValue = int.MaxValue;
        private const int WM_CHAR = 0x0102;
        private int _minValue = 0;
        private bool _onlyNumber = false;

        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region "オーバーライド"

        /// <summary>
        /// OnKeyPressメソッドをオーバーライドして、KeyPressイベント発生前の事前処理を行う処理を追加しています。
        /// </summary>
        /// <param name="e">押されたキーを処理するのに使用するイベント。</param>
        protected override void OnKeyPress(System.Windows.Forms.KeyPressEventArgs e)
        {
            // The base call raises KeyPress first, then the character is discarded via Handled.
            // Control characters such as Backspace still pass. char.IsDigit also accepts
            // full-width digits, which ToInteger later converts to ASCII.
            base.OnKeyPress(e);

            //1文字が入力された時の処理
            ////バックスペースキーやデリートキーも押されていない場合は数値しか入力されないものとして
            ////何かしらの処理を行なう。
            if (((this.OnlyNumber == true)
                            && (!(char.IsControl(e.KeyChar)))
                            && (!(char.IsDigit(e.KeyChar)))))
            {
                //入力された場合はHandledをTrueにすると入力無しの挙動を取らせることができる
                e.Handled = true;
            }
        }
        #endregion


        #region "プロパティ・メソッド"

        //全角数字等を数値化
        private char[] TransZenkakuToHankaku(string inputString)
        {
            // Each full-width digit at position j is replaced by the character code 48 + j, which
            // is ASCII '0' through '9'; every other character is copied unchanged. For example,
            // "１2３" becomes "123".
            char[] ZENKAKU = ("０１２３４５６７８９").ToCharArray();

            char[] srcBytes = inputString.ToCharArray();
            char[] transBytes = new char[inputString.Length];

            for (int i = 0; i < srcBytes.Length; i++)
            {
                transBytes[i] = srcBytes[i];
                for (int j = 0; j < ZENKAKU.Length; j++)
                {
                    if (ZENKAKU[j].Equals(srcBytes[i]))
                    {
                        transBytes[i] = (char)Convert.ToInt32((48 + j));
                        break;
                    }
                }
            }
            return transBytes;
        }

        //charをstringに変換
        private string TransToString(char[] transCharArray)
        {
            // Returns null for an empty array; ToInteger calls it only on non-empty text.
            string retStr = null;
            for (int i = 0; i < transCharArray.Length; i++)
            {
                retStr += transCharArray[i].ToString();
            }
            return retStr;
        }

        /// <summary>
        /// テキストボックスの中身を数値として取得した値を返します。
        /// </summary>
        public int ToInteger()
        {
            int retValue = 0;
            string editString = null;
            //テキストボックスが空の場合は処理しない
            if (this.Text.Length > 0)
            {
                // The digit check runs on the converted characters, so a '-' sign, spaces or
                // letters all give -1, and negative text is never parsed.
                char[] transResult = this.TransZenkakuToHankaku(this.Text);  //一度半角に変換しておく
                editString = this.TransToString(transResult);

                foreach (char tempChar in transResult)
                {
                    if (tempChar < '0' || tempChar > '9')
                    {
                        retValue = -1;
                        break;
                    }
                }
            }
            else
            {
                retValue = -1;
            }
            if (retValue != -1)
            {
                //数値に変更
                if (!int.TryParse(editString, out retValue))
                {
                    retValue = -1;
                }
                //最大値より大きい場合
                else if (retValue > this._maxValue)
                {
                    retValue = -1;
                }
                //最小値より小さい場合
                else if (retValue < _minValue)
                {
                    retValue = -1;
                }
                //それ以外は半角にした文字列でテキストを上書き
                else
                {
                    // The text is rewritten only on success. For example, "１２" with the range
                    // 0–100 becomes "12" and returns 12. Setting Text also raises TextChanged.
                    this.Text = editString;
                }
            }

            return retValue;
        }

        public string ToDateTimeFormatString()
        {
            string retString = null;

            // DateTime.Parse uses the current culture's date formats.
            if (Text != string.Empty)
            {
                // Both catch blocks clear the flag, so it stays true only after a successful
                // parse, and only then is a string produced.
                bool hasError = true;
                System.DateTime parseDate = new DateTime();
                
                try
                {
                    parseDate = System.DateTime.Parse(Text);
                }
                catch (FormatException)
                {
                    hasError = false;
                }
                catch (Exception)
                {
                    hasError = false;
                }

                if (hasError == true)
                {
                    // Formats as four-digit year, month and day separated by hyphens; any time
                    // part is dropped.
                    retString = string.Format("{0:yyyy-MM-dd}", parseDate);
                }
            }

            return retString;
        }

        /// <summary>
        /// 設定可能な最大値を取得/設定する。
        /// </summary>
        [Category("動作")]
        [Description("設定可能な最大値を設定します。")]
        [RefreshProperties(RefreshProperties.Repaint)]//Propertyを変更した時に他のPropertyも再描画させるか
        public int MaxValue
        {
            get
            {
                return this._maxValue;
            }
            set
            {
                if (value > System.Int32.MaxValue)
                {
                    this._maxValue = System.Int32.MaxValue;
                }
                else
                {
                    this._maxValue = value;
                }
            }
        }

        /// <summary>
        /// 設定可能な最小値を取得/設定する。
        /// </summary>
        [Category("動作")]
        [Description("設定可能な最小を設定します。")]
        [RefreshProperties(RefreshProperties.Repaint)]//Propertyを変更した時に他のPropertyも再描画させるか
        public int MinValue
        {
            get
            {
                return this._minValue;
            }
            set
            {
                //設定が最大値以上になるなら
                if (value > this._maxValue)
                {
                    this._minValue = this._maxValue;
                }
                else
                {
                    this._minValue = value;
                }
            }
        }

        /// <summary>
        /// 数値のみ入力可能にするかどうかを取得/設定する。
        /// </summary>
        [Category("動作")]
        [Description("数値のみ入力可能にするかどうかを取得/設定する。")]
        public bool OnlyNumber
        {
            get
            {
                return this._onlyNumber;
            }
            set
            {
                // Only OnKeyPress reads this flag. Pasted or assigned text bypasses it, but
                // ToInteger still validates the text.
                this._onlyNumber = value;
            }
        }

        #endregion

        /// <summary> 
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナで生成されたコード 

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion

    }
}
