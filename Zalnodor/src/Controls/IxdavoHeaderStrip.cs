/*
 * A StatusStrip used as a list header that paints its own horizontal gradient background, using
 * one colour pair when IsActive is true and another when it is false; the sizing grip is hidden.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Zalnodor.Controls
{
    /// <summary>
    /// リストの見出しに使う StatusStrip。IsActive（対応するリストがアクティブ）の時は濃い色のグラデーションで描く。
    /// </summary>
    public class IxdavoHeaderStrip : StatusStrip
    {
        private static readonly Color ActiveColorStart = Color.FromArgb(39, 0, 61);
        private static readonly Color ActiveColorEnd = Color.FromArgb(146, 138, 253);
        private static readonly Color InactiveColorStart = Color.FromArgb(58, 58, 58);
        private static readonly Color InactiveColorEnd = Color.FromArgb(112, 112, 112);

        private bool _isActive = false;

        public IxdavoHeaderStrip()
        {
            this.SizingGrip = false;
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
        }

        /// <summary>
        /// true:アクティブ表示
        /// </summary>
        [Category("Appearance"), DefaultValue(false)]
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                // Repaints only on an actual change, so setting the same value repeatedly does no
                // redraw.
                if (_isActive != value)
                {
                    _isActive = value;
                    Invalidate();
                }
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            Rectangle rect = this.ClientRectangle;
            // LinearGradientBrush throws on a rectangle with zero width or height, so painting is
            // skipped while the strip has no size.
            if (rect.Width <= 0 || rect.Height <= 0)
            {
                return;
            }
            Color start = _isActive ? ActiveColorStart : InactiveColorStart;
            Color end = _isActive ? ActiveColorEnd : InactiveColorEnd;
            // The base background is never painted; the gradient covers the whole client area,
            // start colour at the left edge and end colour at the right.
            using (LinearGradientBrush brush = new LinearGradientBrush(rect, start, end, LinearGradientMode.Horizontal))
            {
                e.Graphics.FillRectangle(brush, rect);
            }
        }
    }
}
