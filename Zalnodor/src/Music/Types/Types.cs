/*
 * Shared enums, delegates and small interfaces for the music code: bit masks for file formats,
 * search columns and song updates; codes for sync and playlist changes; callbacks for file sync,
 * progress and song changes; and abstractions of managed paths and pictures. UpdateSongsMask
 * reuses SearchColumn's bit values, so one bit names the same column in both enums. A
 * FileSyncCallback is handed a FileSyncProblem and returns a FileSyncAnswer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Zalnodor.Music.Types
{
    public enum ContentsType
    {
        Song = 0,
        Video = 1,
    }

    public struct DragDropKeywordInfo
    {
        public string KeywordId;
        public string KeywordName;
    }

    /// <summary>
    /// Audio formats use bits 0–4 and video formats start at bit 16, so MP3|FLAC is 0x11. All also
    /// sets bits that no format uses, so a test for one format should mask, as in (mask &amp;
    /// FileMask.WAV) != 0.
    /// </summary>
    [Flags]
    public enum FileMask : uint
    {
        MP3 = 0x00000001,
        WMA = 0x00000002,
        M4A = 0x00000004,
        WAV = 0x00000008,
        FLAC = 0x00000010,
        MP4 = 0x00010000,
        WMV = 0x00020000,
        AVI = 0x00040000,
        None = 0,
        All = 0xFFFFFFFF,
    }

    public enum FileSyncAnswer
    {
        Do = 1,
        Skip = 2,
        /// <summary>
        /// Stop is the only negative answer.
        /// </summary>
        Stop = -1,
    }

    public delegate FileSyncAnswer FileSyncCallback(FileSyncProblem probrem, string readFile, string writeFile, Exception exception);

    /// <summary>
    /// Positive codes ask for confirmation before an overwrite or delete, and negative codes report
    /// failures.
    /// </summary>
    public enum FileSyncProblem
    {
        Overwrite = 1,
        Delete = 2,
        CopyError = -1,
        DeleteError = -2,
        IOError = -3,
        ReadError = -4,
    }

    public delegate bool FinderCallback(string folder);

    public interface IAvailableChecker
    {
        bool AvailableMovie { get; }
        bool CheckMovie(string fromFilePath);
        bool CheckSong(string fromFilePath);
        IList<string> GetAvailableMovieExtensions();
    }

    public interface IManagedFilePath
    {
        string ToString();
        string ManagedPath { get; set; }
        ManagedPathKind ManagedPathKind { get; }
        string UniqueID { get; }
        uint VolumeSerial { get; }
        string ComputerName { get; }
    }

    public interface IPictureContents
    {
        string UniqueID { get; }
        string ContentType { get; }
        string Description { get; }
        int PictureType { get; }
        byte[] Bytes { get; }
        Bitmap CreateBitmap();
        Bitmap CreateBitmap(Size bounds);
    }

    /// <summary>
    /// Empty is 0, so a default ManagedPathKind value reads as Empty, not Unknown.
    /// </summary>
    public enum ManagedPathKind
    {
        Unknown = -1,
        Empty = 0,
        Local = 1,
        Removable = 2,
        UNC = 3,
    }

    public delegate bool OverWriteConfirmDelegate(ISongInfo songFrom, ISongInfo songTo);

    public delegate void PlaylistChangedEventHandler(string playlistName, PlaylistChangedOperation operation);

    public enum PlaylistChangedOperation
    {
        Add = 1,
        Rename = 2,
        Delete = 3,
        Replace = 4,
    }

    public delegate bool ProgressDelegate(int nPhase, int nTotalPhase);

    /// <summary>
    /// Each column is one bit of a ulong. CREATED through ALBUM_ARTIST_NAME sit at bits 32–36, so
    /// they need the 64-bit base. AllColumn sets all 64 bits.
    /// </summary>
    public enum SearchColumn : ulong
    {
        PLAYLIST_NO = 1UL << 0,
        SONG_ID = 1UL << 1,
        TARGET_ID = 1UL << 2,
        MASTER_SONG_ID = 1UL << 3,
        IMPORT_FOLDER = 1UL << 4,
        FILE_NAME = 1UL << 5,
        FILE_SIZE = 1UL << 6,
        FILE_DATE = 1UL << 7,
        FILE_EXT = 1UL << 8,
        SAMPLE_RATE = 1UL << 9,
        SAMPLE_BIT = 1UL << 10,
        SAMPLE_CH = 1UL << 11,
        DURATION = 1UL << 12,
        ENC_TYPE = 1UL << 13,
        IS_VBR = 1UL << 14,
        BIT_RATE = 1UL << 15,
        SONG_NAME = 1UL << 16,
        ALBUM_TRACK = 1UL << 17,
        ALBUM_NAME = 1UL << 18,
        ARTIST_NAME = 1UL << 19,
        GENRE_NAME = 1UL << 20,
        YEAR = 1UL << 21,
        PUBLISHER = 1UL << 22,
        AUTHOR_NAME = 1UL << 23,
        COMPOSER_NAME = 1UL << 24,
        CONDUCTOR_NAME = 1UL << 25,
        WRITER_NAME = 1UL << 26,
        DESCRIPTION = 1UL << 27,
        IS_PROTECTED = 1UL << 28,
        USER_RATING = 1UL << 29,
        PICT_ID = 1UL << 30,
        TARGET_FOLDER = 1UL << 31,
        CREATED = 1UL << 32,
        MODIFIED = 1UL << 33,
        SYNCHRONIZED = 1UL << 34,
        SYNC_ACTION = 1UL << 35,
        ALBUM_ARTIST_NAME = 1UL << 36,
        AllColumn = ulong.MaxValue,
        None = 0,
    }

    public delegate void SongChangedEventHandler(ISongInfo oldSong, ISongInfo newSong);

    /// <summary>
    /// This is the same as SongChangedEventHandler plus the targetID the change belongs to.
    /// </summary>
    public delegate void SongChangedEventHandler2(uint targetID, ISongInfo oldSong, ISongInfo newSong);

    public enum SyncAction : uint
    {
        None = 0,
        Add = 1,
        Replace = 2,
        Delete = 3,
    }

    [Flags]
    public enum SyncUpdateMask : uint
    {
        None = 0,
        UpdateTemporary = 1,
        UpdateTarget = 2,
        /// <summary>
        /// UpdateBoth = UpdateTemporary | UpdateTarget = 1 | 2 = 3.
        /// </summary>
        UpdateBoth = 3,
    }

    public enum TargetKind : uint
    {
        Other = 0,
        PortableDevide = 1,
        CDRFolder = 2,
    }

    /// <summary>
    /// Each single member takes the matching SearchColumn bit, so a cast between the two enums
    /// keeps the column meaning.
    /// </summary>
    [Flags]
    public enum UpdateSongsMask : ulong
    {
        None = 0,
        ARTIST_NAME = SearchColumn.ARTIST_NAME,
        ALBUM_NAME = SearchColumn.ALBUM_NAME,
        GENRE_NAME = SearchColumn.GENRE_NAME,
        YEAR = SearchColumn.YEAR,
        ALBUM_TRACK = SearchColumn.ALBUM_TRACK,
        PICT_ID = SearchColumn.PICT_ID,
        USER_RATING = SearchColumn.USER_RATING,
        SONG_NAME = SearchColumn.SONG_NAME,
        SONG_ID = SearchColumn.SONG_ID,
        /// <summary>
        /// Bits 16–21 plus bits 29 and 30 give 0x603F0000.
        /// </summary>
        Properties = ARTIST_NAME | ALBUM_NAME | GENRE_NAME | YEAR | ALBUM_TRACK | PICT_ID | USER_RATING | SONG_NAME,
        AUTHOR_NAME = SearchColumn.AUTHOR_NAME,
        BIT_RATE = SearchColumn.BIT_RATE,
        COMPOSER_NAME = SearchColumn.COMPOSER_NAME,
        CONDUCTOR_NAME = SearchColumn.CONDUCTOR_NAME,
        DESCRIPTION = SearchColumn.DESCRIPTION,
        DURATION = SearchColumn.DURATION,
        ENC_TYPE = SearchColumn.ENC_TYPE,
        FILE_DATE = SearchColumn.FILE_DATE,
        IMPORT_FOLDER = SearchColumn.IMPORT_FOLDER,
        FILE_EXT = SearchColumn.FILE_EXT,
        FILE_NAME = SearchColumn.FILE_NAME,
        FILE_SIZE = SearchColumn.FILE_SIZE,
        IS_PROTECTED = SearchColumn.IS_PROTECTED,
        IS_VBR = SearchColumn.IS_VBR,
        PUBLISHER = SearchColumn.PUBLISHER,
        SAMPLE_BIT = SearchColumn.SAMPLE_BIT,
        SAMPLE_CH = SearchColumn.SAMPLE_CH,
        SAMPLE_RATE = SearchColumn.SAMPLE_RATE,
        WRITER_NAME = SearchColumn.WRITER_NAME,
        ALBUM_ARTIST_NAME = SearchColumn.ALBUM_ARTIST_NAME,
        /// <summary>
        /// These 20 bits share none with Properties. Together the two groups cover every
        /// single-column member here except SONG_ID.
        /// </summary>
        OtherFileInfo = AUTHOR_NAME | BIT_RATE | COMPOSER_NAME | CONDUCTOR_NAME | DESCRIPTION | DURATION | ENC_TYPE
            | FILE_DATE | IMPORT_FOLDER | FILE_EXT | FILE_NAME | FILE_SIZE | IS_PROTECTED | IS_VBR | PUBLISHER
            | SAMPLE_BIT | SAMPLE_CH | SAMPLE_RATE | WRITER_NAME | ALBUM_ARTIST_NAME,
        /// <summary>
        /// ~SONG_ID is 0xFFFFFFFFFFFFFFFD: every bit but bit 1, including bits that no member
        /// names.
        /// </summary>
        ForReCreate = ~SONG_ID,
        /// <summary>
        /// Names the import uses: the file's date, the record's registration (CREATED) and its
        /// picture; the table keeps no separate picture URI, so PictUri masks nothing.
        /// </summary>
        FileDate = FILE_DATE,
        /// <summary>
        /// This is bit 32, taken straight from SearchColumn because this enum has no CREATED
        /// member.
        /// </summary>
        RegisterDate = SearchColumn.CREATED,
        PictId = PICT_ID,
        PictUri = None,
    }
}
