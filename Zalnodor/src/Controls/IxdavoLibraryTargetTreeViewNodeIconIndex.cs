/*
 * Numbers the icons of the library and target tree; tree nodes keep these as int icon indexes.
 */
namespace Zalnodor.Controls
{
    /// <summary>
    /// IxdavoLibraryTargetTreeViewのアイコン番号。
    /// ImageListBuilder.BuidLibraryTargetViewIcons が作るアイコンの並び順と一致させること。
    /// </summary>
    public enum IxdavoLibraryTargetTreeViewNodeIconIndex
    {
        None = -1,
        Library = 0,
        LibraryAllSongs = 1,
        TargetAllSongs = 2,
        StaticPlaylist = 3,
        DynamicPlaylist = 4,
        /// <summary>
        /// Values jump from 4 to 9, so indexes 5 to 8 have no member; the numbers, not the order of
        /// declaration, pick an icon.
        /// </summary>
        SN_Silent = 9,
        SN_Simple = 10,
        SN_Velvety = 11,
        SN_Calm = 12,
        SN_Ambler = 13,
        SN_Orthodox = 14,
        SN_Upbeat = 15,
        SN_Drift = 16,
        SN_Urban = 17,
        SN_Sync = 18,
        SN_Sledge = 19,
        SN_Powerful = 20,
        SN_Crazy = 21,
        LibraryAllVideos = 22,
        TargetAllVideos = 23
    }
}
