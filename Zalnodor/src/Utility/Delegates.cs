using System;
using System.Runtime.InteropServices;

namespace Zalnodor.Utility
{
    /// <summary>
    /// Returns negative, zero or positive, in the usual comparison convention.
    /// </summary>
    public delegate int CompareDelegate<T>(T val1, T val2);

    internal delegate bool EVENT_LISTENER();

    internal enum EVENT_WAIT_RESULT : uint
    {
        EVENT_WAIT_TIMEOUT = 0,
        EVENT_NORMAL = 1,
        /// <summary>
        /// The player thread's name for EVENT_WAIT_TIMEOUT: the wait ended by its timeout.
        /// </summary>
        EVENT_WAIT_RESULT_TIMEOUT = EVENT_WAIT_TIMEOUT,
    }

    public delegate bool EqualsDelegate<T>(T val1, T val2);

    public delegate void ExphireDelegate();

    public delegate T FilterDelegate<T>(T src);

    public delegate void ForEachDelegate<T>(T item);

    public delegate R FunctionDelegate<R>();
    public delegate R FunctionDelegate<R, P1>(P1 p1);
    public delegate R FunctionDelegate<R, P1, P2>(P1 p1, P2 p2);
    public delegate R FunctionDelegate<R, P1, P2, P3>(P1 p1, P2 p2, P3 p3);
    public delegate R FunctionDelegate<R, P1, P2, P3, P4>(P1 p1, P2 p2, P3 p3, P4 p4);
    public delegate R FunctionDelegate<R, P1, P2, P3, P4, P5>(P1 p1, P2 p2, P3 p3, P4 p4, P5 p5);
    public delegate R FunctionDelegate<R, P1, P2, P3, P4, P5, P6>(P1 p1, P2 p2, P3 p3, P4 p4, P5 p5, P6 p6);

    public delegate void SubDelegate();
    public delegate void SubDelegate<P1>(P1 p1);
    public delegate void SubDelegate<P1, P2>(P1 p1, P2 p2);
    public delegate void SubDelegate<P1, P2, P3>(P1 p1, P2 p2, P3 p3);
    public delegate void SubDelegate<P1, P2, P3, P4>(P1 p1, P2 p2, P3 p3, P4 p4);

    /// <summary>
    /// Work run by IBackgroundTaskManager on a worker thread; requestID is the value AddRequest returned.
    /// </summary>
    public delegate void TaskMethodHandler(int requestID, object userParams);

    public delegate void TaskStateChangeEventHandler(ITaskStateChangeArgs args);

    /// <summary>
    /// Raised on a worker thread when it starts (started = true) and when it ends.
    /// </summary>
    public delegate void TaskThreadCallback(IBackgroundTaskManager sender, bool started);

    public interface IBackgroundTaskManager
    {
        event TaskStateChangeEventHandler TaskStateChangeEvent;
        event TaskStateChangeEventHandler TaskStateChangeCallback;
        event TaskThreadCallback TaskThreadCallback;

        object LockObject { get; }
        int MaxThreadCount { get; }
        int ActiveThreadCount { get; }
        int AvailableThreadCount { get; }
        int FreeThreadCount { get; }
        int PendingRequestCount { get; }

        int AddRequest(TaskMethodHandler taskMethod, object userParams);
        TaskState GetTaskState(int requestID);
        void Cancel(int requestID);
        void CalcelAll();
    }

    /// <summary>
    /// COM interface; methods must stay in vtable order after IUnknown, since the runtime
    /// dispatches by slot and not by name.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("3d73a659-e5d0-4d42-afc0-5121ba425c8d")]
    internal interface ICDBurn
    {
        /// <summary>
        /// cch is the buffer size in characters; the drive letter comes back in pszDrive.
        /// </summary>
        void GetRecorderDriveLetter([MarshalAs(UnmanagedType.LPWStr), Out]System.Text.StringBuilder pszDrive, [In]UInt32 cch);

        void Burn([In]IntPtr hwnd);

        Boolean HasRecordableDrive
        {
            get;
        }
    }

    public interface IDelayInvoker
    {
        /// <summary>
        /// timeout is passed through unchanged; action runs once after it elapses unless Cancel is
        /// called first.
        /// </summary>
        void Invoke(int timeout, ExphireDelegate action);
        void Cancel();
    }
}
