/*
 * Event data carrying one artist/album display text type, set at construction and exposed
 * read-only.
 */
namespace Zalnodor.Controls {
    public class ArtistAlbumDisplayTextTypeChangedEventArgs : System.EventArgs {
        public ArtistAlbumDisplayTextTypeChangedEventArgs(ArtistAlbumDisplayTextType type) { _type = type; }
        public ArtistAlbumDisplayTextType DisplayTextType { get { return _type; } }
        private ArtistAlbumDisplayTextType _type;
    }
}
