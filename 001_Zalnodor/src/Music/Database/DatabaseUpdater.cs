using System.Data.Common;
using System.IO;

namespace Zalnodor.Music.Database
{
    /// <summary>
    /// Creates and tidies the library database file before the program opens it.
    /// </summary>
    public static class DatabaseUpdater
    {
        /// <summary>
        /// Rows that point at a song, playlist or picture that no longer exists.
        /// </summary>
        private static readonly string[] _CleanupStatements = new string[] {
            "delete from T_SONGATT where SONG_ID not in (select SONG_ID from T_SONG_MASTER);",
            "delete from T_PLAYLIST_SONG where SONG_ID not in (select SONG_ID from T_SONG_MASTER);",
            "delete from T_PLAYLIST_SONG where not exists (select 1 from T_PLAYLIST where T_PLAYLIST.PLAYLIST_ID = T_PLAYLIST_SONG.PLAYLIST_ID and T_PLAYLIST.TARGET_ID = T_PLAYLIST_SONG.TARGET_ID);",
            "delete from T_PLAYLISTATT where PLAYLIST_ID not in (select PLAYLIST_ID from T_PLAYLIST);",
            "delete from T_PICT where PICT_ID not in (select PICT_ID from T_SONG_MASTER) and PICT_ID not in (select PICT_ID from T_PICT_LIST);",
        };

        /// <summary>
        /// Makes an empty library database (current schema) at path, creating its folder.
        /// </summary>
        public static void CreateDatabase(string path)
        {
            string dir = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            using (var db = (MasterDBObject3)MasterDBObject3.Create())
            {
                db.CreateDatabase(path);
            }
        }

        /// <summary>
        /// Run at every start: deletes rows left without their song, playlist or picture users.
        /// A file that is not a library database is left alone (OpenDatabase refuses it).
        /// </summary>
        public static void CleanupEvery(string path)
        {
            if (!System.IO.File.Exists(path))
            {
                return;
            }
            using (DbConnection conn = TableUtilitiy.CreateNewConnection(path))
            {
                if (!TableUtilitiy.TableExists(conn, "T_DBATT"))
                {
                    return;
                }
                conn.Open();
                using (DbTransaction trans = conn.BeginTransaction())
                using (DbCommand cmd = conn.CreateCommand())
                {
                    cmd.Transaction = trans;
                    foreach (string sql in _CleanupStatements)
                    {
                        cmd.CommandText = sql;
                        cmd.ExecuteNonQuery();
                    }
                    trans.Commit();
                }
                conn.Close();
            }
        }
    }
}
