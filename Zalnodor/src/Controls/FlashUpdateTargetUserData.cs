/*
 * Holds the update-check state of a target tree node in a read-only wrapper. The reference is
 * fixed when the object is built and is handed back unchanged through UpdateChecker.
 */
namespace Zalnodor.Controls
{
    /// <summary>
    /// フラッシュ更新の確認対象となるターゲットノードに持たせるユーザーデータ。
    /// これを持つノードは IsFlashUpdateNode が true になる。
    /// </summary>
    public class FlashUpdateTargetUserData
    {
        /// <summary>
        /// Set only in the constructor, without a null check, so a null argument stays null.
        /// </summary>
        private readonly IxdavoLibraryTargetTreeViewUserData _updateChecker;

        public FlashUpdateTargetUserData(IxdavoLibraryTargetTreeViewUserData updateChecker)
        {
            _updateChecker = updateChecker;
        }

        /// <summary>
        /// 更新チェック状態
        /// </summary>
        public IxdavoLibraryTargetTreeViewUserData UpdateChecker
        {
            get { return _updateChecker; }
        }
    }
}
