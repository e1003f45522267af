using System;
using System.Windows.Forms;
using System.Drawing;

namespace Zalnodor.Controls
{
	/// <summary>
	/// Textbox control for song search screen
	/// </summary>
	public class IxdavoSearchTextBox : TextBox
	{

		/// <summary>
		/// Quiet period in milliseconds; a text change is reported only once typing has paused this
		/// long.
		/// </summary>
		private const int TIMER_INPUT_WATCH_INTERVAL = 250;

		/// <summary>
		/// Initializes a new instance of the <see cref="IxdavoSearchTextBox"/> class.
		/// </summary>
		public IxdavoSearchTextBox()
			: base()
		{
			InitializeComponent();

			_timerInputWatch.Interval = TIMER_INPUT_WATCH_INTERVAL;
			_timerInputWatch.Tick += new EventHandler(TimerInputWatch_Tick);
			// The timer is enabled and then stopped, so it stays idle until the first text change
			// starts it.
			_timerInputWatch.Enabled = true;
			_timerInputWatch.Stop();
		}

		private System.ComponentModel.IContainer components = null;
		private Timer _timerInputWatch = new Timer();
		private string _prevValue = string.Empty;
		private int nSetText;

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

		private void TimerInputWatch_Tick(object sender, EventArgs e)
		{
			_timerInputWatch.Stop();
			// Each keystroke restarts the timer and updates _prevValue, so this check passes only
			// when the text has stayed the same for a full interval.
			if (_prevValue == this.Text)
			{
				base.OnTextChanged(e);
			}

		}

		public new string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				// While this count is above zero, a text change is taken to come from code, and
				// onTextChanged reports it at once instead of waiting.
				nSetText++;
				try
				{
					base.Text = value;

				}
				finally
				{
					nSetText--;
				}
			}
		}

		public void SetFarvariteStar(int star, EventArgs e)
		{

			if ( star > 0 )
			{
				this.Text = star.ToString();
			}
			else
			{
				this.Text = "";
			}

			// This runs after the setter has returned and nSetText is back to zero, so this report
			// goes through the delay timer. It also runs when the control is hidden.
			onTextChanged(e);
		}

		private void onTextChanged(EventArgs e)
		{

			_timerInputWatch.Stop();
			_prevValue = null;
			_prevValue = this.Text;

			if (nSetText > 0)
			{
				TimerInputWatch_Tick(this, e);
			}
			else
			{
				_timerInputWatch.Start();
			}
		}

		protected override void  OnTextChanged(EventArgs e)
		{
			//text changed after control is visible only
			if (!this.Visible)
			{
				// A change made while the control is hidden is neither reported nor timed.
				return;
			}
			onTextChanged(e);
		}

		public bool ControlEnabled
		{
			get
			{

				// Only the exact colour Black reads as enabled. This property changes ForeColor
				// only, not Enabled.
				if (this.ForeColor == Color.Black)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			set
			{
				if (value)
				{
					this.ForeColor = Color.Black;
				}
				else
				{
					this.ForeColor = Color.Gray;
				}
			}
		}
	}
}
