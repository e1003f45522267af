/*
 * Draws an analysis progress bar in three layers. First comes a frame built from left,
 * tiled-middle and right images, then a filled colour bar centred vertically inside that frame,
 * then centred message text with a drop shadow. OnResize fixes the frame rectangle that the frame
 * and the bar are both measured against. ProgressValue is capped at ProgressMaximumValue, and each
 * time it is set it also updates PercentageValue and requests a repaint.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Zalnodor.Controls
{
	public class IxdavoAnalysisProgressBar : System.Windows.Forms.Control
	{
        /// <summary>進捗値</summary>
        private long _progressValue = 0;
        /// <summary>進捗値％</summary>
        private int _percentageValue = 0;

        // 枠の描画に関するフィールド
        /// <summary>プログレスバー枠の左側イメージ</summary>
        private System.Drawing.Image _edgeLeftImage = null;
        /// <summary>プログレスバー枠の中央イメージ</summary>
        private System.Drawing.Image _edgeMidImage = null;
        /// <summary>プログレスバー枠の右側イメージ</summary>
        private System.Drawing.Image _edgeRightImage = null;
        /// <summary>プログレスバー枠の描画領域Rect</summary>
        private System.Drawing.Rectangle _progressBarEdgeRect = Rectangle.Empty;

        // プログレスバー本体パーツの描画に関するフィールド
        /// <summary>プログレスバーの色</summary>
        private System.Drawing.Color _progressBarColor = Color.FromArgb(27, 91, 157);
        /// <summary>進捗値の最大値</summary>
        private long _progressMaximumValue= 100;
        /// <summary>プログレスバーの高さ</summary>
        private int _progressBarHight = 3;
        /// <summary>プログレスバーの描画開始位置</summary>
        private int _drawStartPointX = 2;
        /// <summary>表示メッセージ文字列</summary>
        private string _displayText = string.Empty;

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public IxdavoAnalysisProgressBar()
		{
			 // この呼び出しは、Windows フォーム デザイナで必要です。
			InitializeComponent();
			
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.ResizeRedraw, true);
			// 親のコントロールの背景をそのまま使用できる？
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
		}

        protected override void OnResize(EventArgs e)
        {
            // The frame rectangle is recomputed only on resize, so a left image assigned later
            // takes effect at the next resize.
            if (EdgeLeftImage == null)
            {
                _progressBarEdgeRect = this.Bounds;
            }
            else
            {
                // With a left image, the frame spans the full width and takes that image's height.
                _progressBarEdgeRect = new Rectangle(0, 0, this.Width, this.EdgeLeftImage.Height);
            }

            base.OnResize(e);
        }

		protected override void OnPaint(PaintEventArgs pe)
		{
            // The drawing order keeps the bar above the frame and the text above both.
            this.DrawEdgeImage(pe.Graphics, _progressBarEdgeRect);
            this.DrawProgressBar(pe.Graphics, _progressBarEdgeRect);
            this.DrawTextString(pe.Graphics);
		}

        private void DrawEdgeImage(Graphics g, Rectangle drawRect)
        {
            // 枠画像の幅、今のところ枠幅は同じだが・・・・
            int leftImageW = 0;
            int rightImageW = 0;

            // 枠左側を描画する
            if (this.EdgeLeftImage != null)
            {
                leftImageW = this.EdgeLeftImage.Width;
                int leftImageH = this.EdgeLeftImage.Height;
                Rectangle barImageLeftRect = new Rectangle(0, 0, leftImageW, leftImageH);
                g.DrawImage(this.EdgeLeftImage, barImageLeftRect);
            }

            // 枠右側を描画する
            if (this.EdgeRightImage != null)
            {
                rightImageW = this.EdgeRightImage.Width;
                int rightImageH = this.EdgeRightImage.Height;
                Rectangle barImageRightRect = new Rectangle(drawRect.Width - rightImageW, 0, rightImageW, rightImageH);
                g.DrawImage(this.EdgeRightImage, barImageRightRect);
            }

            // 枠中央部分を描画する
            if (this.EdgeMidImage != null)
            {
                Rectangle barImageMidRect = System.Drawing.Rectangle.Empty;
                int barImageMidW = this.EdgeMidImage.Width;
                int barImageMidH = this.EdgeMidImage.Height;
                // The middle tiles fill the space between the side images. For example, width 100
                // with 4-pixel sides and a 10-pixel tile gives 92 pixels: 9 whole tiles from x 4
                // to 94.
                int drawAreaW = drawRect.Width - leftImageW - rightImageW;

                // ベース画像を並べて描く
                int num = drawAreaW / barImageMidW;
                for (int n = 0; n < num; n++)
                {
                    barImageMidRect = new Rectangle(leftImageW + n * barImageMidW, 0, barImageMidW, barImageMidH);
                    g.DrawImage(this.EdgeMidImage, barImageMidRect);
                }

                // 残りの部分を描画する
                int rest = drawAreaW % barImageMidW;
                // The leftover (2 pixels in that example) is drawn from the tile's left edge, just
                // after the last whole tile.
                Rectangle srcRect = new Rectangle(0, 0, rest, barImageMidH);
                Rectangle destRect = new Rectangle(barImageMidRect.Right, 0, rest, barImageMidH);
                g.DrawImage(this.EdgeMidImage, destRect, srcRect, System.Drawing.GraphicsUnit.Pixel);
            }
        }

        private void DrawProgressBar(Graphics g, Rectangle edgeRect)
        {
            if (this.ProgressValue > 0)
            {
                // バー描画位置の算出
                int edgeHalfHight = edgeRect.Height / 2;
                int barImageHalfHight = edgeHalfHight - this.ProgressBarHight / 2;
                int excludeLeftRightEdgeWidth = edgeRect.Width - this.ProgressBarDrawStartPointX * 2;
                // The start offset is inset on both sides. For example, a 200-pixel frame with
                // inset 2 gives 196 pixels, so 50% fills 98.
                int barFillWidth = (int)(excludeLeftRightEdgeWidth * this.GetParcentageValue());

                // バーの描画（色描画バージョン）
                Rectangle destRect = new Rectangle(this.ProgressBarDrawStartPointX, barImageHalfHight, barFillWidth, this.ProgressBarHight);
                using (Brush fillBrush = new SolidBrush(this.ProgressBarColor))
                {
                    g.FillRectangle(fillBrush, destRect);
                }
            }
        }

        private void DrawTextString(Graphics g)
        {
            if (DisplayText != string.Empty && DisplayText != null)
            {
                // 文字列の描画（ドロップシャドー付き）
                SizeF msgSize = g.MeasureString(DisplayText, this.Font);
                // Centres the measured text in the client rectangle.
                float msgX = this.ClientRectangle.X + (this.ClientRectangle.Width - msgSize.Width) / 2;
                float msgY = this.ClientRectangle.Y + (this.ClientRectangle.Height - msgSize.Height) / 2;
                using (Brush msgBrush = new SolidBrush(Color.FromArgb(100, Color.Black)))
                {
                    // A semi-transparent black copy offset by one pixel right and down acts as the
                    // shadow, and the WhiteSmoke text is drawn over it.
                    g.DrawString(DisplayText, this.Font, msgBrush, msgX + 1, msgY + 1);
                    g.DrawString(DisplayText, this.Font, Brushes.WhiteSmoke, msgX, msgY);
                }
            }
        }

        private double GetParcentageValue()
        {
            // Returns the plain ratio of value to maximum, for example 50 / 200 = 0.25.
            double progressValue = ((double)(this.ProgressValue)) / ((double)ProgressMaximumValue);
            return progressValue;
        }

        [Description("プログレスバー枠の左側イメージを指定します。")]
        [Category("プログレスバー枠イメージ")]
        public System.Drawing.Image EdgeLeftImage
        {
            get { return _edgeLeftImage; }
            set { _edgeLeftImage = value; }
        }

        [Description("プログレスバー枠の中央イメージを指定します。")]
        [Category("プログレスバー枠イメージ")]
        public System.Drawing.Image EdgeMidImage
        {
            get { return _edgeMidImage; }
            set { _edgeMidImage = value; }
        }

        [Description("プログレスバー枠の右側イメージを指定します。")]
        [Category("プログレスバー枠イメージ")]
        public System.Drawing.Image EdgeRightImage
        {
            get { return _edgeRightImage; }
            set { _edgeRightImage = value; }
        }

        [Description("プログレスバーの色を指定します。")]
        [Category("プログレスバー表示")]
        public System.Drawing.Color ProgressBarColor
        {
            get { return _progressBarColor; }
            set
            {
                _progressBarColor = value;
                this.Invalidate();
            }
        }

        [Description("進捗値を指定します。")]
        [Category("プログレスバー表示")]
        public long ProgressValue
        {
            get { return _progressValue; }
            set
            {
                // 最大値に達したら、それ以上は処理しない
                if (this.ProgressMaximumValue < value)
                {
                    _progressValue = this.ProgressMaximumValue;
                }
                else
                {
                    _progressValue = value;
                }

                // 進捗値％を設定
                double percentage = this.GetParcentageValue();
                // The percentage is truncated, not rounded. For example, 200 of 300 gives 0.666…,
                // which becomes 66.
                this.PercentageValue = (int)(percentage * 100);

                // ProgressValueのsetで呼ぶので再描画する
                this.Invalidate();
            }
        }

        [Description("進捗値を指定します。")]
        [Category("プログレスバー表示")]
        public long ProgressMaximumValue
        {
            get { return _progressMaximumValue; }
            set
            {
                // Changing the maximum does not recompute PercentageValue. That happens on the
                // next ProgressValue set.
                _progressMaximumValue = value;
                this.Invalidate();
            }
        }

        [Description("プログレスバーの高さを指定します。")]
        [Category("プログレスバー表示")]
        public int ProgressBarHight
        {
            get { return _progressBarHight; }
            set
            {
                _progressBarHight = value;
                this.Invalidate();
            }
        }

        [Description("プログレスバーの描画開始位置を指定します。")]
        [Category("プログレスバー表示")]
        public int ProgressBarDrawStartPointX
        {
            get { return _drawStartPointX; }
            set
            {
                _drawStartPointX = value;
                this.Invalidate();
            }
        }

        [Description("進捗状況のパーセント値を取得、設定します。")]
        [Category("プログレスバー表示")]
        public int PercentageValue
        {
            get { return _percentageValue; }
            set
            {
                // Only values above 100 are capped. Lower values, including negative ones, are
                // stored unchanged.
                if (value > 100)
                {
                    _percentageValue = 100;
                }
                else
                {
                    _percentageValue = value;
                }
            }
        }

        [Description("進捗状況の表示文字列を取得設定します。")]
        [Category("プログレスバー表示")]
        public string DisplayText
        {
            get { return _displayText; }
            set
            {
                // Setting the text does not trigger a repaint, so it appears on the next paint.
                _displayText = value;
            }
        }

		#region コンポーネント デザイナで生成されたコード 
		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            this.SuspendLayout();
            // 
			// IxdavoAnalysisProgressBar
			// 
            this.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.MinimumSize = new System.Drawing.Size(100, 11);
            this.ResumeLayout(false);

        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            // Releases the designer container only on an explicit dispose, before the base control
            // cleans up.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

	}
}
