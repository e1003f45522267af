/*
 * Gets the shell display name of a special folder such as My Music. SHBindToParent splits the
 * folder's item ID list from SHGetFolderLocation into the parent IShellFolder and the last item,
 * whose name is read as a STRRET and copied into a buffer. In finally, the shell-allocated list is
 * freed through the shell IMalloc and the COM objects are released.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Zalnodor.Utility {
	/// <summary>
	/// シェルフォルダのユーティリティクラス
	/// </summary>
	public class ShellFolderUtility {
		/// <summary>
		/// シェルフォルダの一覧
		/// </summary>
		public enum SpecialFolderType {
			/// <summary>
			/// Values are CSIDL numbers, so the cast to int passes them straight to
			/// SHGetFolderLocation.
			/// </summary>
			MyDocument = ShellApi.CSIDL.CSIDL_PERSONAL,
			MyMusic = ShellApi.CSIDL.CSIDL_MYMUSIC,
			MyPictures = ShellApi.CSIDL.CSIDL_MYPICTURES,
			MyVideo = ShellApi.CSIDL.CSIDL_MYVIDEO,
		}

		/// <summary>
		/// 指定されたフォルダの表示名を取得する
		/// </summary>
		static public string GetDisplayNameOfSpecialFolder(SpecialFolderType folderType) {
			string result = string.Empty;
			IMalloc malloc = null;
			IntPtr pidlFolder = IntPtr.Zero;
			IntPtr pidlChild = IntPtr.Zero;
			IntPtr pidlFull = IntPtr.Zero;
			IShellFolder iShellFolder = null;

			StringBuilder buffer = new StringBuilder(ShellApi.MAX_PATH);
			try {
				malloc = GetMalloc();

				ShellApi.SHGetFolderLocation(IntPtr.Zero, (int)folderType, IntPtr.Zero, 0, out pidlFull);
				// pidlChild points into pidlFull, so freeing pidlFull alone covers both.
				ShellApi.SHBindToParent(pidlFull, ShellApi.ShellGuid.IID_IShellFolder, out pidlFolder, ref pidlChild);

				Type iShellFolderType = GetShellFolderType();
				object o = Marshal.GetTypedObjectForIUnknown(pidlFolder, iShellFolderType);
				iShellFolder = o as IShellFolder;
				ShellApi.STRRET ret;
				iShellFolder.GetDisplayNameOf(pidlChild, 0, out ret);
				ShellApi.StrRetToBuf(ref ret, pidlFull, buffer, (uint)buffer.Capacity);
			} catch (Exception) {
				result = string.Empty;
			} finally {
				if (iShellFolder != null) {
					Marshal.ReleaseComObject(iShellFolder);
					iShellFolder = null;
				}
				if (pidlFull != IntPtr.Zero) {
					malloc.Free(pidlFull);
					pidlFull = IntPtr.Zero;
				}
				if (malloc != null) {
					Marshal.ReleaseComObject(malloc);
					malloc = null;
				}
			}

			result = buffer.ToString();
			buffer = null;

			return result;
		}

		static IMalloc GetMalloc() {
			IntPtr ptrMalloc;
			ShellApi.SHGetMalloc(out ptrMalloc);
			IMalloc malloc = (IMalloc)Marshal.GetTypedObjectForIUnknown(ptrMalloc, GetMallocType());
			return malloc;
		}

		static Type GetMallocType() {
			// Without an assembly name, Type.GetType looks in the calling assembly and mscorlib
			// and returns null if the name is not found.
			Type type = Type.GetType("Zalnodor.Utility.IMalloc");
			return type;
		}

		static Type GetShellFolderType() {
			Type type = Type.GetType("Zalnodor.Utility.IShellFolder");
			return type;
		}
	}
}
