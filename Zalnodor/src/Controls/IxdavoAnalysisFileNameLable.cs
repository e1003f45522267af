/*
 * A label that draws its own text on one line, centred vertically and cut off with an ellipsis
 * when it is too wide, in gray while the control is disabled. NoPrefix shows ampersands literally
 * instead of as mnemonic underlines. Double buffering reduces flicker on redraw.
 */
using System.Windows.Forms;

namespace Zalnodor.Controls
{
    /// <summary>
    /// 解析中のファイル名を表示するラベル。幅に収まらない名前は末尾を省略して1行で描く。
    /// </summary>
    public class IxdavoAnalysisFileNameLable : Label
    {
        public IxdavoAnalysisFileNameLable()
        {
            this.AutoSize = false;
            this.AutoEllipsis = true;
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            TextFormatFlags flags = TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter |
                TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix;
            TextRenderer.DrawText(e.Graphics, this.Text, this.Font, this.ClientRectangle,
                this.Enabled ? this.ForeColor : System.Drawing.SystemColors.GrayText, flags);
        }
    }
}
