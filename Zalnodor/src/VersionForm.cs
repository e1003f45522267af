using System;
using System.Windows.Forms;
using Zalnodor.Controls;

namespace Zalnodor
{
    /// <summary>
    /// バージョン情報ダイアログ
    /// Help › Version: the product name, the assembly's version and the copyright.
    /// </summary>
    public partial class VersionForm : IxdavoForm
    {
        public VersionForm(string productName, string version, string copyright)
        {
            InitializeComponent();
            this.Text = productName;
            this.labelProductName.Text = productName;
            this.labelVersion.Text = "Version " + version;
            this.labelCopyright.Text = copyright;
        }
    }
}
