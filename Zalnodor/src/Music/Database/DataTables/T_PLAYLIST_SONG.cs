/*
 * Defines T_PLAYLIST_SONG, which links songs to playlists and carries many work columns that
 * mirror data held on other rows. After construction those work columns are plain nullable
 * columns. SetAllExpression turns them into computed columns read from the parent row through
 * R_PLAYLIST_SONG, and PLAYLIST_NAME through R_PLAYLIST. It also splits SONG_ID into one column
 * per character. ClearAllExpression removes every one of those expressions over the same column
 * set, and _bSetExpression records which of the two last finished. The column lists in the
 * constructor and both methods must stay in step.
 */
using System.Data;

namespace Zalnodor.Music.Database.DataTables
{
  /// <summary>
  /// プレイリスト楽曲つまり、プレイリスト楽曲テーブルです。<br/>
  /// </summary>
  public class T_PLAYLIST_SONG : InstantDataTable
  {
    /// <summary>
    /// True after SetAllExpression completes and false after ClearAllExpression completes; it
    /// starts false. Each method sets it only as its final step. If either method throws part-way,
    /// the flag keeps its earlier value even though some columns have already changed.
    /// </summary>
    public bool _bSetExpression;

    /// <summary>
    /// Four columns are marked PrimaryKey: SONG_ID, TARGET_ID, PLAYLIST_ID and LISTSONG_ID, split
    /// across the array with work columns between them. A song can therefore be in many playlists,
    /// and more than once in one playlist under different LISTSONG_ID values. PLAYLIST_NO is an
    /// ordinary column outside the key. Each nullable work column in this array later receives an
    /// expression in SetAllExpression. The tree columns are the exception; their third argument
    /// equals the number in their name.
    /// </summary>
    public T_PLAYLIST_SONG() : base("T_PLAYLIST_SONG", new System.Data.DataColumn[]{
      // other
      new IntColumn("PLAYLIST_NO"), // プレイリスト内番号
      // Primary Key
      new StrColumn("SONG_ID", ColumnKindType.PrimaryKey),
      new IntColumn("TARGET_ID", ColumnKindType.PrimaryKey, 0),
      
      // AllowNull Work
      new StrColumn("MASTER_SONG_ID", ColumnKindType.AllowNull|ColumnKindType.Work),
      new StrColumn("IMPORT_FOLDER", ColumnKindType.AllowNull|ColumnKindType.Work),
      new StrColumn("FILE_NAME", ColumnKindType.AllowNull|ColumnKindType.Work),
      new IntColumn("FILE_SIZE", ColumnKindType.AllowNull|ColumnKindType.Work),
      new StrColumn("FILE_CREATE_DATE", ColumnKindType.AllowNull|ColumnKindType.Work),
      new StrColumn("FILE_EXT", ColumnKindType.AllowNull|ColumnKindType.Work),
      new IntColumn("SAMPLE_RATE", ColumnKindType.AllowNull|ColumnKindType.Work),
      new IntColumn("SAMPLE_BIT", ColumnKindType.AllowNull|ColumnKindType.Work),
      new IntColumn("SAMPLE_CH", ColumnKindType.AllowNull|ColumnKindType.Work),
      new IntColumn("DURATION", ColumnKindType.AllowNull|ColumnKindType.Work),
      new StrColumn("ENC_TYPE", ColumnKindType.AllowNull|ColumnKindType.Work),
      new BoolColumn("IS_VBR", ColumnKindType.AllowNull|ColumnKindType.Work),
      new IntColumn("BIT_RATE", ColumnKindType.AllowNull|ColumnKindType.Work),
      new StrColumn("SONG_NAME", ColumnKindType.AllowNull|ColumnKindType.Work),
      new IntColumn("ALBUM_TRACK", ColumnKindType.AllowNull|ColumnKindType.Work),
      new StrColumn("ALBUM_NAME", ColumnKindType.AllowNull|ColumnKindType.Work),
      new StrColumn("ARTIST_NAME", ColumnKindType.AllowNull|ColumnKindType.Work),
      new StrColumn("GENRE_NAME", ColumnKindType.AllowNull|ColumnKindType.Work),
      new StrColumn("YEAR", ColumnKindType.AllowNull|ColumnKindType.Work),
      new StrColumn("PUBLISHER", ColumnKindType.AllowNull|ColumnKindType.Work),
      new StrColumn("AUTHOR_NAME", ColumnKindType.AllowNull|ColumnKindType.Work),
      new StrColumn("COMPOSER_NAME", ColumnKindType.AllowNull|ColumnKindType.Work),
      new StrColumn("CONDUCTOR_NAME", ColumnKindType.AllowNull|ColumnKindType.Work),
      new StrColumn("WRITER_NAME", ColumnKindType.AllowNull|ColumnKindType.Work),
      new StrColumn("DESCRIPTION", ColumnKindType.AllowNull|ColumnKindType.Work),
      new BoolColumn("IS_PROTECTED", ColumnKindType.AllowNull|ColumnKindType.Work),
      new IntColumn("USER_RATING", ColumnKindType.AllowNull|ColumnKindType.Work),
      new StrColumn("PICT_ID", ColumnKindType.AllowNull|ColumnKindType.Work),
      new StrColumn("TARGET_FOLDER", ColumnKindType.AllowNull|ColumnKindType.Work),
      new StrColumn("CREATED", ColumnKindType.AllowNull|ColumnKindType.Work),
      new StrColumn("MODIFIED", ColumnKindType.AllowNull|ColumnKindType.Work),
      new StrColumn("SYNCHRONIZED", ColumnKindType.AllowNull|ColumnKindType.Work),
      new IntColumn("SYNC_ACTION", ColumnKindType.AllowNull|ColumnKindType.Work),
      
      // FK Primary Work
      new StrColumn("PLAYLIST_ID", ColumnKindType.PrimaryKey),//プレイリストID
      new IntColumn("LISTSONG_ID", ColumnKindType.PrimaryKey),//リスト楽曲ID
      new StrColumn("PLAYLIST_NAME", ColumnKindType.AllowNull|ColumnKindType.Work),//プレイリスト名
      new StrColumn("ALBUM_ARTIST_NAME", ColumnKindType.AllowNull|ColumnKindType.Work),//アルバムアーティスト名
      new StrColumn("FILE_DATE", ColumnKindType.AllowNull|ColumnKindType.Work),
      new IntColumn("PLAY_STATUS", ColumnKindType.AllowNull|ColumnKindType.Work),//再生状態
      // WorkColumn (Tree)
      new IntColumn("_0", ColumnKindType.Work, 0),//ビュー最上位ルート
      new IntColumn("_1", ColumnKindType.Work, 1),//楽曲リストルート
      new IntColumn("_2", ColumnKindType.Work, 2),//ソートルート
      new IntColumn("_1001", ColumnKindType.Work, 1001),//楽曲リスト：プレイリストジャンル
      new IntColumn("_1002", ColumnKindType.Work, 1002),//楽曲リスト：プレイリスト
      new IntColumn("_1003", ColumnKindType.Work, 1003),//楽曲リスト：ダイナミックプレイリスト
      new IntColumn("_1004", ColumnKindType.Work, 1004),//楽曲リスト：合算プレイリスト
      new IntColumn("_3", ColumnKindType.Work, 3),//表示楽曲リストルート
      
      // AllowNull Work
      new IntColumn("_SOM_X", ColumnKindType.AllowNull|ColumnKindType.Work),
      new IntColumn("_SOM_Y", ColumnKindType.AllowNull|ColumnKindType.Work),
      new IntColumn("_ZAP_S", ColumnKindType.AllowNull|ColumnKindType.Work),
      new IntColumn("_ANA_F", ColumnKindType.AllowNull|ColumnKindType.Work),
      new IntColumn("_NRM_1", ColumnKindType.AllowNull|ColumnKindType.Work),
      new IntColumn("_NRM_2", ColumnKindType.AllowNull|ColumnKindType.Work),
      new IntColumn("_USR_ZAP_S", ColumnKindType.AllowNull|ColumnKindType.Work),
      new IntColumn("_USR_ZAP_T", ColumnKindType.AllowNull|ColumnKindType.Work),
      new IntColumn("_SOM_STAT", ColumnKindType.AllowNull|ColumnKindType.Work),
      new IntColumn("_SN_ID", ColumnKindType.AllowNull|ColumnKindType.Work),
      
      new IntColumn("_AMG_TRK_STS", ColumnKindType.AllowNull|ColumnKindType.Work),//AmgStatus
      new IntColumn("_AMG_TRK_STS_SORT", ColumnKindType.AllowNull|ColumnKindType.Work),//AmgStatus
      new StrColumn("_AMG_TRK_ID", ColumnKindType.AllowNull|ColumnKindType.Work),//メディアID
      new IntColumn("_AMG_ART_STS", ColumnKindType.AllowNull|ColumnKindType.Work),//AmgStatus
      new StrColumn("_AMG_ART_ID", ColumnKindType.AllowNull|ColumnKindType.Work),//アーティストID
      new IntColumn("_AMG_ALB_STS", ColumnKindType.AllowNull|ColumnKindType.Work),//AmgStatus
      new StrColumn("_AMG_ALB_ID", ColumnKindType.AllowNull|ColumnKindType.Work),//アルバムID
      new IntColumn("_AMG_INF_TRK_STS", ColumnKindType.AllowNull|ColumnKindType.Work),//IIfnormationSource
      new StrColumn("_AMG_INF_TRK_NAM", ColumnKindType.AllowNull|ColumnKindType.Work),//メディア名
      new IntColumn("_AMG_INF_ART_STS", ColumnKindType.AllowNull|ColumnKindType.Work),//IIfnormationSource
      new StrColumn("_AMG_INF_ART_NAM", ColumnKindType.AllowNull|ColumnKindType.Work),//アーティスト名
      new IntColumn("_AMG_INF_ALB_STS", ColumnKindType.AllowNull|ColumnKindType.Work),//IIfnormationSource
      new StrColumn("_AMG_INF_ALB_NAM", ColumnKindType.AllowNull|ColumnKindType.Work),//アルバム名
    })
    {
      // Appends 36 more nullable work columns after those given to the base constructor.
      // SetAllExpression and ClearAllExpression rebuild the same names with the same 1 to 36
      // bounds, so changing the count here means changing all three loops.
      for(int i = 1; i <= 36; i++)
      {
        // D02 pads to two digits: i = 7 gives _SONG_ID_07, and i = 36 gives _SONG_ID_36.
        string colName = string.Format("_SONG_ID_{0:D02}",i);
        this.Columns.Add(new StrColumn(colName, ColumnKindType.AllowNull|ColumnKindType.Work));
      }
    }

