using System;
using System.Collections.Generic;
using System.Text;

namespace Zalnodor.Music.Database.DAP.DapBuilder
{
    /// <summary>
    /// Collects the distinct strings of one table. Commit sorts them alphabetically after entry 0,
    /// so ordering by index is ordering by name.
    /// </summary>
    public class DapStringTableBuilder
    {
        private readonly bool _ignoreCase;
        private readonly HashSet<string> _strings;

        /// <param name="ignoreCase">strings that differ only in case share one entry (paths)</param>
        public DapStringTableBuilder(bool ignoreCase)
        {
            _ignoreCase = ignoreCase;
            _strings = new HashSet<string>(Comparer);
        }

        private StringComparer Comparer
        {
            get { return _ignoreCase ? StringComparer.InvariantCultureIgnoreCase : StringComparer.Ordinal; }
        }

        /// <summary>
        /// Text of entry 0.
        /// </summary>
        protected virtual string HeadName
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// True when str stands for entry 0.
        /// </summary>
        protected virtual bool IsHead(string str)
        {
            return string.IsNullOrEmpty(str);
        }

        /// <summary>
        /// Returns true when the string was not in the table yet.
        /// </summary>
        public bool Add(string str)
        {
            return !IsHead(str) && _strings.Add(str);
        }

        public DapStringTable Commit(Encoding encoding)
        {
            return Commit(encoding, int.MaxValue);
        }

        /// <summary>
        /// Strings longer than maxLength characters are cut to maxLength; strings equal after the
        /// cut share one entry.
        /// </summary>
        public DapStringTable Commit(Encoding encoding, int maxLength)
        {
            Dictionary<string, int> index = new Dictionary<string, int>(Comparer);
            List<string> names = new List<string>();
            foreach (string str in _strings)
            {
                string name = str.Length <= maxLength ? str : str.Substring(0, maxLength);
                if (!index.ContainsKey(name) && !IsHead(name))
                {
                    index.Add(name, 0);
                    names.Add(name);
                }
            }
            names.Sort(_ignoreCase ? StringComparer.CurrentCultureIgnoreCase : StringComparer.CurrentCulture);
            names.Insert(0, HeadName);

            index.Clear();
            index[string.Empty] = 0;
            index[HeadName] = 0;
            for (int i = 1; i < names.Count; ++i)
            {
                index[names[i]] = i;
            }
            foreach (string str in _strings)
            {
                string name = str.Length <= maxLength ? str : str.Substring(0, maxLength);
                index[str] = index[name];
            }
            return new DapStringTable(names, index, encoding);
        }
    }

    /// <summary>
    /// String table of genre, artist or album names: entry 0 is the "unknown" name, which stands
    /// for every empty name too.
    /// </summary>
    public class DapStringTableBuilderForCategoryName : DapStringTableBuilder
    {
        private readonly string _unknownName;

        public DapStringTableBuilderForCategoryName(bool ignoreCase, string unknownName)
            : base(ignoreCase)
        {
            _unknownName = unknownName;
        }

        protected override string HeadName
        {
            get { return _unknownName; }
        }

        protected override bool IsHead(string str)
        {
            return string.IsNullOrEmpty(str) || str == _unknownName;
        }
    }
}
