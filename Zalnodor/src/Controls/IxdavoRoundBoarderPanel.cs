/*
 * A Windows Forms container control that paints its own background as a corner-cut polygon: filled
 * with BackColor and, unless the style is None, outlined with BorderColor. The three properties
 * keep their values in private fields and call Invalidate when the handle exists, the control is
 * not disposed and it is visible, so the next paint uses the new value. OnPaintBackground asks
 * getBevelPath for the outline, cutting each corner by 2 pixels for RoundRect and by 0 otherwise.
 * The ParentControlDesigner attribute lets child controls be placed on the panel in the designer.
 */
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
//---------------------------------------------------------------------------------------------------------------------
namespace Zalnodor.Controls
{
    //-----------------------------------------------------------------------------------------------------------------
    /// <summary>
    /// üŠÛƒpƒlƒ‹
    /// </summary>
    [Designer("System.Windows.Forms.Design.ParentControlDesigner, System.Design", typeof(System.ComponentModel.Design.IDesigner))]
    public class IxdavoRoundBoarderPanel : Control
    {
        //-------------------------------------------------------------------------------------------------------------
        #region FIELD

        /// <summary>
        /// ŠOˆÍ‚èÛŒ`Ž®
        /// </summary>
        private BorderRoundStyle _BoarderStyle = BorderRoundStyle.RoundRect;

        /// <summary>
        /// ŠOˆÍ‚èF
        /// </summary>
        private Color _BorderColor = Color.Black;

        /// <summary>
        ///  ”wŒiF
        /// </summary>
        private Color _backColor = Color.White;

        #endregion
        //-------------------------------------------------------------------------------------------------------------


        //-------------------------------------------------------------------------------------------------------------
        #region Constructor, Destructor

#pragma warning disable 1591
        public IxdavoRoundBoarderPanel()
        {
            // ---------------------------------------------
            // ”wŒi‚ð“§‰ß‚È‚µ‚Ì•`‰æ‚ª‚Å‚«‚é‚Ì
            // ---------------------------------------------
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            // DoubleBuffer together with UserPaint and AllPaintingInWmPaint draws everything in
            // one buffered pass to avoid flicker; ResizeRedraw repaints the whole polygon on
            // resize, because its corner points depend on the full size.
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            // SupportsTransparentBackColor must already be set, or Control rejects a transparent
            // color. The base color stays transparent so the parent shows through outside the
            // polygon, and the fill color lives in _backColor behind the hiding BackColor
            // property.
            base.BackColor = Color.Transparent;
            // ---------------------------------------------
        }
#pragma warning restore 1591

        #endregion
        //-------------------------------------------------------------------------------------------------------------


        //-------------------------------------------------------------------------------------------------------------
        #region PROPERTY

