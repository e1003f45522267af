namespace Zalnodor.Controls
{
    /// <summary>
    /// IxdavoAlbumArtistLabel の表示種別が切り替わったことを通知する。
    /// </summary>
    public delegate void ArtistAlbumDisplayTextTypeChangedEventHandlerDelegate(ArtistAlbumDisplayTextTypeChangedEventArgs e);
}
