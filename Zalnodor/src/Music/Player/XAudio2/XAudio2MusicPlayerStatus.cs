/*
 * Keeps the player's current state and answers status queries from it; isStarted is true exactly
 * when isRunning or isWaiting is true.
 */
namespace Zalnodor.Music.Player.XAudio2
{
    internal class XAudio2MusicPlayerStatus
    {
        private MUSIC_PLAYER_STATUS _status;

        public void Set(MUSIC_PLAYER_STATUS status)
        {
            // NONE is ignored, so once another status is stored the field never goes back to NONE
            // and isValid turns false only through XAUDIO2_FAILED.
            if (status == MUSIC_PLAYER_STATUS.NONE)
            {
                return;
            }
            _status = status;
        }

        public bool isStarted()
        {
            return ((_status == MUSIC_PLAYER_STATUS.IDLE) || (_status == MUSIC_PLAYER_STATUS.WAIT_PREPERATION_DECODER));
        }

        public bool isValid()
        {
            return (_status != MUSIC_PLAYER_STATUS.NONE) && (_status != MUSIC_PLAYER_STATUS.XAUDIO2_FAILED);
        }

        public bool isRunning()
        {
            return _status == MUSIC_PLAYER_STATUS.IDLE;
        }

        public bool isWaiting()
        {
            return _status == MUSIC_PLAYER_STATUS.WAIT_PREPERATION_DECODER;
        }

    }
}
