/*
 * Combines mute with a FadeControl to give playback volume for a given elapsed time. Call
 * startFade first to begin a fade, then call getVolume on each tick. The two-argument overload
 * also passes the controller volume to the fade on every call, and it returns that volume
 * unchanged when no fade is running.
 */
namespace Zalnodor.Music.Player
{
    class VolumeControl
    {
        private FadeControl _fadeControl = new FadeControl();
        private bool _isMute = false;

        public void startFade(uint startTime, uint duration, uint currentVolume)
        {
            _fadeControl.start(startTime, duration, currentVolume);
        }

        public bool isStart(uint currentTime)
        {
            return _fadeControl.isStart(currentTime);
        }

        public bool isFading()
        {
            return _fadeControl.isFading();
        }

        /// <summary>
        /// フェード時の音量取得
        /// </summary>
        /// <returns></returns>
        public uint getVolume(uint currentTime)
        {
            // This overload skips the isFading check, so it returns whatever FadeControl gives
            // even when no fade is running.
            if (_isMute) { return 0; }
            return _fadeControl.getVolume(currentTime);
        }

        /// <summary>
        /// フェード時の音量取得
        /// </summary>
        /// <param name="currentTime">経過時間(ms)</param>
        /// <param name="volume">ボリューム</param>
        /// <returns>指定時間経過後の音量</returns>
        public uint getVolume(uint currentTime, uint volume)
        {
            _fadeControl.setOriginalVolume(volume); // フェード中もボリュームがコントローラから変更される可能性があるので常に代入しておく。
            // The mute check comes after setOriginalVolume, so the fade's base volume stays
            // current while muted.
            if (_isMute) { return 0; }
            if (_fadeControl.isFading())
            {
                return _fadeControl.getVolume(currentTime);
            }
            return volume;
        }

        public bool IsMute
        {
            get { return _isMute; }
            set { _isMute = value; }
        }

        public void resetFade()
        {
            _fadeControl.reset();
        }
    }
}
