using System;
using System.Diagnostics;

namespace Zalnodor.Utility
{
	/// <summary>
	/// Writes "[name] method" lines to System.Diagnostics.Trace while enabled.
	/// </summary>
	public class TraceObject : ITraceObject
	{
		private readonly string _name;
		private readonly bool _enabled;

		public TraceObject(string name) : this(name, true)
		{
		}

		public TraceObject(string name, bool enabled)
		{
			_name = name;
			_enabled = enabled;
		}

		public IDisposable AutoTrace()
		{
			return autoTrace(string.Empty);
		}

		public IDisposable AutoTrace(string format, params object[] args)
		{
			return autoTrace(" " + string.Format(format, args));
		}

		public void Trace(string format, params object[] args)
		{
			if (_enabled)
			{
				System.Diagnostics.Trace.WriteLine(string.Format("[{0}] {1}", _name, string.Format(format, args)));
			}
		}

		/// <summary>
		/// Also used by DebugUtility, whose AutoTrace sits at the same call depth.
		/// </summary>
		internal IDisposable autoTrace(string text)
		{
			if (!_enabled)
			{
				return new InstantDisposer(() => { });
			}
			// Frame 0 is this method, 1 the AutoTrace method, 2 its caller.
			System.Reflection.MethodBase method = new StackFrame(2).GetMethod();
			string where = (method == null) ? "?" : method.DeclaringType.Name + "." + method.Name;
			System.Diagnostics.Trace.WriteLine(string.Format("[{0}] >> {1}{2}", _name, where, text));
			return new InstantDisposer(() => System.Diagnostics.Trace.WriteLine(string.Format("[{0}] << {1}", _name, where)));
		}
	}
}
