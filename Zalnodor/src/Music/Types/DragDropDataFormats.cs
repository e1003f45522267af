using System.Windows.Forms;

namespace Zalnodor.Music.Types
{
    /// <summary>
    /// Names of the data formats the program puts into drag-and-drop and clipboard data objects.
    /// </summary>
    public static class DragDropDataFormats
    {
        /// <summary>uint: the target (0 = library) the data comes from.</summary>
        public static readonly string TargetId = "Zalnodor.TargetId";
        /// <summary>string[]: song IDs.</summary>
        public static readonly string SongID = "Zalnodor.SongID";
        /// <summary>bool: the data are videos.</summary>
        public static readonly string IsVideo = "Zalnodor.IsVideo";
        /// <summary>DragDropDataArtistAlbum with ArtistName set.</summary>
        public static readonly string ArtistName = "Zalnodor.ArtistName";
        /// <summary>DragDropDataArtistAlbum with AlbumName set.</summary>
        public static readonly string AlbumName = "Zalnodor.AlbumName";
        /// <summary>string: playlist ID.</summary>
        public static readonly string TargetPlaylist = "Zalnodor.TargetPlaylist";
        /// <summary>The dragged library/target tree node.</summary>
        public static readonly string LibraryTargetDragNode = "Zalnodor.LibraryTargetDragNode";
        public static readonly string PaylistInfo = "Zalnodor.PaylistInfo";

        /// <summary>
        /// With register set, registers every format with the clipboard (DataFormats.GetFormat), so
        /// each gets its format ID before the first drag or copy.
        /// </summary>
        public static void Initialize(bool register)
        {
            if (!register) return;
            foreach (string name in new string[] { TargetId, SongID, IsVideo, ArtistName, AlbumName, TargetPlaylist, LibraryTargetDragNode, PaylistInfo })
            {
                DataFormats.GetFormat(name);
            }
        }
    }
}
