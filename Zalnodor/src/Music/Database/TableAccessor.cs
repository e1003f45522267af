/*
 * Connects a typed EasyTable to a DbConnection through a cached DbDataAdapter built by
 * _createAdapter. Fill creates or clears the table, fills it while holding a lock on Connection,
 * and raises AfterFill. Update writes changes under the same lock. Between SuspendUpdate and
 * ResumeUpdate, Update calls are only counted, and ResumeUpdate then commits once or rejects the
 * changes. The provider factory is fetched once per closed generic type.
 */
using System;
using System.Data.Common;
using System.Data;
using Zalnodor.Utility;

namespace Zalnodor.Music.Database {
	/// <summary>
	/// テーブルの取扱を手助けするクラス
	/// </summary>
	public partial class TableAccessor<TDataTable> : ITableAccessor where TDataTable : EasyTable, new() {

		public bool Disabled;

		protected static DbProviderFactory _Fact;
		static TableAccessor() {
			_Fact = DatabaseObjectBuilder.GetProviderFactory();
		}

		private static TableAccessor<TDataTable> Create(DbConnection conn) {
			return new TableAccessor<TDataTable>(conn);
		}

		public event System.EventHandler AfterFill;
		/// <summary>
		/// The adapter is cached, but each call builds a new AdapterSubset carrying the current
		/// OnAfterFill and OnBeforeUpdate handlers. Handlers added later apply from the next call
		/// on.
		/// </summary>
		public AdapterSubset _getAdapter() {
			if (null == _adapter) {
				if (null == _conn)
					throw new System.InvalidOperationException(string.Format("Connectionを設定しないとこの操作はできません({0})", this._table.TableName));
				_adapter = _createAdapter(_conn);
			}
			AdapterSubset adap = new AdapterSubset(_adapter);

			if (null != OnAfterFill)
				adap.OnAfterFill += OnAfterFill;
			if (null != OnBeforeUpdate)
				adap.OnBeforeUpdate += OnBeforeUpdate;

			return adap;
		}
		protected TDataTable _createTable() {
			return new TDataTable();
		}
		protected DbConnection _conn;
		protected DbDataAdapter _adapter;
		protected TDataTable _table = null;
		protected bool _bUpdateSuspending = false;
		protected int _nUpdateSuspendCount = 0;
		public TableAccessor() {
		}
		/// <summary>
		/// データベースコネクションを指定するコンストラクタ
		/// </summary>
		/// <param name="conn"></param>
		public TableAccessor(DbConnection conn) {
			_conn = conn;
		}
		/// <summary>
		/// データベースコネクションを取得／指定
		/// </summary>
		public DbConnection Connection {
			get { return _conn; }
			// Disposing the cached adapter makes the next call build one for the new connection.
			set {
				if (_conn == value)
					return;
				_conn = value;
				if (null != _adapter) {
					_adapter.Dispose();
					_adapter = null;
				}
			}
		}
		public string TableName {
			get {
				return _table.TableName;
			}
		}
		public event SubDelegate<DataTable> OnBeforeUpdate;
		public event SubDelegate<DataTable> OnAfterFill;
		public TDataTable Table {
			get {
				if (null == _table)
					_table = _createTable();
				return _table;
			}
		}
		DataTable ITableAccessor.Table { get { if (null == _table) _table = _createTable(); return _table; } }
		public void Update() {
			if (_bUpdateSuspending) {
				_nUpdateSuspendCount++;
				return;
			}

			// Serializes adapter use with any other code that locks the same connection object.
			lock (Connection) {
				_getAdapter().Update(this.Table);
			}
		}
		public void Fill() {
			if (null == _table)
				_table = _createTable();
			else
				_table.Clear();
			lock (Connection) {
				_getAdapter().Fill(_table);
			}
			if (null != AfterFill)
				AfterFill(this, new EventArgs());
		}

		public void SuspendUpdate() {
			_bUpdateSuspending = true;
		}
		/// <summary>
		/// Acts only while suspended. If no Update was skipped, nothing is written or rejected,
		/// even when bCommit is true. Example: after SuspendUpdate and three Update calls,
		/// ResumeUpdate(true) performs a single Update. RejectChanges reverts every pending change
		/// in the table, including changes made before the suspension.
		/// </summary>
		public void ResumeUpdate(bool bCommit) {
			if (_bUpdateSuspending) {
				if( 0 < _nUpdateSuspendCount ) {
					if (bCommit) {
						lock (Connection) {
							_getAdapter().Update(this.Table);
						}
					}
					else { // アップデートしない時
						var table = this.Table;
						table.RejectChanges();
					}
					_nUpdateSuspendCount = 0;
				}
				_bUpdateSuspending = false;
			}
		}

		/// <summary>
		/// テーブルを直接取得する用途で使用を期待する
		/// </summary>
		public TDataTable TableDirect { get { return _table; } }

		/// <summary>
		/// The connection is not disposed here; only the adapter and the table are.
		/// </summary>
		public void Dispose() {
			if (null != _adapter ) {
				_adapter.Dispose();
				_adapter = null;
			}
			if ( null != _table ) {
				_table.Dispose();
				_table = null;
			}
		}
	}
}
