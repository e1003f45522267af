using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using WORD = Zalnodor.Utility.WinDef.WORD;

namespace Zalnodor.Music.Database.DAP.DapBuilder
{
    /// <summary>
    /// A committed string table: entry i is the i-th string, stored null terminated and padded to
    /// a multiple of 4 bytes. Entry 0 is the empty (or "unknown") name at offset 0.
    /// </summary>
    public class DapStringTable
    {
        private readonly IList<string> _strings;
        private readonly DAPSTR[] _entries;
        private readonly IDictionary<string, int> _index;
        private readonly Dictionary<uint, int> _offsets = new Dictionary<uint, int>();
        private readonly byte[] _table;

        internal DapStringTable(IList<string> strings, IDictionary<string, int> index, Encoding encoding)
        {
            _strings = strings;
            _index = index;
            _entries = new DAPSTR[strings.Count];
            using (MemoryStream table = new MemoryStream())
            {
                for (int i = 0; i < strings.Count; ++i)
                {
                    _entries[i] = WriteEntry(table, strings[i], encoding);
                    _offsets.Add((uint)_entries[i].Offset, i);
                }
                _table = table.ToArray();
            }
        }

        /// <summary>
        /// Appends one entry at the end of the stream and returns where it lies.
        /// </summary>
        internal static DAPSTR WriteEntry(Stream table, string text, Encoding encoding)
        {
            ushort codeSize = (ushort)encoding.GetByteCount("\0");
            byte[] bytes = encoding.GetBytes(text + "\0");
            int size = (bytes.Length + 3) & ~3;
            DAPSTR entry = new DAPSTR((ushort)(size / codeSize), codeSize, (uint)table.Length);
            table.Write(bytes, 0, bytes.Length);
            table.Write(new byte[size - bytes.Length], 0, size - bytes.Length);
            return entry;
        }

        public int Count
        {
            get { return _strings.Count; }
        }

        /// <summary>
        /// Byte size of the table as GetDapStringTable returns it.
        /// </summary>
        public uint Size
        {
            get { return (uint)_table.Length; }
        }

        /// <summary>
        /// Index of the entry for a string given to the builder; a string never added (a picture
        /// name while pictures are off) or null gets entry 0.
        /// </summary>
        public WORD GetIndex(string str)
        {
            int index;
            return (ushort)(str != null && _index.TryGetValue(str, out index) ? index : 0);
        }

        public DAPSTR this[string str]
        {
            get { return _entries[(ushort)GetIndex(str)]; }
        }

        public DAPSTR this[int index]
        {
            get { return _entries[index]; }
        }

        public string GetString(DAPSTR str)
        {
            return _strings[_offsets[(uint)str.Offset]];
        }

        public byte[] GetDapStringTable()
        {
            return _table;
        }
    }
}
