/*
 * Draws a sync button from assigned images. Normally it shows one of the normal, hover, pressed or
 * disabled images; while the animation timer runs, it shows one of twelve frames, moved on by each
 * tick. A progress image chosen from ten by Percentage is drawn over it. AnimationStart and
 * AnimationStop run the Windows Forms timer that drives the frames, and mouse events only set the
 * hover and pressed flags and repaint.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Zalnodor.Controls
{
    /// <summary>
    /// 同期ボタン。通常／ホバー／押下／無効の画像で描き、同期中は12コマのアニメーションを繰り返す。
    /// Percentage（0～100）に応じて10段階の進捗画像を重ねる。
    /// </summary>
    public class IxdavoSyncButton : Control
    {
        private const int AnimationFrameCount = 12;
        private const int ProgressFrameCount = 10;

        private readonly Image[] _animationImages = new Image[AnimationFrameCount];
        private readonly Image[] _progressImages = new Image[ProgressFrameCount];
        private Image _normalImage;
        private Image _hoverImage;
        private Image _pressedImage;
        private Image _inactiveImage;

        /// <summary>
        /// A Windows Forms timer, so Tick runs on the UI thread and may call Invalidate directly;
        /// its Enabled flag also serves as the animating state read in OnPaint.
        /// </summary>
        private readonly Timer _animationTimer = new Timer();
        private int _animationFrame = 0;
        private int _percentage = 0;
        private bool _hover = false;
        private bool _pressed = false;

        public IxdavoSyncButton()
        {
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            // Matches the declared default of AnimationIntervalTime.
            _animationTimer.Interval = 100;
            _animationTimer.Tick += delegate
            {
                // Wraps after the last frame: 11 goes back to 0.
                _animationFrame = (_animationFrame + 1) % AnimationFrameCount;
                Invalidate();
            };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing the timer with the control stops further ticks.
                _animationTimer.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 画像
        public Image ButtonNormalImage { get { return _normalImage; } set { _normalImage = value; Invalidate(); } }
        public Image ButtonHoverImage { get { return _hoverImage; } set { _hoverImage = value; Invalidate(); } }
        public Image ButtonPressedImage { get { return _pressedImage; } set { _pressedImage = value; Invalidate(); } }
        public Image ButtonInactiveImage { get { return _inactiveImage; } set { _inactiveImage = value; Invalidate(); } }

        /// <summary>
        /// Frame and progress setters do not repaint; a new image shows on the next paint, which
        /// while animating comes with the next tick.
        /// </summary>
        public Image ButtonAnimationImage01 { get { return _animationImages[0]; } set { _animationImages[0] = value; } }
        public Image ButtonAnimationImage02 { get { return _animationImages[1]; } set { _animationImages[1] = value; } }
        public Image ButtonAnimationImage03 { get { return _animationImages[2]; } set { _animationImages[2] = value; } }
        public Image ButtonAnimationImage04 { get { return _animationImages[3]; } set { _animationImages[3] = value; } }
        public Image ButtonAnimationImage05 { get { return _animationImages[4]; } set { _animationImages[4] = value; } }
        public Image ButtonAnimationImage06 { get { return _animationImages[5]; } set { _animationImages[5] = value; } }
        public Image ButtonAnimationImage07 { get { return _animationImages[6]; } set { _animationImages[6] = value; } }
        public Image ButtonAnimationImage08 { get { return _animationImages[7]; } set { _animationImages[7] = value; } }
        public Image ButtonAnimationImage09 { get { return _animationImages[8]; } set { _animationImages[8] = value; } }
        public Image ButtonAnimationImage10 { get { return _animationImages[9]; } set { _animationImages[9] = value; } }
        public Image ButtonAnimationImage11 { get { return _animationImages[10]; } set { _animationImages[10] = value; } }
        public Image ButtonAnimationImage12 { get { return _animationImages[11]; } set { _animationImages[11] = value; } }

        public Image ProgressImage01 { get { return _progressImages[0]; } set { _progressImages[0] = value; } }
        public Image ProgressImage02 { get { return _progressImages[1]; } set { _progressImages[1] = value; } }
        public Image ProgressImage03 { get { return _progressImages[2]; } set { _progressImages[2] = value; } }
        public Image ProgressImage04 { get { return _progressImages[3]; } set { _progressImages[3] = value; } }
        public Image ProgressImage05 { get { return _progressImages[4]; } set { _progressImages[4] = value; } }
        public Image ProgressImage06 { get { return _progressImages[5]; } set { _progressImages[5] = value; } }
        public Image ProgressImage07 { get { return _progressImages[6]; } set { _progressImages[6] = value; } }
        public Image ProgressImage08 { get { return _progressImages[7]; } set { _progressImages[7] = value; } }
        public Image ProgressImage09 { get { return _progressImages[8]; } set { _progressImages[8] = value; } }
        public Image ProgressImage10 { get { return _progressImages[9]; } set { _progressImages[9] = value; } }
        #endregion

        /// <summary>
        /// アニメーションのコマ送り間隔（ミリ秒）
        /// </summary>
        [Category("動作"), DefaultValue(100)]
        public int AnimationIntervalTime
        {
            get { return _animationTimer.Interval; }
            // Windows Forms rejects intervals below 1 with an exception, so smaller values are
            // raised to 1.
            set { _animationTimer.Interval = Math.Max(1, value); }
        }

        /// <summary>
        /// 進捗率（0～100、範囲外は丸める）
        /// </summary>
        [Category("動作"), DefaultValue(0)]
        public int Percentage
        {
            get { return _percentage; }
            set
            {
                // Clamped: 150 becomes 100 and -5 becomes 0, which hides the overlay.
                _percentage = Math.Max(0, Math.Min(100, value));
                Invalidate();
            }
        }

        /// <summary>
        /// 同期中のアニメーションを開始する
        /// </summary>
        public void AnimationStart()
        {
            // A start always begins at the first frame.
            _animationFrame = 0;
            _animationTimer.Start();
            Invalidate();
        }

        /// <summary>
        /// アニメーションを止め、通常の表示に戻す
        /// </summary>
        public void AnimationStop()
        {
            _animationTimer.Stop();
            // Resetting the frame means the next start also begins at frame 0; the repaint brings
            // back the state image.
            _animationFrame = 0;
            Invalidate();
        }

        protected override void OnMouseEnter(EventArgs e) { _hover = true; Invalidate(); base.OnMouseEnter(e); }
        /// <summary>
        /// Leaving also clears pressed, so moving off while holding the button shows the normal
        /// image rather than the pressed one.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e) { _hover = false; _pressed = false; Invalidate(); base.OnMouseLeave(e); }
        /// <summary>
        /// Only the left button sets pressed; OnMouseUp clears it for any button.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e) { if (e.Button == MouseButtons.Left) { _pressed = true; Invalidate(); } base.OnMouseDown(e); }
        protected override void OnMouseUp(MouseEventArgs e) { _pressed = false; Invalidate(); base.OnMouseUp(e); }
        protected override void OnEnabledChanged(EventArgs e) { Invalidate(); base.OnEnabledChanged(e); }

        protected override void OnPaint(PaintEventArgs e)
        {
            Image image;
            // A running animation outranks every state, disabled included, but only for frames
            // that have an image; a missing frame falls through to the state images.
            if (_animationTimer.Enabled && _animationImages[_animationFrame] != null)
            {
                image = _animationImages[_animationFrame];
            }
            else if (!this.Enabled)
            {
                image = _inactiveImage;
            }
            else if (_pressed)
            {
                image = _pressedImage;
            }
            else if (_hover)
            {
                image = _hoverImage;
            }
            else
            {
                image = _normalImage;
            }
            // A missing state image falls back to the normal image; with no normal image, only the
            // progress overlay is drawn.
            if (image == null)
            {
                image = _normalImage;
            }
            if (image != null)
            {
                // Images are stretched over the whole client area rather than drawn at natural
                // size.
                e.Graphics.DrawImage(image, this.ClientRectangle);
            }

            // 進捗: 1～10% は1コマ目、91～100% は10コマ目
            if (_percentage > 0)
            {
                // Integer division by 10 of percentage minus 1: 11 gives 1 and 100 gives 99 / 10 =
                // 9, and Min holds the index at 9 at most.
                int index = Math.Min(ProgressFrameCount - 1, (_percentage - 1) / (100 / ProgressFrameCount));
                if (_progressImages[index] != null)
                {
                    e.Graphics.DrawImage(_progressImages[index], this.ClientRectangle);
                }
            }
            // Called last so Paint handlers draw on top of the images.
            base.OnPaint(e);
        }
    }
}
