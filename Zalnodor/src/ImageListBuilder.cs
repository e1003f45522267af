/*
 * Builds fixed lists of IxdavoImageItem, each pairing a string key with an image from
 * CommonImageResource, for library and target views, the analysis animation, analysis status and
 * song analysis screens. Each method creates a new list on every call, so a caller can change its
 * copy without touching what other callers receive. The methods share no state and can be called
 * in any order. Several images serve more than one key, both within one list and across lists, so
 * swapping a resource here changes every key that uses it.
 */
using System.Collections.Generic;
using static Zalnodor.Controls.IxdavoImgaeList;
using System.Drawing;

namespace Zalnodor
{
    /// <summary>
    /// 流用し易そうな IxdavoImageItem を提供しているクラスです。
    /// </summary>
    static class ImageListBuilder
    {
        /// <summary>
        /// ライブラリ・ターゲットビューで使う Icon の一覧を返します。
        /// </summary>
        /// <returns></returns>
        public static List<IxdavoImageItem> BuidLibraryTargetViewIcons()
        {
            // Returns 25 items: five view and playlist nodes, four Category entries, thirteen SN_
            // entries, then three video entries. The same resource appears under two keys here:
            // icon_pc_all for both LibraryAllSongs and LibraryAllVideos, and icon_disc_all for
            // both TargetAllSongs and TargetAllVideos. The thirteen SN_ keys use the same images
            // as the thirteen keys in BuidSongAnalyzeIcons, with the prefix added, so an image
            // change made in one list is usually needed in the other.
            return new List<IxdavoImageItem>()
            {
                new IxdavoImageItem("Library", CommonImageResource.M_all_u01),
                new IxdavoImageItem("LibraryAllSongs", CommonImageResource.icon_pc_all),
                new IxdavoImageItem("TargetAllSongs", CommonImageResource.icon_disc_all),
                new IxdavoImageItem("StaticPlaylist", CommonImageResource.icon_normal_list),
                new IxdavoImageItem("DynamicPlaylist", CommonImageResource.icon_autolist),
            
                new IxdavoImageItem("CategorySoft", CommonImageResource.icon_image_soft),
                new IxdavoImageItem("CategoryStandard", CommonImageResource.icon_image_standard),
                new IxdavoImageItem("CategoryUrban", CommonImageResource.icon_image_stylish),
                new IxdavoImageItem("CategoryPowerful", CommonImageResource.icon_image_aggressive),
            
                new IxdavoImageItem("SN_Silent", CommonImageResource.icon_image_silent),
                new IxdavoImageItem("SN_Simple", CommonImageResource.icon_image_simple),
                new IxdavoImageItem("SN_Velvety", CommonImageResource.icon_image_gentle),
                new IxdavoImageItem("SN_Calm", CommonImageResource.icon_image_relax),

                new IxdavoImageItem("SN_Amber", CommonImageResource.icon_image_dynamic),
                new IxdavoImageItem("SN_Orthodox", CommonImageResource.icon_image_orthodox),
                new IxdavoImageItem("SN_Upbeat", CommonImageResource.icon_image_vivid),
                new IxdavoImageItem("SN_Drift", CommonImageResource.icon_image_cool),

                new IxdavoImageItem("SN_Urban", CommonImageResource.icon_image_urban),
                new IxdavoImageItem("SN_Sync", CommonImageResource.icon_image_sync),
                new IxdavoImageItem("SN_Sledge", CommonImageResource.icon_image_active),
                new IxdavoImageItem("SN_Powerful", CommonImageResource.icon_image_powerful),

                new IxdavoImageItem("SN_Crazy", CommonImageResource.icon_image_crazy),
                new IxdavoImageItem("LibraryAllVideos", CommonImageResource.icon_pc_all),
                new IxdavoImageItem("TargetAllVideos", CommonImageResource.icon_disc_all),
                new IxdavoImageItem("VideoPlaylist", CommonImageResource.Video_Playlist),
            };
        }

