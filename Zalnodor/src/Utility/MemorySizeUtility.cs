using System.Globalization;

namespace Zalnodor.Utility
{
	/// <summary>
	/// Byte counts for display; the unit names are set once from the resources by Initialize.
	/// </summary>
	public static class MemorySizeUtility
	{
		private const long MegaByte = 1024L * 1024L;
		private const long GigaByte = 1024L * MegaByte;

		private static string _unitGB = "GB";
		private static string _unitMB = "MB";

		public static void Initialize(string unitGB, string unitMB)
		{
			_unitGB = unitGB;
			_unitMB = unitMB;
		}

		/// <summary>
		/// e.g. "1.50 GB" from one gigabyte on, otherwise "12.3 MB".
		/// </summary>
		public static string ToDisplayString(long bytes)
		{
			if (System.Math.Abs(bytes) >= GigaByte)
			{
				return string.Format(CultureInfo.CurrentCulture, "{0:0.00} {1}", (double)bytes / GigaByte, _unitGB);
			}
			return string.Format(CultureInfo.CurrentCulture, "{0:0.0} {1}", (double)bytes / MegaByte, _unitMB);
		}

		public static float ToMegabytes(long bytes)
		{
			return (float)bytes / MegaByte;
		}
	}
}
