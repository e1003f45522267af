using System.Collections.Generic;
using System.Data;

namespace Zalnodor.Music.Database
{
    /// <summary>
    /// Songs of one selection (see ISongSnapshotSelector) and a view of them narrowed by
    /// artist and album.
    /// </summary>
    public interface ISongSnapshot
    {
        DataTable SnapshotTable { get; }

        /// <summary>
        /// The songs of SnapshotTable that pass the last filter given to Refresh.
        /// </summary>
        DataView FilteredView { get; }

        /// <summary>
        /// Artists of all songs of the snapshot.
        /// </summary>
        IList<string> ArtistNames { get; }

        /// <summary>
        /// Albums of the songs of the selected artists.
        /// </summary>
        IList<string> AlbumNames { get; }

        void Refresh(ISongFilterParams filter);
    }
}
