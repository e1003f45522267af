using System.Collections.Generic;
using Zalnodor.Music.Database.DAP;
using Zalnodor.Music.Database.DAP.DapBuilder;
using Zalnodor.Music.Database.SDRipping;
using Zalnodor.Music.Types;
using Zalnodor.Utility;

namespace Zalnodor.Music.Database
{
    public partial class SDRippingMediaSynchronizer
    {
        /// <summary>
        /// Set from another thread to stop SyncCreate at its next progress report.
        /// </summary>
        public bool Canceled { get; set; }

        /// <summary>
        /// Builds the card's database of the albums the player ripped: the albums given to the
        /// constructor, or else those on the card with what was last saved for them, and saves that
        /// state on the card (SDRippingSyncInfoUtil). tocs are the discs chosen for the online lookup;
        /// every ripped album goes into the database. False when cancelled or stopped.
        /// </summary>
        public bool SyncCreate(IEnumerable<string> tocs)
        {
            SDRippingSyncInfoUtil syncInfo = new SDRippingSyncInfoUtil(_targetDrive);
            if (_rippingAlbum.Count < 1)
            {
                IList<SDRippingAlbumInfo> albums = SDRippingUtil.ReadRippingInfo(_targetDrive);
                syncInfo.Load(albums);
                _rippingAlbum = albums;
            }

            ProgressDelegate progress = _progressCallback;
            _progressCallback = (now, max) => !Canceled && progress(now, max);
            if (!syncToTargetCore(false))
                return false;

            syncInfo.Save(_rippingAlbum);
            return true;
        }

        /// <summary>
        /// Adds the mood playlists of the songs written to the DAP.
        /// </summary>
        private void listupExPlaylist(List<DapExtensiblePlaylist> exPlaylists, IDictionary<string, DAPSongTrackForSync> dictSongs)
        {
            DapDalvitroPlaylists.Listup(exPlaylists, CastUtility.Cast<IDapTrack>(dictSongs.Values));
        }
    }
}
