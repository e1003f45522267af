/*
 * Puts three playback engines behind one API: a Windows Media Player wrapper, a QuickTime wrapper
 * and an XAudio2Player streaming player. SetPlayFileInfo picks one engine per file through
 * CheckMediaType, which uses the file extension and each engine's availability; it then resets the
 * others, loads the file and moves the state to Ready. Play, Pause, Stop, the zap members, volume
 * and seek then switch on _playingEngine to forward the call to that engine. Position, stop and
 * error events from the engines are raised again as this class's events, and PlayStateChange keeps
 * _playState and raises OnPlayStateChanged only on real transitions. File info for listeners is
 * published after a short delay.
 */
namespace Zalnodor.Music.Player
{
    using Zalnodor.Music.File;
    using Zalnodor.Music.Player.XAudio2;
    using Zalnodor.Utility;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;

    public class MusicPlayer
    {
        private PlayStateChnagedEventHandler _playStateChanged;
        private StopMusicPlaybackEventHandler _stopMusicPlayback;
        private CurrentPositionChangedEventHandler _currentPositionChanged;
        /// <summary>
        /// These two fields start with empty delegates, so they can be invoked without a null
        /// check; the other three handler fields stay null until someone subscribes.
        /// </summary>
        private PlayerErrorHander _errorHappened = delegate { };
        private EventHandler _changePlayFileInfo = delegate { };
        private WMPWrapper wmpWrapper;
        private QTWrapper qtWrapper;
        /// <summary>
        /// The streaming engine; it is created whether or not it is usable, and its availability is
        /// read later through IsAvailable.
        /// </summary>
        private IStreamingPlayer _player;
        /// <summary>
        /// This is set only by SetPlayFileInfo. Every forwarding switch ignores values other than
        /// the three engines, so after an unsupported file those members do nothing.
        /// </summary>
        private MusicLibraryType _playingEngine;
        /// <summary>
        /// True after a QuickTime load and false after a WMP load; a streaming load leaves it
        /// unchanged. It decides which wrapper the next WMP or QuickTime load resets, and it sets
        /// the library label on OnPlayStateChanged.
        /// </summary>
        private bool _IsQuickTime;
        private PlayState _playState;
        /// <summary>
        /// The duration given at the last engine load; the later zap methods use it to clamp the
        /// zap length.
        /// </summary>
        private int _duration;
        /// <summary>
        /// Both availability flags are fixed in the constructor and never updated.
        /// </summary>
        private bool _IsQuickTimeAvailable;
        private bool _IsWmpAvailable;
        private bool _volumeMute;
        /// <summary>
        /// This is replaced only inside the delayed callback from setupFireChangeFileInfo, never
        /// directly.
        /// </summary>
        private MusicPlayer.PlayFileInfo _playFileInfo = MusicPlayer.PlayFileInfo.Empty;
        /// <summary>
        /// -1 means no zap range has been stored. These fields are set only by the zap methods, not
        /// by SetPlayFileInfo, so ZapPlay(int,int) called with negative arguments reuses the last
        /// range passed to a zap method.
        /// </summary>
        private int _zapTime = -1;
        private int _zapPlaybackTime = -1;
        private IDelayInvoker _delayFireChangeFileInfo = new DelayInvokerTimerImpl();
        public event PlayStateChnagedEventHandler OnPlayStateChanged
        {
            // A lock-free subscribe: the combined delegate is stored only if the field still holds
            // the delegate it was built from, otherwise the loop retries, so concurrent
            // subscribers are not lost.
            add
            {
                PlayStateChnagedEventHandler a = _playStateChanged;
                PlayStateChnagedEventHandler b;
                do
                {
                    b = a;
                    PlayStateChnagedEventHandler c = (PlayStateChnagedEventHandler)(object)Delegate.Combine((Delegate)b, (Delegate)value);
                    // CompareExchange returns the value it found; if that is not b, another thread
                    // changed the field and the loop rebuilds from the new value.
                    a = Interlocked.CompareExchange<PlayStateChnagedEventHandler>(ref _playStateChanged, c, b);
                }
                while ((object)a != (object)b);
            }
            remove
            {
                // Unsubscribing uses the same compare-and-swap loop with Delegate.Remove.
                PlayStateChnagedEventHandler a = _playStateChanged;
                PlayStateChnagedEventHandler b;
                do
                {
                    b = a;
                    PlayStateChnagedEventHandler c = (PlayStateChnagedEventHandler)(object)Delegate.Remove((Delegate)b, (Delegate)value);
                    a = Interlocked.CompareExchange<PlayStateChnagedEventHandler>(ref _playStateChanged, c, b);
                }
                while ((object)a != (object)b);
            }
        }

