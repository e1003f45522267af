/*
 * Carries the seek target of a time-bar drag to event handlers as a millisecond value fixed at
 * construction.
 */
using System;

namespace Zalnodor.Controls
{
    /// <summary>
    /// タイムバーのドラッグイベントのデータを保持するクラスです
    /// </summary>
    public class DragTimeBarEventArgs : EventArgs
    {
        #region フィールド

        /// <summary>
        /// シーク先の時間（ミリ秒）
        /// </summary>
        public readonly int SeekTime;

        /// <summary>
        /// フィールドを初期化し、新しいインスタンスを生成します。
        /// </summary>
        /// <param name="seekTime">int：シーク先の時間（ミリ秒）</param>
        public DragTimeBarEventArgs(int seekTime)
        {
            // The value is stored as given, with no range check.
            SeekTime = seekTime;
        }

        #endregion
        #region プロパティ
        #endregion
    }

}
