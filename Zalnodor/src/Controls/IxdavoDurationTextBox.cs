/*
 * Edits a duration held as whole seconds, shown as m:ss or as h:mm:ss once it reaches an hour. Key
 * presses are limited to digits, colons and control characters. IntegerNumber parses the text on
 * every read and reformats it on every write. Leaving the box writes the parsed value back, so
 * typed text is normalized, and text that cannot be parsed reads as 0.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace Zalnodor.Controls
{
    /// <summary>
    /// 演奏時間（秒）を「分:秒」（1時間以上は「時:分:秒」）で入力するテキストボックス。
    /// 数字とコロンだけを受け付け、フォーカスを失うと書式を整える。
    /// </summary>
    public class IxdavoDurationTextBox : TextBox
    {
        public IxdavoDurationTextBox()
        {
            // Starts as 0:00 so a fresh box already holds a value that parses.
            this.Text = Format(0);
        }

        /// <summary>
        /// 演奏時間（秒）。入力が時間として読めないときは 0。
        /// </summary>
        [Category("動作"), DefaultValue(0)]
        public int IntegerNumber
        {
            get
            {
                int seconds;
                return TryParse(this.Text, out seconds) ? seconds : 0;
            }
            set
            {
                // Negative values are shown as 0:00.
                this.Text = Format(value < 0 ? 0 : value);
            }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            // Control characters pass so Backspace and clipboard shortcuts keep working; pasted
            // text is not filtered here and is left to TryParse.
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) && e.KeyChar != ':')
            {
                e.Handled = true;
            }
        }

        protected override void OnLeave(System.EventArgs e)
        {
            // Reading and then writing normalizes the text: 90 becomes 1:30, 1:75 becomes 2:15,
            // and unparsable text becomes 0:00.
            this.IntegerNumber = this.IntegerNumber;
            base.OnLeave(e);
        }

        /// <summary>
        /// "h:mm:ss"、"m:ss" または秒数だけの文字列を秒に直す
        /// </summary>
        private static bool TryParse(string text, out int seconds)
        {
            seconds = 0;
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            string[] parts = text.Split(':');
            // More than three fields cannot be a time, so such text reads as 0.
            if (parts.Length > 3)
            {
                return false;
            }
            // Accumulated in a long so three int-sized fields cannot overflow before the range
            // check below.
            long total = 0;
            foreach (string part in parts)
            {
                int value;
                // An empty field, as in "1:" or "::", fails the whole parse.
                if (part.Length == 0 || !int.TryParse(part, out value) || value < 0)
                {
                    return false;
                }
                // Each field multiplies the running total by 60, left to right: 1:02:03 gives
                // (1*60+2)*60+3 = 3723; fields above 59 are accepted and simply carried.
                total = total * 60 + value;
            }
            if (total > int.MaxValue)
            {
                return false;
            }
            seconds = (int)total;
            return true;
        }

        private static string Format(int seconds)
        {
            // 3723 splits into hour 1, minute 2, second 3 and formats as 1:02:03; 90 has no hour
            // and formats as 1:30, with minutes unpadded in the short form.
            int hour = seconds / 3600;
            int minute = (seconds / 60) % 60;
            int second = seconds % 60;
            if (hour > 0)
            {
                return string.Format("{0}:{1:00}:{2:00}", hour, minute, second);
            }
            return string.Format("{0}:{1:00}", minute, second);
        }
    }
}