        public event StopMusicPlaybackEventHandler OnStopMusicPlayback
        {
            add
            {
                // Same compare-and-swap subscribe pattern as OnPlayStateChanged.
                StopMusicPlaybackEventHandler a = _stopMusicPlayback;
                StopMusicPlaybackEventHandler b;
                do
                {
                    b = a;
                    StopMusicPlaybackEventHandler c = (StopMusicPlaybackEventHandler)(object)Delegate.Combine((Delegate)b, (Delegate)value);
                    a = Interlocked.CompareExchange<StopMusicPlaybackEventHandler>(ref _stopMusicPlayback, c, b);
                }
                while ((object)a != (object)b);
            }
            remove
            {
                StopMusicPlaybackEventHandler a = _stopMusicPlayback;
                StopMusicPlaybackEventHandler b;
                do
                {
                    b = a;
                    StopMusicPlaybackEventHandler c = (StopMusicPlaybackEventHandler)(object)Delegate.Remove((Delegate)b, (Delegate)value);
                    a = Interlocked.CompareExchange<StopMusicPlaybackEventHandler>(ref _stopMusicPlayback, c, b);
                }
                while ((object)a != (object)b);
            }
        }

        public event CurrentPositionChangedEventHandler OnCurrentPositionChanged
        {
            add
            {
                // Same compare-and-swap subscribe pattern as OnPlayStateChanged.
                CurrentPositionChangedEventHandler a = _currentPositionChanged;
                CurrentPositionChangedEventHandler b;
                do
                {
                    b = a;
                    CurrentPositionChangedEventHandler c = (CurrentPositionChangedEventHandler)(object)Delegate.Combine((Delegate)b, (Delegate)value);
                    a = Interlocked.CompareExchange<CurrentPositionChangedEventHandler>(ref _currentPositionChanged, c, b);
                }
                while ((object)a != (object)b);
            }
            remove
            {
                CurrentPositionChangedEventHandler a = _currentPositionChanged;
                CurrentPositionChangedEventHandler b;
                do
                {
                    b = a;
                    CurrentPositionChangedEventHandler c = (CurrentPositionChangedEventHandler)(object)Delegate.Remove((Delegate)b, (Delegate)value);
                    a = Interlocked.CompareExchange<CurrentPositionChangedEventHandler>(ref _currentPositionChanged, c, b);
                }
                while ((object)a != (object)b);
            }
        }

        public event PlayerErrorHander OnErrorHappened
        {
            add
            {
                PlayerErrorHander handler;
                // Because _errorHappened starts as an empty delegate, removing every real handler
                // still leaves an invokable delegate.
                PlayerErrorHander handler2 = this._errorHappened;
                do
                {
                    handler = handler2;
                    PlayerErrorHander combined = (PlayerErrorHander)Delegate.Combine(handler, value);
                    handler2 = Interlocked.CompareExchange<PlayerErrorHander>(ref this._errorHappened, combined, handler);
                }
                while (handler2 != handler);
            }
            remove
            {
                PlayerErrorHander handler;
                PlayerErrorHander handler2 = this._errorHappened;
                do
                {
                    handler = handler2;
                    PlayerErrorHander combined = (PlayerErrorHander)Delegate.Remove(handler, value);
                    handler2 = Interlocked.CompareExchange<PlayerErrorHander>(ref this._errorHappened, combined, handler);
                }
                while (handler2 != handler);
            }
        }

        public event EventHandler ChangePlayFileInfo
        {
            add
            {
                EventHandler handler;
                // Same pattern; the field also starts non-null, so the delayed callback can invoke
                // it directly.
                EventHandler handler2 = this._changePlayFileInfo;
                do
                {
                    handler = handler2;
                    EventHandler handler3 = (EventHandler)Delegate.Combine(handler, value);
                    handler2 = Interlocked.CompareExchange<EventHandler>(ref this._changePlayFileInfo, handler3, handler);
                }
                while (handler2 != handler);
            }
            remove
            {
                EventHandler handler;
                EventHandler handler2 = this._changePlayFileInfo;
                do
                {
                    handler = handler2;
                    EventHandler handler3 = (EventHandler)Delegate.Remove(handler, value);
                    handler2 = Interlocked.CompareExchange<EventHandler>(ref this._changePlayFileInfo, handler3, handler);
                }
                while (handler2 != handler);
            }
        }

