/*
 * Holds a Monitor lock on a given object for the lifetime of an instance: the constructor blocks
 * until it enters, and Dispose exits.
 */
using System;

namespace Zalnodor.Music.Database
{
	internal class LockMe : IDisposable
	{
		private object _db = null;
		private string _lockName;
		public LockMe(object db, string lockName)
		{
			_db = db;
			_lockName = lockName;
			System.Threading.Monitor.Enter(_db);
		}

		// Example:
		// LockMe lockme = LockMe.TryLock (this, "ref_.AddArtist");
		// if (lockme == null)
		//   throw new Exception ("Locked");
		// using (lockme)
		// {...}
		public static LockMe TryLock(object db, string lockName)
		{
			bool bLocked = false;
			try
			{
				bLocked = System.Threading.Monitor.TryEnter(db);
				if (bLocked)
				{
					// The constructor enters again, which the owning thread may do, and the
					// finally exits once, so the returned object owns exactly one hold.
					return new LockMe(db, lockName);
				}
				else
				{
					return null;
				}
			}
			finally
			{
				if (bLocked)
					System.Threading.Monitor.Exit(db);

			}
		}
		public void Dispose()
		{
			System.Threading.Monitor.Exit(_db);

			_db = null;
		}
	}
}
