/*
 * Panel with a description label and register and create-database buttons, all public so the owner
 * can attach handlers.
 */
using System.Windows.Forms;

using Zalnodor.Properties;

namespace Zalnodor.AppControls
{
    public partial class AppUnregistTargetPanel : AppControlBase
    {
        /// <summary>
        /// App未登録時に表示するパネル
        /// </summary>
        public AppUnregistTargetPanel()
        {
            InitializeComponent();
        }
    }
}
