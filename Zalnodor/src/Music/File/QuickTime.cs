/*
 * Two checks: whether the OS version calls for the QTMLClient library, and whether that library is
 * registered and can be loaded, with the second result cached after its first use.
 */
using System;
using System.Runtime.InteropServices;
using Zalnodor.Music.Types;
using System.Windows.Forms;
using System.IO;


namespace Zalnodor.Music.File
{
	internal static class QuicktimeRequire
	{
		/// <summary>
		/// True for major versions below 6 and for 6.0. For 6.1 the second clause fails, because 6
		/// equals 6 and minor 1 is above 0, and majors above 6 fail the first clause.
		/// </summary>
		public static readonly bool IsQuickTimeRequire = 6 >= Environment.OSVersion.Version.Major
			&& (6 != Environment.OSVersion.Version.Major || !(0 < Environment.OSVersion.Version.Minor));
	}
}

internal static class QuicktimeAvailable
{
	private const string C_QT_REGKEY = @"CLSID\{24BA3CAF-4BE8-4AEC-A7C8-6F47D5684602}\InprocServer32";
	private const string C_QTML_DLL = "QTMLClient.dll";

	[DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
	private static extern IntPtr LoadLibrary (string lpFileName);
	[DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
	private static extern long FreeLibrary (IntPtr hModule);

	private static bool _checked;
	private static bool _available;
	public static bool IsQuickTimeAvailable
	{
		get
		{
			// The flag is set before checking, so the check runs once, and any failure leaves the
			// cached result false.
			if(_checked) return _available;
			_checked = true;
			Microsoft.Win32.RegistryKey regKey = null;
			try
			{
				regKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(C_QT_REGKEY);
				if(regKey != null)
				{
					// The key's default value must be a nonempty string before the library is
					// tried.
					object oivalue = regKey.GetValue(String.Empty);
					if(oivalue != null && !String.IsNullOrEmpty(oivalue.ToString()))
					{
						// Loading succeeds only if the DLL can be found and loaded; it is freed at
						// once because only its availability is recorded.
						IntPtr hLib = LoadLibrary(C_QTML_DLL);
						if(hLib != IntPtr.Zero)
						{
							_available = true;
							FreeLibrary(hLib);
						}
					}
				}
			}
			catch(Exception)
			{
				// レジストリ失敗は気にしない
			}
			finally
			{
				if(regKey != null)
					regKey.Close();
			}
			return _available;
		}
	}
}
