/*
 * Carries the new play state and the library label that MusicPlayer derives from its QuickTime
 * flag at the moment of the change.
 */
namespace Zalnodor.Music.Player
{
    using System;

    public class PlayStateChangedEventArgs : EventArgs
    {
        public readonly PlayState State;
        public readonly MusicLibraryType LibraryType;

        public PlayStateChangedEventArgs(PlayState state, MusicLibraryType type)
        {
            this.State = state;
            this.LibraryType = type;
        }
    }
}
