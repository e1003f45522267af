/*
 * A rating control that splits its width into NumberOfStars equal star cells, optionally after a
 * fixed clear-button area at the left. HitTest maps a point to a star count, giving 0 for the
 * clear area and -1 outside. Mouse moves keep that count as a hover preview, and left clicks write
 * it to SelectedStars, which clamps, repaints and raises OnSelectedChanged only on change. OnPaint
 * uses the same layout to draw the clear button and the stars, filling stars up to the hover
 * count, or up to the selection when nothing is hovered.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Zalnodor.Controls
{
    /// <summary>
    /// 星の数で評価を選ぶボタン。星をクリックするとその数が SelectedStars になり、
    /// DrawClearButton が true のときは左端のクリアボタンで 0 に戻せる。
    /// </summary>
    public class IxdavoStarRatingButton : Control
    {
        /// <summary>
        /// Width in pixels reserved at the left; the stars share the rest only while
        /// DrawClearButton is true.
        /// </summary>
        private const int ClearButtonWidth = 18;

        private int _numberOfStars = 5;
        private int _selectedStars = 0;
        private bool _drawClearButton = false;
        /// <summary>
        /// -1 is no hover, 0 is over the clear button, and 1 to NumberOfStars is the star under the
        /// pointer.
        /// </summary>
        private int _hoverStars = -1;

        /// <summary>
        /// 選択された星の数が変わった
        /// </summary>
        public event EventHandler OnSelectedChanged;

        public IxdavoStarRatingButton()
        {
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.Size = new Size(120, 18);
        }

        /// <summary>
        /// 星の数（1以上）
        /// </summary>
        [Category("動作"), DefaultValue(5)]
        public int NumberOfStars
        {
            get { return _numberOfStars; }
            set
            {
                // At least one star, which keeps the division in StarWidth defined.
                _numberOfStars = Math.Max(1, value);
                if (_selectedStars > _numberOfStars)
                {
                    // Shrinking below the selection goes through the SelectedStars setter so the
                    // change event fires.
                    SelectedStars = _numberOfStars;
                }
                Invalidate();
            }
        }

        /// <summary>
        /// 選択されている星の数（0～NumberOfStars、範囲外は丸める）
        /// </summary>
        [Category("動作"), DefaultValue(0)]
        public int SelectedStars
        {
            get { return _selectedStars; }
            set
            {
                // Clamped to 0..NumberOfStars: with 5 stars, 7 becomes 5 and -2 becomes 0.
                int stars = Math.Max(0, Math.Min(_numberOfStars, value));
                if (stars != _selectedStars)
                {
                    _selectedStars = stars;
                    Invalidate();
                    if (OnSelectedChanged != null)
                    {
                        OnSelectedChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// true:左端に評価クリアボタンを描く
        /// </summary>
        [Category("Appearance"), DefaultValue(false)]
        public bool DrawClearButton
        {
            get { return _drawClearButton; }
            set
            {
                _drawClearButton = value;
                Invalidate();
            }
        }

        private int StarAreaLeft
        {
            get { return _drawClearButton ? ClearButtonWidth : 0; }
        }

        private int StarWidth
        {
            // Integer division: width 120 with 5 stars gives 24; with the clear button, (120 - 18)
            // / 5 = 20. The minimum of 1 keeps HitTest from dividing by zero on a very narrow
            // control.
            get { return Math.Max(1, (this.ClientSize.Width - StarAreaLeft) / _numberOfStars); }
        }

        /// <summary>
        /// 位置に対応する星の数（クリアボタン上は 0、範囲外は -1）
        /// </summary>
        private int HitTest(Point pt)
        {
            if (pt.X < 0 || pt.Y < 0 || pt.X >= this.ClientSize.Width || pt.Y >= this.ClientSize.Height)
            {
                return -1;
            }
            if (pt.X < StarAreaLeft)
            {
                return 0;
            }
            // Width 120, no clear button, x = 50 gives 50 / 24 + 1 = 3. Min covers leftover pixels
            // at the right edge: width 123 still has 24-pixel cells, and x = 122 would give 6,
            // clamped to 5.
            return Math.Min(_numberOfStars, (pt.X - StarAreaLeft) / StarWidth + 1);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // A disabled control shows no hover preview.
            int hover = this.Enabled ? HitTest(e.Location) : -1;
            if (hover != _hoverStars)
            {
                _hoverStars = hover;
                Invalidate();
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // Clears the preview so the saved selection shows again once the pointer leaves.
            _hoverStars = -1;
            Invalidate();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (e.Button != MouseButtons.Left || !this.Enabled)
            {
                return;
            }
            int stars = HitTest(e.Location);
            // A click outside the control (-1) is ignored; a click on the clear area sets 0.
            if (stars >= 0)
            {
                SelectedStars = stars;
            }
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            Invalidate();
            base.OnEnabledChanged(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            int height = this.ClientSize.Height;
            // Star size is the smaller of cell width and height, less 2, but at least 4: cell 24
            // and height 18 give 16.
            int size = Math.Max(4, Math.Min(StarWidth, height) - 2);

            if (_drawClearButton)
            {
                // Centres the clear icon in the 18-pixel strip: with size 16 the circle is (1, 1,
                // 15, 15), and shrinking by size / 4 leaves (5, 5, 7, 7) for the cross.
                Rectangle rc = new Rectangle((ClearButtonWidth - size) / 2, (height - size) / 2, size - 1, size - 1);
                Color color = !this.Enabled ? SystemColors.GrayText : (_hoverStars == 0 ? Color.DimGray : Color.DarkGray);
                using (Pen pen = new Pen(color, 1.5f))
                {
                    g.DrawEllipse(pen, rc);
                    rc.Inflate(-size / 4, -size / 4);
                    g.DrawLine(pen, rc.Left, rc.Top, rc.Right, rc.Bottom);
                    g.DrawLine(pen, rc.Left, rc.Bottom, rc.Right, rc.Top);
                }
            }

            // Hovering a star previews that count; hovering the clear button (0) or nothing keeps
            // showing the selection.
            int shown = (_hoverStars > 0) ? _hoverStars : _selectedStars;
            for (int i = 0; i < _numberOfStars; i++)
            {
                // Each star is centred in its cell: cell 24 and size 16 put the first star at x =
                // 4.
                int x = StarAreaLeft + i * StarWidth + (StarWidth - size) / 2;
                PointF[] star = CreateStar(new RectangleF(x, (height - size) / 2f, size, size));
                if (i < shown)
                {
                    // Khaki marks a hover preview, Gold the saved selection, Silver a disabled
                    // control.
                    Color fill = !this.Enabled ? Color.Silver : (_hoverStars > 0 ? Color.Khaki : Color.Gold);
                    using (SolidBrush brush = new SolidBrush(fill))
                    {
                        g.FillPolygon(brush, star);
                    }
                }
                // Every star gets an outline, filled or not.
                using (Pen pen = new Pen(this.Enabled ? Color.DarkGoldenrod : Color.Gray))
                {
                    g.DrawPolygon(pen, star);
                }
            }
        }

        /// <summary>
        /// 矩形に収まる五角星の頂点
        /// </summary>
        private static PointF[] CreateStar(RectangleF rect)
        {
            PointF[] points = new PointF[10];
            float cx = rect.X + rect.Width / 2f;
            // The centre sits 5% of the box height below the middle, moving the whole shape down.
            float cy = rect.Y + rect.Height / 2f + rect.Height * 0.05f;
            float outer = rect.Width / 2f;
            float inner = outer * 0.45f;
            for (int i = 0; i < 10; i++)
            {
                // Ten points from the top (-90 degrees) in 36-degree steps, alternating outer and
                // inner radius, with the inner radius 0.45 of the outer.
                double angle = -Math.PI / 2 + i * Math.PI / 5;
                float r = (i % 2 == 0) ? outer : inner;
                points[i] = new PointF(cx + (float)(r * Math.Cos(angle)), cy + (float)(r * Math.Sin(angle)));
            }
            return points;
        }
    }
}
