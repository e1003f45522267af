namespace Zalnodor.Controls
{
    /// <summary>
    /// IxdavoAlbumArtistLabel が表示している名前の種類
    /// </summary>
    public enum ArtistAlbumDisplayTextType
    {
        /// <summary>アーティスト名</summary>
        ArtistName = 0,
        /// <summary>アルバム名</summary>
        AlbumName
    }
}
