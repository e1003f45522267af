/*
 * Groups a parent category's text, ID and icon with the detail categories to place beneath it. The
 * parent values are fixed by the constructor, while Items returns the one internal list itself, so
 * callers fill or change it by adding to that list directly.
 */
using System.Collections.Generic;

namespace Zalnodor.Controls
{
    /// <summary>
    /// ライブラリに追加するカテゴリノード（親）とその詳細カテゴリの一覧
    /// </summary>
    public class MusicCategoryList
    {
        /// <summary>
        /// Created with the object and never replaced.
        /// </summary>
        private readonly List<MusicCategoryItemData> _items = new List<MusicCategoryItemData>();

        public MusicCategoryList(string parentText, string parentCategoryID, IxdavoLibraryTargetTreeViewNodeIconIndex parentIconIndex)
        {
            ParentText = parentText;
            ParentCategoryID = parentCategoryID;
            ParentIconIndex = parentIconIndex;
        }

        /// <summary>親カテゴリの表示名</summary>
        public string ParentText { get; private set; }
        /// <summary>親カテゴリのID</summary>
        public string ParentCategoryID { get; private set; }
        /// <summary>親カテゴリのアイコン番号</summary>
        public IxdavoLibraryTargetTreeViewNodeIconIndex ParentIconIndex { get; private set; }

        /// <summary>詳細カテゴリ</summary>
        public List<MusicCategoryItemData> Items
        {
            get { return _items; }
        }
    }
}
