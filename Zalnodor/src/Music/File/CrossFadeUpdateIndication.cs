/*
 * Marks whether a playlist's crossfade file needs updating.
 */
using System.IO;

namespace Zalnodor.Music.File
{
    public enum CrossFadeUpdateIndication
    {
        None,
        SettingModified, //プレイリストに編集がありcrossfadeファイルの更新が必要
    }
}
