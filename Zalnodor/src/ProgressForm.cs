using System;
using System.Windows.Forms;
using Zalnodor.Controls;

namespace Zalnodor
{
    /// <summary>
    /// 進捗表示ダイアログ
    /// A message, a progress bar, a count and a Cancel button; the caller drives all of them.
    /// Closed by code the dialog returns OK, unless the caller set another DialogResult first.
    /// The Cancel button raises cancelClick and closes the dialog with Cancel.
    /// </summary>
    public partial class ProgressForm : IxdavoForm
    {
        private bool _cancelRequested = false;

        /// <summary>
        /// Raised when the user clicks Cancel, before the dialog is closed.
        /// </summary>
        public event EventHandler cancelClick;

        public ProgressForm()
        {
            InitializeComponent();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            _cancelRequested = true;
            if (cancelClick != null)
            {
                cancelClick(this, e);
            }
            Close();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // A close that was not asked for with Cancel ends the work normally.
            if (!e.Cancel && !_cancelRequested
                && (DialogResult == DialogResult.None || DialogResult == DialogResult.Cancel))
            {
                DialogResult = DialogResult.OK;
            }
        }
    }
}
