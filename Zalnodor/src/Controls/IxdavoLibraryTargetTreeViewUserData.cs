namespace Zalnodor.Controls
{
    /// <summary>
    /// ターゲットノードのユーザーデータ（FlashUpdateTargetUserData）が示す更新チェック状態
    /// </summary>
    public enum IxdavoLibraryTargetTreeViewUserData
    {
        /// <summary>更新待ちなし</summary>
        UpdateChecker_None = 0,
        /// <summary>SDリッピングのデータベースあり</summary>
        UpdateChecker_Sd_Ripping
    }
}
