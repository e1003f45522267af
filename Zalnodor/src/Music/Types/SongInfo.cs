/*
 * Contracts for songs and their tags. ISongFile works on one file path: it reads, writes, restores
 * or removes an ISongInfo and opens the audio as a PCM BinaryReader. ISongInfo carries a song's
 * file, format and tag fields, and ISongAttribute holds keyed lists of integer and string values.
 * SONGINFO is a serializable plain struct copy of those fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Xml.Serialization;

using Zalnodor.Utility;


namespace Zalnodor.Music.Types
{
    #region Attribute
    /// <summary>
    /// ATT_ID and ATT_SUB_ID form the key, and the two lists let one attribute carry several
    /// integers and several strings.
    /// </summary>
    public interface ISongAttribute
    {
        int ATT_ID { get; set; }
        int ATT_SUB_ID { get; set; }
        IList<int> INT_VALUE { get; set; }
        IList<string> STR_VALUE { get; set; }
    }
    #endregion

    #region SongFile
    public interface ISongFile
    {
        string filePath { get; }
        ISongInfo readSongInfo();
        void writeSongInfo(ISongInfo info);
        void restoructSongInfo(ISongInfo info);
        void removeSongInfo();
        BinaryReader getPCMReader();
        /// <summary>
        /// Unlike getPCMReader, this takes an output sample rate, bit depth and channel count.
        /// </summary>
        BinaryReader getPCMReaderEx(int outputSampleRate, int outputSampleBit, int outputSampleCh);
        /// <summary>
        /// This returns a double, while ISongInfo.DURATION is an int.
        /// </summary>
        double getFineDuration();
    }
    #endregion

    #region SongInfo
    /// <summary>
    /// Because the interface is IDisposable, an owner should call Dispose on each instance when
    /// done, including one returned by Clone.
    /// </summary>
    public interface ISongInfo : ICloneable, IDisposable
    {
        string SONG_ID { get; set; }
        string FILE_NAME { get; set; }
        IManagedFilePath FILE_DIR { get; set; }
        int FILE_SIZE { get; set; }
        DateTime FILE_DATE { get; set; }
        string FILE_EXT { get; set; }
        int SAMPLE_RATE { get; set; }
        int SAMPLE_BIT { get; set; }
        int SAMPLE_CH { get; set; }
        int DURATION { get; set; }
        string ENC_TYPE { get; set; }
        bool IS_VBR { get; set; }
        int BIT_RATE { get; set; }
        string SONG_NAME { get; set; }
        int ALBUM_TRACK { get; set; }
        string ALBUM_NAME { get; set; }
        string ARTIST_NAME { get; set; }
        string GENRE_NAME { get; set; }
        string YEAR { get; set; }
        string PUBLISHER { get; set; }
        string AUTHOR_NAME { get; set; }
        string COMPOSER_NAME { get; set; }
        string CONDUCTOR_NAME { get; set; }
        string WRITER_NAME { get; set; }
        string DESCRIPTION { get; set; }
        bool IS_PROTECTED { get; set; }
        int USER_RATING { get; set; }
        IPictureContents PICT_ID { get; set; }
        ISongAttributes SONGATT { get; set; }
        string ALBUM_ARTIST_NAME { get; set; }
    }

    /// <summary>
    /// With [Serializable], every field is part of the serialized form, so the objects behind
    /// FILE_DIR, PICT_ID and PICTURE must be serializable at run time. The struct holds ISongInfo's
    /// fields except SONGATT and ALBUM_ARTIST_NAME, and adds PICTURE.
    /// </summary>
    [Serializable]
    internal struct SONGINFO
    {
        public string FILE_NAME;
        public IManagedFilePath FILE_DIR;
        public int FILE_SIZE;
        public DateTime FILE_DATE;
        public string FILE_EXT;
        public int SAMPLE_RATE;
        public int SAMPLE_BIT;
        public int SAMPLE_CH;
        public int DURATION;
        public string ENC_TYPE;
        public bool IS_VBR;
        public int BIT_RATE;
        public string SONG_NAME;
        public int ALBUM_TRACK;
        public string ALBUM_NAME;
        public string ARTIST_NAME;
        public string GENRE_NAME;
        public string YEAR;
        public string PUBLISHER;
        public string AUTHOR_NAME;
        public string COMPOSER_NAME;
        public string CONDUCTOR_NAME;
        public string WRITER_NAME;
        public string DESCRIPTION;
        public bool IS_PROTECTED;
        public int USER_RATING;
        public IList<Bitmap> PICTURE;
        public string SONG_ID;
        public IPictureContents PICT_ID;
    }
    #endregion
}