        /// <summary>
        /// Supplies the ten ani_bgdw images for the analysis animation, with no summary of its own.
        /// </summary>
        public static List<IxdavoImageItem> BuidLassoBackAnalysisAnimeImages()
        {
            // Keys run Image01 to Image10 in the same order as the resource numbers, so the list
            // position of each frame matches its number.
            return new List<IxdavoImageItem>()
            {
                new IxdavoImageItem("Image01", CommonImageResource.ani_bgdw01),
                new IxdavoImageItem("Image02", CommonImageResource.ani_bgdw02),
                new IxdavoImageItem("Image03", CommonImageResource.ani_bgdw03),
                new IxdavoImageItem("Image04", CommonImageResource.ani_bgdw04),
                new IxdavoImageItem("Image05", CommonImageResource.ani_bgdw05),
                new IxdavoImageItem("Image06", CommonImageResource.ani_bgdw06),
                new IxdavoImageItem("Image07", CommonImageResource.ani_bgdw07),
                new IxdavoImageItem("Image08", CommonImageResource.ani_bgdw08),
                new IxdavoImageItem("Image09", CommonImageResource.ani_bgdw09),
                new IxdavoImageItem("Image10", CommonImageResource.ani_bgdw10),
            };
        }

        /// <summary>
        /// LasoApp の解析情報ViewにStatus系のアイコンをセットする
        /// </summary>
        /// <returns></returns>
        public static List<IxdavoImageItem> BuildLassoStatusIcons()
        {
            // Four status keys, each with its own kaiseki image; no image is shared with another
            // key in this list.
            return new List<IxdavoImageItem>()
            {
                new IxdavoImageItem("StateNotYet", CommonImageResource.kaiseki_no),
                new IxdavoImageItem("StateFinished", CommonImageResource.kaiseki_finish),
                new IxdavoImageItem("StateNoData", CommonImageResource.kaiseki_mis),
                new IxdavoImageItem("StateNoFinished", CommonImageResource.kaiseki_nofinish),
            };
        }

        /// <summary>
        /// 楽曲解析情報画面のアイコンをセットする
        /// </summary>
        /// <returns></returns>
        public static List<IxdavoImageItem> BuidSongAnalyzeIcons()
        {
            // Thirteen keys, one per mood label, in the same order as the SN_ block of
            // BuidLibraryTargetViewIcons. Several keys differ from their resource names, for
            // example Velvety uses icon_image_gentle, Amber uses icon_image_dynamic and Drift uses
            // icon_image_cool, so find an image by its key here and not by the resource name.
            List<IxdavoImageItem> list = new List<IxdavoImageItem>
            {
                new IxdavoImageItem("Silent", CommonImageResource.icon_image_silent),
                new IxdavoImageItem("Simple", CommonImageResource.icon_image_simple),
                new IxdavoImageItem("Velvety", CommonImageResource.icon_image_gentle),
                new IxdavoImageItem("Calm", CommonImageResource.icon_image_relax),

                new IxdavoImageItem("Amber", CommonImageResource.icon_image_dynamic),
                new IxdavoImageItem("Orthodox", CommonImageResource.icon_image_orthodox),
                new IxdavoImageItem("Upbeat", CommonImageResource.icon_image_vivid),
                new IxdavoImageItem("Drift", CommonImageResource.icon_image_cool),

                new IxdavoImageItem("Urban", CommonImageResource.icon_image_urban),
                new IxdavoImageItem("Sync", CommonImageResource.icon_image_sync),
                new IxdavoImageItem("Sledge", CommonImageResource.icon_image_active),
                new IxdavoImageItem("Powerful", CommonImageResource.icon_image_powerful),

                new IxdavoImageItem("Crazy", CommonImageResource.icon_image_crazy),
            };
            // Unlike the other methods, this one stores the list in a local first, but the result
            // is the same kind of new list.
            return list;
        }
    }
}
