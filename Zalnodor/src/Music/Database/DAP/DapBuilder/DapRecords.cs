using System;
using System.Runtime.InteropServices;
using WORD = Zalnodor.Utility.WinDef.WORD;
using DWORD = Zalnodor.Utility.WinDef.DWORD;
using BYTE = Zalnodor.Utility.WinDef.BYTE;

namespace Zalnodor.Music.Database.DAP.DapBuilder
{
    /// <summary>
    /// What the target player supports; DapBuilder builds the matching parts of the database.
    /// </summary>
    [Flags]
    public enum DAPFeature
    {
        Picture = 0x0001,
        SlidShow = 0x0002,
        Sabi = 0x0004,
        Volume = 0x0008,
        MusicLink = 0x0010,
        CrossfadePlaylist = 0x0020,
    }

    /// <summary>
    /// DB_HEADER.DataTypeFlag1: what the data in this file holds.
    /// </summary>
    [Flags]
    public enum DATATYPEFLAG1 : byte
    {
        HasShortFileName = 0x01,
        AnalyzeMode_Victor = 0x02,
        HasMusicLink = 0x04,
    }

    /// <summary>
    /// A string in one of the string tables: Length code units of CodeSize bytes each (terminator
    /// and padding included) at Offset bytes from the start of the table.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DAPSTR
    {
        public WORD Length;
        public WORD CodeSize;
        public DWORD Offset;

        public DAPSTR(ushort length, ushort codeSize, uint offset)
        {
            Length = length;
            CodeSize = codeSize;
            Offset = offset;
        }
    }

    /// <summary>
    /// File header (64 bytes), followed by DB_TOC.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DB_HEADER
    {
        public DWORD Signature;
        public DWORD Version;
        public WORD TrackRecordCount;
        public WORD TrackRecordSize;
        public WORD GenreRecordCount;
        public WORD GenreRecordSize;
        public WORD ArtistRecordCount;
        public WORD ArtistRecordSize;
        public WORD AlbumRecordCount;
        public WORD AlbumRecordSize;
        public WORD PlaylistRecordCount;
        public WORD PlaylistRecordSize;
        public WORD AlbumArtRecordCount;
        public WORD AlbumArtRecordSize;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public WORD[] ApplicationVersion1;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public WORD[] ApplicationVersion2;
        public BYTE NormalizeMode;
        public BYTE ClimaxMode;
        public DATATYPEFLAG1 DataTypeFlag1;
        public BYTE VoiceIndexMode;
        public WORD TrackRecord2Size;
        public WORD PlayListRecord2Size;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public BYTE[] Reserved;
    }

