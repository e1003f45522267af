/*
 * Holds one detail category under a library category node: its display text, category ID and icon
 * index, set once by the constructor and read-only afterwards.
 */
namespace Zalnodor.Controls
{
    /// <summary>
    /// ライブラリのカテゴリノードの下に並べる詳細カテゴリ1件
    /// </summary>
    public class MusicCategoryItemData
    {
        /// <summary>
        /// Values are stored as given, with no null checks.
        /// </summary>
        public MusicCategoryItemData(string text, string categoryID, IxdavoLibraryTargetTreeViewNodeIconIndex iconIndex)
        {
            Text = text;
            CategoryID = categoryID;
            IconIndex = iconIndex;
        }

        /// <summary>表示名</summary>
        public string Text { get; private set; }
        /// <summary>カテゴリID（ノードの Tag の UserData になる）</summary>
        public string CategoryID { get; private set; }
        /// <summary>アイコン番号</summary>
        public IxdavoLibraryTargetTreeViewNodeIconIndex IconIndex { get; private set; }
    }
}
