using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Zalnodor.Win32
{
	/// <summary>
	/// Windows API declarations the program calls (user32, kernel32, comctl32).
	/// </summary>
	public static class Win32API
	{
		public static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

		// ShowWindow commands, as stored in WINDOWPLACEMENT.showCmd.
		public const int SW_SHOWNORMAL = 1;
		public const int SW_SHOWMINIMIZED = 2;
		public const int SW_SHOWMAXIMIZED = 3;

		/// <summary>
		/// The program's own window messages.
		/// </summary>
		public static class WM
		{
			private const int WM_APP = 0x8000;
			/// <summary>Asks the main window to update the library from the watch folders; wParam 1 at start-up.
			/// WM_APP + 1, not WM_USER + 1: Mono's WinForms sends a window WM_USER + 1 as its own WM_MOUSE_ENTER.</summary>
			public const int WM_KMM_UPDATELIBRARY = WM_APP + 1;
		}

		public enum PeekMsgOption : uint
		{
			PM_REMOVE = 0x0001,
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct POINT
		{
			public int x;
			public int y;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct RECT
		{
			public int left;
			public int top;
			public int right;
			public int bottom;
		}

		/// <summary>
		/// Length must be set to Marshal.SizeOf of the structure before it is passed to Windows.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct WINDOWPLACEMENT
		{
			public int Length;
			public int flags;
			public int showCmd;
			public POINT ptMinPosition;
			public POINT ptMaxPosition;
			public RECT rcNormalPosition;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct MSG
		{
			public IntPtr hwnd;
			public uint message;
			public IntPtr wParam;
			public IntPtr lParam;
			public uint time;
			public POINT pt;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct WIN32_FIND_DATA
		{
			public uint dwFileAttributes;
			public System.Runtime.InteropServices.ComTypes.FILETIME ftCreationTime;
			public System.Runtime.InteropServices.ComTypes.FILETIME ftLastAccessTime;
			public System.Runtime.InteropServices.ComTypes.FILETIME ftLastWriteTime;
			public uint nFileSizeHigh;
			public uint nFileSizeLow;
			public uint dwReserved0;
			public uint dwReserved1;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
			public string cFileName;
			/// <summary>8.3 name; empty when the file has none.</summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]
			public string cAlternate;
		}

		#region user32

		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		public static extern IntPtr SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		public static extern bool PostMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

		[DllImport("user32.dll", EntryPoint = "PeekMessage", CharSet = CharSet.Unicode)]
		private static extern bool peekMessage(ref MSG lpMsg, IntPtr hWnd, uint wMsgFilterMin, uint wMsgFilterMax, PeekMsgOption wRemoveMsg);

		/// <summary>
		/// hWnd 0 takes messages of any window of this thread.
		/// </summary>
		public static bool PeekMessage(ref MSG lpMsg, int hWnd, int wMsgFilterMin, int wMsgFilterMax, PeekMsgOption wRemoveMsg)
		{
			return peekMessage(ref lpMsg, new IntPtr(hWnd), (uint)wMsgFilterMin, (uint)wMsgFilterMax, wRemoveMsg);
		}

		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		public static extern IntPtr DispatchMessage(ref MSG lpmsg);

		/// <summary>
		/// Dispatches the paint messages waiting for this thread, so windows are redrawn before a long
		/// task on the UI thread.
		/// </summary>
		public static void PeekPaintMessage()
		{
			MSG msg = new MSG();
			while (PeekMessage(ref msg, 0, Win32Defines.WM_PAINT, Win32Defines.WM_PAINT, PeekMsgOption.PM_REMOVE))
			{
				DispatchMessage(ref msg);
			}
		}

		[DllImport("user32.dll")]
		public static extern bool IsIconic(IntPtr hWnd);

		[DllImport("user32.dll")]
		public static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

		[DllImport("user32.dll")]
		public static extern bool SetForegroundWindow(IntPtr hWnd);

		#endregion

		#region kernel32

		[DllImport("kernel32.dll", EntryPoint = "FindFirstFileW", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern IntPtr FindFirstFile(string lpFileName, out WIN32_FIND_DATA lpFindFileData);

		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern bool FindClose(IntPtr hFindFile);

		[DllImport("kernel32.dll", EntryPoint = "GetLongPathNameW", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern uint GetLongPathName(string lpszShortPath, StringBuilder lpszLongPath, uint cchBuffer);

		[DllImport("kernel32.dll", EntryPoint = "GetShortPathNameW", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern uint GetShortPathName(string lpszLongPath, StringBuilder lpszShortPath, uint cchBuffer);

		[DllImport("kernel32.dll", EntryPoint = "GetVolumeInformationW", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern bool GetVolumeInformation(string lpRootPathName, StringBuilder lpVolumeNameBuffer, uint nVolumeNameSize,
			ref uint lpVolumeSerialNumber, ref uint lpMaximumComponentLength, ref uint lpFileSystemFlags,
			StringBuilder lpFileSystemNameBuffer, uint nFileSystemNameSize);

		[DllImport("kernel32.dll", EntryPoint = "QueryDosDeviceW", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern uint QueryDosDevice(string lpDeviceName, StringBuilder lpTargetPath, int ucchMax);

		#endregion

		/// <summary>
		/// The drag image of ImageList (comctl32), shown under the cursor while dragging.
		/// </summary>
		public static class DragHelper
		{
			[DllImport("comctl32.dll")]
			public static extern bool ImageList_BeginDrag(IntPtr himlTrack, int iTrack, int dxHotspot, int dyHotspot);

			/// <summary>Shows the drag image at x, y relative to hwndLock (IntPtr.Zero: the screen).</summary>
			[DllImport("comctl32.dll")]
			public static extern bool ImageList_DragEnter(IntPtr hwndLock, int x, int y);

			[DllImport("comctl32.dll")]
			public static extern bool ImageList_DragMove(int x, int y);

			[DllImport("comctl32.dll")]
			public static extern bool ImageList_DragShowNolock(bool fShow);

			[DllImport("comctl32.dll")]
			public static extern void ImageList_EndDrag();
		}
	}
}
