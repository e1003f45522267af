/*
 * Provides a preview player with crossfade timing, built on the Windows Media Player ActiveX
 * control hosted as a child of this control. SetFileInfo loads a file without starting it, reads
 * its duration and derives fade points from the overlap time. Play then starts playback along with
 * a 100 ms timer. On each tick the current position is compared with those points to call the fade
 * steps, and the position is reported. The player's PlayStateChange event reports each stop as
 * either a media end or a user stop. If the control cannot be created, IsAvailable stays false and
 * the guarded members fall back to defaults.
 */
using System;
using System.Collections.Generic;
using AxWMPLib;
using System.Windows.Forms;

namespace Zalnodor.Music.Player
{
	/// <summary>
	/// PreviewWMP(WMP:Windows Media Player)
	/// microsoft Windows Media Player を使用する.
	/// </summary>
	class PreviewWMP : Control, IPreviewPlayer
	{
		/// <summary>
		/// Null when creation failed or after Dispose. Members guarded by IsAvailable do not touch
		/// it then.
		/// </summary>
		private AxWindowsMediaPlayer axWindowsMediaPlayer;
		private Timer _updateTimer;
		private CrossfadePreviewPlayState _playState;
		/// <summary>
		/// Set when the player reports media end, so the stopped state that follows is reported as
		/// MediaEnd instead of UserStop.
		/// </summary>
		private bool _mediaEndded;
		private bool _IsReady;
		private bool _IsAvailable;
		private double _fadeOutStartTime;
		private double _fadeInEndTime;
		private double _duration;
		private int _overlapTime;
		/// <summary>
		/// Seconds added past the fade-in end before a fade-in preview is cut off. The default is
		/// 5.
		/// </summary>
		private int _marginTime = 5;
		private bool _fadeIn;
		private int _maxFadeInCounter;
		private int _maxFadeOutCounter;
		private int _orgVolume;

		/// <summary>
		/// クロスフェードプレイヤーの再生位置が変更された時に発生するイベント
		/// </summary>
		public event CrossfadeCurrentPositionChangedEventHandler OnCurrentPositionChanged;

		/// <summary>
		/// クロスフェードプレイヤーの再生状態が変更された時に発生するイベント
		/// </summary>
		public event CrossfadePlayStateChangedEventHandler OnPlayStateChanged;
		/// <summary>
		/// コンストラクタ。

