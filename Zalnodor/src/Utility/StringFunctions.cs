using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Zalnodor.Utility
{
	/// <summary>
	/// Text conversions shared by the database, the device files and the screens.
	/// </summary>
	public static class StringFunctions
	{
		/// <summary>
		/// Date and time as stored in the library database and on the device: "2007-08-09 16:57:32".
		/// </summary>
		private const string SOLBETORDateTimeFormat = "yyyy'-'MM'-'dd' 'HH':'mm':'ss";

		/// <summary>
		/// Date of a smart playlist condition, e.g. "2007-08-09".
		/// </summary>
		private const string DynamicPlaylistConditionDateFormat = "yyyy'-'MM'-'dd";

		/// <summary>
		/// Formats dt as given, without converting it; callers pass UTC for stored values.
		/// </summary>
		public static string FormatSOLBETORDateTime(this DateTime dt)
		{
			return dt.ToString(SOLBETORDateTimeFormat, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Reads a stored "yyyy-MM-dd HH:mm:ss" value as UTC. Other text throws FormatException,
		/// null throws ArgumentNullException.
		/// </summary>
		public static DateTime ParseSOLBETORDateTime(this string s)
		{
			return DateTime.ParseExact(s.Trim(), SOLBETORDateTimeFormat, CultureInfo.InvariantCulture,
				DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
		}

		/// <summary>
		/// Reads a smart playlist condition date "yyyy-MM-dd" as a local date; other text throws
		/// FormatException.
		/// </summary>
		public static DateTime ParseDynamicPlaylistConditionDate(string s)
		{
			return DateTime.SpecifyKind(DateTime.ParseExact(s.Trim(), DynamicPlaylistConditionDateFormat, CultureInfo.InvariantCulture), DateTimeKind.Local);
		}

		public static string FormatDynamicPlaylistConditionDate(DateTime dt)
		{
			return dt.ToString(DynamicPlaylistConditionDateFormat, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// e.g. "2009-05-01T12:34:56Z" for a UTC time.
		/// </summary>
		public static string FormatISO8601DateTime(DateTime dt)
		{
			return dt.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'Z'", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The year at the start of a tag value: "2007-08-09T07:00:00Z" and "2007" both give "2007".
		/// Text without leading digits gives "".
		/// </summary>
		public static string ParseYear(this string s)
		{
			if (s == null)
			{
				return string.Empty;
			}
			Match m = Regex.Match(s, @"^\s*(\d{1,4})");
			return m.Success ? m.Groups[1].Value : string.Empty;
		}

		/// <summary>
		/// Cuts a zero-terminated string read from a fixed-size field at its first NUL.
		/// </summary>
		public static string FromSZ(string s)
		{
			if (s == null)
			{
				return string.Empty;
			}
			int end = s.IndexOf('\0');
			return (end < 0) ? s : s.Substring(0, end);
		}

		/// <summary>
		/// Replaces each character a Windows file or folder name cannot hold (\ / : * ? " &lt; &gt; |
		/// and control characters) with '_'.
		/// </summary>
		public static string SafeFileName(this string name)
		{
			StringBuilder sb = new StringBuilder(name);
			for (int i = 0; i < sb.Length; i++)
			{
				char c = sb[i];
				if (c < ' ' || "\\/:*?\"<>|".IndexOf(c) >= 0)
				{
					sb[i] = '_';
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// The time separator of the current culture, e.g. ':' or '.'.
		/// </summary>
		public static char GetTimeSeparateChar()
		{
			string sep = CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;
			return string.IsNullOrEmpty(sep) ? ':' : sep[0];
		}

		/// <summary>
		/// e.g. "1:02:03" with the culture's time separator.
		/// </summary>
		public static string FormatLocalizedTime(int hour, int minute, int second)
		{
			char sep = GetTimeSeparateChar();
			return string.Format("{0}{3}{1:00}{3}{2:00}", hour, minute, second, sep);
		}

		/// <summary>
		/// e.g. "2:03" with the culture's time separator.
		/// </summary>
		public static string FormatLocalizedTime(int minute, int second)
		{
			return string.Format("{0}{2}{1:00}", minute, second, GetTimeSeparateChar());
		}

		/// <summary>
		/// A duration in milliseconds as "m:ss", or "h:mm:ss" from one hour on.
		/// </summary>
		public static string FormatLocalizedDuration2(long milliseconds)
		{
			long totalSeconds = Math.Max(0, milliseconds) / 1000;
			int second = (int)(totalSeconds % 60);
			int minute = (int)(totalSeconds / 60 % 60);
			int hour = (int)(totalSeconds / 3600);
			return (0 < hour) ? FormatLocalizedTime(hour, minute, second) : FormatLocalizedTime(minute, second);
		}
	}
}
