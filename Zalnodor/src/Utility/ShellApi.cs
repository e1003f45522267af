/*
 * Declares the shell32 and shlwapi imports, interface GUIDs, folder IDs, display-name flags and
 * the STRRET layout used with IShellFolder. GetDisplayNameOf on that interface fills a STRRET,
 * which StrRetToBuf turns into text in a StringBuilder.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Text;

namespace Zalnodor.Utility {
	class ShellApi {
		/// <summary>
		/// Buffer size in characters for StrRetToBuf.
		/// </summary>
		public const int MAX_PATH = 260;

		/// <summary>
		/// Each int-returning import hands back the native HRESULT, so a failure shows up as a
		/// negative value rather than an exception.
		/// </summary>
		[DllImport("shell32.dll", EntryPoint = "SHGetMalloc")]
		public static extern int SHGetMalloc(out IntPtr hObject);

		[DllImport("shell32.dll", EntryPoint = "SHGetFolderLocation")]
		public static extern int SHGetFolderLocation(IntPtr hwndOwner, int nFolder, IntPtr hToken, uint dwReserved, out IntPtr ppidl);

		[DllImport("shell32.dll", EntryPoint = "SHBindToParent")]
		public static extern int SHBindToParent(IntPtr pidl, [MarshalAs(UnmanagedType.LPStruct)]Guid riid, out IntPtr ppv, ref IntPtr ppidlLast);

		[DllImport("shell32.dll", EntryPoint = "SHGetSpecialFolderPath", CharSet = CharSet.Unicode)]
		public static extern bool SHGetSpecialFolderPath(IntPtr hWndOwner, StringBuilder lpszPath, CSIDL nFolder, bool fCreate);

		[DllImport("shlwapi.dll", EntryPoint = "StrRetToBuf")]
		public static extern int StrRetToBuf(ref STRRET pstr, IntPtr pidl, StringBuilder pszBuf, uint cchBuf);

		public class ShellGuid
		{
			public static Guid IID_IMalloc = new Guid("{00000002-0000-0000-C000-000000000046}");
			/// <summary>
			/// Equals the Guid on the IShellFolder interface, so it can be passed as the riid to
			/// SHBindToParent to get that interface.
			/// </summary>
			public static Guid IID_IShellFolder = new Guid("{000214E6-0000-0000-C000-000000000046}");
		}

		/// <summary>
		/// CSIDL 
		/// </summary>
		public enum CSIDL
		{
			CSIDL_PERSONAL = 0x0005,
			CSIDL_MYMUSIC = 0x000d,
			CSIDL_MYPICTURES = 0x0027,
			CSIDL_MYVIDEO = 0x000e,
		}

		/// <summary>
		/// Flags combine with bitwise or; for example SHGDN_INFOLDER | SHGDN_FORPARSING gives
		/// 0x8001.
		/// </summary>
		[Flags]
		public enum SHGNO
		{
			SHGDN_NORMAL = 0x0000,
			SHGDN_INFOLDER = 0x0001,
			SHGDN_FOREDITING = 0x1000,
			SHGDN_FORADDRESSBAR = 0x4000,
			SHGDN_FORPARSING = 0x8000,
		}

		/// <summary>
		/// Sequential layout places the payload union after uType at the native alignment.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct STRRET
		{
			/// <summary>
			/// Every member starts at offset 0, so uType decides which one holds the string, and
			/// Size reserves MAX_PATH bytes to cover the inline character buffer.
			/// </summary>
			[StructLayout(LayoutKind.Explicit, Size = MAX_PATH)]
			private struct STRRETUnion
			{
				[FieldOffset(0)]
				public IntPtr pOleStr;
				[FieldOffset(0)]
				public IntPtr pStr;
				[FieldOffset(0)]
				public uint uOffset;
				[FieldOffset(0)]
				public IntPtr cStr;
			}

			public uint uType;
			private STRRETUnion data;
			public IntPtr pOleStr { get { return data.pOleStr; } set { data.pOleStr = value; } }
			public IntPtr pStr { get { return data.pStr; } set { data.pStr = value; } }
			public uint uOffset { get { return data.uOffset; } set { data.uOffset = value; } }
			/// <summary>
			/// The first pointer-sized bytes of the inline MAX_PATH character buffer.
			/// </summary>
			public IntPtr cStr { get { return data.cStr; } set { data.cStr = value; } }
		}
	}
}
