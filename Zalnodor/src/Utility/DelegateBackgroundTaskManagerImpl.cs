using System;
using System.Collections.Generic;
using System.Threading;

namespace Zalnodor.Utility
{
	/// <summary>
	/// Runs requested delegates in order on up to MaxThreadCount worker threads, started when work
	/// arrives and ended when the queue is empty. TaskStateChangeEvent is raised on the thread that
	/// created the manager (through its SynchronizationContext, e.g. the UI thread), or on the
	/// worker when there is none; TaskStateChangeCallback is always raised on the worker.
	/// </summary>
	public class DelegateBackgroundTaskManagerImpl : IBackgroundTaskManager
	{
		private class Request : ITaskStateChangeArgs
		{
			public TaskMethodHandler Method;
			public TaskState TaskState { get; set; }
			public int RequestID { get; set; }
			public object UserParams { get; set; }
			public Exception OccuredException { get; set; }
			public bool TaskCanceled { get; set; }
		}

		/// <summary>Fixed copy of a request's state, as handed to the handlers.</summary>
		private class StateChangeArgs : ITaskStateChangeArgs
		{
			public StateChangeArgs(Request r)
			{
				TaskState = r.TaskState;
				RequestID = r.RequestID;
				UserParams = r.UserParams;
				OccuredException = r.OccuredException;
				TaskCanceled = r.TaskCanceled;
			}
			public TaskState TaskState { get; private set; }
			public int RequestID { get; private set; }
			public object UserParams { get; private set; }
			public Exception OccuredException { get; private set; }
			public bool TaskCanceled { get; private set; }
		}

		private readonly object _lock = new object();
		private readonly SynchronizationContext _context;
		private readonly int _maxThreadCount;
		private readonly LinkedList<Request> _queue = new LinkedList<Request>();
		private readonly Dictionary<int, Request> _requests = new Dictionary<int, Request>();
		private int _lastRequestID;
		private int _threadCount;
		private int _activeThreadCount;
		private int _pendingRequestCount;

		public event TaskStateChangeEventHandler TaskStateChangeEvent;
		public event TaskStateChangeEventHandler TaskStateChangeCallback;
		public event TaskThreadCallback TaskThreadCallback;

		public DelegateBackgroundTaskManagerImpl(int maxThreadCount)
		{
			_maxThreadCount = Math.Max(1, maxThreadCount);
			_context = SynchronizationContext.Current;
		}

		public object LockObject { get { return _lock; } }
		public int MaxThreadCount { get { return _maxThreadCount; } }
		/// <summary>Workers running a task now.</summary>
		public int ActiveThreadCount { get { lock (_lock) return _activeThreadCount; } }
		/// <summary>Workers alive (running a task or about to take the next one).</summary>
		public int AvailableThreadCount { get { lock (_lock) return _threadCount; } }
		/// <summary>Workers that may still be started.</summary>
		public int FreeThreadCount { get { lock (_lock) return _maxThreadCount - _threadCount; } }
		/// <summary>Requests whose end has not been reported through TaskStateChangeEvent yet.</summary>
		public int PendingRequestCount { get { lock (_lock) return _pendingRequestCount; } }

		public int AddRequest(TaskMethodHandler taskMethod, object userParams)
		{
			Request r = new Request();
			r.Method = taskMethod;
			r.UserParams = userParams;
			r.TaskState = TaskState.Waiting;
			lock (_lock)
			{
				r.RequestID = ++_lastRequestID;
				_requests[r.RequestID] = r;
				_queue.AddLast(r);
				_pendingRequestCount++;
				if (_threadCount < _maxThreadCount)
				{
					_threadCount++;
					Thread th = new Thread(threadProc);
					th.IsBackground = true;
					th.Name = GetType().Name;
					th.Start();
				}
				return r.RequestID;
			}
		}

		public TaskState GetTaskState(int requestID)
		{
			lock (_lock)
			{
				Request r;
				if (!_requests.TryGetValue(requestID, out r))
				{
					throw new ArgumentException("Unknown request ID", "requestID");
				}
				return r.TaskState;
			}
		}

		/// <summary>
		/// A waiting request is dropped and reported as cancelled at once; a running one finishes
		/// and is then reported as cancelled.
		/// </summary>
		public void Cancel(int requestID)
		{
			Request dropped = null;
			lock (_lock)
			{
				Request r;
				if (!_requests.TryGetValue(requestID, out r) || r.TaskState == TaskState.Complete || r.TaskState == TaskState.Failed)
				{
					return;
				}
				r.TaskCanceled = true;
				if (r.TaskState == TaskState.Waiting)
				{
					_queue.Remove(r);
					r.TaskState = TaskState.Failed;
					dropped = r;
				}
			}
			if (dropped != null)
			{
				notify(dropped);
			}
		}

		public void CalcelAll()
		{
			List<int> ids;
			lock (_lock)
			{
				ids = new List<int>(_requests.Keys);
			}
			foreach (int id in ids)
			{
				Cancel(id);
			}
		}

		private void threadProc()
		{
			raiseThreadCallback(true);
			Request done = null;
			while (true)
			{
				Request next = null;
				lock (_lock)
				{
					if (_queue.Count == 0)
					{
						_threadCount--;
					}
					else
					{
						next = _queue.First.Value;
						_queue.RemoveFirst();
						next.TaskState = TaskState.Active;
						_activeThreadCount++;
					}
				}
				// The end of the previous task is reported only now, so that a worker with nothing
				// left is already gone from AvailableThreadCount when the handlers see the end.
				if (done != null)
				{
					notify(done);
				}
				if (next == null)
				{
					break;
				}
				notify(next);
				Exception occured = null;
				try
				{
					next.Method(next.RequestID, next.UserParams);
				}
				catch (Exception e)
				{
					occured = e;
				}
				lock (_lock)
				{
					next.OccuredException = occured;
					next.TaskState = (occured == null) ? TaskState.Complete : TaskState.Failed;
					_activeThreadCount--;
				}
				done = next;
			}
			raiseThreadCallback(false);
		}

		private void raiseThreadCallback(bool started)
		{
			TaskThreadCallback cb = TaskThreadCallback;
			if (cb != null)
			{
				cb(this, started);
			}
		}

		/// <summary>
		/// Reports the request's present state; an end state also takes it off PendingRequestCount
		/// just before TaskStateChangeEvent sees it.
		/// </summary>
		private void notify(Request r)
		{
			ITaskStateChangeArgs args;
			lock (_lock)
			{
				args = new StateChangeArgs(r);
			}
			TaskStateChangeEventHandler callback = TaskStateChangeCallback;
			if (callback != null)
			{
				callback(args);
			}
			if (_context == null)
			{
				raiseEvent(args);
			}
			else
			{
				_context.Post(o => raiseEvent((ITaskStateChangeArgs)o), args);
			}
		}

		private void raiseEvent(ITaskStateChangeArgs args)
		{
			if (args.TaskState == TaskState.Complete || args.TaskState == TaskState.Failed)
			{
				lock (_lock)
				{
					_pendingRequestCount--;
				}
			}
			TaskStateChangeEventHandler handler = TaskStateChangeEvent;
			if (handler != null)
			{
				handler(args);
			}
		}
	}
}
