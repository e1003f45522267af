using System;
using System.Windows.Forms;
using AxQTOControlLib;
using Zalnodor.Music.Player;
using Zalnodor.Utility;

namespace Zalnodor.Music.File
{
	/// <summary>
	/// QuickTime 再生ラッパクラス（WMPWrapper と同じ操作を QuickTime で行う）。
	/// Plays through the QuickTime thread's control (NonstopQTControl); without QuickTime it is
	/// unavailable and every call does nothing. Times are in seconds.
	/// </summary>
	class QTWrapper
	{
		/// <summary>動画を表示する QuickTime コントロール（メイン画面が設定する）</summary>
		public static AxQTControl VideoControl { get; set; }

		private IQTControlProxy _qt;
		private Timer _updateTimer;
		private VolumeControl _volumeControl = new VolumeControl();
		private bool _isAvailable;
		private bool _isReady;
		private bool _isZapPlay;
		private int _zapTime;
		private int _zapPlaybackTime = 30;
		private int _duration;
		private uint _originalVolume;
		private uint _playingTime;

		public event CurrentPositionChangedEventHandler OnCurrentPositionChanged;
		public event StopMusicPlaybackEventHandler OnStopMusicPlayback;

		public QTWrapper()
		{
			try
			{
				// The QuickTime thread exists only when QTML was initialized.
				if (QTThread._threads != null)
				{
					NonstopQTControl ctl = new NonstopQTControl();
					ctl.BeginInit();
					_qt = ctl;
					_isAvailable = true;
				}
			}
			catch (InvalidOperationException)
			{
				_qt = null;
			}
			_updateTimer = new Timer();
			_updateTimer.Interval = 100;
			_updateTimer.Tick += new EventHandler(UpdateTimer_Tick);
		}

		/// <summary>QuickTimeが使えればtrue</summary>
		public bool IsAvailable
		{
			get { return _isAvailable; }
		}

		/// <summary>QuickTimeのバージョン（使えなければ0）</summary>
		public int QuickTimeVersion
		{
			get { return _isAvailable ? _qt.QuickTimeVersion : 0; }
		}

		private IQTMovieProxy Movie
		{
			get { return _isReady ? _qt.Movie : null; }
		}

		/// <summary>現在位置（秒）</summary>
		private int currentSecond(IQTMovieProxy movie)
		{
			int scale = movie.TimeScale;
			return (scale > 0) ? movie.Time / scale : 0;
		}

		private void UpdateTimer_Tick(object sender, EventArgs e)
		{
			IQTMovieProxy movie = Movie;
			if (movie == null)
			{
				_updateTimer.Stop();
				return;
			}
			int now = currentSecond(movie);
			_playingTime = (uint)now * 1000;
			CurrentPositionChangedEvent(now);
			if (movie.Time >= movie.Duration || (_isZapPlay && _zapTime + _zapPlaybackTime < now))
			{
				Stop();
				StopMusicPlaybackEvent(PlaybackStopState.MediaEnded);
				return;
			}
			if (_isZapPlay && !_volumeControl.IsMute && (_volumeControl.isFading() || _volumeControl.isStart(_playingTime)))
			{
				applyVolume(_volumeControl.getVolume(_playingTime));
			}
		}

		private void CurrentPositionChangedEvent(int position)
		{
			if (OnCurrentPositionChanged != null)
			{
				OnCurrentPositionChanged(this, new CurrentPositionChangedEventArgs(position, _duration));
			}
		}

		private void StopMusicPlaybackEvent(PlaybackStopState state)
		{
			if (OnStopMusicPlayback != null)
			{
				OnStopMusicPlayback(this, new StopMusicPlaybackEventArgs(state, null));
			}
		}

		private void applyVolume(uint volume)
		{
			IQTMovieProxy movie = Movie;
			if (movie != null)
			{
				movie.AudioVolume = volume / 100f;
			}
		}

		/// <summary>
		/// 演奏ファイルを設定する
		/// </summary>
		/// <returns>演奏準備ができればtrue</returns>
		public bool SetFileInfo(string filePath, int zapTime, int zapPlaybackTime, int duration)
		{
			_isReady = false;
			if (!_isAvailable || filePath == null)
			{
				return false;
			}
			_updateTimer.Stop();
			_zapTime = zapTime;
			_zapPlaybackTime = zapPlaybackTime;
			_duration = duration;
			_qt.URL = filePath;
			_isReady = (_qt.Movie != null);
			return _isReady;
		}

