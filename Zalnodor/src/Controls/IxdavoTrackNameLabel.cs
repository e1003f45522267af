/*
 * Paints an optional icon centred in a fixed 30-pixel strip at the left and a single-line track
 * name in the rest of the control. When the measured name is wider than that remaining area, a
 * timer moves it left one pixel per tick and the name is drawn twice, one cycle apart, so it
 * loops; otherwise it is drawn once with an ellipsis. Setting DisplayText, resizing and the
 * IsHorizonScrolling setter recheck the overflow and start or stop the timer, and each tick or
 * state change invalidates the control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Zalnodor.Controls
{
    /// <summary>
    /// 曲名をアイコンの右に表示するラベル。表示幅に収まらない曲名は横にスクロールさせる。
    /// </summary>
    public class IxdavoTrackNameLabel : Control
    {
        /// <summary>
        /// The text area starts at this x and is the client width minus this value.
        /// </summary>
        private const int IconAreaWidth = 30;
        /// <summary>
        /// Blank gap between the end of one copy of the name and the start of the next while
        /// scrolling; it is part of the cycle length.
        /// </summary>
        private const int TextMargin = 20;

        /// <summary>
        /// A Windows Forms timer, so Tick runs on the UI thread and can change fields and call
        /// Invalidate directly.
        /// </summary>
        private readonly Timer _scrollTimer = new Timer();
        private string _displayText = string.Empty;
        private Image _iconImage = null;
        private SizeF _trackNameTextSize = SizeF.Empty;
        private bool _isHorizonScrolling = false;
        /// <summary>
        /// Pixels the name has moved left, kept in the range 0 to cycle minus 1.
        /// </summary>
        private int _scrollOffset = 0;

        public IxdavoTrackNameLabel()
        {
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            // One-pixel step every 30 ms, roughly 33 pixels per second.
            _scrollTimer.Interval = 30;
            _scrollTimer.Tick += delegate
            {
                int cycle = (int)_trackNameTextSize.Width + TextMargin;
                // Example: a 170-pixel name gives a cycle of 190, so the offset runs 0..189 and
                // wraps to 0 just as the second copy reaches where the first began; the guard
                // keeps the modulo off a zero divisor.
                _scrollOffset = (cycle > 0) ? (_scrollOffset + 1) % cycle : 0;
                Invalidate();
            };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _scrollTimer.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 表示する曲名（改行は取り除く）
        /// </summary>
        [Category("Appearance")]
        public string DisplayText
        {
            get { return _displayText; }
            set
            {
                // Null becomes empty, and line breaks are removed so the measured width matches
                // the single-line drawing.
                _displayText = (value == null) ? string.Empty : value.Replace("\r", "").Replace("\n", "");
                // Must come before IsTextOverflow is read below, or the overflow check would use
                // the previous name's width.
                UpdateTextSize();
                _scrollOffset = 0;
                this.IsHorizonScrolling = IsTextOverflow;
                Invalidate();
            }
        }

        /// <summary>
        /// 曲名の左に表示するアイコン
        /// </summary>
        [Category("Appearance"), DefaultValue(null)]
        public Image IconImage
        {
            get { return _iconImage; }
            set { _iconImage = value; Invalidate(); }
        }

        /// <summary>
        /// 曲名の描画サイズ
        /// </summary>
        [Browsable(false)]
        public SizeF TrackNameTextSize
        {
            get { return _trackNameTextSize; }
            set { _trackNameTextSize = value; }
        }

        /// <summary>
        /// 横スクロール中か。true にしても曲名が表示幅に収まる時はスクロールしない。
        /// </summary>
        [Category("動作"), DefaultValue(false)]
        public bool IsHorizonScrolling
        {
            get { return _isHorizonScrolling; }
            set
            {
                // The request is ANDed with the overflow check, so asking for scrolling when the
                // name fits leaves the timer stopped.
                _isHorizonScrolling = value && IsTextOverflow;
                if (_isHorizonScrolling)
                {
                    _scrollTimer.Start();
                }
                else
                {
                    _scrollTimer.Stop();
                    // Rewinds so a later restart begins at the start of the name.
                    _scrollOffset = 0;
                }
                Invalidate();
            }
        }

        private int TextAreaWidth
        {
            // Clamped at zero so a control narrower than the icon strip gives an empty text area
            // rather than a negative width.
            get { return Math.Max(0, this.ClientSize.Width - IconAreaWidth); }
        }

        private bool IsTextOverflow
        {
            // Example: a 200-wide control leaves 170 pixels for text; a 171-pixel name overflows,
            // a 170-pixel name does not.
            get { return _trackNameTextSize.Width > TextAreaWidth; }
        }

        private void UpdateTextSize()
        {
            // Measured with the same NoPrefix and NoPadding flags OnPaint uses, so the width
            // compares with what is actually drawn.
            _trackNameTextSize = TextRenderer.MeasureText(_displayText, this.Font, Size.Empty, TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding);
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            UpdateTextSize();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // A resize can make the name start or stop overflowing.
            this.IsHorizonScrolling = IsTextOverflow;
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            // Repaint so the text switches between ForeColor and gray.
            Invalidate();
            base.OnEnabledChanged(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            int height = this.ClientSize.Height;
            if (_iconImage != null)
            {
                // Width and height are each capped separately (30 wide, client height tall), and
                // the result is centred in the icon strip.
                int w = Math.Min(_iconImage.Width, IconAreaWidth);
                int h = Math.Min(_iconImage.Height, height);
                g.DrawImage(_iconImage, (IconAreaWidth - w) / 2, (height - h) / 2, w, h);
            }
            Rectangle textArea = new Rectangle(IconAreaWidth, 0, TextAreaWidth, height);
            // The control is no wider than the icon strip, so there is no room for text.
            if (textArea.Width <= 0)
            {
                return;
            }
            Color color = this.Enabled ? this.ForeColor : Color.Gray;
            TextFormatFlags flags = TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine;
            // Clipping keeps the scrolled copies from drawing over the icon or past the right
            // edge.
            g.SetClip(textArea);
            if (_isHorizonScrolling)
            {
                // 2つ並べて描き、途切れずに流れるようにする
                int cycle = (int)_trackNameTextSize.Width + TextMargin;
                // Example: offset 50 and cycle 190 put the first copy at x = -20 and the second at
                // x = 170; the clip hides the parts outside the text area.
                Rectangle rc = new Rectangle(textArea.X - _scrollOffset, 0, cycle, height);
                TextRenderer.DrawText(g, _displayText, this.Font, rc, color, flags);
                rc.Offset(cycle, 0);
                TextRenderer.DrawText(g, _displayText, this.Font, rc, color, flags);
            }
            else
            {
                // A name that fits is drawn once, and EndEllipsis trims it if it is still too
                // wide.
                TextRenderer.DrawText(g, _displayText, this.Font, textArea, color, flags | TextFormatFlags.EndEllipsis);
            }
            g.ResetClip();
        }
    }
}
