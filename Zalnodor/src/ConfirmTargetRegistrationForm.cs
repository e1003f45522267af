/*
 * Question dialog that asks whether to register a target or only create its database. The Yes and
 * No buttons close the dialog through their DialogResult values, which is why both click handlers
 * are empty. After the dialog closes, the caller reads OperationMode, which turns the radio button
 * selection into a ConfirmNewTargetOperationMode value.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Zalnodor.Controls;

namespace Zalnodor
{
    /// <summary>
    /// ターゲット登録確認ダイアログクラス
    /// </summary>
    public partial class ConfirmTargetRegistrationForm : IxdavoForm
    {
        public ConfirmTargetRegistrationForm()
        {
            InitializeComponent();
            // Runs after InitializeComponent so it overrides the resource-applied values: the
            // title, the question icon and the preselected register option.
            this.InitializeControl();
        }

        private void buttonYes_Click(object sender, EventArgs e)
        {
            
        }

        private void buttonNo_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// コントロールの初期化
        /// </summary>
        private void InitializeControl()
        {
            this.Text = this.ProductName;
            this.pictureBoxSysIcon.Image = SystemIcons.Question.ToBitmap();          
            this.radioButtonResisterTarget.Checked = true;
        }

        /// <summary>
        /// ２種類あるOperationModeのうち
        /// 現在選択されているラジオボタンに該当する
        /// ConfirmNewTargetOperationModeを返します
        /// </summary>
        public ConfirmNewTargetOperationMode OperationMode
        {
            get 
            {
                if (this.radioButtonResisterTarget.Checked)
                    return ConfirmNewTargetOperationMode.ResisterTarget;

                // Any state other than the register button being checked, including neither button
                // checked, gives create-database-only.
                return ConfirmNewTargetOperationMode.CreateDataBaseOnlyWithoutResistration;
            }
        }
    }
}
