/*
 * Declares a working song table whose columns match SongSnapshotTable by name and order, but with
 * looser null rules and three key columns. The base constructor receives the table name and the
 * fixed columns. The constructor body then appends the 36 _SONG_ID_nn columns in a loop instead of
 * listing them. Most columns carry AllowNull here, and several get an extra constructor argument.
 * Nothing shown ties the two column lists together, so the name-and-order match holds only while a
 * column added, renamed or reordered in one list is changed the same way in the other.
 */
namespace Zalnodor.Music.Database.DataTables {
    /// <summary>
    /// TargetAllSongWorkTable
    /// </summary>
    public class TargetAllSongWorkTable : InstantDataTable {

        /// <summary>
        /// Compared with SongSnapshotTable, _0 is a third PrimaryKey column beside SONG_ID and
        /// TARGET_ID. The only columns without AllowNull are those three key columns plus
        /// PLAYLIST_NO, PLAYLIST_ID, LISTSONG_ID, PLAYLIST_NAME, _1004 and _3. PLAYLIST_NO,
        /// TARGET_ID, LISTSONG_ID and _0 get 0 as a third constructor argument, and PLAYLIST_ID and
        /// PLAYLIST_NAME get an empty string. _1, _2, _3 and _1001 to _1004 each get the number
        /// that follows the underscore in their name, for example 1003 for _1003.
        /// </summary>
        public TargetAllSongWorkTable()
            : base("TargetAllSongWorkTable",
                   new IntColumn("PLAYLIST_NO", ColumnKindType.Work, 0),
                   new StrColumn("SONG_ID", ColumnKindType.PrimaryKey |
                                           ColumnKindType.Work),
                   new IntColumn("TARGET_ID", ColumnKindType.PrimaryKey |
                                              ColumnKindType.Work, 0),
                   new StrColumn("MASTER_SONG_ID", ColumnKindType.AllowNull |
                                                   ColumnKindType.Work),
                   new StrColumn("IMPORT_FOLDER", ColumnKindType.AllowNull |
                                                  ColumnKindType.Work),
                   new StrColumn("FILE_NAME", ColumnKindType.AllowNull |
                                              ColumnKindType.Work),
                   new IntColumn("FILE_SIZE", ColumnKindType.AllowNull |
                                              ColumnKindType.Work),
                   new StrColumn("FILE_CREATE_DATE", ColumnKindType.AllowNull |
                                                     ColumnKindType.Work),
                   new StrColumn("FILE_EXT", ColumnKindType.AllowNull |
                                             ColumnKindType.Work),
                   new IntColumn("SAMPLE_RATE", ColumnKindType.AllowNull |
                                                ColumnKindType.Work),
                   new IntColumn("SAMPLE_BIT", ColumnKindType.AllowNull |
                                               ColumnKindType.Work),
                   new IntColumn("SAMPLE_CH", ColumnKindType.AllowNull |
                                              ColumnKindType.Work),
                   new IntColumn("DURATION", ColumnKindType.AllowNull |
                                             ColumnKindType.Work),
                   new StrColumn("ENC_TYPE", ColumnKindType.AllowNull |
                                             ColumnKindType.Work),
                   new BoolColumn("IS_VBR", ColumnKindType.AllowNull |
                                            ColumnKindType.Work),
                   new IntColumn("BIT_RATE", ColumnKindType.AllowNull |
                                             ColumnKindType.Work),
                   new StrColumn("SONG_NAME", ColumnKindType.AllowNull |
                                              ColumnKindType.Work),
                   new IntColumn("ALBUM_TRACK", ColumnKindType.AllowNull |
                                                ColumnKindType.Work),
                   new StrColumn("ALBUM_NAME", ColumnKindType.AllowNull |
                                               ColumnKindType.Work),
                   new StrColumn("ARTIST_NAME", ColumnKindType.AllowNull |
                                                ColumnKindType.Work),
                   new StrColumn("GENRE_NAME", ColumnKindType.AllowNull |
                                               ColumnKindType.Work),
                   new StrColumn("YEAR", ColumnKindType.AllowNull |
                                         ColumnKindType.Work),
                   new StrColumn("PUBLISHER", ColumnKindType.AllowNull |
                                              ColumnKindType.Work),
                   new StrColumn("AUTHOR_NAME", ColumnKindType.AllowNull |
                                                ColumnKindType.Work),
                   new StrColumn("COMPOSER_NAME", ColumnKindType.AllowNull |
                                                  ColumnKindType.Work),
                   new StrColumn("CONDUCTOR_NAME", ColumnKindType.AllowNull |
                                                   ColumnKindType.Work),
                   new StrColumn("WRITER_NAME", ColumnKindType.AllowNull |
                                                ColumnKindType.Work),
                   new StrColumn("DESCRIPTION", ColumnKindType.AllowNull |
                                                ColumnKindType.Work),
                   new BoolColumn("IS_PROTECTED", ColumnKindType.AllowNull |
                                                  ColumnKindType.Work),
                   new IntColumn("USER_RATING", ColumnKindType.AllowNull |
                                                ColumnKindType.Work),
                   new StrColumn("PICT_ID", ColumnKindType.AllowNull |
                                            ColumnKindType.Work),
                   new StrColumn("TARGET_FOLDER", ColumnKindType.AllowNull |
                                                  ColumnKindType.Work),
                   new StrColumn("CREATED", ColumnKindType.AllowNull |
                                            ColumnKindType.Work),
                   new StrColumn("MODIFIED", ColumnKindType.AllowNull |
                                             ColumnKindType.Work),
                   new StrColumn("SYNCHRONIZED", ColumnKindType.AllowNull |
                                                 ColumnKindType.Work),
                   new IntColumn("SYNC_ACTION", ColumnKindType.AllowNull |
                                                ColumnKindType.Work),
                   new StrColumn("PLAYLIST_ID", ColumnKindType.Work, ""),
                   new IntColumn("LISTSONG_ID", ColumnKindType.Work, 0),
                   new StrColumn("PLAYLIST_NAME", ColumnKindType.Work, ""),
                   new StrColumn("ALBUM_ARTIST_NAME", ColumnKindType.AllowNull |
                                                      ColumnKindType.Work),
                   new StrColumn("FILE_DATE", ColumnKindType.AllowNull |
                                              ColumnKindType.Work),
                   new IntColumn("PLAY_STATUS", ColumnKindType.AllowNull |
                                                ColumnKindType.Work),
                   new IntColumn("_0", ColumnKindType.PrimaryKey |
                                       ColumnKindType.Work, 0),
                   new IntColumn("_1", ColumnKindType.AllowNull |
                                       ColumnKindType.Work, 1),
                   new IntColumn("_2", ColumnKindType.AllowNull |
                                       ColumnKindType.Work, 2),
                   new IntColumn("_1001", ColumnKindType.AllowNull |
                                          ColumnKindType.Work, 1001),
                   new IntColumn("_1002", ColumnKindType.AllowNull |
                                          ColumnKindType.Work, 1002),
                   new IntColumn("_1003", ColumnKindType.AllowNull |
                                          ColumnKindType.Work, 1003),
                   new IntColumn("_1004", ColumnKindType.Work, 1004),
                   new IntColumn("_3", ColumnKindType.Work, 3),
                   new IntColumn("_SOM_X", ColumnKindType.AllowNull |
                                                ColumnKindType.Work),
                   new IntColumn("_SOM_Y", ColumnKindType.AllowNull |
                                                ColumnKindType.Work),
                   new IntColumn("_ZAP_S", ColumnKindType.AllowNull |
                                                ColumnKindType.Work),
                   new IntColumn("_ANA_F", ColumnKindType.AllowNull |
                                                ColumnKindType.Work),
                   new IntColumn("_NRM_1", ColumnKindType.AllowNull |
                                                ColumnKindType.Work),
                   new IntColumn("_NRM_2", ColumnKindType.AllowNull |
                                                ColumnKindType.Work),
                   new IntColumn("_USR_ZAP_S", ColumnKindType.AllowNull |
                                                ColumnKindType.Work),
                   new IntColumn("_USR_ZAP_T", ColumnKindType.AllowNull |
                                                ColumnKindType.Work),
                   new IntColumn("_SOM_STAT", ColumnKindType.AllowNull |
                                                ColumnKindType.Work),
                   new IntColumn("_SN_ID", ColumnKindType.AllowNull |
                                                ColumnKindType.Work),
                   new IntColumn("_AMG_TRK_STS", ColumnKindType.AllowNull |
                                                ColumnKindType.Work),
                   new IntColumn("_AMG_TRK_STS_SORT", ColumnKindType.AllowNull |
                                                ColumnKindType.Work),
                   new StrColumn("_AMG_TRK_ID", ColumnKindType.AllowNull |
                                                ColumnKindType.Work),
                   new IntColumn("_AMG_ART_STS", ColumnKindType.AllowNull |
                                                ColumnKindType.Work),
                   new StrColumn("_AMG_ART_ID", ColumnKindType.AllowNull |
                                                ColumnKindType.Work),
                   new IntColumn("_AMG_ALB_STS", ColumnKindType.AllowNull |
                                                ColumnKindType.Work),
                   new StrColumn("_AMG_ALB_ID", ColumnKindType.AllowNull |
                                                ColumnKindType.Work),
                   new IntColumn("_AMG_INF_TRK_STS", ColumnKindType.AllowNull |
                                                ColumnKindType.Work),
                   new StrColumn("_AMG_INF_TRK_NAM", ColumnKindType.AllowNull |
                                                ColumnKindType.Work),
                   new IntColumn("_AMG_INF_ART_STS", ColumnKindType.AllowNull |
                                                ColumnKindType.Work),
                   new StrColumn("_AMG_INF_ART_NAM", ColumnKindType.AllowNull |
                                                ColumnKindType.Work),
                   new IntColumn("_AMG_INF_ALB_STS", ColumnKindType.AllowNull |
                                                ColumnKindType.Work),
                   new StrColumn("_AMG_INF_ALB_NAM", ColumnKindType.AllowNull |
                                                ColumnKindType.Work))
        {
            // SONG_ID_01 ... SONG_ID_36
            for (int songNo = 1; songNo <= 36; songNo++) {
                // The D02 format pads to two digits, so songNo 1 gives _SONG_ID_01 and 36 gives
                // _SONG_ID_36, the same names SongSnapshotTable lists by hand. Without the
                // padding, the first nine names would be _SONG_ID_1 to _SONG_ID_9 and would no
                // longer match.
                string colmName = string.Format("_SONG_ID_{0:D02}", songNo);
                // The constructor body runs after the base constructor has set up the fixed
                // columns, so these columns land after _AMG_INF_ALB_NAM, the same position as in
                // SongSnapshotTable. They carry AllowNull here but only Work there. Adding a name
                // that already exists in Columns makes DataColumnCollection.Add throw
                // DuplicateNameException, so these names must not also appear in the base list.
                Columns.Add(new StrColumn(colmName, ColumnKindType.AllowNull | ColumnKindType.Work));
            }
        }
    }
}
