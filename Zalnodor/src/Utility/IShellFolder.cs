/*
 * Declares the shell's IShellFolder COM interface for ShellFolderUtility. Because it derives from
 * IUnknown, its methods must stay in the same order as the native interface's slots. Except where
 * PreserveSig is set, a failing HRESULT is raised as an exception.
 */
using System;
using System.Runtime.InteropServices;

namespace Zalnodor.Utility {
	/// <summary>
	/// IShellFolderインタフェース
	/// </summary>
	[ComImport, Guid("000214E6-0000-0000-C000-000000000046"),
	 InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IShellFolder {
		void ParseDisplayName(
			IntPtr hwndOwner,
			IntPtr lpbc,
			[MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder pszDisplayName,
			out int pchEaten,
			out IntPtr ppidl,
			int dwFlags);

		void EnumObjects(
			[In] IntPtr hwndOwner,
			[In] ShellApi.SHGNO grfFlags,
			[MarshalAs(UnmanagedType.Interface)] out object ppenumIDList);

		void BindToObject(
			IntPtr pidl,
			IntPtr pbc,
			[MarshalAs(UnmanagedType.LPStruct)] Guid riid,
			out IShellFolder ppvOut);

		void BindToStorage(
			IntPtr pidl,
			IntPtr pbc,
			[MarshalAs(UnmanagedType.LPStruct)] Guid riid,
			out IntPtr ppvObj);

		/// <summary>
		/// With PreserveSig the comparison result comes back as the raw HRESULT instead of being
		/// turned into an exception.
		/// </summary>
		[PreserveSig]
		Int32 CompareIDs(
			IntPtr lParam,
			IntPtr pidl1,
			IntPtr pidl2);

		void CreateViewObject(
			IntPtr hwndOwner,
			[MarshalAs(UnmanagedType.LPStruct)] Guid riid,
			out IntPtr ppvOut);

		void GetAttributesOf(
			uint cidl,
			IntPtr apidl,
			ref uint rgfInOut);

		void GetUIObjectOf(
			IntPtr hwndOwner,
			uint cidl,
			IntPtr apidl,
			[MarshalAs(UnmanagedType.LPStruct)] Guid riid,
			IntPtr rgfReserved,
			IntPtr ppvOut);

		/// <summary>
		/// Fills a STRRET, which StrRetToBuf turns into text.
		/// </summary>
		void GetDisplayNameOf(
			IntPtr pidl,
			uint uFlags,
			out ShellApi.STRRET pName);

		void SetNameOf(
			IntPtr hwndOwner,
			IntPtr pidl,
			[MarshalAs(UnmanagedType.LPWStr)] string pszName,
			uint uFlags,
			out IntPtr ppidlOut);
	}
}
