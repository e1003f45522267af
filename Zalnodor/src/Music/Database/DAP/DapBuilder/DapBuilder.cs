/*
 * Turns lists of tracks and playlists into the in-memory records of a device music database:
 * string tables, sorted track index lists, per-name summary records, browse category tables,
 * album-art records, extensible playlist blocks, a header and a table of byte offsets. Build runs
 * every step in a fixed order, because each step reads public fields written by earlier ones. The
 * string tables supply the numeric IDs, and sortedTracks fixes the WORD track indices that every
 * sorted list holds. The header and offset table are filled last, from the final counts and sizes.
 * Private key helpers turn a track or a track index into string-table indices, and
 * _indexComparison chains those keys into sort orders.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Zalnodor.Music.Database.DAP;
using Zalnodor.Utility;
using System.Runtime.InteropServices;
using System.Reflection;
using WORD = Zalnodor.Utility.WinDef.WORD;
using DWORD = Zalnodor.Utility.WinDef.DWORD;
using BYTE = Zalnodor.Utility.WinDef.BYTE;

namespace Zalnodor.Music.Database.DAP.DapBuilder
{
    /// <summary>
    /// Holds every build result in public fields. ExPlaylists is created once and only appended to,
    /// so a second Build on the same instance keeps the blocks from the first call.
    /// </summary>
    public class DapBuilder
    {
        /// <summary>
        /// Default placeholder set built from resource strings; UnknownName_Video below is the
        /// other ready-made set that can be assigned to UnknownName.
        /// </summary>
        public static readonly DapBuilder.UnknownNameObject UnknownName_Song = new DapBuilder.UnknownNameObject(Properties.Resources.String_UnknownGenre, Properties.Resources.String_UnknownArtist, Properties.Resources.String_UnknownAlbum);
        public static readonly DapBuilder.UnknownNameObject UnknownName_Video = new DapBuilder.UnknownNameObject(Properties.Resources.String_Video_UnknownCategory, Properties.Resources.String_Video_UnknownArtist, Properties.Resources.String_Video_UnknownAlbum);
        /// <summary>
        /// Passed as the second Commit argument for the title, genre, artist, album and playlist
        /// name tables; the path and file-name tables are committed without it.
        /// </summary>
        private const int C_NAME_MAX_STRLEN = 127;

        /// <summary>
        /// Plain holder for the three placeholder category names that BuildStringTables hands to
        /// the genre, artist and album builders.
        /// </summary>
        public class UnknownNameObject
        {
            public readonly string Genre;
            public readonly string Artist;
            public readonly string Album;

            public UnknownNameObject(string genre, string artist, string album)
            {
                this.Genre = genre;
                this.Artist = artist;
                this.Album = album;
            }
        }

        /// <summary>
        /// Read only by BuildStringTables, so a different set must be assigned before Build is
        /// called to have any effect.
        /// </summary>
        public  DapBuilder.UnknownNameObject UnknownName = DapBuilder.UnknownName_Song;

        /// <summary>
        /// Filled by BuildStringTables. GetIndex on these tables yields the numeric IDs used as
        /// sort keys and record IDs, and their Size and Count values feed the header and offset
        /// table.
        /// </summary>
        public DapStringTable stblTitles;
        public DapStringTable stblGenres;
        public DapStringTable stblArtists;
        public DapStringTable stblAlbums;
        public DapStringTable stblPictFiles;
        public DapStringTable stblFolder;
        public DapStringTable stblShortFolder;
        public DapStringTable stblFileName;
        public DapStringTable stblShortFileName;
        public DapStringTable stblPlaylistNames;



        /// <summary>
        /// Tracks in album, track number, title order. A track's position here is the WORD track
        /// index stored in every sorted list, record and reverse index.
        /// </summary>
        public List<IDapTrack> sortedTracks;
        /// <summary>
        /// Maps each TrackID to its sortedTracks position. Dictionary.Add throws on a duplicate
        /// key, so Build fails if two tracks share a TrackID.
        /// </summary>
        public Dictionary<ITrackID, ushort> dictTrackToIndex;
        public List<IDapPlaylist> sortedPlaylists;

        /// <summary>
        /// Browse tables indexed as [browse list][key level][entry]. Each entry's ChildIndex and
        /// ChildCount point into the next level, or into the list's track positions at the deepest
        /// level.
        /// </summary>
        public IList<IList<IList<CATEGORY_INDEX_SORT_TABLE>>> brwsExInfo;
        /// <summary>
        /// The sorted track lists the browse tables were cut from, one per entry of brwsExInfo and
        /// in the same order.
        /// </summary>
        public IList<IList<WORD>> brwsExTracks;

        /// <summary>
        /// Music-link counterparts of the two fields above; they stay null unless Build ran with
        /// the MusicLink feature.
        /// </summary>
        public IList<IList<IList<CATEGORY_INDEX_SORT_TABLE>>> brwsExInfoML;
        public IList<IList<WORD>> brwsExTracksML;

        /// <summary>
        /// Extensible playlist blocks, whose data BuildTOCInfo lays out in this list's order after
        /// a table of 32-byte entries.
        /// </summary>
        public readonly List<DapExtensiblePlaylist> ExPlaylists = new List<DapExtensiblePlaylist>();
        
        /// <summary>
        /// One entry per track, indexed by sortedTracks position, holding that track's group
        /// numbers and list position in each music-link list; null without MusicLink.
        /// </summary>
        public ML_REVERSE_INDEX_TABLE[] mlReverseIndices;

        public DB_HEADER db_header;
        public DB_TOC db_toc;
        public EXTEND_BROWS_TOC extendBrowsToc = new EXTEND_BROWS_TOC();
        /// <summary>
        /// TRACK_INFO and TRACK_INFO2 are parallel arrays with one entry per sortedTracks position.
        /// </summary>
        public IList<TRACK_INFO> trackInfo;
        public IList<TRACK_INFO2> trackInfo2;
        public IList<NAME_INFO> genreInfo;
        public IList<NAME_INFO> artistInfo;
        public IList<NAME_INFO> albumInfo;
        public IList<ALBUM_VOLUME> albumVolume;
        public IList<NAME_INFO> playlistInfo;
        public IList<WORD> playlistAllTracks;
        public IList<ALBUMART_INFO> albumArtInfo;
        /// <summary>
        /// Each list holds every track index from 0 to n-1 exactly once, sorted by the key chain
        /// paired with it in BuildSortedTracks.
        /// </summary>
        public List<WORD> sortAlbum1;
        public List<WORD> sortAlbum2;
        public List<WORD> sortAlbum3;
        public List<WORD> sortGenre1;
        public List<WORD> sortGenre2;
        public List<WORD> sortArtist1;
        public List<WORD> sortArtist2;
        public List<WORD> sortTitle;
        public List<WORD> sortMLGenre1;
        public List<WORD> sortMLGenre2;
        public List<WORD> sortMLArtist1;
        public List<WORD> sortMLArtist2;
        public List<WORD> sortMLAlbum1;
        public List<WORD> sortMLAlbum2;
        public List<WORD> sortMLAll1;
        public List<WORD> sortMLAll2;

        /// <summary>
        /// Requires non-null track and playlist lists, and every TrackID a playlist refers to must
        /// belong to one of the tracks. The feature flags decide which optional sections get built.
        /// Blocks passed in exPlaylists are built and then kept in ExPlaylists.
        /// </summary>
        public void Build(
            DAPFeature feature,
            IList<IDapTrack> tracks,
            IList<IDapPlaylist> playlists,
            IList<DapExtensiblePlaylist> exPlaylists
            )
        {
            // String tables come first because every sort key below is a string-table index.
            BuildStringTables(feature, tracks, playlists);
            sortedTracks = new List<IDapTrack>(tracks);
            // Sorts by album index, then track number, then title index. sortAlbum1 uses the same
            // key chain, so both lists have the same key sequence, position by position.
            sortedTracks.Sort(_indexComparison<IDapTrack>(
                delegate(IDapTrack track) { return _albumIndex(track); },
                delegate(IDapTrack track) { return _trackNo(track); },
                delegate(IDapTrack track) { return _titleIndex(track); }
                ));

            dictTrackToIndex = new Dictionary<ITrackID, ushort>();
            // Positions are stored as ushort because every track reference in the database is a
            // WORD.
            for (ushort i = 0; i < sortedTracks.Count; ++i)
            {
                dictTrackToIndex.Add(sortedTracks[i].TrackID, i);
            }

            // Playlists are ordered by the index of their name in the playlist name table.
            sortedPlaylists = new List<IDapPlaylist>(playlists);
            sortedPlaylists.Sort(_indexComparison<IDapPlaylist>(
                delegate(IDapPlaylist playlist) { return _playlistIndex(playlist); }
                ));

            // The sorted lists must exist before the browse tables cut from them. Track info must
            // also come before album info, which reads each track's volume.
            BuildSortedTracks();
            BuildBrowsExtraInfo();
            // The music-link browse tables and mlReverseIndices are built only when this flag is
            // set. Otherwise those fields stay null, and BuildTOCInfo gives their sections a count
            // of 0.
            if ((feature & DAPFeature.MusicLink) != 0)
            {
                BuildBrowsExtraInfoML();
            }
            BuildTrackInfo();
            BuildGenreInfo();
            BuildArtistInfo();
            // These locals are the same list objects stored in the albumInfo and playlistInfo
            // fields, so the SlideShow numbers written back below land in the fields too.
            IList<NAME_INFO> albumInfo = BuildAlbumInfo();
            IList<NAME_INFO> playlistInfo = BuildPlaylistInfo();
            // Must run before the slide-show loop, which relies on the 65535 width written here to
            // mark a picture record that is not yet filled.
            BuildAlbumArtInfo();

            // Slide-show playlists are gathered only when both the Picture and SlidShow flags are
            // set.
            DapExtensiblePlaylist_SlideShow exPlaylist_SlideShow = null;
            if ((feature & DAPFeature.Picture) != 0 && (feature & DAPFeature.SlidShow) != 0)
            {
                exPlaylist_SlideShow = new DapExtensiblePlaylist_SlideShow();
                // The empty playlist takes slot 0. A SlideShow value of 0 in a NAME_INFO therefore
                // means none, and real slide shows are numbered from 1.
                exPlaylist_SlideShow.AddPlaylist(string.Empty, new DapExtensibleWordTrack[0]);
                for (int i = 1; i < albumInfo.Count; ++i)
                {
                    NAME_INFO nameInfo = albumInfo[i];
                    String name = stblAlbums.GetString(nameInfo.Name);
                    // TrackOffset is a byte offset into sortAlbum1; dividing by the size of one
                    // WORD gives a position. With a 2-byte WORD, offset 10 is position 5.
                    // sortedTracks follows the same key order, so the track at that position
                    // carries this album's name.
                    var album = sortedTracks[(int)(uint)nameInfo.TrackOffset / Marshal.SizeOf(typeof(WORD))] as IDapTrackSlideShow;
                    // If that track does not implement IDapTrackSlideShow, the album gets no slide
                    // show.
                    if (album != null)
                    {
                        // Each picture becomes a playlist entry holding its album-art record
                        // index.
                        var playlist = new List<DapExtensibleWordTrack>();
                        foreach (var slideShow in album.AlbumSlideShow)
                        {
                            // BuildStringTables already put the slide-show picture paths into
                            // stblPictFiles, so this lookup yields the album-art record index.
                            int idx = (WORD)stblPictFiles.GetIndex(slideShow.PictFileName);
                            playlist.Add(new DapExtensibleWordTrack((WORD)idx));
                            var data = albumArtInfo[idx];
                            // A width of 65535 marks a record that BuildAlbumArtInfo left
                            // unfilled. Only then are this picture's size and path copied in, so
                            // data from track art or from an earlier slide show is kept.
                            if ((ushort)data.DotX == 65535)
                            {
                                data.DotX = (WORD)slideShow.PictWidth;
                                data.DotY = (WORD)slideShow.PictHeight;
                                data.FilePath = stblPictFiles[idx];
                                data.FileSize = (DWORD)slideShow.PictFileSize;
                                // ALBUMART_INFO is a struct read out as a copy, so the changed
                                // value has to be stored back.
                                albumArtInfo[idx] = data;
                            }
                        }
                        // An album whose slide show yields no pictures keeps SlideShow 0 and adds
                        // no playlist.
                        if (0 < playlist.Count)
                        {
                            // The new playlist's number is the count before it is added, so the
                            // first album with pictures gets 1.
                            nameInfo.SlideShow = (WORD)exPlaylist_SlideShow.Playlists.Count;
                            // NAME_INFO is a struct, so the updated copy must be written back into
                            // the list.
                            albumInfo[i] = nameInfo;
                            exPlaylist_SlideShow.AddPlaylist(name, playlist);
                        }
                    }
                }
                // Position i matches in sortedPlaylists and playlistInfo, because
                // BuildPlaylistInfo added one record per sorted playlist in order.
                for (int i = 0; i < sortedPlaylists.Count; ++i)
                {
                    var playlist = sortedPlaylists[i] as IDapPlaylistSlideShow;
                    if (playlist != null)
                    {
                        NAME_INFO nameInfo = playlistInfo[i];
                        String name = stblPlaylistNames.GetString(nameInfo.Name);
                        var playlistSS = new List<DapExtensibleWordTrack>();
                        foreach (var slideShow in playlist.SlideShow)
                        {
                            int idx = (WORD)stblPictFiles.GetIndex(slideShow.PictFileName);
                            playlistSS.Add(new DapExtensibleWordTrack((WORD)idx));
                            var data = albumArtInfo[idx];
                            if ((ushort)data.DotX == 65535)
                            {
                                data.DotX = (WORD)slideShow.PictWidth;
                                data.DotY = (WORD)slideShow.PictHeight;
                                data.FilePath = stblPictFiles[idx];
                                data.FileSize = (DWORD)slideShow.PictFileSize;
                                albumArtInfo[idx] = data;
                            }
                        }
                        if (0 < playlistSS.Count)
                        {
                            nameInfo.SlideShow = (WORD)exPlaylist_SlideShow.Playlists.Count;
                            playlistInfo[i] = nameInfo;
                            exPlaylist_SlideShow.AddPlaylist(name, playlistSS);
                        }
                    }
                }
            }

            // Caller blocks are added first, then the slide-show block, then the music-link
            // reverse index block; the sort below decides the final order.
            if (exPlaylists != null)
            {
                foreach (var exPlaylist in exPlaylists)
                {
                    // Each caller block is built here, before BuildTOCInfo asks it for its data
                    // size.
                    exPlaylist.Build();
                    this.ExPlaylists.Add(exPlaylist);
                }
            }
            if (exPlaylist_SlideShow != null)
            {
                exPlaylist_SlideShow.Build();
                this.ExPlaylists.Add(exPlaylist_SlideShow);
            }

            // The reverse index becomes one playlist with one struct entry per track.
            if ((feature & DAPFeature.MusicLink) != 0 && mlReverseIndices != null)
            {
                var exPlaylistML = new DapExtensiblePlaylist_MLReverseIndices();
                var list = new List<DapExtensibleStructTrack<ML_REVERSE_INDEX_TABLE>>();
                // Entries go in sortedTracks order, so entry k belongs to track index k.
                foreach (var idx in mlReverseIndices)
                {
                    list.Add(new DapExtensibleStructTrack<ML_REVERSE_INDEX_TABLE>(idx));
                }
                exPlaylistML.AddPlaylist(string.Empty, list);
                exPlaylistML.Build();
                this.ExPlaylists.Add(exPlaylistML);
            }

            // Orders blocks by PlaylistType read as an unsigned value. List.Sort is not stable, so
            // blocks of the same type may end up in any order.
            this.ExPlaylists.Sort(
                delegate(DapExtensiblePlaylist a, DapExtensiblePlaylist b)
                {
                    return (int)(ushort)a.PlaylistType - (int)(ushort)b.PlaylistType;
                }
                );

            // The header and offset table come last, since they read the counts and sizes of
            // everything above, including each built block's data size.
            this.BuildHead(feature);
            this.BuildTOCInfo();
        }

        /// <summary>
        /// Feeds every track and playlist name into one builder per table, then commits each
        /// builder to a DapStringTable. Picture paths come from three sources. A track's own
        /// picture is added only with the Picture feature. Album slide-show pictures are added for
        /// tracks whose album name makes the album builder's Add return true. Playlist slide-show
        /// pictures are added regardless of feature flags.
        /// </summary>
        protected void BuildStringTables(DAPFeature feature, IList<IDapTrack> tracks, IList<IDapPlaylist> playlists)
        {
            DapStringTableBuilder bldTitles = new DapStringTableBuilder(false);
            DapStringTableBuilderForCategoryName bldGenres = new DapStringTableBuilderForCategoryName(false, UnknownName.Genre);
            DapStringTableBuilderForCategoryName bldArtists = new DapStringTableBuilderForCategoryName(false, UnknownName.Artist);
            DapStringTableBuilderForCategoryName bldAlbums = new DapStringTableBuilderForCategoryName(false, UnknownName.Album);
            DapStringTableBuilder bldPictFiles = new DapStringTableBuilder(true);
            DapStringTableBuilder bldFolder = new DapStringTableBuilder(true);
            DapStringTableBuilder bldShortFolder = new DapStringTableBuilder(true);
            DapStringTableBuilder bldFileName = new DapStringTableBuilder(true);
            DapStringTableBuilder bldShortFileName = new DapStringTableBuilder(true);

            foreach (var track in tracks)
            {
                bldTitles.Add(track.TrackName);
                bldGenres.Add(track.GenreName);
                bldArtists.Add(track.ArtistName);
                // The returned flag limits the slide-show pictures below to a track for which Add
                // reported true for this album name.
                bool isFirstAlbumName = bldAlbums.Add(track.AlbumName);
                bldFolder.Add(track.FolderName);
                bldShortFolder.Add(track.ShortFolderName);
                bldFileName.Add(track.FileName);
                bldShortFileName.Add(track.ShortFileName);
                if ((feature & DAPFeature.Picture) != 0)
                {
                    var track_PictInfo = track as IDapPictInfo;
                    if (track_PictInfo != null)
                    {
                        bldPictFiles.Add(track_PictInfo.PictFileName);
                    }
                }
                if (isFirstAlbumName)
                {
                    var track_SlideShow = track as IDapTrackSlideShow;
                    if (track_SlideShow != null)
                    {
                        foreach (var slideShow in track_SlideShow.AlbumSlideShow)
                        {
                            bldPictFiles.Add(slideShow.PictFileName);
                        }
                    }
                }
            }

            // Playlist names get their own builder; their slide-show pictures go into the same
            // picture table as the track pictures.
            DapStringTableBuilder bldPlaylistNames = new DapStringTableBuilder(false);
            foreach (var playlist in playlists)
            {
                bldPlaylistNames.Add(playlist.Name);
                var playlist_SlideShow = playlist as IDapPlaylistSlideShow;
                if (playlist_SlideShow != null)
                {
                    foreach (var slideShow in playlist_SlideShow.SlideShow)
                    {
                        bldPictFiles.Add(slideShow.PictFileName);
                    }
                }
            }

            // Name tables take the C_NAME_MAX_STRLEN argument and are committed as UTF-16
            // (Encoding.Unicode).
            this.stblTitles = bldTitles.Commit(Encoding.Unicode, C_NAME_MAX_STRLEN);
            this.stblGenres = bldGenres.Commit(Encoding.Unicode, C_NAME_MAX_STRLEN);
            this.stblArtists = bldArtists.Commit(Encoding.Unicode, C_NAME_MAX_STRLEN);
            this.stblAlbums = bldAlbums.Commit(Encoding.Unicode, C_NAME_MAX_STRLEN);

            // Path tables take no length argument. The short folder and short file names use
            // Encoding.Default, while the long ones use Encoding.Unicode.
            this.stblPictFiles = bldPictFiles.Commit(Encoding.Unicode);
            this.stblFolder = bldFolder.Commit(Encoding.Unicode);
            this.stblShortFolder = bldShortFolder.Commit(Encoding.Default);
            this.stblFileName = bldFileName.Commit(Encoding.Unicode);
            this.stblShortFileName = bldShortFileName.Commit(Encoding.Default);

            this.stblPlaylistNames = bldPlaylistNames.Commit(Encoding.Unicode, C_NAME_MAX_STRLEN);
        }

        /// <summary>
        /// Builds sixteen index lists, each holding 0 to n-1 sorted by its own key chain. sortAry
        /// and sortFuncAry are paired by position, so adding a list means adding to both arrays at
        /// the same place. The music-link lists are built whatever the feature flags say.
        /// </summary>
        protected void BuildSortedTracks()
        {
            this.sortAlbum1 = new List<WORD>();
            this.sortAlbum2 = new List<WORD>();
            this.sortAlbum3 = new List<WORD>();
            this.sortGenre1 = new List<WORD>();
            this.sortGenre2 = new List<WORD>();
            this.sortArtist1 = new List<WORD>();
            this.sortArtist2 = new List<WORD>();
            this.sortTitle = new List<WORD>();

            this.sortMLGenre1 = new List<WORD>();
            this.sortMLGenre2 = new List<WORD>();
            this.sortMLArtist1 = new List<WORD>();
            this.sortMLArtist2 = new List<WORD>();
            this.sortMLAlbum1 = new List<WORD>();
            this.sortMLAlbum2 = new List<WORD>();
            this.sortMLAll1 = new List<WORD>();
            this.sortMLAll2 = new List<WORD>();

            // The order here must match sortFuncAry below, entry for entry.
            IList<List<WORD>> sortAry = new List<WORD>[]
            {
                this.sortAlbum1,
                this.sortAlbum2,
                this.sortAlbum3,
                this.sortGenre1,
                this.sortGenre2,
                this.sortArtist1,
                this.sortArtist2,
                this.sortTitle,
                this.sortMLGenre1,
                this.sortMLGenre2,
                this.sortMLArtist1,
                this.sortMLArtist2,
                this.sortMLAlbum1,
                this.sortMLAlbum2,
                this.sortMLAll1,
                this.sortMLAll2,
            };


            // Key chains in sortAry order; the second entry, for example, sorts by album, genre,
            // track number, title. Tracks without impression data get mood key 65535, the largest
            // WORD value, so they sort at or after all others.
            IList<Comparison<WORD>> sortFuncAry = new Comparison<WORD>[]
            {
                _indexComparison<WORD>(delegate(WORD trackIndex) { return _albumIndex(trackIndex); },
                    delegate(WORD trackIndex) { return _trackNo(trackIndex); },
                    delegate(WORD trackIndex) { return _titleIndex(trackIndex); }
                    ),
                _indexComparison<WORD>(delegate(WORD trackIndex) { return _albumIndex(trackIndex); },
                    delegate(WORD trackIndex) { return _genreIndex(trackIndex); },
                    delegate(WORD trackIndex) { return _trackNo(trackIndex); },
                    delegate(WORD trackIndex) { return _titleIndex(trackIndex); }
                    ),
                _indexComparison<WORD>(delegate(WORD trackIndex) { return _albumIndex(trackIndex); },
                    delegate(WORD trackIndex) { return _artistIndex(trackIndex); },
                    delegate(WORD trackIndex) { return _trackNo(trackIndex); },
                    delegate(WORD trackIndex) { return _titleIndex(trackIndex); }
                    ),
                _indexComparison<WORD>(delegate(WORD trackIndex) { return _genreIndex(trackIndex); },
                    delegate(WORD trackIndex) { return _albumIndex(trackIndex); },
                    delegate(WORD trackIndex) { return _trackNo(trackIndex); },
                    delegate(WORD trackIndex) { return _titleIndex(trackIndex); }
                    ),
                _indexComparison<WORD>(delegate(WORD trackIndex) { return _genreIndex(trackIndex); },
                    delegate(WORD trackIndex) { return _artistIndex(trackIndex); },
                    delegate(WORD trackIndex) { return _albumIndex(trackIndex); },
                    delegate(WORD trackIndex) { return _trackNo(trackIndex); },
                    delegate(WORD trackIndex) { return _titleIndex(trackIndex); }
                    ),
                _indexComparison<WORD>(delegate(WORD trackIndex) { return _artistIndex(trackIndex); },
                    delegate(WORD trackIndex) { return _albumIndex(trackIndex); },
                    delegate(WORD trackIndex) { return _trackNo(trackIndex); },
                    delegate(WORD trackIndex) { return _titleIndex(trackIndex); }
                    ),
                _indexComparison<WORD>(delegate(WORD trackIndex) { return _artistIndex(trackIndex); },
                    delegate(WORD trackIndex) { return _genreIndex(trackIndex); },
                    delegate(WORD trackIndex) { return _albumIndex(trackIndex); },
                    delegate(WORD trackIndex) { return _trackNo(trackIndex); },
                    delegate(WORD trackIndex) { return _titleIndex(trackIndex); }
                    ),
                _indexComparison<WORD>(delegate(WORD trackIndex) { return _titleIndex(trackIndex); }
                    ),
                _indexComparison<WORD>(delegate(WORD trackIndex) { return _genreIndex(trackIndex); },
                    delegate(WORD trackIndex) { return _moodLSortOrder(trackIndex); },
                    delegate(WORD trackIndex) { return _albumIndex(trackIndex); },
                    delegate(WORD trackIndex) { return _trackNo(trackIndex); },
                    delegate(WORD trackIndex) { return _titleIndex(trackIndex); }
                    ),
                _indexComparison<WORD>(delegate(WORD trackIndex) { return _genreIndex(trackIndex); },
                    delegate(WORD trackIndex) { return _moodSSortOrder(trackIndex); },
                    delegate(WORD trackIndex) { return _albumIndex(trackIndex); },
                    delegate(WORD trackIndex) { return _trackNo(trackIndex); },
                    delegate(WORD trackIndex) { return _titleIndex(trackIndex); }
                    ),
                _indexComparison<WORD>(delegate(WORD trackIndex) { return _artistIndex(trackIndex); },
                    delegate(WORD trackIndex) { return _moodLSortOrder(trackIndex); },
                    delegate(WORD trackIndex) { return _albumIndex(trackIndex); },
                    delegate(WORD trackIndex) { return _trackNo(trackIndex); },
                    delegate(WORD trackIndex) { return _titleIndex(trackIndex); }
                    ),
                _indexComparison<WORD>(delegate(WORD trackIndex) { return _artistIndex(trackIndex); },
                    delegate(WORD trackIndex) { return _moodSSortOrder(trackIndex); },
                    delegate(WORD trackIndex) { return _albumIndex(trackIndex); },
                    delegate(WORD trackIndex) { return _trackNo(trackIndex); },
                    delegate(WORD trackIndex) { return _titleIndex(trackIndex); }
                    ),
                _indexComparison<WORD>(delegate(WORD trackIndex) { return _albumIndex(trackIndex); },
                    delegate(WORD trackIndex) { return _moodLSortOrder(trackIndex); },
                    delegate(WORD trackIndex) { return _trackNo(trackIndex); },
                    delegate(WORD trackIndex) { return _titleIndex(trackIndex); }
                    ),
                _indexComparison<WORD>(delegate(WORD trackIndex) { return _albumIndex(trackIndex); },
                    delegate(WORD trackIndex) { return _moodSSortOrder(trackIndex); },
                    delegate(WORD trackIndex) { return _trackNo(trackIndex); },
                    delegate(WORD trackIndex) { return _titleIndex(trackIndex); }
                    ),
                _indexComparison<WORD>(delegate(WORD trackIndex) { return _moodLSortOrder(trackIndex); },
                    delegate(WORD trackIndex) { return _albumIndex(trackIndex); },
                    delegate(WORD trackIndex) { return _trackNo(trackIndex); },
                    delegate(WORD trackIndex) { return _titleIndex(trackIndex); }
                    ),
                _indexComparison<WORD>(delegate(WORD trackIndex) { return _moodSSortOrder(trackIndex); },
                    delegate(WORD trackIndex) { return _albumIndex(trackIndex); },
                    delegate(WORD trackIndex) { return _trackNo(trackIndex); },
                    delegate(WORD trackIndex) { return _titleIndex(trackIndex); }
                    ),
            };

            for (int i = 0; i < sortAry.Count; ++i)
            {
                List<WORD> sortedList = sortAry[i];
                Comparison<WORD> SortFunc = sortFuncAry[i];

                // Indices start out in sortedTracks order. List.Sort is not stable, so tracks with
                // equal values on the whole chain may end in any relative order.
                for (int w = 0; w < this.sortedTracks.Count; w++)
                {
                    sortedList.Add((WORD)w);
                }
                sortedList.Sort(SortFunc);
            }
        }

        /// <summary>
        /// Cuts four browse hierarchies from the sorted lists. Each list's sort order starts with
        /// the keys used, so tracks sharing a category sit together. sortGenre2 sorts by genre,
        /// artist, album; sortGenre1 by genre, album; sortArtist1 by artist, album.
        /// </summary>
        protected void BuildBrowsExtraInfo()
        {
            // Entry k here is the track list behind entry k of brwsExInfo, and BuildTOCInfo reads
            // brwsExInfo[k][level] by these positions.
            this.brwsExTracks = new List<WORD>[]
            {
                this.sortGenre2,
                this.sortGenre1,
                this.sortArtist1,
                this.sortGenre2,
            };
            //エクストラブラウズインデックス配列
            this.brwsExInfo = new IList<IList<CATEGORY_INDEX_SORT_TABLE>>[]
            {
                buildBrowsExInfo(brwsExTracks[0]
                ,delegate(WORD root) { return _genreIndex(root); }
                ,delegate(WORD root) { return _artistIndex(root); }
                ,delegate(WORD root) { return _albumIndex(root); }
                ),

                buildBrowsExInfo(brwsExTracks[1]
                ,delegate(WORD root) { return _genreIndex(root); }
                ,delegate(WORD root) { return _albumIndex(root); }
                ),

                buildBrowsExInfo(brwsExTracks[2]
                ,delegate(WORD root) { return _artistIndex(root); }
                ,delegate(WORD root) { return _albumIndex(root); }
                ),

                buildBrowsExInfo(brwsExTracks[3]
                ,delegate(WORD root) { return _genreIndex(root); }
                ,delegate(WORD root) { return _artistIndex(root); }
                ),
            };
        }

        /// <summary>
        /// Builds eight music-link browse hierarchies from the ML sorted lists. Through the
        /// callback it also builds a per-track reverse index that records where each track sits in
        /// each of those lists. Lists 6 and 7 have a single mood key, so their reverse fields hold
        /// only a mood group and a position.
        /// </summary>
        protected void BuildBrowsExtraInfoML()
        {
            this.brwsExTracksML = new List<WORD>[]
            {
                this.sortMLGenre1,
                this.sortMLGenre2,
                this.sortMLArtist1,
                this.sortMLArtist2,
                this.sortMLAlbum1,
                this.sortMLAlbum2,
                this.sortMLAll1,
                this.sortMLAll2
            };

            // Sized by track count and indexed by sortedTracks position, so every track gets
            // exactly one reverse entry.
            this.mlReverseIndices = new ML_REVERSE_INDEX_TABLE[sortedTracks.Count];

            // Called by buildBrowsExInfo with its group table. Row i is the i-th track of list id,
            // each column up to the last is its group at a key level, and the last column is i
            // itself. For list 0, row 4 holding 1, 2, 4 stores genre group 1, mood group 2 and
            // position 4 for the track at sortMLGenre1[4].
            SubDelegate<int, int[,]> receiveReverseIndex = delegate(int id, int[,] index)
            {
                for (int i = 0; i < index.GetLength(0); ++i)
                {
                    // Turns the row's list position into the track's sortedTracks index, which
                    // selects the reverse entry.
                    WORD tIdx = this.brwsExTracksML[id][i];
                    switch (id)
                    {
                        case 0:
                            {
                                this.mlReverseIndices[(WORD)tIdx].Genre1_Genre = (WORD)index[i, 0];
                                this.mlReverseIndices[(WORD)tIdx].Genre1_MoodL = (WORD)index[i, 1];
                                this.mlReverseIndices[(WORD)tIdx].Genre1_Track = (WORD)index[i, 2];
                                break;
                            }
                        case 1:
                            {
                                this.mlReverseIndices[(WORD)tIdx].Genre2_Genre = (WORD)index[i, 0];
                                this.mlReverseIndices[(WORD)tIdx].Genre2_MoodS = (WORD)index[i, 1];
                                this.mlReverseIndices[(WORD)tIdx].Genre2_Track = (WORD)index[i, 2];
                                break;
                            }
                        case 2:
                            {
                                this.mlReverseIndices[(WORD)tIdx].Artist1_Artist = (WORD)index[i, 0];
                                this.mlReverseIndices[(WORD)tIdx].Artist1_MoodL = (WORD)index[i, 1];
                                this.mlReverseIndices[(WORD)tIdx].Artist1_Track = (WORD)index[i, 2];
                                break;
                            }
                        case 3:
                            {
                                this.mlReverseIndices[(WORD)tIdx].Artist2_Artist = (WORD)index[i, 0];
                                this.mlReverseIndices[(WORD)tIdx].Artist2_MoodS = (WORD)index[i, 1];
                                this.mlReverseIndices[(WORD)tIdx].Artist2_Track = (WORD)index[i, 2];
                                break;
                            }
                        case 4:
                            {
                                this.mlReverseIndices[(WORD)tIdx].Album1_Album = (WORD)index[i, 0];
                                this.mlReverseIndices[(WORD)tIdx].Album1_MoodL = (WORD)index[i, 1];
                                this.mlReverseIndices[(WORD)tIdx].Album1_Track = (WORD)index[i, 2];
                                break;
                            }
                        case 5:
                            {
                                this.mlReverseIndices[(WORD)tIdx].Album2_Album = (WORD)index[i, 0];
                                this.mlReverseIndices[(WORD)tIdx].Album2_MoodS = (WORD)index[i, 1];
                                this.mlReverseIndices[(WORD)tIdx].Album2_Track = (WORD)index[i, 2];
                                break;
                            }
                        // Lists 6 and 7 were cut with one key, so column 1 is already the track
                        // position.
                        case 6:
                            {
                                this.mlReverseIndices[(WORD)tIdx].All1_MoodL = (WORD)index[i, 0];
                                this.mlReverseIndices[(WORD)tIdx].All1_Track = (WORD)index[i, 1];
                                break;
                            }
                        case 7:
                            {
                                this.mlReverseIndices[(WORD)tIdx].All2_MoodS = (WORD)index[i, 0];
                                this.mlReverseIndices[(WORD)tIdx].All2_Track = (WORD)index[i, 1];
                                break;
                            }
                    }
                }
            };

            //エクストラブラウズインデックス配列
            this.brwsExInfoML = new IList<IList<CATEGORY_INDEX_SORT_TABLE>>[]
            {
                buildBrowsExInfo<int>(0, receiveReverseIndex
                ,brwsExTracksML[0]
                ,delegate(WORD root) { return _genreIndex(root); }
                ,delegate(WORD root) { return _moodLSortOrder(root); }
                ),

                buildBrowsExInfo<int>(1, receiveReverseIndex, brwsExTracksML[1]
                        , delegate(WORD root) { return _genreIndex(root); }
                        , delegate(WORD root) { return _moodSSortOrder(root); }
                ),

                buildBrowsExInfo<int>(2, receiveReverseIndex, brwsExTracksML[2]
                        , delegate(WORD root) { return _artistIndex(root); }
                        , delegate(WORD root) { return _moodLSortOrder(root); }
                ),
                buildBrowsExInfo<int>(3, receiveReverseIndex, brwsExTracksML[3]
                        , delegate(WORD root) { return _artistIndex(root); }
                        , delegate(WORD root) { return _moodSSortOrder(root); }
                ),

                buildBrowsExInfo<int>(4, receiveReverseIndex, brwsExTracksML[4]
                        , delegate(WORD root) { return _albumIndex(root); }
                        , delegate(WORD root) { return _moodLSortOrder(root); }
                ),

                buildBrowsExInfo<int>(5, receiveReverseIndex, brwsExTracksML[5]
                        , delegate(WORD root) { return _albumIndex(root); }
                        , delegate(WORD root) { return _moodSSortOrder(root); }
                ),

                buildBrowsExInfo<int>(6, receiveReverseIndex, brwsExTracksML[6]
                        , delegate(WORD root) { return _moodLSortOrder(root); }
                ),

                buildBrowsExInfo<int>(7, receiveReverseIndex, brwsExTracksML[7]
                        , delegate(WORD root) { return _moodSSortOrder(root); }
                ),
            };
        }

        /// <summary>
        /// Fills one TRACK_INFO and one TRACK_INFO2 per sortedTracks position. Optional data comes
        /// from extra interfaces the track may implement. When data is absent, fixed values are
        /// written: album art 0, chorus start 0xFFFFFFFF, chorus length 0, impression values
        /// 0x80000000 and volumes 0.
        /// </summary>
        protected void BuildTrackInfo()
        {
            TRACK_INFO[] trackInfo = new TRACK_INFO[sortedTracks.Count];
            TRACK_INFO2[] trackInfo2 = new TRACK_INFO2[sortedTracks.Count];
            this.trackInfo = trackInfo;
            this.trackInfo2 = trackInfo2;

            for (int i = 0; i < sortedTracks.Count; ++i)
            {
                WORD index = (WORD)i;
                IDapTrack track = sortedTracks[i];
                trackInfo[i].GenreID = _genreIndex(index);
                trackInfo[i].ArtistID = _artistIndex(index);
                trackInfo[i].AlbumID = _albumIndex(index);
                trackInfo[i].AlbumArtID = 0;
                if (track is IDapPictInfo)
                {
                    var trackWithPictInfo = (IDapPictInfo)track;
                    // The album-art ID is the picture's index in stblPictFiles, the same index
                    // that selects the albumArtInfo record.
                    trackInfo[i].AlbumArtID = stblPictFiles.GetIndex(trackWithPictInfo.PictFileName);
                }

                trackInfo[i].ChorusStartTime = 0xFFFFFFFF;
                trackInfo2[i].ChorusPlayTime = 0;
                if (track is IDapSabiInfo)
                {
                    var trackWithSabiInfo = (IDapSabiInfo)track;

                    // A zero position or length counts as missing and leaves the default in place.
                    if (trackWithSabiInfo.SabiPosition != 0)
                        trackInfo[i].ChorusStartTime = trackWithSabiInfo.SabiPosition;
                    if (trackWithSabiInfo.SabiTime != 0)
                        trackInfo2[i].ChorusPlayTime = trackWithSabiInfo.SabiTime;
                }

                // 0x80000000 is also the value _moodLSortOrder and _moodSSortOrder treat as no
                // impression data.
                trackInfo[i].ImpressX = 0x80000000;
                trackInfo[i].ImpressY = 0x80000000;
                if (track is IDapImpressInfo)
                {
                    var trackWithImpressInfo = (IDapImpressInfo)track;
                    trackInfo[i].ImpressX = (DWORD)trackWithImpressInfo.ImpressX;
                    trackInfo[i].ImpressY = (DWORD)trackWithImpressInfo.ImpressY;
                }

                // Each string field holds the DAPSTR that the table returns for the string itself.
                trackInfo[i].Name = stblTitles[track.TrackName];
                trackInfo[i].ShortFolder = stblShortFolder[track.ShortFolderName];
                trackInfo[i].ShortFile = stblShortFileName[track.ShortFileName];
                trackInfo[i].LongFolder = stblFolder[track.FolderName];
                trackInfo[i].LongFile = stblFileName[track.FileName];
                trackInfo[i].VolumeAverage = 0;
                trackInfo[i].VolumePeak = 0;
                if (track is IDapVolumeInfo)
                {
                    var trackWithVolumeInfo = (IDapVolumeInfo)track;
                    trackInfo[i].VolumeAverage = (WORD)trackWithVolumeInfo.VolumeAverage;
                    trackInfo[i].VolumePeak = (WORD)trackWithVolumeInfo.VolumePeak;
                }
            }
        }

        /// <summary>
        /// Walks a track list sorted by the name key and makes one NAME_INFO per run of tracks
        /// whose names share a string offset. TrackOffset is the byte offset of the run's first
        /// entry in trackList, and TrackCount is the run's length. With a 2-byte WORD, names A, A,
        /// B give A at offset 0 with count 2 and B at offset 4 with count 1.
        /// </summary>
        protected IList<NAME_INFO> buildNameList(
            IList<WORD> trackList,
            FunctionDelegate<WORD, WORD> getNameID,
            DapStringTable stbl,
            bool bBuildEmptyRecord)
        {
            List<NAME_INFO> nameList = new List<NAME_INFO>();
            NAME_INFO curInfo;
            // The working record starts as string 0 with no tracks; it only counts toward the
            // output if a track joins it or the empty-record rule below lets it through.
            curInfo = default(NAME_INFO);
            curInfo.TrackCount = 0;
            curInfo.Name = stbl[0];
            curInfo.TrackOffset = 0;
            curInfo.SlideShow = 0;

            for (int i = 0; i < trackList.Count; ++i)
            {
                WORD trackIndex = trackList[i];
                WORD nameID = getNameID(trackIndex);
                DAPSTR namePtr = stbl[(ushort)nameID];

                // Runs are told apart by string offset rather than ID, so two IDs pointing at the
                // same offset fall into one record.
                if ((uint)curInfo.Name.Offset != (uint)namePtr.Offset)
                {
                    // A record is written out when the name changes. A zero-track record passes
                    // only when bBuildEmptyRecord is set and its name offset is 0, which can only
                    // be the initial record.
                    if (0 < (ushort)curInfo.TrackCount
                        || (bBuildEmptyRecord && (uint)curInfo.Name.Offset == 0))
                    {
                        nameList.Add(curInfo);
                    }

                    curInfo.Name = namePtr;
                    // Byte offset of this position in trackList, counted in units of one
                    // marshalled WORD.
                    curInfo.TrackOffset = (DWORD)(i * Marshal.SizeOf(typeof(WORD)));
                    curInfo.TrackCount = 1;
                }
                else
                {
                    // TrackCount is a WORD, so more than 65535 tracks under one name would wrap.
                    curInfo.TrackCount = (WORD)((ushort)curInfo.TrackCount + 1);
                }
            }
            // Writes out the final run, which the loop never reaches a name change for. With an
            // empty trackList this is the only place a record can be added.
            if (0 < (ushort)curInfo.TrackCount
                || (bBuildEmptyRecord && (uint)curInfo.Name.Offset == 0))
            {
                nameList.Add(curInfo);
            }
            return nameList;
        }

        /// <summary>
        /// Genre records come from sortGenre1, where tracks of one genre are contiguous.
        /// </summary>
        protected IList<NAME_INFO> BuildGenreInfo()
        {
            return this.genreInfo = buildNameList(this.sortGenre1,
                delegate(WORD trackIndex) { return _genreIndex(trackIndex); },
                this.stblGenres,
                true
                );
        }

        protected IList<NAME_INFO> BuildArtistInfo()
        {
            return this.artistInfo = buildNameList(this.sortArtist1,
                delegate(WORD trackIndex) { return _artistIndex(trackIndex); },
                this.stblArtists,
                true
                );
        }

        /// <summary>
        /// Builds album records from sortAlbum1, then one ALBUM_VOLUME per album string index. Each
        /// album's peak and average are the largest values among its tracks, not a mean. Reads
        /// trackInfo, so BuildTrackInfo must run first.
        /// </summary>
        protected IList<NAME_INFO> BuildAlbumInfo()
        {
            this.albumInfo = buildNameList(this.sortAlbum1,
                delegate(WORD trackIndex) { return _albumIndex(trackIndex); },
                this.stblAlbums,
                true
                );

            // Sized by the album string table's count rather than the record count, and indexed by
            // album ID.
            ALBUM_VOLUME[] albumVolume = new ALBUM_VOLUME[stblAlbums.Count];
            this.albumVolume = albumVolume;
            for (int i = 0; i < albumVolume.Length; ++i)
            {
                albumVolume[i] = default(ALBUM_VOLUME);
                albumVolume[i].VolumeAverage = 0;
                albumVolume[i].VolumePeak = 0;
            }
            // For example, tracks with averages 10 and 30 give their album an average of 30.
            foreach (WORD trackIndex in this.sortAlbum1)
            {
                WORD albumIndex = _albumIndex(trackIndex);
                TRACK_INFO trackInfo = this.trackInfo[(ushort)trackIndex];
                albumVolume[(ushort)albumIndex].VolumePeak = (WORD)System.Math.Max((ushort)albumVolume[(ushort)albumIndex].VolumePeak, (ushort)trackInfo.VolumePeak);
                albumVolume[(ushort)albumIndex].VolumeAverage = (WORD)System.Math.Max((ushort)albumVolume[(ushort)albumIndex].VolumeAverage, (ushort)trackInfo.VolumeAverage);
            }

            return this.albumInfo;
        }

        /// <summary>
        /// Lays out every playlist's track indices back to back in playlistAllTracks. Each
        /// playlist, in sortedPlaylists order, gets a NAME_INFO holding the byte offset and count
        /// of its slice. With a 2-byte WORD, playlists of 3 and 2 tracks get offsets 0 and 6.
        /// </summary>
        protected IList<NAME_INFO> BuildPlaylistInfo()
        {
            // Keeps the first sortedTracks position seen for each TrackID.
            var tracksIndex = new Dictionary<ITrackID, int>();
            for (int i = 0; i < sortedTracks.Count; ++i)
            {
                var track = sortedTracks[i];
                if (!tracksIndex.ContainsKey(track.TrackID))
                {
                    tracksIndex.Add(track.TrackID, i);
                }
            }

            this.playlistInfo = new List<NAME_INFO>();
            this.playlistAllTracks = new List<WORD>();

            foreach (var playlist in sortedPlaylists)
            {
                NAME_INFO info = new NAME_INFO();
                info.Name = this.stblPlaylistNames[playlist.Name];
                // The offset is taken before this playlist's tracks are appended, so it points at
                // its first entry.
                info.TrackOffset = (DWORD)(this.playlistAllTracks.Count * Marshal.SizeOf(typeof(WORD)));
                info.TrackCount = (WORD)playlist.Tracks.Count;
                foreach (var track in playlist.Tracks)
                {
                    // The indexer throws KeyNotFoundException if a playlist refers to a TrackID
                    // that is not among the tracks.
                    playlistAllTracks.Add((WORD)tracksIndex[track]);
                }
                playlistInfo.Add(info);
            }
            return this.playlistInfo;
        }

        /// <summary>
        /// Makes one record per picture path. Each starts with width and height 65535 and no size
        /// or offset, which marks it as unfilled. Each record is then filled from the first track,
        /// in sortedTracks order, that uses that picture.
        /// </summary>
        protected void BuildAlbumArtInfo()
        {
            ALBUMART_INFO[] albumArtInfo = new ALBUMART_INFO[stblPictFiles.Count];
            this.albumArtInfo = albumArtInfo;
            for (int i = 0; i < albumArtInfo.Length; ++i)
            {
                albumArtInfo[i] = default(ALBUMART_INFO);
                albumArtInfo[i].DataOffset = 0;
                albumArtInfo[i].DotX = (WORD)65535;
                albumArtInfo[i].DotY = (WORD)65535;
                albumArtInfo[i].FilePath = new DAPSTR(2, 2, 0);
                albumArtInfo[i].FileSize = 0;
            }

            // Used as a set of filled indices. Seeding it with 0 keeps record 0, the album-art ID
            // given to tracks without a picture, at its initial values.
            var buildedArtIndex = new Dictionary<int, int>();
            buildedArtIndex.Add(0, 0);

            foreach (var track in sortedTracks)
            {
                if (track is IDapPictInfo)
                {
                    var trackWithPictInfo = (IDapPictInfo)track;
                    int pictInfoIdx = (WORD)stblPictFiles.GetIndex(trackWithPictInfo.PictFileName);
                    // Only the first track using a picture fills its record; later tracks with the
                    // same path leave it unchanged.
                    if (!buildedArtIndex.ContainsKey(pictInfoIdx))
                    {
                        albumArtInfo[pictInfoIdx].DotX = (WORD)trackWithPictInfo.PictWidth;
                        albumArtInfo[pictInfoIdx].DotY = (WORD)trackWithPictInfo.PictHeight;
                        albumArtInfo[pictInfoIdx].FilePath = stblPictFiles[pictInfoIdx];
                        albumArtInfo[pictInfoIdx].FileSize = (DWORD)trackWithPictInfo.PictFileSize;

                        buildedArtIndex.Add(pictInfoIdx, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Same as the generic overload, with callback ID 0 and a callback that ignores the group
        /// table, for browse lists that need no reverse index.
        /// </summary>
        protected IList<IList<CATEGORY_INDEX_SORT_TABLE>> buildBrowsExInfo(IList<WORD> tracks, params FunctionDelegate<WORD, WORD>[] getName)
        {
            return buildBrowsExInfo<int>(0, delegate(int id, int[,] receiveIndex)
            {
                return;
            }, tracks, getName);
        }

        /// <summary>
        /// Cuts a sorted track list into one table per key level. First it numbers groups:
        /// rIndex[i, j] is track i's group at level j, and the extra last column holds i. The
        /// callback receives this table. Then each level's runs of equal group numbers become
        /// entries whose ChildIndex and ChildCount span the next column. The keys must be a prefix
        /// of the list's sort order, or one category would split into several runs.
        /// </summary>
        protected IList<IList<CATEGORY_INDEX_SORT_TABLE>> buildBrowsExInfo<T>(T callbackID,
            SubDelegate<T, int[,]> receiveIndexCallback,
            IList<WORD> tracks,
            params FunctionDelegate<WORD, WORD>[] getName)
        {
            IList<IList<CATEGORY_INDEX_SORT_TABLE>> sortList = new IList<CATEGORY_INDEX_SORT_TABLE>[getName.Length];

            // One column per key level plus a last column for the row's position. prvID and
            // prvIndex hold the previous row's key and group number for each level.
            int[,] rIndex = new int[tracks.Count, getName.Length + 1];
            WORD[] prvID = new WORD[getName.Length + 1];
            int[] prvIndex = new int[getName.Length + 1];
            for (int i = 0; i < getName.Length; ++i)
            {
                sortList[i] = new List<CATEGORY_INDEX_SORT_TABLE>();
            }
            // An empty list gives an empty table for every level, and the callback is never
            // called.
            if (tracks.Count < 1)
            {
                return sortList;
            }
            for (int j = 0; j < getName.Length; ++j)
            {
                prvID[j] = getName[j](tracks[0]);
                prvIndex[j] = 0;
                rIndex[0, j] = 0;
            }
            rIndex[0, getName.Length] = 0;
            // For example, genres 1, 1, 2 with artists 5, 6, 6 give genre groups 0, 0, 1 and
            // artist groups 0, 1, 2. Track 2's artist group still moves on because its genre
            // changed.
            for (int i = 1; i < tracks.Count; ++i)
            {
                bool bUpdated = false;
                WORD track = tracks[i];
                for (int j = 0; j < getName.Length; ++j)
                {
                    WORD nameID = getName[j](track);
                    // Once a level changes on a row, every deeper level starts a new group too,
                    // even if its key is unchanged, so child groups never span two parents.
                    if (bUpdated || (ushort)nameID != (ushort)prvID[j])
                    {
                        ++prvIndex[j];
                        prvID[j] = nameID;
                        bUpdated = true;
                    }
                    rIndex[i, j] = prvIndex[j];
                }
                // The last column is the row itself, so the deepest level's children are list
                // positions.
                rIndex[i, getName.Length] = i;
            }
            receiveIndexCallback(callbackID, rIndex);
            for (int j = 0; j < getName.Length; ++j)
            {
                int idxBegin = -1;
                int idxEnd = -1;
                // A change of group at level j closes the run from idxBegin to idxEnd, the
                // previous row.
                for (int i = 0; i < tracks.Count; ++i)
                {
                    if (idxBegin < 0)
                    {
                        idxBegin = i;
                    }
                    else if (rIndex[idxBegin, j] != rIndex[i, j])
                    {
                        WORD track = tracks[idxBegin];
                        CATEGORY_INDEX_SORT_TABLE table = default(CATEGORY_INDEX_SORT_TABLE);
                        table.ID = getName[j](track);
                        // In the example above, the genre-1 run spans rows 0 and 1, so ChildIndex
                        // is artist group 0 and ChildCount is 1 - 0 + 1 = 2.
                        table.ChildIndex = (WORD)rIndex[idxBegin, j + 1];
                        table.ChildCount = (WORD)(rIndex[idxEnd, j + 1] - (ushort)table.ChildIndex + 1);
                        // Top-level entries with ID 0 are left out; deeper levels keep them.
                        if (j != 0 || (ushort)table.ID != 0)
                        {
                            sortList[j].Add(table);
                        }
                        idxBegin = i;
                    }
                    idxEnd = i;
                }
                // Writes out the final run, which is still open when the loop ends.
                if (0 <= idxBegin)
                {
                    WORD track = tracks[idxBegin];
                    CATEGORY_INDEX_SORT_TABLE table = default(CATEGORY_INDEX_SORT_TABLE);
                    table.ID = getName[j](track);
                    table.ChildIndex = (WORD)rIndex[idxBegin, j + 1];
                    table.ChildCount = (WORD)(rIndex[idxEnd, j + 1] - (ushort)table.ChildIndex + 1);
                    if (j != 0 || (ushort)table.ID != 0)
                    {
                        sortList[j].Add(table);
                    }
                }
            }
            return sortList;
        }

        /// <summary>
        /// Fills the database header from the final counts, the marshalled sizes of the record
        /// structs, the entry assembly's version and the feature flags. Genre, artist, album and
        /// album-art counts come from the string tables rather than from the record lists.
        /// </summary>
        protected void BuildHead(DAPFeature feature)
        {
            this.db_header.Signature = 0x4244574B;
            this.db_header.Version = 0x02020000;
            this.db_header.TrackRecordCount = (WORD)sortedTracks.Count;
            this.db_header.TrackRecordSize = (WORD)Marshal.SizeOf(typeof(TRACK_INFO));
            this.db_header.GenreRecordCount = (WORD)stblGenres.Count;
            this.db_header.GenreRecordSize = (WORD)Marshal.SizeOf(typeof(NAME_INFO));
            this.db_header.ArtistRecordCount = (WORD)stblArtists.Count;
            this.db_header.ArtistRecordSize = (WORD)Marshal.SizeOf(typeof(NAME_INFO));
            this.db_header.AlbumRecordCount = (WORD)stblAlbums.Count;
            this.db_header.AlbumRecordSize = (WORD)Marshal.SizeOf(typeof(NAME_INFO));
            this.db_header.PlaylistRecordCount = (WORD)sortedPlaylists.Count;
            this.db_header.PlaylistRecordSize = (WORD)Marshal.SizeOf(typeof(NAME_INFO));
            this.db_header.AlbumArtRecordCount = (WORD)stblPictFiles.Count;
            this.db_header.AlbumArtRecordSize = (WORD)Marshal.SizeOf(typeof(ALBUMART_INFO));

            // このDLLのバージョンではなくて、DAPアプリケーション（起動しているアセンブリ）のバージョンを書く様子
            Version dapApplicationVersion = new Version(0, 0, 0, 0);
            // GetEntryAssembly can return null, for example when called from unmanaged code. Any
            // exception is logged, and the version stays 0.0.0.0.
            try
            {
                dapApplicationVersion = Assembly.GetEntryAssembly().GetName().Version;
            }
            catch (Exception ex)
            {
                ExceptionLog.Write(ex, "DapBuilder.BuildHead.GetEntryAssemblyVersion");
            }
            this.db_header.ApplicationVersion1 = new WORD[4];
            // Build and Revision are -1 when a version does not define them, and the ushort cast
            // turns that into 65535.
            this.db_header.ApplicationVersion1[0] = (ushort)dapApplicationVersion.Major;
            this.db_header.ApplicationVersion1[1] = (ushort)dapApplicationVersion.Minor;
            this.db_header.ApplicationVersion1[2] = (ushort)dapApplicationVersion.Build;
            this.db_header.ApplicationVersion1[3] = (ushort)dapApplicationVersion.Revision;

            Version thisAssemblyVertion = new Version(0, 0, 0, 0);
            try
            {
                thisAssemblyVertion = Assembly.GetAssembly(typeof(DapWriter)).GetName().Version;
            }
            catch (Exception ex)
            {
                ExceptionLog.Write(ex, "DapBuilder.BuildHead.GetAssemblyVertion");
            }
            this.db_header.ApplicationVersion2 = new WORD[]{(WORD)0x8105
                ,(WORD)0
                ,(WORD)0
                ,(WORD)0
            };

            // The normalize and climax bytes are 1 only when the Volume or Sabi feature is
            // requested.
            if ((feature & DAPFeature.Volume) != 0)
            {
                this.db_header.NormalizeMode = (BYTE)1;
            }
            else
            {
                this.db_header.NormalizeMode = (BYTE)0;
            }

            if ((feature & DAPFeature.Sabi) != 0)
            {
                this.db_header.ClimaxMode = (BYTE)1;
            }
            else
            {
                this.db_header.ClimaxMode = (BYTE)0;
            }

            // The short-file-name and analysis-mode flags are always set; the music-link flag is
            // added with that feature.
            this.db_header.DataTypeFlag1 = DATATYPEFLAG1.HasShortFileName | DATATYPEFLAG1.AnalyzeMode_Victor;
            if ((feature & DAPFeature.MusicLink) != 0)
            {
                this.db_header.DataTypeFlag1 |= DATATYPEFLAG1.HasMusicLink;
            }
            this.db_header.VoiceIndexMode = (BYTE)0;
            this.db_header.TrackRecord2Size = (WORD)Marshal.SizeOf(typeof(TRACK_INFO2));
            // The second playlist record size is non-zero only with CrossfadePlaylist.
            if ((feature & DAPFeature.CrossfadePlaylist) != 0)
            {
                this.db_header.PlayListRecord2Size = (WORD)Marshal.SizeOf(typeof(PLAYLIST_INFO2));
            }
            else
            {
                this.db_header.PlayListRecord2Size = 0;
            }
            this.db_header.Reserved = new BYTE[8];
        }

        /// <summary>
        /// Hands out file offsets in sequence: it returns the current position and moves the
        /// position past size bytes. A zero size returns 0 and leaves the position alone, so an
        /// empty section gets offset 0 and takes no space. At position 100, a 40-byte section gets
        /// 100 and the next section starts at 140.
        /// </summary>
        private static DWORD safeDapPointer(ref DWORD lastPos, DWORD size)
        {
            if ((uint)size <= 0)
            {
                return (DWORD)0;
            }
            DWORD ptr = lastPos;
            lastPos = (DWORD)((uint)lastPos + (uint)size);
            return ptr;
        }

        /// <summary>
        /// Gives each section a byte offset by calling safeDapPointer in layout order, so
        /// reordering these calls moves every later offset. Some extended browse entries reuse
        /// sections already reserved instead of taking new space. The extensible playlist table and
        /// its data come last.
        /// </summary>
        protected void BuildTOCInfo()
        {
            // Data begins right after the header and this offset table.
            DWORD ptrPos = (DWORD)((DWORD)Marshal.SizeOf(typeof(DB_HEADER)) + (DWORD)Marshal.SizeOf(typeof(DB_TOC)));

            this.db_toc.TrackInfoPointer = safeDapPointer(ref ptrPos, (DWORD)((DWORD)Marshal.SizeOf(typeof(TRACK_INFO)) * (DWORD)sortedTracks.Count));
            this.db_toc.TrackTitlePointer = safeDapPointer(ref ptrPos, (DWORD)stblTitles.Size);
            this.db_toc.ShortFolderPathPointer = safeDapPointer(ref ptrPos, (DWORD)stblShortFolder.Size);
            this.db_toc.ShortFileNamePointer = safeDapPointer(ref ptrPos, (DWORD)stblShortFileName.Size);
            this.db_toc.LongFolderPathPointer = safeDapPointer(ref ptrPos, (DWORD)stblFolder.Size);
            this.db_toc.LongFileNamePointer = safeDapPointer(ref ptrPos, (DWORD)stblFileName.Size);
            // Each WORD track list has one entry per track, so its size is the track count times
            // the size of one WORD.
            this.db_toc.TrackSortAlphabetPointer = safeDapPointer(ref ptrPos, (DWORD)((DWORD)Marshal.SizeOf(typeof(WORD)) * (DWORD)sortedTracks.Count));
            this.db_toc.GenreInfoPointer = safeDapPointer(ref ptrPos, (DWORD)((DWORD)Marshal.SizeOf(typeof(NAME_INFO)) * (DWORD)genreInfo.Count));
            this.db_toc.GenreTitlePointer = safeDapPointer(ref ptrPos, (DWORD)stblGenres.Size);
            this.db_toc.GenreTrackIdPointer = safeDapPointer(ref ptrPos, (DWORD)((DWORD)Marshal.SizeOf(typeof(WORD)) * (DWORD)sortedTracks.Count));
            this.db_toc.GenreTrackId2Pointer = safeDapPointer(ref ptrPos, (DWORD)((DWORD)Marshal.SizeOf(typeof(WORD)) * (DWORD)sortedTracks.Count));
            this.db_toc.ArtistInfoPointer = safeDapPointer(ref ptrPos, (DWORD)((DWORD)Marshal.SizeOf(typeof(NAME_INFO)) * (DWORD)artistInfo.Count));
            this.db_toc.ArtistTitlePointer = safeDapPointer(ref ptrPos, (DWORD)stblArtists.Size);
            this.db_toc.ArtistTrackIdPointer = safeDapPointer(ref ptrPos, (DWORD)((DWORD)Marshal.SizeOf(typeof(WORD)) * (DWORD)sortedTracks.Count));
            this.db_toc.ArtistTrackId2Pointer = safeDapPointer(ref ptrPos, (DWORD)((DWORD)Marshal.SizeOf(typeof(WORD)) * (DWORD)sortedTracks.Count));
            this.db_toc.AlbumInfoPointer = safeDapPointer(ref ptrPos, (DWORD)((DWORD)Marshal.SizeOf(typeof(NAME_INFO)) * (DWORD)albumInfo.Count));
            this.db_toc.AlbumTitlePointer = safeDapPointer(ref ptrPos, (DWORD)stblAlbums.Size);
            this.db_toc.AlbumTrackIdPointer = safeDapPointer(ref ptrPos, (DWORD)((DWORD)Marshal.SizeOf(typeof(WORD)) * (DWORD)sortedTracks.Count));
            this.db_toc.AlbumTrackId2Pointer = safeDapPointer(ref ptrPos, (DWORD)((DWORD)Marshal.SizeOf(typeof(WORD)) * (DWORD)sortedTracks.Count));
            this.db_toc.AlbumTrackId3Pointer = safeDapPointer(ref ptrPos, (DWORD)((DWORD)Marshal.SizeOf(typeof(WORD)) * (DWORD)sortedTracks.Count));
            this.db_toc.PlaylistInfoPointer = safeDapPointer(ref ptrPos, (DWORD)((DWORD)Marshal.SizeOf(typeof(NAME_INFO)) * (DWORD)playlistInfo.Count));
            this.db_toc.PlaylistTitlePointer = safeDapPointer(ref ptrPos, (DWORD)stblPlaylistNames.Size);
            this.db_toc.PlaylistTrackIdPointer = safeDapPointer(ref ptrPos, (DWORD)((DWORD)Marshal.SizeOf(typeof(WORD)) * (DWORD)playlistAllTracks.Count));
            this.db_toc.AlbumArtInfoPointer = safeDapPointer(ref ptrPos, (DWORD)((DWORD)Marshal.SizeOf(typeof(ALBUMART_INFO)) * (DWORD)stblPictFiles.Count));
            this.db_toc.AlbumArtPathPointer = safeDapPointer(ref ptrPos, (DWORD)stblPictFiles.Size);
            this.db_toc.AlbumVolumePointer = safeDapPointer(ref ptrPos, (DWORD)((DWORD)Marshal.SizeOf(typeof(ALBUM_VOLUME)) * (DWORD)stblAlbums.Count));
            this.db_toc.TrackInfoPointer2 = safeDapPointer(ref ptrPos, (DWORD)((DWORD)Marshal.SizeOf(typeof(TRACK_INFO2)) * (DWORD)sortedTracks.Count));
            // Reserves room for the extended browse table itself; the sections it points to are
            // reserved after all of db_toc's sections.
            this.db_toc.ExtendBrowsToc = safeDapPointer(ref ptrPos, (DWORD)Marshal.SizeOf(typeof(EXTEND_BROWS_TOC)));
            this.db_toc.VoiceIndexTocPointer = 0;
            this.db_toc.PlaylistInfoPointer2 = 0;
            this.db_toc.CrossfadePathPointer = 0;
            this.db_toc.Reserved = new BYTE[4];

            this.extendBrowsToc.OwnSize = (WORD)Marshal.SizeOf(typeof(EXTEND_BROWS_TOC));
            this.extendBrowsToc.Padding = 0;

            int sz;
            int cnt;

            sz = Marshal.SizeOf(typeof(CATEGORY_INDEX_SORT_TABLE));
            // brwsExInfo[0] comes from sortGenre2 with genre, artist and album levels, and its
            // three tables become Sort1's.
            cnt = brwsExInfo[0][0].Count;
            this.extendBrowsToc.Sort1GenreIdTable_Pointer = safeDapPointer(ref ptrPos, (DWORD)((DWORD)sz * (DWORD)cnt));
            this.extendBrowsToc.Sort1GenreIdTable_Size = (WORD)sz;
            this.extendBrowsToc.Sort1GenreIdTable_Count = (WORD)cnt;

            sz = Marshal.SizeOf(typeof(CATEGORY_INDEX_SORT_TABLE));
            cnt = brwsExInfo[0][1].Count;
            this.extendBrowsToc.Sort1ArtistIdTable_Pointer = safeDapPointer(ref ptrPos, (DWORD)((DWORD)sz * (DWORD)cnt));
            this.extendBrowsToc.Sort1ArtistIdTable_Size = (WORD)sz;
            this.extendBrowsToc.Sort1ArtistIdTable_Count = (WORD)cnt;

            sz = Marshal.SizeOf(typeof(CATEGORY_INDEX_SORT_TABLE));
            cnt = brwsExInfo[0][2].Count;
            this.extendBrowsToc.Sort1AlbumIdTable_Pointer = safeDapPointer(ref ptrPos, (DWORD)((DWORD)sz * (DWORD)cnt));
            this.extendBrowsToc.Sort1AlbumIdTable_Size = (WORD)sz;
            this.extendBrowsToc.Sort1AlbumIdTable_Count = (WORD)cnt;

            // Sort1's track table reuses the GenreTrackId2 section rather than taking new space.
            this.extendBrowsToc.Sort1TrackIdTable_Pointer = this.db_toc.GenreTrackId2Pointer;
            this.extendBrowsToc.Sort1TrackIdTable_Size = (WORD)Marshal.SizeOf(typeof(WORD));
            this.extendBrowsToc.Sort1TrackIdTable_Count = this.db_header.TrackRecordCount;

            sz = Marshal.SizeOf(typeof(CATEGORY_INDEX_SORT_TABLE));
            // brwsExInfo[1] comes from sortGenre1 with genre and album levels.
            cnt = brwsExInfo[1][0].Count;
            this.extendBrowsToc.Sort2GenreIdTable_Pointer = safeDapPointer(ref ptrPos, (DWORD)((DWORD)sz * (DWORD)cnt));
            this.extendBrowsToc.Sort2GenreIdTable_Size = (WORD)sz;
            this.extendBrowsToc.Sort2GenreIdTable_Count = (WORD)cnt;

            sz = Marshal.SizeOf(typeof(CATEGORY_INDEX_SORT_TABLE));
            cnt = brwsExInfo[1][1].Count;
            this.extendBrowsToc.Sort2AlbumIdTable_Pointer = safeDapPointer(ref ptrPos, (DWORD)((DWORD)sz * (DWORD)cnt));
            this.extendBrowsToc.Sort2AlbumIdTable_Size = (WORD)sz;
            this.extendBrowsToc.Sort2AlbumIdTable_Count = (WORD)cnt;

            // Sort2's track table reuses the GenreTrackId section.
            this.extendBrowsToc.Sort2TrackIdTable_Pointer = this.db_toc.GenreTrackIdPointer;
            this.extendBrowsToc.Sort2TrackIdTable_Size = (WORD)Marshal.SizeOf(typeof(WORD));
            this.extendBrowsToc.Sort2TrackIdTable_Count = this.db_header.TrackRecordCount;

            sz = Marshal.SizeOf(typeof(CATEGORY_INDEX_SORT_TABLE));
            // brwsExInfo[2] comes from sortArtist1 with artist and album levels.
            cnt = brwsExInfo[2][0].Count;
            this.extendBrowsToc.Sort3ArtistIdTable_Pointer = safeDapPointer(ref ptrPos, (DWORD)((DWORD)sz * (DWORD)cnt));
            this.extendBrowsToc.Sort3ArtistIdTable_Size = (WORD)sz;
            this.extendBrowsToc.Sort3ArtistIdTable_Count = (WORD)cnt;

            sz = Marshal.SizeOf(typeof(CATEGORY_INDEX_SORT_TABLE));
            cnt = brwsExInfo[2][1].Count;
            this.extendBrowsToc.Sort3AlbumIdTable_Pointer = safeDapPointer(ref ptrPos, (DWORD)((DWORD)sz * (DWORD)cnt));
            this.extendBrowsToc.Sort3AlbumIdTable_Size = (WORD)sz;
            this.extendBrowsToc.Sort3AlbumIdTable_Count = (WORD)cnt;

            // Sort3's track table reuses the ArtistTrackId section.
            this.extendBrowsToc.Sort3TrackIdTable_Pointer = this.db_toc.ArtistTrackIdPointer;
            this.extendBrowsToc.Sort3TrackIdTable_Size = (WORD)Marshal.SizeOf(typeof(WORD));
            this.extendBrowsToc.Sort3TrackIdTable_Count = this.db_header.TrackRecordCount;

            // Sort4's genre table would equal Sort1's. Both are cut from sortGenre2, and their
            // genre entries' children depend only on genre and artist changes, so the same section
            // is shared.
            this.extendBrowsToc.Sort4GenreIdTable_Pointer = this.extendBrowsToc.Sort1GenreIdTable_Pointer;
            this.extendBrowsToc.Sort4GenreIdTable_Size = this.extendBrowsToc.Sort1GenreIdTable_Size;
            this.extendBrowsToc.Sort4GenreIdTable_Count = this.extendBrowsToc.Sort1GenreIdTable_Count;

            sz = Marshal.SizeOf(typeof(CATEGORY_INDEX_SORT_TABLE));
            // Only Sort4's artist level gets new space; brwsExInfo[3][0] is never placed.
            cnt = brwsExInfo[3][1].Count;
            this.extendBrowsToc.Sort4ArtistIdTable_Pointer = safeDapPointer(ref ptrPos, (DWORD)((DWORD)sz * (DWORD)cnt));
            this.extendBrowsToc.Sort4ArtistIdTable_Size = (WORD)sz;
            this.extendBrowsToc.Sort4ArtistIdTable_Count = (WORD)cnt;

            // Sort4 is cut from the same list as Sort1, so its track table is shared as well.
            this.extendBrowsToc.Sort4TrackIdTable_Pointer = this.extendBrowsToc.Sort1TrackIdTable_Pointer;
            this.extendBrowsToc.Sort4TrackIdTable_Size = this.extendBrowsToc.Sort1TrackIdTable_Size;
            this.extendBrowsToc.Sort4TrackIdTable_Count = this.extendBrowsToc.Sort1TrackIdTable_Count;

            // For each music-link list m, every unit but the last describes key level i of
            // brwsExInfoML[m], and the last describes the track list. This assumes each unit array
            // is one longer than list m's number of key levels.
            EXTEND_BROWS_TOC_UNIT[][] mlUnits = this.extendBrowsToc.ML;
            for (int m = 0; m < mlUnits.Length; ++m)
            {
                EXTEND_BROWS_TOC_UNIT[] arrUnit = mlUnits[m];
                for (int i = 0; i < arrUnit.Length; ++i)
                {
                    EXTEND_BROWS_TOC_UNIT unit = arrUnit[i];
                    if (i < arrUnit.Length - 1)
                    {
                        if (this.brwsExInfoML != null)
                        {
                            unit.Count = (WORD)this.brwsExInfoML[m][i].Count;
                        }
                        else
                        {
                            // Without MusicLink the counts are 0, so safeDapPointer gives these
                            // units offset 0 and no space.
                            unit.Count = 0;
                        }
                        unit.Size = (WORD)Marshal.SizeOf(typeof(CATEGORY_INDEX_SORT_TABLE));
                    }
                    else
                    {
                        if (this.brwsExTracksML != null)
                        {
                            unit.Count = (WORD)this.brwsExTracksML[m].Count;
                        }
                        else
                        {
                            unit.Count = 0;
                        }
                        unit.Size = (WORD)Marshal.SizeOf(typeof(WORD));
                    }
                    unit.Pointer = safeDapPointer(ref ptrPos, (DWORD)((DWORD)unit.Size * (DWORD)unit.Count));
                }
            }

            this.extendBrowsToc.ExtensiblePlaylist_Pointer = 0;
            // Each extensible playlist entry takes 32 bytes. The blocks' data then follows in
            // ExPlaylists order, with the position advanced by each GetDataSize and no per-block
            // offset recorded here.
            this.extendBrowsToc.ExtensiblePlaylist_Size = (WORD)32;
            this.extendBrowsToc.ExtensiblePlaylist_Count = 0;
            if (0 < this.ExPlaylists.Count)
            {
                // For example, three blocks reserve 96 bytes for the entry table before their
                // data.
                this.extendBrowsToc.ExtensiblePlaylist_Pointer = safeDapPointer(ref ptrPos, (DWORD)(32 * this.ExPlaylists.Count));
                this.extendBrowsToc.ExtensiblePlaylist_Count = (WORD)this.ExPlaylists.Count;
                foreach (var exPlaylist in this.ExPlaylists)
                {
                    ptrPos = (DWORD)((uint)ptrPos + exPlaylist.GetDataSize());
                }
            }
        }

        /// <summary>
        /// These helpers map a track to its index in a string table. The WORD overloads below look
        /// up the track at that sortedTracks position, so they work only once sortedTracks is set.
        /// </summary>
        private WORD _genreIndex(IDapTrack track) { return stblGenres.GetIndex(track.GenreName); }

        private WORD _artistIndex(IDapTrack track) { return stblArtists.GetIndex(track.ArtistName); }

        private WORD _albumIndex(IDapTrack track) { return stblAlbums.GetIndex(track.AlbumName); }

        /// <summary>
        /// The track number is cast to WORD and used directly as a sort key.
        /// </summary>
        private WORD _trackNo(IDapTrack track) { return (WORD)track.AlbumTrack; }

        private WORD _titleIndex(IDapTrack track) { return stblTitles.GetIndex(track.TrackName); }

        private WORD _playlistIndex(IDapPlaylist playlist) { return stblPlaylistNames.GetIndex(playlist.Name); }

        private WORD _genreIndex(WORD trackIndex) { return _genreIndex(sortedTracks[trackIndex]); }

        private WORD _artistIndex(WORD trackIndex) { return _artistIndex(sortedTracks[trackIndex]); }

        private WORD _albumIndex(WORD trackIndex) { return _albumIndex(sortedTracks[trackIndex]); }

        private WORD _trackNo(WORD trackIndex) { return _trackNo(sortedTracks[trackIndex]); }

        private WORD _titleIndex(WORD trackIndex) { return _titleIndex(sortedTracks[trackIndex]); }

        /// <summary>
        /// Sort key taken from ImpressY and cast to WORD. A track without the interface, or with
        /// the 0x80000000 no-data value, gets 65535.
        /// </summary>
        private WORD _moodLSortOrder(IDapTrack track)
        {
            var track_ImpressInfo = track as IDapImpressInfo;
            if (track_ImpressInfo != null && track_ImpressInfo.ImpressY != 0x80000000)
            {
                return (WORD)track_ImpressInfo.ImpressY;
            }
            return (WORD)65535;
        }

        /// <summary>
        /// Same rule as above, but taken from ImpressX.
        /// </summary>
        private WORD _moodSSortOrder(IDapTrack track)
        {
            var track_ImpressInfo = track as IDapImpressInfo;
            if (track_ImpressInfo != null && track_ImpressInfo.ImpressX != 0x80000000)
            {
                return (WORD)track_ImpressInfo.ImpressX;
            }
            return (WORD)65535;
        }

        private WORD _moodLSortOrder(WORD trackIndex) { return _moodLSortOrder(sortedTracks[trackIndex]); }

        private WORD _moodSSortOrder(WORD trackIndex) { return _moodSSortOrder(sortedTracks[trackIndex]); }

        /// <summary>
        /// Chains key functions into a Comparison: keys are compared in order, and the first
        /// nonzero difference decides. The ushort values are subtracted as ints, so results stay
        /// between -65535 and 65535 and cannot overflow. Album IDs 3 and 5 give -2, which places a
        /// first without looking at later keys.
        /// </summary>
        private static Comparison<T> _indexComparison<T>(params FunctionDelegate<WORD, T>[] funcs)
        {
            return delegate(T a, T b)
            {
                foreach (FunctionDelegate<WORD, T> func in funcs)
                {
                    // Each comparison calls the key functions again, so the string-table lookups
                    // repeat for every pair the sort compares.
                    int diff = (ushort)func(a) - (ushort)func(b);
                    if (diff != 0)
                    {
                        return diff;
                    }
                }
                return 0;
            };
        }
    }
}
