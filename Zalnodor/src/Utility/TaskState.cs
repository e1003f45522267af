namespace Zalnodor.Utility
{
	/// <summary>
	/// State of a request in an IBackgroundTaskManager.
	/// </summary>
	public enum TaskState
	{
		/// <summary>Queued, not started yet.</summary>
		Waiting,
		/// <summary>Running on a worker thread.</summary>
		Active,
		/// <summary>Finished without an exception.</summary>
		Complete,
		/// <summary>Threw an exception, or was cancelled (ITaskStateChangeArgs.TaskCanceled).</summary>
		Failed,
	}
}
