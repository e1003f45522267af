/*
 * Yes/No/Cancel question dialog: each button carries its own DialogResult, so button_Click only
 * closes and the form's result reflects the clicked button.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zalnodor.Controls;

namespace Zalnodor
{
    public partial class DeleteCdFolderForm : IxdavoForm
    {
        public DeleteCdFolderForm()
        {
            InitializeComponent();
        }

        private void DeleteCdFolderForm_Load(object sender, EventArgs e)
        {
            sysIcon.Image = SystemIcons.Question.ToBitmap();
            // Cancel, not the AcceptButton Yes, starts focused, so a stray Space press cancels.
            buttonCancel.Focus();
        }

        private void button_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