        public MusicPlayer()
        {
            // This must run first, because the subscriptions below dereference the wrappers and
            // the player it creates.
            CreateMediaWrapperModule();
            this.wmpWrapper.OnCurrentPositionChanged += delegate (object sender, CurrentPositionChangedEventArgs e)
            {
                CurrentPositionChangeEvnet(e);
            };
            this.wmpWrapper.OnStopMusicPlayback += delegate (object sender, StopMusicPlaybackEventArgs e)
            {
                // The stop path sets Stopped here, and StopMusicPlaybackEvnet sets it again; the
                // second call is a no-op because PlayStateChange ignores an unchanged state.
                PlayStateChange(PlayState.Stopped);
                StopMusicPlaybackEvnet(e);
            };
            this.wmpWrapper.OnPlayerError += (sender, type, reason) => this._errorHappened(sender, type, reason);
            this.qtWrapper.OnCurrentPositionChanged += delegate (object sender, CurrentPositionChangedEventArgs e)
            {
                CurrentPositionChangeEvnet(e);
            };
            this.qtWrapper.OnStopMusicPlayback += delegate (object sender, StopMusicPlaybackEventArgs e)
            {
                PlayStateChange(PlayState.Stopped);
                StopMusicPlaybackEvnet(e);
            };
            this._player.OnCurrentPositionChanged += delegate (object sender, CurrentPositionChangedEventArgs e)
            {
                CurrentPositionChangeEvnet(e);
            };
            this._player.OnStopMusicPlayback += delegate (object sender, StopMusicPlaybackEventArgs e)
            {
                PlayStateChange(PlayState.Stopped);
                StopMusicPlaybackEvnet(e);
            };
            this._player.OnPlayerError += (sender, type, reason) => this._errorHappened(sender, type, reason);
            // No handler can be attached during construction, so this only sets the field.
            PlayStateChange(PlayState.NotReady);
        }

        /// <summary>
        /// QuickTime counts as available only when the wrapper reports itself available and its
        /// version is at least 0x7000000. WMP needs only the wrapper's own check. The method always
        /// returns true.
        /// </summary>
        private bool CreateMediaWrapperModule()
        {
            this.qtWrapper = new QTWrapper();
            if (this.qtWrapper.IsAvailable)
            {
                int quickTimeVersion = this.qtWrapper.QuickTimeVersion;
                if (quickTimeVersion >= 0x7000000)
                {
                    this._IsQuickTimeAvailable = true;
                }
            }
            this.wmpWrapper = new WMPWrapper();
            if (this.wmpWrapper.IsAvailable)
            {
                this._IsWmpAvailable = true;
            }
            this._player = new XAudio2Player();
            return true;
        }

        private void CurrentPositionChangeEvnet(CurrentPositionChangedEventArgs e)
        {
            // Position updates are dropped when nobody has subscribed.
            if (this._currentPositionChanged != null)
            {
                this._currentPositionChanged(this, e);
            }
        }

        private void StopMusicPlaybackEvnet(StopMusicPlaybackEventArgs e)
        {
            // Stopped is set here only when a stop subscriber exists; the engine-event handlers in
            // the constructor set it in any case beforehand.
            if (this._stopMusicPlayback != null)
            {
                PlayStateChange(PlayState.Stopped);
                this._stopMusicPlayback(this, e);
            }
        }

        /// <summary>
        /// Returns true only when the state changes. The library label comes from _IsQuickTime, so
        /// a streaming engine is reported as WMP or QuickTime depending on the last wrapper load.
        /// </summary>
        private bool PlayStateChange(PlayState newState)
        {
            bool flag = false;
            if (this._playState != newState)
            {
                this._playState = newState;
                if (this._playStateChanged != null)
                {
                    PlayStateChangedEventArgs e = new PlayStateChangedEventArgs(this._playState, this._IsQuickTime ? MusicLibraryType.QuickTime : MusicLibraryType.WindowsMediaPlayer);
                    this._playStateChanged(this, e);
                }
                flag = true;
            }
            return flag;
        }

