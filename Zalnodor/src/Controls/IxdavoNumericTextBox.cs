/*
 * A text box for whole numbers. Key presses pass only control characters and digits, ASCII or
 * full-width. Any text change strips non-digits and turns full-width digits into ASCII. MinValue
 * and MaxValue keep the minimum no greater than the maximum, and ToInteger returns the value or -1
 * when the text is empty, too large for int or out of range.
 */
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;

namespace Zalnodor.Controls
{
    /// <summary>
    /// 数字だけを入力できるテキストボックス。MinValue～MaxValue の範囲外や空の値は ToInteger が -1 を返す。
    /// </summary>
    public class IxdavoNumericTextBox : TextBox
    {
        private int _maxValue = int.MaxValue;
        private int _minValue = 0;

        /// <summary>
        /// 設定可能な最大値
        /// </summary>
        [Category("動作"), DefaultValue(int.MaxValue)]
        public int MaxValue
        {
            get { return _maxValue; }
            set
            {
                _maxValue = value;
                // Lowering MaxValue below MinValue pulls MinValue down with it: Min 20 then Max 10
                // leaves both at 10.
                if (_minValue > _maxValue)
                {
                    _minValue = _maxValue;
                }
            }
        }

        /// <summary>
        /// 設定可能な最小値（最大値を超える値は最大値になる）
        /// </summary>
        [Category("動作"), DefaultValue(0)]
        public int MinValue
        {
            get { return _minValue; }
            set { _minValue = (value > _maxValue) ? _maxValue : value; }
        }

        /// <summary>
        /// 入力値を数値で返す。空、桁あふれ、範囲外のときは -1。
        /// </summary>
        public int ToInteger()
        {
            int value;
            // Text beyond int range, such as 99999999999, fails TryParse and gives -1 rather than
            // throwing.
            if (this.Text.Length == 0 || !int.TryParse(this.Text, out value))
            {
                return -1;
            }
            if (value < _minValue || value > _maxValue)
            {
                return -1;
            }
            return value;
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            // 制御文字（BackSpace等）と数字以外は受け付けない
            if (!char.IsControl(e.KeyChar) && !IsDigit(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        protected override void OnTextChanged(System.EventArgs e)
        {
            // 貼り付け等で入った数字以外の文字を取り除く（全角数字は半角にする）
            string digits = ToDigits(this.Text);
            if (digits != this.Text)
            {
                // Setting Text raises TextChanged again; that nested call finds clean text and
                // runs base.OnTextChanged, so listeners see one notification, and this call
                // returns to avoid a second one. The caret is clamped so it never lands past the
                // shortened text.
                int caret = System.Math.Min(this.SelectionStart, digits.Length);
                this.Text = digits;
                this.SelectionStart = caret;
                return;
            }
            base.OnTextChanged(e);
        }

        private static bool IsDigit(char c)
        {
            // Full-width digits pass the key filter because ToDigits converts them once they reach
            // the text.
            return ('0' <= c && c <= '9') || ('０' <= c && c <= '９');
        }

        private static string ToDigits(string text)
        {
            StringBuilder sb = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                if ('0' <= c && c <= '9')
                {
                    sb.Append(c);
                }
                else if ('０' <= c && c <= '９')
                {
                    // Full-width digits run contiguously like ASCII ones, so the offset from the
                    // full-width zero maps each to its ASCII twin; for example, text with
                    // full-width 1 and 2 followed by a3 comes out as 123.
                    sb.Append((char)('0' + (c - '０')));
                }
            }
            return sb.ToString();
        }
    }
}
