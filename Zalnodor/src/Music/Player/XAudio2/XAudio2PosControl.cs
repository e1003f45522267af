/*
 * Two-step handshake for adjusting the play position. setBaseSample arms it with a sample number,
 * then setBaseTime records the time seen while armed. isAdjustNeed stays true only while the
 * current time still equals that recorded time, and otherwise drops back to idle. isOffsetSetNeed
 * reports the armed state that is still waiting for a time.
 */
namespace Zalnodor.Music.Player.XAudio2
{
    /// <summary>
    /// XAudio2の再生位置調整を行うクラス
    /// </summary>
    class XAudio2PosControl
    {
        #region Private型定義(enum)
        /// <summary>
        /// 再生位置のステータス
        /// </summary>
        private enum PLAY_POS_STATUS
        {
            PLAY_POS_IDLE = 0,                      // 待機中
            PLAY_POS_WAIT_BASETIME = 1,             // 起点時間の取得待ち
            PLAY_POS_WAIT_CHANGE_BASE = 2,          // 再生位置の起点を変更する
        };
        #endregion // Private型定義(enum)

        /// <summary>
        /// 再生位置制御状態
        /// </summary>
        private PLAY_POS_STATUS _status;
        /// <summary>
        /// 起点時間
        /// </summary>
        private uint _baseTime;
        /// <summary>
        /// 再生位置調整に利用するサンプル番号
        /// </summary>
        private uint _baseSample;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public XAudio2PosControl()
        {
            _status = PLAY_POS_STATUS.PLAY_POS_IDLE;
            _baseSample = 0;
            _baseTime = 0;
        }

        /// <summary>
        /// 再生位置調整に利用するサンプル番号を設定する
        /// </summary>
        /// <param name="sample"></param>
        public void setBaseSample(uint sample)
        {
            // Calling this again restarts the handshake and discards any base time recorded
            // earlier.
            _baseSample = sample;
            _baseTime = 0;
            _status = PLAY_POS_STATUS.PLAY_POS_WAIT_BASETIME;
        }

        /// <summary>
        /// 再生位置調整を行うために利用する起点時間を設定する
        /// </summary>
        /// <param name="time"></param>
        public void setBaseTime(uint time)
        {
            // Only accepted while armed, so a later call cannot overwrite a time already recorded.
            if (_status != PLAY_POS_STATUS.PLAY_POS_WAIT_BASETIME)
            {
                return;
            }

            _baseTime = time;
            _status = PLAY_POS_STATUS.PLAY_POS_WAIT_CHANGE_BASE;
        }

        /// <summary>
        /// 再生位置調整のためのOffset時間送信が必要ならtrue
        /// </summary>
        /// <returns></returns>
        public bool isOffsetSetNeed()
        {
            // True only between setBaseSample and the next setBaseTime.
            return (_status == PLAY_POS_STATUS.PLAY_POS_WAIT_BASETIME);
        }

        /// <summary>
        /// 再生位置調整の必要性を調べる
        /// </summary>
        /// <param name="currentTime"></param>
        /// <returns></returns>
        public bool isAdjustNeed(uint currentTime)
        {
            if (_status != PLAY_POS_STATUS.PLAY_POS_WAIT_CHANGE_BASE)
            {
                return false;
            }

            // With base time 3000, a current time of 3000 returns true and keeps the state. A
            // current time of 3010 resets to idle, and BaseSample then reads 0.
            if (currentTime != _baseTime)
            {
                reset();
                return false;
            }

            return true;
        }

        /// <summary>
        /// 状態を初期状態に戻す
        /// </summary>
        private void reset()
        {
            _baseTime = 0;
            _baseSample = 0;
            _status = PLAY_POS_STATUS.PLAY_POS_IDLE;
        }

        /// <summary>
        /// 再生位置の基準サンプルの取得
        /// </summary>
        public uint BaseSample
        {
            // Reads 0 while idle, including after a mismatch in isAdjustNeed.
            get { return _baseSample; }
        }
    }
}
