using System;
using System.Collections.Generic;
using System.Data;
using Zalnodor.Music.Database.DataTables;

namespace Zalnodor.Music.Database
{
    /// <summary>
    /// Snapshot over a SongSnapshotTable, filled by MasterDBObject3.SelectSnapshot.
    /// </summary>
    public class SongSnapshot : ISongSnapshot
    {
        private readonly SongSnapshotTable _table = new SongSnapshotTable();
        private List<string> _artistNames = new List<string>();
        private List<string> _albumNames = new List<string>();

        /// <summary>
        /// The selection the snapshot was last filled with.
        /// </summary>
        public ISongSelectParams SelectParams { get; set; }

        public DataTable SnapshotTable
        {
            get { return _table; }
        }

        public DataView FilteredView
        {
            get { return _table.DefaultView; }
        }

        public IList<string> ArtistNames
        {
            get { return _artistNames; }
        }

        public IList<string> AlbumNames
        {
            get { return _albumNames; }
        }

        /// <summary>
        /// Rebuilds the artist list from every song, the album list from the songs of the
        /// filter's artists, and the view from the songs of the filter's artists and albums.
        /// </summary>
        public void Refresh(ISongFilterParams filter)
        {
            string artistCond = nameCondition("ARTIST_NAME", filter.ArtistNames);
            string albumCond = nameCondition("ALBUM_NAME", filter.AlbumNames);
            _artistNames = distinctNames(_table.Select(), "ARTIST_NAME");
            _albumNames = distinctNames(_table.Select(artistCond), "ALBUM_NAME");
            _table.DefaultView.RowFilter = TableUtilitiy.JoinConditions("and", artistCond, albumCond);
        }

        private static string nameCondition(string column, IList<string> names)
        {
            var conds = new List<string>();
            foreach (string name in names)
            {
                conds.Add(string.Format("{0} = '{1}'", column, TableUtilitiy.dbEsc(name, false)));
            }
            return TableUtilitiy.JoinConditions("or", conds.ToArray());
        }

        /// <summary>
        /// Non-empty names, sorted, each once regardless of case.
        /// </summary>
        private static List<string> distinctNames(DataRow[] rows, string column)
        {
            var names = new SortedDictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
            foreach (DataRow row in rows)
            {
                string name = row[column] as string;
                if (!string.IsNullOrEmpty(name) && !names.ContainsKey(name))
                {
                    names.Add(name, name);
                }
            }
            return new List<string>(names.Values);
        }
    }
}
