/*
 * Builds the search bar by running the designer setup, which places a white rounded panel holding
 * the search text box and buttons beside two icons.
 */
namespace Zalnodor.AppControls
{
    using System.Windows.Forms;
    using System.Drawing.Drawing2D;

    using Zalnodor.Controls;

    /// <summary>
    /// 分類：Zalnodor.AppControls
    /// API 名稱：AppSearchPanel
    /// 描述：應用程式優先使用搜尋區
    /// </summary>
    public partial class AppSearchPanel : AppControlBase
    {

        #region Constructors And Destructor

        /// <summary>
        /// 建構式
        /// </summary>
        public AppSearchPanel()
        {
            // The public child controls stay null until this call creates them.
            InitializeComponent();
        }
        #endregion
    }
}
