using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Zalnodor.Controls;

namespace Zalnodor
{
    /// <summary>
    /// 機種選択ダイアログ
    /// Lists the SOLBETOR player models (Resources.SOLBETORModelIndex) for the user to pick one;
    /// "Not specified" stands for a player of no known model (model type "").
    /// </summary>
    public partial class ModelBrowseForm : IxdavoForm
    {
        /// <summary>
        /// 機種の接続種別
        /// </summary>
        [Flags]
        public enum DeviceType
        {
            USB = 0x01,
            CD = 0x02,
        }

        /// <summary>
        /// 指定した種別の SOLBETOR 機種タイプの一覧を返す。
        /// The model index names no connection per model, so every listed model counts as
        /// both USB and CD.
        /// </summary>
        /// <param name="type">USB, CD またはその組み合わせ</param>
        /// <returns>機種タイプ（"08TOS" など）</returns>
        public static IList<string> GetSOLBETORModels(DeviceType type)
        {
            List<string> models = new List<string>();
            if ((type & (DeviceType.USB | DeviceType.CD)) == 0)
            {
                return models;
            }
            foreach (string model in Properties.Resources.SOLBETORModelIndex.Split(','))
            {
                string m = model.Trim();
                if (m.Length > 0 && !models.Contains(m))
                {
                    models.Add(m);
                }
            }
            return models;
        }

        public ModelBrowseForm(DeviceType type, string currentModelType)
        {
            InitializeComponent();
            this.Text = this.ProductName;
            this.listBoxModels.Items.Add(Properties.Resources.String_ModelName_NotSpecified);
            foreach (string model in GetSOLBETORModels(type))
            {
                this.listBoxModels.Items.Add(model);
            }
            int index = string.IsNullOrEmpty(currentModelType) ? 0 : this.listBoxModels.Items.IndexOf(currentModelType);
            this.listBoxModels.SelectedIndex = index < 0 ? 0 : index;
        }

        /// <summary>
        /// 選択された機種タイプ（未指定は ""）
        /// </summary>
        public string SelectedModelType
        {
            get { return this.listBoxModels.SelectedIndex <= 0 ? string.Empty : (string)this.listBoxModels.SelectedItem; }
        }

        private void listBoxModels_DoubleClick(object sender, EventArgs e)
        {
            if (this.listBoxModels.SelectedIndex >= 0)
            {
                this.DialogResult = DialogResult.OK;
            }
        }
    }
}
