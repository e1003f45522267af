/*
 * Event payload pairing the crossfade preview's new play state with a stop reason; both are fixed
 * in the constructor and exposed through getter-only properties.
 */
using System;

namespace Zalnodor.Music.Player
{
    /// <summary>
    /// クロスフェードプレビューの再生状態変化イベント引数
    /// </summary>
    public class CrossfadePreviewPlayStateChangedEventArgs : EventArgs
    {
        private CrossfadePreviewPlayState _state;
        /// <summary>
        /// Stored on every state change, whatever the new state, because the constructor always
        /// requires it.
        /// </summary>
        private CrossfadePreviewStopType _stopType;

        /// <summary>コンストラクタ</summary>
        /// <param name="newState">変更後の再生状態</param>
        /// <param name="stopType">ストップ理由</param>
        public CrossfadePreviewPlayStateChangedEventArgs(CrossfadePreviewPlayState newState, CrossfadePreviewStopType stopType)
        {
            _state = newState;
            _stopType = stopType;
        }

        /// <summary>再生状態</summary>
        public CrossfadePreviewPlayState PlayState{ get{ return _state;}}

        /// <summary>ストップ理由</summary>
        public CrossfadePreviewStopType StopType{ get{ return _stopType;}}
    }
}
