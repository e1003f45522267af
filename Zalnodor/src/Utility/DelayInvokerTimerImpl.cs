/*
 * Runs an action once after a delay, on the synchronization context captured when Invoke is
 * called, using one shared timer whose current callback slot is swapped under a lock on that
 * timer. Each Invoke overwrites the slot and restarts the countdown, so only the latest pending
 * action fires; Cancel empties the slot and stops the timer.
 */
using System;
using System.Threading;
using System.ComponentModel;

namespace Zalnodor.Utility {
    public class DelayInvokerTimerImpl : IDelayInvoker {
        public DelayInvokerTimerImpl() {
            this.timer = new Timer(new TimerCallback(TimerCallback));
        }

        private void TimerCallback(object state) {
            lock (this.timer) {
                if (this.timerCallback != null) {
                    this.timerCallback(state);
                }
            }
        }

        public void Invoke(int timeout, ExphireDelegate action) {
            // Captured on the calling thread so the action can later be posted back to that
            // thread's context, not run on a timer thread.
            AsyncOperation asyncOp = AsyncOperationManager.CreateOperation(null);
            TimerCallback callback = null;
            callback = delegate(object state) {
                lock (this.timer) {
                    // Emptying the slot and stopping the timer keeps each scheduled action to a
                    // single run.
                    this.timerCallback = null;
                    this.timer.Change(Timeout.Infinite, Timeout.Infinite);
                }
                // ページ遷移でMaya経由だと、なぜかここに来た時点でOperationCompletedしているので
                // 例外が発生するが、そうなるのはページ遷移なのでUIとしては問題ない。自分自身も一応ページ遷移したフラグにはなるし。
                SendOrPostCallback d = delegate(object o) {
                    action();
                };
                try {
                    asyncOp.Post(d, null);
                } catch(Exception ex) {
                    // If posting fails, the exception is logged and swallowed, and the action does
                    // not run.
                    ExceptionLog.Write(ex, "DelayInvoker.Invoke()");
                }
            };

            lock (this.timer) {
                this.timerCallback = callback;
                this.timer.Change(timeout, Timeout.Infinite);
            }
        }

        public void Cancel() {
            lock (this.timer) {
                this.timerCallback = null;
                this.timer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        private TimerCallback timerCallback;
        private readonly System.Threading.Timer timer;
    }
}
