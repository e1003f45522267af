/*
 * Hosts a Windows Media Player ActiveX control and exposes play, pause, stop, seek and volume
 * calls. It also offers a zap mode that plays a window of a track, starting at a set second and
 * lasting a set number of seconds, with a fade driven by VolumeControl. SetFileInfo must succeed
 * first: it loads the file without starting it and sets the ready flag that guards the playback
 * calls. While playing, a 100 ms timer reports the position through OnCurrentPositionChanged and,
 * in zap mode, applies the fade volume and stops the track when the window is over. Stop
 * notifications come from the player's state changes, which tell a natural or zap end apart from a
 * user stop by a flag set beforehand.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Zalnodor.Utility;

namespace Zalnodor.Music.Player
{
    /// <summary>
    /// WindowsMediaPlayerReference ラッパクラス
    /// </summary>
    class WMPWrapper : Control
    {
        /// <summary>
        /// 依存性注入用のデリゲート定義
        /// </summary>
        public static FunctionDelegate<AxWMPLib.AxWindowsMediaPlayer, WMPWrapper>
                                    ControlBuilderInjection;
        #region Private Member
        // プレイヤー
        private AxWMPLib.AxWindowsMediaPlayer axWindowsMediaPlayer;
        // ザップ開始位置
        private int _zapTime;
        // ザップ演奏時間
        private int _zapPlaybackTime = 30; //30秒ザップがデフォルト 
        // 楽曲長
        private int _duration;
        // 表示更新タイマー
        private Timer _updateTimer;
        // ザッピング再生中フラグ
        private bool _IsZapPlay;
        /// <summary>
        /// Holds the mute flag and fade state; every volume written to the player is taken from its
        /// getVolume for the current playing time.
        /// </summary>
        private VolumeControl _volumeControl=new VolumeControl();

        // プライア設定のボリュームボリューム
        private uint _originalVolume;
        // 演奏開始からの時間
        private uint _playingTime;

        /// <summary>
        /// Set when the player reports the media ended or the zap window runs out, so the next stop
        /// is reported as MediaEnded rather than UserStop; cleared once that report is made.
        /// </summary>
        private bool _mediaEndded;
        #endregion

        #region Event Handler
        /// <summary>
        /// カレントポジション変更通知イベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void CurrentPositionChangedEventHandler(object sender, CurrentPositionChangedEventArgs e);
        /// <summary>
        /// 再生終了通知イベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        internal delegate void StopMusicPlaybackEventHandler(object sender, StopMusicPlaybackEventArgs e);

        #endregion

        #region Event
        /// <summary>
        /// カレントポジション変更通知イベント
        /// </summary>
        public event CurrentPositionChangedEventHandler OnCurrentPositionChanged;
        /// <summary>
        /// 再生終了通知イベント
        /// </summary>
        internal event StopMusicPlaybackEventHandler OnStopMusicPlayback;

        #endregion
        /// <summary>
        /// Starts as an empty delegate so it can be invoked without a null check; subscribers are
        /// combined into it through OnPlayerError.
        /// </summary>
        private PlayerErrorHandler _playerErrorHandler = delegate { };
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public WMPWrapper()
        {
            // Any failure leaves IsAvailable false and skips InitializeWMPWrapper. SetFileInfo
            // checks availability, so IsReady cannot become true and the ready-guarded calls do
            // nothing.
            try
            {
                // 依存性注入されている場合
                if (ControlBuilderInjection != null)
                {
                    // 依存性注入用のデリゲートのファンクションを呼び出し
                    axWindowsMediaPlayer = ControlBuilderInjection.Invoke(this);
                    _IsAvailable = true;
                }
                else
                {
                    // Create
                    axWindowsMediaPlayer = new AxWMPLib.AxWindowsMediaPlayer();
                    axWindowsMediaPlayer.BeginInit();
                    this.Controls.Add(axWindowsMediaPlayer);
                    axWindowsMediaPlayer.EndInit();
                    _IsAvailable = true;
                }
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                if (axWindowsMediaPlayer != null)
                {
                    this.Controls.Remove(axWindowsMediaPlayer);
                    axWindowsMediaPlayer = null;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ProductName,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if (IsAvailable)
                {
                    InitializeWMPWrapper();
                }
            }
        }
        /// <summary>
        /// 各種初期化
        /// </summary>
        private void InitializeWMPWrapper()
        {
            // View update
            _updateTimer = new Timer();
            // 100 ms gives ten position updates a second and sets how finely the zap end and fade
            // are checked.
            _updateTimer.Interval = 100;
            _updateTimer.Tick += 
                new EventHandler(UpdateTimer_Tick);
            axWindowsMediaPlayer.PlayStateChange +=
                new AxWMPLib._WMPOCXEvents_PlayStateChangeEventHandler
                    (axWindowsMediaPlayer_PlayStateChange);
            // Every player error is reported as UNKNOWN_ERROR, with this wrapper as sender.
            axWindowsMediaPlayer.ErrorEvent += 
                delegate(object sender, EventArgs arg) 
                { _playerErrorHandler(this, MusicLibraryType.WindowsMediaPlayer, 
                    MusicLibraryError.UNKNOWN_ERROR); };
        }
        /// <summary>
        /// プレイヤーステータス変更通知イベントのハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void axWindowsMediaPlayer_PlayStateChange(object sender,
            AxWMPLib._WMPOCXEvents_PlayStateChangeEvent e)
        {           
            switch (e.newState)
            {                
                // Only records the end; the notification is raised when the Stopped state arrives.
                case (int)WMPLib.WMPPlayState.wmppsMediaEnded:
                    _mediaEndded = true;
                    break;
                // 再生終了
                case (int)WMPLib.WMPPlayState.wmppsStopped:
                    // Stops position updates, reports why playback stopped, then reports the final
                    // position.
                    _updateTimer.Stop();
                    if (_mediaEndded)
                    {
                        _mediaEndded = false;
                        StopMusicPlaybackEvent(PlaybackStopState.MediaEnded, null);
                    }
                    else
                    {
                        StopMusicPlaybackEvent(PlaybackStopState.UserStop, null);
                    }
                    CurrentPositionChangedEvent((int)
                            axWindowsMediaPlayer.Ctlcontrols.currentPosition);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// タイマーイベントのハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void UpdateTimer_Tick(object sender, EventArgs e)
        {
            // Position is reported in truncated whole seconds while _playingTime keeps
            // milliseconds; 12.345 s gives now = 12 and _playingTime = 12345.
            int now = (int)axWindowsMediaPlayer.Ctlcontrols.currentPosition;
            _playingTime = (uint)(axWindowsMediaPlayer.Ctlcontrols.currentPosition*1000);
            // Timeイベント通知
            CurrentPositionChangedEvent(now);

            // 終了チェック
            if (IsZapPlayEndTime(now))
            {
                // The flag is set before Stop so that, if the Stopped state is handled during that
                // call, it is reported as MediaEnded. The check afterwards raises the event here
                // only if that handler has not already consumed the flag.
                _mediaEndded = true;
                Stop();
                if (_mediaEndded)
                {
                    _mediaEndded = false;
                    StopMusicPlaybackEvent(PlaybackStopState.MediaEnded, null);
                }
            }
        }
        /// <summary>
        /// current_positionを100倍して返します
        /// </summary>
        /// <param name="currentPosition"></param>
        /// <returns></returns>
        private int CurrentTimeToSecond(double currentPosition)
        {
            // Example: 1.234 gives 123.
            int currentTime = (int)(currentPosition*100);
            return currentTime;
        }

        /// <summary>
        /// ZAP演奏終了チェック
        /// </summary>
        /// <param name="now">現在の演奏位置(秒)</param>
        /// <returns></returns>
        private bool IsZapPlayEndTime(int now)
        {
            if (_IsZapPlay)
            {
                // The window ends only once the position passes start plus length; with start 60
                // and length 30, the tick at 91 seconds ends it and 90 does not.
                if(_zapTime + _zapPlaybackTime < now){
                    return true;
                }else if(_volumeControl.IsMute){
                    return false;
                }else if (_volumeControl.isFading() || _volumeControl.isStart(_playingTime))
                {
                    // Otherwise the volume is recomputed from VolumeControl when it reports
                    // isFading or isStart for the current millisecond time.
                    axWindowsMediaPlayer.settings.volume = (int)_volumeControl.getVolume(_playingTime);
                }
                return false;
            }
            return false;
        }
        /// <summary>
        /// カレントポジション変更通知
        /// </summary>
        /// <param name="currentPosition">再生中の時間の秒単位の値</param>
        private void CurrentPositionChangedEvent(int currentPosition)
        {
            if (OnCurrentPositionChanged != null)
            {
                int position = currentPosition ;
                CurrentPositionChangedEventArgs cpe = new 
                    CurrentPositionChangedEventArgs(position,
                    _duration);
                // The duration sent along is the one given to SetFileInfo, not read from the
                // player.
                OnCurrentPositionChanged(this, cpe);
            }
        }
        /// <summary>
        /// 再生終了通知
        /// </summary>
        /// <param name="state">再生停止状態</param>
        /// <param name="userData"></param>
        private void StopMusicPlaybackEvent(PlaybackStopState state, object userData)
        {
            if (OnStopMusicPlayback != null)
            {
                StopMusicPlaybackEventArgs smpe = new 
                    StopMusicPlaybackEventArgs(state, userData);
                OnStopMusicPlayback( this, smpe);
            }
        }
        /// <summary>
        /// 演奏準備完了
        /// </summary>
        private bool _IsReady;
        private bool IsReady
        {            
            get
            {
                return _IsReady;
            }
            set
            {
                this._IsReady = value;
            }
        }
        /// <summary>
        /// 演奏準備完了
        /// </summary>        
        private bool GetMediaInfo(string filePath)
        {
            bool result = false;
            // Turning off autoStart before assigning URL keeps the file from starting as soon as
            // it loads.
            axWindowsMediaPlayer.settings.autoStart = false;
            axWindowsMediaPlayer.URL = filePath;

            // Ready means only that newMedia returned an object for the path.
            WMPLib.IWMPMedia media = axWindowsMediaPlayer.newMedia(filePath);
            if (media != null)
            {  
                IsReady = true;
                result = true;
            }
            return result;
        }
        private bool _IsAvailable;
        /// <summary>
        /// Windows Media Playerが利用可能かを取得する
        /// </summary>
        internal bool IsAvailable
        {
            get
            {
                return _IsAvailable;
            }
        }
        /// <summary>
        /// Windows Media Playerのバージョンを取得する
        /// </summary>
        internal string Version
        {
            get
            {
                if (IsAvailable)
                {
                    return axWindowsMediaPlayer.versionInfo;
                }
                else
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// 再生を開始します
        /// </summary>
        public void Play()
        {
            // Play, Pause and Stop act only after a successful SetFileInfo; otherwise they do
            // nothing, except that Stop still clears the zap flag.
            if (IsReady)
            {
                axWindowsMediaPlayer.Ctlcontrols.play();
                _updateTimer.Start();
            }
        }
        /// <summary>
        /// 再生を停止します
        /// </summary>
        public void Stop() 
        {
            if (IsReady)
            {
                _updateTimer.Stop();
                axWindowsMediaPlayer.Ctlcontrols.stop();
                // Reports the position after stopping, then rewinds the millisecond time to 0 and
                // restores the unfaded volume.
                CurrentPositionChangedEvent((int)
                    axWindowsMediaPlayer.Ctlcontrols.currentPosition);
                _playingTime = 0;
                resetVolumeFade(_playingTime, _originalVolume);
            }
            _IsZapPlay = false ;
        }

        /// <summary>
        /// 再生を一時停止します
        /// </summary>
        public void Pause() 
        {
            if (IsReady)
            {
                _updateTimer.Stop();
                axWindowsMediaPlayer.Ctlcontrols.pause();
            }
        }
        private void ZapPlay()
        {
            // ザップ演奏
            ZapPlay(_zapTime, _zapPlaybackTime); 
        }
        /// <summary>
        /// ザップ演奏を開始します
        /// </summary>
        /// <param name="zapTime"></param>
        /// <param name="zapPlaybackTime"></param>
        public void ZapPlay(int zapTime, int zapPlaybackTime)
        {
            if (IsReady)
            {
                if (zapTime >= 0)
                {
                    _zapTime = zapTime;
                }
                if (zapPlaybackTime >= 0)
                {
                    _zapPlaybackTime = zapPlaybackTime;
                }
                // The fade is set up for the window in milliseconds, and the volume for the start
                // position is applied before play begins. Example: ZapPlay(60, 30) passes start
                // 60000 ms, length 30000 ms and current time 60000 ms.
                _playingTime = (uint)(_zapTime*1000);
                initializeVolumeFade((uint)_zapTime * 1000, 
                    (uint)_zapPlaybackTime * 1000, _playingTime,_originalVolume);
                // The position is set before play and set again once openState reaches MediaOpen.
                axWindowsMediaPlayer.Ctlcontrols.currentPosition = _zapTime;
                CurrentPositionChangedEvent(_zapTime);
                axWindowsMediaPlayer.Ctlcontrols.play();
                SafeTick tick = new SafeTick();
                // Pumps messages with Application.DoEvents until the media is open or SafeTick's
                // TickCount reaches 10000, so this call blocks its caller while other UI messages
                // are still processed.
                while (axWindowsMediaPlayer.openState != WMPLib.WMPOpenState.wmposMediaOpen && tick.TickCount < 10000)
                {
                    Application.DoEvents();
                }
                if (axWindowsMediaPlayer.openState == WMPLib.WMPOpenState.wmposMediaOpen)
                {
                    axWindowsMediaPlayer.Ctlcontrols.currentPosition = _zapTime;
                }
                _updateTimer.Start();
                _updateTimer.Start();
                _IsZapPlay = true;
            }
        }

        /// <summary>
        /// ボリュームフェードの初期化
        /// </summary>
        /// <param name="startTime">フェードスタート時間</param>
        /// <param name="durationTime">指定時間</param>
        /// <param name="currentTime">現在時間</param>
        /// <param name="volume">音量</param>
        private void initializeVolumeFade(uint startTime, uint durationTime
            ,uint currentTime,uint volume) {
            _volumeControl.startFade(startTime, durationTime, volume);
            axWindowsMediaPlayer.settings.volume = (int)_volumeControl.getVolume(currentTime);
        }

        /// <summary>
        /// ボリュームフェードのリセット
        /// </summary>
        /// <param name="currentTime">現在時間</param>
        /// <param name="volume">音量</param>
        private void resetVolumeFade(uint currentTime, uint volume)
        {
            _volumeControl.resetFade();
            axWindowsMediaPlayer.settings.volume = (int)_volumeControl.getVolume(currentTime,volume);        
        }
 
        /// <summary>
        /// ZAP再生中フラグを取得します。
        /// </summary>
        public bool IsZapPlay
        {
            get
            {
                return _IsZapPlay;
            }
            set
            {
                _IsZapPlay = value;
                // Turning zap on starts the fade from the stored window and current time; turning
                // it off restores the volume for the unfaded original level.
                if (value)
                {
                    initializeVolumeFade((uint)_zapTime * 1000, (uint)_zapPlaybackTime * 1000, _playingTime,_originalVolume);
                }
                else
                {
                    resetVolumeFade(_playingTime,_originalVolume);        
                }
            }
        }
        /// <summary>
        /// 演奏ファイルをリセットします
        /// </summary>
        public void Reset()
        {
            if (IsAvailable)
            {
                _updateTimer.Stop();
                // Clearing URL after stopping unloads the file; IsReady stays as it was.
                Stop();
                axWindowsMediaPlayer.URL = null;
            }
        }
        /// <summary>
        /// 演奏ボリュームを設定、取得します
        /// </summary>
        public int Volume
        {
            get
            {
                if (IsAvailable)
                {
                    return (int)_originalVolume;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                if (IsAvailable)
                {
                    // Clamped to 0 to 100, so 150 becomes 100 and -5 becomes 0. The stored level
                    // is 0 until this setter runs, and the applied volume still passes through
                    // VolumeControl, so mute or an active fade can change it.
                    if (value > 100)
                    {
                        _originalVolume = 100;
                    }
                    else if (value < 0)
                    {
                        _originalVolume = 0;
                    }
                    else
                    {                        
                        _originalVolume = (uint)value; ;
                    }
                    axWindowsMediaPlayer.settings.volume = (int)_volumeControl.getVolume(_playingTime,_originalVolume);
                }
            }
        }
        /// <summary>
        /// 演奏ボリュームのミュート状態を設定、取得します
        /// </summary>
        public bool VolumeMute
        {
            get
            {
                return _volumeControl.IsMute;
            }
            set
            {
                if (IsAvailable)
                {
                    // Mute is stored in VolumeControl and takes effect at once through getVolume.
                    _volumeControl.IsMute = value;
                    axWindowsMediaPlayer.settings.volume = (int)_volumeControl.getVolume(_playingTime, _originalVolume);
                }
            }
        }
        /// <summary>
        /// 演奏の開始位置を設定します（秒）
        /// </summary>
        public int SeekTime
        {
            set
            {
                try
                {
                    // Values past the duration given to SetFileInfo are clamped to it, so with
                    // duration 200 a seek to 250 goes to 200; failures are logged and swallowed.
                    if (IsReady)
                    {
                        // 演奏時間を超えての指定
                        if (_duration < value)
                        {
                            axWindowsMediaPlayer.Ctlcontrols.currentPosition =
                                _duration;
                        }
                        else
                        {
                            axWindowsMediaPlayer.Ctlcontrols.currentPosition =
                                value;
                        }
                        // Keeps the millisecond time the fade uses in step with the new position.
                        _playingTime = (uint)(axWindowsMediaPlayer.Ctlcontrols.currentPosition * 1000);
                    }
                }catch(Exception e){
                    ExceptionLog.Write(e, "set SeekTime Error");
                }
            }
        }
        /// <summary>
        /// ZapTimeを再設定します。
        /// </summary>
        /// <param name="zapTime"></param>
        /// <param name="zapPlaybackTime"></param>
        public void ChangeZapTime(int zapTime,int zapPlaybackTime)
        {
            ResetFadeInOutVolume();
            this._zapTime = zapTime;
            this._zapPlaybackTime = zapPlaybackTime;
            // The stored window is always replaced, but the fade restarts only while zap playback
            // is active; otherwise the new values are used when zap mode is next turned on through
            // IsZapPlay or the parameterless ZapPlay.
            if (this._IsZapPlay)
            {
                this.initializeVolumeFade((uint)zapTime * 1000, (uint)zapPlaybackTime * 1000, this._playingTime, _originalVolume); 
            }
        }
        /// <summary>指定ファイルを演奏<para/>
        /// パラメータで指定した音楽ファイル（filePath）を演奏準備状態にします。
        /// </summary>
        /// <param name="filePath">演奏ファイルのフルパス</param>
        /// <param name="zapTime">演奏を開始する時間</param>
        /// <param name="zapPlaybackTime">ザップ演奏時間</param>
        /// <param name="duration">楽曲長</param>
        /// <returns>演奏準備成功でtrue</returns>
        public bool SetFileInfo(string filePath, int zapTime, 
            int zapPlaybackTime, int duration)        
        {
            bool result = false;
            // Readiness is cleared first, so a null path, an unavailable player or a failed load
            // all leave the playback calls inert.
            IsReady = false;
            if (IsAvailable && filePath != null)
            {
                _updateTimer.Stop();
                _zapTime = zapTime;
                _zapPlaybackTime = zapPlaybackTime;
                _duration = duration;
                // セット
                result = GetMediaInfo(filePath);
            }
            
            return result;
        }
        public void ResetFadeInOutVolume()
        {
        }

        /// <summary>
        /// エラー通知イベント
        /// </summary>
        public event PlayerErrorHandler OnPlayerError
        {
            add
            {
                // Lock-free add: combines the handler with a snapshot and swaps it in with
                // CompareExchange, retrying if another thread replaced the field between the read
                // and the swap.
                PlayerErrorHandler d = _playerErrorHandler;
                PlayerErrorHandler s;
                do
                {
                    s = d;
                    PlayerErrorHandler c = (PlayerErrorHandler)Delegate.Combine(s, value);

                    d = System.Threading.Interlocked.CompareExchange<PlayerErrorHandler>(
                        ref _playerErrorHandler, c, s);
                }
                while ((System.Object)d != (System.Object)s);
            }
            remove
            {
                // Removal follows the same retry loop with Delegate.Remove.
                PlayerErrorHandler d = _playerErrorHandler;
                PlayerErrorHandler s;
                do
                {
                    s = d;
                    PlayerErrorHandler c = (PlayerErrorHandler)Delegate.Remove(s, value);

                    d = System.Threading.Interlocked.CompareExchange<PlayerErrorHandler>(
                        ref _playerErrorHandler, c, s);
                }
                while ((System.Object)d != (System.Object)s);
            }
        }
    }
}
