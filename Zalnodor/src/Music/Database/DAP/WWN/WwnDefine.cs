/*
 * Declares plain data layouts with no behavior: a table-of-contents record whose uint fields are
 * named after each section, and one record shape per section, built mostly from STRING and STRLIST
 * fields with a few integer fields. These structs get sequential layout by default, so reordering
 * or inserting fields changes every later field's position.
 */
namespace Zalnodor.Music.Database.DAP.WWN
{
   #region TOC
   public struct DBToc
   {
      public uint OwnSize;
      public uint SolbetorTrack;
      public uint SolbetorPlaylist;
      public uint SolbetorPlaylistTrack;
      public uint StringTable;
      public uint StringList;
      public uint LassoTrack;
      public uint LassoAlbum;
      public uint LassoAlbumTracks;
      public uint LassoCredits;
      public uint LassoArtist;
      public uint LassoGenre;
      public uint LassoDesc;
      public uint LassoToc;
      public uint LassoTrackIndices;
   }

   /// <summary>
   /// Repeats every DBToc field in the same order and type and appends TargetInfo last, so the
   /// first fifteen fields sit at the same positions in both layouts and code reading only those
   /// treats either alike.
   /// </summary>
   public struct DBToc_1_1
   {
      public uint OwnSize;
      public uint SolbetorTrack;
      public uint SolbetorPlaylist;
      public uint SolbetorPlaylistTrack;
      public uint StringTable;
      public uint StringList;
      public uint LassoTrack;
      public uint LassoAlbum;
      public uint LassoAlbumTracks;
      public uint LassoCredits;
      public uint LassoArtist;
      public uint LassoGenre;
      public uint LassoDesc;
      public uint LassoToc;
      public uint LassoTrackIndices;
      public uint TargetInfo;
   }
   #endregion

   #region Solbetor
   public struct SOLBETORPlaylist
   {
      public STRING SolbetorPlaylistName;
      /// <summary>
      /// The playlist holds its track list inline as a SOLBETOR_PLAYLIST_TRACKS value right after
      /// its name.
      /// </summary>
      public SOLBETOR_PLAYLIST_TRACKS SolbetorTrackList;
   }

   public struct SOLBETORTrack
   {
      public STRING SolbetorTrackName;
      public STRING SolbetorSongFolderPath;
      public STRING SolbetorSongFileName;
      public STRING SolbetorSongID;
      public STRING SolbetorAlbumName;
      public STRING SolbetorArtistName;
      public STRING SolbetorGenreName;
      public STRING SolbetorPictID;
      public STRING SolbetorPictFolderPath;
      public STRING SolbetorArtFileName;
      public STRING LassoTrackID;
      public STRING LassoAlbumID;
      public STRING LassoArtistID;
      public STRING LassoGenreID;
      /// <summary>
      /// SolbetorTrackNo is the only numeric field in this record; every other field, including the
      /// year and the Lasso ID fields, is a STRING.
      /// </summary>
      public uint SolbetorTrackNo;
      public STRING SolbetorYear;
      public STRING SolbetorComposerName;
   }
   #endregion

   #region Lasso
   /// <summary>
   /// Besides its single STRING values the album carries STRLIST fields for Styles, Tones and
   /// Themas, the same three lists that LassoArtist holds.
   /// </summary>
   public struct LassoAlbum
   {
      public STRING Id;
      public int nMediaNum;
      public int nMediaCount;
      public STRING Title;
      public STRING TitleYomi;
      public STRING Performer;
      public STRING Composer;
      public STRING Genre;
      public ALBUM_TRACKS Tracks;
      public int nConfidence;
      public STRING Language;
      public STRING ImageUrl;
      public STRING Upc;
      public STRING RelYear;
      public int nPickFlag;
      public STRING KeyTitle;
      public ALBUM_CREDITS Credits;
      public TRACK_INDICES FirstTrackByMedia;
      public STRLIST Styles;
      public STRLIST Tones;
      public STRLIST Themas;
   }

   public struct LassoArtist
   {
      public STRING Id;
      public STRING Name;
      public STRING NameYomi;
      public STRING KeyName;
      public STRING Genre;
      public STRLIST Styles;
      public STRLIST Tones;
      public STRLIST Themas;
      public STRLIST SimilarArtists;
      public STRLIST Influences;
      public STRLIST Followers;
   }

   public struct LassoCreadit
   {
      public STRING Artist;
      public STRING Description;
   }

   public struct LassoDesc
   {
      public STRING Id;
      public STRING Name;
      public STRING MetaId;
      public STRING MetaName;
   }

   public struct LassoGenre
   {
      public STRING Id;
      public STRING Name;
   }

   public struct LassoToc
   {
      public STRING ID;
      public STRING AlbumID;
      public ushort MediaNum;
      /// <summary>
      /// Padding follows MediaNum so the two ushort fields together fill four bytes before the next
      /// STRING field.
      /// </summary>
      public ushort Padding;
      public STRING SolbetorPictFolderPath;
      public STRING SolbetorArtFileName;
   }

   public struct LassoTrack
   {
      public STRING Id;
      public STRING Title;
      public STRING TitleYomi;
      public STRING Performer;
      public STRING Composer;
      public STRING Genre;
      public int nTime;
      public STRING Language;
      public int nConfidence;
      public int nMediaNum;
      public int nTrackNum;
      public int nPickFlag;
      public STRING KeyTitle;
      public STRING Work;
      public STRING Part;
      public STRING Conductor;
      public STRING PerfDate;
      public STRING CompDate;
   }
   #endregion
}
