using System.Collections.Generic;

namespace Zalnodor.Music.Database
{
    /// <summary>
    /// Artists and albums a snapshot view is narrowed to; an empty list does not narrow.
    /// </summary>
    public interface ISongFilterParams
    {
        List<string> ArtistNames { get; }
        List<string> AlbumNames { get; }
        void Clear();
    }
}
