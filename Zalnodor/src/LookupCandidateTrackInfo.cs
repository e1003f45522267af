/*
 * Holds one lookup candidate track: group and song ids, a selected key id, the amg track and
 * artist names and ids, lowercased key names and meta names. Everything is read-only after
 * construction except the selected key. SelectedKeyID's setter marks the selection as changed,
 * while SetDefaultSelectionKey replaces the key without setting that flag.
 */
using System;

namespace Zalnodor
{
    // Master‚©‚çŽæ“¾‚µ‚½DetailInfo‚ð•Û‚·‚é‚½‚ß‚ÌŠÇ—ƒNƒ‰ƒX

    public class LookupCandidateTrackInfo
    {
        private string _songId;
        private string _keyId;
        /// <summary>
        /// Starts false and is set only by the SelectedKeyID setter; nothing here resets it.
        /// </summary>
        private bool _isChanged = false;
        private int _groupId;


        /// <summary>
        /// These defaults survive only for the two key names, which are skipped on null or empty
        /// input. The other fields are overwritten by the constructor, even with null.
        /// </summary>
        private string _amgTrackName = string.Empty;
        private string _amgArtsitName = string.Empty;
        private string _amgTrackId = string.Empty;
        private string _amgArtsitId = string.Empty;
        private string _amgTrackKeyName = string.Empty;
        private string _amgArtistKeyName = string.Empty;

        private string _metaTrackName = string.Empty;
        private string _metaArtistName = string.Empty;

        public LookupCandidateTrackInfo(int groupId, string songId, string keyId, string amgTrackName, string amgArtsitName, string amgTrackId, string amgArtistId, string amgTrackKeyName, string amgArtistkeyName, string metaTrackName, string metaArtistName)
        {
            _groupId = groupId;
            _songId = songId;
            _keyId = keyId;

            _amgTrackName = amgTrackName;
            _amgArtsitName = amgArtsitName;
            _amgTrackId = amgTrackId;
            _amgArtsitId = amgArtistId;
            // Key names are lowercased with the current culture, so "The Beatles" becomes "the
            // beatles"; a null or empty argument leaves string.Empty.
            if (!string.IsNullOrEmpty(amgTrackKeyName))
            {
                _amgTrackKeyName = amgTrackKeyName.ToLower();
            }
            if (!string.IsNullOrEmpty(amgArtistkeyName))
            {
                _amgArtistKeyName = amgArtistkeyName.ToLower();
            }
            _metaTrackName = metaTrackName;
            _metaArtistName = metaArtistName;
        }

        public int GroupID
        {
            get { return _groupId; }
        }

        public string SongID
        {
            get { return _songId; }
        }

        public string TrackName
        {
            get { return _amgTrackName; }
        }

        public string ArtsitName
        {
            get { return _amgArtsitName; }
        }

        public string TrackID
        {
            get { return _amgTrackId; }
        }

        public string ArtsitID
        {
            get { return _amgArtsitId; }
        }

        public string SelectedKeyID
        {
            get { return _keyId; }
            // Any assignment marks a change, even one that repeats the current key.
            set {
                _keyId = value;
                _isChanged = true;
            }
        }

        public bool IsSelectionChanged
        {
            get { return _isChanged; }
        }

        public string TrackKeyName
        {
            get { return _amgTrackKeyName; }
        }

        public string ArtistKeyName
        {
            get { return _amgArtistKeyName; }
        }

        public string MetaTrackName
        {
            get { return _metaTrackName; }
        }

        public string MetaArtistName
        {
            get { return _metaArtistName; }
        }

        /// <summary>
        /// Unlike the SelectedKeyID setter, this leaves IsSelectionChanged untouched, so setting a
        /// default is not counted as a user change.
        /// </summary>
        public void SetDefaultSelectionKey(string keyId)
        {
            _keyId = keyId;
        }
    }
}
