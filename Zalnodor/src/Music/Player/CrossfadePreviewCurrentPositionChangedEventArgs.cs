/*
 * Immutable event payload carrying the crossfade preview position after a change; handlers can
 * read it through CurrentPosition but not change it.
 */
using System;

namespace Zalnodor.Music.Player
{
    /// <summary>
    /// クロスフェードプレビューのCurrentPosition変化イベント引数
    /// </summary>
    public class CrossfadePreviewCurrentPositionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Set only in the constructor, so every handler sees the same value.
        /// </summary>
        private double _currentPosition;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="currentPosition">変更後CurrentPosition値</param>
        public CrossfadePreviewCurrentPositionChangedEventArgs(double currentPosition)
        {
            _currentPosition = currentPosition;
        }

        /// <summary>
        /// 変更後CurrentPosition
        /// </summary>
        public double CurrentPosition
        {
            get { return _currentPosition; }
        }
    }
}
