using System.Windows.Forms;

namespace Zalnodor
{
    /// <summary>
    /// 送信先切替や送信の役割を持つユーザーコントロール
    /// </summary>
    public partial class SyncPanel : UserControl
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SyncPanel()
        {
            // Every child control stays null until this call; access none before it.
            InitializeComponent();
        }
    }
}
