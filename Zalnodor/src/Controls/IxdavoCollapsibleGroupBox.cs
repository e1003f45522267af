/*
 * Draws a group box with its own frame, a plus/minus image button at the top-left and its title,
 * and lets a left click on that button collapse or expand it. Toggling Collapsed saves the height
 * and shrinks the box to 15 pixels, or restores the saved height. It then disables or enables the
 * child controls, repaints and raises CollapseChanged. The button only reacts once ImagePlus is
 * set and a layout pass has run.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace Zalnodor.Controls
{
	public class IxdavoCollapsibleGroupBox : GroupBox
	{

		public delegate void GroupBoxCollapsedEventHandler(GroupBoxCollapsedEventArgs e);

		public event GroupBoxCollapsedEventHandler CollapseChanged;

		private bool _collapsed = false;
		private Color _frameColor = Color.FromArgb(208, 208, 191);
		/// <summary>
		/// Stays Empty until a layout pass runs with ImagePlus set, and while Empty, clicks are
		/// ignored.
		/// </summary>
		private Rectangle _drawButtunRect = Rectangle.Empty;
		private Image _imagePlus;
		private Image _imageMinus;
		/// <summary>
		/// Holds -1 until the first collapse, which stores the expanded height for restoring later.
		/// </summary>
		private int _orgHeight = -1;

		public IxdavoCollapsibleGroupBox()
		{
			InitializeComponent();
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{

			if (this.ImagePlus != null)
			{
				// The button size comes from ImagePlus only, and ImageMinus is drawn into the same
				// rectangle.
				_drawButtunRect = new Rectangle(7, 1, this.ImagePlus.Width, this.ImagePlus.Height);
			}

			base.OnLayout(levent);
		}

		protected override void OnPaint(PaintEventArgs e)
		{

			// The title is drawn last because it fills its own background, which hides the frame
			// line where the text sits.
			DrawFrame(e.Graphics);
			DrawButton(e.Graphics);
			DrawTitleText(e.Graphics);

		}

		protected override void OnMouseDown(MouseEventArgs e)
		{

			if( e.Button == MouseButtons.Left && _drawButtunRect != Rectangle.Empty && _drawButtunRect.Contains( e.Location))
			{
				Collapsed = !Collapsed;
			}

			base.OnMouseDown(e);
		}

		private void DrawFrame(Graphics g)
		{
			// The top edge sits 6 pixels down so the line runs behind the title. For example,
			// Width 100 and Height 50 give a rectangle of (1, 6, 98, 42).
			Rectangle rect = new Rectangle(1, 6, this.Width - 2, this.Height - 8);

			// The points cut each corner diagonally by 2 pixels, and the ninth point repeats the
			// first to close the outline.
			Point[] points = new Point[] { 
					new Point(rect.X + 2, rect.Y),
					new Point(rect.X + rect.Width - 2, rect.Y),
					new Point(rect.X + rect.Width, rect.Y + 2),
					new Point(rect.X + rect.Width, rect.Y + rect.Height - 2),
					new Point(rect.X + rect.Width - 2, rect.Y + rect.Height),
					new Point(rect.X + 2, rect.Y + rect.Height),
					new Point(rect.X, rect.Y + rect.Height - 2),
					new Point(rect.X, rect.Y + 2),
					new Point(rect.X + 2, rect.Y)
				};

			using (Pen framePen = new Pen(this.FrameColor))
			{
				g.DrawLines(framePen, points);
			}
		}

		private void DrawButton(Graphics g)
		{
			Image img = null;

			if (this.Collapsed)
			{
				img = this.ImagePlus;
			}
			else
			{
				img = this.ImageMinus;
			}
			if (img != null)
			{
				if (this.Enabled)
				{
					g.DrawImage(img, _drawButtunRect);

				}
				else
				{
					// When disabled, the image is drawn at its own size from the rectangle's
					// corner rather than scaled into the rectangle.
					ControlPaint.DrawImageDisabled(g, img, _drawButtunRect.X,
													_drawButtunRect.Y, this.BackColor);
				}
			}
		}

		private void DrawTitleText(Graphics e)
		{

			int xPos = 20;
			int yPos = 0;

			//string erase
			using (Brush gb = new SolidBrush(this.BackColor))
			{
				SizeF sz = e.MeasureString(this.Text, this.Font);
				Rectangle rect = new Rectangle(xPos, yPos, (int)sz.Width, (int)sz.Height);
				e.FillRectangle(gb, rect);
			}

			Color fontColor = this.ForeColor;
			if (!this.Enabled)
			{
				fontColor = SystemColors.GrayText;
			}

			//String PAint
			using (Brush gb = new SolidBrush(fontColor))
			{
				e.DrawString(this.Text, this.Font, gb, xPos, yPos);
			}

		}

		public Color FrameColor
		{
			get
			{
				return _frameColor;
			}
			set
			{
				_frameColor = value;
				this.Invalidate();
			}
		}

		public bool Collapsed
		{
			get
			{
				return _collapsed;
			}
			set
			{
				// Checking the old state keeps a second collapse from saving 15 over the real
				// height.
				bool wasCollapsed = _collapsed;
				_collapsed = value;
				if (value)
				{
					//Collapse
					if (!wasCollapsed)
					{
						_orgHeight = this.Height;
					}
					this.Height = 15;
				}
				else
				{
					//Extend
					if (wasCollapsed)
					{
						// Expanding a box that is not collapsed leaves its height as it is.
						this.Height = _orgHeight;
					}
				}

				// redraw control
				this.Invalidate();

				// Runs on every set, even when the value is unchanged, so the children's Enabled
				// states are overwritten each time.
				ControlEnabled();
				CollapsedEvent();
			}
		}

		/// <summary>
		/// Setting the image does not trigger a layout or a repaint.
		/// </summary>
		public Image ImagePlus
		{
			get
			{
				return _imagePlus;
			}
			set
			{
				_imagePlus = value;
			}
		}

		public Image ImageMinus
		{
			get
			{
				return _imageMinus;
			}
			set
			{
				_imageMinus = value;
			}
		}

		private void ControlEnabled()
		{

			foreach (Control con in this.Controls)
			{
				if (this.Collapsed)
				{
					con.Enabled = false;
				}
				else
				{
					con.Enabled = true;
				}
			}
		}

		private void CollapsedEvent()
		{

			if (CollapseChanged != null)
			{

				// This is the height difference between the expanded and collapsed states. For
				// example, a saved height of 120 gives 105.
				int hey = _orgHeight - 15;

				GroupBoxCollapsedEventArgs gbce = new GroupBoxCollapsedEventArgs(Collapsed, this.Height, hey);
				CollapseChanged(gbce);

			}
		}

		#region IDisposable メンバ

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		private System.ComponentModel.IContainer components = null;

		#endregion
	}
}
