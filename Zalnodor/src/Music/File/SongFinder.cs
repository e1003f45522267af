/**************************************************************************************/
/// <summary>
/// 楽曲フォルダ走査処理
/// </summary>
/// <remarks>フォルダ走査に関する静的メソッドを集めたクラス</remarks>
/// @file	SongFinder.cs																		
///**************************************************************************************/
using System;
using System.IO;
using System.Collections.Generic;
using Zalnodor.Music.Types;
using Zalnodor.Utility;

namespace Zalnodor.Music.File
{
	/// <summary>
	/// フォルダ走査処理
	/// </summary>
	/// <remarks>フォルダ走査を行うクラス※2006/03/15新規作成</remarks>
	public static class SongFinder
	{
		/// <summary>処理可能なファイルの拡張子マスク</summary>
		private static FileMask AvailableFileType = FileMask.MP3 | FileMask.WMA | FileMask.WAV;
		/// <summary>QuickTime（動体）が利用可能かどうか</summary>
		public static readonly bool IsAvailableQT = false;

		#region Videos
		/// <summary>
		/// Maps each lower-case video extension to its mask bit. isVideoFile and _getSongFile treat
		/// a video file as usable only when its extension is a key here and that bit is also set in
		/// AvailableFileType.
		/// </summary>
		private static readonly Dictionary<string, FileMask> _dictVideoExt2Mask =
			new Dictionary<string,FileMask>(){
				{ ".mp4", FileMask.MP4 },
				{ ".wmv", FileMask.WMV },
				{ ".avi", FileMask.AVI }
			};
		/// <summary>
		/// Factory for each video extension, kept in step with the keys of _dictVideoExt2Mask. Note
		/// that .mp4 is built as an M4ASongFile, and _getSongFile also checks for the key before
		/// calling it.
		/// </summary>
		private static readonly Dictionary<string, FunctionDelegate<ISongFile, string>> _dictVideoExt2SongFileBuilder =
			new Dictionary<string, FunctionDelegate<ISongFile, string>>() {
				{ ".mp4", delegate (string filePath) { return new M4ASongFile(filePath); } },
				{ ".wmv", delegate (string filePath) { return new WMFSongFile(filePath); } },
				{ ".avi", delegate (string filePath) { return new AVISongFile(filePath); } }
			};
		#endregion

		static SongFinder()
		{
			// WMV and AVI are enabled without any condition. M4A/MP4 are enabled when QuickTime is
			// not required, or when it is required and also available. FLAC is enabled when the
			// bridge reports itself available.
			AvailableFileType |= FileMask.WMV | FileMask.AVI;
			// M4A/MP4再生クォリティ
			if (QuicktimeRequire.IsQuickTimeRequire == true) {
				// QuickTime不動作可能な場合のみ、M4A動作可的動作可能な場合のみ、利用可
				if (QuicktimeAvailable.IsQuickTimeAvailable == true) {					
					AvailableFileType |= FileMask.M4A | FileMask.MP4;
				}
			}
			// 動作可能な場合のみ、M4A利用可
			else {
				AvailableFileType |= FileMask.M4A | FileMask.MP4;
			}
			// FLAC不動作可能な場合のみ、動作可能な場合のみ、FLAC利用可
			try {
				// If reading IsAvaliable throws MusicFileException, the catch below swallows it
				// and the FLAC bit simply stays off.
				if (LibFlacBridge.IsAvaliable == true) {					
					AvailableFileType |= FileMask.FLAC;
				}
			}
			catch (MusicFileException) { } // DLL load に失敗
		}

		/// <summary>
		/// Takes a single path that is either a file or a folder. A path that exists as neither
		/// gives an empty list. Folder errors from GetFiles/GetDirectories are not caught here, so
		/// they reach the caller.
		/// </summary>
		public static List<ISongFile> find(string pattern)
		{
			List<ISongFile> files = new List<ISongFile>();
			if (System.IO.File.Exists(pattern)) {
				appendFile(files, pattern);
			} else if (System.IO.Directory.Exists(pattern)) {
				// A null callback means the recursive walk is never cancelled, so the whole tree
				// is scanned.
				appendFolder(files, pattern, null);
			}
			return files;
		}

