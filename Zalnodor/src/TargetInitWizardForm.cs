/*
 * Shows a connected player's serial, capacity and free space, and lets the user edit its name,
 * pick a model through ModelBrowseForm and pick an icon file through ChooseIcon. The chosen model
 * is kept in _modelType, apart from the text box, which shows a placeholder while no model is set.
 * The OK click gathers the trimmed name, the current icon and the model into a new
 * TargetSettingInfo; until that click the property returns null.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zalnodor.Controls;
using Zalnodor.Music.Types;
using Zalnodor.Properties;
using Zalnodor.Utility;

namespace Zalnodor
{
    /// <summary>
    /// ターゲット登録ウィザード
    /// Registers a newly connected player: the user names it and chooses its model and icon.
    /// On OK, TargetSettingInfo holds the choice (an empty name becomes "No name").
    /// </summary>
    public partial class TargetInitWizardForm : IxdavoForm
    {
        /// <summary>
        /// Holds the real model choice, where empty means none; textBoxModel only displays it.
        /// </summary>
        private string _modelType = string.Empty;
        private TargetSettingInfo _targetSettingInfo;

        /// <param name="volumeSerial">ボリュームシリアル</param>
        /// <param name="targetName">ターゲット名の初期値</param>
        /// <param name="totalSize">容量（表示用）</param>
        /// <param name="freeSize">空き容量（表示用）</param>
        public TargetInitWizardForm(string volumeSerial, string targetName, string totalSize, string freeSize)
        {
            InitializeComponent();
            this.Text = this.ProductName;
            // An empty initial name is replaced by the no-name text, so the box never starts
            // blank.
            this.textBoxTargetName.Text = string.IsNullOrEmpty(targetName) ? Resources.String_NoTargetName : targetName;
            this.labelSerialValue.Text = volumeSerial;
            this.labelCapacityValue.Text = totalSize;
            this.labelFreeValue.Text = freeSize;
            this.pictureBoxIcon.Image = CommonImageResource.TargetIcon_USB1;
            // Fills the model box with the not-specified text from the start.
            SetModel(string.Empty);
        }

        /// <summary>
        /// ユーザーが設定した内容（OK で閉じた後に有効）
        /// </summary>
        public TargetSettingInfo TargetSettingInfo
        {
            get { return _targetSettingInfo; }
        }

        private void SetModel(string modelType)
        {
            // A null model from the browse dialog becomes empty, so the Length check and the saved
            // modelType never see null.
            _modelType = modelType ?? string.Empty;
            this.textBoxModel.Text = _modelType.Length == 0 ? Resources.String_ModelName_NotSpecified : _modelType;
        }

        private void buttonBrowseModel_Click(object sender, EventArgs e)
        {
            using (ModelBrowseForm form = new ModelBrowseForm(ModelBrowseForm.DeviceType.USB, _modelType))
            {
                // A cancelled browse leaves the current model unchanged.
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    SetModel(form.SelectedModelType);
                }
            }
        }

        private void buttonChangeIcon_Click(object sender, EventArgs e)
        {
            Bitmap icon = ChooseIcon(this);
            if (icon != null)
            {
                this.pictureBoxIcon.Image = icon;
            }
        }

        /// <summary>
        /// ユーザーが選んだアイコンファイルを 32x32 の画像として読む（取り消しや読めないファイルでは null。読めない時はその旨を出す）
        /// </summary>
        internal static Bitmap ChooseIcon(IWin32Window owner)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = Resources.String_TargetIconFilter;
                if (dialog.ShowDialog(owner) != DialogResult.OK)
                {
                    return null;
                }
                try
                {
                    // Asks the file for its 32x32 image; a file that is not a readable icon throws
                    // and lands in the catch.
                    using (Icon icon = new Icon(dialog.FileName, 32, 32))
                    {
                        // ToBitmap makes a new bitmap, so the result stays usable after the using
                        // block disposes the Icon.
                        return icon.ToBitmap();
                    }
                }
                catch (Exception)
                {
                    MsgBoxUtility.ErrorAlert(string.Format(Resources.String_MsgBox_NotSupportedFile, dialog.FileName));
                    return null;
                }
            }
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // Trimming makes a name of only spaces count as empty, so "   " becomes the no-name
            // text.
            string name = this.textBoxTargetName.Text.Trim();
            TargetSettingInfo info = new TargetSettingInfo();
            info.targetName = name.Length == 0 ? Resources.String_NoTargetName : name;
            info.targetIcon = this.pictureBoxIcon.Image;
            info.modelType = _modelType;
            // The model name is the model type itself, so an unset model leaves both empty.
            info.modelName = _modelType;
            info.mediaFormatMask = FileMask.All;
            _targetSettingInfo = info;
        }
    }
}
