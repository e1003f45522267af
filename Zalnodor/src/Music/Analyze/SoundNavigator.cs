/*
 * Classifies songs into mood categories: a detailed set and a coarser four-way set. Conv13To4
 * folds each detailed value into its coarse group, and the two GetCategoryName methods return
 * display strings from static tables. The class also declares the native analysis entry points in
 * a shared DLL, plus uint status codes. The code shown here sets no required calling order for
 * those entry points.
 */
using System;
using System.Runtime.InteropServices;

using System.Collections.Generic;

namespace Zalnodor.Music.Analyze {
    public class SoundNavigator {
        /// <summary>
        /// Values 1 to 13 are the moods themselves. -1 and 0 mark songs that could not be
        /// classified or were not processed, and 14 and 15 mark songs left unanalyzed or ending in
        /// error.
        /// </summary>
        public enum CategoryID  // run 4.0 class13類
        {
            Unclassifiable = -1,
            NotProcessed = 0,
            Silent = 1,             // 静寂
            Simple = 2,             // シンプル
            Velvety = 3,            // やさしい
            Calm = 4,               // くつろぎ
            Amber = 5,              // やわらか
            Orthodox = 6,           // 正統派
            Upbeat = 7,             // おだやか
            Drift = 8,              // クール
            Urban = 9,              // 都会的
            Sync = 10,              // 陽気
            Sledge = 11,            // はげしい
            Powerful = 12,          //　パワフル
            Crazy = 13,             // エキサイト
            dapUnanalyzed = 14,     // 未分析
            dapAnalysisError = 15   // 判別できない
        }

        /// <summary>
        /// Coarse grouping of CategoryID. dapUnclassifiable (5) is a category of its own, separate
        /// from Unclassifiable (-1), and it receives both dapUnanalyzed and dapAnalysisError.
        /// </summary>
        public enum CategoryID4  // dap class4類
        {
            Unclassifiable = -1,    // 判別できない
            NotProcessed = 0,       // NotProcessed
            Soft = 1,               // ソフト   
            Standard = 2,           // スタンダード
            Stylish = 3,            // スタイリッシュ
            Aggressive = 4,         // アグレッシブ
            dapUnclassifiable = 5,  // その他 dap ではunclassifiableだが絶対カテゴリ
        }

        // 4類以上の変換　指定が無ければnotprocessed
        public static CategoryID4 Conv13To4(CategoryID cat13)
        {
            // The table is rebuilt on every call. Moods fall into groups by number range: 1 to 4
            // give Soft, 5 to 7 Standard, 8 to 10 Stylish and 11 to 13 Aggressive. For example,
            // Amber (5) maps to Standard.
            Dictionary<CategoryID, CategoryID4> _Category4Table = new Dictionary<CategoryID, CategoryID4> {
                {CategoryID.Unclassifiable ,    CategoryID4.Unclassifiable },
                {CategoryID.NotProcessed   ,    CategoryID4.NotProcessed   },
                {CategoryID.Silent         ,    CategoryID4.Soft           },
                {CategoryID.Simple         ,    CategoryID4.Soft           },
                {CategoryID.Velvety        ,    CategoryID4.Soft           },
                {CategoryID.Calm           ,    CategoryID4.Soft           },
                {CategoryID.Amber          ,    CategoryID4.Standard       },
                {CategoryID.Orthodox       ,    CategoryID4.Standard       },
                {CategoryID.Upbeat         ,    CategoryID4.Standard       },
                {CategoryID.Drift          ,    CategoryID4.Stylish        },
                {CategoryID.Urban          ,    CategoryID4.Stylish        },
                {CategoryID.Sync           ,    CategoryID4.Stylish        },
                {CategoryID.Sledge         ,    CategoryID4.Aggressive     },
                {CategoryID.Powerful       ,    CategoryID4.Aggressive     },
                {CategoryID.Crazy          ,    CategoryID4.Aggressive     },
                {CategoryID.dapUnanalyzed  ,    CategoryID4.dapUnclassifiable    },
                {CategoryID.dapAnalysisError,   CategoryID4.dapUnclassifiable    },
            };

            // ContainsKey handles values that are not enum members. An int cast such as
            // (CategoryID)42 returns NotProcessed instead of throwing.
            return _Category4Table.ContainsKey(cat13)? _Category4Table[cat13] : CategoryID4.NotProcessed;
        }

        /// <summary>
        /// Unlike Conv13To4, this uses the indexer, so an undefined enum value throws
        /// KeyNotFoundException. The names differ from the identifiers in places: Velvety gives
        /// "Gentle" and Calm gives "Relax".
        /// </summary>
        public static string GetCategoryName(CategoryID id) {
            return _CategoryName[id];
        }
        /// <summary>
        /// The same lookup over the four-way table, which also throws for an undefined value.
        /// </summary>
        public static string GetCategoryName4(CategoryID4 id) {
            return _CategoryName4[id];
        }

