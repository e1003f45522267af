using System;
using System.Data;

namespace Zalnodor.Music.Database
{
    /// <summary>
    /// DataColumn with a column kind and a default that is either a fixed value or a delegate
    /// asked for each new row.
    /// </summary>
    public abstract class EasyColumn : DataColumn
    {
        /// <summary>
        /// Gives the default value of a new row, such as the current time stamp.
        /// </summary>
        public delegate object DefaultValueDelegate();

        public delegate void RowChangeDelegate(DataRow row);

        private ColumnKindType _columnKind = ColumnKindType.Normal;
        private DefaultValueDelegate _defaultValueDelegate = null;

        protected EasyColumn() { }

        /// <summary>
        /// Only AllowNull columns accept DBNull. A DefaultValueDelegate default makes the column an
        /// auto-value column; any other non-null default becomes DefaultValue.
        /// </summary>
        protected EasyColumn(string name, Type type, ColumnKindType kind, object oDefault)
            : base(name, type)
        {
            _columnKind = kind;
            AllowDBNull = (kind & ColumnKindType.AllowNull) == ColumnKindType.AllowNull;
            _defaultValueDelegate = oDefault as DefaultValueDelegate;
            if (_defaultValueDelegate == null && oDefault != null)
            {
                DefaultValue = oDefault;
            }
        }

        public ColumnKindType ColumnKind
        {
            get { return _columnKind; }
        }

        public bool IsAutoValue
        {
            get { return _defaultValueDelegate != null; }
        }

        public object GetDefaultValue(DataRow row)
        {
            if (_defaultValueDelegate != null)
            {
                return _defaultValueDelegate();
            }
            return DefaultValue;
        }

        public DbType GetDbType()
        {
            switch (Type.GetTypeCode(DataType))
            {
                case TypeCode.String: return DbType.String;
                case TypeCode.Int32: return DbType.Int32;
                case TypeCode.UInt32: return DbType.UInt32;
                case TypeCode.Int64: return DbType.Int64;
                case TypeCode.UInt64: return DbType.UInt64;
                case TypeCode.Boolean: return DbType.Boolean;
                case TypeCode.DateTime: return DbType.DateTime;
            }
            if (DataType == typeof(byte[]))
            {
                return DbType.Binary;
            }
            return DbType.Object;
        }
    }
}
