/*
 * Scrolls a control repeatedly while a scroll is active by having a timer resend one line-scroll
 * message to the control's window handle on every tick. A Start method picks the message and
 * direction and enables the timer, StopScroll disables it, and Attach or Detach swap the target
 * control without touching the timer.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Zalnodor.Utility;
namespace Zalnodor.Utility
{
    public class AutoScroller
    {
        private const int WM_VSCROLL = 0x115;
        private const int WM_HSCROLL = 0x114;

        /// <summary>
        /// WM_HSCROLL reads the same values as line left and line right, so these two serve both
        /// axes.
        /// </summary>
        private static readonly IntPtr SB_LINEUP = new IntPtr(0);
        private static readonly IntPtr SB_LINEDOWN = new IntPtr(1);

        [DllImport("user32.dll", CharSet=CharSet.Unicode)]
        private static extern IntPtr SendMessage(
            IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        private Control _control;
        /// <summary>
        /// This is a Windows Forms timer, so ticks run on the UI thread and SendMessage is called
        /// from the thread that owns the control.
        /// </summary>
        private Timer _timer = new Timer();
        private int _message;
        private IntPtr _wparam = IntPtr.Zero;
        private IntPtr _lparam = IntPtr.Zero;

        private ITraceObject _trace = new NonTraceObject("**Scroll**");

        public AutoScroller()
        {
            // At 200 ms the control moves one line about five times per second until StopScroll.
            _timer.Interval = 200;
            _timer.Enabled = false;
            _timer.Tick += _timer_Tick;
        }
        public AutoScroller(Control control) : this()
        {
            Attach(control);
        }

        void _timer_Tick(object sender, EventArgs e)
        {
            using ( _trace.AutoTrace("({0}, {1})", _message, ((IntPtr)_wparam).ToInt32())) {
                // Skips the tick when no control is attached, its window handle does not exist
                // yet, or _message was cleared by StopScroll.
                if (_control == null || !_control.IsHandleCreated || _message == 0) return;
                SendMessage(_control.Handle, _message, _wparam, _lparam);
            }
        }

        public Control Attach(Control control)
        {
            Control old = Detach();
            _control = control;
            return old;
        }
        public Control Detach()
        {
            Control old = _control;
            _control = null;
            return old;
        }

        public void StartScrollUp()
        {
            using (_trace.AutoTrace()) {
                _message = WM_VSCROLL;
                _wparam = SB_LINEUP;
                _lparam = IntPtr.Zero;
                _timer.Enabled = true;
            }
        }
        public void StartScrollDown()
        {
            using (_trace.AutoTrace()) {
                _message = WM_VSCROLL;
                _wparam = SB_LINEDOWN;
                _lparam = IntPtr.Zero;
                _timer.Enabled = true;
            }
        }
        public void StartScrollLeft()
        {
            using (_trace.AutoTrace()) {
                _message = WM_HSCROLL;
                _wparam = SB_LINEUP;
                _lparam = IntPtr.Zero;
                _timer.Enabled = true;
            }
        }
        public void StartScrollRight()
        {
            using (_trace.AutoTrace()) {
                _message = WM_HSCROLL;
                _wparam = SB_LINEDOWN;
                _lparam = IntPtr.Zero;
                _timer.Enabled = true;
            }
        }
        public void StopScroll()
        {
            using (_trace.AutoTrace()) {
                _timer.Enabled = false;
                // Clearing the message also makes any tick that still fires send nothing.
                _message = 0;
            }
        }

        public int TimerInterval { get { return _timer.Interval; }  set { _timer.Interval = value; } }
        public bool IsRunning { get { return _timer.Enabled; } }
    }
}
