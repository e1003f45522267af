namespace Zalnodor
{
    /// <summary>
    /// プロパティ設定画面が入力補完データを要求する。ハンドラが e.AutoCompleteDataList を設定する。
    /// </summary>
    public delegate void PropertyAutoCompleteDataRequestEventHandler(object sender, PropertyAutoCompleteDataRequestArgs e);
}
