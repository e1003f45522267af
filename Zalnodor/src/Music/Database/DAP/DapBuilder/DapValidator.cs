/*
 * Checks a set of tracks, playlists and extensible playlists against fixed count, length, format
 * and uniqueness limits. Results go into public fields: validateStatus collects ValidateStatus
 * flags, invalidTracks and invalidPlaylists list each offender with its reason flags, and
 * exception holds any exception caught. Validate resets these fields, checks the collection sizes,
 * then runs each track through nine parallel tables sharing one index, and finally checks that
 * playlists refer to known track IDs. The fields hold only the last call's results, so calls on
 * one instance overwrite each other.
 */
using System;
using System.Collections.Generic;

using System.IO;
using Zalnodor.Utility;

namespace Zalnodor.Music.Database.DAP.DapBuilder
{
    // DAPビルダのバリデークラス
    public class DapValidator
    {
        // 定数
        const int MAX_TRACKS = 65536;
        /// <summary>
        /// Count limits are compared with &lt;= in places, so the largest accepted count is one
        /// below the constant: 99 playlists already fails. The distinct-name check uses &lt;
        /// instead, accepting up to 65536 entries.
        /// </summary>
        const int MAX_PLAYLISTS = 99;
        const int MAX_PLAYLIST_TRACKS = 999;
        /// <summary>
        /// Applied to names as UTF-16 character counts; the playlist name check uses the same
        /// limit.
        /// </summary>
        const int MAX_NAME_LEN = 127;
        const int MAX_NAMES = 65536;
        const int MAX_EXTENSIBLE_PLAYLIST_CATEGORIES = 65536;
        const int MAX_EXTENSIBLE_PLAYLIST_ENTRIES = 65536;
        const int MAX_EXTENSIBLE_PLAYLIST_TRACKS = 65536;

        // メンバー
        public ValidateStatus validateStatus;
        /// <summary>
        /// Set to the exception that stopped the last Validate, or null when none was thrown.
        /// </summary>
        public Exception exception;
        /// <summary>
        /// Both lists are cleared at the start of each Validate, so they never mix results from two
        /// calls.
        /// </summary>
        public List<InvalidTrackInfo> invalidTracks = new List<InvalidTrackInfo>();
        public List<InvalidPlaylistInfo> invalidPlaylists = new List<InvalidPlaylistInfo>();

        // トラック名のゲッター
        static FunctionDelegate<string, IDapTrack> GetTrackName_Delegate = delegate(IDapTrack tr)
        {
            return tr.TrackName;
        };

        // ジャンル名のゲッター
        static FunctionDelegate<string, IDapTrack> GetGenreName_Delegate = delegate(IDapTrack tr)
        {
            return tr.GenreName;
        };

        // アルバム名のゲッター
        static FunctionDelegate<string, IDapTrack> GetAlbumName_Delegate = delegate(IDapTrack tr)
        {
            return tr.AlbumName;
        };

        // アーティスト名のゲッター
        static FunctionDelegate<string, IDapTrack> GetArtistName_Delegate = delegate(IDapTrack tr)
        {
            return tr.ArtistName;
        };

        // ロングフォルダパスのゲッター
        static FunctionDelegate<string, IDapTrack> GetLongFolder_Delegate = delegate(IDapTrack tr)
        {
            return tr.FolderName;
        };

        // ロングファイル名のゲッター
        static FunctionDelegate<string, IDapTrack> GetLongFileName_Delegate = delegate(IDapTrack tr)
        {
            return tr.FileName;
        };

        // ショートフォルダパスのゲッター
        static FunctionDelegate<string, IDapTrack> GetShortFolder_Delegate = delegate(IDapTrack tr)
        {
            return tr.ShortFolderName;
        };

        // ショートファイル名のゲッター
        static FunctionDelegate<string, IDapTrack> GetShortFileName_Delegate = delegate(IDapTrack tr)
        {
            return tr.ShortFileName;
        };

        // 画像ファイル名のゲッター
        static FunctionDelegate<string, IDapTrack> GetPictFileName_Delegate = delegate(IDapTrack tr)
        {
            // Tracks that do not implement IDapPictInfo yield string.Empty, which is registered in
            // every dictionary up front and passes the picture check.
            return tr is IDapPictInfo ? ((IDapPictInfo)tr).PictFileName : string.Empty;
        };

