/*
 * Serializes a music-player database into a stream. Write turns the three input collections into
 * lists and has a DapBuilder compute every table. It then writes the builder's header, TOC, info
 * records, string tables and sort tables one after another through WriteStruct, WriteBytes and
 * WriteList, which marshal structs to their unmanaged byte layout. Extended browse tables and
 * extensible playlists come last, with all playlist headers written before any playlist data. The
 * filled builder is returned to the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Zalnodor.Utility;
using WinDef = Zalnodor.Utility.WinDef;

namespace Zalnodor.Music.Database.DAP.DapBuilder
{
    public static class DapWriter
    {
        /// <summary>
        /// Writes from the stream's current position and never seeks, so each section directly
        /// follows the previous one. If Build or any write throws, whatever was already written
        /// stays in the stream.
        /// </summary>
        public static DapBuilder Write(
            Stream outs,
            DAPFeature feature,
            IEnumerable<IDapTrack> _tracks, IEnumerable<IDapPlaylist> _playlists, IList<DapExtensiblePlaylist> _exPlaylists
            , DapBuilder.UnknownNameObject unknownName
            )
        {
            // Null inputs become empty lists. Non-null ones are copied once, so Build gets
            // indexable lists and each caller enumerable is enumerated only once.
            IList<IDapTrack> tracks = new List<IDapTrack>();
            IList<IDapPlaylist> playlists = new List<IDapPlaylist>();
            IList<DapExtensiblePlaylist> exPlaylists = new List<DapExtensiblePlaylist>();
            if (_tracks != null) { tracks = new List<IDapTrack>(_tracks); }
            if (_playlists != null) { playlists = new List<IDapPlaylist>(_playlists); }
            if (_exPlaylists != null) { exPlaylists = new List<DapExtensiblePlaylist>(_exPlaylists); }
            WinDef.DWORD finishOffset = (WinDef.DWORD)outs.Position;

            DapBuilder db = new DapBuilder();
            db.UnknownName = unknownName;
            db.Build(feature, tracks, playlists, exPlaylists);

            //writing
            WriteStruct(outs, db.db_header);
			WriteStruct(outs, db.db_toc);

            WriteList(outs, db.trackInfo);
            WriteBytes(outs, db.stblTitles.GetDapStringTable());
            WriteBytes(outs, db.stblShortFolder.GetDapStringTable());
            WriteBytes(outs, db.stblShortFileName.GetDapStringTable());
			WriteBytes(outs, db.stblFolder.GetDapStringTable());
			WriteBytes(outs, db.stblFileName.GetDapStringTable());
            WriteList(outs, db.sortTitle);

            WriteList(outs, db.genreInfo);
            WriteBytes(outs, db.stblGenres.GetDapStringTable());
			WriteList(outs, db.sortGenre1);
			WriteList(outs, db.sortGenre2);

			WriteList(outs, db.artistInfo);
			WriteBytes(outs, db.stblArtists.GetDapStringTable());
			WriteList(outs, db.sortArtist1);
			WriteList(outs, db.sortArtist2);

			WriteList(outs, db.albumInfo);
			WriteBytes(outs, db.stblAlbums.GetDapStringTable());
			WriteList(outs, db.sortAlbum1);
			WriteList(outs, db.sortAlbum2);
            WriteList(outs, db.sortAlbum3);

			WriteList(outs, db.playlistInfo);
			WriteBytes(outs, db.stblPlaylistNames.GetDapStringTable());
			WriteList(outs, db.playlistAllTracks);

			WriteList(outs, db.albumArtInfo);
            WriteBytes(outs, db.stblPictFiles.GetDapStringTable());

            WriteList(outs, db.albumVolume);
	        WriteList(outs, db.trackInfo2);
	        WriteStruct(outs, db.extendBrowsToc);
            // Groups the extended browse sort tables by sort kind. Of each entry only its Infos
            // list is written, row by row and then column by column.
            cn<WinDef.DWORD, WinDef.WORD, WinDef.WORD, IList<CATEGORY_INDEX_SORT_TABLE>>[][] extraBrowsables = new cn<WinDef.DWORD, WinDef.WORD, WinDef.WORD, IList<CATEGORY_INDEX_SORT_TABLE>>[][]
            {
                new cn<WinDef.DWORD,WinDef.WORD,WinDef.WORD,IList<CATEGORY_INDEX_SORT_TABLE>>[]{
                    new cn<WinDef.DWORD,WinDef.WORD,WinDef.WORD,IList<CATEGORY_INDEX_SORT_TABLE>>(db.extendBrowsToc.Sort1GenreIdTable_Pointer,db.extendBrowsToc.Sort1GenreIdTable_Size,db.extendBrowsToc.Sort1GenreIdTable_Count,db.brwsExInfo[0][0]),
                    new cn<WinDef.DWORD,WinDef.WORD,WinDef.WORD,IList<CATEGORY_INDEX_SORT_TABLE>>(db.extendBrowsToc.Sort1ArtistIdTable_Pointer,db.extendBrowsToc.Sort1ArtistIdTable_Size,db.extendBrowsToc.Sort1ArtistIdTable_Count,db.brwsExInfo[0][1]),
                    new cn<WinDef.DWORD,WinDef.WORD,WinDef.WORD,IList<CATEGORY_INDEX_SORT_TABLE>>(db.extendBrowsToc.Sort1AlbumIdTable_Pointer,db.extendBrowsToc.Sort1AlbumIdTable_Size,db.extendBrowsToc.Sort1AlbumIdTable_Count,db.brwsExInfo[0][2]),
                },
                new cn<WinDef.DWORD,WinDef.WORD,WinDef.WORD,IList<CATEGORY_INDEX_SORT_TABLE>>[]{
                    new cn<WinDef.DWORD,WinDef.WORD,WinDef.WORD,IList<CATEGORY_INDEX_SORT_TABLE>>(db.extendBrowsToc.Sort2GenreIdTable_Pointer,db.extendBrowsToc.Sort2GenreIdTable_Size,db.extendBrowsToc.Sort2GenreIdTable_Count,db.brwsExInfo[1][0]),
                    new cn<WinDef.DWORD,WinDef.WORD,WinDef.WORD,IList<CATEGORY_INDEX_SORT_TABLE>>(db.extendBrowsToc.Sort2AlbumIdTable_Pointer,db.extendBrowsToc.Sort2AlbumIdTable_Size,db.extendBrowsToc.Sort2AlbumIdTable_Count,db.brwsExInfo[1][1]),
                },
                new cn<WinDef.DWORD,WinDef.WORD,WinDef.WORD,IList<CATEGORY_INDEX_SORT_TABLE>>[]{
                    new cn<WinDef.DWORD,WinDef.WORD,WinDef.WORD,IList<CATEGORY_INDEX_SORT_TABLE>>(db.extendBrowsToc.Sort3ArtistIdTable_Pointer,db.extendBrowsToc.Sort3ArtistIdTable_Size,db.extendBrowsToc.Sort3ArtistIdTable_Count,db.brwsExInfo[2][0]),
                    new cn<WinDef.DWORD,WinDef.WORD,WinDef.WORD,IList<CATEGORY_INDEX_SORT_TABLE>>(db.extendBrowsToc.Sort3AlbumIdTable_Pointer,db.extendBrowsToc.Sort3AlbumIdTable_Size,db.extendBrowsToc.Sort3AlbumIdTable_Count,db.brwsExInfo[2][1]),
                },
                new cn<WinDef.DWORD,WinDef.WORD,WinDef.WORD,IList<CATEGORY_INDEX_SORT_TABLE>>[]{
                    new cn<WinDef.DWORD,WinDef.WORD,WinDef.WORD,IList<CATEGORY_INDEX_SORT_TABLE>>(db.extendBrowsToc.Sort4ArtistIdTable_Pointer,db.extendBrowsToc.Sort4ArtistIdTable_Size,db.extendBrowsToc.Sort4ArtistIdTable_Count,db.brwsExInfo[3][1])
                },
            };
            foreach (var a in extraBrowsables)
            {
                foreach (var x in a)
                {
	                WriteList(outs, x.Infos);
                }
            }
            for (int i = 0; i < db.extendBrowsToc.ML.Length; i++)
            {
                var uunits = db.extendBrowsToc.ML[i];
                for (int j = 0; j < uunits.Length; j++)
                {
                    var uu = uunits[j];
                    // Entries with a zero pointer, or with zero size times count, have no table
                    // and write nothing; for example, size 8 with count 0 gives 0, so the entry is
                    // skipped.
                    if (uu.Pointer == 0 || (((ushort)uu.Size) * ((ushort)uu.Count)) == 0) { continue; }
                    // The last entry of each ML row writes that row's track list,
                    // brwsExTracksML[i], instead of an info table.
                    if (j < uunits.Length - 1)
                    {
                        WriteList(outs, db.brwsExInfoML[i][j]);
                    }
                    else
                    {
                        WriteList(outs, db.brwsExTracksML[i]);
                    }
                }
            }
	        // Playlist data starts right after the fixed-size header area, at pointer plus size
	        // times count. With pointer 0x2000, size 32 and count 3, the first data offset is
	        // 0x2060.
	        WinDef.DWORD offset = (WinDef.DWORD)((uint)db.extendBrowsToc.ExtensiblePlaylist_Pointer + ((uint)(WinDef.DWORD)db.extendBrowsToc.ExtensiblePlaylist_Size * (uint)(WinDef.DWORD)db.extendBrowsToc.ExtensiblePlaylist_Count));
            uint expPlayListHeaderSize = 0;
            // Each header receives the offset its data will have, and the offset then advances by
            // that playlist's data size. The data loop below must therefore visit the playlists in
            // this same order.
            foreach (DapExtensiblePlaylist exp in db.ExPlaylists)
            {
                exp.WriteHeaderToStream(outs, offset);
                expPlayListHeaderSize += exp.GetHeaderSize();
                offset = (WinDef.DWORD)((uint)offset + exp.GetDataSize());
            }
            foreach (DapExtensiblePlaylist exp in db.ExPlaylists)
            {
                exp.WriteDataToStream(outs, db.dictTrackToIndex);
            }
            outs.Flush();
            return db;
        }

        /// <summary>
        /// Writes Marshal.SizeOf bytes for the runtime type of o, which must be non-null and have a
        /// layout Marshal can handle. The unmanaged buffer is freed in finally even if
        /// StructureToPtr throws, and the stream is written only from the managed copy.
        /// </summary>
        public static void WriteStruct(Stream me, object o)
        {
            int size = Marshal.SizeOf(o);
            byte[] buf = new byte[size];
            IntPtr ptr = IntPtr.Zero;
            try
            {
                ptr = Marshal.AllocHGlobal(size);
                Marshal.StructureToPtr(o, ptr, false);
                Marshal.Copy(ptr, buf, 0, size);
            }
            finally
            {
                if (ptr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ptr);
                    ptr = IntPtr.Zero;
                }
            }
            me.Write(buf, 0, size);
        }

        private static void WriteBytes(Stream me, byte[] bytes)
        {
            me.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Elements are written back to back with no count or length prefix, so an empty list adds
        /// nothing.
        /// </summary>
        private static void WriteList<T>(Stream me, IList<T> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                WriteStruct(me, list[i]);
            }
        }
    }
}
