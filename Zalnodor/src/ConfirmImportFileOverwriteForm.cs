using System;
using System.Drawing;
using System.Windows.Forms;
using Zalnodor.Controls;

namespace Zalnodor
{
    /// <summary>
    /// 取込済みファイル上書き確認ダイアログ
    /// Asks whether a file already in the library is read again. The dialog returns Yes (this
    /// file), OK (this and every later file), No (skip this file) or Cancel (skip every later file).
    /// </summary>
    public partial class ConfirmImportFileOverwriteForm : IxdavoForm
    {
        public ConfirmImportFileOverwriteForm()
        {
            InitializeComponent();
            this.Text = this.ProductName;
            this.pictureBoxSysIcon.Image = SystemIcons.Question.ToBitmap();
        }

        /// <summary>
        /// 説明文
        /// </summary>
        public string Description
        {
            get { return this.labelDescription.Text; }
            set { this.labelDescription.Text = value; }
        }

        /// <summary>
        /// 上書き対象のファイルパス
        /// </summary>
        public string FilePath
        {
            get { return this.textBoxFilePath.Text; }
            set { this.textBoxFilePath.Text = value; }
        }
    }
}