		public void Play()
		{
			IQTMovieProxy movie = Movie;
			if (movie != null)
			{
				movie.Play(1.0f);
				_updateTimer.Start();
			}
		}

		public void Pause()
		{
			IQTMovieProxy movie = Movie;
			if (movie != null)
			{
				_updateTimer.Stop();
				movie.Pause();
			}
		}

		public void Stop()
		{
			IQTMovieProxy movie = Movie;
			if (movie != null)
			{
				_updateTimer.Stop();
				movie.Stop();
				movie.Time = 0;
				CurrentPositionChangedEvent(0);
				_playingTime = 0;
				_volumeControl.resetFade();
				applyVolume(_volumeControl.getVolume(_playingTime, _originalVolume));
			}
			_isZapPlay = false;
		}

		/// <summary>
		/// ザップ演奏（負の値は前回の値を使う）
		/// </summary>
		public void ZapPlay(int zapTime, int zapPlaybackTime)
		{
			IQTMovieProxy movie = Movie;
			if (movie == null)
			{
				return;
			}
			if (zapTime >= 0)
			{
				_zapTime = zapTime;
			}
			if (zapPlaybackTime >= 0)
			{
				_zapPlaybackTime = zapPlaybackTime;
			}
			_playingTime = (uint)_zapTime * 1000;
			_volumeControl.startFade(_playingTime, (uint)_zapPlaybackTime * 1000, _originalVolume);
			applyVolume(_volumeControl.getVolume(_playingTime));
			movie.Time = _zapTime * movie.TimeScale;
			CurrentPositionChangedEvent(_zapTime);
			movie.Play(1.0f);
			_updateTimer.Start();
			_isZapPlay = true;
		}

		public void ChangeZapTime(int zapTime, int zapPlaybackTime)
		{
			_zapTime = zapTime;
			_zapPlaybackTime = zapPlaybackTime;
			if (_isZapPlay)
			{
				_volumeControl.startFade((uint)zapTime * 1000, (uint)zapPlaybackTime * 1000, _originalVolume);
			}
		}

		public void ResetFadeInOutVolume()
		{
		}

		/// <summary>演奏ファイルを外す</summary>
		public void Reset()
		{
			if (_isAvailable)
			{
				_updateTimer.Stop();
				Stop();
				_isReady = false;
				_qt.URL = string.Empty;
			}
		}

		/// <summary>ザップ演奏中フラグ（外すとフェードを解除する）</summary>
		public bool IsZapPlay
		{
			get { return _isZapPlay; }
			set
			{
				_isZapPlay = value;
				if (value)
				{
					_volumeControl.startFade((uint)_zapTime * 1000, (uint)_zapPlaybackTime * 1000, _originalVolume);
					applyVolume(_volumeControl.getVolume(_playingTime));
				}
				else
				{
					_volumeControl.resetFade();
					applyVolume(_volumeControl.getVolume(_playingTime, _originalVolume));
				}
			}
		}

		/// <summary>音量（0～100）</summary>
		public int Volume
		{
			get { return _isAvailable ? (int)_originalVolume : 0; }
			set
			{
				_originalVolume = (uint)Math.Max(0, Math.Min(100, value));
				applyVolume(_volumeControl.getVolume(_playingTime, _originalVolume));
			}
		}

		public bool VolumeMute
		{
			get { return _volumeControl.IsMute; }
			set
			{
				_volumeControl.IsMute = value;
				IQTMovieProxy movie = Movie;
				if (movie != null)
				{
					movie.AudioMute = value;
				}
			}
		}

		/// <summary>演奏位置（秒）</summary>
		public int SeekTime
		{
			set
			{
				IQTMovieProxy movie = Movie;
				if (movie != null)
				{
					movie.Time = Math.Min(_duration, value) * movie.TimeScale;
					_playingTime = (uint)(movie.Time / Math.Max(1, movie.TimeScale)) * 1000;
				}
			}
		}
	}
}
