namespace Zalnodor.Music.Player
{
    /// <summary>
    /// 該当箇所再生のフェードイン・フェードアウト制御。
    /// start() sets a window [startTime, startTime + duration] in ms: the volume rises from 0 over
    /// the first FADE_TIME of the window and falls back to 0 over its last FADE_TIME. isStart()
    /// reports the moment the fade-out begins, isFading() whether the volume is changing.
    /// </summary>
    class FadeControl
    {
        /// <summary>フェード時間(ms)</summary>
        private const uint FADE_TIME = 2000;

        private FADE_STATUS _status = FADE_STATUS.FADE_IDLE;
        private uint _startTime;
        private uint _endTime;
        private uint _fadeTime;
        private uint _originalVolume;
        private bool _isFadeOutPending;

        /// <summary>
        /// フェード開始（フェードインから始まる）
        /// </summary>
        /// <param name="startTime">開始時間(ms)</param>
        /// <param name="duration">長さ(ms)</param>
        /// <param name="currentVolume">元の音量</param>
        public void start(uint startTime, uint duration, uint currentVolume)
        {
            _startTime = startTime;
            _endTime = unchecked(startTime + duration);
            // A window shorter than two fades gets half of it for each fade.
            _fadeTime = (duration / 2 < FADE_TIME) ? duration / 2 : FADE_TIME;
            _originalVolume = currentVolume;
            _isFadeOutPending = true;
            _status = FADE_STATUS.FADE_IN;
        }

        /// <summary>
        /// フェードアウト開始のタイミングならtrue（一度だけ）
        /// </summary>
        public bool isStart(uint currentTime)
        {
            if (!_isFadeOutPending || _status != FADE_STATUS.FADE_IDLE)
            {
                return false;
            }
            if (currentTime + _fadeTime < _endTime)
            {
                return false;
            }
            _isFadeOutPending = false;
            _status = FADE_STATUS.FADE_OUT;
            return true;
        }

        /// <summary>
        /// 音量変化中ならtrue
        /// </summary>
        public bool isFading()
        {
            return _status != FADE_STATUS.FADE_IDLE;
        }

        /// <summary>
        /// 指定時間での音量
        /// </summary>
        public uint getVolume(uint currentTime)
        {
            switch (_status)
            {
                case FADE_STATUS.FADE_IN:
                    if (currentTime <= _startTime)
                    {
                        return 0;
                    }
                    if (_fadeTime == 0 || currentTime - _startTime >= _fadeTime)
                    {
                        // The fade-in is over; the fade-out is announced later by isStart.
                        _status = FADE_STATUS.FADE_IDLE;
                        return _originalVolume;
                    }
                    return (uint)((ulong)_originalVolume * (currentTime - _startTime) / _fadeTime);
                case FADE_STATUS.FADE_OUT:
                    if (currentTime >= _endTime || _fadeTime == 0)
                    {
                        return 0;
                    }
                    if (_endTime - currentTime >= _fadeTime)
                    {
                        return _originalVolume;
                    }
                    return (uint)((ulong)_originalVolume * (_endTime - currentTime) / _fadeTime);
                default:
                    return _originalVolume;
            }
        }

        /// <summary>
        /// 元の音量を設定する（フェード中の音量変更に追従する）
        /// </summary>
        public void setOriginalVolume(uint volume)
        {
            _originalVolume = volume;
        }

        /// <summary>
        /// フェード解除
        /// </summary>
        public void reset()
        {
            _status = FADE_STATUS.FADE_IDLE;
            _isFadeOutPending = false;
        }
    }
}
