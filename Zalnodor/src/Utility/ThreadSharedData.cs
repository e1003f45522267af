using System.Threading;

namespace Zalnodor.Utility
{
	/// <summary>
	/// A value handed between threads under a lock. Each Set counts a change and signals the event
	/// given at construction (null for none), which wakes the thread waiting on it.
	/// </summary>
	public class ThreadSharedData<T>
	{
		private readonly object _lock = new object();
		private readonly EventWaitHandle _notify;
		private T _data;
		private uint _sequenceNumber;

		public ThreadSharedData(T data, EventWaitHandle notify)
		{
			_data = data;
			_notify = notify;
		}

		public void Set(T data)
		{
			SetNoEvent(data);
			if (_notify != null)
			{
				_notify.Set();
			}
		}

		/// <summary>
		/// Stores the value and counts the change without waking anyone; readers polling with Get
		/// still see it.
		/// </summary>
		public void SetNoEvent(T data)
		{
			lock (_lock)
			{
				_data = data;
				unchecked { _sequenceNumber++; }
			}
		}

		/// <summary>
		/// Copies the value into shared when it changed since shared.sequenceNumber and returns
		/// true; otherwise leaves shared as it is and returns false.
		/// </summary>
		public bool Get(ref SharedData<T> shared)
		{
			lock (_lock)
			{
				if (shared.sequenceNumber == _sequenceNumber)
				{
					return false;
				}
				shared.data = _data;
				shared.sequenceNumber = _sequenceNumber;
				return true;
			}
		}

		/// <summary>
		/// The current value, whether or not it changed.
		/// </summary>
		public T GetNoCheck()
		{
			lock (_lock)
			{
				return _data;
			}
		}
	}
}
