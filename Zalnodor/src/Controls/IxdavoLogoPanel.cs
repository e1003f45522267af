/*
 * Draws two logo images in a control and periodically switches between them, either by fading the
 * second logo over the first or by scrolling both downward through two slots. Once started, a
 * ten-second Windows Forms timer sets off a System.Threading.Timer whose callbacks post
 * UpdateRequest to the UI thread. Each request advances the fade step or the scroll offset and
 * repaints. The threading timer is switched off again when a fade reaches either end or a scroll
 * covers one panel height. OnPaint reads the same shared state to draw, and GetDrawRect fits each
 * logo into its area.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;

namespace Zalnodor.Controls
{
    public class IxdavoLogoPanel : System.Windows.Forms.Control
    {
        public enum TransitionType
        {
            Overlap,
            VerticalScroll
        }

        /// <summary>
        /// Signature used to post UpdateRequest from the thread-pool timer callback to the
        /// control's thread through BeginInvoke.
        /// </summary>
        private delegate void UpdateRequestDelegate();

        /// <summary>
        /// Direction of the fade: true while the second logo fades in, false while it fades out; it
        /// flips at each end point.
        /// </summary>
        private bool _valueUp = true;
        /// <summary>
        /// Current fade step, kept within 0.._transparentMaxValue; divided by the maximum it gives
        /// the second logo's alpha, so step 4 of 10 gives 0.4.
        /// </summary>
        private int _transparentValue = 0;
        private int _transparentMaxValue = 10;

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Ten-second trigger owned by components; each tick starts one transition.
        /// </summary>
        private System.Windows.Forms.Timer timerInterval;
        /// <summary>
        /// Drives the individual transition steps off the UI thread and stays dormant except while
        /// a transition runs.
        /// </summary>
        private System.Threading.Timer _timer;

        /// <summary>
        /// Scroll slots for the first and second logo; they stay Empty until the first scroll paint
        /// places them one panel height apart.
        /// </summary>
        private RectangleF _drawScrollArea1 = Rectangle.Empty;
        private RectangleF _drawScrollArea2 = Rectangle.Empty;

        private int _interalTime = 10*1000;

        protected override void Dispose( bool disposing )
        {
            // The threading timer is not in components, so it is stopped and released here on both
            // the disposing and finalizer paths, before the container disposes timerInterval.
            if (_timer != null)
            {
                _timer.Change(System.Threading.Timeout.Infinite, 0);
                _timer.Dispose();
                _timer = null;
            }

            if( disposing )
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timerInterval = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // timerInterval
            // 
            this.timerInterval.Interval = 10000;
            this.timerInterval.Tick += new System.EventHandler(this.timerInterval_Tick);
            this.ResumeLayout(false);
        }

        public IxdavoLogoPanel()
        {
            this.InitializeComponent();

            // Double buffering with user painting keeps the frequent Refresh calls during a
            // transition from flickering.
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);

            // An infinite due time means no callback fires until timerInterval_Tick calls
            // TransitionTimerStart, which also replaces the 100 ms period given here.
            _timer = new System.Threading.Timer(
                new System.Threading.TimerCallback(TimerCallbackMethod), null, Timeout.Infinite, 100);
        }

        /// <summary>
        /// Enables only the ten-second trigger, so the first transition begins at its first tick
        /// and not immediately.
        /// </summary>
        public  void Start()
        {
            this.timerInterval.Enabled = true;
            this.timerInterval.Start();
        }

        /// <summary>
        /// Stops future triggers only; a transition already running keeps stepping until
        /// UpdateRequest reaches its end point and stops the threading timer.
        /// </summary>
        public void Stop()
        {
            this.timerInterval.Stop();
            this.timerInterval.Enabled = false;
        }

        public int InteralTime
        {
            get { return  _interalTime; }
            set { _interalTime = value; }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            // _transitionType is never initialized, so the panel fades unless Transition is set.
            if (_transitionType == TransitionType.Overlap)
            {
                DrawOverlapLogo(pe.Graphics);
            }
            else
            {
                DrawScrollLogo(pe.Graphics);
            }

            base.OnPaint(pe);
        }

        /// <summary>
        /// Draws the first logo opaque, then the second over it at the current fade alpha, both
        /// fitted to the full client rectangle.
        /// </summary>
        private void DrawOverlapLogo(Graphics e)
        {
            Image drawImage = null;
            Rectangle drawRect = Rectangle.Empty;
            float alphaValue = this.GetAlphaValue(_transparentValue,_transparentMaxValue);

            drawImage = GetLogoImage(0);

            if (drawImage != null)
            {
                drawRect = GetDrawRect(drawImage, new Rectangle(0,0,Width,Height));
                e.DrawImage(drawImage, drawRect );
            }

            drawImage = GetLogoImage(1);

            if (drawImage != null)
            {
                drawRect = GetDrawRect(drawImage, new Rectangle(0, 0, Width, Height));
                this.DrawOverlapLogoImage(e, drawImage, drawRect, alphaValue );
            }
        }


        private void DrawOverlapLogoImage(Graphics g,Image drawImage,Rectangle drawRect,float alpha)
        {
            // At alpha 0 the second logo is skipped, leaving only the first visible; Matrix33
            // scales each pixel's alpha by the given factor.
            if (alpha > 0)
            {
                System.Drawing.Imaging.ColorMatrix cm = new System.Drawing.Imaging.ColorMatrix();
                cm.Matrix33 = alpha;
                System.Drawing.Imaging.ImageAttributes ia = new System.Drawing.Imaging.ImageAttributes();
                ia.SetColorMatrix(cm);

                // The source rectangle is the whole image, so a scaled logo is drawn in full.
                g.DrawImage(drawImage, drawRect, 0, 0, drawImage.Width, drawImage.Height,
                    GraphicsUnit.Pixel, ia);
            }
        }


        /// <summary>
        /// Maps slots 0 and 1 to the two logo properties; any other index yields null, which
        /// callers skip.
        /// </summary>
        private Image GetLogoImage(int index)
        {
            Image img = null;

            switch (index)
            {
                case 0: img = ImageLogo1; break;
                case 1: img = ImageLogo2; break;
            }

            return img;
        }

        /// <summary>
        /// Returns the image at natural size, centered in drawArea, when it fits. Otherwise it
        /// scales the image down with its aspect ratio kept, matching the area's width for wide
        /// logos or its height for tall and square ones. A 100x50 logo in a 200x100 area gives
        /// (50,25,100,50).
        /// </summary>
        private Rectangle GetDrawRect(Image drawImage,RectangleF drawArea)
        {
            Rectangle drawRect = Rectangle.Empty;

            float logoImageCenterX = drawImage.Width / 2.0f;
            float logoImageCenterY = drawImage.Height / 2.0f;

            float logoDrawAreaCenterX = drawArea.Width / 2.0f + drawArea.Left;
            float logoDrawAreaCenterY = drawArea.Height / 2.0f + drawArea.Top;

            //Draw Rect Center Y,X adjust

            if ((drawArea.Width < drawImage.Width || drawArea.Height < drawImage.Height))
            {//扱う横幅Or縦幅が表示エリアより大きい場合
                // A 400x100 logo in a 200x100 area gives ratio 2, height 50, and rect
                // (0,25,200,50).
                if (drawImage.Width > drawImage.Height)
                {//パターン１  ロゴ横幅＞縦幅
                    //ロゴ横幅が表示エリアに収まるように表示調整
                    
                    var scaleWidth = drawImage.Width / drawArea.Width;//拡大率算出
                    var scaleHeight = drawImage.Height / scaleWidth;//拡大率を考慮した縦幅算出


                    drawRect = new Rectangle((int)0,//常に左からの表示
                                             (int)(logoDrawAreaCenterY - (scaleHeight / 2)),//中央に表示
                                             (int)drawArea.Width,
                                             (int)scaleHeight);
                }
                else
                {//パターン２　縦幅＞横幅 と　横幅＝縦幅
                    //ロゴ縦幅が表示エリアに収まるように表示調整

                    var scaleHeight = drawImage.Height / drawArea.Height;//拡大率算出
                    // A 100x300 logo in a 200x100 area gives ratio 3, width about 33.3, and rect
                    // (83,0,33,100).
                    var scaleWidth = drawImage.Width / scaleHeight;//拡大率を考慮した横幅算出

                    // Y is drawArea.Top, so a scaled logo follows the scroll
                    // offset.
                    drawRect = new Rectangle((int)(logoDrawAreaCenterX - (scaleWidth / 2)),//中央に表示
                                             (int)drawArea.Top,//常に上からの表示
                                             (int)scaleWidth,
                                             (int)drawArea.Height);
                
                }
            }
            else
            {
                drawRect = new Rectangle((int)(logoDrawAreaCenterX - logoImageCenterX),
                   (int)(logoDrawAreaCenterY - logoImageCenterY),
                   drawImage.Width,
                   drawImage.Height);
            }

            

            return drawRect;
        }
        
        private float GetAlphaValue(int now,int max)
        {
            // Fraction of the way through the fade; with the 0..10 range this moves in steps of
            // 0.1.
            float returnValue = (float)now / (float)max;
            return returnValue;

        }

        /// <summary>
        /// Runs on the UI thread. In Overlap mode one call moves the fade one step; reaching 10 or
        /// 0 clamps the value, reverses the direction and stops the timer. Each ten-second trigger
        /// therefore gives one fade of ten steps, alternately in and out. Refresh repaints
        /// synchronously, so each step is shown before the next.
        /// </summary>
        private void UpdateRequest()
        {
            if (_transitionType == TransitionType.Overlap)
            {
                if (_valueUp)
                {
                    _transparentValue++;
                    if (_transparentValue >= _transparentMaxValue)
                    {
                        _transparentValue = _transparentMaxValue;
                        _valueUp = false;

                        this.TransitionTimerStop();
                    }
                }
                else
                {
                    _transparentValue--;
                    if (_transparentValue <= 0)
                    {
                        _transparentValue = 0;
                        _valueUp = true;

                        this.TransitionTimerStop();
                    }
                }

            }
            else
            {
                this.UpdateDrawArea();
            }

            this.Refresh();
        }

        /// <summary>
        /// Runs on a thread-pool thread, so the update is posted to the control's thread.
        /// BeginInvoke throws InvalidOperationException when the control has no window handle, for
        /// example before creation or after disposal, and that exception is swallowed.
        /// </summary>
        private void TimerCallbackMethod(object state)
        {
            try
            {
                this.BeginInvoke(new UpdateRequestDelegate(UpdateRequest));
            }
            catch (InvalidOperationException)
            {
            }
        }

        private void TransitionTimerStart(int intervalTime)
        {
            // Due time 0 fires the first step at once, then repeats every intervalTime
            // milliseconds.
            _timer.Change(0, intervalTime);
        }

        private void TransitionTimerStop()
        {
            _timer.Change(Timeout.Infinite, 0);
        }

        private void timerInterval_Tick(object sender, EventArgs e)
        {
            // Fades step every 100 ms, while scrolling moves one pixel per step, so it steps every
            // 10 ms to cross the panel in about Height/100 seconds.
            int time = 100;
            
            if (TransitionType.VerticalScroll == _transitionType)
            {
                time = 10;
            }

            TransitionTimerStart(time);
        }


        public Image ImageLogo1
        {
            get { return (Image)this._imageLogo1; }
            set
            {
                // Setting a logo repaints at once using the current transition state.
                this._imageLogo1 = value;

                this.Invalidate();
            }
        }

        public Image ImageLogo2
        {
            get { return (Image)this._imageLogo2; }
            set
            {
                this._imageLogo2 = value;

                this.Invalidate();
            }
        }



        public TransitionType Transition
        {
            get { return _transitionType; }
            set
            {
                // Only repaints; the stored fade step and scroll positions are kept, so a changed
                // mode resumes from that state.
                _transitionType = value;
                Invalidate();
            }
        }

        private void DrawScrollLogo(Graphics g)
        {
            // Slots are placed on the first scroll paint using the size at that moment: slot 1
            // fills the panel and slot 2 sits directly above it.
            if (_drawScrollArea1 == RectangleF.Empty)
            {
                _drawScrollArea1 = new RectangleF(0, 0, Width, Height);
                _drawScrollArea2 = new RectangleF(0, -Height, Width, Height);
            }

            for (int i = 0; i < 2; i++)
            {
                Image drawImage = null;
                Rectangle drawRect = Rectangle.Empty;

                drawImage = GetLogoImage(i);
                if (drawImage == null)
                {
                    continue;
                }
                drawRect = GetDrawRect(drawImage, (i == 0 ? _drawScrollArea1 : _drawScrollArea2));

                g.DrawImage(drawImage, drawRect);
            }
        }

        /// <summary>
        /// Shifts both slots down one pixel per step while both tops are above the bottom edge.
        /// With Height 100, over 100 steps slot 1 goes from 0 to 100 and slot 2 from -100 to 0. The
        /// next call moves slot 1 back to -100 and stops the timer, so the logos have swapped
        /// places and the next trigger scrolls slot 2 out.
        /// </summary>
        private void UpdateDrawArea()
        {
            if (Height > _drawScrollArea1.Top && Height > _drawScrollArea2.Top)
            {
                _drawScrollArea1.Offset(0, 1);
                _drawScrollArea2.Offset(0, 1);
            }
            else
            { 
                if (_drawScrollArea1.Top >= Height)
                {
                    _drawScrollArea1.Location = new PointF(_drawScrollArea1.Left,-Height );
                }

                if (_drawScrollArea2.Top >= Height)
                {
                    _drawScrollArea2.Location = new PointF(_drawScrollArea2.Left, -Height);
                }

                this.TransitionTimerStop();
            }
        }


        /// <summary>
        /// Backing fields for the logos: slot 0 is the base image and slot 1 fades over it in
        /// Overlap mode.
        /// </summary>
        private System.Drawing.Image _imageLogo1;
        private System.Drawing.Image _imageLogo2;

        private IxdavoLogoPanel.TransitionType _transitionType;
    }
}
