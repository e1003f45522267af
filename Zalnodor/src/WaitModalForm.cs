using System;
using System.Windows.Forms;
using Zalnodor.Controls;
using Zalnodor.Utility;

namespace Zalnodor
{
    /// <summary>
    /// 待機ダイアログ
    /// Shown modally while work runs on the UI thread. Once shown, it calls PrepareMethod and then
    /// DoWorkMethod; both pump messages themselves (Application.DoEvents) and may close the dialog.
    /// The dialog returns OK when both return true, and Abort when one returns false or throws.
    /// With neither set, the caller closes it (for example from its own Shown handler).
    /// </summary>
    public partial class WaitModalForm : IxdavoForm
    {
        private DialogResult _workResult = DialogResult.None;

        public WaitModalForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 前処理（UIスレッドで実行）。false を返すと中止。
        /// </summary>
        public FunctionDelegate<bool> PrepareMethod { get; set; }

        /// <summary>
        /// 本処理（UIスレッドで実行）。false を返すと中止。
        /// </summary>
        public FunctionDelegate<bool> DoWorkMethod { get; set; }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (PrepareMethod == null && DoWorkMethod == null)
            {
                return;
            }

            Refresh();
            _workResult = DialogResult.OK;
            try
            {
                if ((PrepareMethod != null && !PrepareMethod())
                    || (DoWorkMethod != null && !DoWorkMethod()))
                {
                    _workResult = DialogResult.Abort;
                }
            }
            catch (Exception ex)
            {
                ExceptionLog.Write(ex, "WaitModalForm");
                _workResult = DialogResult.Abort;
            }

            if (!IsDisposed && Visible)
            {
                DialogResult = _workResult;
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // A close made by the work itself carries the work's result.
            if (!e.Cancel && _workResult != DialogResult.None
                && (DialogResult == DialogResult.None || DialogResult == DialogResult.Cancel))
            {
                DialogResult = _workResult;
            }
        }
    }
}
