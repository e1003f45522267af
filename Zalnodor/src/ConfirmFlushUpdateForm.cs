using System;
using System.Drawing;
using System.Windows.Forms;
using Zalnodor.Controls;

namespace Zalnodor
{
    /// <summary>
    /// データベース更新リクエスト確認ダイアログ
    /// Asks what to do with the player's database update request. Yes goes with the chosen
    /// OperationMode (Update is preselected); No leaves the request as it is.
    /// </summary>
    public partial class ConfirmFlushUpdateForm : IxdavoForm
    {
        public ConfirmFlushUpdateForm()
        {
            InitializeComponent();
            this.Text = this.ProductName;
            this.pictureBoxSysIcon.Image = SystemIcons.Question.ToBitmap();
            this.radioButtonUpdate.Checked = true;
        }

        /// <summary>
        /// 選択されているラジオボタンに該当する ConfirmFlushUpdateOperationMode
        /// </summary>
        public ConfirmFlushUpdateOperationMode OperationMode
        {
            get
            {
                if (this.radioButtonDelete.Checked)
                    return ConfirmFlushUpdateOperationMode.Delete;
                if (this.radioButtonPending.Checked)
                    return ConfirmFlushUpdateOperationMode.Pending;
                return ConfirmFlushUpdateOperationMode.Update;
            }
        }
    }
}
