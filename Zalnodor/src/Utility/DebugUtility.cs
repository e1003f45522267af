using System;

namespace Zalnodor.Utility
{
	/// <summary>
	/// Enter/leave trace of the calling method, written only in DEBUG builds.
	/// </summary>
	public static class DebugUtility
	{
#if DEBUG
		private static readonly TraceObject _trace = new TraceObject("Debug", true);
#else
		private static readonly TraceObject _trace = new TraceObject("Debug", false);
#endif

		public static IDisposable AutoTrace()
		{
			return _trace.autoTrace(string.Empty);
		}

		public static IDisposable AutoTrace(string format, params object[] args)
		{
			return _trace.autoTrace(" " + string.Format(format, args));
		}
	}
}
