using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Zalnodor.Music.Database.DAP.DapBuilder
{
    /// <summary>
    /// String table of one extensible playlist category (UTF-16, same entry form as DapStringTable).
    /// Strings keep the order they were first added in.
    /// </summary>
    public class DapExtensiblePlaylistStringTable
    {
        private readonly MemoryStream _table = new MemoryStream();
        private readonly Dictionary<string, DAPSTR> _entries = new Dictionary<string, DAPSTR>();

        public DAPSTR Add(string str)
        {
            DAPSTR entry;
            if (!_entries.TryGetValue(str, out entry))
            {
                entry = DapStringTable.WriteEntry(_table, str, Encoding.Unicode);
                _entries.Add(str, entry);
            }
            return entry;
        }

        public DAPSTR this[string str]
        {
            get { return _entries[str]; }
        }

        public uint Size
        {
            get { return (uint)_table.Length; }
        }

        public byte[] GetBytes()
        {
            return _table.ToArray();
        }
    }
}
