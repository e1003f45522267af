/*
 * Abstract EasyTable whose constructor hands the columns returned by getColumns to SetupColumns.
 */
using System.Data;

namespace Zalnodor.Music.Database {
	public abstract class TemplateDataTable : EasyTable {
		protected abstract DataColumn[] getColumns();
		public TemplateDataTable()
			: base() {
			// getColumns runs before the subclass constructor body, so it cannot rely on fields
			// that body sets.
			SetupColumns(getColumns());
		}

	}
}
