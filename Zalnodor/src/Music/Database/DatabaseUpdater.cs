using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using Zalnodor.Music.Types;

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
    

        /// <summary>
        /// Deletes the targets whose model type is set but is none of models (a library taken over from an
        /// older version can hold such targets), and lists each deleted target with its playlists in deleted.
        /// </summary>
        public static void DeleteUnavailableTarget(IMasterDatabase2 db, IList<string> models, IList<TargetModel> deleted)
        {
            foreach (ITargetDevice device in new List<ITargetDevice>(db.ReadDevices().Values))
            {
                string modelType = TargetExtendInfo.GetTargetExtendInfo(device).ModelType;
                if (string.IsNullOrEmpty(modelType) || models.Contains(modelType))
                {
                    continue;
                }
                TargetModel target = new TargetModel();
                target.ID = device.TargetID;
                target.Name = device.TargetName;
                target.Icon = device.Icon;
                foreach (DataRow row in db.GetTable("T_PLAYLIST").Select(string.Format("TARGET_ID = {0}", (int)device.TargetID)))
                {
                    PlaylistModel playlist = new PlaylistModel();
                    playlist.Name = (string)row["PLAYLIST_NAME"];
                    playlist.Kind = row.IsNull("_DYN_MOD") ? PlaylistModel.EnumKind.Static : PlaylistModel.EnumKind.Dynamic;
                    target.Playlists.Add(playlist);
                }
                db.DeleteDevice(device);
                deleted.Add(target);
            }
        }

        /// <summary>
        /// Deletes the smart (dynamic) playlists still held for the given targets, which no longer exist.
        /// </summary>
        public static void DeleteUnavailableDynamicPlaylist(IMasterDatabase2 db, IList<TargetModel> targets)
        {
            foreach (TargetModel target in targets)
            {
                List<string> names = new List<string>();
                foreach (DataRow row in db.GetTable("T_PLAYLIST").Select(string.Format("TARGET_ID = {0}", (int)target.ID)))
                {
                    if (!row.IsNull("_DYN_MOD"))
                    {
                        names.Add((string)row["PLAYLIST_NAME"]);
                    }
                }
                foreach (string name in names)
                {
                    db.DeletePlaylist(target.ID, name);
                }
            }
        }
    }
}
