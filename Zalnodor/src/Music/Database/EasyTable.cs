/*
 * A DataTable that builds SQL text and parameters for select, insert, update, delete, create and
 * drop from its own columns and TableName. EasyColumn entries mark primary keys and Work columns
 * through ColumnKind, and Work columns are left out of every statement. SetupColumns must run
 * first: it records the auto-value columns used when new rows are made and sets PrimaryKey, which
 * update and delete need. Each Setup*Command fills a caller-supplied DbCommand and returns it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Zalnodor.Music.Database {
    /// <summary>
    /// 簡易テーブルクラス
    /// </summary>
    public class EasyTable : DataTable {
        /// <summary>
        /// Shared default map from CLR type to SQL column type name, filled once by the static
        /// constructor; unsigned types share the signed names.
        /// </summary>
        protected static Dictionary<Type, string> _TypeNameMap;
        protected EasyColumn.RowChangeDelegate _changeHandler = null;
        protected bool _bRowChange_Processing = false;

        static EasyTable() {
            _TypeNameMap = new Dictionary<Type, string>();
            _TypeNameMap.Add(typeof(string), "TEXT");
            _TypeNameMap.Add(typeof(int), "INTEGER");
            _TypeNameMap.Add(typeof(uint), "INTEGER");
            _TypeNameMap.Add(typeof(Int64), "BIGINT");
            _TypeNameMap.Add(typeof(UInt64), "BIGINT");
            _TypeNameMap.Add(typeof(bool), "BOOL");
            _TypeNameMap.Add(typeof(DateTime), "TIMESTAMP");
            _TypeNameMap.Add(typeof(Byte[]), "BLOB");
        }

        /// <summary>
        /// Each instance starts out referring to the same static dictionary object, not a copy, so
        /// an Add through this reference would change it for every table.
        /// </summary>
        protected IDictionary<Type, string> _typeNameMap = _TypeNameMap;

        /// <summary>
        /// Filled by SetupColumns with the EasyColumns whose IsAutoValue is true, in column order,
        /// and read on every NewRow.
        /// </summary>
        protected List<EasyColumn> _autoValueColumns = new List<EasyColumn>();

        /// <summary>
        /// Hooking TableNewRow here means every row created by NewRow() passes through
        /// EasyTable_TableNewRow.
        /// </summary>
        public EasyTable() : base() { TableNewRow += EasyTable_TableNewRow; }
        public EasyTable(string name) : base(name) { TableNewRow += EasyTable_TableNewRow; }

        public IDictionary<Type, string> TypeNameMap {
            get { return _typeNameMap; }
            // Assigning null restores the shared default map instead of storing null.
            set {
                if (value == null)
                    _typeNameMap = _TypeNameMap;
                else
                    _typeNameMap = value;
            }
        }

        /// <summary>
        /// データ行追加時の振る舞い定義
        /// </summary>
        protected void EasyTable_TableNewRow(object sender, DataTableNewRowEventArgs e) {
            EasyTable tbl = sender as EasyTable;
            if (tbl != null) {
                // Each auto-value column gets col.GetDefaultValue(row) while the new row is still
                // detached, before the caller sets its own values.
                foreach (EasyColumn col in tbl._autoValueColumns) {
                    e.Row[col] = col.GetDefaultValue(e.Row);
                }
            }
        }

        private void EasyTable_RowChange(object sender, DataRowChangeEventArgs e) {
            if (e.Row.RowState != DataRowState.Added) return;
            if (_bRowChange_Processing) return;
            _bRowChange_Processing = true;
            try {
                EasyTable tbl = sender as EasyTable;
                if (tbl != null) {
                    foreach (EasyColumn col in tbl._autoValueColumns) {
                    }
                }
            } finally {
                _bRowChange_Processing = false;
            }
        }

        /// <summary>
        /// Replaces every column with the given list, in order, and rebuilds the auto-value list
        /// and primary key from EasyColumn flags; plain DataColumns are added but never become keys
        /// or auto values. With no key columns PrimaryKey becomes an empty array, and update and
        /// delete setup then throw.
        /// </summary>
        public void SetupColumns(IList<DataColumn> columns) {
            List<DataColumn> pkeys = new List<DataColumn>();
            Columns.Clear();
            _autoValueColumns.Clear();
            foreach (DataColumn column in columns) {
                Columns.Add(column);
                EasyColumn ecol = column as EasyColumn;
                if (ecol != null) {
                    if (ecol.IsAutoValue) {
                        _autoValueColumns.Add(ecol);
                    }
                    // Key detection uses exact equality, so a kind that combines PrimaryKey with
                    // other flags is not taken as a key here, unlike the flag test used for Work.
                    if (ecol.ColumnKind == ColumnKindType.PrimaryKey) {
                        pkeys.Add(column);
                    }
                }
            }
            PrimaryKey = pkeys.ToArray();
        }

        /// <summary>
        /// For table Songs with columns Id, Name and a Work column Tmp, the text becomes "select
        /// [Id], [Name] from [Songs]".
        /// </summary>
        public DbCommand SetupSelectCommand(DbCommand cmd) {
            if (TableName == null || TableName == "") {
                throw new InvalidOperationException("SetupSelectCommand()の実行するにはTableNameを設定しておく必要があります。");
            }
            List<string> selkeys = new List<string>();
            foreach (DataColumn column in Columns) {
                EasyColumn ecol = column as EasyColumn;
                // A column is kept unless it is an EasyColumn carrying the Work flag; plain
                // DataColumns are always kept. Insert, update and create use the same test.
                if (ecol == null || (ecol.ColumnKind & ColumnKindType.Work) != ColumnKindType.Work) {
                    selkeys.Add(string.Format("[{0}]", column.ColumnName));
                }
            }
            cmd.CommandText = string.Format("select {1} from [{0}]", TableName, string.Join(", ", selkeys.ToArray()));
            return cmd;
        }

        public DbCommand SetupInsertCommand(DbCommand cmd) {
            if (TableName == null || TableName == "") {
                throw new InvalidOperationException("SetupInsertCommand()の実行するにはTableNameを設定しておく必要があります。");
            }
            List<string> selkeys = new List<string>();
            List<string> selvals = new List<string>();
            foreach (DataColumn column in Columns) {
                EasyColumn ecol = column as EasyColumn;
                if (ecol == null || (ecol.ColumnKind & ColumnKindType.Work) != ColumnKindType.Work) {
                    selkeys.Add(string.Format("[{0}]", column.ColumnName));
                    selvals.Add(string.Format("@{0}", column.ColumnName));
                    DbParameter p = cmd.CreateParameter();
                    if (ecol != null) {
                        p.DbType = ecol.GetDbType();
                    } else {
                        p.DbType = DbType.Object;
                    }
                    p.Direction = ParameterDirection.Input;
                    p.ParameterName = "@" + column.ColumnName;
                    p.SourceVersion = DataRowVersion.Current;
                    p.SourceColumn = column.ColumnName;
                    cmd.Parameters.Add(p);
                }
            }
            cmd.CommandText = string
                .Format("insert into [{0}] ({1}) values ({2})",
                        TableName, string.Join(", ", selkeys.ToArray()),
                        string.Join(", ", selvals.ToArray()));
            return cmd;
        }

        public DbCommand SetupUpdateCommand(DbCommand cmd) {
            if (TableName == null || TableName == "") {
                throw new InvalidOperationException(
                    "SetupUpdateCommand()の実行するにはTableNameを設定しておく必要があります。");
            }
            if (PrimaryKey == null || PrimaryKey.Length < 1) {
                throw new InvalidOperationException(
                    "SetupUpdateCommand()の実行するにはPrimaryKeyを設定しておく必要があります。");
            }
            List<string> sets = new List<string>();
            List<string> conds = new List<string>();
            foreach (DataColumn column in Columns) {
                EasyColumn ecol = column as EasyColumn;
                if (ecol == null || (ecol.ColumnKind & ColumnKindType.Work) != ColumnKindType.Work) {
                    if (ecol != null) {
                        ecol.GetDbType();
                    }
                    sets.Add(string.Format("[{0}]=@set_{0}", column.ColumnName));
                    DbParameter p = cmd.CreateParameter();
                    p.ParameterName = string.Format("@set_{0}", column.ColumnName);
                    p.Direction = ParameterDirection.Input;
                    p.SourceVersion = DataRowVersion.Current;
                    p.SourceColumn = column.ColumnName;
                    cmd.Parameters.Add(p);
                }
            }
            foreach (DataColumn column in PrimaryKey) {
                conds.Add(string.Format("[{0}] = @cnd_{0}", column.ColumnName));
                DbParameter p = cmd.CreateParameter();
                p.ParameterName = string.Format("@cnd_{0}", column.ColumnName);
                p.Direction = ParameterDirection.Input;
                p.SourceVersion = DataRowVersion.Original;
                p.SourceColumn = column.ColumnName;
                cmd.Parameters.Add(p);
            }
            // The key conditions are joined by TableUtilitiy.JoinConditions with "and"; with key
            // Id the text starts "update [Songs] set [Id]=@set_Id, [Name]=@set_Name where (".
            cmd.CommandText = string
                .Format("update [{0}] set {1} where ({2})",
                        TableName, string.Join(", ", sets.ToArray()),
                        TableUtilitiy.JoinConditions("and", conds.ToArray()));
            return cmd;
        }

        /// <summary>
        /// Only the key columns, with their Original values, are needed to find the row to delete.
        /// </summary>
        public DbCommand SetupDeleteCommand(DbCommand cmd) {
            if (TableName == null || TableName == "") {
                throw new InvalidOperationException(
                    "SetupDeleteCommand()の実行するにはTableNameを設定しておく必要があります。");
            }
            if (PrimaryKey == null || PrimaryKey.Length < 1) {
                throw new InvalidOperationException(
                    "SetupDeleteCommand()の実行するにはPrimaryKeyを設定しておく必要があります。");
            }
            List<string> conds = new List<string>();
            foreach (DataColumn column in PrimaryKey) {
                conds.Add(string.Format("[{0}] = @cnd_{0}", column.ColumnName));
                DbParameter p = cmd.CreateParameter();
                p.ParameterName = string.Format("@cnd_{0}", column.ColumnName);
                p.Direction = ParameterDirection.Input;
                p.SourceVersion = DataRowVersion.Original;
                p.SourceColumn = column.ColumnName;
                cmd.Parameters.Add(p);
            }
            cmd.CommandText = string
                .Format("delete from [{0}] where ({1})",
                        TableName, TableUtilitiy.JoinConditions("and", conds.ToArray()));
            return cmd;
        }

        public DbCommand SetupCreateCommand(DbCommand cmd) {
            if (TableName == null || TableName == "") {
                throw new InvalidOperationException(
                    "SetupUpdateCommand()の実行するにはTableNameを設定しておく必要があります。");
            }
            List<string> calumns = new List<string>();
            foreach (DataColumn column in Columns) {
                EasyColumn ecol = column as EasyColumn;
                if (ecol == null || (ecol.ColumnKind & ColumnKindType.Work) != ColumnKindType.Work) {
                    // With the default map, a DataType it lacks, such as double, makes the indexer
                    // throw KeyNotFoundException. Names are not bracketed here, so Id and Name
                    // give "create table Songs (Id INTEGER, Name TEXT) ;".
                    var typeName = _typeNameMap[column.DataType];
                    calumns.Add(string.Format("{0} {1}", column.ColumnName, typeName));
                }
            }
            cmd.CommandText = string
                .Format("create table {0} ({1}) ;",
                        TableName, string.Join(", ", calumns.ToArray()));
            return cmd;
        }

        public DbCommand SetupDropCommand(DbCommand cmd) {
            if (TableName == null || TableName == "") {
                throw new InvalidOperationException(
                    "SetupUpdateCommand()の実行するにはTableNameを設定しておく必要があります。");
            }
            // Needs only TableName; "if exists" skips the drop when the table is not there.
            cmd.CommandText = string.Format("drop table if exists {0}", TableName);
            return cmd;
        }
    }
}
