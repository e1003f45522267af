using System;

namespace Zalnodor.Utility
{
	/// <summary>
	/// Trace output under a name. AutoTrace marks entering the calling method and, when the returned
	/// object is disposed, leaving it.
	/// </summary>
	public interface ITraceObject
	{
		IDisposable AutoTrace();
		IDisposable AutoTrace(string format, params object[] args);
		void Trace(string format, params object[] args);
	}
}
