/*
 * Declares an in-memory song table with a fixed column list and refills it from other rows. The
 * constructor passes the table name and every column to the InstantDataTable base. SONG_ID and
 * TARGET_ID carry the PrimaryKey flag, and the columns from _SOM_X through _AMG_INF_ALB_NAM carry
 * AllowNull. CopyFrom empties the table, then builds a new row of this schema for each source row.
 * It runs the shared standard copy, then the caller's delegates in order, adds the row, and
 * accepts all changes at the end. The delegates run after the standard copy, so any column they
 * write keeps the delegate's value.
 */
using System.Collections.Generic;
using System.Data;

using Zalnodor.Utility;

namespace Zalnodor.Music.Database.DataTables {
    /// <summary>
    /// Every column carries the Work flag, and only two columns, SONG_ID and TARGET_ID, carry
    /// PrimaryKey.
    /// </summary>
    public class SongSnapshotTable : InstantDataTable {
        
        /// <summary>
        /// The _SONG_ID_01 to _SONG_ID_36 columns come last and carry only Work, while the _SOM_X
        /// to _AMG_INF_ALB_NAM group above them also carries AllowNull. Date-like columns such as
        /// FILE_CREATE_DATE, CREATED, MODIFIED and FILE_DATE are declared as StrColumn, like the
        /// name columns, not with a date column type.
        /// </summary>
        public SongSnapshotTable()
            : base("SongSnapshotTable",
                   new IntColumn("PLAYLIST_NO", ColumnKindType.Work),
                   new StrColumn("SONG_ID", ColumnKindType.PrimaryKey |
                                            ColumnKindType.Work),
                   new IntColumn("TARGET_ID", ColumnKindType.PrimaryKey |
                                              ColumnKindType.Work),
                   new StrColumn("MASTER_SONG_ID", ColumnKindType.Work),
                   new StrColumn("IMPORT_FOLDER", ColumnKindType.Work),
                   new StrColumn("FILE_NAME", ColumnKindType.Work),
                   new IntColumn("FILE_SIZE", ColumnKindType.Work),
                   new StrColumn("FILE_CREATE_DATE", ColumnKindType.Work),
                   new StrColumn("FILE_EXT", ColumnKindType.Work),
                   new IntColumn("SAMPLE_RATE", ColumnKindType.Work),
                   new IntColumn("SAMPLE_BIT", ColumnKindType.Work),
                   new IntColumn("SAMPLE_CH", ColumnKindType.Work),
                   new IntColumn("DURATION", ColumnKindType.Work),
                   new StrColumn("ENC_TYPE", ColumnKindType.Work),
                   new BoolColumn("IS_VBR", ColumnKindType.Work),
                   new IntColumn("BIT_RATE", ColumnKindType.Work),
                   new StrColumn("SONG_NAME", ColumnKindType.Work),
                   new IntColumn("ALBUM_TRACK", ColumnKindType.Work),
                   new StrColumn("ALBUM_NAME", ColumnKindType.Work),
                   new StrColumn("ARTIST_NAME", ColumnKindType.Work),
                   new StrColumn("GENRE_NAME", ColumnKindType.Work),
                   new StrColumn("YEAR", ColumnKindType.Work),
                   new StrColumn("PUBLISHER", ColumnKindType.Work),
                   new StrColumn("AUTHOR_NAME", ColumnKindType.Work),
                   new StrColumn("COMPOSER_NAME", ColumnKindType.Work),
                   new StrColumn("CONDUCTOR_NAME", ColumnKindType.Work),
                   new StrColumn("WRITER_NAME", ColumnKindType.Work),
                   new StrColumn("DESCRIPTION", ColumnKindType.Work),
                   new BoolColumn("IS_PROTECTED", ColumnKindType.Work),
                   new IntColumn("USER_RATING", ColumnKindType.Work),
                   new StrColumn("PICT_ID", ColumnKindType.Work),
                   new StrColumn("TARGET_FOLDER", ColumnKindType.Work),
                   new StrColumn("CREATED", ColumnKindType.Work),
                   new StrColumn("MODIFIED", ColumnKindType.Work),
                   new StrColumn("SYNCHRONIZED", ColumnKindType.Work),
                   new IntColumn("SYNC_ACTION", ColumnKindType.Work),
                   new StrColumn("PLAYLIST_ID", ColumnKindType.Work),
                   new IntColumn("LISTSONG_ID", ColumnKindType.Work),
                   new StrColumn("PLAYLIST_NAME", ColumnKindType.Work),
                   new StrColumn("ALBUM_ARTIST_NAME", ColumnKindType.Work),
                   new StrColumn("FILE_DATE", ColumnKindType.Work),
                   new IntColumn("PLAY_STATUS", ColumnKindType.Work),
                   new IntColumn("_0", ColumnKindType.Work),
                   new IntColumn("_1", ColumnKindType.Work),
                   new IntColumn("_2", ColumnKindType.Work),
                   new IntColumn("_1001", ColumnKindType.Work),
                   new IntColumn("_1002", ColumnKindType.Work),
                   new IntColumn("_1003", ColumnKindType.Work),
                   new IntColumn("_1004", ColumnKindType.Work),
                   new IntColumn("_3", ColumnKindType.Work),
                   new IntColumn("_SOM_X", ColumnKindType.Work | ColumnKindType.AllowNull),
                   new IntColumn("_SOM_Y", ColumnKindType.Work | ColumnKindType.AllowNull),
                   new IntColumn("_ZAP_S", ColumnKindType.Work | ColumnKindType.AllowNull),
                   new IntColumn("_ANA_F", ColumnKindType.Work | ColumnKindType.AllowNull),
                   new IntColumn("_NRM_1", ColumnKindType.Work | ColumnKindType.AllowNull),
                   new IntColumn("_NRM_2", ColumnKindType.Work | ColumnKindType.AllowNull),
                   new IntColumn("_USR_ZAP_S", ColumnKindType.Work | ColumnKindType.AllowNull),
                   new IntColumn("_USR_ZAP_T", ColumnKindType.Work | ColumnKindType.AllowNull),
                   new IntColumn("_SOM_STAT", ColumnKindType.Work | ColumnKindType.AllowNull),
                   new IntColumn("_SN_ID", ColumnKindType.Work | ColumnKindType.AllowNull),
                   new IntColumn("_AMG_TRK_STS", ColumnKindType.Work | ColumnKindType.AllowNull),
                   new IntColumn("_AMG_TRK_STS_SORT", ColumnKindType.Work | ColumnKindType.AllowNull),
                   new StrColumn("_AMG_TRK_ID", ColumnKindType.Work | ColumnKindType.AllowNull),
                   new IntColumn("_AMG_ART_STS", ColumnKindType.Work | ColumnKindType.AllowNull),
                   new StrColumn("_AMG_ART_ID", ColumnKindType.Work | ColumnKindType.AllowNull),
                   new IntColumn("_AMG_ALB_STS", ColumnKindType.Work | ColumnKindType.AllowNull),
                   new StrColumn("_AMG_ALB_ID", ColumnKindType.Work | ColumnKindType.AllowNull),
                   new IntColumn("_AMG_INF_TRK_STS", ColumnKindType.Work | ColumnKindType.AllowNull),
                   new StrColumn("_AMG_INF_TRK_NAM", ColumnKindType.Work | ColumnKindType.AllowNull),
                   new IntColumn("_AMG_INF_ART_STS", ColumnKindType.Work | ColumnKindType.AllowNull),
                   new StrColumn("_AMG_INF_ART_NAM", ColumnKindType.Work | ColumnKindType.AllowNull),
                   new IntColumn("_AMG_INF_ALB_STS", ColumnKindType.Work | ColumnKindType.AllowNull),
                   new StrColumn("_AMG_INF_ALB_NAM", ColumnKindType.Work | ColumnKindType.AllowNull),
                   new StrColumn("_SONG_ID_01", ColumnKindType.Work),
                   new StrColumn("_SONG_ID_02", ColumnKindType.Work),
                   new StrColumn("_SONG_ID_03", ColumnKindType.Work),
                   new StrColumn("_SONG_ID_04", ColumnKindType.Work),
                   new StrColumn("_SONG_ID_05", ColumnKindType.Work),
                   new StrColumn("_SONG_ID_06", ColumnKindType.Work),
                   new StrColumn("_SONG_ID_07", ColumnKindType.Work),
                   new StrColumn("_SONG_ID_08", ColumnKindType.Work),
                   new StrColumn("_SONG_ID_09", ColumnKindType.Work),
                   new StrColumn("_SONG_ID_10", ColumnKindType.Work),
                   new StrColumn("_SONG_ID_11", ColumnKindType.Work),
                   new StrColumn("_SONG_ID_12", ColumnKindType.Work),
                   new StrColumn("_SONG_ID_13", ColumnKindType.Work),
                   new StrColumn("_SONG_ID_14", ColumnKindType.Work),
                   new StrColumn("_SONG_ID_15", ColumnKindType.Work),
                   new StrColumn("_SONG_ID_16", ColumnKindType.Work),
                   new StrColumn("_SONG_ID_17", ColumnKindType.Work),
                   new StrColumn("_SONG_ID_18", ColumnKindType.Work),
                   new StrColumn("_SONG_ID_19", ColumnKindType.Work),
                   new StrColumn("_SONG_ID_20", ColumnKindType.Work),
                   new StrColumn("_SONG_ID_21", ColumnKindType.Work),
                   new StrColumn("_SONG_ID_22", ColumnKindType.Work),
                   new StrColumn("_SONG_ID_23", ColumnKindType.Work),
                   new StrColumn("_SONG_ID_24", ColumnKindType.Work),
                   new StrColumn("_SONG_ID_25", ColumnKindType.Work),
                   new StrColumn("_SONG_ID_26", ColumnKindType.Work),
                   new StrColumn("_SONG_ID_27", ColumnKindType.Work),
                   new StrColumn("_SONG_ID_28", ColumnKindType.Work),
                   new StrColumn("_SONG_ID_29", ColumnKindType.Work),
                   new StrColumn("_SONG_ID_30", ColumnKindType.Work),
                   new StrColumn("_SONG_ID_31", ColumnKindType.Work),
                   new StrColumn("_SONG_ID_32", ColumnKindType.Work),
                   new StrColumn("_SONG_ID_33", ColumnKindType.Work),
                   new StrColumn("_SONG_ID_34", ColumnKindType.Work),
                   new StrColumn("_SONG_ID_35", ColumnKindType.Work),
                   new StrColumn("_SONG_ID_36", ColumnKindType.Work))
        {
        }

