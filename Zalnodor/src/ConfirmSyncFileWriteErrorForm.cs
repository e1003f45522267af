using System;
using System.Drawing;
using System.Windows.Forms;
using Zalnodor.Controls;

namespace Zalnodor
{
    /// <summary>
    /// 同期ファイル書込みエラー確認ダイアログ
    /// Tells that a file could not be written (or read, or deleted) during a sync and asks how to
    /// go on. ConfirmWriteErrorDialogResult holds the button clicked: Abort (stop the sync), Retry
    /// or Ignore (skip the file). Closing the dialog any other way gives Abort.
    /// </summary>
    public partial class ConfirmSyncFileWriteErrorForm : IxdavoForm
    {
        private ConfirmDialogResult _result = ConfirmDialogResult.Abort;

        public ConfirmSyncFileWriteErrorForm(string message, string filePath)
        {
            InitializeComponent();
            this.pictureBoxSysIcon.Image = SystemIcons.Error.ToBitmap();
            this.labelMessage.Text = message;
            this.textBoxFilePath.Text = filePath;
        }

        /// <summary>
        /// 押されたボタン
        /// </summary>
        public ConfirmDialogResult ConfirmWriteErrorDialogResult
        {
            get { return _result; }
        }

        private void button_Click(object sender, EventArgs e)
        {
            _result = (ConfirmDialogResult)((Button)sender).Tag;
            Close();
        }
    }
}
