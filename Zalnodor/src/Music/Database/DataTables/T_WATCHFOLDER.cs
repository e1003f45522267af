/*
 * Defines T_WATCHFOLDER, keyed by FOLDER_PATH alone, so each folder path appears in at most one
 * row. Each row also carries creation, modification and sync timestamp columns.
 */
using System.Data;

namespace Zalnodor.Music.Database.DataTables
{
  /// <summary>
  /// ウォッチングフォルダつまり、ウォッチングフォルダテーブルです。<br/>
  /// </summary>
  public class T_WATCHFOLDER : InstantDataTable
  {
    public T_WATCHFOLDER() : base("T_WATCHFOLDER", new System.Data.DataColumn[]{
      // Primary Key
      new StrColumn("FOLDER_PATH", ColumnKindType.PrimaryKey),//フォルダパス
      // other
      new StrColumn("CREATED", TableUtilitiy.CurrentTimestampStr),//作成日時
      new StrColumn("MODIFIED", TableUtilitiy.CurrentTimestampStr),//更新日時
      new StrColumn("SYNCHRONIZED", ""),//同期日時
    })
    {
    }
  }
}
