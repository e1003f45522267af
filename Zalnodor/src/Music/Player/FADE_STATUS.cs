/*
 * Names the three fade phases: idle, fading in, fading out.
 */
using System.Timers;

namespace Zalnodor.Music.Player
{
    internal enum FADE_STATUS
    {
        FADE_IDLE,
        FADE_IN,
        FADE_OUT,
    }
}
