/*
 * Serializable payload holding a target ID, a playlist name, and artist and album name arrays that
 * the constructor leaves null.
 */
namespace Zalnodor.Common
{
    [global::System.Serializable]
    public class DragDropDataArtistAlbum
    {
        public DragDropDataArtistAlbum(uint targetID, string playlistName)
        {
            this.TaregetID = targetID;
            this.PlaylistName = playlistName;
        }

        public uint TaregetID;

        public string[] ArtistName;

        public string[] AlbumName;

        public string PlaylistName = string.Empty;
    }
}
