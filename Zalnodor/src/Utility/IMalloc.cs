/*
 * Declares the COM IMalloc interface, the shell's task allocator, so managed code can free memory
 * the shell returns, as ShellFolderUtility does with item ID lists.
 */
using System;
using System.Runtime.InteropServices;
using ComTypes = System.Runtime.InteropServices.ComTypes;

namespace Zalnodor.Utility {
	/// <summary>
	/// IMallocインタフェース
	/// </summary>
	[ComImport, Guid("00000002-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IMalloc {
		IntPtr Alloc(
			[In] int cb);

		IntPtr Realloc(
			[In] IntPtr pv,
			[In] int cb);

		void Free(
			[In] IntPtr pv);

		int GetSize(
			[In] IntPtr pv);

		int DidAlloc(
			IntPtr pv);

		void HeapMinimize();
	}
}
