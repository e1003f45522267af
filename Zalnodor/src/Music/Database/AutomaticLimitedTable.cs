/*
 * Extends AutomaticTable so the mirrored rows can be capped by a pluggable ILimitOperation. When
 * LimitOperation is null, Refresh, InsertAt, RemoveAt and ReplaceAt fall back to the base
 * behaviour. Otherwise each call is handed to the operation, with this table as the output and
 * View as the input. Installing an operation resets the table through it, and any PropertyChange
 * from that operation resets it again. LimitCountOperation caps the number of rows, and
 * LimitValueOperation caps the running sum of one integer column.
 */
using System;
using System.Data;
using Zalnodor.Utility;
using System.ComponentModel;

namespace Zalnodor.Music.Database {
	public class AutomaticLimitedTable : AutomaticTable {

		ILimitOperation _limitOperation = null;

		public AutomaticLimitedTable() : base() { }
		public AutomaticLimitedTable(DataView view) : base(view) { }
		public AutomaticLimitedTable(string name)  : base(name) { }

		public ILimitOperation LimitOperation {
			get {
				return _limitOperation;
			}
			set {
				if( _limitOperation == value)
					return;
				// The outgoing operation is unhooked before its Cleanup runs, so a later property
				// change on it no longer resets this table.
				if (null != _limitOperation) {
					_limitOperation.PropertyChange -= _limitOperation_PropertyChange;
					_limitOperation.Cleanup(this, this.View);
				}
				_limitOperation = value;
				// The new operation rebuilds the table from View before its change event is
				// hooked.
				if (null != _limitOperation) {
					_limitOperation.Reset(this, this.View);
					_limitOperation.PropertyChange += _limitOperation_PropertyChange;
				}
			}
		}

		/// <summary>
		/// The sender check ignores events from an operation that is no longer installed. A change
		/// of LimitCount or LimitValue re-runs Reset against the current View.
		/// </summary>
		void _limitOperation_PropertyChange(object sender, PropertyChangedEventArgs e) {
			if( null != _limitOperation && _limitOperation == sender ) {
				_limitOperation.Reset(this, this.View);
			}
		}
		/// <summary>
		/// With a limit in place, the table is emptied and refilled by the operation. Unlike the
		/// base Refresh, this path neither calls AcceptChanges nor clears IsViewListChanged.
		/// </summary>
		public override void Refresh() {
			if (_limitOperation == null) {
				base.Refresh();
				return;
			}
			Clear();
			if (View != null)
				_limitOperation.Reset(this, View);
		}

		public override bool InsertAt(DataRow row, int pos) {
			if (_limitOperation == null) {
				return base.InsertAt(row, pos);
			}
			return _limitOperation.InsertAt(row, pos, this, View);
		}

		public override void RemoveAt(int pos) {
			if (_limitOperation == null) {
				base.RemoveAt(pos);
				return;
			}

			_limitOperation.RemoveAt(pos, this, View);
		}

		public override void ReplaceAt(DataRow newRow, int pos) {
			if (_limitOperation == null) {
				base.ReplaceAt(newRow, pos);
				return;
			}
			_limitOperation.ReplaceAt(newRow, pos, this, View);
		}

		/// <summary>
		/// Every member receives the output table and the input view as arguments, so an
		/// implementation needs no reference to the table it limits.
		/// </summary>
		public interface ILimitOperation {
			void Reset(DataTable outputTable, DataView inputView);
			void Cleanup(DataTable outputTable, DataView inputView);
			event PropertyChangedEventHandler PropertyChange;

			bool InsertAt(DataRow row,int pos, DataTable outputTable,DataView inputView);
			void RemoveAt(int pos, DataTable outputTable, DataView inputView);
			void ReplaceAt(DataRow newRow, int pos, DataTable outputTable, DataView inputView);
		}
		/// <summary>
		/// Keeps the output as copies of the leading view rows, capped at the smallest of the view
		/// count, LimitCount and 9999.
		/// </summary>
		public class LimitCountOperation : ILimitOperation {
			private int _limitCount = 0;
			public int LimitCount {
				get { return _limitCount; }
				// PropertyChange fires even when the value is unchanged, so each assignment causes
				// the owning table to reset.
				set { _limitCount = value;
				if (null != PropertyChange)
					PropertyChange(this, new PropertyChangedEventArgs("LimitCount"));
				}
			}
			public event PropertyChangedEventHandler PropertyChange;
			/// <summary>
			/// Rows are matched by column name. Every writable column of the output table must also
			/// exist by that name in the view.
			/// </summary>
			private void copyRow(DataRow row, DataColumnCollection cols, DataRowView rowView) {
				foreach (DataColumn col in cols) {
					if (!col.ReadOnly) {
						row[col.ColumnName] = rowView[col.ColumnName];
					}
				}
			}
			/// <summary>
			/// Appends the row when pos is at or past the end, and inserts it at pos otherwise. A
			/// ConstraintException, such as a duplicate primary key, is swallowed, so the row is
			/// silently left out.
			/// </summary>
			private void insViewToTable(DataTable outputTable, DataView inputView, int pos) {
				var rowView = inputView[pos];
				var newrow = outputTable.NewRow();
				copyRow(newrow, outputTable.Columns, inputView[pos]);
				try {
					if (outputTable.Rows.Count <= pos)
						outputTable.Rows.Add(newrow);
					else
						outputTable.Rows.InsertAt(newrow, pos);
				} catch (System.Data.ConstraintException) { }
			}

