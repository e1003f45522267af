/*
 * Adds a row of star images to a menu item, drawn on top of the normal menu item rendering.
 * OnPaint reads StarImage and StarCount. Setting either property invalidates the item, so the
 * stars are redrawn with the new values. The components container is created by the constructor
 * and released by Dispose.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Zalnodor.Controls
{
    public class IxdavoToolStripFavariteMenuItem : ToolStripMenuItem
    {
        #region protect

        /// <summary>
        /// Created by InitializeComponent, and disposed only when Dispose is called with disposing
        /// set to true.
        /// </summary>
        private IContainer components;
        private Image _starImage;
        /// <summary>
        /// Starts at 1, so setting an image alone shows a single star. A count of zero or less
        /// draws nothing, because the loop body never runs.
        /// </summary>
        private int _starCount = 1;

        /// <summary>
        /// Disposes of resources used by the 
        /// <see cref="IxdavoToolStripFavariteMenuItem"/>.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged
        /// resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public IxdavoToolStripFavariteMenuItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raises the Paint event.
        /// </summary>
        /// <param name="e">A PaintEventArgs that contains the event 
        /// data.</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (this.StarImage != null)
            {
                // Centres the star vertically with integer halving. For an item 22 pixels high and
                // a 16 pixel image: 11 - 8 = 3, so the stars start at y = 3.
                int starImageHeight = this.Height >> 1;
                starImageHeight -= (StarImage.Height >> 1);
                // The first star sits at a fixed x of 35. Each later star moves right by its width
                // plus one pixel, so 16 pixel images land at x = 35, 52 and 69.
                Rectangle starImageRect = new Rectangle(35, starImageHeight, 
                    StarImage.Width, StarImage.Height);
                // 星を描く
                for (int i = 0; i < this.StarCount; i++)
                {
                    // 星を描く
                    e.Graphics.DrawImage(this.StarImage, starImageRect);
                    // 次の星を描く
                    starImageRect.X += (StarImage.Width + 1);
                }
            }
        }

        #region Properties

        /// <summary>
        /// お気に入り★イメージを取得/設定します。
        /// </summary>
        [Description("お気に入り★イメージを指定します。")]
        [Category("イメージ設定")]
        public Image StarImage
        {
            get
            {
                return _starImage;
            }
            set
            {
                _starImage = value;
                // Invalidating here is what makes a new image, or null, show up. With null,
                // OnPaint skips the stars entirely.
                this.Invalidate();
            }
        }
        
        /// <summary>
        /// お気に入り★イメージ数を取得/設定します。
        /// </summary>
        [Category("イメージ設定")]
        [Description("お気に入り★イメージ数を取得/設定します。")]
        public int StarCount
        {
            get
            {
                return _starCount;
            }
            set
            {
                _starCount = value;
                // The new count takes effect on the repaint requested here.
                this.Invalidate();
            }
        }
        #endregion
    }
}
