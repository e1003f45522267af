using System;

namespace Zalnodor.Music.Database
{
    /// <summary>
    /// Kind of an EasyColumn. PrimaryKey columns form the table key, AllowNull columns accept
    /// DBNull, and Work columns live only in memory and are left out of the SQL.
    /// </summary>
    [Flags]
    public enum ColumnKindType
    {
        Normal = 0,
        PrimaryKey = 0x1,
        AllowNull = 0x2,
        Work = 0x4,
    }
}
