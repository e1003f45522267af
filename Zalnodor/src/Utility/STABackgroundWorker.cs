/*
 * Runs a DoWork handler on a dedicated background STA thread and delivers completion and progress
 * through ISynchronizeInvoke.BeginInvoke on the object that owns the subscribed handler.
 * RunWorkerAsync reuses or recreates that thread through CreateThead, ThreadFunc calls DoWork and
 * then posts RunWorkerCompleted, and ReportProgress posts ProgressChanged. The cancel flag is
 * shared between threads under a lock.
 */
using System;
using System.Threading;
using System.ComponentModel;	//DoWorkEventHandler; RunWorkerCompletedEventHandler; ProgressChangedEventHandler; ISynchronizeInvoke

namespace Zalnodor.Utility
{
	/// <summary>
	/// 指定したスレッド（STA推奨）で別スレッドを実行するためのクラスを実装します。
	/// </summary>
	public class STABackgroundWorker
	{
		Thread	_thWorker;
		
		public event DoWorkEventHandler DoWork;
		
		/// <summary>
		/// Static methods are refused because the handler's Target is later cast to
		/// ISynchronizeInvoke to find the thread to post to; with several handlers, the combined
		/// delegate's Target is the last one added, so that object decides for all.
		/// </summary>
		public event RunWorkerCompletedEventHandler RunWorkerCompleted
		{
			add
			{
				if (value.Target == null)
				{
					throw new ArgumentException("RunWorkerCompleted イベントには staticメソッドの指定はできません。");
				}
				_RunWorkerCompleted += value;
			}
			remove
			{
				_RunWorkerCompleted -= value;
			}
		}
		RunWorkerCompletedEventHandler _RunWorkerCompleted;

		event ProgressChangedEventHandler _ProgressChanged;
		public event ProgressChangedEventHandler ProgressChanged
		{
			add
			{
				if (value.Target == null)
				{
					throw new ArgumentException("ProgressChanged イベントには staticメソッドの指定はできません。");
				}
				_ProgressChanged += value;
			}
			remove
			{
				_ProgressChanged -= value;
			}
		}
		bool _CancellationPending;
		/// <summary>
		/// ThreadFunc resets this to false when the worker starts, so a CancelAsync made before
		/// RunWorkerAsync has no effect; DoWork sees it only by polling this property.
		/// </summary>
		public bool CancellationPending
		{
			get
			{
				lock (this)
				{
					return _CancellationPending;
				}
			}
			private set
			{
				lock (this)
				{
					_CancellationPending = value;
				}
			}
		}
		public void CancelAsync()
		{
			CancellationPending = true;
		}

		public bool IsBusy
		{
			get
			{
				return (_thWorker != null) && _thWorker.IsAlive;
			}
		}
		void ThreadFunc(object argument)
		{
			Exception er = null;
			// Any exception from DoWork becomes the Error of the completion arguments, and
			// Cancelled reports the flag at completion whether or not DoWork honoured it.
			DoWorkEventArgs doWorkEventArgs = new DoWorkEventArgs(argument);
			try
			{
				CancellationPending = false;
				this.DoWork.Invoke(this, doWorkEventArgs);
			}
			catch (Exception ex)
			{
				er = ex;
			}
			if (_RunWorkerCompleted != null)
			{
				ISynchronizeInvoke obj = _RunWorkerCompleted.Target as ISynchronizeInvoke;
				// The completion is posted only when the target needs invoking and has a live
				// handle; otherwise no completion call is made.
				if (InvokeRequired(obj))
				{
					obj.BeginInvoke(_RunWorkerCompleted, new object[] { this, new RunWorkerCompletedEventArgs(doWorkEventArgs.Result, er, CancellationPending) });
				}
			}
		}
		/// <summary>
		/// Whether a call goes to the target's thread. Mono answers InvokeRequired with true for a control
		/// whose window is gone, where .NET answers false and the call is dropped.
		/// </summary>
		private static bool InvokeRequired(ISynchronizeInvoke obj)
		{
			System.Windows.Forms.Control control = obj as System.Windows.Forms.Control;
			return obj != null && obj.InvokeRequired && (control == null || control.IsHandleCreated);
		}
		public void ReportProgress(int percentProgress)
		{
			this.ReportProgress(percentProgress, null);
		}
		public void ReportProgress(int percentProgress, object userState)
		{
			if (_ProgressChanged != null)
			{
				ISynchronizeInvoke obj = _ProgressChanged.Target as ISynchronizeInvoke;
				if (InvokeRequired(obj))
				{
					obj.BeginInvoke(_ProgressChanged, new object[] { this, new ProgressChangedEventArgs(percentProgress, userState) });
				}
			}
		}

		public void RunWorkerAsync()
		{
			this.RunWorkerAsync(null);
		}

		public void RunWorkerAsync(object argument)
		{
			if (DoWork != null)
			{
				CreateThead();	//_thWorker = null で初期スレッドが設定されていない場合スレッドを設定する。スレッドが終了している場合スレッドを再設定する。
				if (DoWork == null)
				{
					throw new InvalidOperationException("DoWorkイベントが未設定です。");
				}
				if (IsBusy)
				{
					throw new InvalidOperationException("Busyです");
				}
				_thWorker.Start(argument);
			}
		}

		//_thWorker = null で初期スレッドが設定されていない場合スレッドを設定する。スレッドが終了している場合スレッドを再設定する。
		//trueは作成時、falseは既に作成されている。
		//_thWorker = null or _thWorker.ThreadState = Stopped の場合、
		//初期化する
		bool CreateThead()
		{
			bool r = false;
			bool f = false;
			if (_thWorker == null)
			{
				f = true;
			}
			else if ((_thWorker.ThreadState & ThreadState.Stopped) == ThreadState.Stopped)
			{
				f = true;
				_thWorker = null;
			}
			if (f)
			{
				_thWorker = new Thread(ThreadFunc);
				_thWorker.SetApartmentState(ApartmentState.STA);
				_thWorker.IsBackground = true;
				_thWorker.CurrentCulture = Thread.CurrentThread.CurrentCulture;
				_thWorker.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
				r = true;
			}
			return r;
		}
	}
}
