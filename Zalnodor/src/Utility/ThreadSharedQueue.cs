using System.Collections.Generic;
using System.Threading;

namespace Zalnodor.Utility
{
	/// <summary>
	/// Bounded first-in first-out queue between two threads. Enqueue waits while the queue is full;
	/// Dequeue never waits. Each side signals its event so the other side's wait loop wakes.
	/// </summary>
	public class ThreadSharedQueue<T>
	{
		private readonly Queue<T> _queue = new Queue<T>();
		private readonly int _capacity;
		private readonly EventWaitHandle _dequeued;
		private readonly EventWaitHandle _enqueued;

		/// <param name="capacity">most items held at once</param>
		/// <param name="dequeued">set after an item is taken out (room for the producer), or null</param>
		/// <param name="enqueued">set after an item is put in (data for the consumer), or null</param>
		public ThreadSharedQueue(int capacity, EventWaitHandle dequeued, EventWaitHandle enqueued)
		{
			_capacity = capacity;
			_dequeued = dequeued;
			_enqueued = enqueued;
		}

		public void Enqueue(T item)
		{
			lock (_queue)
			{
				while (_queue.Count >= _capacity)
				{
					Monitor.Wait(_queue);
				}
				_queue.Enqueue(item);
			}
			if (_enqueued != null)
			{
				_enqueued.Set();
			}
		}

		/// <summary>
		/// Takes the oldest item into item and returns true, or returns false when empty.
		/// </summary>
		public bool Dequeue(ref T item)
		{
			lock (_queue)
			{
				if (_queue.Count == 0)
				{
					return false;
				}
				item = _queue.Dequeue();
				Monitor.PulseAll(_queue);
			}
			if (_dequeued != null)
			{
				_dequeued.Set();
			}
			return true;
		}

		public void Clear()
		{
			lock (_queue)
			{
				_queue.Clear();
				Monitor.PulseAll(_queue);
			}
		}

		public bool isFull()
		{
			lock (_queue)
			{
				return _queue.Count >= _capacity;
			}
		}

		public bool isStored()
		{
			lock (_queue)
			{
				return _queue.Count > 0;
			}
		}
	}
}
