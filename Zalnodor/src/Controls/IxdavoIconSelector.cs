/*
 * An owner-drawn, multi-column list box that shows a table of images and reports the chosen image
 * through OnSelectedIconChanged. Setting IconImageTable refills the items and grows one shared
 * cell size to fit the largest image. DrawItem paints every cell at that size.
 * SelectedIndexChanged, and mouse-up with a non-left button, raise the event with the chosen
 * image. resetSelectState clears the selection and repaints.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
namespace Zalnodor.Controls
{
	public class IxdavoIconSelector : ListBox
	{
		private Image[] _imageTable;
		/// <summary>
		/// Width and height only ever grow, so loading a table of smaller images keeps the older,
		/// larger size for every cell.
		/// </summary>
		private int _imageWidth;
		private int _imageHeight;
		private SelectedIconChangedEventHandler _selectedIconChanged;
		private IContainer components;
		/// <summary>
		/// Padding in pixels around each image; with 32-pixel-high icons the selected highlight is
		/// 32 + 4 * 2 = 40 pixels tall.
		/// </summary>
		private int _margin = 4;
		
		public event SelectedIconChangedEventHandler OnSelectedIconChanged
		{
			add
			{
				SelectedIconChangedEventHandler selectedIconChangedEventHandler = this._selectedIconChanged;
				SelectedIconChangedEventHandler selectedIconChangedEventHandler2;
				// Compare-and-swap loop: it retries until no other thread replaced the delegate
				// between the read and the write, so concurrent subscriptions are not lost.
				do
				{
					selectedIconChangedEventHandler2 = selectedIconChangedEventHandler;
					selectedIconChangedEventHandler = System.Threading.Interlocked.CompareExchange<SelectedIconChangedEventHandler>(ref this._selectedIconChanged, (SelectedIconChangedEventHandler)System.Delegate.Combine(selectedIconChangedEventHandler2, value), selectedIconChangedEventHandler2);
				}
				while (selectedIconChangedEventHandler != selectedIconChangedEventHandler2);
			}
			remove
			{
				SelectedIconChangedEventHandler selectedIconChangedEventHandler = this._selectedIconChanged;
				SelectedIconChangedEventHandler selectedIconChangedEventHandler2;
				do
				{
					selectedIconChangedEventHandler2 = selectedIconChangedEventHandler;
					selectedIconChangedEventHandler = System.Threading.Interlocked.CompareExchange<SelectedIconChangedEventHandler>(ref this._selectedIconChanged, (SelectedIconChangedEventHandler)System.Delegate.Remove(selectedIconChangedEventHandler2, value), selectedIconChangedEventHandler2);
				}
				while (selectedIconChangedEventHandler != selectedIconChangedEventHandler2);
			}
		}
		public IxdavoIconSelector()
		{
			this.InitializeComponent();
			this.MouseUp += new MouseEventHandler(this.IxdavoIconSelector_MouseUp);
		}
		private void IxdavoIconSelector_MouseUp(object sender, MouseEventArgs ev)
		{
			// Non-left buttons re-run the selection handler directly, so the current icon is
			// reported again even when the index has not changed.
			if (ev.Button != MouseButtons.Left)
			{
				this.IxdavoIconSelector_SelectedIndexChanged(sender, ev);
			}
		}
		public void resetSelectState()
		{
			// Setting -1 clears the selection; if this raises SelectedIndexChanged, the handler
			// ignores the negative index.
			this.SelectedIndex = -1;
			this.Invalidate();
		}
		public Image[] IconImageTable
		{
			get
			{
				return this._imageTable;
			}
			set
			{
				// A null assignment is ignored and the previous table and items stay in place.
				if (value != null)
				{
					this._imageTable = value;
					base.Items.Clear();
					Image[] imageTable = this._imageTable;
					for (int i = 0; i < imageTable.Length; i++)
					{
						Image image = imageTable[i];
						// Reading each image's Size means a null entry in the array throws here,
						// partway through filling the items.
						if (this._imageWidth < image.Size.Width)
						{
							this._imageWidth = image.Size.Width;
						}
						if (this._imageHeight < image.Size.Height)
						{
							this._imageHeight = image.Size.Height;
						}
						base.Items.Add(image);
					}
				}
			}
		}
		private void IxdavoIconSelector_DrawItem(object sender, DrawItemEventArgs e)
		{
			// Skips any index outside the table, such as -1, so painting never indexes past the
			// array.
			if (this._imageTable != null && 0 <= e.Index && e.Index < this._imageTable.Length)
			{
				this.ixdavoIconSelector_DrawItemBackground(e);
				this.ixdavoIconSelector_DrawItemForeground(e);
			}
		}
		private void ixdavoIconSelector_DrawItemBackground(DrawItemEventArgs ev)
		{
			if ((ev.State & DrawItemState.Selected) == DrawItemState.Selected)
			{
				Rectangle bounds = ev.Bounds;
				// The highlight height comes from the image height plus margins, not from the item
				// bounds, so it matches the image area.
				Rectangle rectangle = new Rectangle(bounds.Left, ev.Bounds.Top, ev.Bounds.Width, this._imageHeight + this._margin * 2);
				LinearGradientBrush linearGradientBrush = new LinearGradientBrush(rectangle, Color.White, Color.SkyBlue, LinearGradientMode.ForwardDiagonal);
				try
				{
					ev.Graphics.FillRectangle(linearGradientBrush, rectangle);
					// Width and height are reduced by one because DrawRectangle draws one pixel
					// past the given size; this keeps the border inside the filled area.
					ev.Graphics.DrawRectangle(Pens.Blue, new Rectangle(rectangle.Left, rectangle.Top, rectangle.Width - 1, rectangle.Height - 1));
				}
				finally
				{
					if (linearGradientBrush != null)
					{
						((System.IDisposable)linearGradientBrush).Dispose();
					}
				}
				return;
			}
			Brush brush = new SolidBrush(this.BackColor);
			try
			{
				ev.Graphics.FillRectangle(brush, ev.Bounds);
			}
			finally
			{
				if (brush != null)
				{
					((System.IDisposable)brush).Dispose();
				}
			}
		}
		private void ixdavoIconSelector_DrawItemForeground(DrawItemEventArgs ev)
		{
			// Every image is drawn at the shared maximum size, so smaller images are stretched to
			// fit.
			ev.Graphics.DrawImage(this._imageTable[ev.Index], new Rectangle(ev.Bounds.Left + this._margin, ev.Bounds.Top + this._margin, this._imageWidth, this._imageHeight));
		}
		private void IxdavoIconSelector_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (this._imageTable != null)
			{
				if (0 <= this.SelectedIndex && this.SelectedIndex < this._imageTable.Length)
				{
					// The repaint only happens when there is at least one subscriber.
					if (this._selectedIconChanged != null)
					{
						this._selectedIconChanged(this, new SelectedIconChangedEventArgs(this._imageTable[this.SelectedIndex]));
						this.Invalidate();
					}
				}
			}
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(IxdavoIconSelector));
			base.SuspendLayout();
			componentResourceManager.ApplyResources(this, "$this");
			base.DrawMode = DrawMode.OwnerDrawFixed;
			base.MinimumSize = new System.Drawing.Size(80, 60);
			this.MultiColumn = true;
			base.DrawItem += new DrawItemEventHandler(this.IxdavoIconSelector_DrawItem);
			base.SelectedIndexChanged += new System.EventHandler(this.IxdavoIconSelector_SelectedIndexChanged);
			base.ResumeLayout(false);
		}
	}
}
