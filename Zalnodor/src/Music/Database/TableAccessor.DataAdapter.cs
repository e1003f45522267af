using System.Data.Common;

namespace Zalnodor.Music.Database {
	public partial class TableAccessor<TDataTable> {
		/// <summary>
		/// Adapter whose commands the table builds from its stored (non-Work) columns; update and
		/// delete need a primary key.
		/// </summary>
		protected DbDataAdapter _createAdapter(DbConnection conn) {
			TDataTable table = Table;
			DbDataAdapter adapter = _Fact.CreateDataAdapter();
			adapter.SelectCommand = table.SetupSelectCommand(conn.CreateCommand());
			adapter.InsertCommand = table.SetupInsertCommand(conn.CreateCommand());
			if (table.PrimaryKey != null && 0 < table.PrimaryKey.Length) {
				adapter.UpdateCommand = table.SetupUpdateCommand(conn.CreateCommand());
				adapter.DeleteCommand = table.SetupDeleteCommand(conn.CreateCommand());
			}
			return adapter;
		}
	}
}
