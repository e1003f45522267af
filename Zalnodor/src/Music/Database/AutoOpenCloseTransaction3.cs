/*
 * Wraps a database transaction so that building it opens the connection and begins a transaction,
 * and Commit or Rollback ends both together by finishing the transaction and closing the
 * connection. Dispose rolls back anything not committed, then releases the lock object handed in.
 * The constructor, Commit and Rollback each lock on the connection object, so those steps run one
 * at a time for a shared connection.
 */
using System;
using System.Data;

// Summary:
//     Represents a transaction that connection auto open and close.
namespace Zalnodor.Music.Database
{
    internal class AutoOpenCloseTransaction3 : IDbTransaction, IDisposable
    {
        private MasterDBObject3 _db = null;

        private IDisposable _oLock = null;
        private IDbConnection _conn = null;
        /// <summary>
        /// True only while this instance is the one that opened the connection; it keeps Commit and
        /// Rollback from closing a connection that an outer transaction still uses.
        /// </summary>
        private bool bOpen = false;

        private IDbTransaction _trans = null;

        public AutoOpenCloseTransaction3(MasterDBObject3 db, IDisposable oLock, IDbConnection conn)
            : this(oLock, conn)
        {
            _db = db;
        }

        public AutoOpenCloseTransaction3(IDisposable oLock, IDbConnection conn)
        {
            _oLock = oLock;
            _conn = conn;
            // An open connection belongs to an outer transaction (callers nest BeginTrans), so
            // this one adds none. If the open or the begin fails, the connection is closed and
            // the error is passed on; the caller releases the lock.
            lock (_conn)
            {
                if (_conn.State == ConnectionState.Open)
                {
                    // Here _trans stays null, so Commit and Rollback do nothing to the transaction
                    // and IsolationLevel throws.
                    return;
                }
                try
                {
                    _conn.Open();
                    bOpen = true;
                    try
                    {
                        _trans = conn.BeginTransaction();
                    }
                    catch ( Exception e )
                    {
                        _trans = null;
                        throw;
                    }
                }
                catch (Exception e)
                {
                    if (bOpen)
                    {
                        _conn.Close();
                        bOpen = false;
                    }
                    throw;
                }
            }
        }

        public void Commit()
        {
            lock (_conn)
            {
                if (_trans != null)
                {
                    _trans.Commit();
                    _trans = null;

                    // Commit ends only a transaction begun here; with _trans now null, a later
                    // Rollback or Dispose will not undo it.
                    if (bOpen)
                    {
                        _conn.Close();
                        bOpen = false;
                    }
                }
            }
        }
        public IDbConnection Connection
        {
            get
            {
                return _conn;
            }
        }
        public IsolationLevel IsolationLevel
        {
            get
            {
                if (_trans != null)
                {
                    return _trans.IsolationLevel;
                }
                else
                {
                    throw new NotImplementedException();
                }
            }
        }
        public void Rollback()
        {
            lock (_conn)
            {
                // A transaction that no longer reports a connection is not rolled back, but the
                // reference is still cleared and the connection still closed below.
                if (_trans != null && _trans.Connection != null)
                {
                    _trans.Rollback();
                }
                _trans = null;

                if (bOpen)
                {
                    _conn.Close();
                    bOpen = false;
                }
            }
        }
        /// <summary>
        /// Disposing without a Commit rolls the work back, and the lock is released only after
        /// that.
        /// </summary>
        public void Dispose()
        {
            if (_trans != null)
            {
                Rollback();
            }

            _conn = null;
            _oLock.Dispose();
            _oLock = null;
        }
    }
}
