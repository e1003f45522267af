/*
 * Wraps Win32 path and volume calls: short and long path conversion, volume information and
 * serials, serial and drive-letter maps, and resolving drive-letter paths to where a drive really
 * points. IsIndirectDrive and ToRealPath both read QueryDosDevice targets with '/' in place of
 * backslashes and recognise the \??\ form and the LanmanRedirector form. Both map builders skip
 * A:, drives that are not ready and indirect drives, and they keep the first entry for each key.
 * Win32 failures mostly surface as Win32Exception carrying the last error code.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

using Zalnodor.Utility.Win32;
using Zalnodor.Win32;

namespace Zalnodor.Utility
{
	/// <summary>
	/// ファイル、ドライブ関連の機能を提供するクラス
	/// </summary>
	public static class FileUtil
	{
		/// <summary>
		/// ロングで指定した文字列をショートファイル名に変換
		/// </summary>
		/// <param name="longName">ロングパス名</param>
		/// <returns>ショートパス名</returns>
		public static String ToShortPathName(String longName)
		{
			// Trims surrounding spaces and requires the path to exist, so a missing path throws
			// FileNotFoundException before any Win32 call.
			longName = longName.Trim();

			if (!File.Exists(longName) && !Directory.Exists(longName)) {
				throw new FileNotFoundException("File Not Found", longName);
			}

			return getShortPathName(longName);
		}

		/// <summary>
		/// 指定した文字列を再帰的にショートパス化する
		/// </summary>
		/// <param name="longName">ロングパス名</param>
		/// <returns>ショートパス名</returns>
		private static String getShortPathName(String longName)
		{
			// Builds the result from the root down: each call shortens the parent first, then
			// appends the short name of the last component.
			IntPtr sHandle = Win32API.INVALID_HANDLE_VALUE;

			try {
				String parentDirName = Path.GetDirectoryName(longName);

				// GetDirectoryName gives null for a root such as "c:\", which ends the recursion;
				// uppercasing makes it "C:\".
				if (null == parentDirName) {		// ルートディレクトリの場合はrootDirNameがnullとなる
					return longName.ToUpper();	// ドライブ文字+":"というショートファイル名を作るため大文字を指定
				}

				String parName = getShortPathName(parentDirName);

				// A path ending in a separator names the folder its parent names: no part is added.
				if (Path.GetFileName(longName) == String.Empty) {
					return parName + Path.DirectorySeparatorChar;
				}

				Win32API.WIN32_FIND_DATA wfd;
				// Looks up the last component by its full path; a failed lookup throws
				// Win32Exception, and the handle is closed in the finally block.
				sHandle = Win32API.FindFirstFile(longName, out wfd);
				if (sHandle == Win32API.INVALID_HANDLE_VALUE) {
					int dw = Marshal.GetLastWin32Error();
					throw new Win32Exception(dw);
				}

				// cAlternate is empty when the name already fits the 8.3 form, so the long name,
				// uppercased, is used instead.
				String shortFileName = wfd.cAlternate;

				if (shortFileName == String.Empty) {
					shortFileName = wfd.cFileName.ToUpper();
				}

				return Path.Combine(parName, shortFileName);

			} finally {
				if (sHandle != Win32API.INVALID_HANDLE_VALUE) {
					Win32API.FindClose(sHandle);
					sHandle = Win32API.INVALID_HANDLE_VALUE;
				}

			}

		}

		/// <summary>
		/// ショート名をフルのパス名に変換
		/// </summary>
		/// <param name="shortName">ショートパス名</param>
		/// <returns>ロングパス名</returns>
		/// <remarks>ネットワークはUNCはロング名へ戻せるが、ネットワークドライブはロングへ戻せない</remarks>
		public static String ToLongPathName(String shortName)
		{
			shortName = shortName.Trim();

			StringBuilder lpBuffer = new StringBuilder(4096);


			if (!File.Exists(shortName) && !Directory.Exists(shortName)) {
				throw new FileNotFoundException("File Not Found", shortName);
			}

			// A return larger than the 4096-character capacity is the size the call needs.
			uint retValue = Win32API.GetLongPathName(shortName, lpBuffer, (uint)lpBuffer.Capacity);

			if (retValue > lpBuffer.Capacity) {
				// 戻された文字列が大きかったので
				// バッファを必要な分だけ拡張して
				// 文字列を取得し直す

				lpBuffer.Capacity = (int)retValue;

				retValue = Win32API.GetShortPathName(shortName, lpBuffer, (uint)lpBuffer.Capacity);
			}

			if (retValue == 0) {
				int dw = Marshal.GetLastWin32Error();
				throw new Win32Exception(dw);
			}

			return lpBuffer.ToString();
		}

		#region 指定したドライブ情報をVolumeInfo構造体で取得する
		/// <summary>
		/// 指定したドライブ情報をVolumeInfo構造体で取得する
		/// </summary>
		/// <param name="rootDir">ボリュームのルートディレクトリを指定する</param>
		/// <returns>指定したドライブ情報</returns>
		public static VolumeInfo GetVolumeInfo(string rootDir)
		{
			VolumeInfo volInfo = new VolumeInfo();

			StringBuilder lpVolumeNameBuffer = new StringBuilder(4096);
			StringBuilder lpFileSystemNameBuffer = new StringBuilder(4096);

			// Serial, maximum component length and flags are written straight into the VolumeInfo
			// fields, and the two names come back through 4096-character buffers; callers here
			// pass DriveInfo.Name, a root such as "C:\".
			if (!Win32API.GetVolumeInformation(rootDir, lpVolumeNameBuffer, (uint)lpVolumeNameBuffer.Capacity,
				ref volInfo.volumeSerial, ref volInfo.maxComponentLength, ref volInfo.fileSystemOption,
				lpFileSystemNameBuffer, (uint)lpFileSystemNameBuffer.Capacity)) {
				int dw = Marshal.GetLastWin32Error();
				throw new Win32Exception(dw);
			}
			volInfo.rootDir = rootDir;
			volInfo.volumeName = lpVolumeNameBuffer.ToString();
			volInfo.fileSystemName = lpFileSystemNameBuffer.ToString();

			return volInfo;
		}
		#endregion

		#region 指定したドライブレター（ドライブ文字）のシリアル値を取得する
		/// <summary>
		/// 指定したドライブレター（ドライブ文字）のシリアル値を取得する
		/// </summary>
		/// <param name="chDrive">ドライブの文字を指定する</param>
		/// <returns>ボリュームシリアル値</returns>
		public static uint GetVolumeSerialFromDriveLetter(char chDrive)
		{
			try {
				// A drive that is not ready throws DriveNotFoundException, and a Win32Exception
				// from the volume query is rewrapped with the original as the inner exception.
				DriveInfo drive = new DriveInfo(chDrive.ToString());
				if (!drive.IsReady) {
					throw new DriveNotFoundException(string.Format("Invalid Drive Letter. ({0})", chDrive));
				}

				VolumeInfo volInfo = GetVolumeInfo(drive.Name);
				if (null == volInfo) {

					throw new DriveNotFoundException(string.Format("Volume Info Get Error. ({0})", chDrive));
				}

				return volInfo.volumeSerial;
			} catch (Win32Exception e) {
				throw new DriveNotFoundException(string.Format("Win32 Error. ({0}:)", chDrive), e);
			}
		}
		#endregion

		#region ボリュームシリアルとドライブレターの対応リストを作成する
		/// <summary>
		/// ボリュームシリアル→ドライブレターの対応リストを作成する
		/// </summary>
		/// <returns>出来上がったMap</returns>
		public static ILetterMap CreateSerialLetterMap()
		{
			ILetterMap sl = new LetterMap();
			// When two drives share a serial, the first one enumerated wins; a Win32Exception from
			// any drive's volume query escapes and aborts the whole map.
			DriveInfo[] disks = DriveInfo.GetDrives();

			foreach (DriveInfo drive in disks) {

				// A:ドライブは実行ファイルの存在するドライブの可能性が高いので除外
				if (drive.Name.Substring(0, 1).ToUpper() == "A") {
					continue;
				}

				if (drive.IsReady) {
					char DriveLetter = drive.Name.ToCharArray()[0];

					if (IsIndirectDrive(DriveLetter)) {
						continue;
					}

					VolumeInfo volInfo = GetVolumeInfo(drive.Name);

					if (!sl.ContainsKey(volInfo.volumeSerial)) {
						((IDictionary<uint, char>)sl).Add(volInfo.volumeSerial, DriveLetter);
					}
				}

			}

			return sl;
		}
		#endregion

		#region ドライブレターとボリュームシリアルの対応リストを作成する
		/// <summary>
		/// ドライブレター→ボリュームシリアルの対応リストを作成する
		/// </summary>
		/// <returns>出来上がったMap</returns>
		public static ILetterSerialMap CreateLetterSerialMap()
		{
			ILetterSerialMap sl = new LetterSerialMap();
			DriveInfo[] disks = DriveInfo.GetDrives();

			foreach (DriveInfo drive in disks) {

				// A:ドライブは実行ファイルの存在するドライブの可能性が高いので除外
				if (drive.Name.Substring(0, 1).ToUpper() == "A") {
					continue;
				}

				if (drive.IsReady) {
					// Keys are uppercase letters, unlike the letters in the serial map above,
					// which are stored as DriveInfo.Name gives them.
					char DriveLetter = drive.Name.ToUpper().ToCharArray()[0];

					if (IsIndirectDrive(DriveLetter)) {
						continue;
					}

					VolumeInfo volInfo = GetVolumeInfo(drive.Name);

					if (!sl.ContainsKey(DriveLetter)) {
						sl.Add(DriveLetter, volInfo.volumeSerial);
					}
				}

			}

			return sl;
		}
		#endregion

		#region 指定したデバイス文字列を取得する
		/// <summary>
		/// 指定したデバイス文字列を取得する
		/// </summary>
		/// <param name="sDeviceName">"C:" など。</param>
		/// <returns>デバイス文字列</returns>
		public static string QueryDosDevice(string sDeviceName)
		{
			StringBuilder sb = new StringBuilder(4096);
			// Fills sb with the device target of a name such as "C:"; a return of zero means
			// failure and throws.
			uint uRet = Win32API.QueryDosDevice(sDeviceName, sb, sb.Capacity);
			if (uRet == 0) {
				int dw = Marshal.GetLastWin32Error();
				throw new Win32Exception(dw);
			}

			return sb.ToString();
		}
		#endregion

		#region ドライブレター付のファイル名から実際の格納場所のファイル名へ正規化する
		/// <summary>
		/// ドライブレター付のファイル名から実際の格納場所のファイル名へ正規化する
		/// </summary>
		/// <param name="path">ドライブレター付のパス</param>
		/// <returns>実際のパス</returns>
		public static string ToRealPath(string path)
		{
			try {
				string strBefore = "";

				// Repeats until a pass changes nothing, so a drive pointing into another indirect
				// drive is followed through each step; a path without ':' passes once and comes
				// back unchanged.
				while (path != strBefore) {
					strBefore = path;

					Int32 pos = path.IndexOf(':');
					if (pos >= 0) {
						try {
							String drivePrefix = path.Substring(0, pos + 1);
							String rest = path.Substring(pos + 1);
							// The text up to the first ':' is the device name. Example: if S: is
							// substituted for C:\work, "S:\a.txt" gets "\??\C:\work", loses the
							// "/??/" prefix and becomes "C:\work\a.txt"; the next pass finds C:'s
							// plain device target and stops. Both "\??\UNC\server\share" and
							// "\Device\LanmanRedirector\;Z:...\server\share" become
							// "\\server\share".
							String qs = QueryDosDevice(drivePrefix).Replace('\\', '/');

							Regex rxUnc = new Regex(@"/\?\?/UNC/", RegexOptions.IgnoreCase);
							Regex rxDrive = new Regex(@"/\?\?/");
							Regex rxRedirector = new Regex(@"/Device/LanmanRedirector/;[^/]+/", RegexOptions.IgnoreCase);

							if (rxUnc.IsMatch(qs)) {
								path = rxUnc.Replace(qs, @"//").Replace('/', '\\') + rest;
							} else if (rxDrive.IsMatch(qs)) {
								path = rxDrive.Replace(qs, "").Replace('/', '\\') + rest;
							} else if (rxRedirector.IsMatch(qs)) {
								path = rxRedirector.Replace(qs, @"//").Replace('/', '\\') + rest;
							}

						} catch (Win32Exception) {
							//たぶん存在しないパス　何もしない
						}
					}
				}

			} catch (Exception) {
				throw;
			}

			return path;
		}
		#endregion

		#region 指定したドライブ文字が間接アクセスしているドライブかどうかを調べる
		/// <summary>
		/// 指定したドライブ文字が間接アクセスしているドライブかどうかを調べる
		/// </summary>
		/// <param name="chDrive">調査するドライブ文字</param>
		/// <returns>間接アクセスしているドライブかどうか</returns>
		/// <remarks>仮想ドライブ、Subst、LANなど</remarks>
		public static bool IsIndirectDrive(char chDrive)
		{
			try {
				string strDrv = chDrive + ":";
				// Queries "X:" and turns backslashes into '/' so the patterns can match; any Win32
				// failure falls through to false.
				String qs = QueryDosDevice(strDrv).Replace('\\', '/');

				Regex rxDrive = new Regex(@"/\?\?/");
				Regex rxRedirector = new Regex(@"/Device/LanmanRedirector/;[^/]+/", RegexOptions.IgnoreCase);

				//Substなどで取得できる文字列は\??\で始まる
				if (rxDrive.IsMatch(qs)) {
					return true;
				}

				//ネットワーク上の格納場所を割り当てたドライブは\Device\LanmanRedirector\;F:~となる
				if (rxRedirector.IsMatch(qs)) {
					return true;
				}

			} catch (Win32Exception) {
				//存在しないパスの指定はここで引っかかる（Zドライブの下など）
				//例外の場合は可・無の判定なので、どうでもいいが、CD-ROMなどキャラクターデバイスがReady以外で例外になるとバグる
			}

			return false;
		}

		/// <summary>
		/// 指定したドライブ文字が間接アクセスしているドライブかどうかを調べる
		/// </summary>
		/// <param name="sDrive">調査するドライブ文字</param>
		/// <returns>間接アクセスしているドライブかどうか</returns>
		public static bool IsIndirectDrive(String sDrive)
		{
			// Uses only the first character, so "D:\" and "D" name the same drive; an empty string
			// throws IndexOutOfRangeException.
			return IsIndirectDrive(sDrive.ToCharArray()[0]);
		}
		#endregion


		/// <summary>
		/// 指定した日時から疑似ボリュームシリアル値を生成する
		/// </summary>
		/// <param name="tm">生成に使う日時</param>
		/// <returns>生成したシリアル値</returns>
		public static uint GenVolumeSerial(DateTime tm)
		{
			UInt32[] tmpml = new uint[4];

			tmpml[0] = (uint)(tm.Month << 8) + (uint)(tm.Day);
			tmpml[1] = (uint)(tm.Second << 8) + (uint)(tm.Millisecond / 10);
			tmpml[2] = (uint)(tm.Hour << 8) + (uint)(tm.Minute);
			tmpml[3] = (uint)(tm.Year);

			// Addition binds tighter than << and |, so the result is ((a+b)<<16) | (c+d). The
			// halves never overlap: the high sum is at most 3103+15203 = 18306, and the low sum is
			// at most 5947+9999 = 15946. Example: month 3, day 15, second 30 and 450 ms give
			// 783+7725 = 8508 in the high half; hour 10 and minute 20 give 2580 plus the year in
			// the low half.
			return (tmpml[0] + tmpml[1]) << 16 | tmpml[2] + tmpml[3];
		}

		/// <summary>
		/// 現在日時から疑似ボリュームシリアル値を生成する
		/// </summary>
		/// <returns>生成したシリアル値</returns>
		public static uint GenVolumeSerial()
		{
			// Uses local time, so the result depends on the machine's clock and time zone.
			return GenVolumeSerial(DateTime.Now);
		}
	}
}
