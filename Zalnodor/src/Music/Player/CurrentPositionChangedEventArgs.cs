/*
 * An immutable position and total duration for position updates; MusicPlayer also raises one with
 * position 0 and the file's duration after each successful load.
 */
namespace Zalnodor.Music.Player
{
    using System;

    public class CurrentPositionChangedEventArgs : EventArgs
    {
        public readonly int CurrentPosition;
        public readonly int Duration;

        public CurrentPositionChangedEventArgs(int position, int duration)
        {
            this.CurrentPosition = position;
            this.Duration = duration;
        }
    }
}
