/*
 * Runs QuickTime work in a second copy of this executable and reaches it through .NET Remoting
 * over IPC. The constructor registers an IPC client channel and maps QTMLRemoteObject to the
 * server's URL. StartServer launches the child with "/server name parentId", and ServerMain is the
 * child's side, serving a singleton QTMLRemoteObject until told to stop. Stopping goes through a
 * named manual-reset event, "{name}_Exit", created by the parent. A child exit while the Exited
 * handler is attached runs _restartHandler, which restarts the child unless three exits already
 * happened within the last minute.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;
using System.Windows.Forms;
using Zalnodor.Utility;

namespace Zalnodor.Music.File.QTML
{
    /// <summary>
    /// QTMLの処理を行うサーバプロセスを起動・監視し、
    /// リモート呼び出しの接続先を登録する
    /// </summary>
    class QTDecodeRemoteController : IDisposable
    {
        /// <summary>
        /// サーバプロセスの異常終了時など
        /// </summary>
        public class ServerException : ApplicationException { }

        #region メンバ

        // サーバ名
        private readonly string _serverName;
        // サーバ終了イベント
        private readonly EventWaitHandle _evExit;

        // サーバプロセス
        private Process proc = null;

        // シャットダウン履歴
        private List<DateTime> _shutdownTimeList = new List<DateTime>();

        /// <summary>
        /// Guards proc and _shutdownTimeList. Monitor locks are re-entrant, so _restartHandler can
        /// call StartServer while holding this lock.
        /// </summary>
        private object oLock = new object();

        // 再起動チェック用
        private EventWaitHandle _evRestarted = new EventWaitHandle(false, EventResetMode.ManualReset);

        #endregion

        #region コンストラクタ
        /// <summary>
        /// The named exit event must exist before any child starts, because ServerMain opens it
        /// with OpenExisting, which throws if it is missing.
        /// </summary>
        public QTDecodeRemoteController(string serverName)
        {
            lock (oLock)
            {
                // サーバ名を登録
                _serverName = serverName;
                // リモートシャットダウン通知用
                _evExit = new EventWaitHandle(false, EventResetMode.ManualReset,
                    string.Format("{0}_Exit", _serverName));

                // 通信チャンネルを登録
                ChannelServices.RegisterChannel(new IpcClientChannel(), true);
                // クライアントで生成するオブジェクトを定義
                RemotingConfiguration.RegisterWellKnownClientType(
                        typeof(QTMLRemoteObject), string.Format("ipc://{0}/{1}", _serverName, typeof(QTMLRemoteObject).FullName));
            }
        }
        #endregion

        #region 公開メソッド

        /// <summary>
        /// プロセスを起動する
        /// </summary>
        public void StartServer()
        {
            lock (oLock)
            {
                // The exit event is manual-reset and stays signalled after an earlier stop or
                // restart. It is reset before launching; otherwise the new child would find it set
                // and end at once.
                using (Process parent = Process.GetCurrentProcess())
                {
                    // リモートシャットダウン受け入れ待機を初期化
                    _evExit.Reset();
                    // 終了イベントの受け皿を初期化
                    proc = null;

                    // サーバ起動引数を作成
                    Process server = new Process();
                    // サーバ2プロセスとして自分自身を実行
                    server.StartInfo.FileName = Environment.GetCommandLineArgs()[0];
                    // サーバ起動引数を設定
                    server.StartInfo.Arguments = string.Format("/server {0} {1}", _serverName, parent.Id);
                    // The arguments carry this process's ID so the child can also stop when this
                    // process exits.
                    server.Start();

                    // サーバプロセスの終了を監視する
                    proc = server;
                    server.EnableRaisingEvents = true;
                    proc.Exited += _restartHandler;
                }
            }
        }

        /// <summary>
        /// サーバプロセスの異常終了ハンドラ
        /// </summary>
        private void _restartHandler(object sender, EventArgs args)
        {
            // _evRestarted is set on both outcomes, so a waiting RestartServer wakes whether or
            // not the child came back.
            lock (oLock)
            {
                // 現時刻
                DateTime now = DateTime.Now;
                // 一分
                TimeSpan oneMinute = TimeSpan.FromSeconds(60.0);

                // 一分間のシャットダウン回数をカウント
                int i = 0;
                // Drops entries a minute or older. Example: exits at 0 s, 20 s and 40 s each
                // restart the child. A fourth exit at 50 s finds three recent entries and gives
                // up, while a fourth at 65 s would first drop the 0 s entry and restart.
                while (i < _shutdownTimeList.Count)
                {
                    DateTime t = _shutdownTimeList[i];
                    TimeSpan elapsed = now.Subtract(t);
                    if (0 <= elapsed.CompareTo(oneMinute))
                    {
                        _shutdownTimeList.RemoveAt(i);
                    }
                    else
                    {
                        ++i;
                    }
                }

                if (_shutdownTimeList.Count < 3)
                {
                    // 3回未満のシャットダウンであれば再起動
                    _shutdownTimeList.Add(now);
                    StartServer();
                }
                else
                {
                    // 異常終了のイベントを解除
                    if (proc != null)
                    {
                        // Gives up: the handler is detached and proc is cleared, which
                        // RestartServer reads as a failure.
                        proc.EnableRaisingEvents = false;
                        proc.Exited -= _restartHandler;
                        proc.Dispose();
                    }
                    proc = null;
                }

                // 再起動処理が完了したので、待機ハンドルにシグナルを送信
                _evRestarted.Set();
            }
        }

        /// <summary>
        /// プロセスを停止する
        /// </summary>
        public void StopServer()
        {
            // 終了ハンドラを解除
            Process myServerProc = null;
            // proc is read under the lock, but the wait below happens outside it, so the lock
            // isn't held for up to 10 seconds.
            lock (oLock)
            {
                myServerProc = proc;
            }

            if (myServerProc == null) return;

            // The handler is detached before exit is signalled, so this deliberate stop isn't
            // counted as an exit and restarted.
            myServerProc.EnableRaisingEvents = false;
            myServerProc.Exited -= _restartHandler;
            // リモートシャットダウン
            _evExit.Set();
            // サーバ終了待ち
            if (!myServerProc.WaitForExit(10000))
            {
                // Kill can throw if the process ends between the timeout and the call; any
                // exception is ignored and the process is disposed anyway.
                try
                {
                    myServerProc.Kill();
                }
                catch (Exception)
                {
                }
            }

            // サーバプロセスの開放
            myServerProc.Dispose();

            lock (oLock)
            {
                proc = null;
            }
        }

        /// <summary>
        /// リソースとメモリの解放を行う
        /// </summary>
        public void Dispose()
        {
            StopServer();
        }


        public bool RestartServer()
        {
            bool isSuccess = true;

            // サーバプロセスを一旦終了
            Process myServerProc = null;
            lock (oLock)
            {
                myServerProc = proc;
            }

            if (myServerProc == null) return false;

            // 再起動を待受ける
            _evRestarted.Reset();
            // The Exited handler stays attached here, so the child's exit runs _restartHandler,
            // which starts a new child and sets _evRestarted. The event was reset just before, so
            // an earlier signal isn't taken for this restart.
            _evExit.Set();
            if (!myServerProc.WaitForExit(10000))
            {
                // QTMLの強制解放
                ExceptionLog.Write("RestartServer Server kill.");
                try
                {
                    myServerProc.Kill();
                }
                catch (Exception)
                {
                }
            }

            // 再起動待受け
            if (!_evRestarted.WaitOne(10000))
            {
                // Waits up to 10 seconds for the exit plus 10 seconds for the restart signal;
                // returns false if the handler didn't run in time.
                ExceptionLog.Write("RestartServer Restart timeout.");
                return false;
            }

            // 改めてサーバプロセスのステータスを取得
            lock (oLock)
            {
                // proc is null when _restartHandler reached the three-exits-per-minute limit.
                if (proc == null)
                {
                    // 再起動に失敗したのでこのまま終了
                    ExceptionLog.Write("RestartServer Server stopped.");
                    return false;
                }
            }
            return isSuccess;
        }
        #endregion

        #region サーバープロセス

        // サーバ用メインメソッド
        public static void ServerMain(string[] args)
        {
            if (args.Length < 3) return;
            if (args[0] != "/server") return;

            string serverName = args[1];
            string parentId = args[2];

            // int.Parse throws on a non-numeric ID, and GetProcessById throws if the parent is no
            // longer running.
            using (Process parentProc = Process.GetProcessById(int.Parse(parentId)))
            {
                EventWaitHandle evParentExit = EventWaitHandle.OpenExisting(string.Format("{0}_Exit", args[1]));
                // An unnamed local event set from the parent's Exited, so the child also ends if
                // the parent exits without signalling the named event.
                EventWaitHandle evParentShutdown = new EventWaitHandle(false, EventResetMode.ManualReset);
                parentProc.EnableRaisingEvents = true;
                parentProc.Exited += delegate
                {
                    evParentShutdown.Set();
                };

                ChannelServices.RegisterChannel(new IpcServerChannel(serverName), true);
                RemotingConfiguration.RegisterWellKnownServiceType(
                    typeof(QTMLRemoteObject), typeof(QTMLRemoteObject).FullName, WellKnownObjectMode.Singleton);
                try
                {
                    // TerminateQuickTime runs in the finally block even if initialisation or the
                    // wait throws.
                    QTMLWrapper.InitializeQuickTime();
                    //-----終了要求または親プロセスの終了を待つ
                    WaitHandle.WaitAny(new WaitHandle[] { evParentExit, evParentShutdown });
                }
                finally
                {
                    QTMLWrapper.TerminateQuickTime();
                }
            }
        }
        #endregion
    }
}
