/*
 * Panel of player buttons and a volume control laid out by InitializeComponent; OnPaint draws a
 * bevelled frame across the client area.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Zalnodor.AppControls
{
    public partial class AppPlayerControlPanel : AppControlBase
    {
        public AppPlayerControlPanel()
        {
            InitializeComponent();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            ControlPaintFunctions.PaintBevelPanel(ClientRectangle, e.Graphics, 1, 1);
        }
    }
}
