/*
 * Defines T_PLAYLISTATT, a per-playlist attribute store. Each row ties one attribute and sub-ID to
 * a playlist. It carries five nullable integer and five nullable string slots, plus timestamp and
 * sync columns.
 */
using System.Data;

namespace Zalnodor.Music.Database.DataTables
{
  /// <summary>
  /// プレイリスト属性つまり、プレイリスト属性テーブルです。<br/>
  /// 属性は、文字列、整数を基本とし、それぞれ5個あるほか、<br/>
  /// 属性タイプによりフリーに使用可能です。<br/>
  /// </summary>
  public class T_PLAYLISTATT : InstantDataTable
  {
    /// <summary>
    /// PLAYLIST_ID, ATT_ID and ATT_SUB_ID are all marked PrimaryKey, so ATT_SUB_ID numbers repeated
    /// entries of one attribute within one playlist. TARGET_ID sits outside the key with 0 as its
    /// extra argument. In T_PLAYLIST, by contrast, TARGET_ID is part of the key.
    /// </summary>
    public T_PLAYLISTATT() : base("T_PLAYLISTATT", new System.Data.DataColumn[]{
      // Primary Key
      new StrColumn("PLAYLIST_ID", ColumnKindType.PrimaryKey),//プレイリストID
      new IntColumn("ATT_ID", ColumnKindType.PrimaryKey),//属性ID
      new IntColumn("ATT_SUB_ID", ColumnKindType.PrimaryKey, 0),//属性細別ID
      // AllowNull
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
      // other
      new StrColumn("CREATED", TableUtilitiy.CurrentTimestampStr),//作成日時
      new StrColumn("MODIFIED", TableUtilitiy.CurrentTimestampStr),//更新日時
      new StrColumn("SYNCHRONIZED", ""),//同期日時
      new IntColumn("TARGET_ID", 0),//ターゲットID
    })
    {
    }
  }
}
