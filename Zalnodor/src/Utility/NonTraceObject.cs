using System;

namespace Zalnodor.Utility
{
	/// <summary>
	/// An ITraceObject that writes nothing, for trace points left switched off.
	/// </summary>
	public class NonTraceObject : ITraceObject
	{
		public NonTraceObject()
		{
		}

		public NonTraceObject(string name)
		{
		}

		public IDisposable AutoTrace()
		{
			return new InstantDisposer(() => { });
		}

		public IDisposable AutoTrace(string format, params object[] args)
		{
			return AutoTrace();
		}

		public void Trace(string format, params object[] args)
		{
		}
	}
}
