/*
 * Shows either an album name or an artist name beside a matching icon, and cycles between the two
 * with animation. A one-second timer counts up to TextChnageIntervalTimeSec and then starts a
 * vertical slide, driven by a 20 ms timer, that brings in the other name. At the third second the
 * same timer starts a 20 ms horizontal marquee if the current name is wider than the text area.
 * Each animation keeps a pixel counter that DrawDisplayText reads as its offset.
 * SetAlbumArtistName must be called first: it measures both names, resets every counter and starts
 * the cycle.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Zalnodor.Controls 
{
    public class IxdavoAlbumArtistLabel : System.Windows.Forms.Control
    {
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// One-second tick that counts toward the next automatic switch and starts the horizontal
        /// marquee at its third tick.
        /// </summary>
        private System.Windows.Forms.Timer timerTextChange;
        private System.Windows.Forms.Timer timerVerticalTextScroll;
        private System.Windows.Forms.Timer timerHorizonTextScroll;

        public IxdavoAlbumArtistLabel()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);

            // TextChage用タイマー初期設定
            this.timerTextChange.Interval = 1000;
            // InitializeComponent enables this timer, so it is stopped here and is started only by
            // SetAlbumArtistName once there is text to show.
            this.timerTextChange.Stop();
            // This replaces the 50 ms set in InitializeComponent. Each tick moves the text one
            // pixel, so a slide across a 26-pixel-high control takes 26 ticks.
            this.timerVerticalTextScroll.Interval = 20;
            this.timerHorizonTextScroll.Interval = 20;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timerTextChange = new System.Windows.Forms.Timer(this.components);
            this.timerVerticalTextScroll = new System.Windows.Forms.Timer(this.components);
            this.timerHorizonTextScroll = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // timerTextChange
            // 
            this.timerTextChange.Enabled = true;
            this.timerTextChange.Tick += new System.EventHandler(this.timerTextChange_Tick);
            // 
            // timerVerticalTextScroll
            // 
            this.timerVerticalTextScroll.Interval = 50;
            this.timerVerticalTextScroll.Tick += new System.EventHandler(this.timerVerticalTextScroll_Tick);
            // 
            // timerHorizonTextScroll
            // 
            this.timerHorizonTextScroll.Tick += new System.EventHandler(this.timerHorizonTextScroll_Tick);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Raised with the new display type each time ChangeDisplayText actually switches names,
        /// whether from a click or from a finished vertical slide.
        /// </summary>
        public event ArtistAlbumDisplayTextTypeChangedEventHandlerDelegate ArtistAlbumDisplayTextTypeChanged;

        // フィールド
        /// <summary>アイコンイメージ</summary>
        private Image _iconImageArtist = null;
        /// <summary>
        /// Drawn in the icon column while the album name is shown, in the same way the artist icon
        /// is drawn with the artist name.
        /// </summary>
        private Image _iconImageAlbum = null;
        /// <summary>アイコンイメージサイズ</summary>
        private Size _iconImageSize = new Size(27, 26);
        /// <summary>アイコンイメージを表示する領域のサイズ</summary>
        private Size _iconImageAreaSize = new Size(30, 26);
        /// <summary>表示文字列の表示マージン</summary>
        private int _textMargin = 20;
        /// <summary>現在の表示種別（アルバム名か、アーティスト名か）</summary>
        private ArtistAlbumDisplayTextType _displayType;
        /// <summary>アルバム名</summary>
        private string _albumName = "Album DisplayName";
        /// <summary>アーティスト名</summary>
        private string _artistName = "Artist DisplayName";
        /// <summary>アルバム名の描画幅</summary>
        private SizeF _albumNameTextSize;
        /// <summary>アーティスト名の描画幅</summary>
        private SizeF _artistNameTextSize;
        /// <summary>デフォルトスクロールインターバル時間(sec)</summary>
        private int _textChangeIntervalTimeSec = 10;
        /// <summary>左右スクロール中かどうか</summary>
        private bool _isHorizonScrolling = false;
        /// <summary>表示切り替え用タイマーのタイマーカウンター</summary>
        private int _textChangeTimerCounter;
        /// <summary>縦切り替えスクロール用タイマーのタイマーカウンター</summary>
        private int _textVerticalScrollTimerCounter = 0;
        /// <summary>横スクロール用タイマーのタイマーカウンター</summary>
        private int _textHorizonScrollTimerCounter = 0;

        /// <summary>
        /// アルバム名とアーティスト名を設定する
        /// アルバム名しかない場合は、即reset
        /// </summary>
        /// <param name="albumName"></param>
        /// <param name="artistName"></param>
        public void SetAlbumArtistName(string albumName, string artistName, ArtistAlbumDisplayTextType type)
        {
            // The setters strip CR and LF, so each name is measured and drawn as a single line.
            this.AlbumName = albumName;
            this.ArtistName = artistName;

            // The artist name takes priority. The album name is shown first only when the artist
            // name is null or empty.
            if (string.IsNullOrEmpty(this.ArtistName))
            {
                DisplayType = ArtistAlbumDisplayTextType.AlbumName;
            }
            else
            {
                // Artist名がある場合は、Artist名を表示させる
                DisplayType = ArtistAlbumDisplayTextType.ArtistName;
            }

            // 表示文字の設定とサイズ取得
            SetTextSize();

            // 表示
            Invalidate();

            // 自動表示切り替え中の切り替えは、停止
            ResetTextChangeTimer();

            // 自動表示切り替えの開始
            if (IsEnableScroll)
            {
                // ResetTextChangeTimer has zeroed the counter, so the first switch comes after
                // TextChnageIntervalTimeSec ticks (10 seconds by default), and the overflow check
                // runs at the third tick.
                this.timerTextChange.Start();
            }
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            if (this.Enabled)
            {
                // The colour is set before the base call, so handlers already see the new colour.
                // DrawIconImage greys the icons separately.
                ForeColor = Color.White;
            }
            else
            {
                ForeColor = Color.Gray;
            }

            base.OnEnabledChanged(e);
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            this.DrawDisplayText(pe.Graphics);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Cancels any slide or marquee and toggles the name at once. When there is text,
                // timerTextChange keeps running from a zero count, so the next automatic switch is
                // a full interval away.
                ResetTextChangeTimer();
                ChangeDisplayText();
                Invalidate();
            }

            base.OnMouseDown(e);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            // Overflow is checked again against the new width. If the text now overflows and is
            // not scrolling, the count goes back to 0 so the marquee starts three ticks later. If
            // the text now fits, a running marquee is stopped and its offset cleared.
            if (IsEnableHorizonScroll)
            {
                if (!IsHorizonScrolling)
                {
                    _textChangeTimerCounter = 0;
                }
            }
            else
            {
                if (IsHorizonScrolling)
                {
                    StopHorizonTextScroll(true);
                }
            }
            base.OnSizeChanged(e);
        }

        /// <summary>
        /// 表示切り替えタイマー、指定時間経過後に縦方向タイマーをスタートさせる
        /// また、左右スクロール用のタイマーをスタートさせ設定時間経過後に処理を中止する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timerTextChange_Tick(object sender, EventArgs e)
        {
            _textChangeTimerCounter++;

            // 縦方向スクロールタイマーチェック
            if (_textChangeTimerCounter >= TextChnageIntervalTimeSec)
            {
                _textChangeTimerCounter = 0;
                // Passing false keeps the marquee offset, so the name slides down from the
                // position where it stopped. The vertical tick clears the offset when the slide
                // ends.
                StopHorizonTextScroll(false);
                if (IsEnableVerticalScroll)
                {
                    // If the other name is empty, no slide starts and the same name simply stays
                    // in place.
                    StartVerticalTextScroll();
                }
                Invalidate();
                // Returning here means an interval of 3 or less never reaches the marquee check:
                // with an interval of 3, count 3 always lands in this branch.
                return;
            }

            // 左右方向スクロールチェック
            if (_textChangeTimerCounter == 3)
            {
                if (!IsHorizonScrolling)
                {
                    if (IsEnableHorizonScroll)
                    {
                        // 横方向スクロール開始
                        StartHorizonTextScroll();
                    }
                }
            }
        }

        private void timerVerticalTextScroll_Tick(object sender, EventArgs e)
        {
            _textVerticalScrollTimerCounter++;
            // The slide lasts as many ticks as the control is high. For example, a 26-pixel
            // control finishes on tick 26.
            if (_textVerticalScrollTimerCounter >= this.Height)
            {
                // StopVerticalTextScroll zeroes the offset before the toggle, so the next paint
                // draws the new name at rest.
                this.StopVerticalTextScroll();
                this.ChangeDisplayText();
                this.StopHorizonTextScroll(true);
            }

            // 表示
            Invalidate();
        }

        private void timerHorizonTextScroll_Tick(object sender, EventArgs e)
        {
            this._textHorizonScrollTimerCounter++;
            if (DisplayType == ArtistAlbumDisplayTextType.ArtistName)
            {
                // One marquee loop is the text width plus the 20-pixel gap. For example, a
                // 150-pixel name runs 170 ticks and is then reset to its start.
                if (_textHorizonScrollTimerCounter >= (this.ArtistNameTextSize.Width + this._textMargin))
                {
                    this.StopHorizonTextScroll(true);
                }
            }
            else
            {
                // アルバム名と分かりやすいように、Width
                if (_textHorizonScrollTimerCounter >= (this.AlbumNameTextSize.Width + this._textMargin))
                {
                    this.StopHorizonTextScroll(true);
                }
            }
            // 表示
            Invalidate();
        }

        private void DrawDisplayText(Graphics g)
        {
            // 背景色を先に塗りつぶす
            using (Brush backBrush = new SolidBrush(this.BackColor))
            {
                // The background is filled by hand because UserPaint and AllPaintingInWmPaint are
                // set.
                g.FillRectangle(backBrush, new Rectangle(0, 0, this.Width, this.Height));
            }

            // Text is clipped to the band between the 30-pixel icon column and 2 pixels short of
            // the right edge.
            g.Clip = new System.Drawing.Region(new Rectangle(this._iconImageAreaSize.Width, 0, this.Width - 2 - this._iconImageAreaSize.Width, this.Height));

            using (Brush brush = new SolidBrush(this.ForeColor))
            {
                if (DisplayType == ArtistAlbumDisplayTextType.ArtistName)
                {
                    // 文字列のY座標を計算(Centering)
                    float horizonLineY = (this._iconImageAreaSize.Height / 2) - (this.AlbumNameTextSize.Height / 2);

                    // アーティスト描画
                    g.DrawString(this.ArtistName, this.Font, brush, this._iconImageAreaSize.Width - this._textHorizonScrollTimerCounter, this._textVerticalScrollTimerCounter + horizonLineY);
                    // The incoming name is drawn one icon-area height higher. With lineY 5 it
                    // starts at y -21 and reaches 5 when the count hits 26, as the outgoing name
                    // reaches 31.
                    if (_textVerticalScrollTimerCounter > 0)
                    {
                        int drawYPoint = _textVerticalScrollTimerCounter - this._iconImageAreaSize.Height + (int)horizonLineY;
                        g.DrawString(this.AlbumName, this.Font, brush, this._iconImageAreaSize.Width, drawYPoint);
                    }

                    // 横方向スクロール中は、後続の文字列を描画する
                    if (_textHorizonScrollTimerCounter > 0)
                    {
                        SizeF size = this.ArtistNameTextSize;
                        // textOvr makes the trailing copy's x equal to 30 + width + 20 - offset.
                        // For a 150-pixel name, the copy reaches x 30 at offset 170, exactly when
                        // the tick resets the offset, so the loop looks continuous.
                        int textOvr = (int)(size.Width - this.DisplayTextAreaWidth + this._textMargin);
                        g.DrawString(this.ArtistName, this.Font, brush, this._iconImageAreaSize.Width + this.DisplayTextAreaWidth - (this._textHorizonScrollTimerCounter -textOvr), this._textVerticalScrollTimerCounter + horizonLineY);
                    }

                    // 左の黒塗りつぶし。アイコンがある領域は、塗りつぶさない
                    using (LinearGradientBrush backBrush = new LinearGradientBrush(new Rectangle(new Point(0, 0), this._iconImageAreaSize), this.BackColor, this.BackColor, LinearGradientMode.Horizontal))
                    {
                        // アイコン表示領域が隠れるようにグラデーションを設定
                        ColorBlend cBlend = new ColorBlend();
                        // Holds BackColor solid across the first 80% of the width, then fades it
                        // to fully transparent at the right end.
                        cBlend.Colors = new Color[] { this.BackColor, this.BackColor, Color.FromArgb(0, this.BackColor) };
                        cBlend.Positions = new float[] { 0, 0.8f, 1 };
                        backBrush.InterpolationColors = cBlend;

                        g.FillRectangle(backBrush, new Rectangle(0, 0, this._iconImageAreaSize.Width, this.Height));
                    }

                    // 右の黒塗りつぶし。左右で両方グラディエーションをかけたいがスペースがが足りない・・・
                    using (LinearGradientBrush backBrush2 = new LinearGradientBrush(new Rectangle(this.Width - 18, 0, 16, this.Height), Color.FromArgb(0, this.BackColor), this.BackColor, LinearGradientMode.Horizontal))
                    {
                        // A 16-pixel band from Width-18 to Width-2 fades from transparent to
                        // BackColor, so text cut off at the clip edge fades out.
                        g.FillRectangle(backBrush2, new Rectangle(this.Width - 18, 0, 16, this.Height));
                    }

                    // The clip is widened so the icons in the left column can be drawn.
                    g.Clip = new System.Drawing.Region(new Rectangle(0, 0, this.Width - 2, this.Height));

                    // アイコン描画
                    if (this._textVerticalScrollTimerCounter > 0 && this.IconImageAlbum != null)
                    {
                        // The incoming icon starts one full control height above and lands at y 0
                        // as the count reaches Height. The outgoing icon moves down by the same
                        // count.
                        DrawIconImage(g, this.IconImageAlbum, new Rectangle(new Point(0, -this.Height + this._textVerticalScrollTimerCounter), this._iconImageSize));
                    }

                    if (this.IconImageArtsit != null)
                    {
                        DrawIconImage(g, this.IconImageArtsit, new Rectangle(new Point(0, this._textVerticalScrollTimerCounter), this._iconImageSize));
                    }
                }
                else
                {
                    // 文字列のY座標を計算(Centering)
                    float horizonLineY = (this._iconImageAreaSize.Height / 2) - (this.ArtistNameTextSize.Height / 2);

                    // アルバム描画
                    g.DrawString(this.AlbumName, this.Font, brush, this._iconImageAreaSize.Width - this._textHorizonScrollTimerCounter, this._textVerticalScrollTimerCounter + horizonLineY);
                    if (_textVerticalScrollTimerCounter > 0)
                    {
                        int drawYPoint = _textVerticalScrollTimerCounter - this._iconImageAreaSize.Height + (int)horizonLineY;
                        g.DrawString(this.ArtistName, this.Font, brush, this._iconImageAreaSize.Width, drawYPoint);
                    }

                    // 横方向スクロール中は、後続の文字列を描画する
                    if (_textHorizonScrollTimerCounter > 0)
                    {
                        int textOvr = (int)(this.AlbumNameTextSize.Width - this.DisplayTextAreaWidth + this._textMargin);
                        g.DrawString(this.AlbumName, this.Font, brush, this._iconImageAreaSize.Width + this.DisplayTextAreaWidth - (this._textHorizonScrollTimerCounter - textOvr), this._textVerticalScrollTimerCounter + horizonLineY);
                    }

                    // 左の黒塗りつぶし。アイコンがある領域は、塗りつぶさない
                    using (LinearGradientBrush backBrush = new LinearGradientBrush(new Rectangle(new Point(0, 0), this._iconImageAreaSize), this.BackColor, this.BackColor, LinearGradientMode.Horizontal))
                    {
                        // アイコン表示領域が隠れるようにグラデーションを設定
                        ColorBlend cBlend = new ColorBlend();
                        cBlend.Colors = new Color[] { this.BackColor, this.BackColor, Color.FromArgb(0, this.BackColor) };
                        cBlend.Positions = new float[] { 0, 0.8f, 1 };
                        backBrush.InterpolationColors = cBlend;

                        g.FillRectangle(backBrush, new Rectangle(0, 0, this._iconImageAreaSize.Width, this.Height));
                    }

                    // 右の黒塗りつぶし。左右で両方グラディエーションをかけたいがスペースがが足りない・・・
                    using (LinearGradientBrush backBrush = new LinearGradientBrush(new Rectangle(this.Width - 18, 0, 16, this.Height), Color.FromArgb(0, this.BackColor), this.BackColor, LinearGradientMode.Horizontal))
                    {
                        g.FillRectangle(backBrush, new Rectangle(this.Width - 18, 0, 16, this.Height));
                    }

                    g.Clip = new System.Drawing.Region(new Rectangle(0, 0, this.Width - 2, this.Height));

                    // アイコン描画
                    if (this._textVerticalScrollTimerCounter > 0 && this.IconImageArtsit != null)
                    {
                        DrawIconImage(g, this.IconImageArtsit, new Rectangle(new Point(0, -this.Height + this._textVerticalScrollTimerCounter), this._iconImageSize));
                    }

                    if (this.IconImageAlbum != null)
                    {
                        DrawIconImage(g, this.IconImageAlbum, new Rectangle(new Point(0, this._textVerticalScrollTimerCounter), this._iconImageSize));
                    }
                }
            }
        }

        /// <summary>
        /// アイコンイメージの表示を行なう
        /// </summary>
        /// <param name="g"></param>
        /// <param name="drawImage"></param>
        private void DrawIconImage(Graphics g, Image drawImage, Rectangle drawRect)
        {
            if (this.Enabled)
            {
                // Scaled to drawRect, which is 27x26.
                g.DrawImage(drawImage, drawRect);
            }
            else
            {
                // DrawImageDisabled draws the image greyed at its own size from the rectangle's
                // top-left corner, without scaling it to drawRect.
                ControlPaint.DrawImageDisabled(g, drawImage, drawRect.Left, drawRect.Top, Color.White);
            }
        }

        /// <summary>
        /// 文字列の表示が可能なエリアのWidthをプロパティで公開する
        /// </summary>
        public int DisplayTextAreaWidth
        {
            // The control width minus the 30-pixel icon column. IsEnableHorizonScroll compares the
            // measured name widths against this value.
            get { return this.Width - this._iconImageAreaSize.Width; }
        }

        public Image IconImageArtsit
        {
            get { return _iconImageArtist; }
            set { _iconImageArtist = value; }
        }

        public Image IconImageAlbum
        {
            get { return _iconImageAlbum; }
            set { _iconImageAlbum = value; }
        }

        public string AlbumName
        {
            get { return _albumName; }
            set
            {
                // A null or empty value is stored unchanged.
                _albumName = TrimCRLFCode(value);
            }
        }

        public string ArtistName
        {
            get { return _artistName; }
            set
            {
                _artistName = TrimCRLFCode(value);
            }
        }

        private ArtistAlbumDisplayTextType DisplayType
        {
            get { return _displayType; }
            set {_displayType = value;}
        }

        public int TextChnageIntervalTimeSec
        {
            get { return _textChangeIntervalTimeSec; }
            set {_textChangeIntervalTimeSec = value;}
        }

        //--------------------------------------------------
        /// <summary>
        /// 表示文字列を変更時、外部にプロパティ参照させるイベントをあげる
        /// </summary>
        private void DisplayTextChangedEvent()
        {
            // Raised only when there is a subscriber. The args carry the type after the switch.
            if (ArtistAlbumDisplayTextTypeChanged != null)
            {
                ArtistAlbumDisplayTextTypeChangedEventArgs args = new ArtistAlbumDisplayTextTypeChangedEventArgs(this.DisplayType);
                ArtistAlbumDisplayTextTypeChanged(args);
            }
        }

       /// <summary>
        /// いまの現在の表示の逆の表示種別に設定する
        /// </summary>
        private void ChangeDisplayText()
        {
            // Toggles only when the other name is non-empty. For example, if the artist name is
            // shown and the album name is empty, nothing changes and no event is raised.
            bool isChanged = false;
            if (this.DisplayType == ArtistAlbumDisplayTextType.ArtistName)
            {
                if (!string.IsNullOrEmpty(this.AlbumName))
                {
                    DisplayType = ArtistAlbumDisplayTextType.AlbumName;
                    isChanged = true;
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(this.ArtistName))
                {
                    DisplayType = ArtistAlbumDisplayTextType.ArtistName;
                    isChanged = true;
                }
            }

            if (isChanged)
            {
                // 表示切り替え処理イベントを呼び出す
                this.DisplayTextChangedEvent();
            }
        }

        /// <summary>
        /// 文字列X,Yのサイズを取得.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private System.Drawing.SizeF GetStringSize(string text)
        {
            System.Drawing.SizeF tmpSize = System.Drawing.SizeF.Empty;

            // Measuring "@" in place of an empty name still yields the font's line height, which
            // the vertical centring uses.
            if (string.IsNullOrEmpty(text))
            {
                text = "@";
            }

            // Reading Handle creates the window handle if it does not exist yet, so measuring
            // works before the control is shown.
            using (System.Drawing.Graphics grp = System.Drawing.Graphics.FromHwnd(this.Handle))
            {
                tmpSize = grp.MeasureString(text, this.Font);
            }

            return tmpSize;
        }

        /// <summary>
        /// アルバム、アーティスト文字列のサイズを取得、保持する
        /// </summary>
        private void SetTextSize()
        {
            // The sizes are cached and recomputed only here. Setting the names through their
            // properties or changing Font leaves them unchanged until SetAlbumArtistName runs
            // again.
            this.AlbumNameTextSize = GetStringSize(this.AlbumName);
            this.ArtistNameTextSize = GetStringSize(this.ArtistName);
        }

        public SizeF AlbumNameTextSize
        {
            get { return _albumNameTextSize; }
            set { _albumNameTextSize = value; }
        }

        public SizeF ArtistNameTextSize
        {
            get { return _artistNameTextSize; }
            set { _artistNameTextSize = value; }
        }

        public bool IsHorizonScrolling
        {
            get { return _isHorizonScrolling; }
            set { _isHorizonScrolling = value; }
        }

        private void ResetTextChangeTimer()
        {
            // 縦スクロール、横スクロール、タイマーストップ、カウンタクリア
            StopVerticalTextScroll();
            StopHorizonTextScroll(true);

            // While there is text, the one-second timer keeps running and only its count is
            // cleared.
            if (!IsEnableScroll)
            {
                // 表示文字列が置き換わる可能性があるので。
                timerTextChange.Stop();
            }

            _textChangeTimerCounter = 0;
        }

        /// <summary>
        /// 縦方向スクロールの開始
        /// </summary>
        private void StartVerticalTextScroll()
        {
            // Starting from 0 puts the incoming name and icon above the visible area.
            _textVerticalScrollTimerCounter = 0;
            timerVerticalTextScroll.Start();
        }

        /// <summary>
        /// 縦方向スクロールの停止
        /// </summary>
        private void StopVerticalTextScroll()
        {
            timerVerticalTextScroll.Stop();
            _textVerticalScrollTimerCounter = 0;
        }

        /// <summary>
        /// 横方向スクロール開始
        /// </summary>
        private void StartHorizonTextScroll()
        {
            _textHorizonScrollTimerCounter = 0;
            IsHorizonScrolling = true;
            timerHorizonTextScroll.Start();
        }

        /// <summary>
        /// 横方向スクロール停止
        /// </summary>
        /// <param name="clearCounterValue">横方向スクロールのカウンタをクリアするかどうか</param>
        private void StopHorizonTextScroll(bool clearCounterValue)
        {
            // With clearCounterValue false, the marquee freezes where it is instead of jumping
            // back to its start.
            IsHorizonScrolling = false;
            timerHorizonTextScroll.Stop();
            if (clearCounterValue)
            {
                _textHorizonScrollTimerCounter = 0;
            }
        }

        /// <summary>
        /// 現在表示しようとしている文字列の長さが、表示領域を超えているかどうか
        /// </summary>
        private bool IsEnableHorizonScroll
        {
            get
            {
                // 現在表示文字列が、表示エリアからはみ出ていないかチェック（表示文字列を判定する）
                if (ArtistAlbumDisplayTextType.AlbumName == this.DisplayType)
                {
                    // The comparison is strict, so a name exactly as wide as the area does not
                    // scroll.
                    if (this.DisplayTextAreaWidth < this.AlbumNameTextSize.Width)
                    {
                        return true;
                    }
                }
                else
                {
                    if (this.DisplayTextAreaWidth < this.ArtistNameTextSize.Width)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// 縦方向スクロールを有効にするかどうか
        /// 有効条件は、次の表示文字列、（アルバム名、アーティスト名）がある場合
        /// </summary>
        private bool IsEnableVerticalScroll
        {
            get
            {
                // This checks the name that is not currently displayed, because that is the one a
                // slide would bring in.
                if (DisplayType == ArtistAlbumDisplayTextType.ArtistName)
                {
                    if (!string.IsNullOrEmpty(this.AlbumName))
                    {
                        return true;
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(this.ArtistName))
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// アルバム名もしくはアーティスト名から、何か表示するものがあるかどうか
        /// </summary>
        private bool IsEnableScroll
        {
            get
            {
                // A null name and an empty name both count as nothing to show.
                if (!string.IsNullOrEmpty(this.AlbumName) || !string.IsNullOrEmpty(this.ArtistName))
                {
                    return true;
                }

                return false;
            }
        }

        private string TrimCRLFCode(string orgText)
        {
            if (!string.IsNullOrEmpty(orgText))
            {
                // Both characters are removed without inserting a space, so "A\r\nB" becomes "AB".
                return orgText.Replace("\r", "").Replace("\n", "");
            }

            return orgText;
        }
    }
}