    /// <summary>
    /// RelationにてExpressionを設定する
    /// </summary>
    public void SetAllExpression()
    {
      // Each column in this block becomes a read of the same-named column on the parent row
      // reached through R_PLAYLIST_SONG. Assigning the expression fails if that relation is not
      // among this table's parent relations, so the relation has to be added first. A row with no
      // matching parent reads null.
      Columns["MASTER_SONG_ID"].Expression = "Parent(R_PLAYLIST_SONG).MASTER_SONG_ID";
      Columns["IMPORT_FOLDER"].Expression = "Parent(R_PLAYLIST_SONG).IMPORT_FOLDER";
      Columns["FILE_NAME"].Expression = "Parent(R_PLAYLIST_SONG).FILE_NAME";
      Columns["FILE_SIZE"].Expression = "Parent(R_PLAYLIST_SONG).FILE_SIZE";
      Columns["FILE_CREATE_DATE"].Expression = "Parent(R_PLAYLIST_SONG).FILE_CREATE_DATE";
      Columns["FILE_EXT"].Expression = "Parent(R_PLAYLIST_SONG).FILE_EXT";
      Columns["SAMPLE_RATE"].Expression = "Parent(R_PLAYLIST_SONG).SAMPLE_RATE";
      Columns["SAMPLE_BIT"].Expression = "Parent(R_PLAYLIST_SONG).SAMPLE_BIT";
      Columns["SAMPLE_CH"].Expression = "Parent(R_PLAYLIST_SONG).SAMPLE_CH";
      Columns["DURATION"].Expression = "Parent(R_PLAYLIST_SONG).DURATION";
      Columns["ENC_TYPE"].Expression = "Parent(R_PLAYLIST_SONG).ENC_TYPE";
      Columns["IS_VBR"].Expression = "Parent(R_PLAYLIST_SONG).IS_VBR";
      Columns["BIT_RATE"].Expression = "Parent(R_PLAYLIST_SONG).BIT_RATE";
      Columns["SONG_NAME"].Expression = "Parent(R_PLAYLIST_SONG).SONG_NAME";
      Columns["ALBUM_TRACK"].Expression = "Parent(R_PLAYLIST_SONG).ALBUM_TRACK";
      Columns["ALBUM_NAME"].Expression = "Parent(R_PLAYLIST_SONG).ALBUM_NAME";
      Columns["ARTIST_NAME"].Expression = "Parent(R_PLAYLIST_SONG).ARTIST_NAME";
      Columns["GENRE_NAME"].Expression = "Parent(R_PLAYLIST_SONG).GENRE_NAME";
      Columns["YEAR"].Expression = "Parent(R_PLAYLIST_SONG).YEAR";
      Columns["PUBLISHER"].Expression = "Parent(R_PLAYLIST_SONG).PUBLISHER";
      Columns["AUTHOR_NAME"].Expression = "Parent(R_PLAYLIST_SONG).AUTHOR_NAME";
      Columns["COMPOSER_NAME"].Expression = "Parent(R_PLAYLIST_SONG).COMPOSER_NAME";
      Columns["CONDUCTOR_NAME"].Expression = "Parent(R_PLAYLIST_SONG).CONDUCTOR_NAME";
      Columns["WRITER_NAME"].Expression = "Parent(R_PLAYLIST_SONG).WRITER_NAME";
      Columns["DESCRIPTION"].Expression = "Parent(R_PLAYLIST_SONG).DESCRIPTION";
      Columns["IS_PROTECTED"].Expression = "Parent(R_PLAYLIST_SONG).IS_PROTECTED";
      Columns["USER_RATING"].Expression = "Parent(R_PLAYLIST_SONG).USER_RATING";
      Columns["PICT_ID"].Expression = "Parent(R_PLAYLIST_SONG).PICT_ID";
      Columns["TARGET_FOLDER"].Expression = "Parent(R_PLAYLIST_SONG).TARGET_FOLDER";
      // While these expressions are set, CREATED, MODIFIED, SYNCHRONIZED and SYNC_ACTION show the
      // parent's values rather than anything stored on this row.
      Columns["CREATED"].Expression = "Parent(R_PLAYLIST_SONG).CREATED";
      Columns["MODIFIED"].Expression = "Parent(R_PLAYLIST_SONG).MODIFIED";
      Columns["SYNCHRONIZED"].Expression = "Parent(R_PLAYLIST_SONG).SYNCHRONIZED";
      Columns["SYNC_ACTION"].Expression = "Parent(R_PLAYLIST_SONG).SYNC_ACTION";
      // ALBUM_ARTIST_NAME and FILE_DATE are declared in the FK block of the constructor, but they
      // are mirrored from the parent like the song fields above.
      Columns["ALBUM_ARTIST_NAME"].Expression = "Parent(R_PLAYLIST_SONG).ALBUM_ARTIST_NAME";
      Columns["FILE_DATE"].Expression = "Parent(R_PLAYLIST_SONG).FILE_DATE";
      
      // PLAYLIST_NAME is the only column read through R_PLAYLIST, so that relation must also
      // exist. IsNull turns a missing parent or a null name into an empty string. A row whose
      // playlist has no match therefore shows '' instead of null.
      Columns["PLAYLIST_NAME"].Expression = "IsNull(Parent(R_PLAYLIST).PLAYLIST_NAME,'')";
      // IsNull supplies 1 when the parent's PLAY_STATUS is null or no parent row exists. A parent
      // value of 3 stays 3, and a null becomes 1.
      Columns["PLAY_STATUS"].Expression = "IsNull(Parent(R_PLAYLIST_SONG).PLAY_STATUS,1)";
      Columns["PLAY_STATUS"].Expression = "IsNull(Parent(R_PLAYLIST_SONG).PLAY_STATUS,1)";
      
      // The ten columns from _SOM_X to _SN_ID are copied from the parent unchanged, with no
      // substitute for null.
      Columns["_SOM_X"].Expression = "Parent(R_PLAYLIST_SONG)._SOM_X";
      Columns["_SOM_Y"].Expression = "Parent(R_PLAYLIST_SONG)._SOM_Y";
      Columns["_ZAP_S"].Expression = "Parent(R_PLAYLIST_SONG)._ZAP_S";
      Columns["_ANA_F"].Expression = "Parent(R_PLAYLIST_SONG)._ANA_F";
      Columns["_NRM_1"].Expression = "Parent(R_PLAYLIST_SONG)._NRM_1";
      Columns["_NRM_2"].Expression = "Parent(R_PLAYLIST_SONG)._NRM_2";
      Columns["_USR_ZAP_S"].Expression = "Parent(R_PLAYLIST_SONG)._USR_ZAP_S";
      Columns["_USR_ZAP_T"].Expression = "Parent(R_PLAYLIST_SONG)._USR_ZAP_T";
      Columns["_SOM_STAT"].Expression = "Parent(R_PLAYLIST_SONG)._SOM_STAT";
      Columns["_SN_ID"].Expression = "Parent(R_PLAYLIST_SONG)._SN_ID";
      
      // The 13 _AMG_ columns are likewise plain copies of the parent's values, so a null on the
      // parent stays null here.
      Columns["_AMG_TRK_STS"].Expression = "Parent(R_PLAYLIST_SONG)._AMG_TRK_STS";
      Columns["_AMG_TRK_STS_SORT"].Expression = "Parent(R_PLAYLIST_SONG)._AMG_TRK_STS_SORT";
      Columns["_AMG_TRK_ID"].Expression = "Parent(R_PLAYLIST_SONG)._AMG_TRK_ID";
      Columns["_AMG_ART_STS"].Expression = "Parent(R_PLAYLIST_SONG)._AMG_ART_STS";
      Columns["_AMG_ART_ID"].Expression = "Parent(R_PLAYLIST_SONG)._AMG_ART_ID";
      Columns["_AMG_ALB_STS"].Expression = "Parent(R_PLAYLIST_SONG)._AMG_ALB_STS";
      Columns["_AMG_ALB_ID"].Expression = "Parent(R_PLAYLIST_SONG)._AMG_ALB_ID";
      Columns["_AMG_INF_TRK_STS"].Expression = "Parent(R_PLAYLIST_SONG)._AMG_INF_TRK_STS";
      Columns["_AMG_INF_TRK_NAM"].Expression = "Parent(R_PLAYLIST_SONG)._AMG_INF_TRK_NAM";
      Columns["_AMG_INF_ART_STS"].Expression = "Parent(R_PLAYLIST_SONG)._AMG_INF_ART_STS";
      Columns["_AMG_INF_ART_NAM"].Expression = "Parent(R_PLAYLIST_SONG)._AMG_INF_ART_NAM";
      Columns["_AMG_INF_ALB_STS"].Expression = "Parent(R_PLAYLIST_SONG)._AMG_INF_ALB_STS";
      Columns["_AMG_INF_ALB_NAM"].Expression = "Parent(R_PLAYLIST_SONG)._AMG_INF_ALB_NAM";
      
      // Each _SONG_ID_nn column takes one character of this row's own SONG_ID. Substring counts
      // from 1, so for SONG_ID "abc" the column _SONG_ID_01 holds "a" and _SONG_ID_03 holds "c".
      for(int i = 1; i <= 36; i++)
      {
        string colName = string.Format("_SONG_ID_{0:D02}",i);
        // These read this row's own SONG_ID, not a parent row, so they need no relation and follow
        // SONG_ID whenever it changes.
        Columns[colName].Expression = string.Format("substring(SONG_ID,{0},1)",i);
      }
      this._bSetExpression = true;
    }

