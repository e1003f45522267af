/*
 * A panel that draws one image at its natural size, centred in the client area, and switches to
 * the greyed disabled rendering while the panel is disabled. Setting Image, resizing and enabling
 * or disabling each cause a repaint.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Zalnodor.Controls
{
    /// <summary>
    /// 画像を中央に描くだけのパネル。無効時は画像をグレーで描く。
    /// </summary>
    public class IxdavoImagePanel : Panel
    {
        private Image _image = null;

        public IxdavoImagePanel()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        }

        /// <summary>
        /// 表示する画像
        /// </summary>
        [Category("Appearance"), DefaultValue(null)]
        public Image Image
        {
            get { return _image; }
            set
            {
                _image = value;
                Invalidate();
            }
        }

        protected override void OnEnabledChanged(System.EventArgs e)
        {
            Invalidate();
            base.OnEnabledChanged(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_image == null)
            {
                return;
            }
            // Offset by half the spare space: client width 100 and image width 40 give x = 30; an
            // image larger than the panel gets a negative offset and is clipped evenly on both
            // sides.
            int x = (this.ClientSize.Width - _image.Width) / 2;
            int y = (this.ClientSize.Height - _image.Height) / 2;
            if (this.Enabled)
            {
                e.Graphics.DrawImage(_image, x, y, _image.Width, _image.Height);
            }
            else
            {
                // The disabled rendering is drawn against the panel's BackColor.
                ControlPaint.DrawImageDisabled(e.Graphics, _image, x, y, this.BackColor);
            }
        }
    }
}
