/*
 * Defines the preview-player contract: which backend plays, play-state values, why a crossfade
 * preview stopped, and the two event handler types. Callers load a file with SetFileInfo, which
 * also applies volume and fade-in settings and reports success, then drive playback with Play,
 * Pause, ResumePlay, Stop and Reset. Position changes and state changes reach listeners through
 * the two events, while OverlapTime and MarginTime carry the timing used for crossfades.
 */
using System;

namespace Zalnodor.Music.Player
{
    /// <summary>
    /// Values count from zero, so a zeroed field reads as Unkwon.
    /// </summary>
    public enum PreviewPlayerType : int
    {
        Unkwon,
        WMP,
        QuickTime,
    }

    /// <summary>
    /// A zeroed field reads as NotReady; unlike SoundPreviewPlayState, this set also has a Pause
    /// state.
    /// </summary>
    public enum CrossfadePreviewPlayState : int
    {
        NotReady,
        Ready,
        Playing,
        Pause,
        Stop,
    }

    public enum SoundPreviewPlayState : int
    {
        NotReady,
        Ready,
        Playing,
        Stop,
    }

    public enum CrossfadePreviewStopType : int
    {
        Empty,
        /// <summary>
        /// Caching의 OnMediaEnd 에서 BGM연주상태의 Preview 종료시 발생
        /// </summary>
        MediaEnd,
        /// <summary>
        /// Preview Completing 창에서 Stop 버튼을 누르면 발생
        /// </summary>
        UserStop,
    }

    #region Delegates
    public delegate void CrossfadeCurrentPositionChangedEventHandler(object sender, CrossfadePreviewCurrentPositionChangedEventArgs e);
    public delegate void CrossfadePlayStateChangedEventHandler(object sender, CrossfadePreviewPlayStateChangedEventArgs e);
    #endregion

    /// <summary>
    /// Implementations report their backend through PlayerType and release native resources in
    /// ReleaseObject.
    /// </summary>
    internal interface IPreviewPlayer
    {
        #region Properties
        PreviewPlayerType PlayerType { get; }
        #endregion

        #region Methods
        void ReleaseObject();
        void Play();
        void ResumePlay();
        void Stop();
        void Pause();
        void Reset();
        /// <summary>
        /// 파일을 설정하고 기본설정을 한다 (볼륨, ...)
        /// </summary>
        /// <param name="fileName">재생파일</param>
        /// <param name="overlapTime">겹침시간</param>
        /// <param name="isFadeIn">Fade In 여부</param>
        /// <returns>성공여부</returns>
        bool SetFileInfo(string fileName, Int32 overlapTime, bool isFadeIn);
        #endregion

        #region Public Properties
        CrossfadePreviewPlayState PlayState { get; }
        int OverlapTime { get; set; }
        int MarginTime { get; set; }
        int Volume { get; set; }
        bool VolumeMute { get; set; }
        /// <summary>
        /// Position is a double and can be set, so seeking goes through the same property that
        /// reports progress.
        /// </summary>
        double CurrentPosition { get; set; }
        double Duration { get; }
        #endregion

        #region Events
        event CrossfadeCurrentPositionChangedEventHandler OnCurrentPositionChanged;
        event CrossfadePlayStateChangedEventHandler OnPlayStateChanged;
        #endregion
    }
}