        /// <summary>
        /// 既存の DataRow リーダーからこのテーブルにコピーを行います
        /// </summary>
        /// <param name="rows">ソースデータの DataRow リーダー</param>
        /// <param name="customCopyFuncs">
        /// ソフト固有のコピー処理
        /// customCopyFuncs の第一引数はコピー先行データを第2引数はコピー元行データを指定すること
        /// </param>
        public void CopyFrom(IEnumerable<DataRow> rows, params SubDelegate<DataRow, DataRow>[] customCopyFuncs) {
            // Clearing first makes each call replace the table's contents rather than append to
            // them. DataRowCollection.Clear removes the rows outright, so they are not left behind
            // as Deleted rows. An empty source leaves the table empty.
            Rows.Clear();
            // The source is enumerated once, row by row, so a lazy query passed in is evaluated
            // here. Each source row yields one new row in this table.
            foreach (DataRow srcRow in rows) {
                // NewRow builds a detached row with this table's columns, so the copy steps below
                // can fill it before it joins the table.
                DataRow thsRow = NewRow();
                // The standard copy runs before every custom delegate, so a delegate finds the
                // standard values already in place and can read or overwrite them.
                TableUtilitiy.StandardRowCopy(thsRow, srcRow);
                // With no delegates passed, params supplies an empty array and this loop does
                // nothing. With several, they run in argument order, and a later one overwrites
                // any column an earlier one wrote.
                foreach (SubDelegate<DataRow, DataRow> sd in customCopyFuncs) {
                    // 他ソフト用データバインド
                    sd(thsRow, srcRow);
                }
                // The row is attached only after every copy step has filled it, so whatever checks
                // the table applies on add see the final values. If Add throws, the rows added so
                // far stay in the table, and AcceptChanges below is never reached.
                Rows.Add(thsRow);
            }
            // AcceptChanges marks every loaded row Unchanged, so a later GetChanges or RowState
            // check reports only edits made after this copy, not the load itself.
            AcceptChanges();
        }

    }

}
