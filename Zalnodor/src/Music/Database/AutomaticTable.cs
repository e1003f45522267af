/*
 * Keeps a DataTable copy of a DataView. Setting View rebuilds the schema from the view's source
 * table and refills the rows. A ListChanged event from the view only sets IsViewListChanged; rows
 * are not touched until Refresh runs again, which clears the flag. When the view is disposed, its
 * handlers are removed and the schema is emptied. The virtual InsertAt, RemoveAt and ReplaceAt let
 * subclasses change how rows are placed.
 */
using System;
using System.Data;
using System.ComponentModel;
using Zalnodor.Utility;

namespace Zalnodor.Music.Database {
	public class AutomaticTable : DataTable {
		DataView _view;
		public bool IsViewListChanged { get; private set; }

		public AutomaticTable() {
		}
		public AutomaticTable(DataView view)
			: this() {
				View = view;
		}
		public AutomaticTable(string tableName)
			: this() {
				TableName = tableName;
		}

		public DataView View {
			get {
				return _view;
			}
			// Assigning the same view does nothing. Handlers move to the new view before the
			// rebuild, so the old view no longer sets the change flag.
			set {
				if (_view == value)
					return;
				unregisterEvents();
				_view = value;
				registerEvents();

				ResetSchema();
				Refresh();
			}
		}

		private void registerEvents() {
			if (_view != null) {
				_view.ListChanged += new ListChangedEventHandler(_view_ListChanged);
				_view.Disposed += new EventHandler(_view_Disposed);
			}
		}
		private void unregisterEvents() {
			if (_view != null) {
				_view.ListChanged -= new ListChangedEventHandler(_view_ListChanged);
				_view.Disposed -= new EventHandler(_view_Disposed);
			}
		}

		void _view_Disposed(object sender, EventArgs e) {
			unregisterEvents();
			_view = null;
			ResetSchema();
		}

		void _view_ListChanged(object sender, ListChangedEventArgs e) {
			using (DebugUtility.AutoTrace("TID={0:X08}", System.Threading.Thread.CurrentThread.ManagedThreadId)) {
				// 変更点として記憶しておく
				IsViewListChanged = true;
			}
		}

		/// <summary>
		/// DataTable.Reset drops all columns, rows and constraints first. Only each column's name
		/// and type are copied, and every column accepts nulls. The primary key is rebuilt by
		/// looking the key column names up in the new columns.
		/// </summary>
		protected virtual void ResetSchema() {
			Reset();
			if (null == _view)
				return;
			if (null == _view.Table)
				return;

			var srcTable = _view.Table;
			DataColumn column;
			foreach (DataColumn col in srcTable.Columns) {
				column = new DataColumn();
				column.ColumnName = col.ColumnName;
				column.DataType = col.DataType;
				column.AllowDBNull = true;
				this.Columns.Add(column);
			}
			var pk = new DataColumn[srcTable.PrimaryKey.Length];
			foreach (var i in LoopContext.Counter(pk.Length)) {
				pk[i] = this.Columns[srcTable.PrimaryKey[i].ColumnName];
			}
			this.PrimaryKey = pk;
		}
		/// <summary>
		/// Copys data row but columns which coordinated between src and dst.
		/// </summary>
		/// <param name="dst">examign the column</param>
		/// <param name="src">copied the column value</param>
		void copyRow(DataRow dst, DataRow src) {
			// Copies values by name for each writable column of this table, so src must have a
			// column of each name.
			foreach (DataColumn col in this.Columns) {
				if (!col.ReadOnly) {
					try {
						if (!col.AllowDBNull) {
							bool b = src.IsNull(col.ColumnName);
						}
						dst[col] = src[col.ColumnName];
					} catch (System.NullReferenceException) {
						throw;
					}
				}
			}
		}
		/// <summary>
		/// Copying stops at the first row InsertAt refuses. A view row whose Row is null returns at
		/// once, skipping AcceptChanges and leaving IsViewListChanged set. AcceptChanges marks the
		/// copied rows unchanged.
		/// </summary>
		public virtual void Refresh() {
			this.Clear();
			if (_view == null)
				return;
			for (int i = 0; i < _view.Count; i++) {
				DataRowView rowv = _view[i];
				if (null == rowv.Row)
					return;
				int rowCount = this.Rows.Count;
				DataRow row = this.NewRow();
				copyRow(row, rowv.Row);
				if (!InsertAt(row, rowCount))
					break;
			}
			this.AcceptChanges();
			IsViewListChanged = false;
		}
		/// <summary>
		/// A ConstraintException, such as a duplicate primary key, yields false, which makes
		/// Refresh stop filling.
		/// </summary>
		public virtual bool InsertAt(DataRow row, int pos) {
			int rowCount = Rows.Count;
			try {
				if (rowCount <= pos)
					Rows.Add(row);
				else
					Rows.InsertAt(row, pos);
				return true;
			} catch (System.Data.ConstraintException) {
				return false;
			}
		}
		public virtual void RemoveAt(int pos) {
			Rows.RemoveAt(pos);
		}
		public virtual void ReplaceAt(DataRow newRow, int pos) {
			var row = Rows[pos];
			row.BeginEdit();
			copyRow(row, newRow);
			row.EndEdit();
		}
		protected override void OnRowChanged(DataRowChangeEventArgs e) {
			base.OnRowChanged(e);
		}
	}
}
