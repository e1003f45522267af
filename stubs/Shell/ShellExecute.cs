/*
 * Stands in for the Windows shell's opening of a document or an address with the program registered for it
 * (ShellExecute), which Process.Start does on Windows for a process whose StartInfo.UseShellExecute is set.
 * Mono 6.8 here looks up xdg-open for such a start but never runs it, and fails with "Cannot find the specified
 * file"; so off Windows the name is handed to xdg-open itself (the desktop's opener, or the recording stand-in
 * stubs/Browser/xdg-open when that folder comes first on PATH). On Windows the process starts as before.
 */
using System;
using System.Diagnostics;

namespace Zalnodor.Win32
{
	public static class ShellExecute
	{
		/// <summary>Opens process.StartInfo.FileName (a file or an address) as the shell would.</summary>
		public static void Start(Process process)
		{
			if (Environment.OSVersion.Platform != PlatformID.Unix)
			{
				process.Start();
				return;
			}
			var info = new ProcessStartInfo("xdg-open", "\"" + process.StartInfo.FileName.Replace('\\', '/') + "\"");
			info.UseShellExecute = false;
			using (Process.Start(info))
			{
			}
		}
	}
}
