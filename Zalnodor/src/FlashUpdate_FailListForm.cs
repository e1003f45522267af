using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Zalnodor.Controls;

namespace Zalnodor
{
    /// <summary>
    /// データベース更新失敗アルバム一覧ダイアログ
    /// Lists the albums whose information could not be obtained during a player's database update.
    /// </summary>
    public partial class FlashUpdate_FailListForm : IxdavoForm
    {
        public FlashUpdate_FailListForm(IList<string> albumTitles)
        {
            InitializeComponent();
            this.Text = this.ProductName;
            this.pictureBoxSysIcon.Image = SystemIcons.Warning.ToBitmap();
            foreach (string title in albumTitles)
            {
                this.listBoxAlbums.Items.Add(title);
            }
        }
    }
}
