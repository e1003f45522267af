/*
 * A ToolStripButton that keeps its own mouse-hover flag and reports that flag as its Selected
 * state, so anything reading Selected sees the button as selected exactly while the pointer is
 * over it. The hover flag is set on mouse enter and cleared on mouse leave or when the button is
 * disabled. The button also holds four images for its normal, pressed, hover and inactive looks,
 * and each image setter invalidates the item so it repaints.
 */
namespace Zalnodor.Controls
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class IxdavoToolStripButton : ToolStripButton
    {
        private Image _buttonNormalImage;
        private Image _buttonPressedImage;
        private Image _buttonHoverImage;
        private Image _buttonInactiveImage;
        /// <summary>
        /// Set by OnMouseEnter and cleared by OnMouseLeave or on disable; it is the only value the
        /// Selected getter returns.
        /// </summary>
        private bool _mouseHover;
        private IContainer components;

        public IxdavoToolStripButton()
        {
            this.InitializeComponent();
        }

        [Category("ボタンイメージ設定"), Description("通常ボタンイメージを指定します。")]
        public Image NormalButtonImage
        {
            get
            {
                return this._buttonNormalImage;
            }
            set
            {
                this._buttonNormalImage = value;
                // Invalidate makes the item repaint after any image change, including a change to
                // null.
                base.Invalidate();
            }
        }

        [Category("ボタンイメージ設定"), Description("押下ボタンイメージを指定します。")]
        public Image PressedButtonImage
        {
            get
            {
                return this._buttonPressedImage;
            }
            set
            {
                this._buttonPressedImage = value;
                base.Invalidate();
            }
        }

        [Category("ボタンイメージ設定"), Description("Hoverボタンイメージを指定します。")]
        public Image HoverButtonImage
        {
            get
            {
                return this._buttonHoverImage;
            }
            set
            {
                this._buttonHoverImage = value;
                base.Invalidate();
            }
        }

        [Description("Inactiveボタンイメージを指定します。"), Category("ボタンイメージ設定")]
        public Image InactiveButtonImage
        {
            get
            {
                return this._buttonInactiveImage;
            }
            set
            {
                this._buttonInactiveImage = value;
                base.Invalidate();
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            this._mouseHover = true;
            base.OnMouseEnter(e);
            base.Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            // The flag check means the item only repaints when the hover state actually changes.
            if (this._mouseHover)
            {
                this._mouseHover = false;
                base.Invalidate();
            }
            base.OnMouseLeave(e);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            // If the button is disabled while hovered, this clears the flag and calls the base
            // leave handling directly, which skips this class's OnMouseLeave and its Invalidate.
            if (this.Enabled.Equals(false) && this._mouseHover)
            {
                this._mouseHover = false;
                base.OnMouseLeave(e);
            }
            base.OnEnabledChanged(e);
        }

        public override bool Selected
        {
            get
            {
                // This always yields _mouseHover: when base.Selected differs it returns the flag,
                // and otherwise base.Selected already equals the flag.
                if (!base.Selected.Equals(this._mouseHover))
                {
                    return this._mouseHover;
                }
                return base.Selected;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the container created in InitializeComponent.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
        }
    }
}
