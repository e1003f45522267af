/*
 * Carries why playback stopped and an opaque user object; MusicPlayer passes the engine's instance
 * to its own subscribers unchanged.
 */
namespace Zalnodor.Music.Player
{
    using System;

    public class StopMusicPlaybackEventArgs : EventArgs
    {
        public readonly PlaybackStopState State;
        public readonly object UserData;

        public StopMusicPlaybackEventArgs(PlaybackStopState state, object userData)
        {
            this.State = state;
            this.UserData = userData;
        }
    }
}
