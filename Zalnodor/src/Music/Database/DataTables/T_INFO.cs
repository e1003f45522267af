/*
 * Defines the T_INFO table as a fixed column array passed to the InstantDataTable base. Its layout
 * matches T_DBATT except for one extra string column in the key.
 */
using System.Data;

namespace Zalnodor.Music.Database.DataTables
{
  /// <summary>
  /// 情報つまり、情報テーブルです。<br/>
  /// </summary>
  public class T_INFO : InstantDataTable
  {
    /// <summary>
    /// KEY joins ATT_ID and ATT_SUB_ID as a third PrimaryKey column. One attribute and sub-ID pair
    /// can therefore hold any number of rows, each named by a different KEY string.
    /// </summary>
    public T_INFO() : base("T_INFO", new System.Data.DataColumn[]{
      // Primary Key
      new IntColumn("ATT_ID", ColumnKindType.PrimaryKey),//属性ID
      new IntColumn("ATT_SUB_ID", ColumnKindType.PrimaryKey, 0),//属性細別ID
      new StrColumn("KEY", ColumnKindType.PrimaryKey),//キー
      // other
      new IntColumn("INT_VALUE1", ColumnKindType.AllowNull),//整数値1
      new IntColumn("INT_VALUE2", ColumnKindType.AllowNull),//整数値2
      new IntColumn("INT_VALUE3", ColumnKindType.AllowNull),//整数値3
      new IntColumn("INT_VALUE4", ColumnKindType.AllowNull),//整数値4
      new IntColumn("INT_VALUE5", ColumnKindType.AllowNull),//整数値5
      new StrColumn("STR_VALUE1", ColumnKindType.AllowNull),//文字列値1
      new StrColumn("STR_VALUE2", ColumnKindType.AllowNull),//文字列値2
      new StrColumn("STR_VALUE3", ColumnKindType.AllowNull),//文字列値3
      new StrColumn("STR_VALUE4", ColumnKindType.AllowNull),//文字列値4
      new StrColumn("STR_VALUE5", ColumnKindType.AllowNull),//文字列値5
      new StrColumn("CREATED", TableUtilitiy.CurrentTimestampStr),//作成日時
      new StrColumn("MODIFIED", TableUtilitiy.CurrentTimestampStr),//更新日時
    })
    {
    }
  }
}
