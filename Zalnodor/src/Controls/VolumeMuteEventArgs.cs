/*
 * Carries a mute flag for a mute event, set once by the constructor in a readonly field.
 */
using System;

namespace Zalnodor.Controls
{
    /// <summary>
    /// IxdavoVolume のミュート切り替えイベントのデータ
    /// </summary>
    public class VolumeMuteEventArgs : EventArgs
    {
        /// <summary>true:ミュート</summary>
        public readonly bool Mute;

        public VolumeMuteEventArgs(bool mute)
        {
            Mute = mute;
        }
    }
}
