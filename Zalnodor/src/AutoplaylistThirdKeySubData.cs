/*
 * Pairs a condition's target field with its comparison operator in readonly fields set once by the
 * constructor, so the values cannot be changed after creation.
 */
using Zalnodor.Music.Database;

namespace Zalnodor
{
    /// <summary>
    /// スマートプレイリスト条件の値コンボボックスの Tag。どの項目とどの比較方法に対する値かを持つ。
    /// </summary>
    public class AutoplaylistThirdKeySubData
    {
        /// <summary>条件の項目</summary>
        public readonly SmartPlaylistTarget FirstKey;
        /// <summary>比較方法</summary>
        public readonly SmartPlaylistOperatorType ThirdKey;

        public AutoplaylistThirdKeySubData(SmartPlaylistTarget firstKey, SmartPlaylistOperatorType thirdKey)
        {
            FirstKey = firstKey;
            ThirdKey = thirdKey;
        }
    }
}