        private bool IsExists(string filePath)
        {
            if (System.IO.File.Exists(filePath))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the engine for a path, or Unknown. For example, "Song.M4A" gives ".m4a", which
        /// maps to QuickTime, or to WMP when QuickTime is not required. That engine is returned
        /// only if it is available, and there is no fallback to another engine. An empty path, an
        /// extension not in the table or an unavailable engine all give Unknown. Both tables are
        /// rebuilt on every call.
        /// </summary>
        public MusicLibraryType CheckMediaType(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return MusicLibraryType.Unknown;
            }
            string extension = Path.GetExtension(filePath).ToLower();
            Dictionary<string, MusicLibraryType> dictionary = new Dictionary<string, MusicLibraryType> {
                { 
                    ".mp3",
                    MusicLibraryType.WindowsMediaPlayer
                },
                { 
                    ".wma",
                    MusicLibraryType.WindowsMediaPlayer
                },
                { 
                    ".wav",
                    MusicLibraryType.WindowsMediaPlayer
                },
                { 
                    ".m4a",
                    MusicLibraryType.QuickTime
                },
                { 
                    ".flac",
                    MusicLibraryType.StreamingPlayer
                },
                { 
                    ".fla",
                    MusicLibraryType.StreamingPlayer
                },
                { 
                    ".wmv",
                    MusicLibraryType.WindowsMediaPlayer
                },
                { 
                    ".mp4",
                    MusicLibraryType.QuickTime
                },
                { 
                    ".avi",
                    MusicLibraryType.WindowsMediaPlayer
                }
            };
            // WMP and QuickTime use the flags fixed at construction, while the streaming player is
            // queried live.
            Dictionary<MusicLibraryType, bool> dictionary2 = new Dictionary<MusicLibraryType, bool> {
                { 
                    MusicLibraryType.WindowsMediaPlayer,
                    this._IsWmpAvailable
                },
                { 
                    MusicLibraryType.QuickTime,
                    this._IsQuickTimeAvailable
                },
                { 
                    MusicLibraryType.StreamingPlayer,
                    this.IsStreamingPlayAvailable
                }
            };
            // When QuickTime is not required, .m4a and .mp4 are routed to the WMP wrapper instead.
            if (!QuicktimeRequire.IsQuickTimeRequire)
            {
                dictionary[".m4a"] = MusicLibraryType.WindowsMediaPlayer;
                dictionary[".mp4"] = MusicLibraryType.WindowsMediaPlayer;
            }
            MusicLibraryType unknown = MusicLibraryType.Unknown;
            // ContainsKey guards the first lookup, and every value in the first table is a key of
            // the second, so neither lookup can throw.
            if (dictionary.ContainsKey(extension) && dictionary2[dictionary[extension]])
            {
                unknown = dictionary[extension];
            }
            return unknown;
        }

        /// <summary>
        /// Pushes the stored mute flag to the newly selected engine, so muting carries over when a
        /// load switches engines.
        /// </summary>
        private void SetVolumeMute()
        {
            switch (this._playingEngine)
            {
                case MusicLibraryType.WindowsMediaPlayer:
                    this.wmpWrapper.VolumeMute = this.VolumeMute;
                    return;

                case MusicLibraryType.QuickTime:
                    this.qtWrapper.VolumeMute = this.VolumeMute;
                    return;

                case MusicLibraryType.StreamingPlayer:
                    this._player.IsVolumeMute = this.VolumeMute;
                    return;
            }
        }

        /// <summary>
        /// This reads the wrapper directly with no version check, so it can be true while
        /// CheckMediaType still refuses QuickTime.
        /// </summary>
        public bool IsQuickTimeAvailable
        {
            get
            {
                return this.qtWrapper.IsAvailable;
            }
        }

        public bool IsWindowsMediaPlayerAvailable
        {
            get
            {
                return this.wmpWrapper.IsAvailable;
            }
        }

        public bool IsStreamingPlayAvailable
        {
            get
            {
                return this._player.IsAvailable;
            }
        }

