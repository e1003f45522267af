using System;
using System.Threading;

namespace Zalnodor.Utility
{
	/// <summary>
	/// Many readers or one writer; each lock is held until the returned object is disposed, so it
	/// is taken in a using block. The same thread may take the lock again inside.
	/// </summary>
	public class ReadWriteLock
	{
		private readonly ReaderWriterLockSlim _lock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

		public IDisposable ReadLock()
		{
			_lock.EnterReadLock();
			return new InstantDisposer(_lock.ExitReadLock);
		}

		public IDisposable WriteLock()
		{
			_lock.EnterWriteLock();
			return new InstantDisposer(_lock.ExitWriteLock);
		}
	}
}
