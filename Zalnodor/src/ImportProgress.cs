/*
 * Shows a modal progress dialog while a caller-supplied action runs on a worker thread, started
 * through the delegate's BeginInvoke. The action reports progress with SetProgress and polls
 * CheckCancel. Both share the message, percentage and cancel flag with the UI thread under one
 * read-write lock. A WinForms timer copies the shared values to the dialog on each tick. Closing
 * the dialog only raises the cancel flag; the dialog stays open until the action ends. Run returns
 * true when the action completes, false when it ends with UserCancelException, and rethrows any
 * other exception once the dialog has closed.
 */
using System;
using System.Windows.Forms;
using Zalnodor.Utility;

namespace Zalnodor
{
    /// <summary>
    /// 汎用インポート進捗表示クラス
    /// </summary>
    internal class ImportProgress
    {
        private const int C_TICKINTERVAL = 250;
        private readonly ReadWriteLock _progressLock = new ReadWriteLock();
        private string _message = string.Empty;
        /// <summary>
        /// -1 means there is no percentage yet; the tick handler shows a marquee bar for any
        /// negative value.
        /// </summary>
        private int _percentage = -1;
        /// <summary>
        /// Written by the closing handler on the UI thread and read by CheckCancel on the action's
        /// thread.
        /// </summary>
        private bool _userCancel = false;

        private ProgressForm _form;
        private System.Windows.Forms.Timer _timer;
        /// <summary>
        /// The work to run; it receives this instance so it can call SetProgress and CheckCancel
        /// while it runs.
        /// </summary>
        private SubDelegate<ImportProgress> _action;

        // ダイアログ表示用のコンストラクタ
        public ImportProgress(System.Windows.Forms.Form frmOwner, SubDelegate<ImportProgress> action)
        {
            _action = action;
            _form = new ProgressForm();
            _form.Owner = frmOwner;
            _form.Text = Properties.Resources.String_ImportingFileTitle;
            _form.StartPosition = FormStartPosition.CenterParent;
            // A UI-thread timer, so its ticks may touch the dialog's controls directly; it is
            // started only once the dialog has been shown.
            _timer = new System.Windows.Forms.Timer();
        }

        /// <summary>
        /// 進捗表示状況を設定する
        /// </summary>
        /// <param name="message">表示メッセージ</param>
        /// <param name="percentage">進捗状況(0<=percentage<=100)</param>
        public void SetProgress(string message, int percentage)
        {
            using (_progressLock.WriteLock())
            {
                _message = message;
                _percentage = percentage;
            }
        }

        /// <summary>
        /// ユーザー中断の状態を確認し、中断状態であれば例外を発生させる
        /// </summary>
        public void CheckCancel()
        {
            // The action is expected to call this often; it turns a close request into
            // UserCancelException, which Run maps to a false result.
            using (_progressLock.ReadLock())
            {
                if (_userCancel) throw new UserCancelException();
            }
        }

        /// <summary>
        /// 進捗表示ダイアログを表示し、非同期に処理を行う
        /// </summary>
        /// <returns>ユーザーが中断したかどうか</returns>
        public bool Run()
        {
            Exception actionException = null;
            _userCancel = false;
            // Set only by formClose, so the closing handler can tell the final close apart from a
            // close request, which it cancels.
            bool bSureClose = false;

            // Runs on the UI thread through _form.BeginInvoke; the timer is stopped first so no
            // tick updates a form that is closing.
            SubDelegate formClose = delegate
            {
                if (_form != null 
                    && _form.IsHandleCreated && ! _form.IsDisposed)
                {
                    _timer.Stop();
                    bSureClose = true;
                    _form.Close();
                }
            };

            // ダイアログ表示完了→非同期開始
            EventHandler shownHandler = delegate
            {
                _timer.Interval = C_TICKINTERVAL;
                _timer.Start();
                // The completion callback runs on a worker thread, so it only records the
                // exception and marshals the close to the UI thread instead of throwing there.
                _action.BeginInvoke(this, delegate(IAsyncResult ar)
                {
                    try
                    {
                        _action.EndInvoke(ar);
                    }
                    catch (Exception ex)
                    {
                        actionException = ex;
                    }
                    finally
                    {
                        try
                        {
                            if (_form != null 
                                && _form.IsHandleCreated && !_form.IsDisposed)
                            {
                                _form.BeginInvoke(formClose);
                            }
                        }
                        catch (Exception ex)
                        {
                            actionException = ex;
                        }
                    }

                }, null);
            };
            _form.Shown += shownHandler;

            // 進捗タイマー
            EventHandler tickHandler = delegate
            {
                using (_progressLock.ReadLock())
                {
                    _form.filePathLabel.Text = _message;
                    // A negative percentage shows a marquee. Otherwise the value is clamped to the
                    // bar's range: with 0..100, a percentage of 150 shows 100.
                    if (_percentage < 0)
                    {
                        _form.fileImportProgressBar.Style = ProgressBarStyle.Marquee;
                        return;
                    }
                    _form.fileImportProgressBar.Style = ProgressBarStyle.Continuous;
                    _form.fileImportProgressBar.Value = Math.Max(_form.fileImportProgressBar.Minimum,
                            Math.Min(_form.fileImportProgressBar.Maximum, _percentage));
                }
            };
            _timer.Tick += tickHandler;

            FormClosingEventHandler closingHandler = delegate(object s, FormClosingEventArgs e)
            {
                using (_progressLock.WriteLock())
                {
                    _userCancel = true;
                }
                // Only the first close request changes the dialog; later requests find the button
                // already disabled.
                if (_form.cancelButton.Enabled == true) 
                {
                    _timer.Stop();
                    _form.cancelButton.Enabled = false;
                    _form.filePathLabel.Text = Properties.Resources.String_Message_Wait;
                }

                // Keeps the dialog open until the action sees the flag through CheckCancel and
                // finishes, after which formClose closes it with bSureClose set.
                if ((e.CloseReason == CloseReason.UserClosing) && (bSureClose == false))
                {
                    e.Cancel = true;
                }
            };
            _form.FormClosing += closingHandler;

            // 中断ボタンのクリックイベント→クローズを実行する
            EventHandler clickHandler = delegate
            {
                _form.Close();
            };
            _form.cancelButton.Click += clickHandler;

            try
            {
                _form.ShowDialog();
            }
            finally
            {
                // Detaching the handlers keeps a later Run on the same instance from stacking a
                // second set onto the form and timer.
                _form.Shown -= shownHandler;
                _timer.Tick -= tickHandler;
                _form.FormClosing -= closingHandler;
                _form.cancelButton.Click -= clickHandler;
            }

            if (actionException == null) return true;
            // A cancellation raised through CheckCancel is reported as a false result rather than
            // as an error.
            if (actionException is UserCancelException)
            {
                return false;
            }
            throw actionException;
        }

        /// <summary>
        /// ユーザーが中断したときに送出する例外
        /// </summary>
        public class UserCancelException : ApplicationException { }
    }
}
