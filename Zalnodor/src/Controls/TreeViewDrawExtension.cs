/*
 * Holds the brushes used when list or tree items are painted by hand. BrushSet stores four
 * colours, and Refresh disposes the current brushes and builds a solid background brush, a solid
 * text brush and a horizontal gradient sized to one item. Setup only changes the colours, so
 * Refresh must follow it before the new colours take effect, and any brush obtained from the
 * properties is disposed by the next Refresh.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Zalnodor.Controls
{
    /// <summary>
    /// リスト／ツリーの項目を自前で描く時に使う描画道具
    /// </summary>
    public static class TreeViewDrawExtension
    {
        /// <summary>
        /// 項目の背景・文字・選択グラデーションのブラシ一式。
        /// Setup で色を決め、Refresh で項目1行の大きさに合わせてブラシを作り直す。
        /// </summary>
        public class BrushSet
        {
            private Color _background = Color.White;
            private Color _foreground = Color.Black;
            private Color _selectStart = Color.FromArgb(39, 0, 61);
            private Color _selectEnd = Color.FromArgb(146, 138, 253);

            private Brush _backgroundBrush;
            private Brush _foregroundBrush;
            private Brush _selectBrush;

            public BrushSet()
            {
                // Builds the brushes at once so the properties are never null after construction;
                // the gradient stays 1×1 until Refresh gets an item size.
                Refresh(new Size(1, 1));
            }

            /// <summary>
            /// 色を設定する（ブラシは Refresh で作られる）
            /// </summary>
            public void Setup(Color background, Color foreground, Color selectStart, Color selectEnd)
            {
                _background = background;
                _foreground = foreground;
                _selectStart = selectStart;
                _selectEnd = selectEnd;
            }

            /// <summary>
            /// 指定した項目の大きさでブラシを作り直す
            /// </summary>
            public void Refresh(Size itemSize)
            {
                DisposeBrushes();
                // LinearGradientBrush rejects a zero-width or zero-height rectangle, so each side
                // is clamped to at least 1; for example, Size(0, 18) becomes 1×18.
                Rectangle rect = new Rectangle(0, 0, Math.Max(1, itemSize.Width), Math.Max(1, itemSize.Height));
                _backgroundBrush = new SolidBrush(_background);
                _foregroundBrush = new SolidBrush(_foreground);
                // The gradient runs left to right across rect and tiles beyond it, so rect should
                // match the item's width.
                _selectBrush = new LinearGradientBrush(rect, _selectStart, _selectEnd, LinearGradientMode.Horizontal);
            }

            /// <summary>背景色のブラシ</summary>
            public Brush Background { get { return _backgroundBrush; } }
            /// <summary>文字色のブラシ</summary>
            public Brush Foreground { get { return _foregroundBrush; } }
            /// <summary>選択項目のグラデーションブラシ</summary>
            public Brush Select { get { return _selectBrush; } }

            private void DisposeBrushes()
            {
                if (_backgroundBrush != null) _backgroundBrush.Dispose();
                if (_foregroundBrush != null) _foregroundBrush.Dispose();
                if (_selectBrush != null) _selectBrush.Dispose();
                // Nulling the fields lets a later call skip brushes that were already disposed.
                _backgroundBrush = _foregroundBrush = _selectBrush = null;
            }
        }
    }
}
