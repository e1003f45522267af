/*
 * Paints a bevelled panel. A polygon with cut corners is filled with a vertical blue-gray
 * gradient, outlined by a wider translucent gray frame that is one pixel larger, and finished with
 * a white-to-black gradient border over the fill. The shared bevel delegate turns a rectangle and
 * a corner offset into the outline points used for both the fill and the frame.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Zalnodor.Utility;

namespace Zalnodor.AppControls
{
    /// <summary>
    /// Control描画関数クラス
    /// </summary>
    public static class ControlPaintFunctions
    {
        /// <summary>
        /// Returns nine points that trace an octagon whose corners are cut by offset pixels; the
        /// ninth repeats the first so the outline closes. Example: rect (0,0,100,50) with offset 10
        /// gives (10,0),(90,0),(100,10),(100,40),(90,50),(10,50),(0,40),(0,10),(10,0).
        /// </summary>
        private static FunctionDelegate<Point[], Rectangle, int> _bevelFunction = delegate(Rectangle rect, int offset) 
        {
            return new Point[] 
            {
                new Point(rect.X + offset,          rect.Y),                    // Upper Left Corner
                new Point(rect.X + rect.Width - offset, rect.Y),                    // Upper Right Corner
                new Point(rect.X + rect.Width,          rect.Y + offset),
                new Point(rect.X + rect.Width,          rect.Y + rect.Height - offset ),
                new Point(rect.X + rect.Width - offset, rect.Y + rect.Height ),         
                new Point(rect.X + offset,              rect.Y + rect.Height ), 
                new Point(rect.X ,                      rect.Y + rect.Height - offset),
                new Point(rect.X,                       rect.Y + offset),
                new Point(rect.X + offset,              rect.Y)  
            };
        };

        /// <summary>
        /// ベベルパネルのデザインを描画
        /// </summary>
        /// <param name="rectClient"></param>
        /// <param name="g"></param>
        /// <param name="bevelWidth"></param>
        /// <param name="borderWidth"></param>
        public static void PaintBevelPanel(Rectangle rectClient, Graphics g, 
            int bevelWidth, int borderWidth)
        {
            Color colorBlueGrayUpper = Color.FromArgb(68, 76, 84);
            Color colorBlueGrayLower = Color.FromArgb(63, 94, 114);

            Color colorBevelFrame = Color.FromArgb(120, 169, 169, 169);
            Color colorBorderTopLeft = Color.White; 
            Color colorBorderBottomRight = Color.Black; 

            // The fill and inner border use a rectangle one pixel narrower, while the frame uses
            // one grown by a pixel in both width and height, so the frame sits just outside the
            // border.
            Rectangle rectBevel = rectClient;
            rectBevel.Width = rectBevel.Width - 1;

            Point[] ptsBevel = _bevelFunction(rectBevel, bevelWidth);

            Rectangle rectFrame = rectClient;
            rectFrame.Width = rectFrame.Width + 1;
            rectFrame.Height = rectFrame.Height + 1;

            Point[] ptsFrame = _bevelFunction(rectFrame, bevelWidth);
            if (colorBlueGrayUpper != Color.Transparent &&
                colorBlueGrayUpper != Color.Transparent)
            {
                // LinearGradientBrush throws for a rectangle with zero width or height, so an
                // empty client area cannot be painted here.
                using (LinearGradientBrush linearGradientBackground =
                    (new LinearGradientBrush(rectClient, colorBlueGrayUpper, colorBlueGrayLower, LinearGradientMode.Vertical)))
                {
                    g.FillPolygon(linearGradientBackground, ptsBevel);
                }
            }        
            // The frame is drawn after the fill and before the border, so the white-to-black
            // border ends up on top wherever the two overlap; the frame pen is one pixel wider
            // than the border pen.
            using (Pen penFrame = new Pen(colorBevelFrame, borderWidth + 1 ))
            {
                penFrame.LineJoin = LineJoin.Round;
                penFrame.Alignment = PenAlignment.Inset;
                g.DrawPolygon(penFrame, ptsFrame);
            }
            using (LinearGradientBrush linearGradientBorder = new LinearGradientBrush(rectBevel,
                colorBorderTopLeft, colorBorderBottomRight, LinearGradientMode.Vertical))
            using (Pen penBevel = new Pen(linearGradientBorder , borderWidth))
            {
                penBevel.LineJoin = LineJoin.Round;
                penBevel.Alignment = PenAlignment.Inset;
                g.DrawPolygon(penBevel, ptsBevel);
            }
        }
    }
}