        /// <summary>
        /// Every DllImport below binds to this one library name.
        /// </summary>
        const string JKSNE = "jksne.dll";

        /// <summary>
        /// Error is all bits set in the uint. Each remaining nonzero code names one rejected input:
        /// sampling rate, channels, duration or genre.
        /// </summary>
        internal enum PrepareStatus : uint {
            Error = 0xffffffff,
            Ready = 0,
            ErrorSampling = 1,
            ErrorChannel = 2,
            ErrorDuration = 3,
            ErrorGenreName = 4,
        }

        internal enum FeedStatus : uint {
            Error = 0xffffffff,
            Ready = 0,
            NoMoreData = 1,
            Analyzed = 2
        }

        /// <summary>
        /// CharSet.Unicode marshals genre as UTF-16. SetLastError lets Marshal.GetLastWin32Error
        /// read the native error code after the call returns.
        /// </summary>
        [DllImport(JKSNE, CharSet = CharSet.Unicode, SetLastError = true)]
        internal extern static bool prepareAnalysis(int songDuration, int originalSampleRate, int bufferSampleRate
                                            , short bufferChannels, string genre, out uint pStatus);

        /// <summary>
        /// This overload passes a managed byte array, which the marshaller pins for the duration of
        /// the call.
        /// </summary>
        [DllImport(JKSNE, CharSet = CharSet.Unicode, SetLastError = true)]
        internal extern static bool feedSoundData(byte[] pBuffer, int bufSize, out uint pStatus);

        /// <summary>
        /// This overload passes memory the caller already holds as a raw pointer.
        /// </summary>
        [DllImport(JKSNE, CharSet = CharSet.Unicode, SetLastError = true)]
        internal extern static bool feedSoundData(IntPtr pBuffer, int bufSize, out uint pStatus);

        [DllImport(JKSNE, CharSet = CharSet.Unicode, SetLastError = true)]
        internal extern static bool finalizeAnalysis();

        [DllImport(JKSNE, CharSet = CharSet.Unicode, SetLastError = true)]
        internal extern static int getResult1();

        [DllImport(JKSNE, CharSet = CharSet.Unicode, SetLastError = true)]
        internal extern static int getResult2();

        [DllImport(JKSNE, CharSet = CharSet.Unicode, SetLastError = true)]
        internal extern static void freeAnalyzer();

        /// <summary>
        /// Integer division truncates toward zero. 59999 ms gives 59, and -1500 ms gives -1.
        /// </summary>
        public static int ToSeconds(int miliSeconds) {
            int seconds = miliSeconds / 1000;
            return seconds;
        }

        /// <summary>
        /// The display names map both Unclassifiable and dapAnalysisError to the same string,
        /// "Unclassifiable".
        /// </summary>
        private static Dictionary<CategoryID, string> _CategoryName = new Dictionary<CategoryID, string>() {
                {CategoryID.Unclassifiable ,    "Unclassifiable"         },
                {CategoryID.NotProcessed   ,    "NotProcessed"           },
                {CategoryID.Silent         ,    "Silent"                 },
                {CategoryID.Simple         ,    "Simple"                 },
                {CategoryID.Velvety        ,    "Gentle"                 },
                {CategoryID.Calm           ,    "Relax"                  },
                {CategoryID.Amber          ,    "Dynamic"                },
                {CategoryID.Orthodox       ,    "Orthodox"               },
                {CategoryID.Upbeat         ,    "Vivid"                  },
                {CategoryID.Drift          ,    "Cool"                   },
                {CategoryID.Urban          ,    "Urban"                  },
                {CategoryID.Sync           ,    "Sync"                   },
                {CategoryID.Sledge         ,    "Active"                 },
                {CategoryID.Powerful       ,    "Powerful"               },
                {CategoryID.Crazy          ,    "Crazy"                  },
                {CategoryID.dapUnanalyzed  ,    "Not Analyzed"               },
                {CategoryID.dapAnalysisError,   "Unclassifiable"       },
            };
        /// <summary>
        /// dapUnclassifiable is shown to users as "Others".
        /// </summary>
        private static Dictionary<CategoryID4, string> _CategoryName4 = new Dictionary<CategoryID4, string>() {
                {CategoryID4.Unclassifiable ,     "Unclassifiable"     },
                {CategoryID4.NotProcessed ,       "NotProcessed"       },
                {CategoryID4.Soft ,               "Soft"               },
                {CategoryID4.Standard ,           "Standard"           },
                {CategoryID4.Stylish ,            "Stylish"            },
                {CategoryID4.Aggressive ,         "Aggressive"         },
                {CategoryID4.dapUnclassifiable ,  "Others"  },
            };
    }
}
