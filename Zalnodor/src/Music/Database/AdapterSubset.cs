/*
 * Wraps a DbDataAdapter so that Fill raises OnAfterFill once the table is loaded, and Update
 * raises OnBeforeUpdate before anything is written.
 */
using System.Data.Common;
using System.Data;
using Zalnodor.Utility;

namespace Zalnodor.Music.Database {
	/// <summary>
	///  <see cref="DbDataAdapter"/>のイベントのみを呼ぶクラス
	/// </summary>
	public class AdapterSubset {
		DbDataAdapter _adap;
		
		public event SubDelegate<DataTable> OnBeforeUpdate;
		public event SubDelegate<DataTable> OnAfterFill;

		public AdapterSubset(DbDataAdapter adap) {
			_adap = adap;
		}
		public void Fill(DataTable tbl) {
			_adap.Fill(tbl);
			if (null != OnAfterFill)
				OnAfterFill(tbl);
		}
		/// <summary>
		/// Handlers run before the adapter writes, so any edits they make to the table are saved in
		/// the same Update.
		/// </summary>
		public void Update(DataTable tbl) {
			if (null != OnBeforeUpdate)
				OnBeforeUpdate(tbl);
			_adap.Update(tbl);
		}
	}
}
