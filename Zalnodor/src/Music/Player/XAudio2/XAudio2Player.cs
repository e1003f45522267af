using System;
using System.IO;
using System.Windows.Forms;
using Zalnodor.Music.Types;
using Zalnodor.Utility;

namespace Zalnodor.Music.Player.XAudio2
{
	/// <summary>
	/// XAudio2によるストリーミング再生プレイヤー。
	/// Requests go to the player and decoder threads through XAudio2Control; a UI timer reads back
	/// the play state every 100 ms and raises the events on the thread that created the player.
	/// Times are in seconds here, as for the other engines; XAudio2Control works in ms.
	/// </summary>
	internal class XAudio2Player : IStreamingPlayer
	{
		private XAudio2Control _control;
		private Timer _updateTimer;
		private bool _isAvailable;
		private bool _isVolumeMute;
		private bool _isFileSet;
		private bool _isFileMissing;
		private PLAY_STATUS _lastStatus = PLAY_STATUS.INVALID;

		public event CurrentPositionChangedEventHandler OnCurrentPositionChanged;
		public event StopMusicPlaybackEventHandler OnStopMusicPlayback;
		public event PlayerErrorHandler OnPlayerError;

		/// <summary>
		/// コンストラクタ（プレイヤー・デコーダースレッドを起動する）
		/// </summary>
		public XAudio2Player()
		{
			try
			{
				_control = new XAudio2Control();
				_isAvailable = _control.initialize();
			}
			catch (Exception e)
			{
				ExceptionLog.Write(e, "XAudio2Player");
				_isAvailable = false;
			}
			_updateTimer = new Timer();
			_updateTimer.Interval = 100;
			_updateTimer.Tick += new EventHandler(UpdateTimer_Tick);
			if (_isAvailable)
			{
				_updateTimer.Start();
			}
		}

		/// <summary>
		/// 再生状態を読み取り、位置・終了・エラーを通知する
		/// </summary>
		private void UpdateTimer_Tick(object sender, EventArgs e)
		{
			if (_control.CheckError || _isFileMissing)
			{
				_isFileMissing = false;
				if (OnPlayerError != null)
				{
					OnPlayerError(this, MusicLibraryType.StreamingPlayer, MusicLibraryError.UNKNOWN_ERROR);
				}
			}
			if (!_isFileSet)
			{
				return;
			}
			PLAY_STATUS status = _control.PlayStatus;
			PLAY_STATUS last = _lastStatus;
			_lastStatus = status;
			if (status == PLAY_STATUS.PLAY || status == PLAY_STATUS.SABI_PLAY || status != last)
			{
				raisePositionChanged();
			}
			// Only a change seen after playback began counts: a new file starts from INVALID.
			bool wasPlaying = (last == PLAY_STATUS.PLAY || last == PLAY_STATUS.SABI_PLAY);
			if (status == PLAY_STATUS.END && wasPlaying)
			{
				raiseStop(PlaybackStopState.MediaEnded);
			}
			else if (status == PLAY_STATUS.STOP && (wasPlaying || last == PLAY_STATUS.PAUSE))
			{
				raiseStop(PlaybackStopState.UserStop);
			}
		}

		private void raisePositionChanged()
		{
			if (OnCurrentPositionChanged != null)
			{
				OnCurrentPositionChanged(this, new CurrentPositionChangedEventArgs((int)(_control.Position / 1000), (int)(_control.Duration / 1000)));
			}
		}

		private void raiseStop(PlaybackStopState state)
		{
			if (OnStopMusicPlayback != null)
			{
				OnStopMusicPlayback(this, new StopMusicPlaybackEventArgs(state, null));
			}
		}

		/// <summary>再生</summary>
		public void Play()
		{
			if (_isFileSet)
			{
				_control.PlayStatus = PLAY_STATUS.PLAY;
			}
		}

		/// <summary>停止（該当箇所再生中は該当箇所の先頭、それ以外は曲の先頭に戻る）</summary>
		public void Stop()
		{
			if (_isFileSet)
			{
				_control.PlayStatus = PLAY_STATUS.STOP;
			}
		}

		/// <summary>一時停止</summary>
		public void Pause()
		{
			if (_isFileSet)
			{
				_control.PlayStatus = PLAY_STATUS.PAUSE;
			}
		}

		/// <summary>
		/// 該当箇所を設定する
		/// </summary>
		/// <param name="start">開始位置（秒）</param>
		/// <param name="duration">長さ（秒）</param>
		public void SetZapTime(UInt32 start, UInt32 duration)
		{
			SABI_INFO info;
			info.Start = unchecked(start * 1000);
			info.Duration = unchecked(duration * 1000);
			_control.SabiInfo = info;
		}

		/// <summary>該当箇所再生</summary>
		public void SabiPlay()
		{
			if (_isFileSet)
			{
				_control.PlayStatus = PLAY_STATUS.SABI_PLAY;
			}
		}

		/// <summary>
		/// 再生ファイルを設定する（存在しない場合は次のタイマーでエラー通知）
		/// </summary>
		public void SetFileInfo(string path)
		{
			_isFileSet = false;
			_lastStatus = PLAY_STATUS.INVALID;
			if (_isAvailable)
			{
				// Started again from the thread that plays, which by now has its message loop.
				_updateTimer.Stop();
				_updateTimer.Start();
			}
			if (string.IsNullOrEmpty(path) || !System.IO.File.Exists(path))
			{
				_isFileMissing = true;
				return;
			}
			_control.FilePath = path;
			_isFileSet = true;
		}

		/// <summary>再生をやめてファイルを外す</summary>
		public void Reset()
		{
			if (_isFileSet)
			{
				_control.PlayStatus = PLAY_STATUS.STOP;
			}
			_isFileSet = false;
			_isFileMissing = false;
			_lastStatus = PLAY_STATUS.INVALID;
		}

		/// <summary>スレッドを終了する</summary>
		public void Dispose()
		{
			_updateTimer.Stop();
			_updateTimer.Dispose();
			if (_control != null)
			{
				((IDisposable)_control).Dispose();
				_control = null;
			}
			_isAvailable = false;
		}

		public bool IsAvailable
		{
			get { return _isAvailable; }
		}

		public bool IsZapPlay
		{
			get { return _control.IsSabi; }
		}

		/// <summary>音量（0～100）</summary>
		public UInt32 Volume
		{
			get { return _control.Volume; }
			set { _control.Volume = value; }
		}

		public bool IsVolumeMute
		{
			get { return _isVolumeMute; }
			set
			{
				_isVolumeMute = value;
				_control.IsVolumeMute = value;
			}
		}

		/// <summary>再生位置（秒）</summary>
		public UInt32 PlayPosition
		{
			get { return _control.Position / 1000; }
			set { _control.Position = unchecked(value * 1000); }
		}
	}
}
