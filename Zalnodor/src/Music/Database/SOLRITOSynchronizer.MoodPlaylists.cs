using System.Collections.Generic;
using Zalnodor.Music.Database.DAP;
using Zalnodor.Music.Database.DAP.DapBuilder;
using Zalnodor.Utility;

namespace Zalnodor.Music.Database
{
    public partial class SOLRITOSynchronizer
    {
        /// <summary>
        /// Adds the mood playlists of the songs written to the DAP.
        /// </summary>
        private void listupExPlaylist(List<DapExtensiblePlaylist> exPlaylists, IDictionary<string, DAPSongTrackForSync> dictSongs)
        {
            DapDalvitroPlaylists.Listup(exPlaylists, CastUtility.Cast<IDapTrack>(dictSongs.Values));
        }
    }
}
