/*
 * Defines the T_DBATT table as one fixed column array handed to the InstantDataTable base
 * constructor. The class adds nothing of its own beyond that column list.
 */
using System.Data;

namespace Zalnodor.Music.Database.DataTables
{
  /// <summary>
  /// DB属性つまり、DB属性テーブルです。<br/>
  /// </summary>
  public class T_DBATT : InstantDataTable
  {
    /// <summary>
    /// ATT_ID and ATT_SUB_ID are both marked PrimaryKey, so one ATT_ID can have several rows told
    /// apart by ATT_SUB_ID. ATT_SUB_ID gets 0 as an extra argument. Each row carries five nullable
    /// integer slots and five nullable string slots.
    /// </summary>
    public T_DBATT() : base("T_DBATT", new System.Data.DataColumn[]{
      // Primary Key
      new IntColumn("ATT_ID", ColumnKindType.PrimaryKey),//属性ID
      new IntColumn("ATT_SUB_ID", ColumnKindType.PrimaryKey, 0),//属性細別ID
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
