namespace Zalnodor
{
    /// <summary>
    /// クロスフェードプレビューのミュート状態変更通知
    /// </summary>
    /// <param name="newMute">新しいミュート状態</param>
    public delegate void CrossfadePreviewMuteChangedCallback(bool newMute);

    /// <summary>
    /// クロスフェードプレビューの開始通知
    /// </summary>
    public delegate void CrossfadePreviewStartCallback();

    /// <summary>
    /// クロスフェードプレビューの音量変更通知
    /// </summary>
    /// <param name="newVolume">新しい音量</param>
    public delegate void CrossfadePreviewVolumeChangedCallback(int newVolume);
}