			/// <summary>
			/// For example, with 50 view rows and LimitCount 20 the table is trimmed or filled to
			/// 20. A duplicate-key row that cannot be added is skipped, and the loop stops once the
			/// view has no more rows.
			/// </summary>
			public void Reset(DataTable outputTable, DataView inputView) {
				int inputViewRows = (null != inputView) ? inputView.Count : 0;
				int smallest = Math.Min(Math.Min(inputViewRows, LimitCount), 9999);
				int oldCount = outputTable.Rows.Count;
				// Filling resumes at the view index equal to the current row count. The rows
				// already present are kept untouched.
				int vpos = oldCount;
				// Example: with 5 rows, 50 view rows and LimitCount 20, the target is 20, so view
				// rows 5 through 19 are appended. With 25 rows, the last 5 are removed instead.
				while (smallest != outputTable.Rows.Count) {
					if (smallest < outputTable.Rows.Count)
						outputTable.Rows.RemoveAt(outputTable.Rows.Count - 1);
					else if (vpos < inputViewRows)
						insViewToTable(outputTable, inputView, vpos++);
					else
						break;
				}
			}
			public void Cleanup(DataTable outputTable, DataView inputView) {
				// 何も確保してないので、何も解放しなくて良し！
			}

			/// <summary>
			/// The row argument is not used; the copied data always comes from inputView[pos].
			/// Example: with a cap of 20 and 20 rows, inserting at 5 adds view row 5, and the trim
			/// loop then drops the last row. Inserting at 20 is refused and returns false.
			/// </summary>
			public bool InsertAt(DataRow row, int pos, DataTable outputTable, DataView inputView) {
				bool success = true;
				int smallest = Math.Min(Math.Min(inputView.Count, LimitCount), 9999);
				// オーバーしたらダメ
				if ((outputTable.Rows.Count < pos) || smallest <= pos) // 挿入場所がリミットを超えたらだめ
					success = false;

				if( success)
					insViewToTable(outputTable,inputView,pos);
				while (smallest < outputTable.Rows.Count)
					outputTable.Rows.RemoveAt(outputTable.Rows.Count - 1);
				return success;
			}
			/// <summary>
			/// Example: with a cap of 20 and 20 rows, removing at 3 leaves 19 rows, and the loop
			/// then appends view row 19 to restore the count.
			/// </summary>
			public void RemoveAt(int pos, DataTable outputTable, DataView inputView) {
				int smallest = Math.Min(Math.Min(inputView.Count, LimitCount), 9999);
				outputTable.Rows.RemoveAt(pos);
				for (int vpos = outputTable.Rows.Count; outputTable.Rows.Count < smallest && vpos < inputView.Count; vpos++)
					insViewToTable(outputTable, inputView, vpos);
			}

			/// <summary>
			/// The row count does not change here, so the cap needs no adjustment.
			/// </summary>
			public void ReplaceAt(DataRow newRow, int pos, DataTable outputTable, DataView inputView) {
				// limit独自の操作は無い
				DataRow oldRow = outputTable.Rows[pos];
				oldRow.BeginEdit();
				TableUtilitiy.StandardRowCopy(oldRow, newRow);
				oldRow.EndEdit();
			}
		}

		/// <summary>
		/// Keeps rows whose values in the named column sum to at most LimitValue, and tracks that
		/// sum in _summary. A null value counts as 0. Values are unboxed as int, so a column
		/// holding another type such as long throws InvalidCastException.
		/// </summary>
		public class LimitValueOperation : ILimitOperation {
			private readonly string _limitValueColumnName;
			public LimitValueOperation(string limitValueColumnName) {
				_limitValueColumnName = limitValueColumnName;
			}
			private long _limitValue = 0;
			/// <summary>
			/// Running sum of the limit column over the rows this operation has placed in the
			/// output. Every add, remove and replace must adjust it.
			/// </summary>
			private long _summary = 0;
			public long LimitValue {
				get { return _limitValue; }
				set { _limitValue = value;
				if (null != PropertyChange)
					PropertyChange(this, new PropertyChangedEventArgs("LimitValue"));
				}
			}
			public event PropertyChangedEventHandler PropertyChange;
			private void copyRow(DataRow row, DataColumnCollection cols, DataRowView rowView) {
				foreach (DataColumn col in cols) {
					if (!col.ReadOnly) {
						row[col.ColumnName] = rowView[col.ColumnName];
					}
				}
			}
			/// <summary>
			/// Appends view rows in order, up to 9999, and stops at the first row that would exceed
			/// the limit rather than skipping it. Example: with LimitValue 600 and values 200, 300,
			/// 150, the first two are kept (sum 500), and 150 would make 650, so the loop stops.
			/// </summary>
			public void Reset(DataTable outputTable, DataView inputView) {
				outputTable.Clear();
				_summary = 0;
				if (null == inputView)
					return;

				for (int i = 0; i < inputView.Count && i < 9999; i++) {
					DataRowView rowView = inputView[i];

					DataRow newrow = outputTable.NewRow();
					copyRow(newrow, outputTable.Columns, rowView);
					if (!InsertAt(newrow, outputTable.Rows.Count, outputTable, inputView))
						break;
				}
			}
			/// <summary>
			/// LimitValue is zeroed without raising PropertyChange. An instance installed again
			/// admits only zero-value rows until LimitValue is set.
			/// </summary>
			public void Cleanup(DataTable outputTable, DataView inputView) {
				_limitValue = 0;
				_summary = 0;
			}

