/*
 * A Windows Forms control that paints one of eight state images (unchecked or checked, each as
 * normal, hover, press or inactive) stretched over its client area. Over that it draws an optional
 * icon scaled into a 3-pixel inset, then the centred Text. The mouse overrides keep the hover and
 * pressed flags up to date and invalidate, so that OnPaint picks a new image through
 * GetButtonImage. A left release inside the control after a press flips the checked flag and
 * raises CheckedChange, but only when TwoState and AutoCheck are both on. Setting
 * UncheckedNormalImage, or any resize, pins the control to that image's size, and the Circlular
 * region style clips it to an ellipse built from the current size.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace Zalnodor.Controls
{
	/// <summary>
	/// ボタンにイメージを表示できるControlです
	/// </summary>
	public class IxdavoImageButton : System.Windows.Forms.Control, IButtonControl
	{
		// ボタンRegionのスタイル（形状）

		public enum ButtonRegionStyles 
		{ 
			/// <summary>
			/// Circlular makes the control apply SetCircleRegion; any other value clears Region, so
			/// the full rectangle is shown and hit-tested.
			/// </summary>
			Square=0,	//四角
			Circlular	//円
		};

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Set on a left press only while AllowClick is true and cleared on a left release. With
		/// _hoverd it picks the press image, so dragging out while holding shows the normal image
		/// and dragging back in shows the press image again.
		/// </summary>
		private bool _pressed;
		/// <summary>
		/// Updated by enter and leave, and also by OnMouseMove, which compares the pointer against
		/// ClientRectangle.
		/// </summary>
		private bool _hoverd;


		/// <summary>
		/// 再生・停止状態変化処理デリゲート
		/// </summary>
		public delegate void CheckedChangeEventHandler(object sender, System.EventArgs e);

		/// <summary>
		/// 再生・停止状態変化イベント
		/// </summary>
		[Category("アクション")]
		[Description("再生/停止状態イベントを発生します。")]
		public event CheckedChangeEventHandler CheckedChange;

		/// <summary>
		/// Any of these images may be null. GetButtonImage then returns null for that state and
		/// draws no background, with no fallback to another image.
		/// </summary>
		private System.Drawing.Image _uncheckedNormalImage;
		private System.Drawing.Image _uncheckedHoverImage;
		private System.Drawing.Image _uncheckedPressImage;
		private System.Drawing.Image _uncheckedInavtiveImage;
		private System.Drawing.Image _checkedNormalImage;
		private System.Drawing.Image _checkedHoverImage;
		private System.Drawing.Image _checkedPressImage;
		private System.Drawing.Image _checkedInavtiveImage;
		private System.Drawing.Image _iconImage;
		/// <summary>
		/// When false, mouse down never sets _pressed, so mouse up cannot toggle Checked; the
		/// MouseDown, Click and MouseClick events are also not raised.
		/// </summary>
		private bool _allowClick;
		private bool _twoState;
		private bool _checked;
		private IxdavoImageButton.ButtonRegionStyles _buttonRegionStyles;
		private bool _autoCheck;

		/// <summary>
		///Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Turns on user painting with double buffering, allows a transparent back colour, and
		/// repaints on every resize.
		/// </summary>
		public IxdavoImageButton()
		{
			//この呼び出しは、Windows.Forms Form デザイナで必要です。
			InitializeComponent();
            //ControlStyleを変更して、ちらつき防止のDoubleBufferを有効にする
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint,true);
			SetStyle(ControlStyles.UserPaint,true);
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			SetStyle(ControlStyles.ResizeRedraw, true);

			// The 24×24 default lasts only until UncheckedNormalImage is set, because its setter
			// and OnResize then pin Size to that image.
			Width=24;
			Height=24;
			_allowClick=true;
			_checked=false;
			_twoState=false;
			_autoCheck=true;
			_buttonRegionStyles=ButtonRegionStyles.Square;
			BackColor=Color.Transparent;
		}

		/// <summary>
		/// 描画処理
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			// The background image is stretched to the whole control whatever its own size; it
			// normally matches anyway because of the size pinning.
			Rectangle r=new Rectangle(0,0,this.Width,this.Height);
			System.Drawing.Image drawImage=GetButtonImage();
			if(drawImage!=null)
			{
				e.Graphics.DrawImage(drawImage,r);			
			}
			if(this.IconImage!=null)
			{
				Rectangle iconRect=GetDrawIconImageRect(r,this.IconImage);
				e.Graphics.DrawImage(this.IconImage,iconRect);		
			}
			if(this.Text!=null)
			{
				// A 1-pixel inset; NoPrefix draws '&' literally instead of as a mnemonic
				// underline.
				Rectangle textRect=new Rectangle(1,1,this.Width-2,this.Height-2);
				TextRenderer.DrawText(
					e.Graphics,
					this.Text,
					this.Font,
					textRect,
					this.ForeColor,
					TextFormatFlags.HorizontalCenter |
					TextFormatFlags.VerticalCenter |
					TextFormatFlags.NoPrefix |
					TextFormatFlags.PreserveGraphicsClipping);
			}
		}

		protected override void OnMouseEnter(EventArgs eventargs)
		{
			this._hoverd=true;
			this.Invalidate();
			base.OnMouseEnter(eventargs);
		}

		protected override void OnMouseLeave(EventArgs eventargs)
		{
			this._hoverd=false;
			this.Invalidate();
			base.OnMouseLeave(eventargs);
		}

		protected override void OnMouseDown(MouseEventArgs mevent)
		{
			if(_allowClick)
			{
				if(mevent.Button==MouseButtons.Left)
				{
					this._pressed=true;
					this.Invalidate();
				}
				base.OnMouseDown(mevent);
			}
		}

		/// <summary>
		/// Moves outside the client rectangle clear _hoverd here, which switches a held press from
		/// the press image to the normal one.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			bool isIn=this.ClientRectangle.Contains(e.X,e.Y);
			if(isIn!=this._hoverd)
			{
				this._hoverd=isIn;
				this.Invalidate();
			}
			base.OnMouseMove (e);
		}

		/// <summary>
		/// base.OnMouseUp, and with it the MouseUp event, is reached only when a left release lands
		/// inside the control after a press; releases of other buttons, and releases outside, skip
		/// it.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs mevent)
		{
			//Button押下時に自分の領域にMouseがあったらCheckを変更してからOnMouseUpイベントを呼び出す
			if((mevent.Button&MouseButtons.Left)==MouseButtons.Left)
			{
				if(this.ClientRectangle.Contains(mevent.X,mevent.Y)&&this._pressed)
				{
					this._pressed=false;
					// The toggle writes _checked directly rather than through Checked, so it
					// raises CheckedChange itself before repainting.
					if(this._twoState)
					{
						if(_autoCheck)
						{
							if(this._checked)
							{
								this._checked=false;						
							}
							else
							{
								this._checked=true;						
							}
							this.OnCheckedChange(new EventArgs());
						}
					}
					this.Invalidate();
					base.OnMouseUp(mevent);
					return;
				}
			}
			// A release outside the control ends the press without touching the check state.
			if(mevent.Button==MouseButtons.Left)
			{
				this._pressed=false;
				this.Invalidate();
			}
		}
		
		/// <summary>
		/// PerformClick also comes through here, so AllowClick false blocks code-driven clicks too;
		/// handlers always receive EventArgs.Empty.
		/// </summary>
		protected override void OnClick(EventArgs e)
		{
			if(_allowClick)
			{
				base.OnClick(System.EventArgs.Empty);
			}
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			if(_allowClick)
			{
				base.OnMouseClick(e);
			}
		}

		/// <summary>
		/// While UncheckedNormalImage is set, any resize snaps back to that image's size. The
		/// nested Size assignment re-enters here with the size already matching, and the circular
		/// clip is rebuilt because it depends on Width and Height.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			if(this._uncheckedNormalImage!=null)
			{
				this.Size=new Size(this._uncheckedNormalImage.Width,this._uncheckedNormalImage.Height);
				if(this._buttonRegionStyles==ButtonRegionStyles.Circlular)
				{
					SetCircleRegion();
				}
				this.Invalidate();
			}
			base.OnResize (e);
		}

		/// <summary>
		/// Checked images are used only when TwoState and _checked are both true; otherwise the
		/// unchecked set is used even if _checked is true. For example, with TwoState on, checked,
		/// enabled and pressed but the pointer dragged out, _hoverd is false, so
		/// _checkedNormalImage is returned.
		/// </summary>
		private System.Drawing.Image GetButtonImage()
		{
			System.Drawing.Image drawImage=null;
			//チェック状態のとき
			if(_twoState&&_checked)
			{
				if(this.Enabled==false)
				{
					if(this._checkedInavtiveImage!=null)
						drawImage=this._checkedInavtiveImage;
				}
				else
				{
					//クリック状態であかつ、カーソルがこのコントロールにあるとき
					if(this._pressed&&this._hoverd)
					{
						if(this._checkedPressImage!=null)
							drawImage=this._checkedPressImage;				
					}
					//クリック状態ではないあかつ、カーソルがこのコントロールにあるとき
					else if(this._hoverd)
					{
						if(this._checkedHoverImage!=null)
							drawImage=this._checkedHoverImage;				
					}
					else
					{
						if(this._checkedNormalImage!=null)
							drawImage=this._checkedNormalImage;
					}
				}
				
			}

			//通常状態のとき
			else
			{
				//使用不可のとき
				if(this.Enabled==false)
				{
					if(this._uncheckedInavtiveImage!=null)
						drawImage=this._uncheckedInavtiveImage;
				}
				else
				{
					//クリック状態であかつ、カーソルがこのコントロールにあるとき
					if(this._pressed&&_hoverd)
					{
						if(this._uncheckedPressImage!=null)
							drawImage=this._uncheckedPressImage;				
					}
					//クリック状態ではないあかつ、カーソルがこのコントロールにあるとき
					else if(this._hoverd)
					{
						if(this._uncheckedHoverImage!=null)
							drawImage=this._uncheckedHoverImage;				
					}
					else
					{
						if(this._uncheckedNormalImage!=null)
							drawImage=this._uncheckedNormalImage;
					}
				}
			}
			return drawImage;
		}
		
		//コントロールの領域を円形にする
		private void SetCircleRegion()
		{
			// The ellipse extends one pixel past each edge, so for a 24×24 control it spans -1 to
			// 25 and keeps the outermost pixels of the image's curve.
			System.Drawing.Drawing2D.GraphicsPath path=new System.Drawing.Drawing2D.GraphicsPath();
			path.AddEllipse(new Rectangle(-1,-1,Width+2,Height+2));			
			this.Region=new Region(path);
		}

		/// <summary>
		/// Raised both by the Checked setter and by the mouse-up toggle; an override must call base
		/// to keep the event firing.
		/// </summary>
		protected virtual void OnCheckedChange(System.EventArgs e)
		{
			if(CheckedChange!=null)
			{
				CheckedChange(this,e);
			}
		}

		//アイコンイメージを描画する何の四角形をかえす
		private Rectangle GetDrawIconImageRect(Rectangle buttonRect,Image drawIconImage)
		{
			// Fits the icon's longer side to the 3-pixel inset and centres the shorter side. For a
			// 24×24 button and a 32×16 icon, the inset is 18×18 and scale is 18/32, so iconWidth
			// (the scaled height) is 9 and iconX (the top offset) is 12-4.5, giving (3,7,18,9). A
			// 16×32 icon gives (7,3,9,18).
			Rectangle res=Rectangle.Empty;

			//ボタン四角形の各余白3pixelをとった矩形
			Rectangle buttonIconRect=new Rectangle(3,3,buttonRect.Width-6,buttonRect.Height-6);

			float centerWidth=buttonRect.Width/2.0F;
			float centerHeight=buttonRect.Height/2.0F;
			if(drawIconImage.Width>drawIconImage.Height)
			{
				float scale=(float)(buttonIconRect.Width)/(float)(drawIconImage.Width);
				float iconWidth=drawIconImage.Height*scale;
				float iconX=centerHeight-iconWidth/2;
								
				res=new Rectangle(
					buttonIconRect.X, 
					(int)(iconX),
					buttonIconRect.Width,
					(int)iconWidth);
			}
			else
			{
				float scale=(float)(buttonIconRect.Height)/(float)(drawIconImage.Height);
				float iconHeight=drawIconImage.Width*scale;
				float iconY=centerWidth-iconHeight/2;
								
				res=new Rectangle(
					(int)(iconY), 
					buttonIconRect.Y,
					(int)iconHeight,
					buttonIconRect.Height);
			}
			return res;
		}

		/// <summary>
		/// Reapplies the circular clip once the control exists, provided an unchecked normal image
		/// is set; the size may have changed since RegionStyle was assigned.
		/// </summary>
		protected override void OnCreateControl()
		{
			base.OnCreateControl ();
			if(this._uncheckedNormalImage!=null)
			{
				if(this._buttonRegionStyles==ButtonRegionStyles.Circlular)
				{
					SetCircleRegion();
				}
			}
		}

		#region コントロールイメージプロパティ

		/// <summary>
		/// A non-null value resizes the control to the image, which runs OnResize and its snapping.
		/// Null leaves the current size in place and stops later resizes from snapping.
		/// </summary>
		[Category("ボタンイメージ")]
		[Description("アンチェック状態の通常ボタンイメージを取得/設定します。")]
		public System.Drawing.Image UncheckedNormalImage
		{
			get{return this._uncheckedNormalImage;}
			set
			{ 
				_uncheckedNormalImage=value;
				if(value!=null)
				{
					this.Size=new Size(this._uncheckedNormalImage.Width,this._uncheckedNormalImage.Height);
				}
				this.Invalidate();
			}
		}

		/// <summary>
		/// The other state images do not affect the control size; each is stretched to the current
		/// bounds when drawn.
		/// </summary>
		[Category("ボタンイメージ")]
		[Description("アンチェック状態のホバーボタンイメージを取得/設定します。")]
		public System.Drawing.Image UncheckedHoverImage
		{
			get{return this._uncheckedHoverImage;}
			set
			{ 
				this._uncheckedHoverImage=value;
				this.Invalidate();
			}
		}

		[Category("ボタンイメージ")]
		[Description("アンチェック状態の押下ボタンイメージを取得/設定します。")]
		public System.Drawing.Image UncheckedPressImage
		{
			get{return this._uncheckedPressImage;}
			set
			{ 
				this._uncheckedPressImage=value;
				this.Invalidate();
			}
		}

		[Category("ボタンイメージ")]
		[Description("アンチェック状態の使用不可ボタンイメージを取得/設定します。")]
		public System.Drawing.Image UncheckedInactiveImage
		{
			get{return this._uncheckedInavtiveImage;}
			set
			{ 
				this._uncheckedInavtiveImage=value;
				this.Invalidate();
			}
		}

		[Category("ボタンイメージ")]
		[Description("チェック状態の通常ボタンイメージを取得/設定します。")]
		public System.Drawing.Image CheckedNormalImage
		{
			get{return this._checkedNormalImage;}
			set
			{ 
				this._checkedNormalImage=value;
				this.Invalidate();
			}
		}

		[Category("ボタンイメージ")]
		[Description("チェック状態のホバーボタンイメージを取得/設定します。")]
		public System.Drawing.Image CheckedHoverImage
		{
			get{return this._checkedHoverImage;}
			set
			{ 
				this._checkedHoverImage=value;
				this.Invalidate();
			}
		}

		[Category("ボタンイメージ")]
		[Description("チェック状態の押下ボタンイメージを取得/設定します。")]
		public System.Drawing.Image CheckedPressImage
		{
			get{return this._checkedPressImage;}
			set
			{ 
				this._checkedPressImage=value;
				this.Invalidate();
			}
		}

		[Category("ボタンイメージ")]
		[Description("チェック状態の使用不可ボタンイメージを取得/設定します。")]
		public System.Drawing.Image CheckedInactiveImage
		{
			get{return this._checkedInavtiveImage;}
			set
			{ 
				this._checkedInavtiveImage=value;
				this.Invalidate();
			}
		}

		[Category("アイコンイメージ")]
		[Description("ボタン上に表示するアイコンイメージを取得/設定します。")]
		public System.Drawing.Image IconImage
		{
			get{return this._iconImage;}
			set
			{ 
				this._iconImage=value;
				this.Invalidate();
			}
		}

		#endregion


		#region コントロールプロパティ

		/// <summary>
		/// Only gates mouse and click handling; it does not block setting Checked from code, and it
		/// causes no repaint.
		/// </summary>
		[Category("動作")]
		[Description("マウスクリックイベントを発行するかどうかを示します。")]
		public bool AllowClick
		{
			get{return this._allowClick;}
			set{this._allowClick=value;}
		}

		/// <summary>
		/// Turning this off keeps _checked as it is; the unchecked images are simply shown until it
		/// is turned back on.
		/// </summary>
		[Category("動作")]
		[Description("2つの状態を表示できるかどうかを示します。")]
		public bool TwoState
		{
			get{return this._twoState;}
			set
			{
				if(this._twoState!=value)
				{
					this._twoState=value;
					this.Invalidate();
				}
			}
		}
						
		/// <summary>
		/// Raises CheckedChange only on a real change, and does so even when TwoState is off.
		/// </summary>
		[Category("表示")]
		[Description("チェックされた状態かどうかを示します。")]
		public bool Checked
		{
			get{return this._checked;}
			set
			{
				if(this._checked!=value)
				{
					this._checked=value;
					this.OnCheckedChange(new EventArgs());
					this.Invalidate();
				}
			}
		}
		
		/// <summary>
		/// The circular region uses the size current at the time of assignment; OnResize and
		/// OnCreateControl rebuild it later.
		/// </summary>
		[Category("動作")]
		[Description("ボタンの有効範囲のスタイルを設定/取得します。")]
		public IxdavoImageButton.ButtonRegionStyles RegionStyle
		{
			get{return this._buttonRegionStyles;}
			set
			{
				if(this._buttonRegionStyles!=value)
				{

					this._buttonRegionStyles=value;
					switch(this._buttonRegionStyles)
					{
						case ButtonRegionStyles.Circlular:	//円形
							SetCircleRegion();
							break;
						default:	//四角形とみなす
							this.Region=null;
							break;
					}
					this.Invalidate();			
				}
			}
		}

		/// <summary>
		/// With TwoState on and this off, clicks never toggle the state, so the owner must set
		/// Checked, for example from a Click handler.
		/// </summary>
		[Category("表示")]
		[Description("チェック状態を自動的に変化させるどうかを示します。")]
		public bool AutoCheck
		{
			get{return this._autoCheck;}
			set{this._autoCheck=value;}		
		}

		#endregion


		#region IButtonControl メンバ

		/// <summary>
		/// Always reports OK and ignores assignments; nothing in this class passes a result to a
		/// parent form.
		/// </summary>
		System.Windows.Forms.DialogResult System.Windows.Forms.IButtonControl.DialogResult
		{
			get
			{
				return DialogResult.OK;
			}
			set
			{
			}
		}

		/// <summary>
		/// Ignored, so being a form's default button changes nothing in the drawing.
		/// </summary>
		void System.Windows.Forms.IButtonControl.NotifyDefault(bool value)
		{
		}

		/// <summary>
		/// Goes through OnClick only, so a click from code or the keyboard never toggles Checked,
		/// even in two-state mode.
		/// </summary>
		void System.Windows.Forms.IButtonControl.PerformClick()
		{
			this.OnClick(EventArgs.Empty);
		}

		#endregion

	}
}
