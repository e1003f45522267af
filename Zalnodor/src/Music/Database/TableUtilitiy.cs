/*
 * Shared helpers for the music tables: timestamp strings used as column defaults, escaping for
 * DataTable filter strings, and creation of connections, parameters and adapters through one
 * provider factory. It also holds row-copy helpers and builders for DataView row filters. The
 * filter builders return plain strings that JoinConditions combines, wrapping each part in
 * parentheses when two or more remain. ViewParamAutoReset restores a DataView's filter and sort on
 * Dispose, and RowChecker classifies a pair of rows by their key and compare columns.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;

namespace Zalnodor.Music.Database
{
	public static class TableUtilitiy
	{
		/// <summary>
		/// Formats the local time, whereas DateTimeStr converts its argument to UTC before
		/// formatting, so the two do not give the same time zone.
		/// </summary>
		public static string CurrentDateTimeStr()
		{
			return Zalnodor.Utility.StringFunctions.FormatSOLBETORDateTime(DateTime.Now);
		}

		public static string DateTimeStr(DateTime dt)
		{
			return Zalnodor.Utility.StringFunctions.FormatSOLBETORDateTime(dt.ToUniversalTime());
		}

		/// <summary>
		/// Returns the method itself as a delegate, not a string, so the time is read each time the
		/// delegate is invoked rather than once.
		/// </summary>
		public static EasyColumn.DefaultValueDelegate CurrentTimestampStr
		{
			get { return CurrentDateTimeStr; }
		}

		/// <summary>
		/// In a using block, any RowFilter or Sort changed inside the block is put back when the
		/// returned object is disposed.
		/// </summary>
		public static IDisposable SaveViewParam(DataView view)
		{
			return new ViewParamAutoReset(view);
		}

		//SQL文中でのエスケープに対応

		public static string dbEsc(string s, bool bLike)
		{
			// A null input returns an empty string instead of throwing.
			if (s == null)
			{
				return "";
			}

			//エスケープ文字列を指定
			s = s.Replace("'", "''");
			//sbin対応：特殊文字の検索を可能にする
			if (bLike == true)
			{
				// Quotes are doubled first. Then each of [ ] ? % * is wrapped in brackets so a
				// LIKE pattern matches it literally, e.g. 50% becomes 50[%] and [ becomes [[].
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				foreach (char c in s.ToCharArray())
				{

					if ((c == '[') || (c == ']') || (c == '?') || (c == '%') || (c == '*'))
					{
						sb.Append('[');
						sb.Append(c);
						sb.Append(']');
					}
					else
					{
						sb.Append(c);
					}
				}
				s = sb.ToString();
			}

			return s;
		}

		//SQLiteのアクセスメソッド中から、共通なものを括りだす

		static DbProviderFactory _Fact = DatabaseObjectBuilder.GetProviderFactory();

		/// <summary>
		/// 使用後はConnectionを捨てて良いコネクションオブジェクトを作成する
		/// つまり、ConnectionPoolを認める場合は利用×
		/// </summary>
		public static DbConnection CreateNewConnection(string path)
		{
			// The connection is created but not opened; the caller opens and disposes it.
			DbConnection con = _Fact.CreateConnection();

			con.ConnectionString = string.Format("data source={0}", path);
			return con;
		}

		public static bool TableExists(DbConnection con, string tableName)
		{
			// The table name is bound as a parameter rather than placed into the SQL text; any
			// returned row means the table exists.
			DataTable dt = CreateEasyDataTable(con, "select name from sqlite_master where type='table' and name=@NAME;",
				StrParam("@NAME", tableName));
			return (0 < dt.Rows.Count);
		}

		/// <summary>
		/// コネクションを指定したDataTable取得が良くある為、関数化
		/// 終了はDataTableにすればよい。
		/// ※パラメータ無しの場合の簡単な利用方法
		///   TableUtility.CreateEasyDataTable(con, "select * from T_MUSICDATA");
		/// </summary>
		public static DataTable CreateEasyDataTable(DbConnection con,
				string sqlSelect, params DbParameter[] param)
		{
			DataTable table = new DataTable();
			DbDataAdapter adapter;
			// Locking the connection keeps two callers from building and filling on it at once.
			// Fill opens a closed connection and closes it again afterwards.
			lock (con)
			{
				adapter = CreateSelectAdapter(con, sqlSelect);
				foreach (DbParameter p in param)
				{
					adapter.SelectCommand.Parameters.Add(p);
				}
				adapter.Fill(table);
			}
			return table;
		}

		public static DbParameter CreateParam(string name, DbType type, object value)
		{
			DbParameter param = _Fact.CreateParameter();
			param.ParameterName = name;
			param.DbType = type;
			param.Value = value;
			return param;
		}

		public static DbParameter StrParam(string name, string value)
		{
			return CreateParam(name, DbType.String, value);
		}


		public static DbDataAdapter CreateSelectAdapter(DbConnection con, string sql)
		{
			DbDataAdapter adp = _Fact.CreateDataAdapter();
			adp.SelectCommand = con.CreateCommand();
			adp.SelectCommand.CommandText = sql;
			return adp;
		}

		/// <summary>
		/// DataRow.ItemArrayではrDst(更新対象のDataRow)に含まれない列情報が追加されてしまう
		/// </summary>
		public static void StandardRowCopy(DataRow rDst, DataRow rSrc)
		{
			// Requires equal column counts and copies by column name, so the destination must have
			// every source column; a missing name throws from the indexer.
			DataColumnCollection srcCols = rSrc.Table.Columns;
			if (rDst.Table.Columns.Count != srcCols.Count)
			{
				throw new IndexOutOfRangeException();
			}
			foreach (DataColumn col in srcCols)
			{
				rDst[col.ColumnName] = rSrc[col];
			}
		}

		/// <summary>
		/// StandardRowCopyに数機能を追加し、同期アクションを自動判定できる様にしたもの
		/// TargetIDをクリアする
		/// </summary>
		public static void StandardSyncCopy(DataRow rDst, DataRow rSrc)
		{
			// Copies by name but skips columns that are missing or read-only in the destination,
			// and sets TARGET_ID and SYNC_ACTION to 0 instead of copying them. The count check
			// still requires both tables to have the same number of columns.
			DataColumnCollection dstCols = rDst.Table.Columns;
			DataColumnCollection srcCols = rSrc.Table.Columns;
			if (rDst.Table.Columns.Count != srcCols.Count)
			{
				throw new IndexOutOfRangeException();
			}
			foreach (DataColumn col in srcCols)
			{
				if (dstCols.Contains(col.ColumnName) == true)
				{
					if (dstCols[col.ColumnName].ReadOnly == false)
					{
						if (col.ColumnName == "TARGET_ID")
						{
							//DV再設定Target_ID=0は未設定
							rDst[col.ColumnName] = 0;
						}
						else if (col.ColumnName == "SYNC_ACTION")
						{
							rDst[col.ColumnName] = 0;
						}
						else
						{
							rDst[col.ColumnName] = rSrc[col];
						}
					}
				}
			}
		}


		//ソムリエ操作用共通SQL作成

		public static string GenSomFilter(double x, double y, double r)
		{
			// Selects songs whose _SOM_X and _SOM_Y are non-null, not both zero, and strictly
			// inside a circle. The inputs are scaled by 1000 and truncated, so x 0.5, y 0.25, r
			// 0.1 gives (_SOM_X-(500))*(_SOM_X-(500))+(_SOM_Y-(250))*(_SOM_Y-(250)) < 100*100. The
			// parentheses added by JoinConditions keep the inner or from binding to the
			// surrounding and.
			return JoinConditions("and",
				//SOM_X/SOM_Yが NULL以上であること
				"not(_SOM_X is null)",
				"not(_SOM_Y is null)",
				//0 < x or 0 < y
				"_SOM_X<>0 or _SOM_Y<>0",
				//抽象化の所為で下記の条件式は汚くなってしまう... SS/SONG_SELECTION.CS::Conditional
				//円の所属
				string.Format("(_SOM_X-({0}))*(_SOM_X-({0}))+(_SOM_Y-({1}))*(_SOM_Y-({1})) < {2}*{2}",
					(int)(x * 1000), (int)(y * 1000), (int)(r * 1000))
				);
		}

		public static string GenSongFilter()
		{
			// Matches FILE_EXT exactly against six literal extension strings, joined with or.
			return JoinConditions("or",
				"FILE_EXT='mp3'",
				"FILE_EXT='wma'",
				"FILE_EXT='m4a'",
				"FILE_EXT='flac'",
				"FILE_EXT='fla'",
				"FILE_EXT='wav'"); //Sbin期間限定追加[ID0015562]
		}

		public static string GenVideoFilter()
		{
			return JoinConditions("or",
				"FILE_EXT='mp4'",
				"FILE_EXT='wmv'",
				"FILE_EXT='avi'");

		}

		public static string GenVideoCategoryFilter(string categoryName)
		{
			// The category name is escaped with dbEsc before it is quoted, then combined with the
			// video extension filter by and.
			return JoinConditions("and",
				GenVideoFilter(),
				string.Format("{0}='{1}'", TableMusicData.ColumnName.GENRE_NAME, dbEsc(categoryName, false))
			);
		}

		public static string GenerateSoundNavigator(SmartPlaylistSelectableValue category)
		{
			string filter = String.Empty;

			// The four SOLBETOR_ values filter on _SN_ID 1 to 4, and the other thirteen values
			// filter on _SOM_X 1 to 13.
			switch (category)
			{
				//カテゴリ名だとソムリエ・総合カテゴリが不明瞭になるのでIDのままにしておく
				case SmartPlaylistSelectableValue.SOLBETOR_Soft:
					filter = "_SN_ID=1";
					break;
				case SmartPlaylistSelectableValue.SOLBETOR_Standard:
					filter = "_SN_ID=2";
					break;
				case SmartPlaylistSelectableValue.SOLBETOR_Urban:
					filter = "_SN_ID=3";
					break;
				case SmartPlaylistSelectableValue.SOLBETOR_Powerful:
					filter = "_SN_ID=4";
					break;
				case SmartPlaylistSelectableValue.Silent:
					filter = "_SOM_X=1";
					break;
				case SmartPlaylistSelectableValue.Simple:
					filter = "_SOM_X=2";
					break;
				case SmartPlaylistSelectableValue.Velvety:
					filter = "_SOM_X=3";
					break;
				case SmartPlaylistSelectableValue.Calm:
					filter = "_SOM_X=4";
					break;
				case SmartPlaylistSelectableValue.Amber:
					filter = "_SOM_X=5";
					break;
				case SmartPlaylistSelectableValue.Orthodox:
					filter = "_SOM_X=6";
					break;
				case SmartPlaylistSelectableValue.Upbeat:
					filter = "_SOM_X=7";
					break;
				case SmartPlaylistSelectableValue.Drift:
					filter = "_SOM_X=8";
					break;
				case SmartPlaylistSelectableValue.Urban:
					filter = "_SOM_X=9";
					break;
				case SmartPlaylistSelectableValue.Sync:
					filter = "_SOM_X=10";
					break;
				case SmartPlaylistSelectableValue.Sledge:
					filter = "_SOM_X=11";
					break;
				case SmartPlaylistSelectableValue.Powerful:
					filter = "_SOM_X=12";
					break;
				case SmartPlaylistSelectableValue.Crazy:
					filter = "_SOM_X=13";
					break;
			}
			// A category not listed leaves the filter empty, and the empty string is returned
			// without the song-extension condition.
			if (String.IsNullOrEmpty(filter) == false)
			{
				filter = JoinConditions("and", GenSongFilter(), filter);
			}
			return filter;
		}

		/// <summary>
		/// Trims each part and drops empty ones. If none are left the result is an empty string,
		/// and a single part is returned bare. Two or more parts are each parenthesized and joined
		/// with the operator padded by spaces. Example: ("and", "a", " ", "b or c") gives (a) and
		/// (b or c).
		/// </summary>
		public static string JoinConditions(string joinOp, params string[] strings)
		{
			List<string> stringList = new List<string>();

			foreach (string s in strings)
			{
				string work = s.Trim();
				if (work != string.Empty)
				{
					stringList.Add(work);
				}
			}

			if (stringList.Count < 1)
			{
				return string.Empty;
			}
			if (stringList.Count == 1)
			{
				return stringList[0];
			}

			//2つ以上で結合要素が生じるならば、括弧を付ける
			for (int i = 0; i < stringList.Count; i++)
			{
				stringList[i] = string.Format("({0})", stringList[i]);
			}

			joinOp = string.Format(" {0} ", joinOp);
			return string.Join(joinOp, stringList.ToArray());
		}


		#region Failsafe Dataviewer
		static public void SetDataTableFailSafe(DataView view, DataTable table)
		{
			// Tries the assignment up to three times and swallows the first two
			// InvalidOperationExceptions; a third failure propagates to the caller.
			try
			{
				view.Table = table;
			}
			catch (InvalidOperationException)
			{
				try
				{
					view.Table = table;
				}
				catch (InvalidOperationException)
				{
					view.Table = table;
				}
			}
		}
		#endregion
	}

	/// <summary>
	/// Captures RowFilter and Sort on construction; Dispose writes back only the values that have
	/// changed since then.
	/// </summary>
	class ViewParamAutoReset : IDisposable
	{
		private DataView _view;
		private string _RowFilter;
		private string _Sort;

		public ViewParamAutoReset(DataView view)
		{
			_view = view;
			_RowFilter = view.RowFilter;
			_Sort = view.Sort;
		}

		public void Dispose()
		{
			if (_RowFilter != _view.RowFilter)
			{
				_view.RowFilter = _RowFilter;
			}
			if (_Sort != _view.Sort)
			{
				_view.Sort = _Sort;
			}
		}
	}

	public enum RowCompResult
	{
		/// <summary>
		/// The values are single bits, but Comp returns only one of them at a time.
		/// </summary>
		None = 0x0,
		Add = 0x01,
		Delete = 0x2,
		Update = 0x4
	}

	/// <summary>
	/// KeyColumnを含めて比較する方法と、KeyColumnの値で挿入/更新/削除感を勝ち取るやり方が有る
	/// 比較に使用するカラムは共通であると仮定する
	/// </summary>
	public class RowChecker
	{
		/// <summary>
		/// Both arrays are empty by default, so Comp throws until key columns are set.
		/// </summary>
		protected string[] _KeyColumns = new string[] { };
		protected string[] _CompColumns = new string[] { };

		public RowChecker() { }

		public RowChecker(string[] keyCols, string[] compCols)
		{
			_KeyColumns = keyCols;
			_CompColumns = compCols;
		}

		public string[] KeyColumns { get { return _KeyColumns; } set { _KeyColumns = value; } }
		public string[] CompColumns { get { return _CompColumns; } set { _CompColumns = value; } }

		/// <summary>
		/// 注.比較カラムでは無いカラムの差異は無視する
		/// </summary>
		public RowCompResult Comp(DataRow rDst, DataRow rSrc)
		{
			// Key columns are compared in order, and the first differing key decides: a source key
			// lower than the destination gives Add, and a higher one gives Delete. Strings are
			// compared upper-cased, so abc against ABD compares ABC with ABD and gives Add.
			// CompColumns are checked only when all keys are equal. Any difference there gives
			// Update, and none gives None.
			if (_KeyColumns.Length < 1)
			{
				throw new InvalidOperationException("比較できません。KeyColumnが必要です。");
			}

			//デフォルトは同一とする
			RowCompResult result = RowCompResult.None;

			//##KeyColumnでの比較
			foreach (string kc in _KeyColumns)
			{
				//とりあえず、Add to Add機能で事足りそうなのでSrc優先
				object Src = rSrc[kc];
				object Dst = rDst[kc];

				// Boxed values are usually different references even when they are equal, so
				// CompareTo makes the real decision; a zero result moves on to the next key.
				if (Dst != Src)
				{
					if (Src is string && Dst is string)
					{
						Src = ((string)Src).ToUpper();
						Dst = ((string)Dst).ToUpper();
					}
					// The source value must implement IComparable, or the cast throws.
					IComparable comp = (IComparable)Src;
					int i = comp.CompareTo(Dst);
					if (i < 0)
					{
						result = RowCompResult.Add;
						break;
					}
					else if (0 < i)
					{
						result = RowCompResult.Delete;
						break;
					}
				}
			}
			//##CompColumnでの比較
			if (result == RowCompResult.None)
			{
				foreach (string cc in _CompColumns)
				{
					object Src = rSrc[cc];
					object Dst = rDst[cc];

					// DataRow fields hold DBNull rather than null for missing data, and
					// DBNull.Value equals itself, so two empty fields compare as equal through
					// Equals.
					if (Src == null)
					{
						if (Dst != null)
						{
							result = RowCompResult.Update;
							break;
						}
					}
					else
					{
						if (Src.Equals(Dst) == false)
						{
							result = RowCompResult.Update;
							break;
						}
					}
				}
			}

			//##比較結果を返す
			return result;
		}
	}
}
