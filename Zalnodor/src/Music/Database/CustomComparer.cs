/*
 * Decides string equality for hash-based collections through the current culture's CompareInfo and
 * the stored options, hashing sort keys so that strings that compare equal also hash alike.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Zalnodor.Music.Database
{
    /// <summary>
    /// Compares strings with the current culture and the given options, such as IgnoreCase.
    /// </summary>
    public class CustomComparer : IEqualityComparer<string>
    {
        private readonly CompareOptions _options;

        public CustomComparer(CompareOptions options)
        {
            _options = options;
        }

        public bool Equals(string x, string y)
        {
            if (x == null || y == null)
            {
                // A null equals only another null, so the culture compare never sees null.
                return x == y;
            }
            return CultureInfo.CurrentCulture.CompareInfo.Compare(x, y, _options) == 0;
        }

        public int GetHashCode(string obj)
        {
            if (obj == null)
            {
                return 0;
            }
            // With IgnoreCase, "Abc" and "abc" yield the same sort key and hash, as Equals
            // requires.
            return CultureInfo.CurrentCulture.CompareInfo.GetSortKey(obj, _options).GetHashCode();
        }
    }
}
