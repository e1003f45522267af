/*
 * Base event loop for player worker threads. Initialize puts the critical handle in front of the
 * derived class's events. Run calls Install, then repeatedly waits, lets WaitEvent set flags in
 * EventTable, and calls each flagged EventListener in index order, until the critical handle
 * signals. An exception ends the loop and raises the fatal error flag, and Uninstall always runs.
 */
using System;
using System.Threading;
using System.Security.Permissions;
using Zalnodor.Music.Types;

namespace Zalnodor.Utility
{
	internal abstract class DaemonThread : IRunnable
	{
		private EventWaitHandle[] _eventList;
		private ThreadSharedData<bool> _fatalErrorNotify;

		public abstract void Install();
		public abstract void Uninstall();
		public abstract int GetTimeoutTime();
		public abstract void WaitEvent(EVENT_WAIT_RESULT waitResult);
		public abstract bool[] EventTable { get; }
		public abstract EVENT_LISTENER[] EventListener { get; }

		/// <summary>
		/// Daemon threadの初期化
		/// </summary>
		/// <param name="critical">クリティカルイベント</param>
		/// <param name="events">イベントリスト：優先順位が早い順に並べる</param>
		/// <param name="fatalErrorNotify">fatal error flag</param>
		public void Initialize(EventWaitHandle critical, EventWaitHandle[] events, ThreadSharedData<bool> fatalErrorNotify)
		{
			_eventList = new EventWaitHandle[1 + events.Length];
			// Index 0 is reserved, so WaitAny returning 0 is the stop signal.
			_eventList[0] = critical;
			for (int i = 0; i < events.Length; ++i)
			{
				_eventList[i + 1] = events[i];
			}

			_fatalErrorNotify = fatalErrorNotify;
		}

		/// <summary>
		/// Daemon threadの実行
		/// </summary>
		/// <param name="o"></param>
		public void Run(object o)
		{
			try
			{
				Install();

				while (waitEvent()) // イベント待ち
				{
					//  優先順位が高い順(0から順番に実行) //続けてactionしても大丈夫なの？
					for (int i = 0; i < EventTable.Length; ++i)
					{
						if (EventTable[i])
						{
							// A listener that returns false stays flagged and is called again on
							// the next turn.
							EventTable[i] = !(EventListener[i]()); // trueが返ってきたら処理済み
						}
					}
				}
			}
			// アクセス拒否など捉えられない例外もありそうだが・・・
			catch (PlayerException pe)
			{
				handlingException(pe);
			}
			catch (Exception e)
			{
				ExceptionLog.Write(e);
				notifyException(e);
			}
			finally
			{
				Uninstall();
			}
		}

		/// <summary>
		/// 何かのシグナル状態なったときに派生クラスに通知が行く
		/// </summary>
		private bool waitEvent()
		{
			EVENT_WAIT_RESULT waitResult = EVENT_WAIT_RESULT.EVENT_NORMAL;
			int timeout = GetTimeoutTime();

			// A timeout of 0 skips waiting and counts as a timeout, so the loop polls without
			// blocking.
			if (timeout == 0)
			{
				waitResult = EVENT_WAIT_RESULT.EVENT_WAIT_TIMEOUT;
			}
			else
			{
				int tmpResult = WaitHandle.WaitAny(_eventList, timeout, false);

				if (tmpResult == 0) // クリティカルイベントで抜けてきたときは終了
				{
					return false;
				}
				// 0x102 is WaitHandle.WaitTimeout (258).
				if (0x102 == tmpResult) // WAIT_TIMEOUT
				{
					waitResult = EVENT_WAIT_RESULT.EVENT_WAIT_TIMEOUT;
				}
			}

			WaitEvent(waitResult);
			return true;
		}

		private void handlingException(PlayerException e)
		{
			bool isMsgOutput = true;
			// A reason of NONE is not logged, but the fatal flag is still set.
			if (e != null && PlayerErrorReason.PLAYER_ERROR_REASON_NONE == e.ErrorReason)
			{
				isMsgOutput = false;
			}
			if (isMsgOutput)
			{
				ExceptionLog.Write(e);
			}

			notifyException(e);
		}

		private void notifyException(Exception e)
		{
			// The exception itself is not passed on; only the flag is set.
			_fatalErrorNotify.Set(true);
		}

	}
}
