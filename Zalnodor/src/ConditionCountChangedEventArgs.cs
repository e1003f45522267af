/*
 * Carries an immutable row position and an add-or-delete kind as event data, set only through the
 * constructor, so a handler knows which condition row to change.
 */
using System;

namespace Zalnodor
{
    /// <summary>
    /// PanelRuleGroup の追加／削除ボタンが押されたことを通知するデータ
    /// </summary>
    public class ConditionCountChangedEventArgs : EventArgs
    {
        /// <summary>ボタンが押された条件行の位置</summary>
        public readonly int Position;
        /// <summary>追加か削除か</summary>
        public readonly ConditionCountChangedTypes Type;

        public ConditionCountChangedEventArgs(int position, ConditionCountChangedTypes type)
        {
            Position = position;
            Type = type;
        }
    }
}