		/// <summary>
		/// ファイル名から楽曲ファイルかどうかを判定するメソッド
		/// </summary>
		/// <param name="fileName">フォルダ・ファイル名</param>
		/// <returns>楽曲ファイル名であればtrueなければfalse</returns>
		/// <remarks>ファイル名から楽曲ファイルかどうかを判定するメソッド</remarks>
		public static bool isSongFile(string fileName)
		{
			// The extension is lower-cased, so "A.MP3" matches ".mp3". A name with no extension
			// gives an empty string and falls through to false.
			string extension = Path.GetExtension(fileName).ToLower();

			// 拡張子でチェック
			if (extension.Equals(".mp3")) {
				if ((AvailableFileType & FileMask.MP3) != 0) return true;
				return false;
			} else if (extension.Equals(".wma")) {
				if ((AvailableFileType & FileMask.WMA) != 0) return true;
				return false;
			} else if (extension.Equals(".m4a")) {
				if ((AvailableFileType & FileMask.M4A) != 0) return true;
				return false;
			} else if (extension.Equals(".wav")) {
				if ((AvailableFileType & FileMask.WAV) != 0) return true;
				return false;
			} else if(isNativeFlacFile(extension)) { return true; }
			// Video extensions also end here as false; callers such as find2 check isVideoFile
			// separately.
			return false;
		}
		private static bool isNativeFlacFile(string extension)
		{
			if (extension.Equals(".flac") || extension.Equals(".fla")) {
				// This branch is the only place the FLAC bit is tested, so both isSongFile and
				// _getSongFile depend on it being enabled.
				if ((AvailableFileType & FileMask.FLAC) == FileMask.FLAC)
					return true;
			}
			return false;
		}
		
		/// <summary>
		/// ファイル名から動画ファイルかどうかを判定するメソッド
		/// </summary>
		/// <param name="fileName">フォルダ・ファイル名</param>
		/// <returns>動画ファイル名であればtrueなければfalse</returns>
		/// <remarks>ファイル名から動画ファイルかどうかを判定するメソッド</remarks>
		public static bool isVideoFile(string fileName)
		{
			string extension = System.IO.Path.GetExtension(fileName).ToLower();
			// Both conditions must hold: a known video extension and its bit set in the current
			// mask.
			if (_dictVideoExt2Mask.ContainsKey(extension) &&
				(AvailableFileType & _dictVideoExt2Mask[extension]) != 0)
			{
				return true;
			}

			return false;
		}

        /// <summary>
        /// enum all files of the folder include sub-directories
        /// </summary>
        /// <param name="folderPath"></param>
        /// <returns>filepaths</returns>
        public static IEnumerable<String> enumFiles(string folderPath)
        {
            // Lazy, depth-first iterator: files of a folder come first, sorted, and then each
            // sorted subfolder is walked recursively.
            string[] paths;
            // enum all files of the folder
            try {
                paths = Directory.GetFiles(folderPath);
                Array.Sort(paths);
            } catch { // UnauthorizedException
                // A folder that cannot be listed yields nothing instead of ending the whole
                // enumeration.
                paths = new string[0];
            }
            foreach (string p in paths)
                yield return p;
            // enum all files of the sub-folders
            try {
                paths = Directory.GetDirectories(folderPath);
                Array.Sort(paths);
            } catch { // UnauthorizedException
                // When listing subfolders fails, the files already yielded stay yielded and only
                // the descent into subfolders is skipped.
                paths = new string[0];
            }
            foreach (string p in paths) {
                foreach (string p2 in enumFiles(p))
                    yield return p2;
            }
        }

        /// <summary>
        /// Array.Sort reorders the caller's array in place. Keys are upper-cased paths, with a
        /// trailing backslash added for directories, and each value is the original path.
        /// </summary>
        public static SortedDictionary<string, string> _sortPattern(string[] patterns)
        {
            // sort
            System.Array.Sort(patterns);
            // Paths that are neither an existing file nor an existing directory are dropped, as
            // are paths that throw while being checked.
            SortedDictionary<string, string> sortedPatterns = new SortedDictionary<string, string>();
            foreach (string p in patterns) {
                try {
                    string p2 = p.ToUpper(); // パス名の大文字・小文字を区別しないようにするため、大文字に変換
                    if (Directory.Exists(p)) {
                        if (p2.EndsWith("\\") == false)
                            p2 += "\\"; // 後でディレクトリパスかどうか判断しやすくするため、最後に\\を付加する
                    } else if (System.IO.File.Exists(p) == false)
                        continue; // directory or file でなければスキップ
                    // append
                    bool containedByOtherDirectory = false;
                    foreach (string otherDirectory in sortedPatterns.Keys) {
                        // A path is dropped when an already-added directory key is its prefix. For
                        // example, patterns {"C:\Music", "C:\Music\a.mp3"} first add "C:\MUSIC\",
                        // and then "C:\MUSIC\A.MP3" starts with it, so it is skipped. Only
                        // directories added earlier are tested.
                        if (otherDirectory.EndsWith("\\") && p2.IndexOf(otherDirectory) == 0) {
                            containedByOtherDirectory = true;
                            break;
                        }
                    }
                    if (containedByOtherDirectory == false)
                        sortedPatterns.Add(p2, p);
                } catch { // not permitted path
                }
            }
            return sortedPatterns;
        }

