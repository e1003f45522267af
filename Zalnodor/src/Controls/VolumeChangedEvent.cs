/*
 * Carries a volume value for a change event, set once in the constructor and exposed as a public
 * readonly field.
 */
using System;

namespace Zalnodor.Controls
{
    /// <summary>
    /// IxdavoVolume の音量変更イベントのデータ
    /// </summary>
    public class VolumeChangedEvent : EventArgs
    {
        /// <summary>新しい音量（0～100）</summary>
        public readonly int VolumeValue;

        public VolumeChangedEvent(int volumeValue)
        {
            VolumeValue = volumeValue;
        }
    }
}
