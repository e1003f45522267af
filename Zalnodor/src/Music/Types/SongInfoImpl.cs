/*
 * Holds one song's metadata behind ISongInfo. Nearly every property reads or writes a field of the
 * _info record, while the attribute list and album-artist name live in their own members. The
 * constructor gives every text field and collection an empty value, so callers can read them at
 * once, but the setters store what they get, null included. Between copies, Clone shares attribute
 * objects and the picture reference, while each instance owns its own bitmaps.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Zalnodor.Music.Types
{
    /// <summary>
    /// A song's tag, file and format information, held in a SONGINFO. Strings start empty, FILE_DIR
    /// as an empty path, SONGATT and PICTURE as empty lists.
    /// </summary>
    [Serializable]
    public class SongInfo : ISongInfo
    {
        /// <summary>
        /// This record is written field by field without being constructed, so SONGINFO is held by
        /// value: numeric fields start at 0, FILE_DATE at default(DateTime) and PICT_ID at null.
        /// </summary>
        private SONGINFO _info;
        /// <summary>
        /// Kept outside _info, so SONGATT can be replaced without touching the record.
        /// </summary>
        private ISongAttributes _songAtt = new SongAttributes();

        public SongInfo()
        {
            // Any string field of the record left out of these chained assignments would start as
            // null instead of empty.
            _info.SONG_ID = _info.FILE_NAME = _info.FILE_EXT = _info.ENC_TYPE = _info.SONG_NAME = "";
            _info.ALBUM_NAME = _info.ARTIST_NAME = _info.GENRE_NAME = _info.YEAR = _info.PUBLISHER = "";
            _info.AUTHOR_NAME = _info.COMPOSER_NAME = _info.CONDUCTOR_NAME = _info.WRITER_NAME = "";
            _info.DESCRIPTION = "";
            // Set through the auto-property, since the album-artist name is not part of _info.
            ALBUM_ARTIST_NAME = "";
            _info.FILE_DIR = new ManagedFilePath();
            // An empty list, so PICTURE and Dispose work before any artwork is added.
            _info.PICTURE = new List<Bitmap>();
        }

        public string SONG_ID { get { return _info.SONG_ID; } set { _info.SONG_ID = value; } }
        public string FILE_NAME { get { return _info.FILE_NAME; } set { _info.FILE_NAME = value; } }
        public IManagedFilePath FILE_DIR { get { return _info.FILE_DIR; } set { _info.FILE_DIR = value; } }
        public int FILE_SIZE { get { return _info.FILE_SIZE; } set { _info.FILE_SIZE = value; } }
        public DateTime FILE_DATE { get { return _info.FILE_DATE; } set { _info.FILE_DATE = value; } }
        public string FILE_EXT { get { return _info.FILE_EXT; } set { _info.FILE_EXT = value; } }
        public int SAMPLE_RATE { get { return _info.SAMPLE_RATE; } set { _info.SAMPLE_RATE = value; } }
        public int SAMPLE_BIT { get { return _info.SAMPLE_BIT; } set { _info.SAMPLE_BIT = value; } }
        public int SAMPLE_CH { get { return _info.SAMPLE_CH; } set { _info.SAMPLE_CH = value; } }
        public int DURATION { get { return _info.DURATION; } set { _info.DURATION = value; } }
        public string ENC_TYPE { get { return _info.ENC_TYPE; } set { _info.ENC_TYPE = value; } }
        public bool IS_VBR { get { return _info.IS_VBR; } set { _info.IS_VBR = value; } }
        public int BIT_RATE { get { return _info.BIT_RATE; } set { _info.BIT_RATE = value; } }
        public string SONG_NAME { get { return _info.SONG_NAME; } set { _info.SONG_NAME = value; } }
        public int ALBUM_TRACK { get { return _info.ALBUM_TRACK; } set { _info.ALBUM_TRACK = value; } }
        public string ALBUM_NAME { get { return _info.ALBUM_NAME; } set { _info.ALBUM_NAME = value; } }
        public string ARTIST_NAME { get { return _info.ARTIST_NAME; } set { _info.ARTIST_NAME = value; } }
        public string GENRE_NAME { get { return _info.GENRE_NAME; } set { _info.GENRE_NAME = value; } }
        public string YEAR { get { return _info.YEAR; } set { _info.YEAR = value; } }
        public string PUBLISHER { get { return _info.PUBLISHER; } set { _info.PUBLISHER = value; } }
        public string AUTHOR_NAME { get { return _info.AUTHOR_NAME; } set { _info.AUTHOR_NAME = value; } }
        public string COMPOSER_NAME { get { return _info.COMPOSER_NAME; } set { _info.COMPOSER_NAME = value; } }
        public string CONDUCTOR_NAME { get { return _info.CONDUCTOR_NAME; } set { _info.CONDUCTOR_NAME = value; } }
        public string WRITER_NAME { get { return _info.WRITER_NAME; } set { _info.WRITER_NAME = value; } }
        public string DESCRIPTION { get { return _info.DESCRIPTION; } set { _info.DESCRIPTION = value; } }
        public bool IS_PROTECTED { get { return _info.IS_PROTECTED; } set { _info.IS_PROTECTED = value; } }
        public int USER_RATING { get { return _info.USER_RATING; } set { _info.USER_RATING = value; } }
        /// <summary>
        /// The constructor does not set this, so it stays null until artwork is assigned, and Clone
        /// shares the same reference.
        /// </summary>
        public IPictureContents PICT_ID { get { return _info.PICT_ID; } set { _info.PICT_ID = value; } }
        public ISongAttributes SONGATT { get { return _songAtt; } set { _songAtt = value; } }
        public string ALBUM_ARTIST_NAME { get; set; }

        /// <summary>
        /// Decoded artwork; disposed with the song.
        /// </summary>
        public IList<Bitmap> PICTURE { get { return _info.PICTURE; } }

        /// <summary>
        /// A copy with its own attribute list and its own copies of the bitmaps; the attributes and
        /// PICT_ID themselves are shared.
        /// </summary>
        public object Clone()
        {
            // MemberwiseClone copies _info by value along with every member, but the copy's
            // attribute list and picture list still point at the original's until they are
            // replaced below.
            SongInfo copy = (SongInfo)this.MemberwiseClone();
            copy._songAtt = new SongAttributes();
            // The new list holds the same attribute objects. Adding or removing attributes on the
            // copy leaves the original alone, but editing an attribute's values shows in both.
            foreach (ISongAttribute att in _songAtt) copy._songAtt.Add(att);
            copy._info.PICTURE = new List<Bitmap>();
            // Each bitmap is cloned, so disposing one instance never frees the other's images.
            foreach (Bitmap bmp in _info.PICTURE) copy._info.PICTURE.Add((Bitmap)bmp.Clone());
            return copy;
        }

        public void Dispose()
        {
            foreach (Bitmap bmp in _info.PICTURE) bmp.Dispose();
            // Clearing after disposal leaves no disposed bitmaps in PICTURE, and a second Dispose
            // call finds nothing to free.
            _info.PICTURE.Clear();
        }
    }
}
