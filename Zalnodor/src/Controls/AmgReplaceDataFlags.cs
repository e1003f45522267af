/*
 * One bit per song field that a lookup may replace, so fields combine with bitwise OR:
 * SongName|Year gives 0x21, and None clears them all.
 */
using System;

namespace Zalnodor.Controls
{
    /// <summary>
    /// 楽曲情報ルックアップで置き換える項目（設定には uint で保存される）
    /// </summary>
    [Flags]
    public enum AmgReplaceDataFlags : uint
    {
        None = 0,
        SongName = 0x01,
        AlbumName = 0x02,
        ArtistName = 0x04,
        GenreName = 0x08,
        TrackNo = 0x10,
        Year = 0x20,
        Publisher = 0x40,
        Composer = 0x80
    }
}
