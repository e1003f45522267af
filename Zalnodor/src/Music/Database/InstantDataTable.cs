/*
 * Builds a named, case-insensitive EasyTable in one call, with columns and primary key set through
 * SetupColumns.
 */
using System.Data;

namespace Zalnodor.Music.Database {
    public class InstantDataTable : EasyTable {
        public InstantDataTable(string tableName, params DataColumn[] columns) {
            CaseSensitive = false;
            TableName = tableName;
            SetupColumns(columns);
        }
    }
}
