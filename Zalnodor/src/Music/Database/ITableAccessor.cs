/*
 * Members for filling a DataTable, writing its changes back and disposing of the accessor.
 */
using System;
using System.Data;

namespace Zalnodor.Music.Database {
	/// <summary>
	///  <see cref="TableAccessor"/>のインターフェース
	/// </summary>
	public interface ITableAccessor : System.IDisposable {
		void Fill();
		DataTable Table { get; }
		void Update();
	}
}