        /// <summary>
        /// enum all files matching multi-patterns
        /// </summary>
        /// <param name="patterns"></param>
        /// <returns>filepaths</returns>
        /// <remarks>同一ファイルを含むパス指定がある場合、最初に指定されたものが反映される</remarks>
        public static IEnumerable<String> enumFiles(string[] patterns)
        {
			// Keys ending in a backslash mark directories, which are expanded through the
			// recursive enumFiles. The other keys are single files, and the original-case value is
			// yielded for them.
			SortedDictionary<string, string> _patterns = _sortPattern(patterns);
			foreach(string p in _patterns.Keys) {
				if (p.EndsWith("\\")) {
					string folderPath = _patterns[p];
                    foreach (string filePath in enumFiles(folderPath))
                        yield return filePath;
				} else {
					string filePath = _patterns[p];
					yield return filePath;
				}
			}
        }

        /// <summary>
        /// With sort true, this behaves like enumFiles(patterns). With sort false, the patterns are
        /// yielded exactly as given, with no existence check, de-duplication or folder expansion.
        /// </summary>
        public static IEnumerable<String> enumFiles( string[] patterns, bool sort )
        {
            if (sort) {
				SortedDictionary<string, string> _patterns = SongFinder._sortPattern(patterns);
				foreach (string p in _patterns.Keys) {
					if (p.EndsWith("\\")) {
						string folderPath = _patterns[p];
						foreach (string filePath in enumFiles(folderPath))
							yield return filePath;
					} else {
						string filePath = _patterns[p];
						yield return filePath;
					}
				}
            } else {
				foreach (string p in patterns)
					yield return p;
            }
        }

        /// <summary>
        /// Lazy: each path is filtered by extension against the current mask and then built. Files
        /// whose construction fails come back null from GetSongFile and are skipped.
        /// </summary>
        public static IEnumerable<ISongFile> find2(string[] patterns)
		{
            foreach (string filePath in enumFiles(patterns)) {
                if (isSongFile(filePath) || isVideoFile(filePath)) {
                    ISongFile songFile = GetSongFile(filePath);
                    if (songFile != null)
                        yield return songFile; // append
                }
            }
        }

        public delegate int GetFind2CountDelegate(string[] patterns);

        /// <summary>
        /// Counts every path that enumFiles(patterns) yields, including ones that are not song or
        /// video files, so the total can exceed the number of items find2 produces.
        /// </summary>
        public static int GetFind2Count(string[] patterns)
        {
            int count = 0;
            foreach (string filePath in enumFiles(patterns))
                count++;
            return count;
        }

		/// <summary>
		/// ファイル走査メソッド
		/// </summary>
		/// <param name="patterns">走査するファイル名・フォルダ名</param>
		/// <returns>取得した楽曲情報</returns>
		/// <remarks>ファイル・フォルダパス（ワイルドカード可）から楽曲ファイルを探索し、楽曲情報を返す</remarks>
        public static List<ISongFile> find(string[] patterns, FinderCallback callback)
		{
			List<ISongFile> files = new List<ISongFile>();

			// This sorts the caller's array in place before scanning.
			Array.Sort(patterns);
			foreach (string pattern in patterns) {
				// The callback sees each top-level pattern before it is processed. Returning false
				// stops the whole scan, but files gathered so far are still returned.
				if (callback != null && callback(pattern)==false)
					break;
				if (System.IO.File.Exists(pattern)) {
					appendFile(files, pattern);
				} else if (System.IO.Directory.Exists(pattern)) {
					// A false result means the callback cancelled somewhere in the folder tree, so
					// the remaining patterns are abandoned too.
					if (appendFolder(files, pattern, callback) == false)
						break;
				} else continue; // frame filter
			}

			return files;
		}

