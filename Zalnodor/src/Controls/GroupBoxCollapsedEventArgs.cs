/*
 * Carries the result of a group box collapsing or expanding: the new state, the new height and the
 * change in height. All three are readonly and set once by the constructor, so every handler sees
 * the same values.
 */
using System;

namespace Zalnodor.Controls
{
    /// <summary>
    /// IxdavoCollapsibleGroupBox の折りたたみ状態変更イベントのデータ
    /// </summary>
    public class GroupBoxCollapsedEventArgs : EventArgs
    {
        /// <summary>true:折りたたまれた</summary>
        public readonly bool Collapsed;
        /// <summary>変更後の高さ</summary>
        public readonly int Height;
        /// <summary>折りたたみで増減する高さ</summary>
        public readonly int DeltaHeight;

        public GroupBoxCollapsedEventArgs(bool collapsed, int height, int deltaHeight)
        {
            Collapsed = collapsed;
            Height = height;
            DeltaHeight = deltaHeight;
        }
    }
}
