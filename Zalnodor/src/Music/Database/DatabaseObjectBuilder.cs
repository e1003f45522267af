using System.Data.Common;

namespace Zalnodor.Music.Database
{
    /// <summary>
    /// Makes the database objects of the program; the library is kept in SQLite.
    /// </summary>
    public static class DatabaseObjectBuilder
    {
        public static DbProviderFactory GetProviderFactory()
        {
            return System.Data.SQLite.SQLiteFactory.Instance;
        }

        public static IMasterDatabase2 CreateMasterDBObject2()
        {
            return MasterDBObject3.Create();
        }
    }
}
