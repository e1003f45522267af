/*
 * When shown, the form takes the icon of the open form named MainFrameForm, if that form exists
 * and has one, before the Shown event is raised.
 */
using System;
using System.Windows.Forms;

namespace Zalnodor.Controls
{
    /// <summary>
    /// ベースフォームクラス
    /// </summary>
    public class IxdavoForm : Form
    {
        protected override void OnShown(System.EventArgs e)
        {
            if (Application.OpenForms.Count > 0 && Application.OpenForms["MainFrameForm"] != null && Application.OpenForms["MainFrameForm"].Icon != null)
            {
                Icon = Application.OpenForms["MainFrameForm"].Icon;
             }

            base.OnShown(e);
        }
    }

}
