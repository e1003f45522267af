/*
 * A SplitContainer that cannot be selected. When DrawBackground is false it paints only the
 * splitter bar, in the parent's back colour, instead of the default painting. After a mouse
 * release it hands focus to the next control if it holds focus.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Zalnodor.Controls
{
    /// <summary>
    /// フォーカスを取らない（NoFocus）SplitContainer。
    /// DrawBackground が false のときはスプリッタ部分を親の背景色で塗る。
    /// </summary>
    public class IxdavoSplitContainerNF : SplitContainer
    {
        private bool _drawBackground = true;

        public IxdavoSplitContainerNF()
        {
            SetStyle(ControlStyles.Selectable, false);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
        }

        /// <summary>
        /// true:スプリッタを既定どおり描画する　false:親の背景色で塗りつぶす
        /// </summary>
        [Category("Appearance"), DefaultValue(true)]
        public bool DrawBackground
        {
            get { return _drawBackground; }
            set
            {
                _drawBackground = value;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (_drawBackground)
            {
                base.OnPaint(e);
                return;
            }
            // Without a parent the container's own back colour is used; base.OnPaint is skipped in
            // this mode, so Paint handlers are not called.
            Color color = (this.Parent != null) ? this.Parent.BackColor : this.BackColor;
            using (SolidBrush brush = new SolidBrush(color))
            {
                e.Graphics.FillRectangle(brush, this.SplitterRectangle);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // スプリッタ移動後もフォーカスを持たない
            if (this.Focused && this.Parent != null)
            {
                // Moves forward through tab stops, into nested controls, wrapping at the end.
                this.Parent.SelectNextControl(this, true, true, true, true);
            }
        }
    }
}
