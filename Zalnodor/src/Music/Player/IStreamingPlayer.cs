/*
 * Defines the streaming-player contract together with its state, stop-reason, backend and error
 * values and three event handler types. A path given to SetFileInfo is played through Play, Pause
 * and Stop, and SetZapTime sets a start and duration in unsigned 32-bit units for zap playback.
 * Progress, playback stops and errors reach listeners through the three events, and an error names
 * the backend type and the error value.
 */
using System;

namespace Zalnodor.Music.Player
{
    #region Enums
    /// <summary>
    /// ZapPlaying and ZapPaused sit beside Playing and Paused, so code that tests for playing or
    /// paused must check both forms.
    /// </summary>
    public enum PlayState : int
    {
        NotReady,
        Ready,
        Playing,
        ZapPlaying,
        Stopped,
        Paused,
        ZapPaused,
    }
    public enum PlaybackStopState : int
    {
        UserStop,
        MediaEnded
    }
    public enum MusicLibraryType : int
    {
        Unknown,
        WindowsMediaPlayer,
        QuickTime,
        StreamingPlayer,
    }
    /// <summary>
    /// UNKNOWN_ERROR is the only value, so every reported error carries 0.
    /// </summary>
    public enum MusicLibraryError : int
    {
        UNKNOWN_ERROR,
    }
    #endregion

    #region Delegates
    internal delegate void CurrentPositionChangedEventHandler(object sender, CurrentPositionChangedEventArgs e);
    internal delegate void StopMusicPlaybackEventHandler(object sender, StopMusicPlaybackEventArgs e);
    internal delegate void PlayerErrorHandler(object sender, MusicLibraryType type, MusicLibraryError error);
    #endregion

    internal interface IStreamingPlayer
    {
        #region Methods
        void Play();
        void Stop();
        void Pause();
        void SetZapTime(UInt32 start, UInt32 duration);
        void SabiPlay();
        void SetFileInfo(string path);
        void Reset();
        void Dispose();
        #endregion

        #region Public Properties
        bool IsAvailable { get; }
        bool IsZapPlay { get; }
        /// <summary>
        /// Volume and PlayPosition are unsigned, so negative values cannot be represented.
        /// </summary>
        UInt32 Volume { get; set; }
        bool IsVolumeMute { get; set; }
        UInt32 PlayPosition { get; set; }
        #endregion

        #region Events
        event CurrentPositionChangedEventHandler OnCurrentPositionChanged;
        event StopMusicPlaybackEventHandler OnStopMusicPlayback;
        event PlayerErrorHandler OnPlayerError;
        #endregion
    }
}
