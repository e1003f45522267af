/*
 * Holds one snapshot of playback state: position, status, mute flag, volume, duration and whether
 * the song end is being waited for. Each value is reached through a plain get/set property, and
 * nothing here locks, so sharing one instance across threads is up to the caller. initialize
 * assigns all six through those properties, so the volume range rule applies there as well.
 */
using System;

namespace Zalnodor.Music.Player.XAudio2
{
    /// <summary>
    /// Plain holder with no behaviour beyond the volume range check. _playStatus starts as
    /// PLAY_STATUS.INVALID, and every other field starts at zero or false until initialize or a
    /// setter runs.
    /// </summary>
    class PlayContext
    {
        #region メンバ変数
        /// <summary>
        /// 再生位置
        /// </summary>
        private UInt32 _playingTime;
        /// <summary>
        /// ミュートならtrue
        /// </summary>
        private bool _isMute;
        /// <summary>
        /// ボリューム
        /// </summary>
        private UInt32 _volume;
        /// <summary>
        /// 再生状態
        /// </summary>
        private PLAY_STATUS _playStatus = PLAY_STATUS.INVALID;
        /// <summary>
        /// 再生時間
        /// </summary>
        private UInt32 _duration;
        /// <summary>
        /// 終端待ちならtrue
        /// </summary>
        private bool _isWaitingSongEnd;
        #endregion // メンバ変数

        #region パブリック関数(他から呼ばれる)
        /// <summary>
        /// 初期化
        /// </summary>
        public void initialize(uint playingTime, PLAY_STATUS playStatus,
                               bool isMute, uint volume, uint duration, bool isWaitSongEnd)
        {
            // Goes through the properties rather than the fields, so a volume above 100 passed
            // here is dropped just as it is by the setter.
            PlayingTime = playingTime;
            PlayStatus = playStatus;
            IsMute = isMute;
            // With volume 120 on a fresh object, _volume stays 0. On a reused object it keeps
            // whatever was last accepted.
            Volume = volume;
            Duration = duration;
            IsWaitSongEnd = isWaitSongEnd;
        }

        /// <summary>
        /// 再生位置
        /// </summary>
        public UInt32 PlayingTime
        {
            get
            {
                return _playingTime;
            }
            set
            {
                _playingTime = value;
            }
        }

        /// <summary>
        /// 再生状態
        /// </summary>
        public PLAY_STATUS PlayStatus
        {
            get
            {
                return _playStatus;
            }
            set
            {
                _playStatus = value;
            }
        }

        /// <summary>
        /// ミュートならtrue
        /// </summary>
        public bool IsMute
        {
            get
            {
                return _isMute;
            }
            set
            {
                _isMute = value;
            }
        }

        /// <summary>
        /// ボリューム(0～100)
        /// </summary>
        public UInt32 Volume
        {
            get
            {
                return _volume;
            }
            set
            {
                // Out-of-range values are ignored silently and do not raise an error. For example,
                // Volume = 150 after Volume = 40 leaves 40, while 100 itself is accepted.
                if(value <= 100)
                {
                    _volume = value;
                }
            }
        }

        /// <summary>
        /// 再生時間
        /// </summary>
        public UInt32 Duration
        {
            get
            {
                return _duration;
            }
            set
            {
                 // Stored as given, with no check against PlayingTime, so a position past the
                 // duration is possible here.
                 _duration = value;
            }
        }
        /// <summary>
        /// 終端待ちならtrue
        /// </summary>
        public bool IsWaitSongEnd
        {
            get
            {
                return _isWaitingSongEnd;
            }
            set
            {
                // Only stores the flag; what waiting for the song end means is decided by whoever
                // reads it.
                _isWaitingSongEnd = value;
            }
        }
        #endregion // パブリック関数(他から呼ばれる)
    }
}
