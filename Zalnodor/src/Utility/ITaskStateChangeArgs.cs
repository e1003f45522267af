using System;

namespace Zalnodor.Utility
{
	/// <summary>
	/// What a TaskStateChangeEventHandler is told about one request.
	/// </summary>
	public interface ITaskStateChangeArgs
	{
		TaskState TaskState { get; }
		int RequestID { get; }
		/// <summary>The object given to AddRequest with the request.</summary>
		object UserParams { get; }
		/// <summary>The exception the task threw, or null.</summary>
		Exception OccuredException { get; }
		/// <summary>True when the request was cancelled before it finished.</summary>
		bool TaskCanceled { get; }
	}
}
