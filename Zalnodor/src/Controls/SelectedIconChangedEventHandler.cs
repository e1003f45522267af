namespace Zalnodor.Controls
{
    /// <summary>
    /// IxdavoIconSelector で選択アイコンが変わったことを通知する。
    /// </summary>
    public delegate void SelectedIconChangedEventHandler(object sender, SelectedIconChangedEventArgs e);
}
