/*
 * Keeps LookupCandidateTrackInfo objects keyed by song id in one dictionary. AddTrackInfo builds
 * and stores an entry only for a new song id, GetTrackInfo looks one up, GetTrackInfoList hands
 * out the live dictionary, and Clear empties it.
 */
using System.Collections.Generic;

namespace Zalnodor
{
    public class LookupCandidateTrackInfoManager
    {
        Dictionary<string, LookupCandidateTrackInfo> _dictTrackInfo = new Dictionary<string, LookupCandidateTrackInfo>();

        public LookupCandidateTrackInfoManager()
        {
        }

        public void AddTrackInfo(int groupId,string songId, string keyId, string amgTrackName, string amgArtsitName, string amgTrackId, string amgArtsitId, string amgTrackKeyName, string amgArtistKeyName, string metaTrackName, string metaArtistName)
        {
            // The first add for a song id wins, and later calls with the same id are ignored
            // without error. A null songId makes the dictionary throw ArgumentNullException.
            if (!_dictTrackInfo.ContainsKey(songId))
            {
                LookupCandidateTrackInfo trackInfo = new LookupCandidateTrackInfo(groupId, songId, keyId, amgTrackName, amgArtsitName, amgTrackId, amgArtsitId, amgTrackKeyName, amgArtistKeyName, metaTrackName, metaArtistName);
                _dictTrackInfo.Add(songId, trackInfo);
            }
        }

        public LookupCandidateTrackInfo GetTrackInfo(string songId)
        {
            LookupCandidateTrackInfo trackInfo = null;

            // TryGetValue leaves trackInfo null when the song id is absent, so callers get null
            // instead of an exception.
            _dictTrackInfo.TryGetValue(songId, out trackInfo);

            return trackInfo;
        }

        public Dictionary<string, LookupCandidateTrackInfo> GetTrackInfoList()
        {
            // Returns the internal dictionary itself, so a caller's adds or removals change the
            // manager's contents.
            return _dictTrackInfo;
        }

        public void Clear()
        {
            _dictTrackInfo.Clear();
        }
    }
}