		/// <summary>
		/// Returns false as soon as the callback rejects this folder or any subfolder, which
		/// unwinds the recursion. Files from folders already visited remain in the list.
		/// </summary>
		private static bool appendFolder(List<ISongFile> files, string path, FinderCallback callback)
		{
			if (callback != null && callback(path)==false)
				return false;

			// Unlike enumFiles, a folder that cannot be listed throws here.
			string[] paths = System.IO.Directory.GetFiles(path);
			Array.Sort(paths);
			foreach (string p in paths) {
				appendFile(files, p);
			}

			paths = System.IO.Directory.GetDirectories(path);
			Array.Sort(paths);
			foreach (string p in paths) {
				if (appendFolder(files, p, callback) == false) {
					return false;
				}
			}

			return true;
		}
		private static void appendFile(List<ISongFile> files, string path)
		{
            // Every file in a folder goes through GetSongFile, which returns null for unsupported
            // or failing files, so only successfully built entries are added.
            ISongFile songFile = GetSongFile(path);
            if (songFile != null)
                files.Add(songFile);
		}

		/// <summary>
		/// 関連付けしたNativeFlac楽曲情報を取得する
		/// </summary>
		/// <param name="filePath">楽曲ファイルパス</param>
		/// <returns>filePathと関連付けしたISongFileオブジェクト</returns>
		/// <remarks>関連付けしたNativeFlac楽曲情報を取得する</remarks>
		internal static ISongFile _getSongFile(string filePath)
		{
			ISongFile result = null;

			// A path that does not exist returns null without looking at its extension.
			if (System.IO.File.Exists(filePath)) {
				// 拡張子でチェック
				string extension = System.IO.Path.GetExtension(filePath).ToLower();
				if (extension.Equals(".mp3")) {
					if ((AvailableFileType & FileMask.MP3) != 0) {
						// Both .mp3 and .wma are built as WMFSongFile, provided their mask bit is
						// set.
						result = new WMFSongFile(filePath);
					}
				} else if (extension.Equals(".wma")) {
					if ((AvailableFileType & FileMask.WMA) != 0) {
						result = new WMFSongFile(filePath);
					}
				} else if (extension.Equals(".m4a")) {
					if ((AvailableFileType & FileMask.M4A) != 0) {
						result = new M4ASongFile(filePath);
					}
				} else if (extension.Equals(".wav")) {
					if ((AvailableFileType & FileMask.WAV) != 0) {
						result = new WaveSongFile(filePath);
					}
                } else if( isNativeFlacFile( extension ))
				{
                    // The mask check for FLAC happens inside isNativeFlacFile.
                    result = new NativeFlacSongFile(filePath);
				}
				else if (_dictVideoExt2Mask.ContainsKey(extension) &&
					(AvailableFileType & _dictVideoExt2Mask[extension]) != 0 &&
					_dictVideoExt2SongFileBuilder.ContainsKey(extension))
				{
					// The video branch returns straight away. Any other extension, or a disabled
					// type, leaves result null.
					return _dictVideoExt2SongFileBuilder[extension](filePath);
				}
			}

			return result;
		}

		/// <summary>
		/// 関連付けした楽曲情報を取得する
		/// </summary>
		/// <param name="filePath">楽曲ファイルパス</param>
		/// <returns>filePathと関連付けしたISongFileオブジェクト</returns>
		/// <remarks>関連付けした楽曲情報を取得する</remarks>
		public static ISongFile GetSongFile(string filePath)
		{
			try {
				// Any exception thrown while building a file object becomes null, so callers only
				// need a null check.
				return _getSongFile(filePath);
			} catch (Exception) {
				// 変換エラー時は、下位にリターンしない(003)
				return null;
			}
		}

		/// <summary>
		/// ジャンルフラグから文字列を取得
		/// </summary>
		/// <param name="index">ジャンルフラグ</param>
		/// <returns>ジャンル文字列</returns>
		/// <remarks>ジャンルフラグからジャンル文字列を返す</remarks>
		public static string GetGenreString(int index) { return GenreString.GetGenre(index); }
		/// <summary>
		/// 設定ファイルを設定する
		/// </summary>
		/// <param name="newFileMask">新しい楽曲フィルタ</param>
		/// <remarks>設定ファイルを設定する性</remarks>
		public static void SetFileMask(FileMask newFileMask)
		{
			// This replaces the whole mask, including the bits chosen by the static constructor.
			// It affects every later isSongFile, isVideoFile and _getSongFile call.
			AvailableFileType = newFileMask;
		}

		/// <summary>
		/// 設定ファイルを取得する
		/// </summary>
		/// <returns>現在の楽曲フィルタ</returns>
		/// <remarks>設定ファイルを取得する</remarks>
		public static FileMask GetFileMask()
		{
			return AvailableFileType;
		}

	}
}
