/*
 * Gathers local song rows, online track lookups and album-from-track XML responses into linked
 * tables, then scores each song against the tracks of each found album. AddSong fills
 * TblSongTrack, SetTrack adds track-lookup fields to those rows, and SetAlbumTrackResponse loads
 * album, release and requested-track rows before calling ExecMatching. ExecMatching keeps, for
 * each song and album, the best-scoring track at or above the threshold in TblMatching, and
 * TblAlbumPoint sums and averages those points through a relation. Songs should be added and given
 * their track data before album responses arrive, because matching reads TblSongTrack as it stands
 * at that moment. dictFoundAlbums and AlbumTrackResponses carry state across responses.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Zalnodor.Music.Database;
using System.Xml;
using System.Xml.XPath;
using Zalnodor.Lasso;

namespace Zalnodor.Lasso
{
    /// <summary>
    /// Holds the matching tables and their relations. Callers read the public tables directly and
    /// call the methods to fill them.
    /// </summary>
    public class AlbumTrackMatchingDataSet : DataSet
    {
        /// <summary>
        /// Column names are readonly instance fields rather than constants, so every use goes
        /// through an instance: the shared static _ColName, or its alias ColName.
        /// </summary>
        public class ConstColName
        {
            /// <summary>
            /// AlbumID is a key column in most tables below, and the relations and the pruning in
            /// SetAlbumTrackResponse join on it.
            /// </summary>
            public readonly string AlbumID = "AlbumID";

            /// <summary>
            /// TrackID holds the track-lookup ID in TblSongTrack and the requested track ID (tId)
            /// in TblAlbumRequestedTrack.
            /// </summary>
            public readonly string TrackID = "TrackID";
            /// <summary>
            /// AlbumTrackID is the album-side track ID. It pairs with AlbumID to identify one track
            /// of one album.
            /// </summary>
            public readonly string AlbumTrackID = "AlbumTrackID";

            /// <summary>
            /// Both durations come from the XML "time" elements. ExecMatching compares the song's
            /// local DURATION against AlbumTrackDuration.
            /// </summary>
            public readonly string TrackDuration = "TrackDuration";
            public readonly string AlbumTrackDuration = "AlbumTrackDuration";

            /// <summary>
            /// Key titles and key names are stored next to the display values, and the scoring
            /// takes the better of the two comparisons.
            /// </summary>
            public readonly string TrackTitle = "TrackTitle";
            public readonly string TrackKeyTitle = "TrackKeyTitle";
            public readonly string AlbumTrackTitle = "AlbumTrackTitle";
            public readonly string AlbumTrackKeyTitle = "AlbumTrackKeyTitle";

            /// <summary>
            /// Track* artist fields come from SetTrack, AlbumTrack* from the album's per-track
            /// performers, and AlbumArtist* from the album element itself.
            /// </summary>
            public readonly string TrackArtistID = "TrackArtistID";
            public readonly string TrackArtistName = "TrackArtistName";
            public readonly string TrackArtistKeyName = "TrackArtistKeyName";
            public readonly string AlbumTrackArtistID = "AlbumTrackArtistID";
            public readonly string AlbumTrackArtistName = "AlbumTrackArtistName";
            public readonly string AlbumTrackArtistKeyName = "AlbumTrackArtistKeyName";
            public readonly string AlbumArtistID = "AlbumArtistID";
            public readonly string AlbumArtistName = "AlbumArtistName";
            public readonly string AlbumArtistKeyName = "AlbumArtistKeyName";

            public readonly string TrackGenreCode = "TrackGenreCode";
            public readonly string AlbumTrackGenreCode = "AlbumTrackGenreCode";

            /// <summary>
            /// Disk and track numbers here are 1-based counters assigned while reading the disc
            /// list, not values copied from the XML.
            /// </summary>
            public readonly string AlbumDiskNo = "AlbumDiskNo";
            public readonly string AlbumTrackNo = "AlbumTrackNo";

            public readonly string AlbumName = "AlbumName";
            public readonly string AlbumKeyName = "AlbumKeyName";

            /// <summary>
            /// AlbumReleaseYear is derived from AlbumReleaseDate by taking the text before the
            /// first space.
            /// </summary>
            public readonly string AlbumReleaseYear = "AlbumReleaseYear";
            public readonly string AlbumReleaseDate = "AlbumReleaseDate";
            public readonly string AlbumReleaseName = "AlbumReleaseName";

            /// <summary>
            /// These two columns hold XmlNode objects from a response document, so rows keep
            /// references into the XML kept in AlbumTrackResponses.
            /// </summary>
            public readonly string AlbumXMLNode = "AlbumXMLNode";
            public readonly string AlbumTrackXMLNode = "AlbumTrackXMLNode";

            // TblSongTrack
            public readonly string SONG_ID = "SONG_ID";
            /// <summary>
            /// DURATION through ARTIST_NAME are copied from the caller's song row in AddSong.
            /// </summary>
            public readonly string DURATION = "DURATION";
            public readonly string IMPORT_FOLDER = "IMPORT_FOLDER";
            public readonly string ALBUM_NAME = "ALBUM_NAME";
            public readonly string SONG_NAME = "SONG_NAME";
            public readonly string ALBUM_TRACK = "ALBUM_TRACK";
            public readonly string YEAR = "YEAR";
            /// <summary>
            /// Filled from the source column "PUBLISHER"; only this table column uses the spelling
            /// PUBLISHAR.
            /// </summary>
            public readonly string PUBLISHAR = "PUBLISHAR";
            public readonly string ARTIST_NAME = "ARTIST_NAME";
            /// <summary>
            /// TrackXML stores the whole track-lookup document passed to SetTrack.
            /// </summary>
            public readonly string TrackXML = "TrackXML";

            // TblMatching
            public readonly string Point = "Point";
            /// <summary>
            /// The Point_Album_Song_* columns record the weighted partial scores behind Point. The
            /// duration part has no column of its own but is included in Point.
            /// </summary>
            public readonly string Point_Album_Song_Title = "Point_Album_Song_Title";
            public readonly string Point_Album_Song_Album = "Point_Album_Song_Album";
            public readonly string Point_Album_Song_Artist = "Point_Album_Song_Artist";
            public readonly string Point_Album_Song_TrackNo = "Point_Album_Song_TrackNo";
            public readonly string Point_Album_Song_Year = "Point_Album_Song_Year";
            public readonly string Point_Album_Song_Publisher = "Point_Album_Song_Publisher";

            /// <summary>
            /// AlbumPoint and AveragePoint are expression columns over TblMatching.Point, set up in
            /// the constructor.
            /// </summary>
            public readonly string AlbumPoint = "AlbumPoint";
            public readonly string AveragePoint = "AveragePoint";
        }

        /// <summary>
        /// The static instance is needed because the table field initializers below are instance
        /// initializers that read it, and static initializers run before any instance is built.
        /// </summary>
        public static readonly ConstColName _ColName = new ConstColName();
        /// <summary>
        /// Instance alias of the same object, for callers that reach the names through a dataset
        /// instance.
        /// </summary>
        public readonly ConstColName ColName = _ColName;

        /// <summary>
        /// The first group of columns is filled by AddSong from the local song row; the Track*
        /// group and TrackXML are filled later by SetTrack.
        /// </summary>
        public readonly InstantDataTable TblSongTrack = new InstantDataTable("TblSongTrack", new DataColumn[] {
            new StrColumn(_ColName.SONG_ID, ColumnKindType.PrimaryKey),
            new IntColumn(_ColName.DURATION, 0),
            new StrColumn(_ColName.IMPORT_FOLDER, String.Empty),
            new StrColumn(_ColName.ALBUM_NAME, String.Empty),
            new StrColumn(_ColName.SONG_NAME, String.Empty),
            new IntColumn(_ColName.ALBUM_TRACK, 0),
            new StrColumn(_ColName.YEAR, String.Empty),
            new StrColumn(_ColName.PUBLISHAR, String.Empty),
            new StrColumn(_ColName.ARTIST_NAME, String.Empty),

            new StrColumn(_ColName.TrackID, String.Empty),
            new IntColumn(_ColName.TrackDuration, 0),
            new StrColumn(_ColName.TrackTitle, String.Empty),
            new StrColumn(_ColName.TrackKeyTitle, String.Empty),
            new StrColumn(_ColName.TrackArtistID, String.Empty),
            new StrColumn(_ColName.TrackArtistName, String.Empty),
            new StrColumn(_ColName.TrackArtistKeyName, String.Empty),
            new StrColumn(_ColName.TrackGenreCode, String.Empty),

            new DataColumn(_ColName.TrackXML, typeof(XmlDocument))
        });

        /// <summary>
        /// Holds one row per album and track pair found on the discs of a newly seen album in
        /// SetAlbumTrackResponse. This is the candidate set ExecMatching scores against.
        /// </summary>
        public readonly InstantDataTable TblAlbumTrack = new InstantDataTable("TblAlbumTrack", new DataColumn[] {
            new StrColumn(_ColName.AlbumID, ColumnKindType.PrimaryKey),
            new StrColumn(_ColName.AlbumTrackID, ColumnKindType.PrimaryKey),
            new IntColumn(_ColName.AlbumTrackDuration, 0),
            new StrColumn(_ColName.AlbumTrackTitle, String.Empty),
            new StrColumn(_ColName.AlbumTrackKeyTitle, String.Empty),
            new StrColumn(_ColName.AlbumTrackArtistID, String.Empty),
            new StrColumn(_ColName.AlbumTrackArtistName, String.Empty),
            new StrColumn(_ColName.AlbumTrackArtistKeyName, String.Empty),
            new StrColumn(_ColName.AlbumArtistID, String.Empty),
            new StrColumn(_ColName.AlbumArtistName, String.Empty),
            new StrColumn(_ColName.AlbumArtistKeyName, String.Empty),
            new StrColumn(_ColName.AlbumTrackGenreCode, String.Empty),
            new IntColumn(_ColName.AlbumDiskNo, 0),
            new IntColumn(_ColName.AlbumTrackNo, 0),
            new DataColumn(_ColName.AlbumTrackXMLNode, typeof(XmlNode)),
            new StrColumn(_ColName.AlbumName, String.Empty),
            new StrColumn(_ColName.AlbumKeyName, String.Empty),
            new DataColumn(_ColName.AlbumXMLNode, typeof(XmlNode))
        });

        /// <summary>
        /// Uses the MachingTable type so that the scratch tables in ExecMatching share its exact
        /// schema, which copyRow relies on when copying by column name.
        /// </summary>
        public readonly InstantDataTable TblMatching = new MachingTable();

        /// <summary>
        /// Exists only to give TblMatching and ExecMatching's per-song scratch tables one shared
        /// column layout.
        /// </summary>
        private class MachingTable : InstantDataTable
        {
            /// <summary>
            /// The three columns passed ColumnKindType.PrimaryKey identify a song, album and album
            /// track. Point and the partial scores follow, then display fields copied from the
            /// winning album track.
            /// </summary>
            public MachingTable() : base("TblMatching", new DataColumn[] {
                new StrColumn(_ColName.SONG_ID, ColumnKindType.PrimaryKey),
                new StrColumn(_ColName.AlbumID, ColumnKindType.PrimaryKey),
                new StrColumn(_ColName.AlbumTrackID, ColumnKindType.PrimaryKey),

                new IntColumn(_ColName.Point, 0),
                new IntColumn(_ColName.Point_Album_Song_Title, 0),
                new IntColumn(_ColName.Point_Album_Song_Album, 0),
                new IntColumn(_ColName.Point_Album_Song_Artist, 0),
                new IntColumn(_ColName.Point_Album_Song_TrackNo, 0),
                new IntColumn(_ColName.Point_Album_Song_Year, 0),
                new IntColumn(_ColName.Point_Album_Song_Publisher, 0),

                new StrColumn(_ColName.AlbumName, ""),
                new StrColumn(_ColName.AlbumTrackTitle, ""),
                new IntColumn(_ColName.AlbumTrackNo, 0)})
            { }
        }

        /// <summary>
        /// Maps each requested track ID (tId) to the album track ID (newTId) for an album, along
        /// with the media and track numbers taken from the response.
        /// </summary>
        public readonly InstantDataTable TblAlbumRequestedTrack = new InstantDataTable("TblAlbumRequestedTrack", new DataColumn[] {
            new StrColumn(_ColName.AlbumID, ColumnKindType.PrimaryKey),
            new StrColumn(_ColName.TrackID, ColumnKindType.PrimaryKey),
            new StrColumn(_ColName.AlbumTrackID, String.Empty),
            new IntColumn(_ColName.AlbumDiskNo, 0),
            new IntColumn(_ColName.AlbumTrackNo, 0)});

        /// <summary>
        /// Release rows are keyed together by album, date and label, and SetAlbumTrackResponse
        /// checks for an existing row before adding one.
        /// </summary>
        public readonly InstantDataTable TblAlbumRelease = new InstantDataTable("TblAlbumRelease",
            new DataColumn[] {
                new StrColumn(_ColName.AlbumID, ColumnKindType.PrimaryKey),
                new StrColumn(_ColName.AlbumReleaseDate, ColumnKindType.PrimaryKey),
                new StrColumn(_ColName.AlbumReleaseName, ColumnKindType.PrimaryKey),
                new StrColumn(_ColName.AlbumReleaseYear, String.Empty)
        });

        /// <summary>
        /// Records songs that already carry both a track ID and an album ID. AddSong writes them
        /// here instead of into TblSongTrack.
        /// </summary>
        public readonly InstantDataTable TblFixedInfo = new InstantDataTable("TblFixedInfo",
            new DataColumn[] {
                new StrColumn(_ColName.SONG_ID, ColumnKindType.PrimaryKey),
                new StrColumn(_ColName.AlbumID, String.Empty)
        });

        /// <summary>
        /// Holds every response document that had at least one usable album. The XmlNode values
        /// stored in TblAlbumTrack point into these documents.
        /// </summary>
        public readonly List<XmlDocument> AlbumTrackResponses = new List<XmlDocument>();

        /// <summary>
        /// キーはアルバムID
        /// </summary>
        public readonly Dictionary<string, object> dictFoundAlbums = new Dictionary<string, object>();

        /// <summary>
        /// Holds one row per album ID first seen in a response. ExecMatching takes its album list
        /// from this table, so removing a row here stops that album from being matched again.
        /// </summary>
        public readonly InstantDataTable TblAlbumPoint = new InstantDataTable("AlbumPointTable",
            new DataColumn[] {
                new StrColumn(_ColName.AlbumID),
                new IntColumn(_ColName.AlbumPoint, ColumnKindType.AllowNull),
                new IntColumn(_ColName.AveragePoint, ColumnKindType.AllowNull) });

        /// <summary>
        /// Tables must be added to the dataset before Relations.Add, because a DataRelation
        /// requires both of its tables to belong to the same DataSet.
        /// </summary>
        public AlbumTrackMatchingDataSet()
        {
            // Names the dataset after its runtime type, so a subclass gets its own name.
            DataSetName = GetType().Name;

            Tables.Add(TblSongTrack);
            Tables.Add(TblAlbumTrack);
            Tables.Add(TblMatching);
            Tables.Add(TblAlbumRequestedTrack);
            Tables.Add(TblAlbumRelease);
            Tables.Add(TblFixedInfo);
            Tables.Add(TblAlbumPoint);

            // Every relation is created with createConstraints set to false, so no unique or
            // foreign key constraints are added. Child rows may exist without a parent, and
            // removals do not cascade.
            Relations.Add("R_SONG2MATCH",
                new DataColumn[] { TblSongTrack.Columns[_ColName.SONG_ID] },
                new DataColumn[] { TblMatching.Columns[_ColName.SONG_ID] },
                false);

            // Links each match to the album track it chose, using the two-column key (AlbumID,
            // AlbumTrackID).
            Relations.Add("R_ALBUM2MATCH",
                new DataColumn[] { TblAlbumTrack.Columns[_ColName.AlbumID], TblAlbumTrack.Columns[_ColName.AlbumTrackID] },
                new DataColumn[] { TblMatching.Columns[_ColName.AlbumID], TblMatching.Columns[_ColName.AlbumTrackID] },
                false);

            // This is TblAlbumPoint's only child relation, which is what lets the unnamed "Child"
            // references in the expressions below resolve to it.
            Relations.Add("R_ALBUMPOINT2MATCH",
                new DataColumn[] { TblAlbumPoint.Columns[_ColName.AlbumID] },
                new DataColumn[] { TblMatching.Columns[_ColName.AlbumID] },
                false);

            // Links album tracks to requested-track rows by album and album track ID.
            Relations.Add("R_ALBUM2ALBUMREQUEAT",
                new DataColumn[] { TblAlbumTrack.Columns[_ColName.AlbumID], TblAlbumTrack.Columns[_ColName.AlbumTrackID] },
                new DataColumn[] { TblAlbumRequestedTrack.Columns[_ColName.AlbumID], TblAlbumRequestedTrack.Columns[_ColName.AlbumTrackID] },
                false);

            // The value becomes, for example, "Sum(Child.Point)". Adding a second child relation
            // to TblAlbumPoint would make "Child" ambiguous, and ADO.NET would reject the
            // expression.
            TblAlbumPoint.Columns[_ColName.AlbumPoint].Expression
                = String.Format("Sum(Child.{0})", _ColName.Point);
            TblAlbumPoint.Columns[_ColName.AveragePoint].Expression
                = String.Format("Avg(Child.{0})", _ColName.Point);
        }

        /// <summary>
        /// This hides DataSet.Clear rather than overriding it, so only calls made through this type
        /// also empty the response list and the album dictionary.
        /// </summary>
        public void Clear()
        {
            // Empties the stored response documents, then every table's rows, then the record of
            // seen album IDs. Relations and expression columns remain.
            AlbumTrackResponses.Clear();
            base.Clear();
            dictFoundAlbums.Clear();
        }

        /// <summary>
        /// Returns true when the song is added for matching, and false when it already has a
        /// non-empty "_AMG_TRK_ID". Such a song is also recorded in TblFixedInfo when its
        /// "_AMG_ALB_ID" is non-empty. The direct casts require the listed source columns to hold
        /// non-null values of the cast types.
        /// </summary>
        public bool AddSong(DataRow rowSong)
        {
            // 既にアルバムIDが取れている場合はテーブルに追加しない
            var tblRow = TblSongTrack.NewRow();
            // The row created just above is never added on this path, so it stays detached and is
            // discarded.
            if(!rowSong.IsNull("_AMG_TRK_ID") &&
                !string.IsNullOrEmpty((string)rowSong["_AMG_TRK_ID"]))
            {
                if(!rowSong.IsNull("_AMG_ALB_ID") &&
                    !string.IsNullOrEmpty((string)rowSong["_AMG_ALB_ID"]))
                {
                    // The song keeps its existing album ID here and is left out of all scoring.
                    var row = TblFixedInfo.NewRow();
                    row[_ColName.SONG_ID] = (string)rowSong["SONG_ID"];
                    row[_ColName.AlbumID] = (string)rowSong["_AMG_ALB_ID"];
                    TblFixedInfo.Rows.Add(row);
                    TblFixedInfo.AcceptChanges();
                }
                return false;
            }

            // 変更の可能性がある情報のみテーブルに追加する
            tblRow[_ColName.SONG_ID] = (string)rowSong["SONG_ID"];
            // Only the local metadata is copied here; the Track* columns are filled later by
            // SetTrack.
            tblRow[_ColName.SONG_NAME] = (string)rowSong["SONG_NAME"];
            tblRow[_ColName.DURATION] = (int)rowSong["DURATION"];
            tblRow[_ColName.IMPORT_FOLDER] = (string)rowSong["IMPORT_FOLDER"];
            tblRow[_ColName.ALBUM_NAME] = (string)rowSong["ALBUM_NAME"];
            tblRow[_ColName.ALBUM_TRACK] = (int)rowSong["ALBUM_TRACK"];
            tblRow[_ColName.YEAR] = (string)rowSong["YEAR"];
            // The source column is "PUBLISHER", while the target column is PUBLISHAR.
            tblRow[_ColName.PUBLISHAR] = (string)rowSong["PUBLISHER"];
            tblRow[_ColName.ARTIST_NAME] = (string)rowSong["ARTIST_NAME"];

            // Changes are accepted right away, so row states stay Unchanged and nothing in this
            // dataset tracks pending edits.
            TblSongTrack.Rows.Add(tblRow);
            TblSongTrack.AcceptChanges();
            return true;
        }

        /// <summary>
        /// Removes every TblSongTrack row with this SONG_ID and does nothing when none match. Rows
        /// in TblMatching or TblFixedInfo for the song are not touched, since the relations have no
        /// cascading constraints.
        /// </summary>
        public void RemoveSong(string songID)
        {
            // The ID is placed directly inside single quotes in the filter expression.
            var selectedRows = TblSongTrack.Select(
                String.Format("{0}='{1}'", _ColName.SONG_ID, songID));
            if (0 < selectedRows.Length)
            {
                foreach (var selectedRow in selectedRows)
                {
                    TblSongTrack.Rows.Remove(selectedRow);
                }
                TblSongTrack.AcceptChanges();
            }
        }

        /// <summary>
        /// Returns false without changing anything when trackID or title is empty or duration is
        /// negative. Otherwise it copies the track fields onto every TblSongTrack row for songID,
        /// and returns true only when at least one such row exists.
        /// </summary>
        public bool SetTrack(string songID, XmlDocument trackXML)
        {
            //アルバムトラックXMLの要素の取得が少々煩雑
            var trackID = XMLUtil.GetNodeValueIndirect(trackXML,
                        "/dmrResponse/track/trackID/text()");
            //トラックXMLが異常な場合は中断する
            if (String.IsNullOrEmpty(trackID))
            {
                //Error: トラック名補正XML異常
                return false;
            }

            // The performer, genre and key fields are optional: empty values are stored as they
            // are and simply score 0 in testValue.
            var performerID = XMLUtil.GetNodeValueIndirect(trackXML,
                        "/dmrResponse/track/performers/shortPerformer/ID/text()");
            var performerName = XMLUtil.GetNodeValueIndirect(trackXML,
                        "/dmrResponse/track/performers/shortPerformer/name/text()");
            var genreCode = XMLUtil.GetNodeValueIndirect(trackXML,
                        "/dmrResponse/track/genreCode/text()");

            var title = XMLUtil.GetNodeValueIndirect(trackXML,
                        "/dmrResponse/track/title/text()");
            // Uses the integer overload of GetNodeValueIndirect with a default of 0.
            var duration = XMLUtil.GetNodeValueIndirect(trackXML,
                        "/dmrResponse/track/time/text()", 0);
            var keyName = XMLUtil.GetNodeValueIndirect(trackXML,
                        "/dmrResponse/track/performers/shortPerformer/keyName/text()");
            var keyTitle = XMLUtil.GetNodeValueIndirect(trackXML,
                        "/dmrResponse/track/keyTitle/text()");

            if (String.IsNullOrEmpty(title) || duration < 0)
            {
                //Error: トラック名補正XML異常
                return false;
            }


            // When no row matches, the values are read and checked but stored nowhere, and the
            // method returns false.
            var selectedRows = TblSongTrack.Select(
                        String.Format("{0}='{1}'", _ColName.SONG_ID, songID));

            foreach (var selectedRow in selectedRows)
            {
                // BeginEdit and EndEdit group all nine assignments into a single edit of each row.
                selectedRow.BeginEdit();
                selectedRow[_ColName.TrackID] = trackID;
                selectedRow[_ColName.TrackDuration] = duration;
                selectedRow[_ColName.TrackTitle] = title;
                selectedRow[_ColName.TrackKeyTitle] = keyTitle;
                selectedRow[_ColName.TrackArtistID] = performerID;
                selectedRow[_ColName.TrackArtistName] = performerName;
                selectedRow[_ColName.TrackArtistKeyName] = keyName;
                selectedRow[_ColName.TrackGenreCode] = genreCode;
                selectedRow[_ColName.TrackXML] = trackXML;
                selectedRow.EndEdit();
            }
            TblSongTrack.AcceptChanges();

            return (0 < selectedRows.Length);
        }

        /// <summary>
        /// Returns true only if this response added at least one new album track row. In that case
        /// matching is rerun over all current albums, and albums left without a match are pruned
        /// from every album table.
        /// </summary>
        public bool SetAlbumTrackResponse(XmlDocument xmlReslut)
        {
            //アルバムトラックXMLの要素の取得が少々煩雑
            var albumsFromTracksNode = xmlReslut.SelectNodes(
                        @"/dmrResponse/albumsFromTracks/album[
                releases/release/releaseMedia != '' and
                releases/release/releaseMedia != 'DVD' and
                releases/release/releaseMedia != 'VHS']");

            // A response with no qualifying album is not stored in AlbumTrackResponses.
            if (albumsFromTracksNode.Count < 1)
            {
                return false;
            }

            AlbumTrackResponses.Add(xmlReslut);

            // Counts only TblAlbumTrack rows newly added by this call, which happens only for
            // albums seen for the first time.
            int navTrackCount = 0;
            // In XPath, a node-set comparison with != holds when any node differs, so the
            // selection tests each condition across all of an album's releases. An album whose
            // only medium is DVD is dropped; one with both DVD and VHS releases is kept.
            foreach (XmlNode albumNode in albumsFromTracksNode)
            {
                // The album fields come from child elements of the album node; artist values here
                // describe the album as a whole.
                var albumID = XMLUtil.GetNodeValueIndirect(albumNode, "albumID");
                var albumName = XMLUtil.GetNodeValueIndirect(albumNode, "title");
                var albumKeyName = XMLUtil.GetNodeValueIndirect(albumNode, "keyTitle");
                var albumArtistID = XMLUtil.GetNodeValueIndirect(albumNode, "artistID");
                var albumArtistName = XMLUtil.GetNodeValueIndirect(albumNode, "artistName");
                var albumArtistKeyName = XMLUtil.GetNodeValueIndirect(albumNode, "artistKeyName");

                // releaseDate is set for each release in the loop further down.
                var releaseDate = string.Empty;
                var releaseName = string.Empty;

                // 追加ステップ
                var exist = dictFoundAlbums.ContainsKey(albumID);
                // dictFoundAlbums is never pruned, so each album ID gets its TblAlbumPoint row
                // only on the first response that contains it.
                if(!exist)
                {
                    dictFoundAlbums.Add(albumID, null);

                    var tblAlbumPointRow = TblAlbumPoint.NewRow();
                    tblAlbumPointRow[_ColName.AlbumID] = albumID;
                    TblAlbumPoint.Rows.Add(tblAlbumPointRow);
                }

                // This check fails for an album that was seen before and then pruned for having no
                // matches. For example, if album A has no match after response 1, its point row is
                // removed, and when response 2 lists A again, no requested tracks are recorded for
                // it.
                if(0 < TblAlbumPoint.Select(String.Format("{0}='{1}'",
                    _ColName.AlbumID, albumID)).Length)
                {
                    // "../tracks/track" is the tracks list of the album's parent element, so every
                    // album in the response records the same set of requested-track pairs.
                    var trackNodes = albumNode.SelectNodes("../tracks/track");
                    foreach(XmlNode trackNode in trackNodes)
                    {
                        var requestedTrackID = XMLUtil.GetNodeValueIndirect(trackNode, "tId");
                        var trackID = XMLUtil.GetNodeValueIndirect(trackNode, "newTId");
                        // mediaNum and trackNum are read with a default of 0.
                        var mediaNo = XMLUtil.GetNodeValueIndirect(trackNode, "mediaNum", 0);
                        var trackNo = XMLUtil.GetNodeValueIndirect(trackNode, "trackNum", 0);

                        var tblRequestedTrack = TblAlbumRequestedTrack.NewRow();
                        tblRequestedTrack[_ColName.AlbumID] = albumID;
                        tblRequestedTrack[_ColName.TrackID] = requestedTrackID;
                        tblRequestedTrack[_ColName.AlbumTrackID] = trackID;
                        tblRequestedTrack[_ColName.AlbumDiskNo] = mediaNo;
                        tblRequestedTrack[_ColName.AlbumTrackNo] = trackNo;
                        TblAlbumRequestedTrack.Rows.Add(tblRequestedTrack);
                    }
                }

                // Track and release rows are built only for first-seen albums, so a later response
                // cannot add tracks to an album already known.
                if (!exist)
                {
                    // Disc numbers count disc nodes from 1, and every disc node advances the
                    // counter, even one with no usable tracks.
                    int discNum = 1;
                    var discNodes = albumNode.SelectNodes("discs/disc");
                    foreach (XmlNode discNode in discNodes)
                    {
                        // trackNum advances only when a row is added. For example, tracks T1, T2,
                        // T1 on one disc get numbers 1 and 2, and the repeated T1 is skipped
                        // without using a number.
                        int trackNum = 1;
                        // Only tracks that have a non-empty trackID element are read.
                        var trackNodes = discNode.SelectNodes("tracks/track[trackID != '']");
                        foreach (XmlNode trackNode in trackNodes)
                        {
                            var trackID = XMLUtil.GetNodeValueIndirect(trackNode, "trackID");
                            var duration
                                = XMLUtil.GetNodeValueIndirect(trackNode, "time", 0);
                            var title = XMLUtil.GetNodeValueIndirect(trackNode, "title");
                            var artistID = XMLUtil.GetNodeValueIndirect(trackNode,
                                        "performers/shortPerformer/ID/text()");
                            var artistName = XMLUtil.GetNodeValueIndirect(trackNode,
                                        "performers/shortPerformer/name/text()");
                            var genreCode = XMLUtil.GetNodeValueIndirect(trackNode,
                                        "genreCode/text()");
                            var trackKeyTitle = XMLUtil.GetNodeValueIndirect(trackNode, "keyTitle");
                            var artistKeyName = XMLUtil.GetNodeValueIndirect(trackNode,
                                        "performers/shortPerformer/keyName/text()");

                            // The album and track IDs are quoted into the filter to find an
                            // existing row for the same pair.
                            var rows = TblAlbumTrack.Select(String.Format("{0}='{1}' and {2}='{3}'",
                                _ColName.AlbumID, albumID, _ColName.AlbumTrackID, trackID));
                            if (rows.Length < 1)
                            {
                                var row = TblAlbumTrack.NewRow();

                                row[_ColName.AlbumID] = albumID;
                                row[_ColName.AlbumTrackID] = trackID;
                                row[_ColName.AlbumTrackDuration] = duration;
                                row[_ColName.AlbumTrackTitle] = title;
                                row[_ColName.AlbumTrackArtistID] = artistID;
                                row[_ColName.AlbumTrackArtistName] = artistName;
                                row[_ColName.AlbumTrackGenreCode] = genreCode;
                                row[_ColName.AlbumDiskNo] = discNum;
                                row[_ColName.AlbumTrackNo] = trackNum;
                                // Stores the XML nodes themselves, not copies of their text, so
                                // the response document must stay alive while these rows are used.
                                row[_ColName.AlbumTrackXMLNode] = trackNode;
                                row[_ColName.AlbumName] = albumName;
                                row[_ColName.AlbumXMLNode] = albumNode;
                                row[_ColName.AlbumTrackKeyTitle] = trackKeyTitle;
                                row[_ColName.AlbumTrackArtistKeyName] = artistKeyName;
                                row[_ColName.AlbumKeyName] = albumKeyName;
                                row[_ColName.AlbumArtistID] = albumArtistID;
                                row[_ColName.AlbumArtistName] = albumArtistName;
                                row[_ColName.AlbumArtistKeyName] = albumArtistKeyName;

                                TblAlbumTrack.Rows.Add(row);
                                ++navTrackCount;
                                ++trackNum;
                            }
                        }
                        ++discNum;
                    }
                    // Here each release is tested on its own releaseMedia, unlike the album-level
                    // filter above.
                    var releaseNodes = albumNode.SelectNodes(@"releases/release[
                releaseMedia != '' and
                releaseMedia != 'DVD' and
                releaseMedia != 'VHS']");
                    foreach (XmlNode releaseNode in releaseNodes)
                    {
                        var releaseLabel = XMLUtil.GetNodeValueIndirect(releaseNode, "releaseLabel");
                        releaseDate = XMLUtil.GetNodeValueIndirect(releaseNode, "date");
                        // The escaped values are used only to build the filter; the raw label and
                        // date are what get stored.
                        var whereReleaseDate = TableUtilitiy.dbEsc(releaseDate, false);
                        var whereReleaseLabel = TableUtilitiy.dbEsc(releaseLabel, false);
                        var rowsRelease = TblAlbumRelease.Select(String.Format(
                                "{0}='{1}' and {2}='{3}' and {4}='{5}'",
                                _ColName.AlbumID, albumID,
                                _ColName.AlbumReleaseDate, whereReleaseDate,
                                _ColName.AlbumReleaseName, whereReleaseLabel));
                        if (rowsRelease.Length < 1)
                        {
                            var rowRelease = TblAlbumRelease.NewRow();
                            var releaseYear = string.Empty;
                            // Split always returns at least one element, so the year is the text
                            // before the first space, the whole date when it has no space, or
                            // empty for an empty date.
                            var splitDate = releaseDate.Split(' ');
                            if (0 < splitDate.Length)
                            {
                                releaseYear = splitDate[0];
                            }

                            rowRelease[_ColName.AlbumID] = albumID;
                            rowRelease[_ColName.AlbumReleaseName] = releaseLabel;
                            rowRelease[_ColName.AlbumReleaseDate] = releaseDate;
                            rowRelease[_ColName.AlbumReleaseYear] = releaseYear;

                            TblAlbumRelease.Rows.Add(rowRelease);
                        }
                    }
                }
            }

            // Accepts all additions made while reading the response before scoring starts.
            TblAlbumPoint.AcceptChanges();
            TblAlbumTrack.AcceptChanges();
            TblAlbumRelease.AcceptChanges();
            TblAlbumRequestedTrack.AcceptChanges();

            // When nothing new was added, the previous matching and tables are left as they are.
            if (0 < navTrackCount)
            {
                // Rescores every album still in TblAlbumPoint, including ones kept from earlier
                // responses, against the current songs.
                ExecMatching();

                // Collects each album ID that has at least one row in TblMatching, meaning at
                // least one song reached the match threshold there.
                var matchedAlbums = new Dictionary<string, object>();
                foreach (DataRow matchingRow in TblMatching.Rows)
                {
                    var albumID = (string)matchingRow[ColName.AlbumID];
                    if (!matchedAlbums.ContainsKey(albumID))
                    {
                        matchedAlbums.Add(albumID, null);
                    }
                }

                // Removing point rows here also takes those albums out of future ExecMatching
                // runs. Their IDs stay in dictFoundAlbums, so they are never loaded again.
                var albumTables = new DataTable[] {
                    TblAlbumPoint, TblAlbumRelease, TblAlbumRequestedTrack, TblMatching, TblAlbumTrack };
                foreach (var albumTable in albumTables)
                {
                    // Select() returns a snapshot array, which lets rows be removed while looping;
                    // removing while enumerating Rows directly would throw.
                    foreach (var row in albumTable.Select())
                    {
                        var albumID = (string)row[ColName.AlbumID];
                        if (!matchedAlbums.ContainsKey(albumID))
                        {
                            albumTable.Rows.Remove(row);
                        }
                    }
                    albumTable.AcceptChanges();
                }
            }

            // Returns true even when every album from this response has just been pruned.
            return (0 < navTrackCount);
        }

        /// <summary>
        /// Runs the string comparison with the n-gram fallback turned on.
        /// </summary>
        private static int testValue(string str1, string str2)
        {
            return testValue(str1, str2, true);
        }

        /// <summary>
        /// Scores 0 when either string is empty, 11 when they are equal ignoring case, and 10 when
        /// the shorter one is contained in the longer. With n-gram enabled, it also scores 10 for a
        /// bigram score of at least 0.7, or for a score of at least 0.5 when the strings are equal
        /// once spaces are removed. Everything else scores 0.
        /// </summary>
        private static int testValue(string str1, string str2, bool useNGram)
        {
            if (String.IsNullOrEmpty(str1)
                || String.IsNullOrEmpty(str2))
            {
                return 0;
            }
            int value = 0;
            str1 = str1.ToUpper();
            str2 = str2.ToUpper();
            if (str1 == str2)
            {
                value = 11;
            }
            else
            {
                // Swaps the strings so str1 is the shorter one, making the containment test
                // order-independent. For example, "LOVE" against "LOVE SONG" scores 10.
                if (str1.Length > str2.Length)
                {
                    var strTemp = str1;
                    str1 = str2;
                    str2 = strTemp;
                }
                if (str2.Contains(str1))
                {
                    value = 10;
                }
                else if (useNGram)
                {
                    float point = Ngram.Compare(2, str1, str2);
                    if (point >= 0.7)
                    {
                        value = 10;
                    }
                    else if (point >= 0.5)
                    {
                        // Removes both ASCII spaces and full-width spaces, so "AB CD" and "ABCD"
                        // count as equal at this step. The step is reached only when the bigram
                        // score falls between 0.5 and 0.7.
                        str1 = str1.Replace(" ", string.Empty).Replace("　", string.Empty);
                        str2 = str2.Replace(" ", string.Empty).Replace("　", string.Empty);
                        if (str1 == str2)
                        {
                            value = 10;
                        }
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Returns 11 only when both numbers are non-zero and equal, so an unknown track number of
        /// 0 never counts as a match.
        /// </summary>
        private static int testValue(int n1, int n2)
        {
            if (n1 == 0
                || n2 == 0)
            {
                return 0;
            }
            if (n1 != n2)
            {
                return 0;
            }
            return 11;
        }

        /// <summary>
        /// Rebuilds TblMatching from scratch: for each album in TblAlbumPoint and each song, every
        /// track of that album is scored, and only the song's best track at or above the threshold
        /// is kept. TblMatching therefore holds at most one row per song and album pair.
        /// </summary>
        public void ExecMatching()
        {
            TblMatching.Clear();

            var albumIDs = new List<string>();
            foreach(DataRow row in TblAlbumPoint.Rows)
            {
                albumIDs.Add((string)row[_ColName.AlbumID]);
            }

            foreach(string albumID in albumIDs)
            {
                foreach(DataRow song in TblSongTrack.Rows)
                {
                    // A new scratch table is created for each song and album pair, so candidates
                    // never mix between songs.
                    var rowMatching = new MachingTable();

                    var songID = (string)song[_ColName.SONG_ID];

                    var songName = (string)song[_ColName.SONG_NAME];
                    var songArtist = (string)song[_ColName.ARTIST_NAME];
                    var songAlbum = (string)song[_ColName.ALBUM_NAME];
                    var songTrack = (int)song[_ColName.ALBUM_TRACK];
                    var songDuration = (int)song[_ColName.DURATION];
                    var songYear = (string)song[_ColName.YEAR];
                    var songPublisher = (string)song[_ColName.PUBLISHAR];

                    // These Track* values are the ones written by SetTrack, and they are compared
                    // with the album's titles and artist names.
                    var songTrackTitle = (string)song[_ColName.TrackTitle];
                    var songTrackKeyTitle = (string)song[_ColName.TrackKeyTitle];
                    var songTrackArtistName = (string)song[_ColName.TrackArtistName];
                    var songTrackArtistKeyName = (string)song[_ColName.TrackArtistKeyName];


                    var trackRows = TblAlbumTrack.Select(String.Format("{0}='{1}'", _ColName.AlbumID, albumID));
                    foreach (DataRow track in trackRows)
                    {
                        var trackID = (string)track[_ColName.AlbumTrackID];
                        var trackTitle = (string)track[_ColName.AlbumTrackTitle];
                        var trackKeyTitle = (string)track[_ColName.AlbumTrackKeyTitle];
                        var trackDuration = (int)track[_ColName.AlbumTrackDuration];
                        var trackNumber = (int)track[_ColName.AlbumTrackNo];

                        var albumName = (string)track[_ColName.AlbumName];
                        var albumKeyName = (string)track[_ColName.AlbumKeyName];

                        var albumArtistName = (string)track[_ColName.AlbumArtistName];
                        var albumArtistKeyName = (string)track[_ColName.AlbumArtistKeyName];

                        var albumTrackArtistName = (string)track[_ColName.AlbumTrackArtistName];
                        var albumTrackArtistKeyName = (string)track[_ColName.AlbumTrackArtistKeyName];


                        var matchRow = rowMatching.NewRow();
                        matchRow[_ColName.SONG_ID] = songID;
                        matchRow[_ColName.AlbumID] = albumID;
                        matchRow[_ColName.AlbumTrackID] = trackID;

                        int pointSongAlbum = 0;
                        int pointSongTrackNo = 0;
                        int pointSongArtist = 0;
                        int pointSongYear = 0;
                        int pointSongPublisher = 0;
                        int pointSongDuration = 0;

                        int pointSongTitle = 0;
                        // Compares the local song name with the album track's title and key title,
                        // keeping the higher score.
                        pointSongTitle = testValue(songName, trackTitle);
                        pointSongTitle = Math.Max(pointSongTitle, testValue(songName, trackKeyTitle));
                        int pointTrackTitle = 0;
                        // Compares the looked-up track title with the album title, and the key
                        // title with the key title.
                        pointTrackTitle = testValue(songTrackTitle, trackTitle);
                        pointTrackTitle = Math.Max(pointTrackTitle, testValue(songTrackKeyTitle, trackKeyTitle));
                        int pointSongTitleMax = Math.Max(
                            pointSongTitle,
                            pointTrackTitle);

                        // The title weight of 15 gives 165 for an exact match, 150 for a near
                        // match, and 0 for no match.
                        pointSongTitleMax *= 15;

                        int pointSongTrackArtist = 0;
                        pointSongTrackArtist = testValue(songArtist, albumTrackArtistName);
                        pointSongTrackArtist = Math.Max(pointSongTrackArtist, testValue(songArtist, albumTrackArtistKeyName));
                        int pointSongTrackArtist2 = 0;
                        pointSongTrackArtist2 = testValue(songTrackArtistName, albumTrackArtistName);
                        pointSongTrackArtist2 = Math.Max(pointSongTrackArtist2, testValue(songTrackArtistKeyName, albumTrackArtistKeyName));

                        int pointSongAlbumArtist = 0;
                        pointSongAlbumArtist = testValue(songArtist, albumArtistName);
                        pointSongAlbumArtist = Math.Max(pointSongAlbumArtist, testValue(songArtist, albumArtistKeyName));

                        // The artist score is the best of three comparisons: the local artist
                        // against the track performer, the looked-up performer against the track
                        // performer, and the local artist against the album artist. Its weight of
                        // 12 gives 132 or 120.
                        pointSongArtist = Math.Max(Math.Max(
                            pointSongTrackArtist,
                            pointSongTrackArtist2),
                            pointSongAlbumArtist);
                        pointSongArtist *= 12;

                        pointSongAlbum = testValue(songAlbum, albumName);
                        pointSongAlbum = Math.Max(pointSongAlbum, testValue(songAlbum, albumKeyName));
                        // The album name weight of 10 gives 110 or 100.
                        pointSongAlbum *= 10;

                        // A matching non-zero track number scores 11 × 11 = 121.
                        pointSongTrackNo = testValue(songTrack, trackNumber) * 11;
                        // Duration is scored only when the track number matched. If the durations
                        // then differ by more than 2, the track-number points are removed as well.
                        if (pointSongTrackNo != 0)
                        {
                            if (songDuration == trackDuration)
                            {
                                pointSongDuration = 110;
                            }
                            else if (Math.Abs(songDuration - trackDuration) <= 2)
                            {
                                pointSongDuration = 100;
                            }
                            else
                            {
                                pointSongTrackNo = 0;
                            }
                        }

                        pointSongYear = 0;
                        pointSongPublisher = 0;
                        // This loop reads every row in TblAlbumRelease, not only the rows for
                        // albumID, and a single qualifying row is enough to set each point.
                        foreach (DataRow releaseRow in TblAlbumRelease.Rows)
                        {
                            var dbYear = (string)releaseRow[_ColName.AlbumReleaseYear];
                            // The year matches only on exact string equality with the derived
                            // release year, and only when the song's year is not empty.
                            if((songYear != String.Empty) && (songYear == dbYear))
                            {
                                pointSongYear = 2;
                            }
                            if(0 < testValue(songPublisher, (string)releaseRow[_ColName.AlbumReleaseName]))
                            {
                                pointSongPublisher = 1;
                            }
                        }

                        // For example, title 165 + album 110 + artist 120 = 395, which passes;
                        // title 165 + artist 132 alone is 297, which fails.
                        int v
                            = pointSongTitleMax
                            + pointSongAlbum
                            + pointSongArtist
                            + pointSongTrackNo
                            + pointSongYear
                            + pointSongPublisher
                            + pointSongDuration;

                        // With no title match, a candidate is kept only if artist, album and track
                        // number all match and the duration is exact. For example, 100 + 120 + 121
                        // + 110 = 451.
                        if (pointSongTitleMax == 0)
                        {
                            if (pointSongArtist == 0
                                || pointSongAlbum == 0
                                || pointSongTrackNo == 0
                                || pointSongDuration != 110)
                            {
                                v = 0;
                            }
                        }
                        // At this threshold, a title match on its own can never be enough; at
                        // least two other strong parts are needed alongside it.
                        const int MatchPoint = 331;

                        if (v >= MatchPoint)
                        {
                            // Candidates below the threshold are never added, so every scratch row
                            // already meets it.
                            matchRow[_ColName.Point] = v;
                            matchRow[_ColName.AlbumName] = albumName;
                            matchRow[_ColName.AlbumTrackTitle] = trackTitle;
                            matchRow[_ColName.AlbumTrackNo] = trackNumber;
                            matchRow[_ColName.Point_Album_Song_Title] = pointSongTitleMax;
                            matchRow[_ColName.Point_Album_Song_Album] = pointSongAlbum;
                            matchRow[_ColName.Point_Album_Song_Artist] = pointSongArtist;
                            matchRow[_ColName.Point_Album_Song_TrackNo] = pointSongTrackNo;
                            matchRow[_ColName.Point_Album_Song_Year] = pointSongYear;
                            matchRow[_ColName.Point_Album_Song_Publisher] = pointSongPublisher;

                            rowMatching.Rows.Add(matchRow);
                        }
                    }

                    // Sorts the candidates by Point in descending order, and the first row is
                    // copied as the song's match for this album.
                    DataRow[] rowMatchings = rowMatching.Select(String.Empty,
                        String.Format("{0} desc", _ColName.Point));
                    if (0 < rowMatchings.Length)
                    {
                        var addRow = TblMatching.NewRow();
                        // copyRow copies by column name, which works because the scratch table and
                        // TblMatching are both MachingTable.
                        copyRow(addRow, rowMatchings[0]);
                        TblMatching.Rows.Add(addRow);
                        TblMatching.AcceptChanges();
                    }
                }
            }
        }

        /// <summary>
        /// Copies every column of the source row's table by name, so the destination must have a
        /// column with each of those names.
        /// </summary>
        private static void copyRow(DataRow rDst, DataRow rSrc)
        {
            foreach(DataColumn column in rSrc.Table.Columns)
            {
                rDst[column.ColumnName] = rSrc[column];
            }
        }
    }
}