    /// <summary>
    /// Table of contents (128 bytes): file offset of each section, in the order the sections are
    /// written. 0 marks an empty section.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DB_TOC
    {
        public DWORD TrackInfoPointer;
        public DWORD TrackTitlePointer;
        public DWORD ShortFolderPathPointer;
        public DWORD ShortFileNamePointer;
        public DWORD LongFolderPathPointer;
        public DWORD LongFileNamePointer;
        public DWORD TrackSortAlphabetPointer;
        public DWORD GenreInfoPointer;
        public DWORD GenreTitlePointer;
        public DWORD GenreTrackIdPointer;
        public DWORD GenreTrackId2Pointer;
        public DWORD ArtistInfoPointer;
        public DWORD ArtistTitlePointer;
        public DWORD ArtistTrackIdPointer;
        public DWORD ArtistTrackId2Pointer;
        public DWORD AlbumInfoPointer;
        public DWORD AlbumTitlePointer;
        public DWORD AlbumTrackIdPointer;
        public DWORD AlbumTrackId2Pointer;
        public DWORD AlbumTrackId3Pointer;
        public DWORD PlaylistInfoPointer;
        public DWORD PlaylistTitlePointer;
        public DWORD PlaylistTrackIdPointer;
        public DWORD AlbumArtInfoPointer;
        public DWORD AlbumArtPathPointer;
        public DWORD AlbumVolumePointer;
        public DWORD TrackInfoPointer2;
        public DWORD ExtendBrowsToc;
        public DWORD VoiceIndexTocPointer;
        public DWORD PlaylistInfoPointer2;
        public DWORD CrossfadePathPointer;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public BYTE[] Reserved;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct ALBUM_VOLUME
    {
        public WORD VolumeAverage;
        public WORD VolumePeak;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct ALBUMART_INFO
    {
        public WORD DotX;
        public WORD DotY;
        public DAPSTR FilePath;
        public DWORD FileSize;
        public DWORD DataOffset;
    }

    /// <summary>
    /// One group of a browse level: its name ID and the run of child groups (or track rows) it
    /// covers in the next level.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CATEGORY_INDEX_SORT_TABLE
    {
        public WORD ID;
        public WORD ChildIndex;
        public WORD ChildCount;
    }

    /// <summary>
    /// Where one table of the extended browse data lies. A class, so the units handed out by
    /// EXTEND_BROWS_TOC.ML are the ones that get written.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class EXTEND_BROWS_TOC_UNIT
    {
        public DWORD Pointer;
        public WORD Size;
        public WORD Count;
    }

    /// <summary>
    /// Extended browse table of contents (292 bytes). Each table entry is pointer, record size and
    /// record count; the MusicLink units follow the four sorts, the extensible playlist directory
    /// comes last.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class EXTEND_BROWS_TOC
    {
        public WORD OwnSize;
        public WORD Padding;

        public DWORD Sort1GenreIdTable_Pointer;
        public WORD Sort1GenreIdTable_Size;
        public WORD Sort1GenreIdTable_Count;
        public DWORD Sort1ArtistIdTable_Pointer;
        public WORD Sort1ArtistIdTable_Size;
        public WORD Sort1ArtistIdTable_Count;
        public DWORD Sort1AlbumIdTable_Pointer;
        public WORD Sort1AlbumIdTable_Size;
        public WORD Sort1AlbumIdTable_Count;
        public DWORD Sort1TrackIdTable_Pointer;
        public WORD Sort1TrackIdTable_Size;
        public WORD Sort1TrackIdTable_Count;

        public DWORD Sort2GenreIdTable_Pointer;
        public WORD Sort2GenreIdTable_Size;
        public WORD Sort2GenreIdTable_Count;
        public DWORD Sort2AlbumIdTable_Pointer;
        public WORD Sort2AlbumIdTable_Size;
        public WORD Sort2AlbumIdTable_Count;
        public DWORD Sort2TrackIdTable_Pointer;
        public WORD Sort2TrackIdTable_Size;
        public WORD Sort2TrackIdTable_Count;

        public DWORD Sort3ArtistIdTable_Pointer;
        public WORD Sort3ArtistIdTable_Size;
        public WORD Sort3ArtistIdTable_Count;
        public DWORD Sort3AlbumIdTable_Pointer;
        public WORD Sort3AlbumIdTable_Size;
        public WORD Sort3AlbumIdTable_Count;
        public DWORD Sort3TrackIdTable_Pointer;
        public WORD Sort3TrackIdTable_Size;
        public WORD Sort3TrackIdTable_Count;

        public DWORD Sort4GenreIdTable_Pointer;
        public WORD Sort4GenreIdTable_Size;
        public WORD Sort4GenreIdTable_Count;
        public DWORD Sort4ArtistIdTable_Pointer;
        public WORD Sort4ArtistIdTable_Size;
        public WORD Sort4ArtistIdTable_Count;
        public DWORD Sort4TrackIdTable_Pointer;
        public WORD Sort4TrackIdTable_Size;
        public WORD Sort4TrackIdTable_Count;

        // MusicLink: category level(s) then the track list, in the order of DapBuilder.brwsExTracksML.
        private EXTEND_BROWS_TOC_UNIT MLGenre1_Genre = new EXTEND_BROWS_TOC_UNIT(), MLGenre1_MoodL = new EXTEND_BROWS_TOC_UNIT(), MLGenre1_Track = new EXTEND_BROWS_TOC_UNIT();
        private EXTEND_BROWS_TOC_UNIT MLGenre2_Genre = new EXTEND_BROWS_TOC_UNIT(), MLGenre2_MoodS = new EXTEND_BROWS_TOC_UNIT(), MLGenre2_Track = new EXTEND_BROWS_TOC_UNIT();
        private EXTEND_BROWS_TOC_UNIT MLArtist1_Artist = new EXTEND_BROWS_TOC_UNIT(), MLArtist1_MoodL = new EXTEND_BROWS_TOC_UNIT(), MLArtist1_Track = new EXTEND_BROWS_TOC_UNIT();
        private EXTEND_BROWS_TOC_UNIT MLArtist2_Artist = new EXTEND_BROWS_TOC_UNIT(), MLArtist2_MoodS = new EXTEND_BROWS_TOC_UNIT(), MLArtist2_Track = new EXTEND_BROWS_TOC_UNIT();
        private EXTEND_BROWS_TOC_UNIT MLAlbum1_Album = new EXTEND_BROWS_TOC_UNIT(), MLAlbum1_MoodL = new EXTEND_BROWS_TOC_UNIT(), MLAlbum1_Track = new EXTEND_BROWS_TOC_UNIT();
        private EXTEND_BROWS_TOC_UNIT MLAlbum2_Album = new EXTEND_BROWS_TOC_UNIT(), MLAlbum2_MoodS = new EXTEND_BROWS_TOC_UNIT(), MLAlbum2_Track = new EXTEND_BROWS_TOC_UNIT();
        private EXTEND_BROWS_TOC_UNIT MLAll1_MoodL = new EXTEND_BROWS_TOC_UNIT(), MLAll1_Track = new EXTEND_BROWS_TOC_UNIT();
        private EXTEND_BROWS_TOC_UNIT MLAll2_MoodS = new EXTEND_BROWS_TOC_UNIT(), MLAll2_Track = new EXTEND_BROWS_TOC_UNIT();

        public DWORD ExtensiblePlaylist_Pointer;
        public WORD ExtensiblePlaylist_Size;
        public WORD ExtensiblePlaylist_Count;

        /// <summary>
        /// The MusicLink units by sort; in each row every unit but the last is a category table,
        /// the last is the track list.
        /// </summary>
        public EXTEND_BROWS_TOC_UNIT[][] ML
        {
            get
            {
                return new EXTEND_BROWS_TOC_UNIT[][]
                {
                    new EXTEND_BROWS_TOC_UNIT[] { MLGenre1_Genre, MLGenre1_MoodL, MLGenre1_Track },
                    new EXTEND_BROWS_TOC_UNIT[] { MLGenre2_Genre, MLGenre2_MoodS, MLGenre2_Track },
                    new EXTEND_BROWS_TOC_UNIT[] { MLArtist1_Artist, MLArtist1_MoodL, MLArtist1_Track },
                    new EXTEND_BROWS_TOC_UNIT[] { MLArtist2_Artist, MLArtist2_MoodS, MLArtist2_Track },
                    new EXTEND_BROWS_TOC_UNIT[] { MLAlbum1_Album, MLAlbum1_MoodL, MLAlbum1_Track },
                    new EXTEND_BROWS_TOC_UNIT[] { MLAlbum2_Album, MLAlbum2_MoodS, MLAlbum2_Track },
                    new EXTEND_BROWS_TOC_UNIT[] { MLAll1_MoodL, MLAll1_Track },
                    new EXTEND_BROWS_TOC_UNIT[] { MLAll2_MoodS, MLAll2_Track },
                };
            }
        }
    }
}
