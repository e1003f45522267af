using System;
using System.Drawing;
using System.Windows.Forms;
using Zalnodor.Controls;

namespace Zalnodor
{
    /// <summary>
    /// 同期ファイル上書き確認ダイアログ
    /// Asks whether a file already on the target is overwritten. ConfirmOverwriteDialogResult
    /// holds the button clicked: Yes, AllYes, Overwrite (only when newer), No, AllNo or Cancel.
    /// Closing the dialog any other way gives Cancel.
    /// </summary>
    public partial class ConfirmOverwiteForm : IxdavoForm
    {
        private ConfirmDialogResult _result = ConfirmDialogResult.Cancel;

        public ConfirmOverwiteForm(string message, string filePath)
        {
            InitializeComponent();
            this.Text = this.ProductName;
            this.pictureBoxSysIcon.Image = SystemIcons.Question.ToBitmap();
            this.labelMessage.Text = message;
            this.textBoxFilePath.Text = filePath;
        }

        /// <summary>
        /// 押されたボタン
        /// </summary>
        public ConfirmDialogResult ConfirmOverwriteDialogResult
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
