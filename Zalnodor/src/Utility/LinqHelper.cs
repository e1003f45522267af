/*
 * Wraps loops so their current index can be read from inside the loop body. Each Counter pushes a
 * slot on a stack when enumeration starts, updates it per item, and pops it in finally when the
 * loop ends or is left early, so nested loops keep separate counters. Count reads the innermost
 * slot and GetCount reaches outer ones. LoopContext routes these through one shared static
 * instance and adds delegate-based ForEach, Convert and Filter.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Zalnodor.Utility {
    public class LoopContextObject {
        private List<int> _counts = new List<int>();

        public IEnumerable<T> Counter<T>(IEnumerable<T> iter) {
            _counts.Add(0);
            try {
                foreach (var t in iter) {
                    yield return t;
                    // Incremented after the yield, so during the loop body the counter is the
                    // zero-based index of the current item.
                    _counts[_counts.Count-1]++;
                }
            } finally {
                _counts.RemoveAt(_counts.Count-1);
            }
        }

        public IEnumerable<DataRow> Counter(DataRowCollection iter) {
            _counts.Add(0);
            try {
                foreach (DataRow t in iter) {
                    yield return t;
                    _counts[_counts.Count-1]++;
                }
            } finally {
                _counts.RemoveAt(_counts.Count-1);
            }
        }

        public IEnumerable<int> Counter(int count) {
            _counts.Add(0);
            try {
                for (int i = 0; i < count; i++) {
                    _counts[_counts.Count-1] = i;
                    yield return i;
                }
            } finally {
                _counts.RemoveAt(_counts.Count-1);
            }
        }

        public IEnumerable<int> Counter(int from, int to) {
            // Both ends are included and the direction follows their order: Counter(3, 1) yields
            // 3, 2, 1, while equal ends yield nothing.
            if (from == to) yield break;
            _counts.Add(from);
            try {
                if (from < to) {
                    for (int i = from; i <= to; i++) {
                        _counts[_counts.Count-1] = i;
                        yield return i;
                    }
                } else {
                    for (int i = from; to <= i; i--) {
                        _counts[_counts.Count-1] = i;
                        yield return i;
                    }
                }
            } finally {
                _counts.RemoveAt(_counts.Count-1);
            }
        }

        public int Count {
            get { return GetCount(0); }
        }

        /// <summary>
        /// idx 0 is the innermost loop and -1 the one around it: with the outer loop on item 2 and
        /// the inner on item 0, GetCount(0) is 0 and GetCount(-1) is 2. A positive or too deep
        /// index throws ArgumentOutOfRangeException.
        /// </summary>
        public int GetCount(int idx) {
            return _counts[_counts.Count+idx-1];
        }
    }
    
    public class LoopContext {
        static private LoopContextObject _ctx = new LoopContextObject ();

        public static IEnumerable<T> Counter<T>(IEnumerable<T> iter) {
            return _ctx.Counter<T>(iter);
        }
        public static IEnumerable<DataRow> Counter(DataRowCollection iter) {
            return _ctx.Counter(iter);
        }
        public static IEnumerable<int> Counter(int count) {
            return _ctx.Counter(count);
        }

        public static int Count {
            get { return _ctx.Count; }
        }

        public static int GetCount(int idx) {
            return _ctx.GetCount(idx);
        }

        public static void ForEach<T>(IEnumerable<T> iter, ForEachDelegate<T> f) {
            foreach (var t in iter) {
                f(t);
            }
        }

        public static IEnumerable<T2> Convert<T1, T2>(IEnumerable<T1> iter, FunctionDelegate<T2, T1> conv) {
            foreach (var t in iter) {
                yield return conv(t);
            }
        }

        public static IEnumerable<T> Filter<T>(IEnumerable<T> iter, FunctionDelegate<bool, T> condition) {
            foreach (var t in iter) {
                if (condition(t)) {
                    yield return t;
                }
            }
        }
    }
}
