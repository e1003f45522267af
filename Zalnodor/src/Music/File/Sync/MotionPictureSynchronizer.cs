/*
 * Keeps a tree of picture files under a target directory in step with the pictures a DAP build
 * needs: one file per track, genre, artist, album and mood slot, named category\HH\LL from a
 * numeric id. createPathResolverFromDap works out the wanted layout as a map from picture key (a
 * UniqueID or a track PictID) to destination paths. The record of what earlier runs wrote is held
 * twice, as the same kind of map in _resolver1 and as a path-to-key map in _fileSyncInfo, and
 * every delete, move and write updates both. SyncInit loads that record first; SyncDelete then
 * runs only the delete pass, while SyncCopy runs it and then fills each slot by keeping, moving or
 * rendering a file. Each file operation reports failures through ProblemCallback, whose answer
 * means retry, skip the file or abort with ErrorStopException, and ProgressCallback hears each
 * category's position per phase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Zalnodor.Music.Database;
using Zalnodor.Music.Database.DAP;
using Zalnodor.Music.Database.DAP.DapBuilder;
using Zalnodor.Music.Types;
using Zalnodor.Utility;
using WinDef = Zalnodor.Utility.WinDef;

namespace Zalnodor.Music.File.Sync {
    public class MotionPictureSynchronizer {
        /// <summary>
        /// Process-wide cache of fallback pictures; every accessor goes through get, so each key
        /// produces one PictureContents and later calls return that same object, which lets the
        /// layout pass and the copy pass agree on UniqueIDs.
        /// </summary>
        public class DefaultPictures {
            /// <summary>
            /// Cache key to contents; entries are added on first use and never removed.
            /// </summary>
            private static Dictionary<string, IPictureContents> _defaultPicts = new Dictionary<string, IPictureContents>();
            /// <summary>
            /// Five images indexed 0..4; MoodL folds any out-of-range index onto 0.
            /// </summary>
            private static readonly Image[] _moodLPicts = new Image[] {
                CommonImageResource.mb_moods_50_Others, CommonImageResource.mb_moods_10_Acoustic,
                CommonImageResource.mb_moods_20_Standard, CommonImageResource.mb_moods_30_Stylistic, CommonImageResource.mb_moods_40_High_Energy,
            };
            /// <summary>
            /// Fifteen images indexed 0..14, reached through the index folding in MoodS.
            /// </summary>
            private static readonly Image[] _moodSPicts = new Image[] {
                CommonImageResource.mb_moods_51_NotAnalyzed, CommonImageResource.mb_moods_11_Detailed, CommonImageResource.mb_moods_12_Simple,
                CommonImageResource.mb_moods_13_Smooth, CommonImageResource.mb_moods_14_Easy, CommonImageResource.mb_moods_21_Dynamic,
                CommonImageResource.mb_moods_22_Rockin, CommonImageResource.mb_moods_23_Vivid, CommonImageResource.mb_moods_31_Cool,
                CommonImageResource.mb_moods_32_Urban, CommonImageResource.mb_moods_33_Trance, CommonImageResource.mb_moods_41_Active,
                CommonImageResource.mb_moods_42_Powerful, CommonImageResource.mb_moods_43_Core, CommonImageResource.mb_moods_52_Unclassifiable
            };

            /// <summary>
            /// Lets a static field be read with [] syntax by forwarding each index to the wrapped
            /// function; it stores nothing itself.
            /// </summary>
            public class Indexer<K, V> {
                private FunctionDelegate<V, K> _getter;

                public Indexer(FunctionDelegate<V, K> getter) {
                    _getter = getter;
                }

                public V this[K index] {
                    get { return _getter(index); }
                }
            }

            /// <summary>
            /// Creates contents from img only the first time a key is seen; later calls ignore img,
            /// so a key must always be paired with the same image.
            /// </summary>
            private static IPictureContents get(string key, Image img) {
                if (!_defaultPicts.ContainsKey(key)) {
                    IPictureContents pict = PictureContents.FromImage(img);
                    _defaultPicts.Add(key, pict);
                    return pict;
                }
                else {
                    return _defaultPicts[key];
                }
            }

            /// <summary>
            /// The keys "track", "album" and "artist" cannot clash with the "moodL", "moodS" and
            /// "genre_" keys built below.
            /// </summary>
            public static IPictureContents Track { get { return get("track", CommonImageResource.mb_thum_song_noimage); } }
            public static IPictureContents Album { get { return get("album", CommonImageResource.mb_thum_album_noimage); } }
            public static IPictureContents Artist { get { return get("artist", CommonImageResource.mb_thum_artist_noimage); } }

            public static readonly Indexer<int, IPictureContents> MoodL = new Indexer<int, IPictureContents>(
                delegate(int index) {
                    // Indexes outside 1..4, including 0, use the first image; MoodL[7] returns the
                    // "moodL0" entry.
                    if (index < 1 || 4 < index) {
                        index = 0;
                    }
                    return get("moodL" + index, _moodLPicts[index]);
                });
            public static readonly Indexer<int, IPictureContents> MoodS = new Indexer<int, IPictureContents>(
                delegate(int index) {
                    // Index 14 is folded onto 0, and indexes below 0 or from 15 up onto 14, so
                    // MoodS[14] and MoodS[0] return the same cached "moodS0" contents while
                    // MoodS[15] returns "moodS14".
                    if (index == 0 || index == 14) {
                        index = 0;
                    }
                    else if (index < 0 || 15 <= index) {
                        index = 14;
                    }
                    return get("moodS" + index, _moodSPicts[index]);
                });
            /// <summary>
            /// Genre name prefixes in English and Japanese spellings, compared case-insensitively,
            /// mapped to the image shown for that genre; AddDefaultPicts also walks these keys to
            /// register one picture per entry.
            /// </summary>
            public static readonly Dictionary<string, Bitmap> _mapGenre = new Dictionary<string, Bitmap>(StringComparer.InvariantCultureIgnoreCase) {
                { "A Capella", CommonImageResource.mb_genres_vocal },
                { "Acid Jazz", CommonImageResource.mb_genres_jazz },
                { "Acid Punk", CommonImageResource.mb_genres_rock },
                { "Alternative", CommonImageResource.mb_genres_rock },
                { "AlternRock", CommonImageResource.mb_genres_rock },
                { "Altrock", CommonImageResource.mb_genres_rock },
                { "Bebop", CommonImageResource.mb_genres_jazz },
                { "Big Band", CommonImageResource.mb_genres_jazz },
                { "Blues", CommonImageResource.mb_genres_blues },
                { "Chamber Music", CommonImageResource.mb_genres_classical },
                { "Classic Rock", CommonImageResource.mb_genres_rock },
                { "Classical", CommonImageResource.mb_genres_classical },
                { "Country", CommonImageResource.mb_genres_country },
                { "Dance Hall", CommonImageResource.mb_genres_reggae },
                { "Dancehall", CommonImageResource.mb_genres_reggae },
                { "Dance", CommonImageResource.mb_genres_dance },
                { "Death Metal", CommonImageResource.mb_genres_rock },
                { "Disco", CommonImageResource.mb_genres_dance },
                { "Electronic", CommonImageResource.mb_genres_electronica },
                { "Euro Dance", CommonImageResource.mb_genres_dance },
                { "Euro House", CommonImageResource.mb_genres_dance },
                { "Euro Techno", CommonImageResource.mb_genres_dance },
                { "Eurodance", CommonImageResource.mb_genres_dance },
                { "Euro-Dance", CommonImageResource.mb_genres_dance },
                { "Euro-House", CommonImageResource.mb_genres_dance },
                { "Euro-Techno", CommonImageResource.mb_genres_dance },
                { "Folk", CommonImageResource.mb_genres_folk },
                { "Fusion", CommonImageResource.mb_genres_jazz },
                { "Gospel", CommonImageResource.mb_genres_vocal },
                { "Gothic Rock", CommonImageResource.mb_genres_rock },
                { "Grunge", CommonImageResource.mb_genres_rock },
                { "Hard Rock", CommonImageResource.mb_genres_rock },
                { "Hip Hop", CommonImageResource.mb_genres_hiphop },
                { "Hip-Hop", CommonImageResource.mb_genres_hiphop },
                { "House", CommonImageResource.mb_genres_dance },
                { "Indie Rock", CommonImageResource.mb_genres_rock },
                { "Instrumental Pop", CommonImageResource.mb_genres_pop },
                { "Instrumental Rock", CommonImageResource.mb_genres_rock },
                { "Jazz Funk", CommonImageResource.mb_genres_jazz },
                { "Jazz+Funk", CommonImageResource.mb_genres_jazz },
                { "Jazz", CommonImageResource.mb_genres_jazz },
                { "Jpop", CommonImageResource.mb_genres_jpop },
                { "J-Pop", CommonImageResource.mb_genres_jpop },
                { "Jポップ", CommonImageResource.mb_genres_jpop },
                { "Latin", CommonImageResource.mb_genres_latin },
                { "Metal", CommonImageResource.mb_genres_rock },
                { "National Folk", CommonImageResource.mb_genres_folk },
                { "New Wave", CommonImageResource.mb_genres_rock },
                { "Opera", CommonImageResource.mb_genres_classical },
                { "Pop", CommonImageResource.mb_genres_pop },
                { "Progressive Rock", CommonImageResource.mb_genres_rock },
                { "Psychedelic", CommonImageResource.mb_genres_rock },
                { "Punk", CommonImageResource.mb_genres_rock },
                { "R & B", CommonImageResource.mb_genres_randb },
                { "R&B", CommonImageResource.mb_genres_randb },
                { "Rap", CommonImageResource.mb_genres_hiphop },
                { "Rave", CommonImageResource.mb_genres_dance },
                { "Reggae", CommonImageResource.mb_genres_reggae },
                { "Rhythmic Soul", CommonImageResource.mb_genres_randb },
                { "Rock", CommonImageResource.mb_genres_rock },
                { "Samba", CommonImageResource.mb_genres_latin },
                { "Slow Rock", CommonImageResource.mb_genres_rock },
                { "Sonata", CommonImageResource.mb_genres_classical },
                { "Soul", CommonImageResource.mb_genres_randb },
                { "Soundtrack", CommonImageResource.mb_genres_soundtrack },
                { "Southern Rock", CommonImageResource.mb_genres_rock },
                { "Swing", CommonImageResource.mb_genres_jazz },
                { "Symphonic Rock", CommonImageResource.mb_genres_rock },
                { "Symphony", CommonImageResource.mb_genres_classical },
                { "Techno", CommonImageResource.mb_genres_dance },
                { "Trance", CommonImageResource.mb_genres_dance },
                { "Vocal", CommonImageResource.mb_genres_vocal },
                { "World", CommonImageResource.mb_genres_world },
                { "ア・カペラ", CommonImageResource.mb_genres_vocal },
                { "アカペラ", CommonImageResource.mb_genres_vocal },
                { "アシッド・ジャズ", CommonImageResource.mb_genres_jazz },
                { "アシッド・パンク", CommonImageResource.mb_genres_rock },
                { "アシッドジャズ", CommonImageResource.mb_genres_jazz },
                { "アシッドパンク", CommonImageResource.mb_genres_rock },
                { "インストゥルメンタル・ポップ", CommonImageResource.mb_genres_pop },
                { "インストゥルメンタル・ロック", CommonImageResource.mb_genres_rock },
                { "インストゥルメンタルポップ", CommonImageResource.mb_genres_pop },
                { "インストゥルメンタルロック", CommonImageResource.mb_genres_rock },
                { "インディー・ロック", CommonImageResource.mb_genres_rock },
                { "インディーロック", CommonImageResource.mb_genres_rock },
                { "ヴォーカル", CommonImageResource.mb_genres_vocal },
                { "エレクトロニカ", CommonImageResource.mb_genres_electronica },
                { "エレクトロニック", CommonImageResource.mb_genres_electronica },
                { "オペラ", CommonImageResource.mb_genres_classical },
                { "オルタナ", CommonImageResource.mb_genres_rock },
                { "カントリー", CommonImageResource.mb_genres_country },
                { "クラシック・ロック", CommonImageResource.mb_genres_rock },
                { "クラシックロック", CommonImageResource.mb_genres_rock },
                { "クラシック", CommonImageResource.mb_genres_classical },
                { "グランジ", CommonImageResource.mb_genres_rock },
                { "交響曲", CommonImageResource.mb_genres_classical },
                { "ゴシック・ロック", CommonImageResource.mb_genres_rock },
                { "ゴシックロック", CommonImageResource.mb_genres_rock },
                { "ゴスペル", CommonImageResource.mb_genres_vocal },
                { "サイケデリック", CommonImageResource.mb_genres_rock },
                { "サウンドトラック", CommonImageResource.mb_genres_soundtrack },
                { "サザン・ロック", CommonImageResource.mb_genres_rock },
                { "サザンロック", CommonImageResource.mb_genres_rock },
                { "サンバ", CommonImageResource.mb_genres_latin },
                { "室内楽", CommonImageResource.mb_genres_classical },
                { "ジャズ", CommonImageResource.mb_genres_jazz },
                { "ジャズ+ファンク", CommonImageResource.mb_genres_jazz },
                { "ジャズ・ファンク", CommonImageResource.mb_genres_jazz },
                { "ジャズファンク", CommonImageResource.mb_genres_jazz },
                { "シンフォニー", CommonImageResource.mb_genres_classical },
                { "シンフォニック・ロック", CommonImageResource.mb_genres_rock },
                { "シンフォニックロック", CommonImageResource.mb_genres_rock },
                { "スウィング", CommonImageResource.mb_genres_jazz },
                { "スロー・ロック", CommonImageResource.mb_genres_rock },
                { "スローロック", CommonImageResource.mb_genres_rock },
                { "ソウル", CommonImageResource.mb_genres_randb },
                { "ソナタ", CommonImageResource.mb_genres_classical },
                { "ダンスホール", CommonImageResource.mb_genres_reggae },
                { "ダンス", CommonImageResource.mb_genres_dance },
                { "ディスコ", CommonImageResource.mb_genres_dance },
                { "テクノ", CommonImageResource.mb_genres_dance },
                { "デス・メタル", CommonImageResource.mb_genres_rock },
                { "デスメタル", CommonImageResource.mb_genres_rock },
                { "トランス", CommonImageResource.mb_genres_dance },
                { "ナショナル・フォーク", CommonImageResource.mb_genres_folk },
                { "ナショナルフォーク", CommonImageResource.mb_genres_folk },
                { "ニュー・ウェーヴ", CommonImageResource.mb_genres_rock },
                { "ニューウェーヴ", CommonImageResource.mb_genres_rock },
                { "ハード・ロック", CommonImageResource.mb_genres_rock },
                { "ハードロック", CommonImageResource.mb_genres_rock },
                { "ハウス", CommonImageResource.mb_genres_dance },
                { "パンク", CommonImageResource.mb_genres_rock },
                { "ビッグバンド", CommonImageResource.mb_genres_jazz },
                { "ヒップホップ", CommonImageResource.mb_genres_hiphop },
                { "ビバップ", CommonImageResource.mb_genres_jazz },
                { "フォーク", CommonImageResource.mb_genres_folk },
                { "フュージョン", CommonImageResource.mb_genres_jazz },
                { "ブルース", CommonImageResource.mb_genres_blues },
                { "プログレ", CommonImageResource.mb_genres_rock },
                { "ボーカル", CommonImageResource.mb_genres_vocal },
                { "ポップ", CommonImageResource.mb_genres_pop },
                { "メタル", CommonImageResource.mb_genres_rock },
                { "ユーロ・ダンス", CommonImageResource.mb_genres_dance },
                { "ユーロ・テクノ", CommonImageResource.mb_genres_dance },
                { "ユーロ・ハウス", CommonImageResource.mb_genres_dance },
                { "ユーロダンス", CommonImageResource.mb_genres_dance },
                { "ユーロテクノ", CommonImageResource.mb_genres_dance },
                { "ユーロハウス", CommonImageResource.mb_genres_dance },
                { "ラップ", CommonImageResource.mb_genres_hiphop },
                { "ラテン", CommonImageResource.mb_genres_latin },
                { "リズミック・ソウル", CommonImageResource.mb_genres_randb },
                { "リズミックソウル", CommonImageResource.mb_genres_randb },
                { "リズム＆ブルース", CommonImageResource.mb_genres_randb },
                { "リズム・アンド・ブルース", CommonImageResource.mb_genres_randb },
                { "レイヴ", CommonImageResource.mb_genres_dance },
                { "レゲエ", CommonImageResource.mb_genres_reggae },
                { "ロック", CommonImageResource.mb_genres_rock },
                { "ワールド", CommonImageResource.mb_genres_world },
            };
            public static readonly Indexer<string, IPictureContents> Genre = new Indexer<string, IPictureContents>(
                delegate(string genreName) {
                    string key = "genre";
                    // An empty name falls back to the no-image genre picture, any other name that
                    // matches no key to the generic others image.
                    Bitmap others = string.IsNullOrEmpty(genreName) ? CommonImageResource.mb_thum_genre_noimage : CommonImageResource.mb_genres_others;
                    // The cache key holds the full name, so each distinct spelling gets its own
                    // cached contents even when it maps to the same bitmap; "Rock" and "ROCK" are
                    // separate keys because _defaultPicts uses the default comparer.
                    key += "_" + genreName;
                    // The first key that genreName starts with, ignoring case, picks the image, so
                    // "Rock Ballad" gets the rock image; since keys overlap, such as "Dance" and
                    // "Dance Hall", the winner follows the dictionary's enumeration order.
                    foreach (string genre in _mapGenre.Keys) {
                        if (genreName.StartsWith(genre, StringComparison.InvariantCultureIgnoreCase)) {
                            others = _mapGenre[genre];
                            break;
                        }
                    }

                    return get(key, others);
                });

            /// <summary>
            /// Returns a new bitmap copied from the generic genre image with name drawn in white at
            /// the top-left; the caller owns it and must dispose it.
            /// </summary>
            private static Bitmap dummyPicture(string name) {
                Bitmap bmp = new Bitmap(CommonImageResource.mb_genres_others);
                using (Graphics grf = Graphics.FromImage(bmp)) {
                    grf.DrawString(name, Control.DefaultFont, Brushes.White, new PointF(0.0F, 0.0F));
                }
                return bmp;
            }

            /// <summary>
            /// Entries are keyed by UniqueID and the first one added is kept, so calling this again
            /// with an already registered picture does nothing.
            /// </summary>
            private static void _addPicture(IDictionary<string, IPictureContents> dict, IPictureContents pict) {
                if (!dict.ContainsKey(pict.UniqueID)) {
                    dict.Add(pict.UniqueID, pict);
                }
            }
            /// <summary>
            /// Registers every fallback picture in the caller's dictionary so SyncCopy can render
            /// any fallback key the layout names; existing entries are left untouched.
            /// </summary>
            public static void AddDefaultPicts(IDictionary<string, IPictureContents> dictPicts) {
                _addPicture(dictPicts, Track);
                _addPicture(dictPicts, Genre[""]);
                // No key in _mapGenre is a prefix of "--others--", so this registers the generic
                // others image.
                _addPicture(dictPicts, Genre["--others--"]);
                foreach (string genre in _mapGenre.Keys) {
                    _addPicture(dictPicts, Genre[genre]);
                }
                _addPicture(dictPicts, Artist);
                _addPicture(dictPicts, Album);
                // MoodL[5] is out of range and resolves to index 0, so 1..5 covers all five mood-L
                // images.
                for (int i = 1; i <= 5; i++) {
                    _addPicture(dictPicts, MoodL[i]);
                }
                // MoodS[14] resolves to 0 and MoodS[15] to 14, so 1..15 covers all fifteen mood-S
                // images exactly once.
                for (int i = 1; i <= 15; i++) {
                    _addPicture(dictPicts, MoodS[i]);
                }
            }
        }

        /// <summary>
        /// Case-insensitive set of paths stored as key equal to value, so Keys and Values list the
        /// same strings.
        /// </summary>
        private class PathList : Dictionary<string, string> {
            public PathList()
                : base(StringComparer.InvariantCultureIgnoreCase) {
            }

            /// <summary>
            /// A second add of a path, in any letter case, is ignored.
            /// </summary>
            public void Add(string key) {
                if (!ContainsKey(key)) {
                    Add(key, key);
                }
            }

            /// <summary>
            /// Returns the path at a zero-based position in the dictionary's enumeration order by
            /// walking the keys, so each lookup costs a pass over them; an out-of-range index
            /// throws before the walk starts.
            /// </summary>
            public string this[int index] {
                get {
                    if (index < 0 || Count <= index) {
                        throw new IndexOutOfRangeException();
                    }
                    foreach (string key in LoopContext.Counter(Keys)) {
                        if (index == LoopContext.Count) {
                            return key;
                        }
                    }
                    throw new IndexOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Maps a picture key to every slot path that shows that picture; one picture can fill many
        /// slots, such as a track cover also used for its artist and album files.
        /// </summary>
        private class PathResolver : Dictionary<string, PathList> {
            public PathResolver()
                : base(StringComparer.InvariantCultureIgnoreCase) {
            }

            /// <summary>
            /// Creates the path set on the first add for a key and appends to it afterwards, so
            /// callers never check for the key.
            /// </summary>
            public void Add(string key, string value) {
                if (!ContainsKey(key)) {
                    PathList pathList = new PathList();
                    pathList.Add(value);
                    Add(key, pathList);
                }
                else {
                    this[key].Add(value);
                }
            }
        }

        public enum SyncProgressPhase {
            Delete = 0,
            Copy,
        }

        /// <summary>
        /// i is the position of the category being processed and fileCount the number of categories
        /// in that phase, not a number of files.
        /// </summary>
        public delegate void SyncProgressDelegate(SyncProgressPhase phase, int i, int fileCount);

        /// <summary>
        /// Both maps describe the files written by earlier runs and change together; they start
        /// empty, so without SyncInit no earlier file is known.
        /// </summary>
        private PathResolver _resolver1 = new PathResolver(); // key is category, value is synced file paths
        private IDictionary<string, string> _fileSyncInfo = new Dictionary<string, string>(); // key is dest path, value is category
        /// <summary>
        /// Root of the synced tree; every destination path starts with it, and its parent is passed
        /// to DeleteDirIfEmpty.
        /// </summary>
        private string _targetBaseDir;

        /// <summary>
        /// Adds and removes handlers with a compare-and-swap loop: if another thread changes the
        /// delegate between the read and the swap, CompareExchange returns a different value and
        /// the combine is redone, so no concurrent subscription is lost.
        /// </summary>
        public event FileSyncCallback ProblemCallback {
            add {
                FileSyncCallback oldValue;
                FileSyncCallback newValue;
                do {
                    oldValue = _problemCallback;
                    newValue = (FileSyncCallback)Delegate.Combine(oldValue, value);
                } while (Interlocked.CompareExchange<FileSyncCallback>(ref _problemCallback, newValue, oldValue) != oldValue);
            }
            remove {
                FileSyncCallback oldValue;
                FileSyncCallback newValue;
                do {
                    oldValue = _problemCallback;
                    newValue = (FileSyncCallback)Delegate.Remove(oldValue, value);
                } while (Interlocked.CompareExchange<FileSyncCallback>(ref _problemCallback, newValue, oldValue) != oldValue);
            }
        }
        /// <summary>
        /// Starts with a handler that answers Stop, so with no subscribers every problem aborts the
        /// sync; a multicast delegate returns the last handler's result, so once handlers are added
        /// the most recently added one decides.
        /// </summary>
        private FileSyncCallback _problemCallback = delegate { return FileSyncAnswer.Stop; };

        public event SyncProgressDelegate ProgressCallback {
            add {
                SyncProgressDelegate oldValue;
                SyncProgressDelegate newValue;
                do {
                    oldValue = _progressCallback;
                    newValue = (SyncProgressDelegate)Delegate.Combine(oldValue, value);
                } while (Interlocked.CompareExchange<SyncProgressDelegate>(ref _progressCallback, newValue, oldValue) != oldValue);
            }
            remove {
                SyncProgressDelegate oldValue;
                SyncProgressDelegate newValue;
                do {
                    oldValue = _progressCallback;
                    newValue = (SyncProgressDelegate)Delegate.Remove(oldValue, value);
                } while (Interlocked.CompareExchange<SyncProgressDelegate>(ref _progressCallback, newValue, oldValue) != oldValue);
            }
        }
        /// <summary>
        /// Starts with an empty handler so it can be invoked without a null check.
        /// </summary>
        private SyncProgressDelegate _progressCallback = delegate { };

        /// <summary>
        /// Only stores the root; the record stays empty until SyncInit runs.
        /// </summary>
        public MotionPictureSynchronizer(string targetBaseDir) {
            _targetBaseDir = targetBaseDir;
        }

        /// <summary>
        /// Gives the record a full sync of dap would produce: the wanted layout flattened to path
        /// and picture key, ignoring case, where a path listed under several keys keeps the first
        /// key enumerated.
        /// </summary>
        public IDictionary<string, string> GetFileInfoFromDap(Zalnodor.Music.Database.DAP.DapBuilder.DapBuilder dap) {
            IDictionary<string, string> lastSyncFiles = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            PathResolver resolver = createPathResolverFromDap(dap);
            foreach (string category in resolver.Keys) {
                foreach (string path in resolver[category].Keys) {
                    if (!lastSyncFiles.ContainsKey(path)) {
                        lastSyncFiles.Add(path, category);
                    }
                }
            }
            return lastSyncFiles;
        }

        /// <summary>
        /// Replaces both maps with the previous record minus entries whose file no longer exists,
        /// then regroups it by picture key. Two incoming paths that differ only in letter case make
        /// Add throw ArgumentException, because the new map ignores case.
        /// </summary>
        public void SyncInit(IDictionary<string, string> lastSyncFiles) {
            _fileSyncInfo = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            foreach (string syncFile in lastSyncFiles.Keys) {
                if (System.IO.File.Exists(syncFile)) {
                    _fileSyncInfo.Add(syncFile, lastSyncFiles[syncFile]);
                }
            }
            _resolver1 = createPathResolverFromLastSyncInfo(_fileSyncInfo);
        }

        /// <summary>
        /// Returns a snapshot; the copy uses the default, case-sensitive comparer, unlike the
        /// internal map.
        /// </summary>
        public IDictionary<string, string> GetFileSyncInfo() {
            return new Dictionary<string, string>(_fileSyncInfo);
        }

        /// <summary>
        /// With a null or trackless dap the layout is empty, so the delete pass removes the files
        /// of every recorded picture.
        /// </summary>
        public void SyncDelete(Zalnodor.Music.Database.DAP.DapBuilder.DapBuilder dap) {
            PathResolver resolver2 = createPathResolverFromDap(dap);
            _syncDeleteCore(resolver2);
        }

        /// <summary>
        /// Brings the tree in line with dap and returns the updated record; the caller's dictPicts
        /// is modified by adding the fallback pictures.
        /// </summary>
        public IDictionary<string, string> SyncCopy(Zalnodor.Music.Database.DAP.DapBuilder.DapBuilder dap, IDictionary<string, IPictureContents> dictPicts) {
            PathList dirs = new PathList();
            PathResolver resolver2 = createPathResolverFromDap(dap);
            // Needed before the copy loop: the layout names fallback pictures by UniqueID, and the
            // render branch looks each category up in dictPicts.
            DefaultPictures.AddDefaultPicts(dictPicts);

            // Deleting first cuts each picture's files down toward the wanted count, and any
            // misplaced files left over become move sources below.
            _syncDeleteCore(resolver2);

            // Categories follow the layout's enumeration order, and progress reports the position
            // among all wanted pictures.
            foreach (string category in LoopContext.Counter(resolver2.Keys)) {
                _progressCallback(SyncProgressPhase.Copy, LoopContext.Count, resolver2.Count);
                PathList target = new PathList();
                PathList source = resolver2[category];
                // target is the PathList stored in _resolver1, not a copy, so removals below also
                // change _resolver1; a picture with no earlier files gets an empty list and all
                // its slots are rendered.
                if (_resolver1.ContainsKey(category)) {
                    target = _resolver1[category];
                }
                Bitmap bmp2 = null;
                try {
                    // Directories already created or attempted for this category, ignoring case,
                    // so each is tried at most once per category.
                    IDictionary<string, object> dictDirForCreate = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    // Iterates a copy of the keys because source is modified inside the loop.
                    foreach (string path in new List<string>(source.Keys)) {
                        string dir = Path.GetDirectoryName(path);
                        if (!dictDirForCreate.ContainsKey(dir)) {
                            dictDirForCreate.Add(dir, null);
                            // On Skip only this path is given up; the directory stays marked, so
                            // later paths in it go ahead without another attempt.
                            if (_createDirectory(dir) == FileSyncAnswer.Skip) {
                                continue;
                            }
                        }
                        // An earlier file of the same picture already sits in this slot and is
                        // kept as is; taking it out of target stops it being used as a move
                        // source, while _fileSyncInfo keeps its entry.
                        if (target.ContainsKey(path)) {
                            // src is target already
                            target.Remove(path);
                            source.Remove(path);
                            continue;
                        }
                        // delete target path
                        if (_fileSyncInfo.ContainsKey(path)) {
                            // The slot is recorded for some file not in target; that file is
                            // renamed rather than deleted, so it survives under its own picture
                            // key.
                            string catTgt = _fileSyncInfo[path];
                            if (System.IO.File.Exists(path)) {
                                string bakfile = path;
                                int bakidx = 0;
                                // Picks the first unused name: path.bak, then path.bak1, path.bak2
                                // and so on, since bakidx 0 adds no number; with 03.jpeg.bak
                                // already present, the file becomes 03.jpeg.bak1.
                                do {
                                    bakfile = string.Format("{0}.bak{1}", path, bakidx == 0 ? string.Empty : bakidx.ToString());
                                    bakidx++;
                                } while (System.IO.File.Exists(bakfile));

                                if (_moveFile(path, bakfile) == FileSyncAnswer.Skip) {
                                    continue;
                                }
                                // Recording the backup under its old picture makes it a move
                                // source when that picture's slots are filled, or a candidate for
                                // a later delete pass.
                                _resolver1.Add(catTgt, bakfile);
                                _fileSyncInfo.Add(bakfile, catTgt);
                            }
                            // Whether or not the file was there, the slot no longer belongs to the
                            // old picture in the record.
                            _fileSyncInfo.Remove(path);
                            if (_resolver1.ContainsKey(catTgt)) {
                                _resolver1[catTgt].Remove(path);
                            }
                        }
                        // Any file still in the slot is not in the record, so the callback must
                        // confirm its deletion; File.Move below fails when the destination exists.
                        if (_deleteUserFile(path) == FileSyncAnswer.Skip) {
                            continue;
                        }
                        // copy destination path
                        if (0 < target.Count) {
                            // copy from alternatives
                            string srcPath = target[0];
                            // The first leftover file of this picture (position 0 in enumeration
                            // order) is moved into the slot instead of rendering again, and its
                            // directory is kept for the empty-directory check.
                            dirs.Add(Path.GetDirectoryName(srcPath));

                            if (_moveFile(srcPath, path) == FileSyncAnswer.Skip) {
                                continue;
                            }

                            // The moved file leaves target, and so _resolver1, and source, and
                            // _fileSyncInfo moves its entry from the old path to the new one.
                            target.Remove(srcPath);
                            source.Remove(path);
                            _fileSyncInfo.Add(path, category);
                            _fileSyncInfo.Remove(srcPath);
                        }
                        else {
                            // Rendered once per category and reused for each slot of that picture
                            // with no move source; dictPicts must contain the category, or the
                            // indexer throws KeyNotFoundException.
                            if (bmp2 == null) {
                                Size size;
                                using (Bitmap bmp = dictPicts[category].CreateBitmap()) {
                                    // The picture is fitted into C_MAXSIZE_MOT1, then each axis is
                                    // rescaled by the MOT2 to MOT1 ratio where the two limits
                                    // differ; with a fitted width of 160, MOT1 width 160 and MOT2
                                    // width 120, the width becomes 120. The full-size bitmap is
                                    // disposed by the using block.
                                    size = SOLRITOSynchronizer.calcPictSize(bmp.Size, SOLRITOSynchronizer.C_MAXSIZE_MOT1);
                                    if (SOLRITOSynchronizer.C_MAXSIZE_MOT1.Width != SOLRITOSynchronizer.C_MAXSIZE_MOT2.Width) {
                                        size.Width = (int)Math.Round((double)size.Width * SOLRITOSynchronizer.C_MAXSIZE_MOT2.Width / SOLRITOSynchronizer.C_MAXSIZE_MOT1.Width);
                                    }
                                    if (SOLRITOSynchronizer.C_MAXSIZE_MOT1.Height != SOLRITOSynchronizer.C_MAXSIZE_MOT2.Height) {
                                        size.Height = (int)Math.Round((double)size.Height * SOLRITOSynchronizer.C_MAXSIZE_MOT2.Height / SOLRITOSynchronizer.C_MAXSIZE_MOT1.Height);
                                    }
                                    bmp2 = new Bitmap(bmp, size);
                                }
                            }
                            // copy from data
                            if (_writeImage(bmp2, path) == FileSyncAnswer.Skip) {
                                continue;
                            }
                            bmp2.Save(Path.GetFullPath(path));

                            // Only a written slot is recorded; a skipped write leaves no entry for
                            // this path.
                            _fileSyncInfo.Add(path, category);
                        }

                        // Runs after each processed path, over every directory collected so far in
                        // this call.
                        foreach (string dirpath in dirs.Keys) {
                            DirectoryInfo dirInfo = new DirectoryInfo(dirpath);
                            FileSynchronizer.DeleteDirIfEmpty(dirInfo, Path.GetDirectoryName(_targetBaseDir));
                        }
                    }
                }
                finally {
                    // Releases the category's rendered bitmap even when ErrorStopException leaves
                    // the loop, so at most one rendered bitmap is held at a time.
                    if (bmp2 != null) {
                        bmp2.Dispose();
                        bmp2 = null;
                    }
                }
            }
            // The returned copy has the same path-to-key shape that SyncInit takes.
            return new Dictionary<string, string>(_fileSyncInfo);
        }

        /// <summary>
        /// Inverts a path-to-key record into key-to-paths.
        /// </summary>
        private PathResolver createPathResolverFromLastSyncInfo(IDictionary<string, string> lasySyncFiles) {
            PathResolver list = new PathResolver();
            foreach (string file in lasySyncFiles.Keys) {
                list.Add(lasySyncFiles[file], file);
            }
            return list;
        }
        /// <summary>
        /// Builds base\category\HH\LL plus extension, HH being bits 8 to 15 and LL bits 0 to 7 of
        /// id in two-digit lowercase hex, so one directory holds at most 256 files; id 300 gives
        /// base\track\01\2c.jpeg. Higher bits are dropped, so id 65536 maps to the same file as id
        /// 0.
        /// </summary>
        private string buildDestinationPath(string category, int id, string extension) {
            return String.Format("{0}\\{1}\\{2:x2}\\{3:x2}{4}", _targetBaseDir, category, (id >> 8) & 0xff, id & 0xff, extension);
        }
        /// <summary>
        /// Each track gets a track slot, each genre, artist and album id one slot, plus fixed mood
        /// slots, each mapped to the picture key that should fill it.
        /// </summary>
        private PathResolver createPathResolverFromDap(Zalnodor.Music.Database.DAP.DapBuilder.DapBuilder dap) {
            PathResolver list = new PathResolver();
            // A null dap, or one without sorted tracks, yields an empty layout, without even the
            // id-0 or mood slots.
            if (dap == null || dap.sortedTracks == null || dap.sortedTracks.Count < 1) {
                return list;
            }

            Dictionary<WinDef.WORD, int> albumID_list = new Dictionary<WinDef.WORD, int>();
            Dictionary<WinDef.WORD, int> albumID_for_artist = new Dictionary<WinDef.WORD, int>();
            Dictionary<WinDef.WORD, int> artistID_list = new Dictionary<WinDef.WORD, int>();
            Dictionary<WinDef.WORD, int> artistID_for_album = new Dictionary<WinDef.WORD, int>();
            Dictionary<WinDef.WORD, int> genreID_list = new Dictionary<WinDef.WORD, int>();
            // Id 0 of artist, album and genre gets the fallback picture and is marked taken, so a
            // track whose name resolves to index 0 never replaces it.
            artistID_list.Add((WinDef.WORD)(ushort)0, 0);
            list.Add(DefaultPictures.Artist.UniqueID, buildDestinationPath("artist", 0, ".jpeg"));
            albumID_list.Add((WinDef.WORD)(ushort)0, 0);
            list.Add(DefaultPictures.Album.UniqueID, buildDestinationPath("album", 0, ".jpeg"));
            genreID_list.Add((WinDef.WORD)(ushort)0, 0);
            list.Add(DefaultPictures.Genre[""].UniqueID, buildDestinationPath("genre", 0, ".jpeg"));
            // Tracks are taken in sortedTracks order, and the loop position from LoopContext.Count
            // becomes each track's id.
            foreach (DAPSongTrackForSync track in CastUtility.Cast<DAPSongTrackForSync>(LoopContext.Counter<IDapTrack>(dap.sortedTracks))) {
                WinDef.WORD trackid = (WinDef.WORD)(ushort)LoopContext.Count;
                WinDef.WORD genreId = dap.stblGenres.GetIndex(track.GenreName);
                WinDef.WORD artistId = dap.stblArtists.GetIndex(track.ArtistName);
                WinDef.WORD albumId = dap.stblAlbums.GetIndex(track.AlbumName);

                // The first track seen with a given genre id decides that slot's picture, chosen
                // by genre name through DefaultPictures.Genre.
                if (!genreID_list.ContainsKey(genreId)) {
                    list.Add(DefaultPictures.Genre[track.GenreName].UniqueID, buildDestinationPath("genre", (ushort)genreId, ".jpeg"));
                    genreID_list.Add(genreId, 0);
                }
                // A track with no artist name gives its artist id the fallback picture unless that
                // id already has one, and cancels any pending fallback for it.
                if (string.IsNullOrEmpty(track.ArtistName) && !artistID_list.ContainsKey(artistId)) {
                    list.Add(DefaultPictures.Artist.UniqueID, buildDestinationPath("artist", (ushort)artistId, ".jpeg"));
                    artistID_list.Add(artistId, 0);
                    artistID_for_album.Remove(artistId);
                }
                // Same rule as for artists: a nameless album id gets the fallback album picture
                // once.
                if (string.IsNullOrEmpty(track.AlbumName) && !albumID_list.ContainsKey(albumId)) {
                    list.Add(DefaultPictures.Album.UniqueID, buildDestinationPath("album", (ushort)albumId, ".jpeg"));
                    albumID_list.Add(albumId, 0);
                    albumID_for_artist.Remove(albumId);
                }
                // A track's own picture fills its track slot and also any artist or album slot
                // still without a picture, so each artist and album shows the picture of its first
                // track in sorted order that has one.
                if (!string.IsNullOrEmpty(track.PictID)) {
                    list.Add(track.PictID, buildDestinationPath("track", (ushort)trackid, ".jpeg"));
                    if (!artistID_list.ContainsKey(artistId)) {
                        list.Add(track.PictID, buildDestinationPath("artist", (ushort)artistId, ".jpeg"));
                        artistID_list.Add(artistId, 0);
                        artistID_for_album.Remove(artistId);
                    }
                    if (!albumID_list.ContainsKey(albumId)) {
                        list.Add(track.PictID, buildDestinationPath("album", (ushort)albumId, ".jpeg"));
                        albumID_list.Add(albumId, 0);
                        albumID_for_artist.Remove(albumId);
                    }
                }
                else {
                    // A track without a picture gets the fallback track picture, and its artist
                    // and album ids become pending, to receive fallbacks only if no later track
                    // supplies a picture.
                    list.Add(DefaultPictures.Track.UniqueID, buildDestinationPath("track", (ushort)trackid, ".jpeg"));
                    if (!artistID_list.ContainsKey(artistId)) {
                        artistID_for_album[artistId] = 0;
                    }
                    if (!albumID_list.ContainsKey(albumId)) {
                        albumID_for_artist[albumId] = 0;
                    }
                }
            }
            // Ids still pending after all tracks had no track with a picture, so they get the
            // fallback artist or album picture.
            foreach (WinDef.WORD artistId in artistID_for_album.Keys) {
                list.Add(DefaultPictures.Artist.UniqueID, buildDestinationPath("artist", (ushort)artistId, ".jpeg"));
            }
            foreach (WinDef.WORD albumId in albumID_for_artist.Keys) {
                list.Add(DefaultPictures.Album.UniqueID, buildDestinationPath("album", (ushort)albumId, ".jpeg"));
            }
            // Mood slots 0..15 and 0..5 are all written; through the index folding, mood_s\00\0e
            // and mood_s\00\00 share the "moodS0" picture, mood_s\00\0f holds "moodS14", and
            // mood_l\00\00 and mood_l\00\05 share "moodL0".
            for (int i = 0; i <= 15; i++) {
                list.Add(DefaultPictures.MoodS[i].UniqueID, buildDestinationPath("mood_s", i, ".png"));
            }
            for (int i = 0; i <= 5; i++) {
                list.Add(DefaultPictures.MoodL[i].UniqueID, buildDestinationPath("mood_l", i, ".png"));
            }
            return list;
        }

        /// <summary>
        /// Deletes the file if it exists and retries after each exception until the callback
        /// answers Stop or Skip; a missing file counts as success.
        /// </summary>
        private FileSyncAnswer _deleteFile(string path) {
            while (true) {
                try {
                    FileInfo fi = new FileInfo(path);
                    if (fi.Exists) {
                        fi.Delete();
                    }
                    return FileSyncAnswer.Do;
                }
                catch (Exception ex) {
                    FileSyncAnswer ans = _problemCallback(FileSyncProblem.DeleteError, string.Empty, path, ex);
                    // Stop aborts the whole sync with ErrorStopException wrapping the failure,
                    // Skip gives up on this file, and any other answer falls through so the loop
                    // tries again.
                    switch (ans) {
                        case FileSyncAnswer.Stop:
                            throw new ErrorStopException(ex);
                        case FileSyncAnswer.Skip:
                            return FileSyncAnswer.Skip;
                        default:
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Before deleting an existing file, asks the callback for permission. Stop throws
        /// ErrorStopException; any other answer than Do is returned without deleting.
        /// </summary>
        private FileSyncAnswer _deleteUserFile(string path) {
            // A missing file needs no confirmation, so the caller proceeds as if it had been
            // deleted.
            if (!System.IO.File.Exists(path)) {
                return FileSyncAnswer.Do;
            }

            FileSyncAnswer ans = _problemCallback(FileSyncProblem.Delete, string.Empty, path, null);
            if (ans == FileSyncAnswer.Stop) {
                throw new ErrorStopException(null);
            }
            if (ans != FileSyncAnswer.Do) {
                return ans;
            }
            // A confirmed delete still goes through _deleteFile, so an I/O failure there can be
            // retried, skipped or stopped.
            return _deleteFile(path);
        }
        /// <summary>
        /// Uses the same retry protocol as _deleteFile, reporting failures as CopyError with both
        /// paths.
        /// </summary>
        private FileSyncAnswer _moveFile(string pathFrom, string pathTo) {
            while (true) {
                try {
                    System.IO.File.Move(pathFrom, pathTo);
                    return FileSyncAnswer.Do;
                }
                catch (Exception ex) {
                    FileSyncAnswer ans = _problemCallback(FileSyncProblem.CopyError, pathFrom, pathTo, ex);
                    switch (ans) {
                        case FileSyncAnswer.Stop:
                            throw new ErrorStopException(ex);
                        case FileSyncAnswer.Skip:
                            return FileSyncAnswer.Skip;
                        default:
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Saves to the full path with the retry protocol, reporting failures as CopyError with
        /// "Image" in place of a source path.
        /// </summary>
        private FileSyncAnswer _writeImage(Bitmap bmp, string pathTo) {
            while (true) {
                try {
                    bmp.Save(Path.GetFullPath(pathTo));
                    return FileSyncAnswer.Do;
                }
                catch (Exception ex) {
                    FileSyncAnswer ans = _problemCallback(FileSyncProblem.CopyError, "Image", pathTo, ex);
                    switch (ans) {
                        case FileSyncAnswer.Stop:
                            throw new ErrorStopException(ex);
                        case FileSyncAnswer.Skip:
                            return FileSyncAnswer.Skip;
                        default:
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Creates the directory, with any missing parents, if it is absent, using the retry
        /// protocol and reporting failures as CopyError with an empty source path.
        /// </summary>
        private FileSyncAnswer _createDirectory(string path) {
            while (true) {
                try {
                    DirectoryInfo dir = new DirectoryInfo(path);
                    if (!dir.Exists) {
                        dir.Create();
                    }
                    return FileSyncAnswer.Do;
                }
                catch (Exception ex) {
                    FileSyncAnswer ans = _problemCallback(FileSyncProblem.CopyError, string.Empty, path, ex);
                    switch (ans) {
                        case FileSyncAnswer.Stop:
                            throw new ErrorStopException(ex);
                        case FileSyncAnswer.Skip:
                            return FileSyncAnswer.Skip;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Removes recorded files that the wanted layout no longer needs, picture by picture,
        /// keeping both maps in step with what was actually deleted.
        /// </summary>
        private void _syncDeleteCore(PathResolver resolver2) {
            PathList dirs = new PathList();
            // A snapshot of the keys, because categories are removed from _resolver1 inside the
            // loop.
            List<string> delPictList = new List<string>(_resolver1.Keys);
            foreach (string category in LoopContext.Counter(delPictList)) {
                _progressCallback(SyncProgressPhase.Delete, LoopContext.Count, delPictList.Count);
                // A picture no longer in the layout loses all its files, and their directories are
                // collected for the empty-directory check.
                if (!resolver2.ContainsKey(category)) {
                    // delete all of files that belong to category
                    PathList paths = _resolver1[category];
                    foreach (string path in new List<string>(paths.Values)) {
                        dirs.Add(Path.GetDirectoryName(path));
                        // A skipped file keeps its entry in _fileSyncInfo, but the whole category
                        // is dropped from _resolver1 below either way.
                        if (_deleteFile(path) != FileSyncAnswer.Skip) {
                            paths.Remove(path);
                            _fileSyncInfo.Remove(path);
                        }
                    }
                    _resolver1.Remove(category);
                    continue;
                }
                // delete some of files that belong to category
                PathList cur = _resolver1[category];
                PathList correct = resolver2[category];
                // A picture still wanted only sheds files while it has more than the layout needs,
                // and only files not in a wanted slot; recorded A, B, C against wanted A, D
                // deletes B, the count reaches 2, and C is kept for SyncCopy to move into D.
                foreach (string path in new List<string>(cur.Values)) {
                    if (cur.Count <= correct.Count) {
                        break;
                    }
                    if (!correct.ContainsKey(path) && _deleteFile(path) != FileSyncAnswer.Skip) {
                        cur.Remove(path);
                        _fileSyncInfo.Remove(path);
                    }
                }
            }

            // Only directories from fully removed pictures are checked here.
            foreach (string dirpath in dirs.Keys) {
                DirectoryInfo dir = new DirectoryInfo(dirpath);
                FileSynchronizer.DeleteDirIfEmpty(dir, Path.GetDirectoryName(_targetBaseDir));
            }
        }
    }
}