        // 長い名前のチェック
        static FunctionDelegate<bool, string> CheckLongName_Delegate = delegate(string s)
        {
            // A null name throws here; the throw is caught in Validate and reported as the
            // Exception flag.
            return s.Length <= MAX_NAME_LEN;
        };

        // 検証（ファイルチェックあり）
        public bool Validate(IEnumerable<IDapTrack> paramTr, IEnumerable<IDapPlaylist> paramPl, IList<DapExtensiblePlaylist> _exPlaylists)
        {
            // Runs the full check, including the file path rules.
            return Validate(paramTr, paramPl, _exPlaylists, true);
        }

        // 検証（デバッグ用にファイルチェックをしない引数あり）
        public bool Validate(IEnumerable<IDapTrack> paramTr, IEnumerable<IDapPlaylist> paramPl, IList<DapExtensiblePlaylist> paramExPlaylists, bool checkFile)
        {
            // Copying enumerates each input once and turns a null argument into an empty list.
            List<IDapTrack> trackList = new List<IDapTrack>();
            List<IDapPlaylist> playlistList = new List<IDapPlaylist>();
            List<DapExtensiblePlaylist> exPlaylists = new List<DapExtensiblePlaylist>();
            if (paramTr != null)
            {
                trackList = new List<IDapTrack>(paramTr);
            }
            if (paramPl != null)
            {
                playlistList = new List<IDapPlaylist>(paramPl);
            }
            if (paramExPlaylists != null)
            {
                exPlaylists = new List<DapExtensiblePlaylist>(paramExPlaylists);
            }

            // Results are reset before any check, so the outcome reflects only this call.
            this.exception = null;
            this.validateStatus = ValidateStatus.Success;
            this.invalidTracks.Clear();
            this.invalidPlaylists.Clear();

            // プレイリスト数チェック
            if (MAX_TRACKS <= trackList.Count)
            {
                // With the <= test, a list of exactly 65536 tracks sets TooManyTracks.
                this.validateStatus |= ValidateStatus.TooManyTracks;
            }

            if (MAX_PLAYLISTS <= playlistList.Count)
            {
                this.validateStatus |= ValidateStatus.TooManyPlaylists;
            }

            // 拡張プレイリストのチェック
            if (MAX_EXTENSIBLE_PLAYLIST_CATEGORIES <= exPlaylists.Count)
            {
                this.validateStatus |= ValidateStatus.TooManyExtPlaylistCategories;
            }
            foreach (DapExtensiblePlaylist p in exPlaylists)
            {
                // Once a flag is set, the same test is not repeated for later categories.
                if ((this.validateStatus & ValidateStatus.TooManyExtPlaylistEntries) != ValidateStatus.TooManyExtPlaylistEntries
                    && MAX_EXTENSIBLE_PLAYLIST_ENTRIES <= p.Playlists.Count)
                {
                    this.validateStatus |= ValidateStatus.TooManyExtPlaylistEntries;
                }
                if ((this.validateStatus & ValidateStatus.TooManyExtPlaylistTracks) != ValidateStatus.TooManyExtPlaylistTracks)
                {
                    foreach (DapExtensiblePlaylistEntry pp in p.Playlists)
                    {
                        if (MAX_EXTENSIBLE_PLAYLIST_TRACKS <= pp.Tracks.Count)
                        {
                            this.validateStatus |= ValidateStatus.TooManyExtPlaylistTracks;
                            // One over-limit entry is enough to set the flag, so the remaining
                            // entries are skipped.
                            break;
                        }
                    }
                }
                if ((this.validateStatus & ValidateStatus.TooManyExtPlaylistEntries) == ValidateStatus.TooManyExtPlaylistEntries
                    && (this.validateStatus & ValidateStatus.TooManyExtPlaylistTracks) == ValidateStatus.TooManyExtPlaylistTracks)
                {
                    // With both flags set, no later category can change the status, so the scan
                    // stops.
                    break;
                }
            }

            // トラック情報を生成
            Dictionary<ITrackID, int> trDict = new Dictionary<ITrackID, int>();
            // trDict maps each TrackID to the index of its first occurrence and is reused later
            // for playlist lookups. Long paths are compared case-sensitively and short paths
            // case-insensitively.
            Dictionary<string, int> longFileDict = new Dictionary<string, int>();
            Dictionary<string, int> shortFileDict = new Dictionary<string, int>(StringComparer.InvariantCultureIgnoreCase);

            Dictionary<string, int> trackNameDict = new Dictionary<string, int>();
            Dictionary<string, int> genreNameDict = new Dictionary<string, int>();
            Dictionary<string, int> albumNameDict = new Dictionary<string, int>();
            Dictionary<string, int> artistNameDict = new Dictionary<string, int>();
            Dictionary<string, int> longFolderDict = new Dictionary<string, int>();
            Dictionary<string, int> longFileNameDict = new Dictionary<string, int>();
            Dictionary<string, int> shortFolderDict = new Dictionary<string, int>(StringComparer.InvariantCultureIgnoreCase);
            Dictionary<string, int> shortFileNameDict = new Dictionary<string, int>(StringComparer.InvariantCultureIgnoreCase);
            Dictionary<string, int> pictureDict = new Dictionary<string, int>(StringComparer.InvariantCultureIgnoreCase);

            // The five arrays strDicts, strGetters, strChecks, strReason and helperStatus are
            // indexed together and must stay in the same order. For example, position 4 reads
            // FolderName, stores it in longFolderDict, tests it with CheckLongPath, reports
            // FilePath on failure and TooManyTracks when too many distinct folders appear.
            Dictionary<string, int>[] strDicts = new Dictionary<string, int>[]
            {
                trackNameDict,
                genreNameDict,
                albumNameDict,
                artistNameDict,
                longFolderDict,
                longFileNameDict,
                shortFolderDict,
                shortFileNameDict,
                pictureDict,
            };

            FunctionDelegate<string, IDapTrack>[] strGetters =
            {
                GetTrackName_Delegate,
                GetGenreName_Delegate,
                GetAlbumName_Delegate,
                GetArtistName_Delegate,
                GetLongFolder_Delegate,
                GetLongFileName_Delegate,
                GetShortFolder_Delegate,
                GetShortFileName_Delegate,
                GetPictFileName_Delegate,
            };

            // ロングパスのチェック
            FunctionDelegate<bool, string> CheckLongPath_Delegate = delegate(string s)
            {
                if (checkFile == false)
                    return true;
                // A long folder needs at most 256 characters and a slash at both ends:
                // "/MUSIC/ROCK/" passes, while "MUSIC/" and an empty string fail. With checkFile
                // false every value passes.
                return s.Length <= 256 && s.StartsWith("/") && s.EndsWith("/");
            };

            // ロングファイル名のチェック
            FunctionDelegate<bool, string> CheckLongFile_Delegate = delegate(string s)
            {
                if (checkFile == false)
                    return true;
                // A long file name is a single segment of at most 256 characters with no slash.
                return s.Length <= 256 && s.Contains("/") == false;
            };

            // ショートパスのチェック
            FunctionDelegate<bool, string> CheckShortPath_Delegate = delegate(string s)
            {
                if (checkFile == false)
                    return true;
                // An empty short folder is allowed. Otherwise it must be slash-bounded and already
                // uppercase, so "/music/" fails because ToUpper changes it.
                return string.IsNullOrEmpty(s) ||
                    (s.Length <= 256 && s.StartsWith("/") && s.EndsWith("/") && s == s.ToUpper());
            };

            // ショートファイル名のチェック
            FunctionDelegate<bool, string> CheckShortFile_Delegate = delegate(string s)
            {
                if (checkFile == false)
                    return true;
                // Enforces an uppercase 8.3 form, where the extension length counts the dot.
                // "SONG01.MP3" passes (6 and 4), "LONGNAME1.MP3" fails (9 characters before the
                // dot), and an empty string passes every test.
                return
                    s.Length <= 256 &&
                    s.Contains("/") == false &&
                    s == s.ToUpper() &&
                    System.IO.Path.GetFileNameWithoutExtension(s).Length <= 8 &&
                    System.IO.Path.GetExtension(s).Length <= 4;
            };

            // 画像ファイル名のチェック
            FunctionDelegate<bool, string> CheckPictFile_Delegate = delegate(string s)
            {
                if (checkFile == false)
                    return true;
                // Picture file names are limited only in length.
                return s.Length <= 256;
            };

            FunctionDelegate<bool, string>[] strChecks =
            {
                CheckLongName_Delegate,
                CheckLongName_Delegate,
                CheckLongName_Delegate,
                CheckLongName_Delegate,
                CheckLongPath_Delegate,
                CheckLongFile_Delegate,
                CheckShortPath_Delegate,
                CheckShortFile_Delegate,
                CheckPictFile_Delegate
            };

            InvalidTrackInfo.Reason[] strReason =
            {
                InvalidTrackInfo.Reason.TrackName,
                InvalidTrackInfo.Reason.GenreName,
                InvalidTrackInfo.Reason.AlbumName,
                InvalidTrackInfo.Reason.ArtistName,
                InvalidTrackInfo.Reason.FilePath,
                InvalidTrackInfo.Reason.FilePath,
                InvalidTrackInfo.Reason.ShortFilePath,
                InvalidTrackInfo.Reason.ShortFilePath,
                InvalidTrackInfo.Reason.PictureInfo
            };

            // All four path positions report TooManyTracks when their distinct count exceeds the
            // limit.
            ValidateStatus[] helperStatus =
            {
                ValidateStatus.TooManyTrackNames,
                ValidateStatus.TooManyGenres,
                ValidateStatus.TooManyAlbums,
                ValidateStatus.TooManyArtists,
                ValidateStatus.TooManyTracks,
                ValidateStatus.TooManyTracks,
                ValidateStatus.TooManyTracks,
                ValidateStatus.TooManyTracks,
                ValidateStatus.TooManyPictures
            };

            // 空文字列を登録
            foreach (Dictionary<string, int> dict in strDicts)
            {
                // Pre-registering the empty string means empty values are never added again, and
                // each distinct count starts at 1.
                dict.Add(string.Empty, 0);
            }

            try
            {
                // The index is the track's position in trackList and is stored against the first
                // occurrence of each value.
                int index;

                index = 0;
                foreach (IDapTrack track in trackList)
                {
                    InvalidTrackInfo.Reason reason = InvalidTrackInfo.Reason.None;

                    // ID
                    if (trDict.ContainsKey(track.TrackID))
                    {
                        // A repeated TrackID marks the later track; the first occurrence keeps its
                        // index and is not flagged for this reason.
                        reason |= InvalidTrackInfo.Reason.TrackID;
                    }
                    else
                        trDict.Add(track.TrackID, index);

                    // ロングファイルパス
                    if (checkFile)
                    {
                        // Folder and file are joined as the key, so "/A/" plus "B.MP3" is compared
                        // as "/A/B.MP3". This duplicate check runs only with checkFile.
                        if (longFileDict.ContainsKey(track.FolderName + track.FileName))
                            reason |= InvalidTrackInfo.Reason.FilePath;
                        else
                            longFileDict.Add(track.FolderName + track.FileName, index);
                        // The short key ignores case, so "/MUSIC/SONG.MP3" and "/music/song.mp3"
                        // count as the same file.
                        if (shortFileDict.ContainsKey(track.ShortFolderName + track.ShortFileName))
                            reason |= InvalidTrackInfo.Reason.ShortFilePath;
                        else
                            shortFileDict.Add(track.ShortFolderName + track.ShortFileName, index);
                    }

                    // Every value is checked on every track, but a value is added only the first
                    // time it appears, so each dictionary ends up counting distinct values.
                    for (int i = 0; i < strDicts.Length; i++)
                    {
                        string str = strGetters[i].Invoke(track);
                        if (strChecks[i].Invoke(str) == false)
                        {
                            reason |= strReason[i];
                        }
                        if (strDicts[i].ContainsKey(str) == false)
                            strDicts[i].Add(str, index);
                    }

                    // A track is listed once with all its reasons combined; a duplicate path plus
                    // a duplicate ID gives FilePath | TrackID = 0x90.
                    if (reason != InvalidTrackInfo.Reason.None)
                    {
                        this.validateStatus |= ValidateStatus.InvalidTrack;
                        InvalidTrackInfo info = new InvalidTrackInfo(track, reason);
                        invalidTracks.Add(info);
                    }
                    index++;
                }

                // Counts include the pre-registered empty string, so 65536 real distinct names
                // plus the empty entry give 65537 and set the flag.
                for (int i = 0; i < strDicts.Length; i++)
                {
                    if (MAX_NAMES < strDicts[i].Count)
                    {
                        this.validateStatus |= helperStatus[i];
                    }
                }

                index = 0;
                foreach (IDapPlaylist playlist in playlistList)
                {
                    InvalidPlaylistInfo.Reason reason = InvalidPlaylistInfo.Reason.None;

                    // プレイリスト名
                    if (MAX_NAME_LEN < playlist.Name.Length)
                    {
                        // A name longer than 127 characters marks the playlist.
                        reason |= InvalidPlaylistInfo.Reason.PlaylistName;
                    }

                    // プレイリスト曲数
                    if (MAX_PLAYLIST_TRACKS < playlist.Tracks.Count)
                    {
                        reason |= InvalidPlaylistInfo.Reason.TooManyTracks;
                    }

                    // トラック情報
                    foreach (ITrackID trID in playlist.Tracks)
                    {
                        // Lookups use trDict, which also holds tracks flagged invalid. The first
                        // unknown ID is enough to mark the playlist, so the loop stops there.
                        if (trDict.ContainsKey(trID) == false)
                        {
                            reason |= InvalidPlaylistInfo.Reason.TrackNotFound;
                            break;
                        }
                    }

                    if (reason != InvalidPlaylistInfo.Reason.None)
                    {
                        this.validateStatus |= ValidateStatus.InvalidPlaylist;
                        InvalidPlaylistInfo info = new InvalidPlaylistInfo(playlist, reason);
                        invalidPlaylists.Add(info);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception ends both loops, so the invalid lists hold only what was found
                // before it was thrown.
                this.exception = ex;
                this.validateStatus |= ValidateStatus.Exception;
            }

            // Success is 0, so any flag, including one from the count checks before the loops,
            // makes the result false.
            return this.validateStatus == ValidateStatus.Success;
        }

        // フラグ
        [Flags]
        public enum ValidateStatus
        {
            /// <summary>
            /// Values combine bitwise; for example, TooManyTracks | InvalidTrack gives 0x0081.
            /// </summary>
            Success = 0,

            TooManyTracks = 0x0001,
            TooManyTrackNames = 0x0002,
            TooManyGenres = 0x0004,
            TooManyArtists = 0x0008,
            TooManyAlbums = 0x0010,
            TooManyPlaylists = 0x0020,
            TooManyPictures = 0x0040,

            InvalidTrack = 0x0080,
            InvalidPlaylist = 0x0100,

            Exception = 0x0200,
            NothingTrack = 0x0400,

            TooManyExtPlaylistCategories = 0x0800,
            TooManyExtPlaylistEntries = 0x1000,
            TooManyExtPlaylistTracks = 0x2000,
        }

        // 不正なトラック情報
        public class InvalidTrackInfo
        {
            /// <summary>
            /// The same track object passed into Validate, so callers can match the report back to
            /// their input.
            /// </summary>
            public IDapTrack obj;
            public Reason reason;

            public InvalidTrackInfo(IDapTrack obj, Reason reason)
            {
                this.obj = obj;
                this.reason = reason;
            }

            [Flags]
            public enum Reason
            {
                /// <summary>
                /// Reasons are bits, so one track can carry several, and the values follow their
                /// own order rather than the order of strReason.
                /// </summary>
                None = 0x00,

                TrackName = 0x01,
                GenreName = 0x02,
                ArtistName = 0x04,
                AlbumName = 0x08,
                FilePath = 0x10,
                ShortFilePath = 0x20,
                PictureInfo = 0x40,

                TrackID = 0x80,
            }
        }

        // 不正なプレイリスト情報
        public class InvalidPlaylistInfo
        {
            /// <summary>
            /// The same playlist object passed into Validate.
            /// </summary>
            public IDapPlaylist obj;
            public Reason reason;

            public InvalidPlaylistInfo(IDapPlaylist obj, Reason reason)
            {
                this.obj = obj;
                this.reason = reason;
            }

            [Flags]
            public enum Reason
            {
                /// <summary>
                /// Bit flags combined per playlist; for example, PlaylistName | TrackNotFound gives
                /// 0x05.
                /// </summary>
                None = 0x00,

                PlaylistName = 0x01,
                ExistsPlaylistName = 0x02,
                TrackNotFound = 0x04,
                TooManyTracks = 0x08,
            }
        }
    }
}
