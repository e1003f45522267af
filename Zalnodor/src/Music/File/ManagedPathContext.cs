/*
 * Maps real file paths on this machine to portable managed path strings and back. A managed path
 * is keyed either by the machine name or by a per-device serial, and the serial form resolves back
 * only for removable or USB-backed FAT, FAT32 and exFAT volumes. Refresh rebuilds a
 * drive-letter-to-serial map and the target drive list under the shared write lock. To do so it
 * enumerates disk interfaces through the Setup API and flags a disk as USB when it or an ancestor
 * reports class USB. Removable and USB-backed volumes then get a generated serial, or the TargetID
 * read from their config.settings file. The path lookups read that state under the read lock, so
 * their results reflect the last Refresh; the single instance comes from Create, and Setup
 * installs an optional product check that Refresh consults.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Runtime.Serialization.Formatters.Soap;
using System.Runtime.Serialization;
using Zalnodor.Music.Types;
using Zalnodor.Utility;

namespace Zalnodor.Music.File
{
	public class ManagedPathContext
	{
		protected bool _bInit = false;
		/// <summary>
		/// Drive letter to serial for each drive that passes Refresh's first three filters,
		/// including non-target drives; GetRealPath2 searches its values to resolve
		/// "&lt;#serial&gt;" paths.
		/// </summary>
		protected IDictionary<char, uint> _letterSerialMap = new Dictionary<char, uint>();
		/// <summary>
		/// Removable or USB-backed FAT, FAT32 or exFAT drives in enumeration order; Refresh fills
		/// it together with _targetDrivesMap so both describe the same drives.
		/// </summary>
		protected IList<DriveInfo> _targetDrives = new List<DriveInfo>();
		/// <summary>
		/// Same drives keyed by letter; a serial found in _letterSerialMap resolves to a path only
		/// when its letter is also here.
		/// </summary>
		protected IDictionary<char, DriveInfo> _targetDrivesMap = new Dictionary<char, DriveInfo>();

		/// <summary>
		/// Private so the only instance is _singleton, handed out by Create.
		/// </summary>
		private ManagedPathContext() { }
		/// <summary>
		/// Optional product check run on each deserialized config.settings target during Refresh;
		/// when null, the target's TargetID is kept.
		/// </summary>
		private static IsRegisterdProductDelegate IsRegisterdProduct = null;

		public delegate bool IsRegisterdProductDelegate(ITargetDevice target);

		/// <summary>
		/// Install the check before calling Refresh; drives already scanned keep their serials
		/// until the next Refresh.
		/// </summary>
		public static void Setup(IsRegisterdProductDelegate delgateMethod)
		{
			IsRegisterdProduct = delgateMethod;
		}

		public static ManagedPathContext Create()
		{
			return _singleton;
		}
		/// <summary>
		/// Static, so all callers share one reader/writer lock: Refresh holds the write side while
		/// the locked lookups hold the read side and never see the maps half rebuilt.
		/// </summary>
		protected static ReadWriteLock _lock = new ReadWriteLock();
		protected static readonly ManagedPathContext _singleton = new ManagedPathContext();
		/// <summary>
		/// No other method here writes the maps, so call this again after drives are attached or
		/// removed.
		/// </summary>
		public void Refresh()
		{
			using (_lock.WriteLock())
			{
				if(!this._bInit)
				{
					// 初回のみ
					this._bInit = true;
				}

				// Disk numbers and USB flags are gathered first because IsRemovable below matches
				// volumes against this list by disk number.
				List<EnumDeviceInfo> enumDeviceList = new List<EnumDeviceInfo>();
				foreach(DeviceKey devKey in EnumDevice())
				{
					bool isUSB = (devKey.className == "USB");		//	USB接続
					if(!isUSB)
					{
						// EnumParent must run inside this loop: it reuses the device information
						// set that EnumDevice destroys when its enumeration ends.
						foreach(DeviceKey devKeyParent in EnumParent(devKey))
						{
							if(devKeyParent.className == "USB")		//	USBの子
							{
								isUSB = true;
								break;
							}
						}
					}
					enumDeviceList.Add(new EnumDeviceInfo(devKey.partitionNumber, devKey.diskNumber, isUSB));
				}
				// Decides whether a drive letter sits on a USB disk by asking the volume for its
				// disk extents and looking up the disk number in enumDeviceList; open or ioctl
				// failures throw Win32Exception.
				FunctionDelegate<bool, char> IsRemovable = delegate(char chDrv)
				{
					IntPtr hDevice = WinAPI.INVALID_HANDLE_VALUE;
					try
					{
						hDevice = WinAPI.CreateFile(string.Format(@"\\.\{0}:", chDrv), 0, 3 /* FILE_SHARE_READ | FILE_SHARE_WRITE */, IntPtr.Zero, 3 /* OPEN_EXISTING */, 0, IntPtr.Zero);		// ボリュームはDELETE_ACCESSではうまく開けなかったので、しかたないのでここでは0でオープン
						if(hDevice == WinAPI.INVALID_HANDLE_VALUE)
							throw new Win32Exception();
						byte[] rData = new byte[4096];
						WinAPI.PUInt32 rValue = new WinAPI.PUInt32();
						if(!WinAPI.DeviceIoControl(hDevice, 0x00560000 /* IOCTL_VOLUME_GET_VOLUME_DISK_EXTENTS */, null, 0, rData, (uint)rData.Length, rValue, IntPtr.Zero))
							throw new Win32Exception();

						// Trim the buffer to the bytes actually returned before parsing.
						Array.Resize(ref rData, (int)rValue.value);
						using(BinaryReader br = new BinaryReader(new MemoryStream(rData)))
						{
							// The reply starts with the extent count and four padding bytes, then
							// each extent begins with its disk number; a volume spread over two or
							// more disks is not treated as USB.
							int nDiskCount = br.ReadInt32();
							br.ReadInt32();
							if(nDiskCount == 1)
							{
								uint DiskNumber = br.ReadUInt32();
								// For example, a volume whose single extent is on disk 2 returns
								// true only when an enumerated disk 2 was flagged USB.
								foreach(EnumDeviceInfo ed in enumDeviceList)
								{
									if(ed.DiskNumber == DiskNumber && ed.IsUSB)
										return true;
								}
							}
						}
					}
					finally
					{
						if(hDevice != WinAPI.INVALID_HANDLE_VALUE)
							WinAPI.CloseHandle(hDevice);
					}
					return false;
				};

				// Clearing happens only after device enumeration succeeded, so an exception from
				// EnumDevice leaves the previous maps in place.
				this._letterSerialMap.Clear();
				this._targetDrives.Clear();
				this._targetDrivesMap.Clear();

				// Base time for generated serials; it moves forward 10 ms after each use so
				// serials generated in one pass come from distinct times.
				DateTime now = DateTime.Now;

				foreach(DriveInfo d in DriveInfo.GetDrives())
				{
					// The root name's first character is the letter, e.g. 'E' from "E:\".
					char l = d.RootDirectory.Name[0];
					// Drive A, drives that are not ready and drives FileUtil.IsIndirectDrive flags
					// get no serial and cannot become targets.
					if(l == 'A')	// 無視
						continue;
					if(!d.IsReady)
						continue;
					if(FileUtil.IsIndirectDrive(l))
						continue;

					{	// シリアルはひとまず実際のボリュームシリアルで・・・（機器固有の番号にするときに書き換える）
						// Every accepted drive starts with its real volume serial; removable ones
						// have it replaced below.
						VolumeInfo vi = FileUtil.GetVolumeInfo(d.RootDirectory.Name);
						this._letterSerialMap[l] = vi.volumeSerial;
					}


					{
						// ひとまず対象ボリュームをすべて登録
						bool bIsRemovable = false;
						try
						{
							// リムーバブル以外のドライブはUSB接続かどうかを判定する
							if(d.DriveType != DriveType.Removable) 
							{
								// Drives already reported as Removable skip the probe; only other
								// drive types need the disk-extent check.
								bIsRemovable = IsRemovable(l);
							}
						}
						catch(Win32Exception)
						{
							// The drive is skipped for targeting, but the volume serial stored
							// above stays in _letterSerialMap.
							continue;
						}

						// Removable or USB-backed drives get a fresh generated serial, replaced by
						// the device's own TargetID when its config.settings file can be read.
						if(d.DriveType == DriveType.Removable || bIsRemovable)
						{
							// 機器ごとのシリアルを再生成
							this._letterSerialMap[l] = FileUtil.GenVolumeSerial(now);
							now = now.AddMilliseconds(10);

							// The settings file sits at zalnodor.dap\config.settings under the
							// drive root.
							string strTargetFile = Path.Combine(d.RootDirectory.FullName, @"zalnodor.dap\config.settings");
							try
							{
								if(System.IO.File.Exists(strTargetFile))
								{
									IFormatter formatter = new ConfigSettingsFormatter();
									using(Stream stream = System.IO.File.OpenRead(strTargetFile))
									{
										ITargetDevice t = formatter.Deserialize(stream) as ITargetDevice;

										// The serial then follows what the device stores rather
										// than the volume serial.
										this._letterSerialMap[l] = t.TargetID;
										// When a product check is installed and rejects the
										// target, a generated serial replaces the TargetID.
										if(IsRegisterdProduct!=null && !IsRegisterdProduct(t))
										{
											// 対象端末ではない場合はシリアルを再生成
											this._letterSerialMap[l] = FileUtil.GenVolumeSerial(now);
											now = now.AddMilliseconds(10);
										}
									}
								}
							}
							catch(Exception ex)
							{
								// Any failure reading or deserializing the file is logged, and the
								// drive keeps whichever serial it held at that point.
								ExceptionLog.Write(ex, "ManagedPathContext.Refresh() file={0}", strTargetFile);
							}
						}


						if(d.DriveType == DriveType.Removable || bIsRemovable)
						{
							// Only FAT, FAT32 and exFAT volumes become targets; the FAT names
							// compare case-sensitively, exFAT ignores case.
							if(d.DriveFormat == "FAT" || d.DriveFormat == "FAT32" || string.Equals(d.DriveFormat, "exFAT", StringComparison.InvariantCultureIgnoreCase))
							{
								this._targetDrives.Add(d);
								this._targetDrivesMap.Add(l, d);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// 実ファイル名から管理ファイル名へ変換(パス情報のない個人情報は変換しない）
		/// realPath :c:\xxx...," は 省略可能
		/// </summary>
		public IManagedFilePath GetManagedPath(string realPath)
		{
			// Lock
			IManagedFilePath result;
			using(_lock.ReadLock())
			{
				// A bare letter or "X:" becomes the drive root, so "E" and "E:" both become "E:\".
				if(realPath.Length == 1)
					realPath = realPath + ":\\";
				if(realPath.EndsWith(":"))
					realPath = realPath + "\\";
				// Serial 0 selects the machine-name form, so this method never produces
				// "<#serial>" paths.
				result = _getManagedPathCore(realPath, 0);
			}
			// Unlock
			return result;
		}
		/*
		 * 対象端末のファイルであることを期待して実行されるメソッド
		 * 渡されたファイルが期待した対象端末のファイルでない場合はExceptionを送出する。
		 */
		public IManagedFilePath GetManagedPathForRemovableTarget(string realPath)
		{
			// Lock
			using(_lock.ReadLock())
			{
				if(realPath.Length == 1)
					realPath = realPath + ":\\";
				if(realPath.EndsWith(":"))
					realPath = realPath + "\\";

				// Only the first character is used, upper-cased so a lower-case path letter
				// matches the letters Refresh stored from GetDrives.
				char cl = char.ToUpper(new DriveInfo(realPath).Name[0]);

				// チェック1.ドライブレターがLetterSerialMapに含まれていなければDriveNotFoundExceptionを送出
				if(!this._letterSerialMap.ContainsKey(cl))
					throw new DriveNotFoundException();

				// チェック2.ファイルorフォルダが存在しなければFileNotFoundExceptionを送出
				if(!System.IO.File.Exists(realPath) && !System.IO.Directory.Exists(realPath))
					throw new System.IO.FileNotFoundException();

				// A stored serial of 0 is replaced by a generated one for this result only; it is
				// not written back to _letterSerialMap.
				uint nSn = this._letterSerialMap[cl];
				// シリアルが0の場合は生成し直す
				if (nSn == 0)
					nSn = FileUtil.GenVolumeSerial();

				// The checks need the letter only in _letterSerialMap, so a fixed drive also
				// yields a serial-form path, though GetRealPath2 resolves serial paths back only
				// for target drives.
				IManagedFilePath result = _getManagedPathCore(realPath, nSn);

				return result;
			}
			// Unlock
		}
		/// <summary>
		/// 実ファイル名から管理ファイル名へ変換(パス情報のない個人情報は変換しない)
		/// </summary>
		protected IManagedFilePath _getManagedPathCore(string realPath, uint nSerial)
		{
			ManagedFilePath result = new ManagedFilePath();

			if(realPath == null) realPath = ""; else realPath = realPath.Trim();
			if(realPath == "") new FileNotFoundException("実ファイル名がnullか空文字です。");
			// GetFullPath makes relative input absolute against the current directory before the
			// existence test.
			realPath = Path.GetFullPath(realPath);
			// 1 is a file and 2 a folder; folders get a trailing "/" further down.
			int nTarget = (System.IO.File.Exists(realPath) ? 1 : (Directory.Exists(realPath) ? 2 : 0));
			if(nTarget == 0) throw new FileNotFoundException("実ファイル名はフォルダでもファイルでもありません。");

			// By default the drive part ends at the first colon, index 1 in "E:\..."; a path with
			// no colon, such as a UNC share, is kept as it is.
			int pos = realPath.IndexOf(':');
			int posDrive = 1;
			// A target drive's root can be a folder whose name ends in the colon (".../E:"); its colon ends the drive part.
			foreach(DriveInfo td in this._targetDrives)
			{
				// For target root "E:\" the trimmed root is "E:" and pos stays 1; the character
				// after the root must be a separator or the end, so a root never matches as a
				// prefix of a longer folder name.
				string root = td.RootDirectory.FullName.TrimEnd('\\', '/');
				if(realPath.StartsWith(root, StringComparison.OrdinalIgnoreCase) && (realPath.Length == root.Length || realPath[root.Length] == '\\' || realPath[root.Length] == '/'))
					pos = posDrive = root.Length - 1;
			}
			string strResult = "";

			if(pos >= 0)
			{
				// If the first colon is not where the drive part ends, strResult stays empty.
				if(pos == posDrive)			// ドライブだけ
				{
					string strDriveName = realPath.Substring(0, pos + 1);
					DriveInfo di = new DriveInfo(strDriveName);		// 情報を採れるかー
					if(nSerial != 0)		// 明示的に指定された場合のみ ボリュームシリアル版
					{
						string rp = FileUtil.ToRealPath(realPath);
						char chRoot = rp.ToCharArray()[0];
						// Example: serial 0x0000BEEF and "E:\Music\a.mp3" give
						// "<#0000beef>\Music\a.mp3", which becomes "<#0000beef>/Music/a.mp3" after
						// the slash replacement below.
						string strVolumeSerial = string.Format("<#{0:x8}>", nSerial);
						strResult = strVolumeSerial + realPath.Substring(pos + 1);
					}
					else					// 指定がなければ MachineName版
					{
						// The escaped format yields "<\\name>" plus the full path; with machine
						// name "pc1" and folder "E:\Music" the result becomes "<//pc1>E:/Music/"
						// after the steps below.
						strResult = string.Format("<\\\\{0}>{1}", System.Environment.MachineName.ToLower(), realPath);
					}
				}
			}
			else
			{
				strResult = realPath;
			}

			// ついでにパス記述スタイルも無意味に統一しようなー
			strResult = strResult.Replace('\\', '/');
			// Folders end in "/"; a drive root such as "<#0000beef>/" already does and is left
			// alone.
			if(nTarget == 2 && strResult.Substring(strResult.Length - 1, 1) != "/")
			{
				strResult = strResult + "/";
			}
			result.ManagedPath = strResult;
			return result;
		}
		/// <summary>
		/// 実ファイル名のパスを返す
		/// 存在しないパスの場合は string.Empty を返す。
		/// </summary>
		public string GetRealPath(IManagedFilePath managed_path)
		{
			// Lock
			using(_lock.ReadLock())
			{
				string r = GetRealPath2(managed_path);
				// The existence check turns a path whose machine or device is not currently known,
				// or whose target was removed, into "".
				return (r != "" && (System.IO.File.Exists(r) || Directory.Exists(r))) ? r : "";
			}
			// Unlock

		}
		/// <summary>
		/// 実ファイル名のパスを返す
		/// </summary>
		public string GetRealPath2(IManagedFilePath managed_path)
		{
			// Lock
			using(_lock.ReadLock())
			{
				string p = managed_path.ManagedPath;
				if(p == null || p == "")
				{
					return "";
				}

				string s = "";
				// Group 1 is the form marker, group 2 the machine name or hex serial, group 3 the
				// rest of the path; strings without the <...> prefix pass through except for the
				// slash handling at the end.
				Regex r = new Regex(@"^<(//|#)([^>]+)>(.*)$");
				Match m = r.Match(p);
				if(!m.Success)
				{
					s = p;
				}
				else
				{
					if(m.Groups[1].Value == "//")
					{
						// Machine names compare case-insensitively; a path recorded on another
						// machine resolves to "".
						if(m.Groups[2].Value.ToLower() == System.Environment.MachineName.ToLower())						// 同じPC
						{
							s = m.Groups[3].Value;
						}
					}
					else if(m.Groups[1].Value == "#")
					{
						// Parsed as hex to match the {0:x8} output; non-hex text makes uint.Parse
						// throw.
						uint nSerial = uint.Parse(m.Groups[2].Value, System.Globalization.NumberStyles.HexNumber);

						// The first letter with this serial that is also a target drive wins:
						// "<#0000beef>/Music/a.mp3" on target E: gives "E:" + "/Music/a.mp3", and
						// no match leaves "".
						foreach(KeyValuePair<char, uint> kd in this._letterSerialMap)
						{
							if(nSerial == kd.Value)
							{
								if(this._targetDrivesMap.ContainsKey(kd.Key))
								{
									s = this._targetDrivesMap[kd.Key].RootDirectory.FullName.TrimEnd('\\', '/') + m.Groups[3].Value;
									break;
								}
							}
						}
					}
				}
				// Drop a folder's trailing "/" except right after a drive colon, so "E:/Music/"
				// becomes "E:\Music" while "E:/" becomes "E:\".
				if(s.EndsWith(":/") == false && s.EndsWith("/"))
				{
					s = s.Substring(0, s.Length - 1);
				}
				s = s.Replace('/', '\\');
				return s;
			}
		}
		/// <summary>
		/// 書き込みOKなリムーバブルドライブのリストを返す
		/// </summary>
		public IList<DriveInfo> GetTargetDrives()
		{
			using(_lock.ReadLock())
			{
				// Returns a copy of the list so callers can keep it after the lock is released.
				return new List<DriveInfo>(_targetDrives);
			}
		}
		/// <summary>
		/// 対象端末が検索されているか確認する
		/// </summary>
		public bool CanUseForTarget(char chDriveLetter)
		{
			using(_lock.ReadLock())
			{
				// Char keys compare exactly, so the letter's case must match the one Refresh
				// stored.
				return this._targetDrivesMap.ContainsKey(chDriveLetter);
			}

		}
		public IDictionary<char, uint> GetLetterSerialMap()
		{
			// Returns a copy, so changes made by the caller do not reach this context.
			return new Dictionary<char, uint>(_letterSerialMap);
		}
		#region デバイス熱取りライブラリ

		/// <summary>
		/// Describes one device visited during enumeration; hEnum and the two info records belong
		/// to EnumDevice's information set and are usable only while that enumeration is still
		/// running.
		/// </summary>
		public struct DeviceKey
		{
			internal DeviceKey(IntPtr hEnum, WinAPI.PSP_DEVICE_INTERFACE_DATA interfaceData, WinAPI.PSP_DEVINFO_DATA devInfo, string devID, string className, int partitionNumber, int diskNumber)
			{
				this.hEnum = hEnum;
				this.interfaceData = interfaceData;
				this.devInfo = devInfo;
				this.devID = devID;
				this.className = className;
				this.diskNumber = diskNumber;
				this.partitionNumber = partitionNumber;
			}
			internal IntPtr hEnum;
			internal WinAPI.PSP_DEVICE_INTERFACE_DATA interfaceData;
			internal WinAPI.PSP_DEVINFO_DATA devInfo;
			internal string devID;
			internal string className;
			internal int diskNumber;
			internal int partitionNumber;
		}
		/// <summary>
		/// The per-disk facts Refresh keeps after enumeration ends, when DeviceKey handles are no
		/// longer valid.
		/// </summary>
		public struct EnumDeviceInfo
		{
			internal EnumDeviceInfo(int partitionNumber, int diskNumber, bool isUsb)
			{
				PartitionNumber = partitionNumber;
				DiskNumber = diskNumber;
				IsUSB = isUsb;
			}

			internal int PartitionNumber;
			internal int DiskNumber;
			internal bool IsUSB;
		}

		//==============================================================================
		//	API構造体定義
		//==============================================================================
		public static class WinAPI
		{
			//==============================================================================
			//	DLL Import API
			//==============================================================================
			#region DLLImport
			const string KERNEL = "Kernel32.dll";
			const string SETUPAPI = "setupapi.dll";

			#region kernel32.dll
			[DllImport(KERNEL, CharSet = CharSet.Unicode, SetLastError = true)]
			internal static extern IntPtr CreateFile(
				string lpFileName,						// ファイル名
				uint dwDesiredAccess,					// アクセスの種類
				uint dwShareMode,						// 共有の種類
				IntPtr lpSecurityAttributes,			// セキュリティ属性
				uint dwCreationDisposition,				// 作成方法
				uint dwFlagsAndAttributes,				// 属性
				IntPtr hTemplateFile					// テンプレートファイルのハンドル
				);

			/// <summary>
			/// Two overloads: the byte[] form serves Refresh's extent query, the IntPtr form
			/// GetDiskNumberByDevicePath with its unmanaged buffer.
			/// </summary>
			[DllImport(KERNEL, SetLastError = true)]
			internal static extern bool DeviceIoControl(
				IntPtr hDevice,							// ドライブのハンドル
				uint dwIoControlCode,					// 制御コード
				byte[] lpInBuffer,						// 入力データバッファ
				uint nInBufferSize,						// 入力データバッファのバイト数
				byte[] lpOutBuffer,						// 出力データバッファ
				uint nOutBufferSize,					// 出力データバッファのバイト数
				PUInt32 lpBytesReturned,				// バイト数
				IntPtr lpOverlapped						// OVERLAPPEDへのポインタ
				);

			[DllImport(KERNEL, SetLastError = true)]
			internal static extern bool DeviceIoControl(
				IntPtr hDevice,							// ドライブのハンドル
				uint dwIoControlCode,					// 制御コード
				IntPtr lpInBuffer,						// 入力データバッファ
				uint nInBufferSize,						// 入力データバッファのバイト数
				IntPtr lpOutBuffer,						// 出力データバッファ
				uint nOutBufferSize,					// 出力データバッファのバイト数
				PUInt32 lpBytesReturned,				// バイト数
				IntPtr lpOverlapped						// OVERLAPPEDへのポインタ
				);

			[DllImport(KERNEL, SetLastError = true)]
			internal static extern bool CloseHandle(
				IntPtr hObject							// オブジェクトのハンドル
				);

			#endregion

			#region setupapi.dll
			[DllImport(SETUPAPI, CharSet = CharSet.Unicode, SetLastError = true)]
			internal static extern IntPtr SetupDiGetClassDevs(
				ref Guid classGuid,
				string enumerator,
				IntPtr hwndParent,
				int flags
				);
			[DllImport(SETUPAPI, SetLastError = true)]
			internal static extern bool SetupDiEnumDeviceInterfaces(
				IntPtr deviceInfoSet,
				PSP_DEVINFO_DATA deviceInfoData,
				ref Guid interfaceClassGuid,
				uint memberIndex,
				PSP_DEVICE_INTERFACE_DATA deviceInterfaceData
				);
			/// <summary>
			/// The byte[] overload is called with null to ask only for the required size; the
			/// IntPtr overload receives the real detail buffer.
			/// </summary>
			[DllImport(SETUPAPI, CharSet = CharSet.Unicode, SetLastError = true)]
			internal static extern bool SetupDiGetDeviceInterfaceDetail(
				IntPtr deviceInfoSet,
				PSP_DEVICE_INTERFACE_DATA deviceInterfaceData,
				byte[] deviceInterfaceDetailData,
				int deviceInterfaceDetailDataSize,
				PUInt32 requiredSize,
				PSP_DEVINFO_DATA deviceInfoData
				);
			[DllImport(SETUPAPI, CharSet = CharSet.Unicode, SetLastError = true)]
			internal static extern bool SetupDiGetDeviceInterfaceDetail(
				IntPtr deviceInfoSet,
				PSP_DEVICE_INTERFACE_DATA deviceInterfaceData,
				IntPtr deviceInterfaceDetailData,
				int deviceInterfaceDetailDataSize,
				PUInt32 requiredSize,
				PSP_DEVINFO_DATA deviceInfoData
				);
			[DllImport(SETUPAPI, SetLastError = true)]
			internal static extern bool SetupDiDestroyDeviceInfoList(
				IntPtr deviceInfoSet
				);
			[DllImport(SETUPAPI, CharSet = CharSet.Unicode, SetLastError = true)]
			internal static extern bool SetupDiGetDeviceRegistryProperty(
				IntPtr deviceInfoSet,
				PSP_DEVINFO_DATA deviceInfoData,
				uint property,
				PUInt32 propertyRegDataType,
				StringBuilder propertyBuffer,
				uint propertyBufferSize,
				PUInt32 requiredSize
				);
			/// <summary>
			/// Returns 0 on success and writes the parent instance into pdnDevInst; EnumParent
			/// loops until it fails at the top of the tree.
			/// </summary>
			[DllImport(SETUPAPI)]
			internal static extern uint CM_Get_Parent(
				PUInt32 pdnDevInst,
				uint dnDevInst,
				uint ulFlags
				);
			[DllImport(SETUPAPI, CharSet = CharSet.Unicode, SetLastError = true)]
			internal static extern uint CM_Get_Device_ID(
				uint dnDevInst,
				StringBuilder buffer,
				uint bufferLen,
				uint ulFlags
				);
			[DllImport(SETUPAPI, CharSet = CharSet.Unicode, SetLastError = true)]
			internal static extern bool SetupDiOpenDeviceInfo(
				IntPtr deviceInfoSet,
				string deviceInstanceId,
				IntPtr hwndParent,
				uint openFlags,
				PSP_DEVINFO_DATA deviceInfoData
				);
			#endregion

			#endregion

			#region API define
			//==============================================================================
			//	API定義
			//==============================================================================
			public static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

			/// <summary>
			/// A class with sequential layout is passed to native code as a pointer to its field,
			/// which lets these calls hand back a count or size through value.
			/// </summary>
			[StructLayout(LayoutKind.Sequential)]
			public class PUInt32
			{
				public PUInt32()
				{
					this.value = 0;
				}
				public PUInt32(uint value)
				{
					this.value = value;
				}
				public UInt32 value = 0;
			}
			[StructLayout(LayoutKind.Sequential)]
			public class PSP_DEVINFO_DATA
			{
				/// <summary>
				/// cbSize is set from the marshaled size of the class itself, which the Setup API
				/// checks on the records passed to it.
				/// </summary>
				internal uint cbSize = (uint)Marshal.SizeOf(typeof(PSP_DEVINFO_DATA));
				internal Guid classGuid = Guid.Empty;
				internal uint devInst = 0;
				internal IntPtr reserved = IntPtr.Zero;
			}
			[StructLayout(LayoutKind.Sequential)]
			internal class PSP_DEVICE_INTERFACE_DATA
			{
				internal uint cbSize = (uint)Marshal.SizeOf(typeof(PSP_DEVICE_INTERFACE_DATA));
				internal Guid interfaceClassGuid = Guid.Empty;
				internal uint flags = 0;
				internal IntPtr reserved = IntPtr.Zero;
			}

			/// <summary>
			/// Only the fixed header of the variable-length native record, cbSize followed by the
			/// first path character; Pack = 2 keeps its marshaled size at 6 bytes.
			/// </summary>
			[StructLayout(LayoutKind.Sequential, Pack = 2)]
			internal struct SP_DEVICE_INTERFACE_DETAIL_DATA
			{
				internal int cbSize;
				internal short devicePath;
			}

			/// <summary>
			/// Matches the three 32-bit fields returned by IOCTL_STORAGE_GET_DEVICE_NUMBER, 12
			/// bytes in all.
			/// </summary>
			internal struct STORAGE_DEVICE_NUMBER
			{
				public int DeviceType;
				public int DeviceNumber;
				public int PartitionNumber;
			}

			#endregion
		}
		#endregion
		/// <summary>
		/// Lazily yields a DeviceKey for each present disk interface whose device ID and disk
		/// number can be read; the information set is destroyed in finally when the caller finishes
		/// or abandons the loop.
		/// </summary>
		public static IEnumerable<DeviceKey> EnumDevice()
		{
			IntPtr hEnum = WinAPI.INVALID_HANDLE_VALUE;
			try
			{
				Guid classGuid = new Guid("53f56307-b6bf-11d0-94f2-00a0c91efb8b");	// ディスクデバイスのインターフェースを列挙する

				// 指定したデバイスクラスに属するデバイスの情報セットを返す命令を発行する
				hEnum = WinAPI.SetupDiGetClassDevs(
					ref classGuid,
					null,
					IntPtr.Zero,
					0x12 /* DIGCF_PRESENT | DIGCF_DEVICEINTERFACE */);

				// 失敗したら
				if((hEnum) == WinAPI.INVALID_HANDLE_VALUE)
				{
					// 例外を投げる
					throw new Win32Exception();
				}

				// 取得したデバイスの情報セット全体に問い合わせを繰り返すため
				uint index = 0;

				while(true) //>>>>>
				{
					// デバイスに関連づけられたインターフェースの情報を取得できるか確認する
					WinAPI.PSP_DEVICE_INTERFACE_DATA interfaceData = new WinAPI.PSP_DEVICE_INTERFACE_DATA();
					// A failure other than ERROR_NO_MORE_ITEMS only skips this index, because the
					// index++ at the bottom still runs.
					if(!WinAPI.SetupDiEnumDeviceInterfaces(
						hEnum,
						null,
						ref classGuid,
						index,
						interfaceData))
					{
						// エラー情報を取得する
						int lastError = Marshal.GetLastWin32Error();

						// 列挙が終わった（ERROR_NO_MORE_ITEMS）
						if(lastError == 259)
						{
							// ループを抜ける
							break;
						}
					}
					else
					{
						// 取得したいデバイスのフルパスが書かれたプロパティを取得する
						WinAPI.PSP_DEVINFO_DATA devInfo = new WinAPI.PSP_DEVINFO_DATA();
						WinAPI.PUInt32 requiredSize = new WinAPI.PUInt32(0);
						// Called with no buffer so it fills devInfo; ERROR_INSUFFICIENT_BUFFER is
						// the expected outcome, and any other error skips the device.
						if(!WinAPI.SetupDiGetDeviceInterfaceDetail(
							hEnum,
							interfaceData,
							null,
							0,
							requiredSize,
							devInfo))
						{
							int lastError = Marshal.GetLastWin32Error();
							if(lastError != 122 /* ERROR_INSUFFICIENT_BUFFER */)
							{
								// このデバイスは読み飛ばす
								index++;
								// Advances here too, since continue bypasses the index++ at the
								// bottom.
								continue;
							}
						}

						// 取得したデバイスのデバイスIDを取得する
						StringBuilder bufID = new StringBuilder(4096);
						// 0 means success; devices whose ID can't be read are not yielded.
						uint ret = WinAPI.CM_Get_Device_ID(devInfo.devInst, bufID, (uint)bufID.Capacity, 0);
						if(ret == 0)
						{
							int diskNumber = 0;
							int partitionNumber = 0;
							// GetDiskNumberByDevicePath throws Win32Exception when the device
							// can't be opened or queried, and that exception leaves this iterator
							// and Refresh.
							if(GetDiskNumber(hEnum, interfaceData, devInfo, out partitionNumber, out diskNumber))
							{
								string className = GetClassName(hEnum, devInfo);

								yield return new DeviceKey(hEnum, interfaceData, devInfo, bufID.ToString(), className, partitionNumber, diskNumber);
							}
						}
					}
					index++;
				} //<<<<<
			}
			finally
			{
				// エラーの内容に関係なく情報セットを開放する
				if(hEnum != WinAPI.INVALID_HANDLE_VALUE)
					WinAPI.SetupDiDestroyDeviceInfoList(hEnum);
			}
		}
		/// <summary>
		/// デバイスパスを取得する
		/// </summary>
		/// <param name="hEnum">ハンドル</param>
		/// <param name="interfaceData">インターフェースデータ</param>
		/// <param name="devInfo">デバイスインフォ</param>
		/// <returns>デバイスパス（取得できなければ空文字）</returns>
		/// <remarks>
		/// http://msdn.microsoft.com/ja-jp/library/bb968801.aspx
		/// </remarks>
		private static string GetDevicePath(IntPtr hEnum, WinAPI.PSP_DEVICE_INTERFACE_DATA interfaceData, WinAPI.PSP_DEVINFO_DATA devInfo)
		{
			// アンマネージドメモリー(構造体)を持つためのポインタ
			IntPtr detailData = IntPtr.Zero;
			string devicePath = string.Empty;
			// The buffer allocated at the size the first call reports is freed in finally on every
			// exit, including the early return.
			try
			{
				// Receives the needed size from the first call, which passes no buffer.
				WinAPI.PUInt32 bufferSizePtr = new WinAPI.PUInt32(0);

				// デバイスの情報を取得する
				// インターフェースパス取得のための前準備（必要なバイト数を取得するため）
				if(!WinAPI.SetupDiGetDeviceInterfaceDetail(
					hEnum,
					interfaceData,
					null,
					0,
					bufferSizePtr,
					devInfo))
				{
					int lastError = Marshal.GetLastWin32Error();
					if(lastError != 122 /* ERROR_INSUFFICIENT_BUFFER */)
					{
						return devicePath;
					}
				}
				// アンマネージドメモリーを(ポインタで持つ)を確保
				detailData = Marshal.AllocHGlobal((int)bufferSizePtr.value);
				// 以下構造体
				WinAPI.SP_DEVICE_INTERFACE_DETAIL_DATA detail = new WinAPI.SP_DEVICE_INTERFACE_DETAIL_DATA();
				// The header's cbSize is set to the 6-byte header size rather than the buffer
				// size, and after the second call the path is read from just past the 4-byte
				// cbSize field.
				WinAPI.PUInt32 requiredSize = new WinAPI.PUInt32(0);
				// 構造体 SP_DEVICE_INTERFACE_DETAIL_DATA のサイズをcbSizeに設定する
				detail.cbSize = Marshal.SizeOf(typeof(WinAPI.SP_DEVICE_INTERFACE_DETAIL_DATA));
				// マネージドからアンマネージドへデータを書き出す
				Marshal.StructureToPtr(detail, detailData, false);

				// 指定した機器のインターフェースのインターフェースパスをinterfaceDetailに格納する
				if(WinAPI.SetupDiGetDeviceInterfaceDetail(
					hEnum,
					interfaceData,
					detailData,
					(int)bufferSizePtr.value,
					requiredSize,
					devInfo))
				{
					// ポインタを移す
					IntPtr ptr = new IntPtr((int)detailData + Marshal.SizeOf(typeof(int)));
					// アンマネージドの先頭ポインタを指定して、マネージドにデータを移し変える
					// 文字列取得
					devicePath = Marshal.PtrToStringAuto(ptr);
				}
			}
			finally
			{
				// アンマネージドメモリーが開放されていなければ
				if(detailData != IntPtr.Zero)
				{
					// 要らないので解放
					Marshal.FreeHGlobal(detailData);
					detailData = IntPtr.Zero;
				}
			}
			return devicePath;
		}
		private static bool GetDiskNumberByDevicePath(string devicePath, out int partitionNumber, out int diskNumber)
		{
			// Every failure throws Win32Exception, so a normal return is true; the handle and
			// buffer are released in finally either way.
			bool success = false;
			diskNumber = 0;
			partitionNumber = 0;
			IntPtr hDevice = WinAPI.INVALID_HANDLE_VALUE;
			IntPtr outBuffer = IntPtr.Zero;
			try
			{
				// 指定したパスのデバイスを開く
				hDevice = WinAPI.CreateFile(
					devicePath,
					0,
					3 /* FILE_SHARE_READ | FILE_SHARE_WRITE */,
					IntPtr.Zero,
					3 /* OPEN_EXISTING */,
					0,
					IntPtr.Zero);

				// ハンドルが無効だったら
				if(hDevice == WinAPI.INVALID_HANDLE_VALUE)
					throw new Win32Exception();

				WinAPI.STORAGE_DEVICE_NUMBER number;

				number = default(WinAPI.STORAGE_DEVICE_NUMBER);

				// size is that of STORAGE_DEVICE_NUMBER, 12 bytes.
				int size = Marshal.SizeOf(number);
				outBuffer = Marshal.AllocHGlobal(size);
				WinAPI.PUInt32 returned = new WinAPI.PUInt32();
				// デバイス番号を取得する
				if(!WinAPI.DeviceIoControl(
					hDevice,
					0x002D1080 /* IOCTL_STORAGE_GET_DEVICE_NUMBER */,
					IntPtr.Zero,
					0,
					outBuffer,
					(uint)size,
					returned,
					IntPtr.Zero))
					throw new Win32Exception();
				// アンマネージドの先頭ポインタを指定して、マネージドにデータを移し替える
				number = (WinAPI.STORAGE_DEVICE_NUMBER)Marshal.PtrToStructure(outBuffer, typeof(WinAPI.STORAGE_DEVICE_NUMBER));
				partitionNumber = number.PartitionNumber;
				// DeviceNumber is the disk number Refresh later compares with a volume's extent
				// disk number.
				diskNumber = number.DeviceNumber;
				success = true;
			}
			finally
			{
				// ハンドルが不正でなかったら
				if(hDevice != WinAPI.INVALID_HANDLE_VALUE)
					// デバイスを閉じる
					WinAPI.CloseHandle(hDevice);
				// アンマネージでポインタが確保されていたら
				if(outBuffer != IntPtr.Zero)
				{
					// 要らないので解放する
					Marshal.FreeHGlobal(outBuffer);
					outBuffer = IntPtr.Zero;
				}
			}
			return success;
		}
		/// <summary>
		/// ディスク番号を取得する
		/// </summary>
		/// <param name="hEnum">ハンドル</param>
		/// <param name="interfaceData">インターフェースデータ</param>
		/// <param name="devInfo">デバイスインフォ</param>
		/// <param name="partitionNumber">パーティション番号</param>
		/// <param name="diskNumber">ディスク番号</param>
		/// <returns>成功：true、失敗：false</returns>
		private static bool GetDiskNumber(IntPtr hEnum, WinAPI.PSP_DEVICE_INTERFACE_DATA interfaceData, WinAPI.PSP_DEVINFO_DATA devInfo, out int partitionNumber, out int diskNumber)
		{
			// An empty device path gives false with both numbers left at 0.
			partitionNumber = 0;
			diskNumber = 0;
			string devicePath = GetDevicePath(hEnum, interfaceData, devInfo);
			if(string.IsNullOrEmpty(devicePath))
			{
				return false;
			}
			if(!GetDiskNumberByDevicePath(devicePath, out partitionNumber, out diskNumber))
			{
				return false;
			}
			return true;
		}
		#region 親デバイスを列挙する
		/// <summary>
		/// 親デバイスを列挙する
		/// </summary>
		/// <param name="deviceKey">列挙の起点となるデバイス</param>
		public static IEnumerable<DeviceKey> EnumParent(DeviceKey deviceKey)
		{
			// Walks up the device tree from deviceKey, yielding each ancestor that can be opened
			// in deviceKey's information set; the walk stops at the first failure or at the root.
			try
			{
				// デバイスIDの取得のため
				uint ret = 0;
				WinAPI.PUInt32 pDevInstParent = new WinAPI.PUInt32(0);
				uint devInst = deviceKey.devInfo.devInst;
				// 親が存在する限り
				while((ret = WinAPI.CM_Get_Parent(
							pDevInstParent,
							devInst,
							0)) == 0)
				{
					// 親をたどる
					devInst = pDevInstParent.value;
					// 取得したデバイスのデバイスIDを取得する
					StringBuilder bufID = new StringBuilder(4096);
					uint hr = WinAPI.CM_Get_Device_ID(
						devInst,
						bufID,
						(uint)bufID.Capacity,
						0);
					// 失敗したら
					if(hr != 0)
						break;	// ループを抜ける
					// デバイス情報セットに対象となるデバイス情報要素を追加する
					WinAPI.PSP_DEVINFO_DATA devInfo = new WinAPI.PSP_DEVINFO_DATA();
					int diskNumber = 0;
					int partitionNumber = 0;
					// Opening the parent adds it to the shared information set so GetClassName can
					// read its class; every yielded key carries the disk and partition numbers of
					// the starting device.
					if(!WinAPI.SetupDiOpenDeviceInfo(
						deviceKey.hEnum,
						bufID.ToString(),
						IntPtr.Zero,
						0,
						devInfo)
						|| !GetDiskNumber(
						deviceKey.hEnum,
						deviceKey.interfaceData,
						deviceKey.devInfo,
						out partitionNumber,
						out diskNumber))
						break;	// ループを抜ける

					// Refresh reads this class only to see whether an ancestor is "USB".
					string className = GetClassName(deviceKey.hEnum, devInfo);

					yield return new DeviceKey(deviceKey.hEnum, deviceKey.interfaceData, devInfo, bufID.ToString(), className, partitionNumber, diskNumber);
				}
			}
			finally
			{
			}
		}
		/// <summary>
		/// ディスククラスを取得する
		/// </summary>
		/// <param name="deviceInfoSet">デバイス情報セットへのハンドル</param>
		/// <param name="devInfo">デバイスインフォ</param>
		/// <returns>ディスククラス</returns>
		private static string GetClassName(IntPtr deviceInfoSet, WinAPI.PSP_DEVINFO_DATA devInfo)
		{
			// ディスククラスを取得する
			WinAPI.PUInt32 regDataType = new WinAPI.PUInt32(0);
			WinAPI.PUInt32 requiredSize = new WinAPI.PUInt32(0);
			StringBuilder buff = new StringBuilder(4096);
			// Returns "" when the property can't be read, which Refresh treats as not USB.
			if(WinAPI.SetupDiGetDeviceRegistryProperty(
				deviceInfoSet,
				devInfo,
				7 /* SPDRP_CLASS */,
				regDataType,
				buff,
				(uint)buff.Capacity,
				requiredSize))
				return buff.ToString();
			return string.Empty;
		}
		#endregion
	}
}
