/*
 * Fills a combo box with genre names from two lists. Empty names are skipped, and so are names
 * already present, compared ordinally without regard to case. Afterwards, suggest-and-append
 * completion from the list items is turned on.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Zalnodor.Controls
{
    /// <summary>
    /// ジャンル選択用のコンボボックス。既定ジャンルとライブラリ中のジャンルを重複なしで並べ、入力補完する。
    /// </summary>
    public class IxdavoGenreComboBox : ComboBox
    {
        /// <summary>
        /// ジャンル一覧を設定する。空文字、重複（大文字小文字を区別しない）は除く。
        /// </summary>
        /// <param name="genreList">既定のジャンル名</param>
        /// <param name="addGenreList">追加するジャンル名（ライブラリ中のジャンル等）</param>
        public void InitializeGenreList(List<string> genreList, List<string> addGenreList)
        {
            HashSet<string> added = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
            this.BeginUpdate();
            try
            {
                // Existing string items seed the set, so calling this again adds only names not
                // yet listed.
                foreach (object item in this.Items)
                {
                    string text = item as string;
                    if (text != null)
                    {
                        added.Add(text);
                    }
                }
                // The default list goes first, so when both lists hold one name in different case,
                // its spelling is kept; a null list is skipped.
                foreach (List<string> list in new List<string>[] { genreList, addGenreList })
                {
                    if (list == null)
                    {
                        continue;
                    }
                    foreach (string genre in list)
                    {
                        if (!string.IsNullOrEmpty(genre) && added.Add(genre))
                        {
                            this.Items.Add(genre);
                        }
                    }
                }
            }
            finally
            {
                // Placed in finally so painting resumes even if adding an item throws.
                this.EndUpdate();
            }
            this.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            // Completion is set after the items so it suggests from the full list.
            this.AutoCompleteSource = AutoCompleteSource.ListItems;
        }
    }
}
