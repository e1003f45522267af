/*
 * Draws a media time bar from caller-supplied images and handles the mouse gestures that change
 * its times. The bar has a tiled background, a progress fill with a seek button, a climax segment
 * with a vertical gradient and arrow markers, and an mm:ss readout built from digit images.
 * OnPaint first computes _drawTimeBarRect, and the draw methods then record the hit rectangles for
 * the button, the climax segment and the arrow. The mouse handlers test against those recorded
 * rectangles, so hit testing always follows the most recent paint. A left drag seeks TimeNow,
 * moves the climax start in TimeChangingClimax, or resizes the climax length in
 * TimeChangingClimaxPalyback; the left release commits the value unless the matching event handler
 * sets Cancel, and a right or middle release rolls the drag back.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace Zalnodor.Controls
{
    /// <summary>
    ///	再生位置、サビ位置、サビ再生時間を表示・変更するタイムバーコントロールです。
    /// </summary>
    public class IxdavoPlayTimeBar : System.Windows.Forms.Control
    {
        #region ClassFields

        #region Edit

        /// <summary>
        /// Container that owns timerHover, so disposing it in Dispose also disposes the timer.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Ticks while the pointer rests over a climax arrow, and two matching ticks raise the
        /// hover event. InitializeComponent sets no Interval, so the Timer default applies.
        /// </summary>
        private System.Windows.Forms.Timer timerHover;
        #endregion Edit

        #region Event

        /// <summary>ドラッグした再生位置を通知するイベントハンドラ</summary>
        public event DragTimeBarEventhandler OnDragTimeBarChanged;
        /// <summary>サビ位置の変更が開始／終了したことを通知するイベントハンドラ</summary>
        public event ChangedClimaxTimeEventhandler OnChangedClimaxTime;
        /// <summary>サビポイント矢印マウスホバー時に呼び出されるイベントハンドラ</summary>
        public event ClimaxArrowButtonHoveredEventhandler OnClimaxArrowButtonHovered;
        /// <summary>
        /// サビ再生時間の変更が開始／終了したことを通知するイベントハンドラ
        /// </summary>
        public event ChangedClimaxPlaybackTimeEventhandler OnChangedClimaxPlaybackTime;
        
        #endregion Event

        #region Progress

        #region 画像フィールド

        /// <summary>
        /// True from a left press inside the bar until release. While it is true, the public
        /// TimeNow setter ignores writes, the pressed button image is chosen, and OnMouseMove maps
        /// the pointer to a time.
        /// </summary>
        private bool _pressedStatus = false;							// 押されているかどうか
        /// <summary>
        /// Set by OnMouseMove when the pointer is over _drawButtonRect with the left button held
        /// and no drag in progress. It is cleared by OnMouseLeave and picks the hover button image.
        /// </summary>
        private bool _hoverStatus = false;								// HOVERしているかどうか
        /// <summary>
        /// Set on a left press over the arrow when climax editing is allowed and a climax is shown.
        /// It routes OnMouseMove to UpdateClimaxPoint until a button is released.
        /// </summary>
        private bool _climaxArrowPressed = false;						// サビ位置を押していたかどうか
        /// <summary>
        /// Counts consecutive timer ticks at which the pointer was still at _climaxHoverPoint. It
        /// is reset to 0 when the hover event fires.
        /// </summary>
        private int _climaxHoverCount = 0;								// サビ位置ツールチップ表示用の計数用変数
		/// <summary>
		/// Goes NoAction at press, Start on the first move that changes the value, then Changing
		/// for every later change. It returns to NoAction on release, so each drag reports exactly
		/// one Start.
		/// </summary>
		private ClimaxTimeChangedAction _cimaxChangedAction = ClimaxTimeChangedAction.NoAction;	//サビ位置変更の種類

        /// <summary>
        /// True while the right edge of the climax segment is being dragged. It is set only in
        /// OnMouseDown together with _mouseDownPoint, and cleared on any release of the left, right
        /// or middle button.
        /// </summary>
        private bool _climaxPlaybackTimeChanging = false;				//サビ再生時間変更中かどうか
        /// <summary>
        /// Same NoAction, Start, Changing sequence as _cimaxChangedAction, but for the climax
        /// length drag.
        /// </summary>
        private ClimaxTimeChangedAction _climaxPlaybackTimeAction = ClimaxTimeChangedAction.NoAction;//サビ再生時間変更の種類

        /// <summary>
        /// TimeNow captured when a seek press begins. A right or middle release during the drag
        /// writes it back, so the seek is undone.
        /// </summary>
        private int _playTimeForRollback = 0;							//タイムバードラッグ中にロールバックする用の時間

        /// <summary>
        /// The left and right images are drawn at their natural width at each end of the bar and
        /// the middle image is tiled between them. The left image's height also sets the height of
        /// _drawTimeBarRect.
        /// </summary>
        private System.Drawing.Image _timeBarLeftImage;					//再生時間左側イメージ
        private System.Drawing.Image _timeBarMidImage;					//再生時間中央イメージ
        private System.Drawing.Image _timeBarRightImage;				//再生時間右側イメージ

        /// <summary>
        /// Drawn at half opacity at the committed TimeClimax position.
        /// </summary>
        private System.Drawing.Image _climaxPointImage;					//通常矢印イメージ
        /// <summary>
        /// Drawn at the start of the climax segment, which follows TimeChangingClimax during a
        /// drag.
        /// </summary>
        private System.Drawing.Image _climaxPointOrgImage;				//オリジナル矢印イメージ

        /// <summary>
        /// DrawProgressButton picks one of these five images by state, in priority order: climax
        /// playing, pressed, hover, disabled, then normal.
        /// </summary>
        private System.Drawing.Image _progressButtonNormal;				//通常イメージ
        private System.Drawing.Image _progressButtonHover;				//押下イメージ
        private System.Drawing.Image _progressButtonPressed;			//押しているイメージ
        private System.Drawing.Image _progressButtonInactive;			//無効イメージ
        private System.Drawing.Image _progressButtonClimax;				//サビ再生中イメージ

        /// <summary>
        /// Times are whole seconds: DrawTime splits TimeNow with /60 and %60. With these defaults
        /// the bar starts half full (50 of 100).
        /// </summary>
        private int _timeEnd = 100;										//終了時間
        private int _timeNow = 50;										//現在時間

        /// <summary>
        /// When true, the climax image is used for the button and a left press on the bar does not
        /// start a seek.
        /// </summary>
        private bool _climaxPlaying = false;							//サビ再生中かどうか
        /// <summary>
        /// Both bounds clamp the dragged climax length in UpdateClimaxPlatbackTimePoint and
        /// ClimaxPlaybackTimeChangedEvent. While both are left at 0, every dragged length clamps to
        /// 0, and the edge handle only appears when TimeClimaxPalyback is at least the minimum.
        /// </summary>
        [Category("時間情報"), Description("最小のサビ時間を秒で設定します。")]
        private int _minimumIntroSkipPlaybackTime = 0;					//最小のサビ時間
        [Category("時間情報"), Description("最大のサビ時間を秒で設定します。")]
        private int _maximumIntroSkipPlaybackTime = 0;					//最大のサビ時間

        #endregion

        #region 時間表示フィールド

        /// <summary>
        /// Looked up by GetNumberImage for the digits 0 through 9. A null image for a digit means
        /// that digit is skipped and takes no space.
        /// </summary>
        private System.Drawing.Image _zeroImage;						//数字イメージ０
        private System.Drawing.Image _oneImage;							//数字イメージ1
        private System.Drawing.Image _twoImgae;							//数字イメージ2
        private System.Drawing.Image _threeImage;						//数字イメージ3
        private System.Drawing.Image _fourImage;						//数字イメージ4
        private System.Drawing.Image _fiveImage;						//数字イメージ5
        private System.Drawing.Image _sixImage;							//数字イメージ6
        private System.Drawing.Image _sevenImage;						//数字イメージ7
        private System.Drawing.Image _eightImage;						//数字イメージ8
        private System.Drawing.Image _nineImage;						//数字イメージ9
        private System.Drawing.Image _colonImage;						//数字イメージコロン
        /// <summary>
        /// Width kept free at the right of the control for the mm:ss readout. It stays 0, letting
        /// the bar span the whole width, until a layout pass runs with ColonImage set.
        /// </summary>
        private int _timeDisplayWidth;									//再生時間表示領域幅

        #endregion

        /// <summary>
        /// Shown at the pointer's screen position on a right press over the arrow
        /// (_contextMenuClimax) or over the climax edge (_contextMenuIntroSkipTime). The control
        /// does not dispose either menu.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip _contextMenuClimax;				//サビ位置変更コンテキストメニュー
        private System.Windows.Forms.ContextMenuStrip _contextMenuIntroSkipTime;	//サビ時間変更コンテキストメニュー

        /// <summary>
        /// Backing field of IsToolTipValid. Drags set it true, plain mouse moves set it false, and
        /// the hover event copies its argument into it.
        /// </summary>
        private bool _toolTipValid = false;												//ツールチップが開いているかどうか

        /// <summary>
        /// Recomputed on every paint only when TimeBarLeftImage is set. Without that image it stays
        /// Empty, so the press test in OnMouseDown never matches and the tracks derived from it
        /// have negative width.
        /// </summary>
        private System.Drawing.Rectangle _drawTimeBarRect = System.Drawing.Rectangle.Empty;			//再生時間表示領域

        /// <summary>
        /// Vertical offset of the bar from the top of the control. It is also added to the progress
        /// rectangles, the button position and the digit row.
        /// </summary>
        private int _timeBarMarginY = 10;								//再生時間表示領域のY座標オフセット値
        /// <summary>
        /// Left inset of the progress track inside the bar. GetProgressTimeWidth subtracts it from
        /// both sides plus 4 more pixels.
        /// </summary>
        private int _progressTimeBarMarginX = 5;						//再生時間表示領域の左右マージン
        private int _progressTimeBarHight = 2;							//プログレスバー表示領域の高さ
        /// <summary>
        /// Last rectangle where a progress button image was drawn. It drives hover detection and
        /// keeps the climax edge handle from taking presses on the button.
        /// </summary>
        private System.Drawing.Rectangle _drawButtonRect = System.Drawing.Rectangle.Empty;	//プログレスボタン表示領域

        /// <summary>
        /// Last arrow rectangle drawn. When ClimaxPointOrgPosImage is set it is overwritten by that
        /// arrow, which sits at the segment start.
        /// </summary>
        private System.Drawing.Rectangle _drawClimaxPointArrowRect = System.Drawing.Rectangle.Empty;	//サビ位置矢印表示領域
        /// <summary>
        /// Client point where the hover wait began. It is replaced on every unbuttoned move over
        /// the arrow, so only a still pointer accumulates ticks.
        /// </summary>
        private System.Drawing.Point _climaxHoverPoint = System.Drawing.Point.Empty;					//サビ位置矢印にマウスがホバーした時の座標
        /// <summary>
        /// Cleared after a hover event fires so the timer is not restarted, and set again once the
        /// pointer leaves the arrow or the control.
        /// </summary>
        private bool _climaxToolTipEnable = true;													//サビ位置ツールチップ表示可能かどうか

        /// <summary>
        /// Geometry of the climax segment for the committed length. It is kept unchanged during a
        /// length drag so the drag has a fixed base, and its right edge is the resize handle.
        /// </summary>
        private System.Drawing.Rectangle _drawClimaxTimeRect = System.Drawing.Rectangle.Empty;	//サビ再生時間表示領域
        /// <summary>
        /// Point.Empty means no length drag. UpdateClimaxPlatbackTimePoint measures the pointer
        /// offset from this point.
        /// </summary>
        private System.Drawing.Point _mouseDownPoint = System.Drawing.Point.Empty;				//サビ再生時間変更時の開始ポイント

        #region 色フィールド

        /// <summary>プログレスタイムバーの色</summary>
        private System.Drawing.Color _progressTimeBarColor = System.Drawing.Color.FromArgb(27, 91, 157);

        #endregion Color
        #region サビ時間設定用フィールド

        /// <summary>
        /// -1 hides the climax: the setter copies it into TimeChangingClimax, and DrawClimaxTime
        /// only draws when that value is 0 or more.
        /// </summary>
        private int _timeClimax = -1; // サビ位置の時間
        /// <summary>
        /// Equal to TimeClimax except while the arrow is dragged or after a cancelled release. The
        /// segment and the org arrow are drawn from this value.
        /// </summary>
        private int _timeChangingClimax = -1; // サビ位置変更中の時間
        /// <summary>
        /// Checked at mouse down and in ContainsClimaxPlaybackTimeArea. Turning it off blocks new
        /// drags and context menus but does not end a drag already running.
        /// </summary>
        private bool _allowClimaxChange = true; // サビ位置の変更が可能かどうかのフラグ

        /// <summary>
        /// Committed climax length in seconds. It sets the segment width as TimeClimaxPalyback
        /// times pixels per second.
        /// </summary>
        private int _timeClimaxPlayback = -1; // サビ再生時間
        /// <summary>
        /// Length shown while the edge is dragged. It is seeded from TimeClimaxPalyback at press
        /// and committed back on an uncancelled left release.
        /// </summary>
        private int _timeChagineClimaxPlayback = -1; // サビ再生時間変更中の時間

        #endregion 
        #region サビ再生時間描画用フィールド

        /// <summary>
        /// Size of the colon image, also used as the size of each digit cell when OnLayout computes
        /// _timeDisplayWidth.
        /// </summary>
        private System.Drawing.Size _imageSize = System.Drawing.Size.Empty;				//数字表示領域
        /// <summary>
        /// Gap between the end of the bar and the first minute digit. DrawTime adds _marginX to it.
        /// </summary>
        private int _timeStartMargin = 6;												//数字表示開始相対座標値
        private int _marginX = 2;														//数字表示領域間マージン
        private int _digitMarginX = 2;													//数字内マージン
        private int _separatorWidth = 10;												//コロン幅

        /// <summary>
        /// Start and end colors have alpha 0 and the mid color is opaque, so the vertical gradient
        /// fades the climax segment out at its top and bottom edges.
        /// </summary>
        private System.Drawing.Color _climaxTimeColorStart = System.Drawing.Color.FromArgb(0, 192, 27, 91);	//サビ再生時間表示領域開始時カラー
        private System.Drawing.Color _climaxTimeColorMid = System.Drawing.Color.FromArgb(192, 27, 91);			//サビ再生時間表示領域中間時カラー
        private System.Drawing.Color _climaxTimeColorEnd = System.Drawing.Color.FromArgb(0, 192, 27, 91);		//サビ再生時間表示領域終了時カラー

        #endregion

        #endregion

        #endregion ClassFields

        #region Constractor

        /// <summary>
        ///	IxdavoPlayTimeBarClass のコンストラクタです。
        /// </summary>
        public IxdavoPlayTimeBar()
            : base()
        {
            // この呼び出しは、Windows.Forms フォーム デザイナで必要です。
            InitializeComponent();

            // 描画スタイルの設定
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            // UserPaint and AllPaintingInWmPaint, together with DoubleBuffer, draw everything in
            // OnPaint into an off-screen buffer, so the layered images do not flicker.
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            // Every rectangle is derived from Width at paint time, so a resize must trigger a full
            // repaint.
            this.SetStyle(ControlStyles.ResizeRedraw, true);

            this.SetStyle(ControlStyles.EnableNotifyMessage, true);
            // Lets BackColor carry alpha so the control can sit over its parent's background.
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        } // constractor

        #endregion Constractor

        #region Destractor

        /// <summary>
        ///	指定したアンマネージリソースを解放し、オプションでマネージリソースを解放します。
        ///	Controlクラスの標準Disposeメソッドに処理を追加
        /// </summary>
        /// <param name="disposing">マネージリソースの解放を行うときは true。それ以外の場合は false。</param>
        protected override void Dispose(bool disposing)
        {
            // Only the components container, and through it timerHover, is released here. Images
            // and menus assigned through properties are not disposed by this control.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            // アンマネージリソースの解放
            //	なし

            // 親クラスを開放
            base.Dispose(disposing);
        } // Dispose

        #endregion Destractor

        #region Edit

        #region コンポーネント デザイナで生成されたコード 

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容は、
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            timerHover = new System.Windows.Forms.Timer(components);
            this.SuspendLayout();
            // 
            // timerHover
            // 
            timerHover.Tick += new System.EventHandler(this.timerHover_Tick);
            this.ResumeLayout(false);

        }
        #endregion

        #endregion Edit
        #region Override

        #region Method
        #region OnLayout
        /// <summary> 
        /// 自身のサイズ、フォント、周囲のテキストなどの、変更の設計に使用。
        /// </summary> 
        /// <param name="levent"> 
        /// <seealso cref="System.Windows.Forms.LayoutEventArgs"/> 
        ///  </param> 
        protected override void OnLayout(LayoutEventArgs levent)
        {
            // Treats every digit as colon-sized and reserves the separator plus five cells. For
            // example, an 8-pixel colon with _digitMarginX 2 and _separatorWidth 10 gives 10 + (8
            // + 2) × 5 = 60 pixels.
            if (_colonImage != null)
            {
                _imageSize = _colonImage.Size;
                _timeDisplayWidth = _separatorWidth + (_imageSize.Width + _digitMarginX) * 5;
            }
            base.OnLayout(levent);
        } // OnLayout

        #endregion OnLayout
        #region OnPaint

        /// <summary>
        ///	OnPaint イベントを発生させます。
        /// </summary>
        ///	<param name="pe">イベント引数</param>
        protected override void OnPaint(PaintEventArgs pe)
        {
            // 親クラスのイベントを発生(デリゲートによるイベントハンドラの呼出）
            base.OnPaint(pe);

            // 画像の幅と奥行きを、コントロール領域から再生時間の幅を除いた内寸をとる
            // 画像の高さはイメージでセットする
            if (_timeBarLeftImage != null)
            {
                // For example, a 300-pixel control with a 60-pixel readout gives a 240-pixel bar
                // at y = 10, as tall as the left image.
                _drawTimeBarRect = new Rectangle(0, _timeBarMarginY, this.Width - _timeDisplayWidth, _timeBarLeftImage.Height);
            }

            // Order matters: background, then progress fill, then climax segment and arrows, then
            // the button on top, then the digits. DrawClimaxTime and DrawProgressButton also
            // refresh the hit rectangles the mouse handlers use.
            DrawTimeBar(pe.Graphics, _drawTimeBarRect);
            this.DrawProgressTime(pe.Graphics, _drawTimeBarRect);
            this.DrawClimaxTime(pe.Graphics, _drawTimeBarRect);
            this.DrawProgressButton(pe.Graphics, _drawTimeBarRect);

            DrawTime(pe.Graphics);
        } // OnPaint
        /// <summary>
        /// Puts the left image at the bar origin, the right image flush with the bar's right edge,
        /// and tiles the middle image over the width between them.
        /// </summary>
        private void DrawTimeBar(System.Drawing.Graphics g, Rectangle drawRect)
        {
            int leftWidth = 0;
            int rightWidth = 0;

            if (TimeBarLeftImage != null)
            {
                g.DrawImage(TimeBarLeftImage, drawRect.X, drawRect.Y, TimeBarLeftImage.Width, TimeBarLeftImage.Height);
                leftWidth = TimeBarLeftImage.Width;
            }

            if (TimeBarRightImage != null)
            {
                Point point = new Point(drawRect.Right - TimeBarRightImage.Width, drawRect.Y);
                g.DrawImage(TimeBarRightImage, point.X, point.Y, TimeBarRightImage.Width, TimeBarRightImage.Height);
                rightWidth = TimeBarRightImage.Width;
            }

            if (TimeBarMidImage != null)
            {
                Point point = new Point(drawRect.X + leftWidth, drawRect.Y);
                int width = TimeBarMidImage.Width;
                int drawWidth = drawRect.Width - leftWidth - rightWidth;

                // Whole tiles only; a leftover strip is covered by one more tile drawn
                // right-aligned against the right cap. For example, 100 pixels with 30-pixel tiles
                // draws tiles at 0, 30 and 60 plus one at 70, which overlaps the third tile.
                int fillCount = drawWidth / width;
                for (int i = 0; i < fillCount; i++)
                {
                    g.DrawImage(TimeBarMidImage, point.X + (i * width), point.Y, width, TimeBarMidImage.Height);
                }
                if ((drawWidth % width) > 0)
                {
                    point = new Point(drawRect.Right - rightWidth - width, drawRect.Y);
                    g.DrawImage(TimeBarMidImage, point.X, point.Y, width, TimeBarMidImage.Height);
                }
            }
        }
        /// <summary>
        /// Fills the progress rectangle in ProgressTimeBarColor, or gray when the control is
        /// disabled. Nothing is drawn when the width is 0, as with TimeNow 0 or TimeEnd 0 or less.
        /// </summary>
        private void DrawProgressTime(System.Drawing.Graphics g, Rectangle drawRect)
        {
            Rectangle fillRect = GetProgressTimeRect(drawRect);
            if (fillRect.Width > 0)
            {
                Color color;
                if (Enabled)
                {
                    color = ProgressTimeBarColor;
                }
                else
                {
                    color = Color.Gray;
                }
                using (Brush brush = new SolidBrush(color))
                {
                    g.FillRectangle(brush, fillRect);
                }
            }
        }

        /// <summary>
        /// Draws the first applicable state image centred on the end of the progress fill. If the
        /// chosen state's image is null nothing is drawn and _drawButtonRect keeps its previous
        /// value, because states do not fall back to the normal image.
        /// </summary>
        private void DrawProgressButton
            (System.Drawing.Graphics g, Rectangle drawRect)
        {
            Rectangle fillRect = GetProgressTimeRect(drawRect);

            Image image = null;

            // The climax image is lifted one pixel more than the others (offset 2 instead of 1).
            int offsetY = 1;
            if (ClimaxPlaying)
            {
                if (ClimaxPlayingProgressButtonImage != null)
                {
                    image = ClimaxPlayingProgressButtonImage;
                    offsetY = 2;
                }
            }
            else if (_pressedStatus)
            {
                if (PressedProgressButtonImage != null)
                {
                    image = PressedProgressButtonImage;
                }
            }
            else if (_hoverStatus)
            {
                if (HoverProgressButtonImage != null)
                {
                    image = HoverProgressButtonImage;
                }
            }
            else if (!Enabled)
            {
                if (InactiveProgressButtonImage != null)
                {
                    image = InactiveProgressButtonImage;
                }
            }
            else
            {
                if (NormalProgressButtonImage != null)
                {
                    image = NormalProgressButtonImage;
                }
            }


            if (image != null)
            {
                int x = 0;
                int y = 0;
                // Centres the button horizontally on the progress end, pinned at x = 0 near the
                // start. For example, a fill ending at 5 with a 16-pixel image gives 5 > 8 false,
                // so x = 0.
                if (fillRect.Right > image.Width / 2)
                {
                    x = fillRect.Right - image.Width / 2;
                }
                if ((fillRect.X + fillRect.Height / 2) > (image.Height / 2))
                {
                    y = fillRect.X + (fillRect.Height / 2) - image.Height / 2;
                }

                // Moves the button down into the bar by the bar's top margin, less the
                // state-specific lift.
                y += (_timeBarMarginY - offsetY);

                Point point = new Point(x, y);

                // Stored for the hover test and for excluding the button from the climax edge
                // handle.
                _drawButtonRect = new Rectangle(point, image.Size);
                g.DrawImage(image, _drawButtonRect);
            }

        }
        /// <summary>
        /// Draws the climax segment from TimeChangingClimax for TimeClimaxPalyback seconds and
        /// places the arrow images. It returns early when TimeEnd is 0 or less or no climax is set,
        /// leaving the stored segment and arrow rectangles as they were.
        /// </summary>
        public void DrawClimaxTime(Graphics g, Rectangle drawRect)
        {
            if (this.TimeEnd <= 0)
            {
                return;
            }

            if (TimeChangingClimax >= 0)
            {
                // All positions scale seconds by track pixels per second. For example, a 200-pixel
                // track with TimeEnd 100 gives 2 px/s, so TimeChangingClimax 30 gives spelen 60,
                // length 20 gives clmlen 40, and TimeClimax 30 gives climaxPointX 60.
                int totalLen = GetProgressTimeWidth(drawRect);
                float totalScaleDown = ((float)totalLen / (float)TimeEnd);

                float playback = (float)TimeChangingClimax / (float)this.TimeEnd;
                int spelen = (int)(totalLen * playback);
                int clmlen = (int)(totalScaleDown * TimeClimaxPalyback);
                float climax = (float)TimeClimax / (float)TimeEnd;
                int climaxPointX = (int)(totalLen * climax);

                // Trims the segment so it ends at the track end. For example, spelen 180 with
                // clmlen 40 on a 200-pixel track becomes 20.
                if (totalLen < (spelen + clmlen))
                {
                    //領域外になる場合細くする
                    clmlen = totalLen - spelen;
                }

                // Keeps at least one pixel, so the segment and its edge handle stay visible for a
                // length of 0 or -1.
                if (clmlen <= 0)
                {
                    clmlen = 1;
                }

                // The segment starts one pixel left of the scaled start and is 8 pixels tall, two
                // pixels of track plus six, drawn from one pixel below the bar top.
                Rectangle fillRect = new Rectangle(this._progressTimeBarMarginX + spelen - 1, this._drawTimeBarRect.Y + 1, clmlen, this._progressTimeBarHight + 6);
                // Holds the committed-length geometry. During a length drag only fillRect2 uses
                // the changing width, so the drag base stays fixed.
                this._drawClimaxTimeRect = fillRect;

                //通常時は_drawClimaxTimeRectを用いて描画する
                Rectangle fillRect2 = fillRect;
                //変更中は、_drawClimaxTimeRectのオリジナル値を保持しておく
                if (_climaxPlaybackTimeChanging == true)
                {
                    // Previews the changing length with the same end trimming and one-pixel floor
                    // as the committed width.
                    int changingLen = GetNowDisplayingClimaxPlaybackTimeWidth(TimeChangingClimaxPalyback);
                    if (totalLen < (spelen + changingLen))
                    {
                        //領域外になる場合細くする
                        changingLen = totalLen - spelen;
                    }

                    if (changingLen <= 0)
                    {
                        changingLen = 1;
                    }

                    fillRect2 = new Rectangle(fillRect.X, fillRect.Y, changingLen, fillRect.Height);
                }

                // The three-stop blend at positions 0, 0.5 and 1 replaces the brush's two
                // constructor colors, so the vertical gradient runs start, mid, end color across
                // the segment height.
                using (System.Drawing.Drawing2D.LinearGradientBrush linearGradientBrush = new System.Drawing.Drawing2D.LinearGradientBrush(fillRect2,
                           Color.Red, Color.Red, LinearGradientMode.Vertical))
                {
                    System.Drawing.Drawing2D.ColorBlend cb = new System.Drawing.Drawing2D.ColorBlend();
                    cb.Colors = new Color[3] { ClimaxTimeColorStart, ClimaxTimeColorMid, ClimaxTimeColorEnd };
                    cb.Positions = new float[3] { 0, 0.5f, 1 };
                    linearGradientBrush.InterpolationColors = cb;
                    g.FillRectangle(linearGradientBrush, fillRect2);
                }

                #region サビ変更ポイント通常矢印イメージ描画

                // Marks the committed TimeClimax, so while the start is dragged this arrow stays
                // at the old position.
                if (ClimaxPointImage != null)
                {
                    int halfImageWidth = ClimaxPointImage.Width / 2;
                    // Centres the arrow on the climax point and puts it above the bar, with its
                    // bottom overlapping the bar top by 3 pixels.
                    this._drawClimaxPointArrowRect = new Rectangle(this._progressTimeBarMarginX + climaxPointX - halfImageWidth + 1
                                                                    , drawRect.Y + 3 - ClimaxPointImage.Height, ClimaxPointImage.Width, ClimaxPointImage.Height);

                    System.Drawing.Imaging.ColorMatrix cm
                        = new System.Drawing.Imaging.ColorMatrix();
                    System.Drawing.Imaging.ImageAttributes ia
                        = new System.Drawing.Imaging.ImageAttributes();
                    // Identity on red, green and blue with alpha scaled by 0.5, which draws the
                    // arrow at half opacity.
                    cm.Matrix00 = 1;
                    cm.Matrix11 = 1;
                    cm.Matrix22 = 1;
                    cm.Matrix33 = 0.5f;
                    cm.Matrix44 = 1;
                    ia.SetColorMatrix(cm);

                    g.DrawImage(ClimaxPointImage, _drawClimaxPointArrowRect, 0, 0, _drawClimaxPointArrowRect.Width, _drawClimaxPointArrowRect.Height,
                                GraphicsUnit.Pixel, ia);
                }

                #endregion

                #region オリジナル矢印位置描画

                // Marks the segment start, which follows the drag. Writing
                // _drawClimaxPointArrowRect again here makes presses and hovers target this arrow
                // whenever its image is set.
                if (ClimaxPointOrgPosImage != null)
                {
                    int halfImageWidth = ClimaxPointOrgPosImage.Width / 2;
                    this._drawClimaxPointArrowRect = new Rectangle(fillRect.X - halfImageWidth+1
                                                                    , drawRect.Y + 3 - ClimaxPointOrgPosImage.Height, ClimaxPointOrgPosImage.Width, ClimaxPointOrgPosImage.Height);
                    g.DrawImage(ClimaxPointOrgPosImage, _drawClimaxPointArrowRect);
                }

                #endregion
            }

        }
        /// <summary>
        /// Track width inside the bar: the bar width minus both margins and 4 pixels. For example,
        /// 240 - (5 × 2 + 4) = 226.
        /// </summary>
        private int GetProgressTimeWidth(System.Drawing.Rectangle drawRect)
        {
            int totalLen = drawRect.Width - (this._progressTimeBarMarginX * 2 + 4);

            return totalLen;
        }
        /// <summary>
        /// Progress fill from the track origin with width TimeNow / TimeEnd of the track. For
        /// example, 50 / 100 of 226 gives 113 pixels. The width is 0 when TimeEnd is 0 or less.
        /// </summary>
        private System.Drawing.Rectangle GetProgressTimeRect(System.Drawing.Rectangle drawRect)
        {
            int len = 0;
            if (this.TimeEnd > 0)
            {
                int totalLen = GetProgressTimeWidth(drawRect);

                float playback = (float)TimeNow / (float)this.TimeEnd;
                len = (int)(totalLen * playback);
            }

            Rectangle fillRect = new Rectangle(this._progressTimeBarMarginX, this._timeBarMarginY + 4, len, this._progressTimeBarHight);

            return fillRect;

        }
        /// <summary>
        /// Full-length track used by the mouse code only for its Left, Right and Width when mapping
        /// x to seconds. Its y differs from the fill by one pixel and is not used for hit tests.
        /// </summary>
        private System.Drawing.Rectangle GetProgressTimeAllRect(System.Drawing.Rectangle drawRect)
        {
            int totalLen = GetProgressTimeWidth(drawRect);

            Rectangle fillRect = new Rectangle(this._progressTimeBarMarginX, this._timeBarMarginY + 5, totalLen, this._progressTimeBarHight);

            return fillRect;
        }
        #endregion OnPaint

        #region UpdateTimeNow
        /// <summary>
        /// Maps a pointer x to seconds as (x - track left) / (track width / TimeEnd), clamping to 0
        /// left of the track and TimeEnd right of it. For example, 113 pixels into a 226-pixel
        /// track with TimeEnd 100 gives 50. It writes the private timeNow, so the _pressedStatus
        /// guard of TimeNow does not apply.
        /// </summary>
        private void UpdateTimeNow(int mouseX, int mouseY, bool innerEnabled)
        {
            Rectangle progressAllRect = GetProgressTimeAllRect(this._drawTimeBarRect);
            if (innerEnabled)
            {
                // With innerEnabled (the press), a point outside the bar leaves the time
                // unchanged. Without it (drag and release), any x is accepted and clamped.
                if (this._drawTimeBarRect.Contains(mouseX, mouseY))
                {
                    if (progressAllRect.Right < mouseX)
                    {
                        timeNow = this.TimeEnd;
                    }
                    else if (progressAllRect.Left > mouseX)
                    {
                        timeNow = 0;
                    }
                    else
                    {
                        if (TimeEnd > 0)
                        {
                            float scaleDown = ((float)progressAllRect.Width / (float)TimeEnd);
                            float cursorPosision = mouseX - progressAllRect.X;
                            timeNow = (int)(cursorPosision / scaleDown);
                        }
                        else
                        {
                            timeNow = 0;
                        }
                    }
                }
            }
            else
            {
                if (progressAllRect.Left <= mouseX && progressAllRect.Right >= mouseX)
                {
                    if (TimeEnd > 0)
                    {
                        float scaleDown = ((float)progressAllRect.Width / (float)TimeEnd);
                        float cursorPosision = mouseX - progressAllRect.X;
                        timeNow = (int)(cursorPosision / scaleDown);
                    }
                    else
                    {
                        timeNow = 0;
                    }
                }
                else if (progressAllRect.Left > mouseX)
                {
                    timeNow = 0;
                }
                else if (progressAllRect.Right < mouseX)
                {
                    this.timeNow = this.TimeEnd;
                }
            }
        }
        /// <summary>
        /// Same x-to-seconds mapping as UpdateTimeNow, but written to TimeChangingClimax. With
        /// innerEnabled the point must be on the arrow. It returns true only when the value
        /// changed, so moves inside one second raise no event.
        /// </summary>
        private bool UpdateClimaxPoint(int mouseX, int mouseY, bool innerEnabled)
        {
            Rectangle progressAllRect = GetProgressTimeAllRect(this._drawTimeBarRect);
            int bakPos = this.TimeChangingClimax;
            if (innerEnabled)
            {
                if (this._drawClimaxPointArrowRect.Contains(mouseX, mouseY))
                {
                    if (progressAllRect.Right < mouseX)
                    {
                        this.TimeChangingClimax
                            = this.TimeEnd;
                    }
                    else if (progressAllRect.Left > mouseX)
                    {
                        this.TimeChangingClimax
                            = 0;
                    }
                    else
                    {
                        if (TimeEnd > 0)
                        {
                            float scaleDown = ((float)progressAllRect.Width / (float)TimeEnd);
                            float cursorPosision = mouseX - progressAllRect.X;
                            this.TimeChangingClimax
                                = (int)(cursorPosision / scaleDown);
                        }
                        else
                        {
                            this.TimeChangingClimax
                                = 0;
                        }
                    }
                }
            }
            else
            {
                if (progressAllRect.Left <= mouseX && progressAllRect.Right >= mouseX)
                {
                    if (TimeEnd > 0)
                    {
                        float scaleDown = ((float)progressAllRect.Width / (float)TimeEnd);
                        float cursorPosision = mouseX - progressAllRect.X;
                        this.TimeChangingClimax
                            = (int)(cursorPosision / scaleDown);
                    }
                    else
                    {
                        this.TimeChangingClimax
                            = 0;
                    }
                }
                else if (progressAllRect.Left > mouseX)
                {
                    this.TimeChangingClimax
                        = 0;
                }
                else if (progressAllRect.Right < mouseX)
                {
                    this.TimeChangingClimax
                        = this.TimeEnd;
                }
            }

            if (bakPos != this.TimeChangingClimax)
            {
                return true;
            }
            return false;

        }
        /// <summary>
        /// Resizes the climax length by the pointer's horizontal offset from the press point, on
        /// top of the length the committed segment shows. It returns true only when
        /// TimeChangingClimaxPalyback actually changes.
        /// </summary>
        private bool UpdateClimaxPlatbackTimePoint(int mouseX, int mouseY, bool innerEnabled)
        {
            // No recorded press point means no length drag is in progress.
            if (this._mouseDownPoint == System.Drawing.Point.Empty)
            {
                return false;
            }

            if (this.TimeEnd <= 0)
            {
                return false;
            }

            Rectangle progressAllRect = GetProgressTimeAllRect(this._drawTimeBarRect);

            //現在、どの(Down/Move)状態にあっても、カーソルが進捗バー領域内にある場合のみ値を変更する
            if (progressAllRect.Right >= mouseX && mouseX >= progressAllRect.Left)
            {
                int toSecondPosision = 0;
                float scaleDown = ((float)progressAllRect.Width / (float)TimeEnd);
                int newCursorPos = mouseX - this._mouseDownPoint.X;
                // Offsets smaller than half of SystemInformation.DragSize.Width are ignored, so a
                // click on the edge alone does not change the length.
                if (Math.Abs(newCursorPos) < SystemInformation.DragSize.Width / 2)
                {
                    return false;
                }

                // With more than one pixel per second, the offset is converted to seconds. For
                // example, at 2 px/s a +30-pixel drag adds 15 seconds to a 20-second base, giving
                // 35.
                if (scaleDown > 1)
                {
                    //1秒あたりのピクセル数が1より大きい場合は、移動量を秒に換算する
                    float scalePitch = (float)newCursorPos / scaleDown;
                    toSecondPosision = (int)scalePitch + GetNowDisplayingClimaxPlaybackTime(_drawClimaxTimeRect.Width);
                }
                else
                {
                    //スケールダウンがマイナスのものは、1秒位置をずらしても設定時間範囲にならない場合
                    //ただし、これだと文の長さによってはマウス移動幅を大きく取らないと再生時間の設定ができないので、
                    //2倍の値で設定。が、マウス移動幅をあげると、文が短い場合は最大再生時間まで到達しない可能性が出てくる
                    toSecondPosision = GetNowDisplayingClimaxPlaybackTime(_drawClimaxTimeRect.Width)
                                            + (int)((float)newCursorPos / 2);
                }

                // Clamps into [Minimum, Maximum], applying the maximum first, so the result is
                // Minimum when Minimum is larger than Maximum.
                toSecondPosision = Math.Min(toSecondPosision, this.MaximumIntroSkipPlaybackTime);
                toSecondPosision = Math.Max(toSecondPosision, this.MinimumIntroSkipPlaybackTime);

                if (this.TimeChangingClimaxPalyback != toSecondPosision)
                {
                    this.TimeChangingClimaxPalyback = toSecondPosision;
                    return true;
                }
            }

            return false;

        }

        #endregion UpdateTimeNow
        #region OnMouse系

        /// <summary>
        /// A left press counts only when no right or middle button is held. It is tested against
        /// the arrow first, then the climax edge handle, then the bar, and only the first match
        /// acts.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (e.Button.Equals(MouseButtons.Left) &&
                (Control.MouseButtons & (MouseButtons.Right | MouseButtons.Middle)) == 0)
            {
                if (this._drawClimaxPointArrowRect.Contains(e.X, e.Y))
                {
                    // A press on the arrow only arms the drag; nothing changes until the pointer
                    // moves.
                    if (this.AllowClimaxChange == true && this.TimeChangingClimax != -1)
                    {
                        this._climaxArrowPressed = true;
                        this._cimaxChangedAction = ClimaxTimeChangedAction.NoAction;
                    }
                }
                else if (ContainsClimaxPlaybackTimeArea(e.Location))
                {
                    if (this.AllowClimaxChange == true && this.TimeClimax != -1)
                    {
                        // Starts a length drag from the committed value. The MouseDown event's
                        // Cancel result is ignored here, so a handler cannot refuse the press.
                        this._mouseDownPoint = e.Location;
                        this._climaxPlaybackTimeChanging = true;
                        this._climaxPlaybackTimeAction = ClimaxTimeChangedAction.NoAction;
                        this.TimeChangingClimaxPalyback = this.TimeClimaxPalyback;
                        this.IsToolTipValid = true;
                        ClimaxPlaybackTimeChangedEvent(ClimaxTimeChangedAction.MouseDown);
                    }
                }
                // 領域内部のクリックか確認
                else if (this._drawTimeBarRect.Contains(e.X, e.Y))
                {
                    // Seeking is blocked while a climax is playing. Otherwise the time is saved
                    // for rollback and jumps at once to the pressed position.
                    if (ClimaxPlaying == false)
                    {
                        this._pressedStatus = true;

                        this._playTimeForRollback = this.timeNow;

                        UpdateTimeNow(e.X, e.Y, true);
                    }
                }
                Invalidate();
            }
            else if (e.Button.Equals(MouseButtons.Right)
                && (Control.MouseButtons & (MouseButtons.Left | MouseButtons.Middle)) == 0)
            {
                // A right press opens the menu for whichever climax handle is under the pointer,
                // with the same permission checks as a left press.
                if (this._drawClimaxPointArrowRect.Contains(e.X, e.Y))
                {
                    if (this.AllowClimaxChange == true && this.TimeChangingClimax != -1)
                    {
                        Point point = this.PointToScreen(e.Location);
                        this.ContextMenuClimax.Show(point);
                    }
                }
                else if (ContainsClimaxPlaybackTimeArea(e.Location))
                {
                    if (this.AllowClimaxChange == true && this.TimeClimax != -1)
                    {
                        // Drops the resize cursor before the edge handle's menu opens.
                        this.Cursor = Cursors.Default;

                        Point point = this.PointToScreen(e.Location);
                        this.ContextMenuIntroSkipTime.Show(point);
                    }
                }
            }

        }
        /// <summary>
        /// With the left button held, each move goes to exactly one target: the arrow drag, the
        /// length drag, hover tracking, or the seek. With no button, it drives the hover timer and
        /// the cursor shape.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.Button.Equals(MouseButtons.Left))
            {
                if (this._climaxArrowPressed == true)
                {
                    // innerEnabled false lets the arrow drag continue after the pointer leaves the
                    // arrow, clamped to the track.
                    if (this.UpdateClimaxPoint(e.X, e.Y, false))
                    {
                        Invalidate();
                        //一回移動した場合はEvent発生時にClimaxTimeChangedActionを変える
                        if (this._cimaxChangedAction == ClimaxTimeChangedAction.NoAction)
                        {
                            this._cimaxChangedAction = ClimaxTimeChangedAction.Start;
                        }
                        else
                        {
                            this._cimaxChangedAction = ClimaxTimeChangedAction.Changing;
                        }
                        // The Start and Changing events are only notifications; their Cancel
                        // results are ignored, and only End can cancel.
                        DragClimaxTimeChangedEvent(this._cimaxChangedAction);
                        this.IsToolTipValid = true;
                    }
                }
                else if (this._climaxPlaybackTimeChanging == true)
                {
                    if (this.UpdateClimaxPlatbackTimePoint(e.X, e.Y, false))
                    {
                        //一回移動した場合はEvent発生時にClimaxTimeChangedActionを変える
                        if (this._climaxPlaybackTimeAction == ClimaxTimeChangedAction.NoAction)
                        {
                            this._climaxPlaybackTimeAction = ClimaxTimeChangedAction.Start;
                        }
                        else
                        {
                            this._climaxPlaybackTimeAction = ClimaxTimeChangedAction.Changing;
                        }
                        ClimaxPlaybackTimeChangedEvent(this._climaxPlaybackTimeAction);
                        this.IsToolTipValid = true;
                    }
                }
                else if (this._pressedStatus == false)
                {
                    if (this._drawButtonRect.Contains(e.X, e.Y) == true)
                    {
                        this._hoverStatus = true;
                    }
                    else
                    {
                        this._hoverStatus = false;
                    }
                    this.IsToolTipValid = true;
                }
                else if (this._pressedStatus == true)
                {
                    // The time follows the pointer during a seek, but OnDragTimeBarChanged is
                    // raised only on release.
                    this.UpdateTimeNow(e.X, e.Y, false);
                }
                Invalidate();
            }
            else if (e.Button.Equals(MouseButtons.None))
            {
                if (this._climaxToolTipEnable == true)
                {
                    // Starts the hover wait only while the arrow is shown and the pointer is on
                    // it, recording the point the timer checks against.
                    if (this.TimeChangingClimax != -1 && this._drawClimaxPointArrowRect.Contains(e.Location))
                    {
                        this.timerHover.Start();
                        this._climaxHoverPoint = e.Location;
                    }
                }
                else
                {
                    // After a hover event the tooltip stays disabled until the pointer is moved
                    // off the arrow.
                    if (!this._drawClimaxPointArrowRect.Contains(e.Location))
                    {
                        this._climaxToolTipEnable = true;
                    }
                }

                this.IsToolTipValid = false;

                // Shows a horizontal resize cursor over the edge handle, and otherwise goes back
                // to the default cursor only when it differs.
                if (ContainsClimaxPlaybackTimeArea(e.Location))
                {
                    this.Cursor = Cursors.SizeWE;
                }
                else if (this.Cursor != Cursors.Default)
                {
                    this.Cursor = Cursors.Default;
                }
            }
        }
        /// <summary>
        /// A left release commits the active drag unless its End handler cancels. A right or middle
        /// release abandons the drag and restores the value it started from.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            //	左クリックでタイマーバーの移動をカウント
            if (e.Button.Equals(MouseButtons.Left) == true)
            {
                if (this._climaxArrowPressed == true)
                {
                    this._climaxArrowPressed = false;
                    this._cimaxChangedAction = ClimaxTimeChangedAction.NoAction;
                    // End reports the dragged TimeChangingClimax. If it is not cancelled,
                    // TimeClimax takes that value, which also copies it back into
                    // TimeChangingClimax. A cancel leaves TimeClimax as it was.
                    if (this.DragClimaxTimeChangedEvent(ClimaxTimeChangedAction.End) == false)
                    {
                        this.TimeClimax = this.TimeChangingClimax;
                        Invalidate();
                    }
                }
                else if (this._climaxPlaybackTimeChanging == true)
                {
                    // Drag state is cleared before End is raised, and the length is committed only
                    // when the handler does not cancel.
                    this._mouseDownPoint = System.Drawing.Point.Empty;
                    this._climaxPlaybackTimeChanging = false;
                    this._climaxPlaybackTimeAction = ClimaxTimeChangedAction.NoAction;
                    if (ClimaxPlaybackTimeChangedEvent(ClimaxTimeChangedAction.End) == false)
                    {
                        this.TimeClimaxPalyback = this.TimeChangingClimaxPalyback;
                    }
                }
                else if (this._pressedStatus == true)
                {
                    // _pressedStatus is cleared first so the final time can be applied and the
                    // handler can set TimeNow. Then OnDragTimeBarChanged reports the released
                    // position.
                    this._pressedStatus = false;
                    this.UpdateTimeNow(e.X, e.Y, false);
                    this.DragTimerBarChangedEvent();
                }

                // Cleared on every left release, even when no seek was in progress.
                this._pressedStatus = false;

                // Tells the hover listener the tooltip is gone after any left release.
                this.ClimaxArrowButtonHoveredEvent(false);

                Invalidate();

                base.OnMouseUp(e);
            }
            else if (e.Button.Equals(MouseButtons.Right) || e.Button.Equals(MouseButtons.Middle))
            {
                bool invalidate = true;
                if (this._climaxArrowPressed)
                {
                    this._climaxArrowPressed = false;
                    this._cimaxChangedAction = ClimaxTimeChangedAction.NoAction;
                    // Restores the changing start to the committed value before End is raised, so
                    // the handler sees the original position. The Cancel result is ignored here.
                    this.TimeChangingClimax = this.TimeClimax;
                    this.DragClimaxTimeChangedEvent(ClimaxTimeChangedAction.End);
                }
                else if (this._climaxPlaybackTimeChanging)
                {
                    this._mouseDownPoint = System.Drawing.Point.Empty;
                    this._climaxPlaybackTimeChanging = false;
                    this._climaxPlaybackTimeAction = ClimaxTimeChangedAction.NoAction;
                    // Restores the changing length to the committed value before End is raised;
                    // the Cancel result is ignored.
                    this.TimeChangingClimaxPalyback = this.TimeClimaxPalyback;
                    ClimaxPlaybackTimeChangedEvent(ClimaxTimeChangedAction.End);
                }
                else if (this._pressedStatus == true)
                {
                    this._pressedStatus = false;
                    // Puts back the time saved at press and raises OnDragTimeBarChanged with it,
                    // so listeners see the seek undone.
                    this.timeNow = this._playTimeForRollback;
                    this._playTimeForRollback = 0;
                    this.DragTimerBarChangedEvent();
                }
                else
                {
                    // Nothing was being dragged, so there is no repaint and no hover notification.
                    invalidate = false;
                }

                if (invalidate)
                {
                    this.ClimaxArrowButtonHoveredEvent(false);
                    Invalidate();
                }

                base.OnMouseUp(e);
            }
        }
        protected override void OnMouseLeave(EventArgs e)
        {
            // Clears the button hover and lets the hover wait start again on the next visit.
            this._hoverStatus = false;
            this._climaxToolTipEnable = true;
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Reports TimeNow after a seek release or rollback; it does nothing when no handler is
        /// attached.
        /// </summary>
        private void DragTimerBarChangedEvent()
        {
            if (OnDragTimeBarChanged != null)
            {
                DragTimeBarEventArgs ev = new DragTimeBarEventArgs(TimeNow);
                OnDragTimeBarChanged(this, ev);
            }

        }
        /// <summary>
        /// Reports TimeChangingClimax with the action and returns the handler's Cancel. It returns
        /// false when no handler is attached, so with no listener the drag commits.
        /// </summary>
        private bool DragClimaxTimeChangedEvent(ClimaxTimeChangedAction action)
        {
            bool cancel = false;
            if (OnChangedClimaxTime != null)
            {
                ChangedClimaxTimeEventArgs ev =
                    new ChangedClimaxTimeEventArgs(this.TimeChangingClimax, action);
                OnChangedClimaxTime(this, ev);
                cancel = ev.Cancel;
            }
            return cancel;
        }
        /// <summary>
        /// Updates IsToolTipValid and notifies only when a handler is attached; with no handler,
        /// nothing changes.
        /// </summary>
        private void ClimaxArrowButtonHoveredEvent(bool toolTipDisplayed)
        {
            if (OnClimaxArrowButtonHovered != null)
            {
                this.IsToolTipValid = toolTipDisplayed;
                ClimaxPositionGaugeHoverEventArgs ev =
                    new ClimaxPositionGaugeHoverEventArgs(toolTipDisplayed);
                OnClimaxArrowButtonHovered(this, ev);
            }

        }
        #endregion OnMouse系

        #region timerHover_Tick
        /// <summary>
        /// Compares the current pointer, converted to client coordinates, with the recorded hover
        /// point. On the second matching tick it stops the timer, blocks restarts, raises the hover
        /// event with true and clears the count and point.
        /// </summary>
        private void timerHover_Tick(object sender, EventArgs e)
        {
            if (this._climaxHoverPoint == this.PointToClient(
                                            new Point(Control.MousePosition.X, Control.MousePosition.Y)))
            {
                this._climaxHoverCount++;
                if (this._climaxHoverCount >= 2)
                {
                    this._climaxToolTipEnable = false;
                    this.timerHover.Stop();
                    this.ClimaxArrowButtonHoveredEvent(true);
                    this._climaxHoverCount = 0;
                    this._climaxHoverPoint = System.Drawing.Point.Empty;
                }
            }
        }

        #endregion timerHover_Tick

        #region サビ再生時間変更

        /// <summary>
        /// サビ再生時間の変更を通知します。キャンセルされた場合は true を返します。
        /// </summary>
        private bool ClimaxPlaybackTimeChangedEvent(ClimaxTimeChangedAction action)
        {
            // Only the value passed to the handler is clamped, applying the minimum before the
            // maximum. TimeChangingClimaxPalyback itself is left unchanged. Both bounds assume
            // MinimumIntroSkipPlaybackTime is no larger than MaximumIntroSkipPlaybackTime.
            bool cancel = false;
            if (OnChangedClimaxPlaybackTime != null)
            {
                int playbackTime = this.TimeChangingClimaxPalyback;
                playbackTime = Math.Max(playbackTime, this.MinimumIntroSkipPlaybackTime);
                playbackTime = Math.Min(playbackTime, this.MaximumIntroSkipPlaybackTime);
                ChangedClimaxPlaybackTimeEventArgs ev =
                    new ChangedClimaxPlaybackTimeEventArgs(playbackTime, action);
                OnChangedClimaxPlaybackTime(this, ev);
                cancel = ev.Cancel;
            }
            return cancel;
        }

        /// <summary>
        /// 指定位置がサビ再生時間表示領域の右端（変更用つまみ）にあるかどうか
        /// </summary>
        private bool ContainsClimaxPlaybackTimeArea(System.Drawing.Point location)
        {
            // Presses on the progress button never count as the edge handle.
            bool contains = false;
            if (this._drawButtonRect.Contains(location))
            {
                return false;
            }

            // The handle exists only when editing is allowed, a segment has been drawn, and the
            // committed length is at least the minimum.
            if (this.AllowClimaxChange && this._drawClimaxTimeRect != System.Drawing.Rectangle.Empty
                && this.MinimumIntroSkipPlaybackTime <= this.TimeClimaxPalyback)
            {
                // A 4-pixel strip centred on the segment's right edge. For example, a right edge
                // at 120 covers x from 118 to 121.
                Rectangle edgeRect = new Rectangle(this._drawClimaxTimeRect.Right - 2, this._drawClimaxTimeRect.Top, 4, this._drawClimaxTimeRect.Height);
                if (edgeRect.Contains(location))
                {
                    contains = true;
                }
            }
            return contains;
        }

        /// <summary>
        /// 表示幅から現在表示しているサビ再生時間を求めます。
        /// </summary>
        private int GetNowDisplayingClimaxPlaybackTime(int len)
        {
            // Converts a displayed width back to seconds at the current scale, capped at
            // TimeClimaxPalyback. For example, at 2 px/s a 20-second length is 40 pixels wide, and
            // a segment trimmed to 20 pixels gives floor(20 / 2) = 10 seconds.
            if (this.TimeEnd <= 0)
            {
                return 0;
            }

            int playbackTime = 0;
            Rectangle progressAllRect = GetProgressTimeAllRect(this._drawTimeBarRect);
            float scaleDown = ((float)progressAllRect.Width / (float)TimeEnd);
            int playbackWidth = (int)(this.TimeClimaxPalyback * scaleDown);
            if (len < playbackWidth)
            {
                playbackTime = (int)Math.Floor((double)(len / scaleDown));
            }
            else
            {
                playbackTime = this.TimeClimaxPalyback;
            }
            return playbackTime;
        }

        /// <summary>
        /// サビ再生時間から表示幅を求めます。最小値は1です。
        /// </summary>
        private int GetNowDisplayingClimaxPlaybackTimeWidth(int time)
        {
            // Seconds times pixels per second, never below 1. For example, 20 seconds at 2.26 px/s
            // gives (int)45.2 = 45. A time of 0 or less, or TimeEnd of 0 or less, gives 1.
            if (this.TimeEnd <= 0 || time <= 0)
            {
                return 1;
            }

            Rectangle progressAllRect = GetProgressTimeAllRect(this._drawTimeBarRect);
            float scaleDown = ((float)progressAllRect.Width / (float)TimeEnd);
            int width = (int)(scaleDown * time);
            if (width < 1)
            {
                width = 1;
            }
            return width;
        }

        #endregion サビ再生時間変更
        #endregion Method
        #endregion Override

        #region Properties

        #region プログレスタイムバー

        #region プログレスタイムバーイメージ
        /// <summary>プログレスタイムバー左側イメージの取得/設定をします。</summary>
        [Category("タイムバーイメージ"), Description("左側イメージを指定します。")]
        public System.Drawing.Image TimeBarLeftImage
        {
            get { return this._timeBarLeftImage; }
            // Each image setter repaints. The left image also sets the bar height, so changing it
            // moves every hit rectangle on the next paint.
            set { this._timeBarLeftImage = value; Invalidate(); }
        }
        /// <summary>プログレスタイムバー中央イメージの取得/設定をします。</summary>
        [Category("タイムバーイメージ"), Description("中央イメージを指定します。")]
        public System.Drawing.Image TimeBarMidImage
        {
            get { return _timeBarMidImage; }
            set { _timeBarMidImage = value; Invalidate(); }
        }
        /// <summary>プログレスタイムバー右側イメージの取得/設定をします。</summary>
        [Category("タイムバーイメージ"), Description("右側イメージを指定します。")]
        public System.Drawing.Image TimeBarRightImage
        {
            get { return this._timeBarRightImage; }
            set { this._timeBarRightImage = value; Invalidate(); }
        }
        /// <summary>
        ///		進行カラーを取得/設定します。
        /// </summary>
        [Category("タイムバーイメージ")]
        [Description("右側イメージを指定します。")]
        [DefaultValue(typeof(Color), "27, 91, 157")]
        public Color ProgressTimeBarColor
        {
            // The DefaultValue matches the field initializer, so the designer serializes the color
            // only when it differs from the default.
            get { return this._progressTimeBarColor; }
            set { this._progressTimeBarColor = value; Invalidate(); }
        }

        #endregion


        #region サビ位置矢印

        /// <summary> 
        /// サビ位置通常位置イメージの取得/設定をします。
        /// </summary> 
        [Category("サビ位置イメージ"), Description("サビ位置を示す通常矢印イメージを指定します。")]
        public System.Drawing.Image ClimaxPointImage
        {
            // A null image skips the half-opacity arrow at the committed position.
            get { return this._climaxPointImage; }
            set { this._climaxPointImage = value; Invalidate(); }
        }

        /// <summary> 
        /// サビ位置スライドスリットイメージの取得/設定をします。
        /// </summary> 
        [Category("サビ位置イメージ"), Description("設定されているサビ位置を示す変更中矢印イメージを指定します。")]
        public System.Drawing.Image ClimaxPointOrgPosImage
        {

            // When set, the arrow at the segment start becomes the drag and hover target.
            get { return this._climaxPointOrgImage; }
            set { this._climaxPointOrgImage = value; Invalidate(); }
        }
        #endregion サビ位置矢印

        #region プログレスボタン
        /// <summary> 
        /// プログレスボタンの通常画像の取得/設定をします。
        /// </summary> 
        [Category("プログレスボタンイメージ"), Description("通常イメージを指定します。")]
        public Image NormalProgressButtonImage
        {
            get { return this._progressButtonNormal; }
            set { this._progressButtonNormal = value; this.Invalidate(); }
        }
        /// <summary> 
        /// プログレスボタンのHover画像の取得/設定をします。  
        /// </summary> 
        [Category("プログレスボタンイメージ"), Description("Hoverイメージを指定します。")]
        public Image HoverProgressButtonImage
        {
            get { return this._progressButtonHover; }
            set { this._progressButtonHover = value; this.Invalidate(); }
        }

        /// <summary> 
        /// プログレスボタンの押下画像の取得/設定をします。  
        /// </summary> 
        [Category("プログレスボタンイメージ"), Description("押下イメージを指定します。")]
        public Image PressedProgressButtonImage
        {
            get { return this._progressButtonPressed; }
            set { this._progressButtonPressed = value; this.Invalidate(); }
        }

        /// <summary> 
        /// プログレスボタンの無効画像の取得/設定をします。  
        /// </summary> 
        [Category("プログレスボタンイメージ"), Description("無効(Inactive)イメージを指定します。")]
        public Image InactiveProgressButtonImage
        {
            get { return this._progressButtonInactive; }
            set { this._progressButtonInactive = value; this.Invalidate(); }
        }

        /// <summary> 
        /// サビ再生中の画像の取得/設定をします。
        /// </summary> 
        [Category("プログレスボタンイメージ"), Description("サビ再生中イメージを指定します。")]
        public Image ClimaxPlayingProgressButtonImage
        {
            get { return this._progressButtonClimax; }
            set { this._progressButtonClimax = value; this.Invalidate(); }
        }
        #endregion プログレスボタン

        #endregion

        #region サビ位置変更用フィールド

        /// <summary> 
        /// 終了時間の取得/設定をします。
        /// </summary> 
        [Category("時間情報"), Description("終了時間を指定します。")]
        public int TimeEnd
        {
            // The bar scale is TimeNow / TimeEnd of the track width, so a new TimeEnd changes
            // where every time is drawn.
            get { return this._timeEnd; }
            set
            {
                if (this._timeEnd < TimeNow)
                {
                    this._timeEnd = value;
                    if (_pressedStatus == false)
                    {
                        this.TimeNow = this._timeEnd;
                    }
                    else
                    {
                        Point point = this.PointToClient(Cursor.Position);
                        this.UpdateTimeNow(point.X, point.Y, false);
                    }
                }
                else if (this._timeEnd != value)
                {
                    this._timeEnd = value;
                    if (_pressedStatus == true)
                    {
                        // While a seek drag is active, a new TimeEnd re-maps the current pointer
                        // so the dragged time follows the new scale.
                        Point point = this.PointToClient(Cursor.Position);
                        this.UpdateTimeNow(point.X, point.Y, false);
                    }
                }
                else
                {
                    this._timeEnd = value;
                }
            }
        }
        /// <summary>
        ///		現在時間の取得/設定をします。
        /// </summary>
        [Category("時間情報"), Description("現在時間を指定します。")]
        public int TimeNow
        {
            get { return this._timeNow; }
            set
            {
                // Writes from outside are dropped during a seek drag so they do not move the
                // button away from the pointer; internal code writes timeNow instead.
                if (this._pressedStatus == false)
                {
                    this.timeNow = value;
                }
            }
        }
        /// <summary>
        /// UpdateTimeNowを使用する時のみ外からいじくれるようにする
        /// </summary>
        private int timeNow
        {
            get { return this._timeNow; }
            set
            {
                // Only the upper bound is enforced; values below 0 are stored as given.
                if (value > this.TimeEnd)
                {
                    this._timeNow = this.TimeEnd;
                }
                else
                {
                    this._timeNow = value;
                }

                Invalidate();
            }
        }
        /// <summary> 
        /// サビ位置時間の取得/設定をします。
        /// </summary> 
        [Category("時間情報"), Description("サビ開始時間を指定します。表示しない場合は、-1をセットします。")]
        public int TimeClimax
        {
            get { return this._timeClimax; }
            set
            {
                // Clamped to TimeEnd, while -1 passes through to hide the climax. Copying into
                // TimeChangingClimax drops any start position mid-drag.
                if (this._timeEnd < value)
                {
                    this._timeClimax = this._timeEnd;
                }
                else
                {
                    this._timeClimax = value;
                }
                this.TimeChangingClimax = this._timeClimax;
            }
        }

        /// <summary> 
        /// 指定したサビ変更開始時間の取得/設定をします。
        /// </summary> 
        [Category("時間情報"), Description("サビ開始時間を指定します。表示しない場合は、-1をセットします。")]
        public int TimeChangingClimax
        {
            get { return this._timeChangingClimax; }
            set
            {
                // Same TimeEnd clamp as TimeClimax, and the segment is repainted at the new start.
                if (this._timeEnd < value)
                {
                    this._timeChangingClimax = this._timeEnd;
                }
                else
                {
                    this._timeChangingClimax = value;
                }
                Invalidate();
            }
        }


        /// <summary> 
        /// サビ再生/終了ジャンプ中かどうかの取得/設定をします。
        /// </summary> 
        public bool ClimaxPlaying
        {
            get { return this._climaxPlaying; }
            // Repaints because the flag selects the button image.
            set { this._climaxPlaying = value; Invalidate(); }
        }

        /// <summary> 
        /// サビ開始時間が編集可能かどうかの取得/設定をします。
        /// </summary> 
        [Category("時間情報"), Description("サビ開始位置変更可能かどうかを指定する。")]
        public bool AllowClimaxChange
        {
            get { return this._allowClimaxChange; }
            // No repaint: the flag only gates the mouse handling.
            set { this._allowClimaxChange = value; }
        }
        #endregion サビ位置

        #region サビ再生時間
        /// <summary> 
        /// サビ再生時間の取得/設定をします。
        /// </summary> 
        [Category("時間情報"), Description("サビ再生時間を指定します。表示しない場合は、-1をセットします。")]
        public int TimeClimaxPalyback
        {
            get { return this._timeClimaxPlayback; }
            set
            {
                // Clamped to TimeEnd like the climax start. -1 stays below every drawn width and
                // is drawn as a one-pixel segment.
                if (this._timeEnd < value)
                {
                    this._timeClimaxPlayback = this._timeEnd;
                }
                else
                {
                    this._timeClimaxPlayback = value;
                }
                Invalidate();
            }
        }

        /// <summary>
        /// 変更中のサビ再生時間の取得/設定をします。
        /// </summary>
        [Category("時間情報"), Description("変更中のサビ再生時間を指定します。表示しない場合は、-1をセットします。")]
        public int TimeChangingClimaxPalyback
        {
            get { return this._timeChagineClimaxPlayback; }
            set
            {
                // Repaints so a length drag previews each change.
                if (this._timeEnd < value)
                {
                    this._timeChagineClimaxPlayback = this._timeEnd;
                }
                else
                {
                    this._timeChagineClimaxPlayback = value;
                }
                Invalidate();
            }
        }

        /// <summary>
        /// 最小再生時間
        /// </summary>
        public int MinimumIntroSkipPlaybackTime
        {
            // Stored without checking against each other or repainting. Callers keep Minimum at or
            // below Maximum.
            get { return this._minimumIntroSkipPlaybackTime; }
            set { this._minimumIntroSkipPlaybackTime = value; }
        }
        /// <summary>
        /// 最大再生時間
        /// </summary>
        public int MaximumIntroSkipPlaybackTime
        {
            get { return this._maximumIntroSkipPlaybackTime; }
            set { this._maximumIntroSkipPlaybackTime = value; }
        }

        #endregion サビ再生時間

        #region 時間描画

        /// <summary>
        /// Shows TimeNow as mm:ss to the right of the bar. For example, 125 seconds is drawn as
        /// 02:05.
        /// </summary>
        private void DrawTime(System.Drawing.Graphics g)
        {

            int min = TimeNow / 60;
            int sec = TimeNow % 60;

            Point stratPoint = new Point(_drawTimeBarRect.Width + _timeStartMargin + _marginX, _timeBarMarginY);

            stratPoint = Draw2Digit(g, stratPoint, min);
            stratPoint = DrawColon(g, stratPoint);
            Draw2Digit(g, stratPoint, sec);

        }

        /// <summary>
        /// Draws the tens digit, then the ones digit, advancing only by the width of images
        /// actually drawn. A minute count of 100 or more has a tens value above 9, which has no
        /// image, so only the ones digit is drawn.
        /// </summary>
        private Point Draw2Digit(System.Drawing.Graphics g, Point drawPoint, int time)
        {
            int onePlace = time % 10;
            int tensPlace = time / 10;
            int imageMargin = 0;

            Image image;
            image = GetNumberImage(tensPlace);
            if (image != null)
            {
                g.DrawImage(image, drawPoint.X, drawPoint.Y, image.Width, image.Height);
                imageMargin = image.Width + _digitMarginX;
            }
            image = GetNumberImage(onePlace);
            if (image != null)
            {
                drawPoint = new Point(drawPoint.X + imageMargin, drawPoint.Y);
                g.DrawImage(image, drawPoint.X, drawPoint.Y, image.Width, image.Height);
                imageMargin = image.Width + _digitMarginX;
            }

            Point nextPoint = new Point(drawPoint.X + imageMargin, drawPoint.Y);

            return nextPoint;

        }

        /// <summary>
        /// Advances by the colon width plus _digitMarginX; _separatorWidth only enters the width
        /// OnLayout reserves.
        /// </summary>
        private Point DrawColon(System.Drawing.Graphics g, Point drawPoint)
        {
            Image image = _colonImage;
            int imageMargin = 0;

            if (image != null)
            {
                g.DrawImage(image, drawPoint.X, drawPoint.Y, image.Width, image.Height);
                imageMargin = image.Width + _digitMarginX;
            }

            Point nextPoint = new Point(drawPoint.X + imageMargin, drawPoint.Y);

            return nextPoint;

        }

        /// <summary>
        /// Values outside 0 to 9, including the negative remainders of a negative TimeNow, return
        /// null and are skipped by the callers.
        /// </summary>
        private Image GetNumberImage(int number)
        {
            Image image = null;
            switch (number)
            {
                case 0:
                    image = this._zeroImage;
                    break;
                case 1:
                    image = this._oneImage;
                    break;
                case 2:
                    image = this._twoImgae;
                    break;
                case 3:
                    image = this._threeImage;
                    break;
                case 4:
                    image = this._fourImage;
                    break;
                case 5:
                    image = this._fiveImage;
                    break;
                case 6:
                    image = this._sixImage;
                    break;
                case 7:
                    image = this._sevenImage;
                    break;
                case 8:
                    image = this._eightImage;
                    break;
                case 9:
                    image = this._nineImage;
                    break;


            }

            return image;
        }
        #endregion 時間描画

        #region 数字メージ
        /// <summary>
        /// 数字0の画像の取得/設定をします
        /// </summary>
        [Category("数字メージ"), Description("数字0のイメージを指定します。")]
        public Image Number0Image
        {
            get { return this._zeroImage; }
            // Digit setters only repaint; cell sizes come from ColonImage alone.
            set { _zeroImage = value; Invalidate(); }
        }

        /// <summary>
        /// 数字1の画像の取得/設定をします
        /// </summary>
        [Category("数字メージ"), Description("数字1のイメージを指定します。")]
        public Image Number1Image
        {
            get { return this._oneImage; }
            set { _oneImage = value; Invalidate(); }
        }

        /// <summary>
        /// 数字2の画像の取得/設定をします
        /// </summary>
        [Category("数字メージ"), Description("数字2のイメージを指定します。")]
        public Image Number2Image
        {
            get { return this._twoImgae; }
            set { _twoImgae = value; Invalidate(); }
        }

        /// <summary>
        /// 数字3の画像の取得/設定をします
        /// </summary>
        [Category("数字メージ"), Description("数字3のイメージを指定します。")]
        public Image Number3Image
        {
            get { return this._threeImage; }
            set { _threeImage = value; Invalidate(); }
        }

        /// <summary>
        /// 数字4の画像の取得/設定をします
        /// </summary>
        [Category("数字メージ"), Description("数字4のイメージを指定します。")]
        public Image Number4Image
        {
            get { return this._fourImage; }
            set { _fourImage = value; Invalidate(); }
        }

        /// <summary>
        /// 数字5の画像の取得/設定をします
        /// </summary>
        [Category("数字メージ"), Description("数字5のイメージを指定します。")]
        public Image Number5Image
        {
            get { return this._fiveImage; }
            set { _fiveImage = value; Invalidate(); }
        }

        /// <summary>
        /// 数字6の画像の取得/設定をします
        /// </summary>
        [Category("数字メージ"), Description("数字6のイメージを指定します。")]
        public Image Number6Image
        {
            get { return this._sixImage; }
            set { _sixImage = value; Invalidate(); }
        }

        /// <summary>
        /// 数字7の画像の取得/設定をします
        /// </summary>
        [Category("数字メージ"), Description("数字7のイメージを指定します。")]
        public Image Number7Image
        {
            get { return this._sevenImage; }
            set { _sevenImage = value; Invalidate(); }
        }

        /// <summary>
        /// 数字8の画像の取得/設定をします
        /// </summary>
        [Category("数字メージ"), Description("数字8のイメージを指定します。")]
        public Image Number8Image
        {
            get { return this._eightImage; }
            set { _eightImage = value; Invalidate(); }
        }

        /// <summary>
        /// 数字9の画像の取得/設定をします
        /// </summary>
        [Category("数字メージ"), Description("数字9のイメージを指定します。")]
        public Image Number9Image
        {
            get { return this._nineImage; }
            set { _nineImage = value; Invalidate(); }
        }

        /// <summary>
        /// コロンの画像の取得/設定をします
        /// </summary>
        [Category("数字メージ"), Description("数字:のイメージを指定します。")]
        public Image ColonImage
        {
            get { return this._colonImage; }
            // The new size reaches _timeDisplayWidth at the next layout pass, not at this repaint.
            set { _colonImage = value; Invalidate(); }
        }
        #endregion 数字位置

        #region サビ位置/時間変更用コンテキストメニュー
        /// <summary> 
        /// サビコンテキストメニューの取得/設定をします。
        /// </summary> 
        [Category("サビ位置変更用コンテキストメニュー"), Description("サビ位置変更用コンテキストメニューの取得/設定をします。")]
        public System.Windows.Forms.ContextMenuStrip ContextMenuClimax
        {
            get { return this._contextMenuClimax; }
            // Stored only; shown by OnMouseDown on a right press over the arrow.
            set { this._contextMenuClimax = value; }
        }

        /// <summary> 
        /// 時間コンテキストメニューの取得/設定をします。
        /// </summary> 
        [Category("サビ再生時間変更用コンテキストメニュー"), Description("サビ再生時間変更用コンテキストメニューの取得/設定をします。")]
        public System.Windows.Forms.ContextMenuStrip ContextMenuIntroSkipTime
        {
            get { return this._contextMenuIntroSkipTime; }
            set { this._contextMenuIntroSkipTime = value; }
        }

        #endregion サビ位置/時間変更用コンテキストメニュー

        #region サビ位置、時間表示色
        /// <summary>
        /// Top stop of the vertical gradient on the climax segment.
        /// </summary>
        [Description("サビ再生時間グラデーションカラー開始色"), Category("サビ再生時間カラー")]
        public Color ClimaxTimeColorStart
        {
            get { return this._climaxTimeColorStart; }
            set { this._climaxTimeColorStart = value; Invalidate(); }
        }
        /// <summary>
        /// Middle stop, at half the segment height.
        /// </summary>
        [Description("サビ再生時間グラデーションカラー中間色"), Category("サビ再生時間カラー")]
        public Color ClimaxTimeColorMid
        {
            get { return this._climaxTimeColorMid; }
            set { this._climaxTimeColorMid = value; Invalidate(); }
        }
        /// <summary>
        /// Bottom stop of the gradient.
        /// </summary>
        [Description("サビ再生時間グラデーションカラー終了色"), Category("サビ再生時間カラー")]
        public Color ClimaxTimeColorEnd
        {
            get { return this._climaxTimeColorEnd; }
            set { this._climaxTimeColorEnd = value; Invalidate(); }
        }


        #endregion

        #region ツールチップ有効無効

        /// <summary>
        /// ツールチップを表示しているかどうか。表示中です、という以外に、
        /// 表示されていなければフォーカスを奪われてもよいと判断する
        /// </summary>
        public bool IsToolTipValid
        {
            // Plain storage with no repaint or event. The mouse handlers and
            // ClimaxArrowButtonHoveredEvent update it.
            get { return this._toolTipValid; }
            set { this._toolTipValid = value; }
        }

        #endregion ツールチップ有効無効

        #endregion Properties

        #region Delegate

        #region Handler
        /// <summary>
        /// Thumbがドラッグした時に呼び出されるイベント用デリゲート
        /// </summary>
        public delegate void DragTimeBarEventhandler(object sender, DragTimeBarEventArgs e);
        /// <summary>
        /// サビ位置Thumbがドラッグ開始／終了したときに呼び出されるイベント用デリゲート
        /// </summary>
        public delegate void ChangedClimaxTimeEventhandler(object sender, ChangedClimaxTimeEventArgs e);
        /// <summary>
        /// サビ位置ゲージマウスホバー時に呼び出されるイベント用デリゲート
        /// </summary>
        public delegate void ClimaxArrowButtonHoveredEventhandler(object sender, ClimaxPositionGaugeHoverEventArgs e);

        /// <summary>
        /// サビ再生時間の変更が開始/終了したときに呼び出されるイベント用デリゲート
        /// </summary>
        public delegate void ChangedClimaxPlaybackTimeEventhandler(object sender, ChangedClimaxPlaybackTimeEventArgs e);
        #endregion Handler

        #endregion Delegate
    }
}