    /// <summary>
    /// RelationにてExpressionを空にする
    /// </summary>
    public void ClearAllExpression()
    {
      // An empty Expression makes a computed column an ordinary one again. This walks the same
      // columns as SetAllExpression, in the same groups, and needs no relation to exist. Any
      // column added to SetAllExpression must also be listed here, or it stays computed after this
      // method runs.
      Columns["MASTER_SONG_ID"].Expression = string.Empty;
      Columns["IMPORT_FOLDER"].Expression = string.Empty;
      Columns["FILE_NAME"].Expression = string.Empty;
      Columns["FILE_SIZE"].Expression = string.Empty;
      Columns["FILE_CREATE_DATE"].Expression = string.Empty;
      Columns["FILE_EXT"].Expression = string.Empty;
      Columns["SAMPLE_RATE"].Expression = string.Empty;
      Columns["SAMPLE_BIT"].Expression = string.Empty;
      Columns["SAMPLE_CH"].Expression = string.Empty;
      Columns["DURATION"].Expression = string.Empty;
      Columns["ENC_TYPE"].Expression = string.Empty;
      Columns["IS_VBR"].Expression = string.Empty;
      Columns["BIT_RATE"].Expression = string.Empty;
      Columns["SONG_NAME"].Expression = string.Empty;
      Columns["ALBUM_TRACK"].Expression = string.Empty;
      Columns["ALBUM_NAME"].Expression = string.Empty;
      Columns["ARTIST_NAME"].Expression = string.Empty;
      Columns["GENRE_NAME"].Expression = string.Empty;
      Columns["YEAR"].Expression = string.Empty;
      Columns["PUBLISHER"].Expression = string.Empty;
      Columns["AUTHOR_NAME"].Expression = string.Empty;
      Columns["COMPOSER_NAME"].Expression = string.Empty;
      Columns["CONDUCTOR_NAME"].Expression = string.Empty;
      Columns["WRITER_NAME"].Expression = string.Empty;
      Columns["DESCRIPTION"].Expression = string.Empty;
      Columns["IS_PROTECTED"].Expression = string.Empty;
      Columns["USER_RATING"].Expression = string.Empty;
      Columns["PICT_ID"].Expression = string.Empty;
      Columns["TARGET_FOLDER"].Expression = string.Empty;
      Columns["CREATED"].Expression = string.Empty;
      Columns["MODIFIED"].Expression = string.Empty;
      Columns["SYNCHRONIZED"].Expression = string.Empty;
      Columns["SYNC_ACTION"].Expression = string.Empty;
      Columns["ALBUM_ARTIST_NAME"].Expression = string.Empty;
      Columns["FILE_DATE"].Expression = string.Empty;

      // PLAYLIST_NAME, the one column tied to R_PLAYLIST, is cleared together with the
      // R_PLAYLIST_SONG columns.
      Columns["PLAYLIST_NAME"].Expression = string.Empty;
      Columns["PLAY_STATUS"].Expression = string.Empty;
      Columns["PLAY_STATUS"].Expression = string.Empty;
      
      Columns["_SOM_X"].Expression = string.Empty;
      Columns["_SOM_Y"].Expression = string.Empty;
      Columns["_ZAP_S"].Expression = string.Empty;
      Columns["_ANA_F"].Expression = string.Empty;
      Columns["_NRM_1"].Expression = string.Empty;
      Columns["_NRM_2"].Expression = string.Empty;
      Columns["_USR_ZAP_S"].Expression = string.Empty;
      Columns["_USR_ZAP_T"].Expression = string.Empty;
      Columns["_SOM_STAT"].Expression = string.Empty;
      Columns["_SN_ID"].Expression = string.Empty;
      
      Columns["_AMG_TRK_STS"].Expression = string.Empty;
      Columns["_AMG_TRK_STS_SORT"].Expression = string.Empty;
      Columns["_AMG_TRK_ID"].Expression = string.Empty;
      Columns["_AMG_ART_STS"].Expression = string.Empty;
      Columns["_AMG_ART_ID"].Expression = string.Empty;
      Columns["_AMG_ALB_STS"].Expression = string.Empty;
      Columns["_AMG_ALB_ID"].Expression = string.Empty;
      Columns["_AMG_INF_TRK_STS"].Expression = string.Empty;
      Columns["_AMG_INF_TRK_NAM"].Expression = string.Empty;
      Columns["_AMG_INF_ART_STS"].Expression = string.Empty;
      Columns["_AMG_INF_ART_NAM"].Expression = string.Empty;
      Columns["_AMG_INF_ALB_STS"].Expression = string.Empty;
      Columns["_AMG_INF_ALB_NAM"].Expression = string.Empty;
      
      // Uses the same name format and 1 to 36 range as the constructor and SetAllExpression, so
      // every per-character column is reset.
      for(int i = 1; i <= 36; i++)
      {
        string colName = string.Format("_SONG_ID_{0:D02}",i);
        Columns[colName].Expression = string.Empty;
      }
      // Reached only after every reset above succeeds. If any name lookup finds no column, the
      // Expression access throws first and the flag keeps its previous value.
      this._bSetExpression = false;
    }

  }
}