        public bool IsQuickTimeUsed
        {
            get
            {
                if (this._IsQuickTime)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// The state becomes Playing before the engine is called, so listeners see Playing even
        /// when no engine is selected. Clearing IsZapPlay makes a wrapper play normally rather than
        /// only the zap range.
        /// </summary>
        public void Play()
        {
            PlayStateChange(PlayState.Playing);
            switch (this._playingEngine)
            {
                case MusicLibraryType.WindowsMediaPlayer:
                    this.wmpWrapper.IsZapPlay = false;
                    this.wmpWrapper.Play();
                    return;

                case MusicLibraryType.QuickTime:
                    this.qtWrapper.IsZapPlay = false;
                    this.qtWrapper.Play();
                    return;

                case MusicLibraryType.StreamingPlayer:
                    this._player.Play();
                    return;
            }
        }

        /// <summary>
        /// The state is set first; if the engine then raises its own stop event, PlayStateChange
        /// sees no change and raises nothing.
        /// </summary>
        public void Stop()
        {
            PlayStateChange(PlayState.Stopped);
            switch (this._playingEngine)
            {
                case MusicLibraryType.WindowsMediaPlayer:
                    this.wmpWrapper.Stop();
                    return;

                case MusicLibraryType.QuickTime:
                    this.qtWrapper.Stop();
                    return;

                case MusicLibraryType.StreamingPlayer:
                    this._player.Stop();
                    return;
            }
        }

        public void Pause()
        {
            // Only a Playing state becomes Paused; every other state, including ZapPlaying, Ready
            // or Stopped, is reported as ZapPaused.
            if (this._playState.Equals(PlayState.Playing))
            {
                PlayStateChange(PlayState.Paused);
            }
            else
            {
                PlayStateChange(PlayState.ZapPaused);
            }
            switch (this._playingEngine)
            {
                case MusicLibraryType.WindowsMediaPlayer:
                    this.wmpWrapper.Pause();
                    return;

                case MusicLibraryType.QuickTime:
                    this.qtWrapper.Pause();
                    return;

                case MusicLibraryType.StreamingPlayer:
                    this._player.Pause();
                    return;
            }
        }

        /// <summary>
        /// Plays the zap range the engine already holds, as set at load or by a later zap call. The
        /// wrappers use their IsZapPlay flag, and the streaming player uses SabiPlay.
        /// </summary>
        public void ZapPlay()
        {
            PlayStateChange(PlayState.ZapPlaying);
            switch (this._playingEngine)
            {
                case MusicLibraryType.WindowsMediaPlayer:
                    this.wmpWrapper.IsZapPlay = true;
                    this.wmpWrapper.Play();
                    return;

                case MusicLibraryType.QuickTime:
                    this.qtWrapper.IsZapPlay = true;
                    this.qtWrapper.Play();
                    return;

                case MusicLibraryType.StreamingPlayer:
                    this._player.SabiPlay();
                    return;
            }
        }

        /// <summary>
        /// Shortens the length so the range ends at the track end when the start lies inside the
        /// track. For example, start 170000, length 30000, duration 180000: 200000 &gt;= 180000 and
        /// 180000 &gt;= 170000, so the result is 10000. A start of 190000 is past the end and
        /// leaves 30000 unchanged.
        /// </summary>
        private int adjustSabiDuration(int sabiStart, int sabiDuration, int duration)
        {
            int num = sabiDuration;
            if (((sabiStart + sabiDuration) >= duration) && (duration >= sabiStart))
            {
                num = duration - sabiStart;
            }
            return num;
        }

        public void ZapPlay(int zapTime, int zapPlaybackTime)
        {
            // The clamp uses _duration from the last load and runs before the negative checks
            // below.
            zapPlaybackTime = this.adjustSabiDuration(zapTime, zapPlaybackTime, this._duration);
            // A negative argument keeps the previously stored value, so callers can change only
            // one of the two values.
            if (zapTime >= 0)
            {
                this._zapTime = zapTime;
            }
            if (zapPlaybackTime >= 0)
            {
                this._zapPlaybackTime = zapPlaybackTime;
            }
            PlayStateChange(PlayState.ZapPlaying);
            switch (this._playingEngine)
            {
                case MusicLibraryType.WindowsMediaPlayer:
                    this.wmpWrapper.ZapPlay(this._zapTime, this._zapPlaybackTime);
                    return;

                case MusicLibraryType.QuickTime:
                    this.qtWrapper.ZapPlay(this._zapTime, this._zapPlaybackTime);
                    return;

                case MusicLibraryType.StreamingPlayer:
                    // The streaming player needs an explicit seek to the zap start before
                    // SabiPlay.
                    this._player.SetZapTime((uint)this._zapTime, (uint)this._zapPlaybackTime);
                    this._player.PlayPosition = (uint)this._zapTime;
                    this._player.SabiPlay();
                    return;
            }
        }

        /// <summary>
        /// Returns the info last published by the delayed callback, so just after a load or Reset
        /// this may still be the previous value.
        /// </summary>
        public MusicPlayer.PlayFileInfo GetPlayFileInfo()
        {
            return this._playFileInfo;
        }

        private void setupFireChangeFileInfo(MusicPlayer.PlayFileInfo info)
        {
            // Both the field update and the event run inside the delayed callback, so listeners
            // that call GetPlayFileInfo see the matching value.
            this._delayFireChangeFileInfo.Invoke(10, () => {
                this._playFileInfo = info;
                this._changePlayFileInfo(this, EventArgs.Empty);
            });
        }

        public void Reset()
        {
            // Only the current engine is stopped. _playingEngine is left as it was, so later calls
            // still go to that engine.
            switch (this._playingEngine)
            {
                case MusicLibraryType.WindowsMediaPlayer:
                    this.wmpWrapper.Stop();
                    break;

                case MusicLibraryType.QuickTime:
                    this.qtWrapper.Stop();
                    break;

                case MusicLibraryType.StreamingPlayer:
                    this._player.Stop();
                    break;
            }
            // The state moves to NotReady before the file info is cleared, and that clearing also
            // happens after the delay.
            PlayStateChange(PlayState.NotReady);
            this.setupFireChangeFileInfo(MusicPlayer.PlayFileInfo.Empty);
        }

        public bool SetPlayFileInfo(string filePath, int zapTime, int zapPlaybackTime, int duration, int volume)
        {
            bool flag = false;
            // Here the clamp uses the duration passed in, not _duration, because the new file is
            // not loaded yet.
            zapPlaybackTime = this.adjustSabiDuration(zapTime, zapPlaybackTime, duration);
            this._playingEngine = this.CheckMediaType(filePath);
            if (this._playingEngine == MusicLibraryType.WindowsMediaPlayer)
            {
                // Only the wrapper used by the previous WMP or QuickTime load is reset, along with
                // the streaming player.
                if (this._IsQuickTime)
                {
                    this.qtWrapper.Reset();
                }
                else
                {
                    this.wmpWrapper.Reset();
                }
                this._player.Reset();
                this._IsQuickTime = false;
                this.wmpWrapper.Volume = volume;
                this._duration = duration;
                // The result reports whether the wrapper accepted the file; on false, none of the
                // Ready steps below run.
                flag = this.wmpWrapper.SetFileInfo(filePath, zapTime, zapPlaybackTime, duration);
            }
            else if (this._playingEngine == MusicLibraryType.QuickTime)
            {
                if (this._IsQuickTime)
                {
                    this.qtWrapper.Reset();
                }
                else
                {
                    this.wmpWrapper.Reset();
                }
                this._player.Reset();
                this._IsQuickTime = true;
                this._duration = duration;
                // In this branch the volume is applied after SetFileInfo, whereas the WMP branch
                // applies it before.
                flag = this.qtWrapper.SetFileInfo(filePath, zapTime, zapPlaybackTime, this._duration);
                this.qtWrapper.Volume = volume;
            }
            else if (this._playingEngine == MusicLibraryType.StreamingPlayer)
            {
                // A streaming load always counts as success, and all three engines are reset
                // first.
                flag = true;
                this.resetEngines();
                this._duration = duration;
                this._player.Volume = (uint)volume;
                this._player.SetFileInfo(filePath);
                this._player.SetZapTime((uint)zapTime, (uint)zapPlaybackTime);
            }
            // On success the mute setting is reapplied, the state becomes Ready, and listeners get
            // position 0 with the new duration.
            if (flag)
            {
                this.SetVolumeMute();
                PlayStateChange(PlayState.Ready);
                CurrentPositionChangedEventArgs e = new CurrentPositionChangedEventArgs(0, duration);
                CurrentPositionChangeEvnet(e);
            }
            // The file info is published even when loading failed or the file type is unsupported.
            this.setupFireChangeFileInfo(new MusicPlayer.PlayFileInfo(filePath, zapTime, zapPlaybackTime, duration, volume));
            return flag;
        }

        /// <summary>
        /// Resets every engine whether or not it is available.
        /// </summary>
        private void resetEngines()
        {
            this.qtWrapper.Reset();
            this.wmpWrapper.Reset();
            this._player.Reset();
        }

        /// <summary>
        /// Only the two wrappers have a fade-volume reset; for the streaming player or no engine
        /// this does nothing.
        /// </summary>
        public void ResetFadeInOutVolume()
        {
            switch (this._playingEngine)
            {
                case MusicLibraryType.WindowsMediaPlayer:
                    this.wmpWrapper.ResetFadeInOutVolume();
                    return;

                case MusicLibraryType.QuickTime:
                    this.qtWrapper.ResetFadeInOutVolume();
                    return;

                case MusicLibraryType.StreamingPlayer:
                    break;

                default:
                    return;
            }
        }

        public int Volume
        {
            get
            {
                // Reads 0 when no engine is selected, and the setter then does nothing.
                int volume = 0;
                switch (this._playingEngine)
                {
                    case MusicLibraryType.WindowsMediaPlayer:
                        volume = this.wmpWrapper.Volume;
                        break;

                    case MusicLibraryType.QuickTime:
                        volume = this.qtWrapper.Volume;
                        break;

                    case MusicLibraryType.StreamingPlayer:
                        volume = (int)this._player.Volume;
                        break;
                }
                return volume;
            }
            set
            {
                switch (this._playingEngine)
                {
                    case MusicLibraryType.WindowsMediaPlayer:
                        this.wmpWrapper.Volume = value;
                        return;

                    case MusicLibraryType.QuickTime:
                        this.qtWrapper.Volume = value;
                        return;

                    case MusicLibraryType.StreamingPlayer:
                        this._player.Volume = (uint)value;
                        return;
                }
            }
        }

        public bool VolumeMute
        {
            get
            {
                return this._volumeMute;
            }
            set
            {
                // The flag is stored before forwarding, so a mute set while no engine is selected
                // is applied by SetVolumeMute at the next successful load.
                this._volumeMute = value;
                switch (this._playingEngine)
                {
                    case MusicLibraryType.WindowsMediaPlayer:
                        this.wmpWrapper.VolumeMute = value;
                        return;

                    case MusicLibraryType.QuickTime:
                        this.qtWrapper.VolumeMute = value;
                        return;

                    case MusicLibraryType.StreamingPlayer:
                        this._player.IsVolumeMute = value;
                        return;
                }
            }
        }

        /// <summary>
        /// Write-only; it forwards the position to the current engine, and the streaming player
        /// takes it as an unsigned value.
        /// </summary>
        public int SeekPosition
        {
            set
            {
                switch (this._playingEngine)
                {
                    case MusicLibraryType.WindowsMediaPlayer:
                        this.wmpWrapper.SeekTime = value;
                        return;

                    case MusicLibraryType.QuickTime:
                        this.qtWrapper.SeekTime = value;
                        return;

                    case MusicLibraryType.StreamingPlayer:
                        this._player.PlayPosition = (uint)value;
                        return;
                }
            }
        }

        public PlayState PlayState
        {
            get
            {
                return this._playState;
            }
        }

        /// <summary>
        /// Switches from ZapPlaying to Playing while playback continues. The wrappers have their
        /// zap flag cleared so they go on past the range, and the streaming player is told to Play.
        /// In any other state this only reports Paused and leaves the engine untouched; called
        /// while Stopped, for example, it gives Paused.
        /// </summary>
        public void ChangeToNormalPlay()
        {
            if (this._playState == PlayState.ZapPlaying)
            {
                PlayStateChange(PlayState.Playing);
                switch (this._playingEngine)
                {
                    case MusicLibraryType.WindowsMediaPlayer:
                        this.wmpWrapper.IsZapPlay = false;
                        return;

                    case MusicLibraryType.QuickTime:
                        this.qtWrapper.IsZapPlay = false;
                        return;

                    case MusicLibraryType.StreamingPlayer:
                        this._player.Play();
                        return;
                }
            }
            else
            {
                PlayStateChange(PlayState.Paused);
            }
        }

        public void ChangeToZapPlay(int zapTime, int zapPlaybackTime)
        {
            // Unlike ZapPlay(int,int), negative values are stored as given, and the wrappers
            // receive the clamped arguments directly.
            zapPlaybackTime = this.adjustSabiDuration(zapTime, zapPlaybackTime, this._duration);
            this._zapTime = zapTime;
            this._zapPlaybackTime = zapPlaybackTime;
            PlayStateChange(PlayState.ZapPlaying);
            switch (this._playingEngine)
            {
                case MusicLibraryType.WindowsMediaPlayer:
                    this.wmpWrapper.ZapPlay(zapTime, zapPlaybackTime);
                    return;

                case MusicLibraryType.QuickTime:
                    this.qtWrapper.ZapPlay(zapTime, zapPlaybackTime);
                    return;

                case MusicLibraryType.StreamingPlayer:
                    this._player.SetZapTime((uint)zapTime, (uint)zapPlaybackTime);
                    this._player.PlayPosition = (uint)zapTime;
                    this._player.SabiPlay();
                    return;
            }
        }

        /// <summary>
        /// Updates the zap range in the engine without changing the state or starting playback.
        /// </summary>
        public void ChangeZapTime(int zapTime, int zapPlaybackTime)
        {
            zapPlaybackTime = this.adjustSabiDuration(zapTime, zapPlaybackTime, this._duration);
            this._zapTime = zapTime;
            this._zapPlaybackTime = zapPlaybackTime;
            switch (this._playingEngine)
            {
                case MusicLibraryType.WindowsMediaPlayer:
                    this.wmpWrapper.ChangeZapTime(zapTime, zapPlaybackTime);
                    return;

                case MusicLibraryType.QuickTime:
                    this.qtWrapper.ChangeZapTime(zapTime, zapPlaybackTime);
                    return;

                case MusicLibraryType.StreamingPlayer:
                    this._player.SetZapTime((uint)zapTime, (uint)zapPlaybackTime);
                    return;
            }
        }

        public void Dispose()
        {
            // The streaming player is disposed only when available; the wrappers are only reset,
            // and only if they were found available at construction.
            if (this._player.IsAvailable)
            {
                this._player.Dispose();
            }
            if (this._IsWmpAvailable)
            {
                this.wmpWrapper.Reset();
            }
            if (this._IsQuickTimeAvailable)
            {
                this.qtWrapper.Reset();
            }
        }

        /// <summary>
        /// Returns true when the file maps to an available engine. CheckMediaType already returns
        /// Unknown for unavailable engines, and Unknown is not in this table, so the lookup gives
        /// false for it.
        /// </summary>
        public bool IsPlayerAvailable(string fileName)
        {
            Dictionary<MusicLibraryType, FunctionDelegate<bool>> dictionary = new Dictionary<MusicLibraryType, FunctionDelegate<bool>> {
                { 
                    MusicLibraryType.WindowsMediaPlayer,
                    delegate {
                        return this._IsWmpAvailable;
                    }
                },
                { 
                    MusicLibraryType.QuickTime,
                    delegate {
                        return this._IsQuickTimeAvailable;
                    }
                },
                { 
                    MusicLibraryType.StreamingPlayer,
                    delegate {
                        return this._player.IsAvailable;
                    }
                }
            };
            MusicLibraryType type = this.CheckMediaType(fileName);
            return (dictionary.ContainsKey(type) && dictionary[type]());
        }

        /// <summary>
        /// An immutable snapshot of the last load's arguments. The private constructor exists only
        /// for Empty, which has an empty path and zeros; the others come from the internal
        /// constructor.
        /// </summary>
        public class PlayFileInfo
        {
            public readonly int ZapTime;
            public readonly int ZapPlaybackTime;
            public readonly int Duration;
            public readonly int Volume;
            public readonly string FilePath = string.Empty;
            public static readonly MusicPlayer.PlayFileInfo Empty = new MusicPlayer.PlayFileInfo();

            private PlayFileInfo()
            {
            }

            internal PlayFileInfo(string filePath, int zapTime, int zapPlaybackTime, int duration, int volume)
            {
                this.FilePath = filePath;
                this.ZapTime = zapTime;
                this.ZapPlaybackTime = zapPlaybackTime;
                this.Duration = duration;
                this.Volume = volume;
            }

            /// <summary>
            /// IsEmpty compares by reference, so only the Empty instance is empty, not a new one
            /// that happens to hold the same values.
            /// </summary>
            public bool IsEmpty
            {
                get
                {
                    return (this == Empty);
                }
            }
        }

        public delegate void CurrentPositionChangedEventHandler(object sender, CurrentPositionChangedEventArgs e);

        public delegate void PlayStateChnagedEventHandler(object sender, PlayStateChangedEventArgs e);

        public delegate void PlayerErrorHander(object sender, MusicLibraryType type, MusicLibraryError reason);

        public delegate void StopMusicPlaybackEventHandler(object sender, StopMusicPlaybackEventArgs e);
    }
}
