using System;
using System.Collections.Generic;
using Zalnodor.Utility;
using WORD = Zalnodor.Utility.WinDef.WORD;
using DWORD = Zalnodor.Utility.WinDef.DWORD;

namespace Zalnodor.Music.Database.DAP.DapBuilder
{
   #region Track Infomation Table
   // DAP Track Infomation 構造体
   // Ver0.10
   public struct TRACK_INFO
   {
      /// <summary>
      /// Index fields are WORDs, so each of these tables holds at most 65535 entries.
      /// </summary>
      public WORD GenreID;        //!< Genre Index
      public WORD ArtistID;       //!< Artist Index
      public WORD AlbumID;        //!< Album Index
      public WORD AlbumArtID;     //!< not use for implementation
      public DWORD ChorusStartTime;//!< Chorus Start time
      public DWORD ImpressX;      //!< not use for implementation
      public DWORD ImpressY;      //!< not use for implementation
      public DAPSTR Name;         //!< Track name
      public DAPSTR ShortFolder;  //!< 8+3のフォルダ名
      public DAPSTR ShortFile;    //!< 8+3のファイル名
      public DAPSTR LongFolder;   //!< ロングフォルダ名
      public DAPSTR LongFile;     //!< ロングファイル名
      public WORD VolumeAverage;  //!< AverageLoudness
      public WORD VolumePeak;     //!< MaxTrackGain
   };

   // DAP Track Infomation2 構造体 (ゴースト情報 第2弾)
   public struct TRACK_INFO2
   {
      /// <summary>
      /// Kept apart from TRACK_INFO so the main record layout stays unchanged when this value is
      /// added.
      /// </summary>
      public DWORD ChorusPlayTime; //!< ChorusTableに記録する再生時間
   };
   #endregion

   #region Playlist Infomation Table
   // DAP Playlist Infomation 構造体
   // Ver0.10
   public struct NAME_INFO
   {
      public DAPSTR Name;       //!< プレイリスト名
      public WORD SlideShow;    //!< Playlist Slideshow
      /// <summary>
      /// WORD-sized, so one playlist record can describe at most 65535 tracks.
      /// </summary>
      public WORD TrackCount;   //!< 保存されているトラックの数
      /// <summary>
      /// Offset is counted from the table base, not from the start of the file, so relocating the
      /// base means recomputing every TrackOffset.
      /// </summary>
      public DWORD TrackOffset; //!< Trackの保存場所　ベースから数えたオフセット
   };

   // DAP Playlist Infomation2 構造体 (ゴースト情報 第2弾)
   public struct PLAYLIST_INFO2
   {
      public WORD CrossfadeFilePathLength;   //!< 文字数
      public WORD CrossfadeFilePathCodeSize; //!< 文字コードのバイト数
      /// <summary>
      /// Like TrackOffset, this is counted from the table base; length and code size above are
      /// needed together to know how many bytes to read there.
      /// </summary>
      public DWORD CrosfadeFilePathOffset;   //!< 文字列の記録開始位置　ベースから数えたオフセット
      public DWORD CrossfadeStartTimeOffSet; //!< CrossfadeStartTime
      public DWORD CrossfadeTotalTime;       //!< CrossfadeTotalTime
   }
   #endregion

   #region Ml Reverse Index Table
   //! ML ReverseIndex Table
   public struct ML_REVERSE_INDEX_TABLE
   {
      /// <summary>
      /// Field order here is the on-device order of the reverse index; the *1 groups pair with
      /// MoodL and the *2 groups with MoodS, so swapping them mixes the two mood keys.
      /// </summary>
      public WORD Genre1_Genre, Genre1_MoodL, Genre1_Track;
      public WORD Genre2_Genre, Genre2_MoodS, Genre2_Track;
      public WORD Artist1_Artist, Artist1_MoodL, Artist1_Track;
      public WORD Artist2_Artist, Artist2_MoodS, Artist2_Track;
      public WORD Album1_Album, Album1_MoodL, Album1_Track;
      public WORD Album2_Album, Album2_MoodS, Album2_Track;
      public WORD All1_MoodL, All1_Track;
      public WORD All2_MoodS, All2_Track;
   };
   #endregion

   #region DAP Built Interfaces

   public interface IDapTrack
   {
      /// <summary>
      /// Tracks are referenced by this ID from playlists and from the track dictionary passed to
      /// WriteToStream.
      /// </summary>
      ITrackID TrackID { get; }

      /// <summary>
      /// 曲名
      /// </summary>
      string TrackName { get; }

      /// <summary>
      /// ジャンル名
      /// </summary>
      string GenreName { get; }

      /// <summary>
      /// アーティスト名
      /// </summary>
      string ArtistName { get; }

      /// <summary>
      /// アルバム名
      /// </summary>
      string AlbumName { get; }

      /// <summary>
      /// アルバムの中のトラック番号
      /// </summary>
      int AlbumTrack { get; }

      /// <summary>
      /// ロングフォルダ名
      /// </summary>
      string FolderName { get; }

      /// <summary>
      /// ロングファイル名
      /// </summary>
      string FileName { get; }

      /// <summary>
      /// 8＋3フォルダ名
      /// </summary>
      string ShortFolderName { get; }

      /// <summary>
      /// 8+3ファイル名
      /// </summary>
      string ShortFileName { get; }
   }

   public interface IDapPictInfo
   {
      string PictFileName { get; }
      int PictFileSize { get; }
      int PictWidth { get; }
      int PictHeight { get; }
   }

   public interface IDapTrackSlideShow
   {
      IList<IDapPictInfo> AlbumSlideShow { get; }
   }

   public interface IDapImpressInfo
   {
      uint ImpressX { get; }
      uint ImpressY { get; }
   }

   /// <summary>
   /// Ghost用の再構築用Interfaceです
   /// </summary>
   public interface IDapSabiInfo
   {
      /// <summary>
      /// Position and time feed the chorus fields when the table is rebuilt.
      /// </summary>
      uint SabiPosition { get; }
      uint SabiTime { get; }
   }

   public interface IDapVolumeInfo
   {
      int VolumePeak { get; }
      int VolumeAverage { get; }
   }

   public interface IDapPlaylist
   {
      string Name { get; }

      IList<ITrackID> Tracks { get; }
   }

   public interface IDapPlaylistSlideShow
   {
      IList<IDapPictInfo> SlideShow { get; }
   }

   /// <summary>
   /// FixStringIndex must run before WriteToStream so every string already has its index in the
   /// shared table; WriteToStream returns the bytes written, which should match RecordSize.
   /// </summary>
   public interface IDapExtensiblePlaylistTrack
   {
      uint RecordSize { get; }
      void FixStringIndex(DapExtensiblePlaylistStringTable dict);
      /// <summary>
      /// dictTrack maps each track ID to its 16-bit position, so a playlist can only refer to
      /// tracks that have an entry there.
      /// </summary>
      uint WriteToStream(System.IO.Stream outputStream, IDictionary<ITrackID, ushort> dictTrack, DapExtensiblePlaylistStringTable dict);
   }

   /// <summary>
   /// The high byte groups the kinds: 0x00 for list kinds, 0x01 for video, 0x02 for slideshow.
   /// </summary>
   public enum DapExtensiblePlaylistType : ushort
   {
      DALVITRO13 = 0x0001,
      DALVITRO4 = 0x0002,
      DALVITRO4To13 = 0x0003,
      MLReverseIndex = 0x0004,
      Video = 0x0101,
      SlideShow = 0x0201,
   }
   #endregion //DAP Built Interfaces
}
