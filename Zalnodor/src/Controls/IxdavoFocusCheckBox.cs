/*
 * A check box that draws its focus rectangle whenever it has focus, not only after keyboard
 * navigation, and repaints on each focus change so the rectangle appears and disappears at once.
 */
using System.Windows.Forms;

namespace Zalnodor.Controls
{
    /// <summary>
    /// フォーカスを持っている間、文字の周りにフォーカス枠を描くチェックボックス。
    /// </summary>
    public class IxdavoFocusCheckBox : CheckBox
    {
        protected override bool ShowFocusCues
        {
            get { return this.Focused; }
        }

        protected override void OnGotFocus(System.EventArgs e)
        {
            base.OnGotFocus(e);
            Invalidate();
        }

        protected override void OnLostFocus(System.EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }
    }
}
