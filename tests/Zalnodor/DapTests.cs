/*
 * Writes a small music database into memory with the DAP writer, then walks its bytes by hand. The
 * walk follows the header counts, the table of contents, and each record's offsets into its string
 * and index tables. The decoded names, track order, genres, playlist and pictures are compared
 * with the input. A second test writes a disc-lookup answer file from an in-memory info table and
 * reads it back with the program's own reader. It checks the string table and the album, track,
 * artist and genre records.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using Xunit;
using Zalnodor.Music.Database.DAP;
using Zalnodor.Music.Database.DAP.DapBuilder;
using Zalnodor.Music.Database.DAP.WWN;

namespace Zalnodor.Tests
{
    /// <summary>
    /// Builds the player's database files and reads them back from the bytes, by the offsets the
    /// files state themselves.
    /// </summary>
    public class DapTests
    {
        /// <summary>
        /// Each song's folder and short names are built from its album, and its short file name
        /// from its number and id, so songs on one album share a folder. The fixed sabi position
        /// 5000 and picture width 220 are checked in every track record below.
        /// </summary>
        private static DAPSongTrack Song(string id, string title, string genre, string artist, string album, int no, string pict)
        {
            DAPSongTrack song = new DAPSongTrack();
            song.TrackID = new DAPTrackID(id);
            song.TrackName = title;
            song.GenreName = genre;
            song.ArtistName = artist;
            song.AlbumName = album;
            song.AlbumTrack = no;
            song.FolderName = "/Music/" + album + "/";
            song.FileName = title + ".mp3";
            song.ShortFolderName = "/MUSIC/" + album.ToUpper() + "/";
            // For example, "T1S1.MP3" for song 1 with id S1.
            song.ShortFileName = "T" + no + id + ".MP3";
            song.PictFileName = pict;
            song.PictWidth = 220;
            song.PictHeight = 200;
            song.PictFileSize = 1234;
            song.SabiPosition = 5000;
            return song;
        }

        /// <summary>
        /// Slide-show pictures are 320 wide, which tells them apart from the 220-wide covers when
        /// read back.
        /// </summary>
        private static DapPictInfo Pict(string name)
        {
            DapPictInfo pict = new DapPictInfo();
            pict.PictFileName = name;
            pict.PictWidth = 320;
            pict.PictHeight = 240;
            pict.PictFileSize = 4321;
            return pict;
        }

        // A DAPSTR at pos: WORD length (code units), WORD code size, DWORD offset in the table.
        private static string ReadStr(BinaryReader r, long pos, uint tablePointer)
        {
            // Eight bytes at pos: the length word, the code-size word and the offset dword.
            r.BaseStream.Position = pos;
            int length = r.ReadUInt16();
            int codeSize = r.ReadUInt16();
            uint offset = r.ReadUInt32();
            // The offset counts from the start of the given string table, not from the start of
            // the file.
            r.BaseStream.Position = tablePointer + offset;
            // length counts code units, so a 5-unit UTF-16 string takes 10 bytes.
            byte[] bytes = r.ReadBytes(length * codeSize);
            // Code size 2 is read as UTF-16 little-endian; any other size goes through
            // Encoding.Default.
            Encoding enc = codeSize == 2 ? Encoding.Unicode : Encoding.Default;
            // Trailing NULs that pad the stored string are trimmed.
            return enc.GetString(bytes).TrimEnd('\0');
        }

        [Fact]
        public void MusicDap_ReadBackByOwnHeaderAndToc()
        {
            // a and b share album First and its cover; c is alone on album Second, with another
            // cover.
            DAPSongTrack a = Song("S1", "Song A", "Rock", "Alpha", "First", 1, "art_ab/ab01.jpg");
            DAPSongTrack b = Song("S2", "Song B", "Rock", "Alpha", "First", 2, "art_ab/ab01.jpg");
            DAPSongTrack c = Song("S3", "Song C", "Jazz", "Beta", "Second", 1, "art_cd/cd02.jpg");
            // Only album First gets a slide show, with one picture.
            a.AlbumSlideShow.Add(Pict("ss/first1.jpg"));
            DapPlaylist favs = new DapPlaylist("Favs");
            // The playlist holds S3 before S1, the order checked near the end.
            favs.Tracks.Add(new DAPTrackID("S3"));
            favs.Tracks.Add(new DAPTrackID("S1"));
            favs.SlideShow.Add(Pict("ss/favs1.jpg"));
            // The songs are given in the order c, a, b, so the album order checked later is the
            // writer's own.
            IDapTrack[] tracks = { c, a, b };
            IDapPlaylist[] playlists = { favs };

            DapValidator validator = new DapValidator();
            // The validator must accept the input first; if it does not, its status becomes the
            // assertion message.
            Assert.True(validator.Validate(tracks, playlists, new DapExtensiblePlaylist[0]), validator.validateStatus.ToString());

            byte[] file;
            using (MemoryStream ms = new MemoryStream())
            {
                // The picture, sabi, slide-show and music-link features are all on, so the art
                // table, the sabi field and the extended sections below are present.
                DapWriter.Write(ms, DAPFeature.Picture | DAPFeature.Sabi | DAPFeature.SlidShow | DAPFeature.MusicLink,
                    tracks, playlists, null, DapBuilder.UnknownName_Song);
                file = ms.ToArray();
            }

            using (BinaryReader r = new BinaryReader(new MemoryStream(file)))
            {
                // header
                Assert.Equal(0x4244574Bu, r.ReadUInt32());
                // The second header dword is skipped.
                r.ReadUInt32();
                // Each table is described by a count word followed by a record-size word; the
                // sizes for artists, albums and playlists are skipped.
                ushort trackCount = r.ReadUInt16(), trackSize = r.ReadUInt16();
                ushort genreCount = r.ReadUInt16(), genreSize = r.ReadUInt16();
                ushort artistCount = r.ReadUInt16(); r.ReadUInt16();
                ushort albumCount = r.ReadUInt16(); r.ReadUInt16();
                ushort playlistCount = r.ReadUInt16(); r.ReadUInt16();
                ushort artCount = r.ReadUInt16(), artSize = r.ReadUInt16();
                Assert.Equal(3, trackCount);
                Assert.Equal(64, trackSize);
                Assert.Equal(3, genreCount);   // unknown, Jazz, Rock
                Assert.Equal(16, genreSize);
                Assert.Equal(3, artistCount);
                Assert.Equal(3, albumCount);
                Assert.Equal(1, playlistCount);
                Assert.Equal(5, artCount);     // "", two covers, two slideshow pictures
                Assert.Equal(20, artSize);

                // table of contents
                r.BaseStream.Position = 64;
                // 31 dwords are read from the table of contents at offset 64; only the entries
                // named below are used.
                uint[] toc = new uint[31];
                for (int i = 0; i < toc.Length; ++i) toc[i] = r.ReadUInt32();
                uint trackInfo = toc[0], titles = toc[1], longFolder = toc[4], longFile = toc[5];
                uint genreInfo = toc[7], genreTitles = toc[8], genreTracks = toc[9];
                uint albumInfo = toc[15], albumTitles = toc[16];
                uint playlistInfo = toc[20], playlistTitles = toc[21], playlistTracks = toc[22];
                uint artInfo = toc[23], artPaths = toc[24], exToc = toc[27];
                // The track records start at 192, 128 bytes past the start of the table of
                // contents.
                Assert.Equal(64u + 128u, trackInfo);

                // every song: its record, its strings, its album art entry
                string[] title = new string[trackCount];
                for (int i = 0; i < trackCount; ++i)
                {
                    // Each track record is 64 bytes, as trackSize says.
                    long rec = trackInfo + 64 * i;
                    // The title is at +20, the long folder at +44 and the long file name at +52,
                    // each resolved in its own string table.
                    title[i] = ReadStr(r, rec + 20, titles);
                    string folder = ReadStr(r, rec + 44, longFolder);
                    string fileName = ReadStr(r, rec + 52, longFile);
                    Assert.Equal(title[i] + ".mp3", fileName);
                    Assert.StartsWith("/Music/", folder);
                    // The art id word sits at +6, and the sabi position dword follows it at +8.
                    r.BaseStream.Position = rec + 6;
                    ushort artId = r.ReadUInt16();
                    Assert.Equal(5000u, r.ReadUInt32());
                    // Art records are 20 bytes, with the picture width in the first word and the
                    // path string at +4.
                    string pict = ReadStr(r, artInfo + 20 * artId + 4, artPaths);
                    r.BaseStream.Position = artInfo + 20 * artId;
                    Assert.Equal(220, r.ReadUInt16());
                    // Songs A and B share one cover entry; song C has another.
                    Assert.Equal(title[i] == "Song C" ? "art_cd/cd02.jpg" : "art_ab/ab01.jpg", pict);
                }
                // tracks are stored in album order: First (1, 2), then Second
                Assert.Equal(new[] { "Song A", "Song B", "Song C" }, title);

                // genres: each record's run of the genre track list
                Dictionary<string, string> genreOf = new Dictionary<string, string>();
                for (int g = 0; g < genreCount; ++g)
                {
                    // Genre records are 16 bytes: the name string at 0, a track count word at +10
                    // and, at +12, a dword offset into the genre track list.
                    long rec = genreInfo + 16 * g;
                    string name = ReadStr(r, rec, genreTitles);
                    r.BaseStream.Position = rec + 10;
                    ushort count = r.ReadUInt16();
                    uint offset = r.ReadUInt32();
                    for (int t = 0; t < count; ++t)
                    {
                        r.BaseStream.Position = genreTracks + offset + 2 * t;
                        // Each entry is a word index into the track records. Dictionary.Add throws
                        // if a song is listed under two genres.
                        genreOf.Add(title[r.ReadUInt16()], name);
                    }
                }
                // The first genre record holds the writer's unknown-genre name, which is why two
                // real genres give a count of three.
                Assert.Equal(DapBuilder.UnknownName_Song.Genre, ReadStr(r, genreInfo, genreTitles));
                Assert.Equal("Rock", genreOf["Song A"]);
                Assert.Equal("Rock", genreOf["Song B"]);
                Assert.Equal("Jazz", genreOf["Song C"]);
                // Album records are also 16 bytes. Records 1 and 2 hold First and Second; record 0
                // is not checked.
                Assert.Equal("First", ReadStr(r, albumInfo + 16, albumTitles));
                Assert.Equal("Second", ReadStr(r, albumInfo + 32, albumTitles));

                // playlist
                Assert.Equal("Favs", ReadStr(r, playlistInfo, playlistTitles));
                // As in the genre records, the track count is at +10 and the offset into the
                // playlist track list follows it.
                r.BaseStream.Position = playlistInfo + 10;
                Assert.Equal(2, r.ReadUInt16());
                r.BaseStream.Position = playlistTracks + r.ReadUInt32();
                // The entries keep playlist order, S3 then S1, as track indices.
                Assert.Equal("Song C", title[r.ReadUInt16()]);
                Assert.Equal("Song A", title[r.ReadUInt16()]);

                // extended browse TOC and the slide show playlists after it
                r.BaseStream.Position = exToc;
                // The first word at exToc is 292; the dword 8 bytes before exToc + 292 points to
                // the directory of extended sections.
                Assert.Equal(292, r.ReadUInt16());
                r.BaseStream.Position = exToc + 292 - 8;
                uint exDir = r.ReadUInt32();
                // Directory entries are 32 bytes each, and two of them follow.
                Assert.Equal(32, r.ReadUInt16());
                ushort exCount = r.ReadUInt16();
                Assert.Equal(2, exCount);      // MusicLink reverse indices, slide shows
                long end = 0;
                for (int e = 0; e < exCount; ++e)
                {
                    // Each entry gives a type, a list count, a data offset and a data size; the
                    // largest data + size marks where all the sections end.
                    r.BaseStream.Position = exDir + 32 * e;
                    ushort type = r.ReadUInt16();
                    ushort lists = r.ReadUInt16();
                    uint data = r.ReadUInt32();
                    uint size = r.ReadUInt32();
                    end = Math.Max(end, data + size);
                    // The entry that is not a slide show must be the music-link reverse index; its
                    // content is not read.
                    if (type != (ushort)DapExtensiblePlaylistType.SlideShow)
                    {
                        Assert.Equal((ushort)DapExtensiblePlaylistType.MLReverseIndex, type);
                        continue;
                    }
                    // At +24 the entry holds its string-table offset, relative to the section's
                    // data.
                    r.BaseStream.Position = exDir + 32 * e + 24;
                    uint strings = data + r.ReadUInt32();
                    Assert.Equal(3, lists);        // the empty one, album "First", playlist "Favs"
                    string[] expected = { "", "First", "Favs" };
                    string[] expectedPict = { null, "ss/first1.jpg", "ss/favs1.jpg" };
                    // Each slide-show list record is 16 bytes: a name string, a picture count at
                    // +8, a skipped word, then the offset of its first picture entry, relative to
                    // the section's data.
                    for (int l = 0; l < lists; ++l)
                    {
                        Assert.Equal(expected[l], ReadStr(r, data + 16 * l, strings));
                        r.BaseStream.Position = data + 16 * l + 8;
                        ushort count = r.ReadUInt16();
                        r.ReadUInt16();
                        uint first = r.ReadUInt32();
                        Assert.Equal(expectedPict[l] == null ? 0 : 1, count);
                        if (count == 1)
                        {
                            // A picture entry is an art id word, resolved through the same art
                            // table as the covers; the width 320 shows it is a slide-show picture.
                            r.BaseStream.Position = data + first;
                            ushort artId = r.ReadUInt16();
                            Assert.Equal(expectedPict[l], ReadStr(r, artInfo + 20 * artId + 4, artPaths));
                            r.BaseStream.Position = artInfo + 20 * artId;
                            Assert.Equal(320, r.ReadUInt16());
                        }
                    }
                }
                // the last section ends where the file ends
                Assert.Equal(file.Length, end);
            }
        }

        /// <summary>
        /// ATT_ID is 1004 for every row; subId marks the kind of XML under the key, which here is 1
        /// for albums, 2 for performers and 3 for tracks.
        /// </summary>
        private static void AddInfo(DataTable tbl, int subId, string key, string xml)
        {
            tbl.Rows.Add(1004, subId, key, xml);
        }

        [Fact]
        public void WwnAnswer_TwoDiscs_StringAndTrackTablesReadBack()
        {
            DataTable tbl = new DataTable("LASSO_INFO");
            tbl.Columns.Add("ATT_ID", typeof(int));
            tbl.Columns.Add("ATT_SUB_ID", typeof(int));
            tbl.Columns.Add("KEY", typeof(string));
            tbl.Columns.Add("STR_VALUE1", typeof(string));
            // AL1 lists T1 and T2 on its one disc and AL2 lists T3; both name performer P1 and
            // genre G1.
            AddInfo(tbl, 1, "AL1", "<album><title>Disc One</title><numDiscs>1</numDiscs><artistID>P1</artistID><genreCode>G1</genreCode><genreDesc>Pop</genreDesc>"
                + "<discs><disc><mediaNumber>1</mediaNumber><tracks><track><trackID>T1</trackID></track><track><trackID>T2</trackID></track></tracks></disc></discs></album>");
            AddInfo(tbl, 1, "AL2", "<album><title>Disc Two</title><numDiscs>1</numDiscs><artistID>P1</artistID><genreCode>G1</genreCode><genreDesc>Pop</genreDesc>"
                + "<discs><disc><mediaNumber>1</mediaNumber><tracks><track><trackID>T3</trackID></track></tracks></disc></discs></album>");
            AddInfo(tbl, 3, "T1", "<track><title>One</title><time>100</time></track>");
            AddInfo(tbl, 3, "T2", "<track><title>Two</title><time>200</time></track>");
            AddInfo(tbl, 3, "T3", "<track><title>Three</title><time>300</time></track>");
            AddInfo(tbl, 2, "P1", "<performer><performerName>Singer</performerName></performer>");

            Dictionary<string, WWNDataBuilder.CDTocEntry> tocs = new Dictionary<string, WWNDataBuilder.CDTocEntry>();
            // Each TOC string maps to its album and to media number 1.
            tocs.Add("1+150+20000", new WWNDataBuilder.CDTocEntry("1+150+20000", "AL1", 1, null));
            tocs.Add("1+150+30000", new WWNDataBuilder.CDTocEntry("1+150+30000", "AL2", 1, null));

            // A fresh folder named by a GUID, removed with all its contents in finally even when
            // an assertion fails.
            string dir = Path.Combine(Path.GetTempPath(), "DapTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string path = Path.Combine(dir, "dbupdateresponse.dap3");
                // "SER-42" is written as the serial, the predicate accepts every key, and an empty
                // array is passed for the existing masters.
                WWNDataBuilder.Write(path, tocs, tbl, "SER-42", delegate(string key) { return true; }, new Dap3TocMaster[0]);

                // Read parses the file just written into tables keyed by string-table index.
                Dap3TocMaster master = Dap3TocMaster.Read(path);
                // Records hold string indices: StringTable turns an index into its string, and
                // StringTableR turns a string into its index.
                Assert.Equal("SER-42", master.StringTable[master.Serial]);
                Assert.Equal(2, master.Tocs.Count);
                Dictionary<string, string> albumOfToc = new Dictionary<string, string>();
                foreach (LassoToc toc in master.Tocs.Values)
                {
                    // Add would throw on a duplicate, so each TOC string must appear only once.
                    albumOfToc.Add(master.StringTable[toc.ID], master.StringTable[toc.AlbumID]);
                    Assert.Equal(1, toc.MediaNum);
                }
                Assert.Equal("AL1", albumOfToc["1+150+20000"]);
                Assert.Equal("AL2", albumOfToc["1+150+30000"]);

                Assert.Equal(2, master.Albums.Count);
                LassoAlbum one = master.Albums[master.StringTableR["AL1"]];
                Assert.Equal("Disc One", master.StringTable[one.Title]);
                Assert.Equal("P1", master.StringTable[one.Performer]);
                List<string> trackIds = new List<string>();
                foreach (STRING id in master.AlbumTracks[one.Tracks]) trackIds.Add(master.StringTable[id]);
                Assert.Equal(new[] { "T1", "T2" }, trackIds);
                // The one disc's first track is at index 0 of the album's track list.
                Assert.Equal(new uint[] { 0 }, master.TrackIndices[one.FirstTrackByMedia]);
                LassoAlbum two = master.Albums[master.StringTableR["AL2"]];
                Assert.Equal("Disc Two", master.StringTable[two.Title]);

                Assert.Equal(3, master.Tracks.Count);
                LassoTrack t2 = master.Tracks[master.StringTableR["T2"]];
                Assert.Equal("Two", master.StringTable[t2.Title]);
                // T2's time of 200 comes from its XML. Its number 2 is its second place in AL1's
                // track list, since its own XML carries no number.
                Assert.Equal(200, t2.nTime);
                Assert.Equal(2, t2.nTrackNum);
                // Artist and genre records are keyed by the ids P1 and G1, and hold the names from
                // the performer XML and from the album's genreDesc.
                Assert.Equal("Singer", master.StringTable[master.Artists[master.StringTableR["P1"]].Name]);
                Assert.Equal("Pop", master.StringTable[master.Genres[master.StringTableR["G1"]].Name]);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
