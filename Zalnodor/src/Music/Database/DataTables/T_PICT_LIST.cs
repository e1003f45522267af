using System.Data;

namespace Zalnodor.Music.Database.DataTables
{
  /// <summary>
  /// 画像リストつまり、画像リストテーブルです。<br/>
  /// 特定の楽曲に対する画像の情報を提供するためのテーブルです。<br/>
  /// 1つの画像リストに、画像シーケンスをキーとして<br/>
  /// 複数の画像を登録することができます。
  /// </summary>
  public class T_PICT_LIST: InstantDataTable
  {
    /// <summary>
    /// Maps a picture list to pictures. PICT_SEQ orders several pictures within one list, and
    /// PICT_ID refers to a T_PICT row. The full key also includes TARGET_ID.
    /// </summary>
    public T_PICT_LIST() : base("T_PICT_LIST", new System.Data.DataColumn[]{
      // Primary Key
      new StrColumn("PICT_LIST_ID", ColumnKindType.PrimaryKey),//画像リストID
      new IntColumn("PICT_SEQ", ColumnKindType.PrimaryKey),//画像シーケンス
      new IntColumn("TARGET_ID", ColumnKindType.PrimaryKey),//ターゲットID
      // other
      new StrColumn("PICT_ID"),//画像ID
    })
    {
    }
  }
}
