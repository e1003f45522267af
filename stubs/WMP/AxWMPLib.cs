// Stands in for the Windows Media Player ActiveX control (AxWMPLib.dll, aximp of wmp.dll). A plain control that
// opens the URL it is given, reports the real duration of that file (read with TagLib#), moves its position with
// time while playing and raises the play-state events (and ErrorEvent for a file it can't open) on its UI thread,
// from a WinForms timer. No sound or picture is produced; a video pane shows the file name and the position.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using WMPLib;

namespace AxWMPLib
{
	public class _WMPOCXEvents_PlayStateChangeEvent
	{
		public int newState;

		public _WMPOCXEvents_PlayStateChangeEvent(int newState)
		{
			this.newState = newState;
		}
	}

	public delegate void _WMPOCXEvents_PlayStateChangeEventHandler(object sender, _WMPOCXEvents_PlayStateChangeEvent e);

	public class AxWindowsMediaPlayer : Control, ISupportInitialize
	{
		private readonly Timer _timer = new Timer();
		private readonly Stopwatch _clock = new Stopwatch();
		private string _url = string.Empty;
		private double _duration;
		private double _basePosition;
		private bool _pendingError;
		private WMPPlayState _playState = WMPPlayState.wmppsUndefined;

		public event _WMPOCXEvents_PlayStateChangeEventHandler PlayStateChange;
		public event EventHandler ErrorEvent;

		public AxWindowsMediaPlayer()
		{
			Ctlcontrols = new Controls(this);
			settings = new Settings();
			BackColor = Color.Black;
			ForeColor = Color.Gainsboro;
			_timer.Interval = 50;
			_timer.Tick += onTick;
		}

		/// <summary>
		/// (Re)starts the timer from the thread using the control, once that thread has its message queue.
		/// </summary>
		private void wake()
		{
			_timer.Stop();
			_timer.Start();
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		public Controls Ctlcontrols { get; private set; }
		public Settings settings { get; private set; }
		public WMPOpenState openState { get; private set; }
		public string versionInfo { get { return "12.0.0.0"; } }
		public string uiMode { get; set; }
		public bool windowlessVideo { get; set; }

		/// <summary>The file played; setting it opens the file (null or empty closes it).</summary>
		public string URL
		{
			get { return _url; }
			set
			{
				setState(WMPPlayState.wmppsUndefined, false);
				_clock.Reset();
				_basePosition = 0;
				_pendingError = false;
				_url = value ?? string.Empty;
				if (_url.Length == 0)
				{
					openState = WMPOpenState.wmposUndefined;
					_duration = 0;
					Invalidate();
					return;
				}
				wake();
				Media media = new Media(_url);
				_duration = media.duration;
				if (!media.IsOpenable)
				{
					// Reported later, from the timer, like the real control does.
					openState = WMPOpenState.wmposMediaOpening;
					_pendingError = true;
					return;
				}
				openState = WMPOpenState.wmposMediaOpen;
				setState(WMPPlayState.wmppsReady, true);
				if (settings.autoStart)
				{
					Ctlcontrols.play();
				}
				Invalidate();
			}
		}

		public IWMPMedia newMedia(string url)
		{
			return new Media(url);
		}

		private double position
		{
			get { return Math.Min(_duration, _basePosition + _clock.Elapsed.TotalSeconds); }
		}

		private void setState(WMPPlayState state, bool raise)
		{
			if (_playState == state)
			{
				return;
			}
			_playState = state;
			if (raise && PlayStateChange != null)
			{
				PlayStateChange(this, new _WMPOCXEvents_PlayStateChangeEvent((int)state));
			}
		}

		private void onTick(object sender, EventArgs e)
		{
			if (_pendingError)
			{
				_pendingError = false;
				if (ErrorEvent != null)
				{
					ErrorEvent(this, EventArgs.Empty);
				}
			}
			if (_playState == WMPPlayState.wmppsPlaying)
			{
				if (position >= _duration)
				{
					_clock.Reset();
					_basePosition = 0;
					setState(WMPPlayState.wmppsMediaEnded, true);
					setState(WMPPlayState.wmppsStopped, true);
				}
				if (Visible)
				{
					Invalidate();
				}
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (_url.Length == 0)
			{
				return;
			}
			TimeSpan now = TimeSpan.FromSeconds(Math.Floor(position));
			string text = string.Format("{0}\n{1}", System.IO.Path.GetFileName(_url), now);
			using (Brush brush = new SolidBrush(ForeColor))
			{
				e.Graphics.DrawString(text, Font, brush, ClientRectangle,
					new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center });
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_timer.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>Play, pause, stop and the position in seconds.</summary>
		public class Controls
		{
			private readonly AxWindowsMediaPlayer _owner;

			internal Controls(AxWindowsMediaPlayer owner)
			{
				_owner = owner;
			}

			public double currentPosition
			{
				get { return _owner.openState == WMPOpenState.wmposMediaOpen ? _owner.position : 0; }
				set
				{
					if (_owner.openState != WMPOpenState.wmposMediaOpen)
					{
						return;
					}
					_owner._basePosition = Math.Max(0, Math.Min(_owner._duration, value));
					if (_owner._clock.IsRunning)
					{
						_owner._clock.Restart();
					}
					else
					{
						_owner._clock.Reset();
					}
				}
			}

			public void play()
			{
				if (_owner.openState != WMPOpenState.wmposMediaOpen)
				{
					if (_owner._url.Length > 0)
					{
						_owner._pendingError = true;
						_owner.wake();
					}
					return;
				}
				_owner._clock.Start();
				_owner.wake();
				_owner.setState(WMPPlayState.wmppsPlaying, true);
			}

			public void pause()
			{
				if (_owner._playState != WMPPlayState.wmppsPlaying)
				{
					return;
				}
				_owner._basePosition = _owner.position;
				_owner._clock.Reset();
				_owner.setState(WMPPlayState.wmppsPaused, true);
			}

			public void stop()
			{
				_owner._basePosition = 0;
				_owner._clock.Reset();
				bool wasActive = _owner._playState == WMPPlayState.wmppsPlaying || _owner._playState == WMPPlayState.wmppsPaused;
				_owner.setState(WMPPlayState.wmppsStopped, wasActive);
			}
		}

		/// <summary>Player settings: volume 0 to 100, mute and auto start.</summary>
		public class Settings
		{
			private int _volume = 50;

			public int volume
			{
				get { return _volume; }
				set { _volume = Math.Max(0, Math.Min(100, value)); }
			}

			public bool mute { get; set; }
			public bool autoStart { get; set; } = true;
		}

		private class Media : IWMPMedia
		{
			public readonly bool IsOpenable;

			public Media(string url)
			{
				sourceURL = url;
				try
				{
					using (TagLib.File file = TagLib.File.Create(url))
					{
						duration = file.Properties.Duration.TotalSeconds;
						IsOpenable = true;
					}
				}
				catch (Exception)
				{
					// Missing, unreadable or of a kind TagLib# does not know: no duration.
					IsOpenable = System.IO.File.Exists(url) && duration > 0;
				}
			}

			public double duration { get; private set; }
			public string sourceURL { get; private set; }
		}
	}
}
