using System;
using System.Windows.Forms;

namespace Zalnodor
{
    /// <summary>
    /// スプラッシュ画面
    /// Shown while the main window starts: the product name, its version and the copyright.
    /// </summary>
    public partial class SplashScreenForm : Form
    {
        public SplashScreenForm(string productName, string version, string copyright)
        {
            InitializeComponent();
            this.Text = productName;
            this.labelProductName.Text = productName;
            this.labelVersion.Text = "Version " + version;
            this.labelCopyright.Text = copyright;
        }
    }
}
