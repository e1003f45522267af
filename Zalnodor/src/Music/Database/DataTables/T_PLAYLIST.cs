/*
 * Defines T_PLAYLIST, which holds playlist identity, name, timestamp and sync columns plus work
 * columns. The constructor only builds plain columns. SetAllExpression must be called later to
 * turn two of them into values drawn from child rows. That call needs the table to already have a
 * child relation named R_DYN_PLAYLIST.
 */
using System.Data;

namespace Zalnodor.Music.Database.DataTables
{
    /// <summary>
    /// プレイリストつまり、プレイリストテーブルです。<br/>
    /// プレイリストにより所属する楽曲を識別するための項目のみを持ち、<br/>
    /// 楽曲の情報を持たないテーブルです。
    /// </summary>
    public class T_PLAYLIST : InstantDataTable
    {
        /// <summary>
        /// PLAYLIST_ID and TARGET_ID are both marked PrimaryKey, so the same playlist ID can appear
        /// once for each TARGET_ID. In each tree work column, the number passed as the third
        /// argument equals the number in the column's name.
        /// </summary>
        public T_PLAYLIST() : base("T_PLAYLIST", new System.Data.DataColumn[]{
            // Primary Key
            new StrColumn("PLAYLIST_ID", ColumnKindType.PrimaryKey),//プレイリストID
            new IntColumn("TARGET_ID", ColumnKindType.PrimaryKey),//ターゲットID
            // other
            new StrColumn("PLAYLIST_NAME"),//プレイリスト名
            new StrColumn("CREATED", TableUtilitiy.CurrentTimestampStr),//作成日時
            new StrColumn("MODIFIED", TableUtilitiy.CurrentTimestampStr),//更新日時
            new StrColumn("SYNCHRONIZED", ""),//同期日時
            new IntColumn("SYNC_ACTION", 0),//同期処理タイプ 0:Create/Update, 1:Delete
            // WorkColumn (Tree)
            new IntColumn("_1", ColumnKindType.Work, 1),
            new IntColumn("_2001", ColumnKindType.Work, 2001),
            new IntColumn("_2002", ColumnKindType.Work, 2002),
            
            // WorkColumn (Config)
            // ワーク項目(ConfigDialog)
            new IntColumn("_CFD_ON", ColumnKindType.AllowNull|ColumnKindType.Work),//コントロールの有効／無効
            new IntColumn("_CFD_TIM", ColumnKindType.AllowNull|ColumnKindType.Work),//表示時間
            new IntColumn("_CFD_BPS", ColumnKindType.AllowNull|ColumnKindType.Work),//ビットレート
            new IntColumn("_CFD_BLD", ColumnKindType.AllowNull|ColumnKindType.Work),//ボリュームレンジ変更
            new IntColumn("_CFD_FSZ", ColumnKindType.AllowNull|ColumnKindType.Work),//ファイルサイズ
            new StrColumn("_CFD_FNM", ColumnKindType.AllowNull|ColumnKindType.Work),//ファイル名
            new StrColumn("_CFD_FTM", ColumnKindType.AllowNull|ColumnKindType.Work),//ファイル作成日時
            new StrColumn("_CFD_PTM", ColumnKindType.AllowNull|ColumnKindType.Work),//プレイリスト最終更新日時
            
            // ワーク項目(ConfigDialog+DynamicPlaylist)
            new IntColumn("_DYN_MOD", ColumnKindType.AllowNull|ColumnKindType.Work),//編集モード
            new StrColumn("_DYN_DAT", ColumnKindType.AllowNull|ColumnKindType.Work),//検索条件
        })
        {
        }
        
        /// <summary>
        /// Makes _DYN_MOD and _DYN_DAT computed columns that aggregate over child rows through
        /// R_DYN_PLAYLIST. Assigning the expression fails if that relation is not among this
        /// table's child relations. Max returns the largest child value: child INT_VALUE1 values of
        /// 2 and 5 give 5. A playlist with no child rows gets null.
        /// </summary>
        public void SetAllExpression()
        {
          // ワーク項目(ConfigDialog+DynamicPlaylist)
          Columns["_DYN_MOD"].Expression = "Max(Child(R_DYN_PLAYLIST).INT_VALUE1)";//編集モード
          // On a string column Max picks the highest value in sort order. A playlist with one
          // child row therefore simply shows that row's STR_VALUE1.
          Columns["_DYN_DAT"].Expression = "Max(Child(R_DYN_PLAYLIST).STR_VALUE1)";//検索条件
        }
    }
}
