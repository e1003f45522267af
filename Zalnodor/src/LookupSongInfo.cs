/*
 * Holds one song's lookup details (ids, names, track and disc numbers, year, publisher, duration
 * and key names) and defines how instances sort. The ids and KeyID are fixed at construction, and
 * the descriptive fields have setters. InternalConfidence is not a constructor argument, so it
 * stays 0 until set. CompareTo orders by it descending, then by publisher descending.
 */
using System;

namespace Zalnodor
{
    // Master‚©‚çŽæ“¾‚µ‚½DetailInfo‚ð•Û‚·‚é‚½‚ß‚ÌƒNƒ‰ƒX

    public class LookupSongInfo : System.IComparable<LookupSongInfo>
    {
        private int _duration;
        /// <summary>
        /// Defaults to 0; until callers assign it, every instance ties and sorting falls through to
        /// the publisher.
        /// </summary>
        private int _internalConfidence;
        private string _amgTrackId = string.Empty;
        private string _amgArtsitId = string.Empty;
        private string _amgAlbumId = string.Empty;
        private string _amgGenreCode = string.Empty;
        private string _amgComposerId = string.Empty;
        private string _amgAlbumArtistId = string.Empty;

        private string _songName = string.Empty;
        private string _albumName = string.Empty;
        private string _artistName = string.Empty;
        private string _genreName = string.Empty;
        private string _trackNo = string.Empty;
        private string _year = string.Empty;
        private string _publisher = string.Empty;
        private string _discNumber = string.Empty;
        private string _numOfTracks = string.Empty;
        private string _composerName = string.Empty;
        private string _albumArtistName = string.Empty;
        private string _composerNames = string.Empty;
        private string _trackKeyName = string.Empty;
        private string _artistKeyName = string.Empty;

        private string _keyId = string.Empty;

        /// <summary>
        /// Each argument is stored as given, so a null argument replaces the string.Empty default;
        /// key names are not lowercased here, unlike in LookupCandidateTrackInfo.
        /// </summary>
        public LookupSongInfo(string keyId, string trackId, string artistId, string albumId, string genreCode, string composerId, string albumArtistId, string songName, string albumName, string artistName, string genreName, string trackNo, string year, string publisher, string discNumber, string numOfTracks, string composerName, string albumArtistName, string composerNames, int duration, string trackKeyName, string artistKeyName)
        {
            _keyId = keyId;
            _amgTrackId = trackId;
            _amgArtsitId = artistId;
            _amgAlbumId = albumId;
            _amgGenreCode = genreCode;
            _amgComposerId = composerId;
            _amgAlbumArtistId = albumArtistId;
            _songName = songName;
            _albumName = albumName;
            _artistName = artistName;
            _genreName = genreName;
            _trackNo = trackNo;
            _year = year;
            _publisher = publisher;
            _discNumber = discNumber;
            _numOfTracks = numOfTracks;
            _composerName = composerName;
            _albumArtistName = albumArtistName;
            _duration = duration;
            _composerNames = composerNames;
            _trackKeyName = trackKeyName;
            _artistKeyName = artistKeyName;
        }

        public int CompareTo(LookupSongInfo other)
        {
            // The operands are swapped (other compared to this) to get descending order. Example:
            // this confidence 80 and other 50 gives 50.CompareTo(80), which is negative, so this
            // sorts first.
            int compareValue = other._internalConfidence.CompareTo(_internalConfidence);
            if (compareValue == 0)
            {
                // Ties use a culture-sensitive string compare, also reversed, so "Zeta" sorts
                // before "Alpha". A null publisher on other throws NullReferenceException, and
                // passing a null other throws at the line above.
                compareValue = other._publisher.CompareTo(_publisher);
            }
            return compareValue;
        }

        public string KeyID
        {
            get { return _keyId; }
        }

        public string TrackID
        {
            get { return _amgTrackId; }
        }

        public string AlbumID
        {
            get { return _amgAlbumId; }
        }

        public string ArtsitID
        {
            get { return _amgArtsitId; }
        }

        public string GenreCode
        {
            get { return _amgGenreCode; }
        }

        public string ComposerID
        {
            get { return _amgComposerId; }
        }

        public string AlbumArtistID
        {
            get { return _amgAlbumArtistId; }
        }


        public string SongName
        {
            get { return _songName; }
            set { _songName = value; }
        }

        public string AlbumName
        {
            get { return _albumName; }
            set { _albumName = value; }
        }

        public string ArtistName
        {
            get { return _artistName; }
            set { _artistName = value; }
        }

        public string GenreName
        {
            get { return _genreName; }
            set { _genreName = value; }
        }

        public string TrackNo
        {
            get { return _trackNo; }
            set { _trackNo = value; }
        }

        public string Year
        {
            get { return _year; }
            set { _year = value; }
        }

        public string Publisher
        {
            get { return _publisher; }
            set { _publisher = value; }
        }

        public string DiscNumber
        {
            get { return _discNumber; }
            set { _discNumber = value; }
        }

        public string NumOfTracks
        {
            get { return _numOfTracks; }
            set { _numOfTracks = value; }
        }

        /// <summary>
        /// The setter is the only way to give the value that CompareTo sorts on.
        /// </summary>
        public int InternalConfidence
        {
            get { return _internalConfidence; }
            set { _internalConfidence = value; }
        }

        public string ComposerName
        {
            get { return _composerName; }
            set { _composerName = value; }
        }

        public string AlbumArtistName
        {
            get { return _albumArtistName; }
            set { _albumArtistName = value; }
        }
        
        public int Duration
        {
            get { return _duration; }
            set { _duration = value; }
        }

        public string ComposerNames
        {
            get { return _composerNames; }
            set { _composerNames = value; }
        }

        public string TrackKeyName
        {
            get { return _trackKeyName; }
            set { _trackKeyName = value; }
        }

        public string ArtistKeyName
        {
            get { return _artistKeyName; }
            set { _artistKeyName = value; }
        }

    }
}
