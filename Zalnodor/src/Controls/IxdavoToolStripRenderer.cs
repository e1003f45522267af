/*
 * Draws every ToolStrip with square corners and leaves out the border only for StatusStrip
 * controls, so all other strips get the professional renderer's default border.
 */
using System.Windows.Forms;

namespace Zalnodor.Controls
{
    /// <summary>
    /// アプリケーション全体の ToolStrip 描画。角を丸めず、ステータスバー類の枠線を描かない。
    /// </summary>
    public class IxdavoToolStripRenderer : ToolStripProfessionalRenderer
    {
        public IxdavoToolStripRenderer()
        {
            this.RoundedEdges = false;
        }

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            if (e.ToolStrip is StatusStrip)
            {
                return;
            }
            base.OnRenderToolStripBorder(e);
        }
    }
}