		/// </summary>
		public PreviewWMP()
		{
			// _IsAvailable is set only after the control is created and added. Any exception
			// therefore leaves it false, and the finally block skips wiring the timer and the
			// event.
			try
			{
				this.axWindowsMediaPlayer = new AxWMPLib.AxWindowsMediaPlayer();
				((System.ComponentModel.ISupportInitialize)(this.axWindowsMediaPlayer)).BeginInit();
				this.Controls.Add(this.axWindowsMediaPlayer);
				((System.ComponentModel.ISupportInitialize)(this.axWindowsMediaPlayer)).EndInit();
				_IsAvailable = true;
			}
			catch (System.Runtime.InteropServices.COMException)
			{
				// A COM failure removes the half-built child without showing any message, leaving
				// the player unavailable.
				if (axWindowsMediaPlayer != null)
				{
					this.Controls.Remove(this.axWindowsMediaPlayer);
					axWindowsMediaPlayer = null;
				}
			}
			catch (System.Exception ex)
			{
				MessageBox.Show(ex.Message, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				if (this.IsAvailable)
				{
					this.InitializeWMPWrapper();
				}
			}
		}

		//--------------------------------------------------------------
		// プロパティへのアクセス用
		//--------------------------------------------------------------

		/// <summary>
		/// プレビュー再生プレイヤータイプを取得します。(WMP)
		/// </summary>
		public PreviewPlayerType PlayerType { get { return PreviewPlayerType.WMP; } }
		/// <summary>
		/// 再生状態を取得します。
		/// </summary>
		public CrossfadePreviewPlayState PlayState { get { return _playState; } }

		//--------------------------------------------------------------
		// IDisposable
		//--------------------------------------------------------------

		public void ReleaseObject()
		{
			this.Dispose();
		}
		protected override void Dispose(bool disposing)
		{
			// The child player is removed and disposed only on explicit disposal, not on the
			// finalizer path.
			if (disposing && (axWindowsMediaPlayer != null))
			{
				this.Controls.Remove(this.axWindowsMediaPlayer);
				axWindowsMediaPlayer.Dispose();
				axWindowsMediaPlayer = null;
			}
			base.Dispose(disposing);
		}

		//--------------------------------------------------------------
		// wrapper method
		//--------------------------------------------------------------

		/// <summary>
		/// WindowsMediaPlayer 用の初期処理
		/// </summary>
		private void InitializeWMPWrapper()
		{
			// Position updates and fade steps are polled every 100 ms rather than driven by player
			// events.
			_updateTimer = new Timer();
			_updateTimer.Interval = 100;
			_updateTimer.Tick += new EventHandler(this.UpdateTimer_Tick);
			this.axWindowsMediaPlayer.PlayStateChange += new AxWMPLib._WMPOCXEvents_PlayStateChangeEventHandler(this.axWindowsMediaPlayer_PlayStateChange);
		}

		/// <summary>
		/// WMP: PlayStateChang イベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void axWindowsMediaPlayer_PlayStateChange(object sender, AxWMPLib._WMPOCXEvents_PlayStateChangeEvent e)
		{
			WMPLib.WMPPlayState state = (WMPLib.WMPPlayState)e.newState;
			switch (state)
			{
				case WMPLib.WMPPlayState.wmppsMediaEnded:
					// プレイヤーがメディアの終わりに到達すると呼び出されます。MediaEnded イベントは使用可能なイベントの一つですが、PlayState プロパティが wmppsMediaEnded に設定されている点に留意してください。
					_mediaEndded = true;
					break;
				case WMPLib.WMPPlayState.wmppsStopped:
					// Any stop ends polling. The flag set by the media-ended state decides which
					// stop type is reported, and clearing it makes the next stop default to
					// UserStop.
					_updateTimer.Stop();
					if (_mediaEndded)
					{
						_mediaEndded = false;
						PlayStateChangedEvent(CrossfadePreviewPlayState.Stop, CrossfadePreviewStopType.MediaEnd);
					}
					else
					{
						PlayStateChangedEvent(CrossfadePreviewPlayState.Stop, CrossfadePreviewStopType.UserStop);
					}
					CurrentPositionChangedEvent(this.axWindowsMediaPlayer.Ctlcontrols.currentPosition);
					break;
				case WMPLib.WMPPlayState.wmppsPaused:
				case WMPLib.WMPPlayState.wmppsPlaying:
				case WMPLib.WMPPlayState.wmppsScanForward:
				case WMPLib.WMPPlayState.wmppsScanReverse:
				case WMPLib.WMPPlayState.wmppsBuffering:
				case WMPLib.WMPPlayState.wmppsWaiting:
				case WMPLib.WMPPlayState.wmppsTransitioning:
				default:
					// 処理対象外
					break;
			}
		}
		/// <summary>
		/// WMP: UpdateTimerイベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void UpdateTimer_Tick(object sender, EventArgs e)
		{
			// In fade-in mode the clip plays from its start. With overlap 10 and MarginTime 5,
			// every tick past position 0 calls VolumeFadeIn. Ticks past 14 s also call
			// VolumeFadeOut, and past 15 s playback stops and is reported as a media end.
			if (_fadeIn)
			{
				if (axWindowsMediaPlayer.Ctlcontrols.currentPosition > 0)
					VolumeFadeIn();
				// 終了時点で落ちる恐れがあるので、１秒手前で再生ボリュームを調整する
				if (axWindowsMediaPlayer.Ctlcontrols.currentPosition > _fadeInEndTime + MarginTime - 1)
				{
					VolumeFadeOut();
				}
				if ((axWindowsMediaPlayer.Ctlcontrols.currentPosition > _fadeInEndTime + MarginTime))
				{
					// The automatic cut is reported once, as an end of media.
					_mediaEndded = true;
					Stop();
					if (_mediaEndded)
					{
						_mediaEndded = false;
						PlayStateChangedEvent(CrossfadePreviewPlayState.Stop, CrossfadePreviewStopType.MediaEnd);
					}
				}
			}
			else
			{
				// In the other mode, fading out starts at duration minus overlap. For a 200 s file
				// with overlap 10, positions above 190 call VolumeFadeOut and earlier ones call
				// VolumeFadeIn.
				if (axWindowsMediaPlayer.Ctlcontrols.currentPosition > _fadeOutStartTime)
				{
					VolumeFadeOut();
				}
				else
				{
					VolumeFadeIn();
				}
			}
			// Reported on every tick, so listeners see the position about ten times a second while
			// the timer runs.
			CurrentPositionChangedEvent(this.axWindowsMediaPlayer.Ctlcontrols.currentPosition);
		}

		/// <summary>
		/// 現在の再生位置を 1/100 秒単位で返す(WMP)
		/// </summary>
		/// <param name="currentPosition"></param>
		/// <returns></returns>
		private int CurrentTimeToSecond(double currentPosition)
		{
			// Truncates to hundredths of a second: 12.345 becomes 1234.
			int curPools = (int)(currentPosition * 100);
			return curPools;
		}

		//--------------------------------------------------------------
		// 再生状態変更：イベント通知
		//--------------------------------------------------------------
		/// <summary>
		/// 現在位置変更通知
		/// </summary>
		/// <param name="currentPosition"></param>
		private void CurrentPositionChangedEvent(double currentPosition)
		{
			if (OnCurrentPositionChanged != null)
			{
				CrossfadePreviewCurrentPositionChangedEventArgs args = new CrossfadePreviewCurrentPositionChangedEventArgs(currentPosition);
				OnCurrentPositionChanged(this, args);
			}
		}

		/// <summary>
		/// 再生状態変更通知
		/// </summary>
		/// <param name="state"></param>
		/// <param name="stopType"></param>
		private void PlayStateChangedEvent(CrossfadePreviewPlayState state, CrossfadePreviewStopType stopType)
		{
			// _playState is stored only when someone is subscribed, so PlayState keeps its old
			// value while there are no listeners.
			if (OnPlayStateChanged != null)
			{
				_playState = state;
				CrossfadePreviewPlayStateChangedEventArgs args = new CrossfadePreviewPlayStateChangedEventArgs(state, stopType);
				OnPlayStateChanged(this, args);
			}
		}

		//--------------------------------------------------------------
		//内部関数
		//--------------------------------------------------------------

		/// <summary>
		/// プレビュー再生ができるかどうか(WMP)
		/// IPreviewPLayer から継承しているプロパティのデフォルト値が true なので、
		/// このプロパティで再生可能状態かどうかを見る、
		/// </summary>
		private bool IsReady
		{
			get
			{
				return _IsReady;
			}
			set
			{
				_IsReady = value;
			}
		}
		/// <summary>
		/// ファイルの長さを取得して、当メソッド内で Duration をセットする。
		/// musicEditorで再生される形式を予め知っておく必要あり。
		/// </summary>
		/// <param name="filePath"> プレビューするファイルのパス</param>
		private bool GetMediaInfo(string filePath)
		{
			bool success = false;
			// With autoStart off, assigning URL loads the file without starting playback. Play
			// starts it later.
			axWindowsMediaPlayer.settings.autoStart = false;
			axWindowsMediaPlayer.URL = filePath;
			// newMedia supplies the duration in seconds. A null result leaves IsReady false, and
			// the call reports failure.
			WMPLib.IWMPMedia media = axWindowsMediaPlayer.newMedia(filePath);
			if (media != null)
			{
				_duration = media.duration;
				IsReady = true;
				success = true;
			}
			return success;

		}

		/// <summary>
		/// Windows Media Player が利用可能な状態かどうかを取得する
		/// </summary>
		internal bool IsAvailable { get { return _IsAvailable; } }

		/// <summary>
		/// プレイヤーのバージョンを取得する
		/// </summary>
		internal string Version
		{
			get
			{
				if (IsAvailable)
					return axWindowsMediaPlayer.versionInfo;
				else
					return null;
			}
		}
		//--------------------------------------------------------------
		// プレビュー再生プレイヤー他のファンクション
		//--------------------------------------------------------------

		/// <summary>
		/// プレビュー再生開始
		/// </summary>
		public void Play()
		{
			// Unlike Stop and Pause, this does not check IsReady. It always starts polling and
			// reports Playing.
			axWindowsMediaPlayer.Ctlcontrols.play();
			_updateTimer.Start();
			PlayStateChangedEvent(CrossfadePreviewPlayState.Playing, CrossfadePreviewStopType.Empty);
		}
		/// <summary>
		/// プレビュー再生再開
		/// </summary>
		public void ResumePlay()
		{
			axWindowsMediaPlayer.Ctlcontrols.play();
			_updateTimer.Start();
			PlayStateChangedEvent(CrossfadePreviewPlayState.Playing, CrossfadePreviewStopType.Empty);
		}

		/// <summary>
		/// プレビュー再生停止
		/// </summary>
		public void Stop()
		{
			// Before a file is loaded this does nothing. Reporting the stop is left to the
			// PlayStateChange handler, not done here.
			if (IsReady)
			{
				axWindowsMediaPlayer.Ctlcontrols.stop();
			}
		}

		/// <summary>
		/// プレビュー再生一時停止
		/// </summary>
		public void Pause()
		{
			if (IsReady)
			{
				axWindowsMediaPlayer.Ctlcontrols.pause();
				PlayStateChangedEvent(CrossfadePreviewPlayState.Pause, CrossfadePreviewStopType.Empty);
			}
		}

		/// <summary>
		/// 再生対象ファイルの再生時間(秒)
		/// </summary>
		public double Duration { get { return _duration; } }

		public int OverlapTime
		{
			get
			{
				return _overlapTime;
			}
			set
			{
				_overlapTime = value;
				// The fade points use the duration known at the time of assignment. For a 200 s
				// file, an overlap of 10 gives a fade-out start of 190 and a fade-in end of 10.
				_fadeOutStartTime = _duration - value;
				_fadeInEndTime = value;
			}
		}

		/// <summary>
		/// 終わりに加算しているマージン時間
		/// </summary>
		public int MarginTime { get {return _marginTime;} set { _marginTime = value; } }

		/// <summary>
		/// プレビューで指定した曲を先頭まで戻す
		/// </summary>
		public void Reset()
		{
			if (IsAvailable)
			{
				// The timer is stopped before the player, so no tick fades or reports position
				// after the reset.
				_updateTimer.Stop();
				Stop();
			}
		}

		/// <summary>
		/// プレビュー再生時の音量
		/// OperationInfo.Volume (0～100)
		/// </summary>
		public int Volume
		{
			get
			{
				if (IsAvailable)
					return axWindowsMediaPlayer.settings.volume;
				else
					return 0;
			}
			set
			{
				if (IsAvailable)
				{
					// Clamps the value to 0..100: 150 stores 100 and -5 stores 0. The clamped
					// value is also kept as the original volume.
					if (value > 100)
						axWindowsMediaPlayer.settings.volume = 100;
					else if (value < 0)
						axWindowsMediaPlayer.settings.volume = 0;
					else
						axWindowsMediaPlayer.settings.volume = value;
					_orgVolume = axWindowsMediaPlayer.settings.volume;
				}
			}
		}

		/// <summary>
		/// プレビュー再生をミュートさせるか
		/// </summary>
		public bool VolumeMute
		{
			get
			{
				if (IsAvailable)
					return axWindowsMediaPlayer.settings.mute;
				else
					return false;
			}
			set
			{
				if (IsAvailable)
				{
					axWindowsMediaPlayer.settings.mute = value;
				}
			}
		}
		/// <summary>
		/// 現在の再生位置
		/// </summary>
		public double CurrentPosition
		{
			get
			{
				if (IsReady)
				{
					return axWindowsMediaPlayer.Ctlcontrols.currentPosition;
				}
				return 0;
			}
			set
			{
				if (IsReady)
				{
					// Positions past the end are clamped to the duration; for example, 250 on a
					// 200 s file seeks to 200.
					if (_duration < value)
						axWindowsMediaPlayer.Ctlcontrols.currentPosition = _duration;
					else
						axWindowsMediaPlayer.Ctlcontrols.currentPosition = value;
				}
				return;
			}
		}

		/// <summary>
		/// 再生メディア情報を更新する
		/// </summary>
		/// <param name="filePath">ファイルパス</param>
		/// <returns></returns>
		public bool SetFileInfo(string filePath, int overlapTime, bool fadeIn)
		{
			bool success = false;
			// Cleared first, so a failed or skipped load leaves Stop, Pause and CurrentPosition
			// inert. A null path returns false and raises no event.
			IsReady = false;
			if (IsAvailable)
			{
				if (filePath != null)
				{
					_updateTimer.Stop();
					// OverlapTime is assigned before the new duration is read, so its fade points
					// use the previous file's duration. The two assignments after GetMediaInfo
					// recompute them with the new duration.
					OverlapTime = overlapTime;
					success = GetMediaInfo(filePath);
					_fadeIn = fadeIn;
					_fadeOutStartTime = _duration - overlapTime;
					_fadeInEndTime = overlapTime;
					// Ten times the overlap in seconds equals the number of 100 ms ticks across
					// the overlap, for example 100 for 10 s.
					_maxFadeInCounter = _maxFadeOutCounter = overlapTime * 10;
					_orgVolume = axWindowsMediaPlayer.settings.volume;
					// Ready is reported even when GetMediaInfo failed. The return value is what
					// tells the caller whether loading worked.
					PlayStateChangedEvent(CrossfadePreviewPlayState.Ready, CrossfadePreviewStopType.Empty);
				}

			}
			return success;
		}

		private void VolumeFadeIn()
		{
		}

		private void VolumeFadeOut()
		{
		}
	}
}
