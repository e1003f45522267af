using System;
using System.Data;

namespace Zalnodor.Music.Database
{
    /// <summary>
    /// Direct access to the in-memory tables of the library database and their adapters.
    /// </summary>
    public static class _MasterDatabaseAccessor2
    {
        /// <summary>
        /// The loaded table of that name (T_SONG_MASTER, T_PLAYLIST, ...); changes are written
        /// with GetAdapter(...).Update.
        /// </summary>
        public static DataTable GetTable(this IMasterDatabase2 db, string tableName)
        {
            return ((MasterDBObject3)db)._dataSet.Tables[tableName];
        }

        public static AdapterSubset GetAdapter(IMasterDatabase2 db, string tableName)
        {
            var m = (MasterDBObject3)db;
            switch (tableName)
            {
                case "T_TARGET": return m.T_TARGET._getAdapter();
                case "T_SONG_MASTER": return m._T_SONG_MASTER._getAdapter();
                case "T_SONGATT": return m.T_SONGATT._getAdapter();
                case "T_PLAYLIST": return m.T_PLAYLIST._getAdapter();
                case "T_PLAYLIST_SONG": return m.T_PLAYLIST_SONG._getAdapter();
                case "T_PICT": return m.T_PICT._getAdapter();
                case "T_WATCHFOLDER": return m.T_WATCHFOLDER._getAdapter();
                case "T_DBATT": return m.T_DBATT._getAdapter();
                case "T_PLAYLISTATT": return m.T_PLAYLISTATT._getAdapter();
                case "T_INFO": return m.T_INFO._getAdapter();
                case "T_PICT_LIST": return m.T_PICT_LIST._getAdapter();
            }
            throw new ArgumentException("Unknown table: " + tableName, "tableName");
        }
    }
}
