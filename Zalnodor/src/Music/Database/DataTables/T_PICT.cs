using System.Data;

namespace Zalnodor.Music.Database.DataTables
{
  /// <summary>
  /// 画像つまり、画像テーブルです。<br/>
  /// </summary>
  public class T_PICT : InstantDataTable
  {
    /// <summary>
    /// Keyed only by PICT_ID. PICT_DATA holds the raw image bytes, and PICT_TYPE defaults to 0; 3
    /// marks a front cover.
    /// </summary>
    public T_PICT() : base("T_PICT", new System.Data.DataColumn[]{
      // Primary Key
      new StrColumn("PICT_ID", ColumnKindType.PrimaryKey),//画像ID
      // other
      new IntColumn("PICT_WIDTH"),//画像幅
      new IntColumn("PICT_HEIGHT"),//画像高
      new StrColumn("CONTENT_TYPE", ""),//コンテンツ型
      new IntColumn("PICT_TYPE", 0),//画像型 3:FRONT_COVER
      new StrColumn("DESCRIPTION", ""),//画像説明
      new IntColumn("PICT_SIZE"),//画像サイズ
      new BlobColumn("PICT_DATA"),//画像データバイト列
      new StrColumn("CREATED", TableUtilitiy.CurrentTimestampStr),//作成日時
      new StrColumn("MODIFIED", TableUtilitiy.CurrentTimestampStr),//更新日時
    })
    {
    }
  }
}