			/// <summary>
			/// Appending is refused only if the sum would pass the limit, so reaching it exactly is
			/// allowed: a sum of 500 plus 100 against 600 succeeds. An insert before the end is
			/// always accepted and removeOver trims from the end instead. Example: rows 200 and 300
			/// with limit 600; inserting 250 at 0 gives 750, and the trailing 300 is dropped,
			/// leaving 450.
			/// </summary>
			public bool InsertAt(DataRow row, int pos, DataTable outputTable, DataView inputView) {
				int limitValue = 0;
				if (!row.IsNull(_limitValueColumnName)) {
					limitValue = (int)row[_limitValueColumnName];
				}
				if (outputTable.Rows.Count <= pos) {
					if (_limitValue < _summary + limitValue) // 挿入場所がリミットを超えたらだめ
						return false;
					outputTable.Rows.Add(row);
					_summary += limitValue;
					return true;
				}
				outputTable.Rows.InsertAt(row, pos);
				_summary += limitValue;
				removeOver(outputTable);
				return true;
			}
			/// <summary>
			/// Removes rows from the end until the sum is within the limit; once the table is empty
			/// the sum is reset to 0.
			/// </summary>
			private void removeOver(DataTable outputTable) {
				while (_limitValue < _summary && 0 < outputTable.Rows.Count) {
					int lastpos = outputTable.Rows.Count - 1;
					DataRow row = outputTable.Rows[lastpos];
					int limitValue = 0;
					if (!row.IsNull(_limitValueColumnName)) {
						limitValue = (int)row[_limitValueColumnName];
					}
					outputTable.Rows.RemoveAt(lastpos);
					_summary -= limitValue;
				}
				if (outputTable.Rows.Count < 1) {
					_summary = 0;
				}
			}

			/// <summary>
			/// After the removal, view rows from the index equal to the new count are appended
			/// while the sum is below the limit. Appending stops at the first row InsertAt refuses.
			/// </summary>
			public void RemoveAt(int pos, DataTable outputTable, DataView inputView) {
				DataRow row = outputTable.Rows[pos];
				int limitValue = 0;
				if (!row.IsNull(_limitValueColumnName)) {
					limitValue = (int)row[_limitValueColumnName];
				}
				outputTable.Rows.RemoveAt(pos);
				_summary -= limitValue;
				for (int vpos = outputTable.Rows.Count; _summary < _limitValue && vpos < inputView.Count; vpos++) {
					DataRowView rowView = inputView[vpos];
					var newrow = outputTable.NewRow();
					copyRow(newrow, outputTable.Columns, rowView);
					if (!InsertAt(newrow, outputTable.Rows.Count, outputTable, inputView))// 正確に補正
						return;
				}
			}

			/// <summary>
			/// The newRow argument is overwritten with the data of inputView[pos]. The sum is
			/// adjusted by the difference between the old and new values. Example: with limit 600
			/// and rows 200 and 300, replacing row 1 with a view value of 450 gives 650, so
			/// removeOver drops that last row, leaving 200.
			/// </summary>
			public void ReplaceAt(DataRow newRow, int pos, DataTable outputTable, DataView inputView) {
				DataRow oldRow = outputTable.Rows[pos];
				int limitValue = 0;
				if (!oldRow.IsNull(_limitValueColumnName)) {
					limitValue = (int)oldRow[_limitValueColumnName];
				}
				_summary -= limitValue;
				oldRow.BeginEdit();
				copyRow(oldRow, outputTable.Columns, inputView[pos]);
				limitValue = 0;
				if (!oldRow.IsNull(_limitValueColumnName)) {
					limitValue = (int)oldRow[_limitValueColumnName];
				}
				_summary += limitValue;
				oldRow.EndEdit();

				if (_limitValue < _summary)// リミット値を超えたら除去
					removeOver(outputTable);
				else {// 足りないようだったら足し込む
					for (int vpos = outputTable.Rows.Count; _summary < _limitValue && vpos < inputView.Count; vpos++) {
						DataRowView rowView = inputView[vpos];
						newRow = outputTable.NewRow();
						copyRow(newRow, outputTable.Columns, rowView);
						if (!InsertAt(newRow, outputTable.Rows.Count, outputTable, inputView))// 正確に補正
							return;
					}
				}
			}
		}
	}
}
