/*
 * Draws an image-based button whose face image follows the mouse and enabled state, with an icon
 * from an image list scaled inside it. The animation timer only invalidates the control. Each
 * paint picks the current icon through GetAnimationImage, which also advances the frame index
 * while animating, so frames step once per repaint, including repaints caused by mouse events.
 * OnLayout sizes the control to the disabled image when one is set. StopAnimation rewinds to the
 * first frame, while StartAnimation resumes from whatever index is current.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Zalnodor.Controls
{
    /// <summary>
    /// アニメーションで動作するアイコンボタン
    /// </summary>
    public class IxdavoAnimationIconButton : Control
    {
        /// <summary>
        /// Owns the animation timer, so disposing the container in Dispose also disposes the timer.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private Timer timerAnimation;

        // ボタンの状態 ==============================================
        private bool _mouseHover;
        private bool _mousePressed;

        // アニメーション用変数 ------------------------------------------
        private int _imageNumber;
        /// <summary>
        /// Item count of the icon list, reread on every paint by GetAnimationImage.
        /// </summary>
        private int _imageCount;
        private bool _isAnimation;

        // ボタンの状態別画像 ============================================
        private Image _imageNormal;
        private Image _imageHover;
        private Image _imagePressed;
        private Image _imageDisabled;

        // アイコンイメージ ------------------------------------------
        private IxdavoImgaeList _iconImageList;

        /// <summary>
        /// コンポーネント リソースを解除する
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timerAnimation = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // timerAnimation
            // 
            this.timerAnimation.Tick += new System.EventHandler(this.timerAnimation_Tick);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public IxdavoAnimationIconButton()
        {
            this.InitializeComponent();

            // User painting with double buffering keeps frame changes from flickering, and
            // ResizeRedraw repaints the whole face when the size changes.
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        }

        /// <summary>
        /// アニメーションを開始する
        /// </summary>
        public void StartAnimation()
        {
            // The timer interval is left at the Windows Forms default of 100 ms, so while
            // animating the frame advances about ten times a second.
            timerAnimation.Start();
            _isAnimation = true;
        }

        /// <summary>
        /// アニメーションを終了する
        /// </summary>
        public void StopAnimation()
        {
            _isAnimation = false;
            timerAnimation.Stop();
            // Stopping always rewinds to the first image and repaints, so the idle button shows
            // frame 0.
            ResetAnimationImageNumer();
            Invalidate();
        }

        /// <summary>
        /// アニメーション中を返す
        /// </summary>
        public bool IsAnimation
        {
            get
            {
                return _isAnimation;
            }
        }

        #region イベントハンドラー

        private void timerAnimation_Tick(object sender, EventArgs e)
        {
            // Only requests a repaint; the frame index is advanced inside GetAnimationImage during
            // OnPaint.
            Invalidate();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            // Forces the control's size to the disabled image's size when that image exists;
            // otherwise the current size is kept, because GetDrawButtonRect then returns the
            // control's own bounds.
            Rectangle buttonRect = GetDrawButtonRect();
            Width = buttonRect.Width;
            Height = buttonRect.Height;
            base.OnLayout(levent);
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);

            Rectangle buttonRect = GetDrawButtonRect();

            // The face is drawn first and the icon over it.
            DrawButtonImage(pe.Graphics, buttonRect);
            DrawIconImage(pe.Graphics, buttonRect);
        }
        protected override void OnMouseEnter(EventArgs e)
        {
            _mouseHover = true;
            Invalidate();

            base.OnMouseEnter(e);
        }
        protected override void OnMouseLeave(EventArgs e)
        {
            _mouseHover = false;
            Invalidate();

            base.OnMouseLeave(e);
        }
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Only the left button shows the pressed image, but OnMouseUp clears it for any
            // button.
            if (e.Button == MouseButtons.Left)
            {
                _mousePressed = true;
                Invalidate();
            }

            base.OnMouseDown(e);
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            _mousePressed = false;
            Invalidate();

            base.OnMouseUp(e);
        }
        #endregion

        /// <summary>
        /// ボタンイメージを描画する
        /// </summary>
        private void DrawButtonImage(Graphics g, Rectangle drawRect)
        {
            Image drawImage = null;
            // Priority is disabled, then pressed, then hovered, then normal. If the chosen image
            // is null, a standard system button is drawn even when another state's image is set.
            if (!Enabled)
            {
                drawImage = ImageButtonDisabled;
            }
            else if (_mousePressed)
            {
                drawImage = ImageButtonPressed;
            }
            else if (_mouseHover)
            {
                drawImage = ImageButtonHover;
            }
            else
            {
                drawImage = ImageButtonNormal;
            }

            if (drawImage != null)
            {
                g.DrawImage(drawImage, drawRect);
            }
            else
            {
                ControlPaint.DrawButton(g, drawRect, ButtonState.Normal);
            }
        }

        /// <summary>
        /// アイコンイメージを描画する
        /// </summary>
        private void DrawIconImage(Graphics g, Rectangle drawButtonRect)
        {
            Image drawImage = GetAnimationImage();
            if (drawImage != null)
            {
                // Only the size of Bounds is used for the fit, so the control's position on its
                // parent does not shift the icon.
                Rectangle drawIconImageRect = GetDrawIconImageRect(Bounds, drawImage);
                if (Enabled)
                {
                    g.DrawImage(drawImage, drawIconImageRect);
                }
                else 
                {
                    // DrawImageDisabled paints the image at its own size at the computed position,
                    // so a disabled icon is greyed but not scaled to the fitted rectangle.
                    ControlPaint.DrawImageDisabled(g, drawImage,
                        drawIconImageRect.X, drawIconImageRect.Y, Color.Transparent);
                }
            }
        }

        /// <summary>
        /// ボタン画像の描画領域を取得する
        /// </summary>
        private Rectangle GetDrawButtonRect()
        {
            Rectangle drawButtonRect = Rectangle.Empty;
            if(ImageButtonDisabled != null)
            {
                drawButtonRect = new Rectangle(0, 0,
                    ImageButtonDisabled.Width ,
                    ImageButtonDisabled.Height);
            }
            else
            {
                drawButtonRect = new Rectangle(0, 0,
                    Bounds.Width,Bounds.Height);
            }
            return drawButtonRect;
        }

        /// <summary>
        /// アイコン画像の描画領域を取得する
        /// </summary>
        private Rectangle GetDrawIconImageRect(Rectangle buttonRect, Image drawIconImage)
        {
            Rectangle resultIconImageRect = Rectangle.Empty;
            // Leaves a 3 pixel margin on each side of the button.
            Rectangle iconRectangle =
                new Rectangle(3, 3, buttonRect.Width - 6, buttonRect.Height - 6);

            float buttonCenterX = buttonRect.Width / 2f;
            float buttonCenterY = buttonRect.Height / 2f;

            // Wider images are fitted to the inner width and centred vertically; square and taller
            // ones are fitted to the inner height and centred horizontally. Example: a 40x30
            // button and a 64x32 icon give an inner area of 34x24, scale 34/64 = 0.53125, height
            // 17, and y = (int)(15 - 8.5) = 6, so the rectangle is (3, 6, 34, 17).
            if (drawIconImage.Width > drawIconImage.Height)
            {
                float scale = (float)iconRectangle.Width / (float)drawIconImage.Width;
                float height = drawIconImage.Height * scale;
                resultIconImageRect = new Rectangle(
                    iconRectangle.X,
                    (int)(buttonCenterY - height / 2), 
                    iconRectangle.Width,
                    (int)height
                );
            }
            else
            {
                float scale = (float)iconRectangle.Height / (float)drawIconImage.Height;
                float width = drawIconImage.Width * scale;
                resultIconImageRect = new Rectangle(
                    (int)(buttonCenterX - width / 2),
                    iconRectangle.Y,
                    (int)width,
                    iconRectangle.Height
                );
            }
            return resultIconImageRect;
        }

        /// <summary>
        /// アイコン画像数を取得する
        /// </summary>
        private int GetAnimationImageCount()
        {
            int imageCount = 0;
            // An absent list counts as zero images.
            if (_iconImageList != null)
            {
                imageCount = _iconImageList.Items.Count;
            }
            return imageCount;
        }

        /// <summary>
        /// インデックス番号に応じた必要数のアイコン画像を取得する（描画ごとに実行される）
        /// </summary>
        private Image GetAnimationImage()
        {
            Image drawIconImage = null;
            if (_iconImageList != null)
            {
                // The count is reread on every paint, so items added to or removed from the list
                // are picked up.
                _imageCount = GetAnimationImageCount();
                // If the index is not below the count, including with an empty list, no icon is
                // drawn and the index stays where it is.
                if (_imageCount > _imageNumber)
                {
                    IxdavoImgaeList.IxdavoImageItem item = _iconImageList.Items[_imageNumber];
                    drawIconImage = item.IconImage;

                    if (_isAnimation && _imageCount > 1) 
                    {
                        // Advances and wraps on each painted frame while animating; with three
                        // images the index goes 0, 1, 2, 0. A single image never advances.
                        _imageNumber = ++_imageNumber % _imageCount;
                    }
                }
            }
            return drawIconImage;
        }

        /// <summary>
        /// アニメーションイメージ番号をリセットする
        /// </summary>
        private void ResetAnimationImageNumer()
        {
            _imageNumber = 0;
        }

        /// <summary>
        /// 通常状態のボタンイメージ
        /// </summary>
        public Image ImageButtonNormal 
        {
            get
            {
                return _imageNormal;
            }
            set
            {
                // Each image setter repaints immediately; none of them changes the control size
                // until the next layout pass.
                _imageNormal = value;
                Invalidate();
            }
        }

        /// <summary>
        /// ボタンにマウスオーバー時ボタンイメージ
        /// </summary>
        public Image ImageButtonHover
        {
            get 
            {
                return _imageHover;
            }
            set
            {
                _imageHover = value;
                Invalidate();
            }
        }

        /// <summary>
        /// ボタンが押されている時ボタンイメージ
        /// </summary>
        public Image ImageButtonPressed
        {
            get
            {
                return _imagePressed;
            }
            set
            {
                _imagePressed = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Enableがfalse時ボタンイメージ
        /// </summary>
        public Image ImageButtonDisabled
        {
            get
            {
                return _imageDisabled;
            }
            set
            {
                // This image also sets the button size used by OnLayout and the face rectangle.
                _imageDisabled = value;
                Invalidate();
            }
        }

        /// <summary>
        /// アイコンイメージリスト
        /// </summary>
        public IxdavoImgaeList IconImageList
        {
            get
            {
                return _iconImageList;
            }
            set
            {
                // Replacing the list does not reset the frame index, so the new list continues
                // from the old index if that index is in range.
                _iconImageList = value;
                Invalidate();
            }
        }
    }
}