        /// <summary>
        /// ”wŒi‚Ì•`‰æƒXƒ^ƒCƒ‹æ“¾A—LŒøŒ‹‰ÊŒã
        /// </summary>
        [DefaultValue(typeof(BorderRoundStyle), "RoundRect")]
        public BorderRoundStyle BorderStyle
        {
            get
            {
                return this._BoarderStyle;
            }
            set
            {
                // Only a real change repaints here, whereas the BorderColor and BackColor setters
                // invalidate on every assignment, even with the same value.
                if (this._BoarderStyle != value)
                {
                    this._BoarderStyle = value;

                    // Before the handle exists, or while hidden, no repaint is requested; the
                    // stored value is simply used at the next paint.
                    if (this.IsHandleCreated == true &&
                        this.IsDisposed == false &&
                        this.Visible == true)
                    {
                        Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// ŠOˆÍ‚èF’l‚Ì§ŒäA—LŒøŒ‹‰ÊŒã
        /// </summary>
        [DefaultValue(typeof(Color), "Black")]
        public Color BorderColor
        {
            get
            {
                return this._BorderColor;
            }
            set
            {
                // A color set before the handle is created is kept and picked up by the first
                // paint.
                this._BorderColor = value;

                if (this.IsHandleCreated == true &&
                    this.IsDisposed == false &&
                    this.Visible == true)
                {
                    Invalidate();
                }
            }
        }

        /// <summary>
        ///  ”wŒiF
        /// </summary>
        public new Color BackColor
        {
            get
            {
                return this._backColor;
            }

            set
            {
                // Because this property hides Control.BackColor with new, code holding the panel
                // as a Control reads and writes base.BackColor (kept Transparent), not this fill
                // color.
                this._backColor = value;

                if (this.IsHandleCreated == true &&
                    this.IsDisposed == false &&
                    this.Visible == true)
                {
                    Invalidate();
                }
            }
        }
        #endregion
        //-------------------------------------------------------------------------------------------------------------


        //-------------------------------------------------------------------------------------------------------------
        #region METHOD

        /// <summary>
        /// ƒpƒX‚Ì“¾’D
        /// </summary>
        private static Point[] getBevelPath( Rectangle rect, int bevel)
        {
            // Builds a nine-point closed outline whose last point repeats the first. Example: a
            // client area of 100x50 shrunk to (1,1,98,48) with bevel 2 gives
            // (3,1),(97,1),(99,3),(99,47),(97,49),(3,49),(1,47),(1,3),(3,1). With bevel 0,
            // neighbouring points coincide and the shape is a plain rectangle.
            Point[] points = new Point[9];
            points[0] = new Point(rect.X + bevel, rect.Y);
            points[1] = new Point(rect.X + rect.Width - bevel, rect.Y);
            points[2] = new Point(rect.X + rect.Width, rect.Y + bevel);
            points[3] = new Point(rect.X + rect.Width, rect.Y + rect.Height - bevel);
            points[4] = new Point(rect.X + rect.Width - bevel, rect.Y + rect.Height);
            points[5] = new Point(rect.X + bevel, rect.Y + rect.Height);
            points[6] = new Point(rect.X, rect.Y + rect.Height - bevel);
            points[7] = new Point(rect.X, rect.Y + bevel);
            points[8] = new Point(rect.X + bevel, rect.Y);

            return points;
        }

        /// <summary>
        /// ”wŒi•`‰æ
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // The base class paints the transparent background first, so the polygon is drawn over
            // what the parent shows.
            base.OnPaintBackground(e);
            Brush backBrush = null;
            Pen penBore = null;

            try
            {
                backBrush = new SolidBrush(this.BackColor);
                penBore = new Pen(this.BorderColor);

                // HighQuality smoothing antialiases the diagonal corner edges.
                e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                Rectangle RectPanel = ClientRectangle;
                // The path uses X + Width as its right edge, which lies one pixel outside the
                // client area. Shrinking by one pixel per side keeps the outline visible: a width
                // of 100 gives a right edge of 99.
                RectPanel.Inflate(-1, -1);

                // ‰~ŠpŽl‹ïŒ`‚Ì˜g•`‰æ
                Point[] points = getBevelPath(RectPanel, this.BorderStyle == BorderRoundStyle.RoundRect ? 2 : 0);
                // The fill is drawn for every style; None only drops the outline, and both Rect
                // and None give square corners.
                e.Graphics.FillPolygon(backBrush, points);
                if (this.BorderStyle != BorderRoundStyle.None)
                {
                    e.Graphics.DrawPolygon(penBore, points);
                }
            }
            finally
            {
                // The brush and pen wrap GDI handles, so they are disposed even if drawing throws.
                // The null checks cover a failure while creating them.
                if (backBrush != null)
                {
                    backBrush.Dispose();
                    backBrush = null;
                }
                if (penBore != null)
                {
                    penBore.Dispose();
                    penBore = null;
                }
            }
        }

        #endregion
        //-------------------------------------------------------------------------------------------------------------

        //-------------------------------------------------------------------------------------------------------------
        #region ENUM

        /// <summary>
        /// ƒRƒ“ƒgƒ[ƒ‹‚ÌŠOˆÍ‚èÛŒ`
        /// </summary>
        public enum BorderRoundStyle
        {
            /// <summary>
            /// ‚È‚µ
            /// </summary>
            None = 0,

            /// <summary>
            /// —˜
            /// </summary>
            Rect = 1,

            /// <summary>
            /// –ØÛŽl‰p
            /// </summary>
            RoundRect = 2
        }
        #endregion
        //-------------------------------------------------------------------------------------------------------------
    }
}
