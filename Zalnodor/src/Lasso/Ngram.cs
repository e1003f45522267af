/*
 * Scores how far strB shares the n-character substrings of strA. Every n-gram position in strB
 * whose text also occurs in strA counts once, and the total is divided by the number of distinct
 * n-grams in strA. The overloads default n to 2 and can upper-case both strings first.
 */
using System;
using System.Collections.Generic;

namespace Zalnodor.Lasso {
    public class Ngram {
        public static float Compare(int n, string strA, string strB) {
            if (strA.Length < n || strB.Length < n) return 0.0f;
            var bag = new Dictionary<string, int>();
            for (int i = 0; i <= strA.Length-n; i++) {
                var nstr = strA.Substring(i, n);
                if (bag.ContainsKey(nstr)) {
                    bag[nstr] = bag[nstr] + 1;
                } else {
                    bag.Add(nstr, 1);
                }
            }
            var count = 0;
            for (int i = 0; i <= strB.Length-n; i++) {
                var nstr = strB.Substring(i, n);
                if (bag.ContainsKey(nstr)) {
                    count++;
                }
            }
            // The result can exceed 1: with n=2, "aa" against "aaa" gives 2/1 = 2.
            return (float)count / bag.Count;
        }
        public static float Compare(int n, string strA, string strB, bool ignoreCase) {
            if (ignoreCase) {
                strA = strA.ToUpper();
                strB = strB.ToUpper();
            }
            return Compare(n, strA, strB);
        }
        public static float Compare(string strA, string strB) {
            return Compare(2, strA, strB);
        }
        public static float Compare(string strA, string strB, bool ignoreCase) {
            return Compare(2, strA, strB, ignoreCase);
        }
    }
}
