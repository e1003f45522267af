/*
 * Draws a horizontal volume slider from a bar image and a knob image, and turns left-button
 * presses, drags and wheel turns into an integer volume between a minimum and a maximum.
 * Initialize reads the images, the control size and the bar and icon properties to build the knob
 * size, a vertical offset shared by bar and knob, the bar rectangle, the pixels-per-unit step and
 * two speaker hit areas. The mouse handlers and the paint code all use that geometry. A value
 * change recomputes the knob rectangle and goes through VoumeChangedEvent, which clears mute
 * before raising OnVolumeChanged. Mute only chooses which bar image is painted, and its setter
 * raises MuteChanged when the flag flips.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Zalnodor.Controls
{
    public class IxdavoVolume: Control
    {
        #region イベント
        /// <summary>
        /// Handlers receive the new volume, and by the time it is raised mute has already been
        /// cleared.
        /// </summary>
        public delegate void VolumeChangedEventHandler(object sender, Zalnodor.Controls.VolumeChangedEvent volumeChanged);
        public event VolumeChangedEventHandler OnVolumeChanged;

        public delegate void VolumeMuteChangedEventhandler(object sender, VolumeMuteEventArgs e);
        /// <summary>
        /// Raised from the VolumeMute setter, and only when the flag actually changes.
        /// </summary>
        public event VolumeMuteChangedEventhandler MuteChanged;
        #endregion
        #region 定数定義

        private int _volumeMinValue = 0;  // 最小ボリューム値
        private int _volumeMaxValue = 100;  // 最大ボリューム値
        /// <summary>
        /// The public setter clamps this into the min–max range, but the mouse-press code writes
        /// the field directly.
        /// </summary>
        private int _volumeNowValue = 20;  // 現在ボリューム値
        
        /// <summary>
        /// Used both to hit-test presses and to map X to a value. Initialize rebuilds it from
        /// VolumeBarStartX, VolumeBarEndX and _marginY with a fixed height of 10.
        /// </summary>
        private Rectangle _voluemRect = new Rectangle(12, 0, 100, 10); // ボリュームバー矩形
        /// <summary>
        /// Where the knob is painted and hit-tested for hover and press. UpdateVolumeKnobRectangle
        /// rebuilds it after value changes.
        /// </summary>
        private Rectangle _volumeKnobPosRect = Rectangle.Empty;  // ボリュームボタン位置
        private Size _volumeKnobSize = Size.Empty; // ボリュームボタンサイズ

        /// <summary>
        /// Pixels per volume unit, found as bar width divided by range. The constructor default
        /// gives 100 / 100 = 1. After Initialize with the default 7 and 117 it is 110 / 100 = 1.1.
        /// </summary>
        private float _volumeStepWidth = 1;
        private bool _voumeMute = false; // ミュートステータス

        /// <summary>
        /// These stay empty until Initialize runs, and an empty rectangle contains no point, so
        /// before that every press falls through to the bar branch.
        /// </summary>
        private Rectangle _minSpeakerIconRect = Rectangle.Empty;// 最小ボリュームボタン矩形
        private Rectangle _maxSpeakerIconRect = Rectangle.Empty;// 最大ボリュームボタン矩形

        /// <summary>
        /// Only Initialize reads these, so changing them takes effect the next time Initialize is
        /// called.
        /// </summary>
        private int _volumeBarStartX = 7; // ボリュームバー開始物理位置
        private int _volumeBarEndX = 117;  // ボリュームバー終了物理位置

        /// <summary>
        /// Pressed outranks hover when the knob image is chosen. A left press that lands on the
        /// knob sets it, and a left release or leaving the control clears it.
        /// </summary>
        private bool _pressedStatus = false; // ボリュームボタンはクリックステータス
        private bool _hoverStatus = false;  // ボリュームボタンはホバーステータス

        /// <summary>
        /// Shared vertical offset for the bar image, the bar rectangle and the knob. It keeps its
        /// old value, 0 at first, when the control is not taller than the knob.
        /// </summary>
        private int _marginY = 0;  // ボリュームボタン、ボリュームバーのY座標

        private int _leftSpeakerIconWidth = 6; // 左のスピカーボタン幅
        private int _rightSpeakerIconWidth = 15; // 最大ボリュームボタン幅

        #endregion
        #region ローカル変数
        private Image _volumeBarImage = null; // ボリュームバーイメージ
        private Image _volumeBarMuteImage = null;  // ボリュームバーミュート時イメージ
        private Image _normalVolumeKnobImage = null;
        private Image _pressedVolumeKnobImage = null;
        private Image _hoverVolumeKnobImage = null;
        private Image _inactiveVolumeKnobImage = null;

        private string _volumeControlToolTipText = null; // コントロールのツールチップ用テキスト

        #endregion


        // Required designer variable.
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// コンストラクター
        /// </summary>
        public IxdavoVolume()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.EnableNotifyMessage, true);
            // With these styles OnPaint draws everything into an off-screen buffer, which is why
            // each state change below ends with Invalidate.
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);

            // ボリューム値ごとのピクセル値を取得する
            _volumeStepWidth = (float)_voluemRect.Width / (float)(_volumeMaxValue - _volumeMinValue);
        }
        
        #region Component Designer generated code

        /// <summary>
        /// Builds the geometry from the current properties. Nothing else recomputes the step width
        /// or the speaker areas, so rerun it after changing images, size or range.
        /// </summary>
        public void Initialize()
        {
            if (_normalVolumeKnobImage != null)
            {
                _volumeKnobSize = _normalVolumeKnobImage.Size;
            }
            else   // グラフィックリソースが設定されていない場合はデフォルトサイズで表示
            {   // ボリュームボタンのデフォルトサイズ　（仮設定値）
                // Fallback knob size used when no normal knob image is assigned.
                _volumeKnobSize = new Size(16, 16);
            }
            // ボリュームボタンY座標の算出
            if (this.Height > _volumeKnobSize.Height)
            {
                // Centres the knob vertically, using right shifts as halving. A height of 30 and a
                // knob of 16 give 15 - 8 = 7.
                _marginY = (this.Height >> 1) - (_volumeKnobSize.Height >> 1);
            }

            _voluemRect = new Rectangle(VolumeBarStartX, _marginY, VolumeBarEndX - VolumeBarStartX, 10);

            // Recomputed here because the bar width may have changed from the constructor default.
            _volumeStepWidth = (float)_voluemRect.Width / (float)(_volumeMaxValue - _volumeMinValue);

            //　ボリュームボタンの矩形更新
            UpdateVolumeKnobRectangle();

            // The left area starts at x 0 and is LeftSpeakerIconWidth wide. The right area starts
            // RightSpeakerIconWidth from the right edge, at x 119 for the default 134-wide
            // control. Both use the full height.
            _minSpeakerIconRect = new Rectangle(0, 0, LeftSpeakerIconWidth, Height);
            _maxSpeakerIconRect = new Rectangle(Width - RightSpeakerIconWidth, 0, Width - RightSpeakerIconWidth, Height);

        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            //ボリュームバー描画
            DrawVolumeBar(pe.Graphics);
            //ボリュームボタン描画
            DrawVolumeKnob(pe.Graphics);
        }

        //ボリュームバー描画
        private void DrawVolumeBar(Graphics g)
        {
            // The bar is drawn only when both the normal and the mute image are set. It is drawn
            // at x 0 at the image's own size, not fitted to the bar rectangle.
            if (VolumeBarImage != null && VolumeBarMuteImage != null)
            {
                if (VolumeMute)
                {
                    Rectangle rect1 = new Rectangle(0, _marginY, VolumeBarMuteImage.Width, VolumeBarMuteImage.Height);
                    g.DrawImage(VolumeBarMuteImage, rect1);
                }
                else
                {
                    Rectangle rect2 = new Rectangle(0, _marginY, VolumeBarImage.Width, VolumeBarImage.Height);
                    g.DrawImage(VolumeBarImage, rect2);
                }

            }
        }

        //ボリュームボタン描画
        private void DrawVolumeKnob(Graphics g)
        {
            // States are tried in the order pressed, hover, disabled, normal. If the chosen state
            // has no image, nothing is drawn; there is no fallback to the normal image.
            Image knobImage = null;

            // ボタンステータスによって、ボタンイメージを取得する
            if (_pressedStatus)
            {
                if(_pressedVolumeKnobImage != null )
                {
                    knobImage = _pressedVolumeKnobImage;
                }
            }
            else if (_hoverStatus)
            {
                if(_hoverVolumeKnobImage != null )
                {
                    knobImage = _hoverVolumeKnobImage;
                }
            }
            else if (Enabled.Equals(false))
            {
                if(_inactiveVolumeKnobImage != null )
                {
                    knobImage = _inactiveVolumeKnobImage;
                }
            }
            else
            {
                if(_normalVolumeKnobImage != null )
                {
                    knobImage = _normalVolumeKnobImage;
                }
            }

            // ボタンイメージを描画する
           if (knobImage != null)
            {
                // This DrawImage overload scales the image into the knob rectangle.
                g.DrawImage(knobImage, _volumeKnobPosRect);
            }
        }
        #endregion

        [Category("ボリュームメージ")]
        [Description("ボリュームバーイメージを指定します。")]
        public Image VolumeBarImage
        {
            get { return _volumeBarImage; }
            set
            {
                _volumeBarImage = value;
                Invalidate();
            }
        }

        [Category("ボリュームメージ")]
        [Description("ボリュームバーのミュート時イメージを指定します。")]
        public Image VolumeBarMuteImage
        {
            get { return _volumeBarMuteImage; }
            set
            {
                _volumeBarMuteImage = value;
                Invalidate();
            }
        }

        [Category("ボリュームメージ")]
        [Description("通常ボリュームボタンイメージを指定します。")]
        public Image NormalVolumeKnobImage
        {
            get { return _normalVolumeKnobImage; }
            // Initialize takes the knob size from this image, so assign it before calling
            // Initialize.
            set
            {
                _normalVolumeKnobImage = value;
                Invalidate();
            }
        }


        [Category("ボリュームメージ")]
        [Description("押下ボリュームボタンイメージを指定します。")]
        public Image PressedVolumeKnobImage
        {
            get { return _pressedVolumeKnobImage; }
            set
            {
                _pressedVolumeKnobImage = value;
                Invalidate();
            }
        }

        [Category("ボリュームメージ")]
        [Description("Hoverボリュームボタンイメージを指定します。")]
        public Image HoverVolumeKnobImage
        {
            get
            {
                return _hoverVolumeKnobImage;
            }
            set
            {
                _hoverVolumeKnobImage = value;
                Invalidate();
            }
        }

        [Category("ボリュームメージ")]
        [Description("Inactiveボリュームボタンイメージを指定します。")]
        public Image InactiveVolumeKnobImage
        {
            get
            {
                return _inactiveVolumeKnobImage;
            }
            set
            {
                _inactiveVolumeKnobImage = value;
                Invalidate();
            }
        }

        [Category("ボリューム値")]
        [Description("最大ボリューム値を指定します。")]
        public int MaxVolumeValue
        {
            get
            {
                return _volumeMaxValue;
            }
            set
            {
                // Keeps the maximum from going below the minimum. The current value and the step
                // width are left as they are.
                if (value < MinVolumeValue)
                {
                    _volumeMaxValue = MinVolumeValue;
                }
                else
                {
                    _volumeMaxValue = value;
                }
                Invalidate();
            }
        }

        [Category("ボリューム値")]
        [Description("最小ボリューム値を指定します。")]
        public int MinVolumeValue
        {
            get
            {
                return _volumeMinValue;
            }
            set
            {
                if (value > MaxVolumeValue)
                {
                    _volumeMinValue = MaxVolumeValue;
                }
                else
                {
                    _volumeMinValue = value;
                }
                Invalidate();
            }
        }

        [Category("ボリューム値")]
        [Description("設定ボリューム値を指定します。")]
        public int NowVolumeValue
        {
            get
            {
                return _volumeNowValue;
            }
            set
            {
                // The old value is kept so the event fires only when the clamped result differs.
                // For example, setting 150 while already at a maximum of 100 raises nothing.
                int _Temp = _volumeNowValue;

                if (value > MaxVolumeValue)
                {
                    _volumeNowValue = MaxVolumeValue;
                }
                else if (value < MinVolumeValue)
                {
                    _volumeNowValue = MinVolumeValue;
                }
                else
                {
                    _volumeNowValue = value;
                }

                //ボリュームボタン矩形情報を更新する
                UpdateVolumeKnobRectangle();

                if (!_Temp.Equals(_volumeNowValue))
                {
                    // The change event also clears mute, so any real change through this setter
                    // unmutes.
                    VoumeChangedEvent(_volumeNowValue);
                }

                Invalidate();
            }
        }

        [Category("ToolTip")]
        [Description("コントロールのツールチップ用テキストを指定します。")]
        public string VolumeControlToolTipText
        {
            get
            {
                return _volumeControlToolTipText;
            }
            set
            {
                _volumeControlToolTipText = value;
            }
        }

        [Category("ボリューム値")]
        [Description("ボリュームミュートを指定します。")]
        public bool VolumeMute
        {
            get
            {
                return _voumeMute;
            }
            set
            {
                bool _Temp = _voumeMute;
                _voumeMute = value;

                // The repaint below runs even without a flip, so the bar image always matches the
                // flag.
                if (_Temp != _voumeMute)
                {
                    MuteChangedEvent(_voumeMute);
                }

                Invalidate();
            }
        }

        [Category("ボリュームバー")]
        [Description("ボリュームバー開始位置")]
        public int VolumeBarStartX
        {
            get
            {
                return _volumeBarStartX;
            }
            set
            {
                _volumeBarStartX = value;
            }
        }
        [Category("ボリュームバー")]
        [Description("ボリュームバー終了位置")]
        public int VolumeBarEndX
        {
            get
            {
                return _volumeBarEndX;
            }
            set
            {
                _volumeBarEndX = value;
            }
        }

        public int LeftSpeakerIconWidth
        {
            get { return _leftSpeakerIconWidth; }
            set { _leftSpeakerIconWidth = value; }
        }

        public int RightSpeakerIconWidth
        {
            get { return _rightSpeakerIconWidth; }
            set { _rightSpeakerIconWidth = value; }
        }

        // ・MouseDownの場合には、MouseDown座標を初期値として使用する

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // Only the left button acts. The speaker areas are tested before the bar, so they win
            // wherever they overlap it.
            if (e.Button.Equals(MouseButtons.Left))
            {
                if (_minSpeakerIconRect.Contains(e.X, e.Y))
                {
                    //最小ボリュームボタンを押下
                    _volumeNowValue = MinVolumeValue;

                    // The field is set directly, so the event below fires even when the value is
                    // already at the minimum, and it unmutes as well.
                    UpdateVolumeKnobRectangle();

                    VoumeChangedEvent(_volumeNowValue);
                }
                else if (_maxSpeakerIconRect.Contains(e.X, e.Y))
                {
                    //最大ボリュームボタンを押下
                    if (!VolumeMute)
                    {
                        _volumeNowValue = _volumeMaxValue;

                        UpdateVolumeKnobRectangle();
                    }

                    // This fires for every press here. When muted, the value stays the same and
                    // the only effect is clearing mute through VoumeChangedEvent.
                    VoumeChangedEvent(_volumeNowValue);
                }
                else
                {
                    //ボリュームボタンを押下
                    UpdateVolumeValue(e.X, e.Y, true);

                    // In press mode, X maps to a value only inside the bar rectangle, including
                    // its height. Presses left or right of it snap to the minimum or maximum, and
                    // presses above or below it change nothing.
                    UpdateVolumeKnobRectangle();

                    // This is tested after the knob has moved to the new value, so a press on the
                    // bar can land on the knob and start a drag.
                    if (_volumeKnobPosRect.Contains(e.X, e.Y))
                    {
                        _pressedStatus = true;
                    }
                }

                Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            if (e.Button.Equals(MouseButtons.Left))
            {
                _pressedStatus = false;

                Invalidate();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // カーソルがボタン上にあるか？
            if (_volumeKnobPosRect.Contains(e.X, e.Y))
            {   // ボタンはクリックされるか検査
                // While dragging, hover is not set, so the pressed image stays on the knob.
                if (!_pressedStatus)
                {
                    _hoverStatus = true;
                }
            }
            else
            {
                _hoverStatus = false;
            }

            if (_pressedStatus)
            {
                // Drag mode ignores Y, so the value keeps following X after the cursor leaves the
                // bar vertically.
                UpdateVolumeValue(e.X, e.Y, false);

                UpdateVolumeKnobRectangle();
            }

            // Repaints on every move so that hover changes show even when the value does not
            // change.
            Invalidate();

            base.OnMouseMove(e);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            // マウスカーソルのポインターをクライアント領域座標に変換する。
            Point _mousePosition = PointToClient(new Point(Cursor.Position.X, Cursor.Position.Y));

            // The enter event carries no coordinates, so the screen cursor position is converted
            // to client coordinates first.
            if (_volumeKnobPosRect.Contains(_mousePosition))
            {
                _hoverStatus = true;
            }

            Invalidate();

            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            // Leaving the control ends any drag in progress.
            _pressedStatus = false;
            _hoverStatus = false;

            Invalidate();

            base.OnMouseLeave(e);
        }


        // ボリューム値を更新
        private void UpdateVolumeValue(int mouseX, int mouseY, bool innnerRect)
        {
            // The previous value is kept so a change event is raised only when the value really
            // moves.
            int _Temp = this._volumeNowValue;

            if (innnerRect)
            {
                if (this._voluemRect.Contains(mouseX, mouseY))
                {
                    int spacingWidth = mouseX - this._voluemRect.X;
                    // The cast truncates. With the default step of 1 and a bar starting at 12, x =
                    // 42 gives a spacing of 30 and a value of min + 30.
                    this._volumeNowValue = _volumeMinValue + (int)(spacingWidth / _volumeStepWidth);
                }
                else
                {
                    //  数値同士比較して判断
                    if (mouseX > this._voluemRect.X + this._voluemRect.Width)
                    {
                        this._volumeNowValue = _volumeMaxValue;
                    }
                    else if (mouseX < this._voluemRect.X)
                    {
                        this._volumeNowValue = _volumeMinValue;
                    }
                }
            }
            else
            {
                // Unlike the press branch, this test ignores Y and includes the right edge. X past
                // either end snaps to the range limit.
                if (mouseX <= this._voluemRect.X + this._voluemRect.Width &&
                    mouseX >= this._voluemRect.X)
                {
                    int spacingWidth = mouseX - this._voluemRect.X;
                    this._volumeNowValue = _volumeMinValue + (int)(spacingWidth / _volumeStepWidth);
                }
                else
                {
                    if (mouseX > this._voluemRect.X + this._voluemRect.Width)
                    {
                        this._volumeNowValue = _volumeMaxValue;
                    }
                    else if (mouseX < this._voluemRect.X)
                    {
                        this._volumeNowValue = _volumeMinValue;
                    }
                }
            }

            if (!_Temp.Equals(_volumeNowValue))
            {
                VoumeChangedEvent(_volumeNowValue);
            }
        }

        // ボリュームボタンのポジションを更新
        private void UpdateVolumeKnobRectangle()
        {
            // Knob X is the value's pixel offset minus half the knob width. For a bar at 7, value
            // 50, min 0, step 1.1 and a 16 px knob: 7 + 55 - 8 = 54.
            Point result = new Point
                (
                (int)(this._voluemRect.X + (NowVolumeValue - MinVolumeValue) * _volumeStepWidth - (_volumeKnobSize.Width >> 1)),
                this._marginY
               );

            // The painted and hit-tested knob area is a fixed 10 by 10, whatever _volumeKnobSize
            // holds.
            this._volumeKnobPosRect = new Rectangle(result, new Size(10,10));
        }

        // ボリューム値変更時発生イベント   
        private void VoumeChangedEvent(int volume)
        {
            // Mute is cleared first, so MuteChanged listeners see the unmute before
            // OnVolumeChanged delivers the value.
            VolumeMute = false;

            if (OnVolumeChanged != null)
            {
                Zalnodor.Controls.VolumeChangedEvent _Temp = new Zalnodor.Controls.VolumeChangedEvent(volume);
                OnVolumeChanged(this, _Temp);
            }
        }

        // ミュートボタン値変更時発生イベント
        private void MuteChangedEvent(bool mute)
        {
            if (MuteChanged != null)
            {
                VolumeMuteEventArgs _Temp = new VolumeMuteEventArgs(mute);
                MuteChanged(this, _Temp);
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // Each wheel event moves the value by 5 and clamps at the range ends. Going up from 20
            // gives 25; going up from 97 gives 100, since 97 is not below 95.
            int backup = NowVolumeValue;

            // Any delta that is not positive counts as downward.
            if (e.Delta > 0)
            {
                if (NowVolumeValue < MaxVolumeValue - 5)
                {
                    NowVolumeValue = NowVolumeValue + 5;
                }
                else
                {
                    NowVolumeValue = MaxVolumeValue;
                }
            }
            else
            {
                if (NowVolumeValue > MinVolumeValue + 5)
                {
                    NowVolumeValue = NowVolumeValue - 5;
                }
                else
                {
                    NowVolumeValue = MinVolumeValue;
                }
            }

            if (backup != NowVolumeValue)
            {
                VoumeChangedEvent(NowVolumeValue);
            }

            base.OnMouseWheel(e);
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here. The assigned images are not.
            if (disposing && components != null)
            {
                components.Dispose();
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
            this.SuspendLayout();
            // 
            // IxdavoVolume
            // 
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.MinimumSize = new System.Drawing.Size(134, 0);
            this.Size = new System.Drawing.Size(134, 0);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
