using System;
using System.IO;
using System.Text;

namespace Zalnodor.Utility
{
	/// <summary>
	/// Appends errors and warnings to the log file named by FilePath (Program sets it at start).
	/// Writing never throws: a log that cannot be written is skipped.
	/// </summary>
	public static class ExceptionLog
	{
		private static readonly object _lock = new object();

		/// <summary>
		/// Full path of the log file; while null nothing is written.
		/// </summary>
		public static string FilePath { get; set; }

		public static void Write(Exception e)
		{
			append(null, e);
		}

		/// <summary>
		/// Without args the message is written as given, so text holding braces needs no escaping.
		/// </summary>
		public static void Write(Exception e, string format, params object[] args)
		{
			append(formatMessage(format, args), e);
		}

		public static void Write(string format, params object[] args)
		{
			append(formatMessage(format, args), null);
		}

		private static string formatMessage(string format, object[] args)
		{
			if (format == null || args == null || args.Length == 0)
			{
				return format;
			}
			try
			{
				return string.Format(format, args);
			}
			catch (FormatException)
			{
				return format + " " + string.Join(", ", Array.ConvertAll(args, a => Convert.ToString(a)));
			}
		}

		private static void append(string message, Exception e)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")).Append(' ');
			if (!string.IsNullOrEmpty(message))
			{
				sb.Append(message);
			}
			sb.AppendLine();
			if (e != null)
			{
				sb.AppendLine(e.ToString());
			}
			System.Diagnostics.Trace.Write(sb.ToString());

			string path = FilePath;
			if (string.IsNullOrEmpty(path))
			{
				return;
			}
			lock (_lock)
			{
				try
				{
					File.AppendAllText(path, sb.ToString(), Encoding.UTF8);
				}
				catch (Exception)
				{
				}
			}
		}
	}
}
