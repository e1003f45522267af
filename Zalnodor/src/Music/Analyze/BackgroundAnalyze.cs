/*
 * Runs one worker thread that repeatedly takes a song still pending analysis from the master
 * database, analyzes its audio file, writes the outcome back as song attribute 1001/0 and reports
 * start, progress, per-file results and the end of a batch to a form. Four manual-reset events
 * coordinate it with callers: running (set by Start(true) or Resume, cleared by Suspend), stop
 * (set by Stop), waiting (held set by the worker while it blocks idle), and a handshake event for
 * the per-file notification. Start must be called first to create the thread, and Stop signals it
 * and then joins it. The progress counters and the batch flag are shared between the worker and
 * the public progress methods. ResetProgress closes a batch and raises the completed event.
 * GetAnalyzeFile is virtual so a subclass can choose which song comes next.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Data;
using System.Windows.Forms;
using Zalnodor.Music.Database;
using Zalnodor.Music.Types;
using Zalnodor.Music.File;
using Zalnodor.Utility;

namespace Zalnodor.Music.Analyze
{
    /// <summary>
    /// バックグラウンドで波形と特徴解析処理を行う
    /// </summary>
    public class BackgroundAnalyze
    {
        /// <summary>
        /// バックグラウンド解析開始通知
        /// </summary>
        public delegate void AnalyzeStartNotifyEventHandler(object sender, AnalyzeStartNotifyEventArgs e);
        /// <summary>
        /// バックグラウンド解析状態通知
        /// </summary>
        public delegate void StatusNotifyEventHandler(object sender, StatusNotifyEventArgs e);
        /// <summary>
        /// バックグラウンド解析完了通知
        /// </summary>
        public delegate void AnalizFinishedFileNotifyEventhandler(object sender, AnalizFinishedFileNotifyEventArgs e);
        /// <summary>
        /// バックグラウンド解析完了通知
        /// </summary>
        public delegate void AnalyzeCompletedEventHandler(object sender, EventArgs e);

        #region スレッド用

        /// <summary>スレッド開始終了処理用同期管理クラス</summary>
        private static readonly object _ClassLock = new object();

        #endregion

        #region スレッドの管理用

        /// <summary>解析thread</summary>
        private Thread _backgroungThread;
        /// <summary>解析実行状態の同期管理用</summary>
        private EventWaitHandle _ewhRunning;
        /// <summary>解析終了要求の同期管理用</summary>
        private EventWaitHandle _ewhStop;
        /// <summary>停止完了の同期管理用</summary>
        private EventWaitHandle _ewhWaiting;
        /// <summary>解析停止要求を検出する為の同期管理用</summary>
        private EventWaitHandle _ewhWaitForMainForm;

        #endregion

        /// <summary>
        /// 解析開始通知
        /// </summary>
        public event AnalyzeStartNotifyEventHandler OnAnalyzeStartNotify = new AnalyzeStartNotifyEventHandler((object sender, AnalyzeStartNotifyEventArgs arg) => { return; });
        /// <summary>
        /// 解析状態通知
        /// </summary>
        public event StatusNotifyEventHandler OnStatusNotify = new StatusNotifyEventHandler((object sender, StatusNotifyEventArgs arg) => { return; });
        /// <summary>
        /// 解析完了通知
        /// </summary>
        public event AnalizFinishedFileNotifyEventhandler OnAnalizeFinishedFilesNotify = new AnalizFinishedFileNotifyEventhandler((object sender, AnalizFinishedFileNotifyEventArgs arg) => { return; });
        /// <summary>
        /// 解析処理終了通知
        /// </summary>
        public event AnalyzeCompletedEventHandler OnAnalyzeCompleted = new AnalyzeCompletedEventHandler((object sender, EventArgs arg) => { return; });

        /// <summary>
        /// 解析例外時の対処方法を決める
        /// </summary>
        /// <remarks>
        /// 解析スレッド上で例外が発生した場合、<br />
        /// ExceptionCallbackに設定された関数を呼び出します。<br />
        /// この関数が例外を処理した場合は、trueを、処理していない場合はfalseを返します。<br />
        /// trueの場合は解析スレッドをそのまま継続し、falseの場合は解析失敗として扱います。<br />
        /// </remarks>
        public FunctionDelegate<bool, BackgroundAnalyze, string, Exception> ExceptionCallback = new FunctionDelegate<bool, BackgroundAnalyze, string, Exception>(
            (BackgroundAnalyze sender, string fileName, Exception exception) =>
            {
                // Returning false means any exception other than OutOfMemoryException is logged
                // and recorded as a failed analysis, unless the caller replaces this callback.
                return false;
            });

        /// <summary>
        /// Placeholder tracer that the constructor replaces, so tracing works from the first call
        /// made on the instance.
        /// </summary>
        protected ITraceObject _trace = new NonTraceObject();

        /// <summary>
        /// スレッド開始
        /// </summary>
        /// <param name="parent">通知用Form</param>
        /// <param name="dataBaseInstance">曲検索用DBインスタンス</param>
        public BackgroundAnalyze(Form parent, IMasterDatabase2 dataBaseInstance)
        {
            // Field initializers run before this body, so the tracer is named
            // "BackgroundAnalyzeThread" here; a subclass that changes _threadName must create its
            // tracer again itself.
            _trace = new TraceObject(_threadName);
            _parentForm = parent;
            _dbMaster = dataBaseInstance;
            // Running starts unset, so a newly created thread idles in its wait until Start(true)
            // or Resume is called.
            _ewhRunning = new EventWaitHandle(false, EventResetMode.ManualReset);
            _ewhStop = new EventWaitHandle(false, EventResetMode.ManualReset);
            _ewhWaiting = new EventWaitHandle(false, EventResetMode.ManualReset);
            // Starts set, which means no finished-file notification is pending;
            // AnalizFinishedFileNotifyEvent resets it before each notification and waits for it to
            // be set again.
            _ewhWaitForMainForm = new EventWaitHandle(true, EventResetMode.ManualReset);
        }

        /// <summary>
        /// バックグラウンド解析スレッドを有効にする
        /// </summary>
        /// <param name="bRun">true:バックグラウンド解析処理実行 false:バックグラウンド解析処理停止</param>
        public void Start(bool bRun)
        {
            using (_trace.AutoTrace())
            {
                // The run state is applied even when the thread already exists, so Start(true) on
                // a live instance acts as Resume and Start(false) acts as Suspend.
                if (bRun)
                {
                    _ewhRunning.Set();
                }
                else
                {
                    _ewhRunning.Reset();
                }
                // Stop leaves the stop event set; it must be cleared before a new thread starts,
                // or the new thread's first wait would return 0 and it would end at once.
                _ewhStop.Reset();
                // After Stop the reference is null, so only the first Start, or a Start after
                // Stop, creates a thread.
                if (_backgroungThread != null)
                {
                    // 既存のスレッドが存在している
                    return;
                }
                _backgroungThread = new Thread(new ThreadStart(AnalyzeThread));
                _backgroungThread.Priority = ThreadPriority.Normal;
                _backgroungThread.Name = _threadName;
                // The apartment state can only be set before Start, so this order is required.
                _backgroungThread.SetApartmentState(ApartmentState.STA);
                _backgroungThread.Start();
            }
        }

        /// <summary>
        /// バックグラウンド解析スレッドを停止しスレッドの終了を待つ
        /// </summary>
        public void Stop()
        {
            using (_trace.AutoTrace())
            {
                if (_backgroungThread != null)
                {
                    // Setting stop makes the worker's wait return index 0 and end the loop, makes
                    // the progress callback cancel the current file, and releases a pending
                    // finished-file wait.
                    _ewhStop.Set();
                    // Waits up to 10 seconds for the loop to end; a thread still running after
                    // that is aborted, and the abort is caught and logged at the end of
                    // AnalyzeThread.
                    if (!_backgroungThread.Join(new TimeSpan(0, 0, seconds: 10)))
                    {
                        _backgroungThread.Abort();
                    }
                    // Clearing the reference lets a later Start create a fresh thread.
                    _backgroungThread = null;
                }
            }
        }

        /// <summary>
        /// 処理の再開
        /// </summary>
        public void Resume()
        {
            using (_trace.AutoTrace())
            {
                _ewhRunning.Set();
            }
        }

        /// <summary>
        /// 処理を中断
        /// </summary>
        public void Suspend()
        {
            using (_trace.AutoTrace())
            {
                // Only clears the flag; the worker notices it after its next file lookup, in the
                // next progress callback, or at its next wait.
                _ewhRunning.Reset();
            }
        }

        /// <summary>
        /// 処理を中断してスレッド状態を待つ
        /// </summary>
        public void SusupendAndWait()
        {
            using (_trace.AutoTrace())
            {
                Suspend();
                // Returns once the worker reports that it is idle (waiting set inside
                // _SignalWaitAny), which is immediate if it is already idle; if stop is signalled
                // first (index 0), the caller gets a ThreadInterruptedException instead.
                if (WaitHandle.WaitAny(new EventWaitHandle[] { _ewhStop, _ewhWaiting }) == 0)
                {
                    throw new ThreadInterruptedException();
                }
            }
        }

        /// <summary>
        /// バックグラウンド解析処理を中断した状態であるかどうかを示す値を取得する
        /// </summary>
        public bool IsSusspend { get { return (!_ewhRunning.WaitOne(0, false)); } }
        /// <summary>
        /// バックグラウンド解析スレッドの終了処理中かどうかを示す値を取得する
        /// </summary>
        public bool IsStopping { get { return (_ewhStop.WaitOne(0, false)); } }

        /// <summary>
        /// Returns the index of the first signalled handle, and keeps waitSignal set only while it
        /// actually blocks, so other threads can tell that the worker is idle.
        /// </summary>
        private static int _SignalWaitAny(EventWaitHandle waitSignal, WaitHandle[] waitHandles)
        {
            // A zero-timeout poll comes first: if a handle is already signalled, the index is
            // returned at once and waitSignal is never touched.
            int ret = WaitHandle.WaitAny(waitHandles, 0, false);
            // Example with {stop, running}: stop unset and running set gives 1, so the loop runs;
            // stop set gives 0 whether or not running is set, because WaitAny reports the lowest
            // signalled index.
            if (ret != WaitHandle.WaitTimeout)
            {
                return ret;
            }
            waitSignal.Set();
            try
            {
                return WaitHandle.WaitAny(waitHandles);
            }
            finally
            {
                // Cleared in finally, so an abort or an exception during the wait never leaves the
                // worker marked as idle.
                waitSignal.Reset();
            }
        }

        protected string _threadName = "BackgroundAnalyzeThread";
        /// <summary>
        /// One analyzer instance is reused for every file processed on this thread.
        /// </summary>
        SongAnalyze _songAnalyze = new SongAnalyze();

        /// <summary>
        /// バックグラウンド波形・特徴解析スレッド実体
        /// </summary>
        private void AnalyzeThread()
        {
            using (_trace.AutoTrace())
            {
                try
                {
                    // Reused across iterations; GetAnalyzeFile overwrites only the fields it
                    // reaches, so on an early FileNotFound some fields keep their earlier values.
                    AnalyzeFileInfo fileInfo = new AnalyzeFileInfo();
                    SongAnalyze.AnalyzedData analyzedData = new SongAnalyze.AnalyzedData();
                    // The last reported percentage; it is shared with the progress lambda and is
                    // not reset between files.
                    int percentage = -1;

                    // Stop must be at index 0 so it takes precedence over running when both are
                    // set.
                    var waitHandles = new EventWaitHandle[] { _ewhStop, _ewhRunning };
                    // 解析成功・失敗の連続発生をガードするためのカウンタ(メモリ保護とスレッド終了防止)
                    int fail_secure = 0;
                    // The loop body runs only while the wait returns 1, that is, while running is
                    // set and stop is not.
                    while (_SignalWaitAny(_ewhWaiting, waitHandles) > 0)
                    {
                        // The lock is static, so all instances, subclasses included, run at most
                        // one analysis step at a time.
                        lock (_ClassLock)
                        {
                            using (_trace.AutoTrace("Thread LOOP"))
                            {
                                // On the first lookup of a batch this also fixes the batch size
                                // through SetMaxProgressValue.
                                AnalysisFileStatus result = GetAnalyzeFile(ref fileInfo);
                                // Checked after the lookup, so a Suspend or Stop that arrived
                                // during it drops this file; continue goes back to the wait, which
                                // then blocks or ends the loop.
                                if (IsStopping || IsSusspend)
                                {
                                    continue;
                                }

                                // Nothing is pending: the batch is closed (raising the completed
                                // event if one was active), memory is probed, and the worker
                                // suspends itself until Resume or Start(true).
                                if (result == AnalysisFileStatus.NoAnalysisFile)
                                {
                                    _trace.Trace("--NoAnalysisFile--");
                                    ResetProgress();
                                    try
                                    {
                                        // Asks for 1 MB of headroom; InsufficientMemoryException
                                        // leads to a forced collection before going idle.
                                        using (new System.Runtime.MemoryFailPoint(1))
                                        {
                                            // ok!! もう大丈夫だね。
                                        }
                                    }
                                    catch (InsufficientMemoryException)
                                    {
                                        GC.Collect();
                                    }
                                    catch (NotImplementedException)
                                    {
                                        // Mono has no MemoryFailPoint: no reservation to try.
                                    }
                                    Suspend();
                                    continue;
                                }

                                _trace.Trace("Start Analyze [FilePath={0}]", fileInfo.filePath);
                                //リアルタイム解析ではDispose不要
                                DataView viewSong = new DataView();
                                // A DataView follows later changes to its table, so viewSong.Count
                                // drops to 0 if the song row is deleted while it is being
                                // analyzed.
                                viewSong.Table = _MasterDatabaseAccessor2.GetTable(_dbMaster, "T_SONG_MASTER");
                                // Single quotes are doubled for the filter expression and null
                                // becomes empty; for example, the ID a'b gives SONG_ID='a''b'.
                                viewSong.RowFilter = string.Format("SONG_ID='{0}'", (fileInfo.songID ?? string.Empty).Replace("'", "''"));
                                // The file path is passed as the name argument of the start
                                // notification.
                                AnalizeStartNotifyEvent(fileInfo.songID, fileInfo.filePath);

                                // 楽曲解析
                                bool isPass = false;
                                bool analyzeCanceled = false;
                                // For FileNotFound, analysis is skipped with isPass and
                                // analyzeCanceled both false, so the song is recorded as a failure
                                // below.
                                if (result == AnalysisFileStatus.FileFound)
                                {
                                    try
                                    {
                                        Zalnodor.Utility.SafeTick notifyInterval = new Utility.SafeTick();
                                        // The lambda receives (now, max) progress values, and
                                        // returning false from it makes the analyzer abandon the
                                        // file.
                                        isPass = _songAnalyze.AnalyzeOnePath(true, fileInfo.filePath, fileInfo.fileSize, fileInfo.duration, fileInfo.sampligRate, fileInfo.channel, fileInfo.genreName, ref analyzedData,
                                            (int now, int max) =>
                                            {
                                                // Stop or Suspend cancels the file: no database
                                                // write is made and a Canceled result is sent.
                                                if (IsStopping || IsSusspend)
                                                {
                                                    _trace.Trace("解析の中断");
                                                    analyzeCanceled = true;
                                                    return false;
                                                }
                                                // The song row has been deleted during analysis, so
                                                // the result would have nowhere to go.
                                                if (viewSong.Count < 1)
                                                {
                                                    _trace.Trace("解析中楽曲の削除");
                                                    analyzeCanceled = true;
                                                    return false;
                                                }
                                                // Posts only when the value changed and more than
                                                // 100 ticks have passed since the last post; for
                                                // example, now=37 after 36 with TickCount 150 posts,
                                                // and with TickCount 50 it waits.
                                                if (percentage != now && 100 < notifyInterval.TickCount)
                                                {
                                                    // The unique file ID is passed as the songId
                                                    // argument, and now is reported as the percentage.
                                                    StatusNotifyEventArgs e = new StatusNotifyEventArgs(fileInfo.filePath, fileInfo.masterSongID, now, _nowAnalyzedFiles, _maxAnalysisFiles);
                                                    // BeginInvoke only queues the handler on the form's
                                                    // thread, so analysis is never blocked by the UI.
                                                    _parentForm.BeginInvoke(OnStatusNotify, new object[] { this, e });
                                                    percentage = now; // スレッド間の非同期が発生する可能性もあるが、非常に小さいので許可する。
                                                    notifyInterval.Reset();
                                                }
                                                return true;
                                            });
                                    }
                                    catch (OutOfMemoryException x)
                                    {
                                        // fail_secure counts back-to-back out-of-memory failures;
                                        // on the second one a FatalError result is sent and break
                                        // leaves the while loop, which ends the thread.
                                        if (0 < fail_secure)
                                        {
                                            AnalizFinishedFileNotifyEvent(BackAnalyisResult.FatalError, fileInfo.songID, fileInfo.songName, 0, 0, fileInfo.targetID, fileInfo.masterSongID, fileInfo.re_analyze);
                                            // メモリ不足を2回発生したらスレッド終了する。
                                            break;
                                        }
                                        else
                                        {
                                            // First occurrence: log it, collect, count it, and go
                                            // round again; nothing was written for this song, so
                                            // the next lookup is made against an unchanged table.
                                            ExceptionLog.Write(x, "Recover OutOfMemory@BackgroundAnalyze");
                                            // 初回はなんとかリカバリしてみる。
                                            GC.Collect();
                                            fail_secure++;
                                            // 解析処理をもう一度実行する。
                                            continue;
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        // A true result skips the database write, the notification
                                        // and the fail_secure reset; otherwise the exception is
                                        // logged and the song falls through as a failure.
                                        if (ExceptionCallback != null && ExceptionCallback(this, fileInfo.filePath, e))
                                        {
                                            // 対処済み:解析スレッド継続
                                            continue;
                                        }
                                        _trace.Trace("解析中の例外");
                                        ExceptionLog.Write(e, "BackgroundAnalyzeThread : AnalyzeOnePath Exception Error [MSG={0}",e.Message);
                                    }
                                }

                                // Reached after every attempt that did not go back round, so only
                                // out-of-memory failures with nothing in between count as
                                // consecutive.
                                fail_secure = 0;    // 連続フェイルのカウンタを初期化する。

                                // 解析結果を記録
                                if (isPass)
                                {
                                    // 解析済フラグ更新
                                    AnalyzedFileCountIncrement();
                                    // When the row was deleted, the write is skipped but Successed
                                    // is still reported.
                                    if (0 < viewSong.Count)
                                    {
                                        try
                                        {
                                            // The transaction is disposed before the lock is
                                            // released, because using blocks dispose in reverse
                                            // order.
                                            using (_dbMaster.Lock())    // the database's own order: its lock, then the transaction's
                                            using (IDbTransaction trans = _dbMaster.BeginTrans())
                                            {
                                                // The value 2 in slot 3 is what both lookups test
                                                // (INT_VALUE4 <> 2 in the filter, INT_VALUE[3] != 2
                                                // per song), so writing it removes the song from the
                                                // pending set.
                                                _dbMaster.SetSongAtt(fileInfo.songID, 1001, 0,
                                                    new int[] { analyzedData.CategoryID, 0, analyzedData.ZapPos, 2, 0 }, // 解析完了
                                                    null);
                                                // Commit is reached only if SetSongAtt did not
                                                // throw; a throw is logged below, and the result
                                                // notification is still sent.
                                                trans.Commit();
                                                _trace.Trace("解析成功");
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            ExceptionLog.Write(e, "BackgroundAnalyze - dbMaster.SetSongAtt");
                                        }
                                    }
                                    // 解析完了通知
                                    AnalizFinishedFileNotifyEvent(BackAnalyisResult.Successed, fileInfo.songID, fileInfo.songName, analyzedData.CategoryID, analyzedData.ZapPos, fileInfo.targetID, fileInfo.masterSongID, fileInfo.re_analyze);
                                }
                                else if (!analyzeCanceled)
                                {
                                    // 解析済フラグ更新(エラーマーク)
                                    if (0 < viewSong.Count)
                                    {
                                        try
                                        {
                                            using (_dbMaster.Lock())    // the database's own order: its lock, then the transaction's
                                            using (IDbTransaction trans = _dbMaster.BeginTrans())
                                            {
                                                // 解析状態反映
                                                _dbMaster.SetSongAtt(fileInfo.songID, 1001, 0, null, null);
                                                trans.Commit();
                                                _trace.Trace("解析エラー");
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            ExceptionLog.Write(e, "BackgroundAnalyze - dbMaster.SetSongAtt");
                                        }
                                    }
                                    // Failures report zero for category and zap position.
                                    AnalizFinishedFileNotifyEvent(BackAnalyisResult.Failed, fileInfo.songID, fileInfo.songName, 0, 0, fileInfo.targetID, fileInfo.masterSongID, fileInfo.re_analyze);
                                }
                                else
                                {
                                    // A cancel writes nothing, so the song's attribute stays as it
                                    // was and the song stays pending if its row still exists.
                                    AnalizFinishedFileNotifyEvent(BackAnalyisResult.Canceled, fileInfo.songID, fileInfo.songName, 0, 0, fileInfo.targetID, fileInfo.masterSongID, fileInfo.re_analyze);
                                    _trace.Trace("解析キャンセル");
                                }
                            }
                        }
                    }
                }
                catch (ThreadAbortException e)
                {
                    // Reached when Stop aborts the thread after its timeout; the exception is
                    // logged and the thread ends.
                    ExceptionLog.Write(e, "AnalyzeThread : ThreadAbortException");
                }
            }
        }

        /// <summary>解析ファイル検索状態</summary>
        protected enum AnalysisFileStatus
        {
            /// <summary>ファイルが見つからない</summary>
            FileNotFound,
            /// <summary>解析対象ファイルを検出</summary>
            FileFound,
            /// <summary>解析未のファイルが存在しない</summary>
            NoAnalysisFile,
        }
        /// <summary>解析ファイル情報</summary>
        protected struct AnalyzeFileInfo
        {
            /// <summary>解析中楽曲のID</summary>
            internal string songID;
            /// <summary>解析中楽曲の名称</summary>
            internal string songName;
            /// <summary>解析対象のファイルパス</summary>
            internal string filePath;
            /// <summary>ファイルサイズ</summary>
            internal uint fileSize;
            /// <summary>再生時間</summary>
            internal uint duration;
            /// <summary>標本レート</summary>
            internal uint sampligRate;
            /// <summary>チャンネル数</summary>
            internal uint channel;

            /// <summary>解析対象のリムーバブルデバイスID</summary>
            internal uint targetID;

            /// <summary>解析対象楽曲の固有ID</summary>
            internal string masterSongID;

            /// <summary>解析対象楽曲のジャンル</summary>
            internal string genreName;

            /// <summary>解析しなおすか</summary>
            internal bool re_analyze;
        }
        /// <summary>解析対象ファイルを検索取得する</summary>
        /// <param name="targetID">リムーバブルデバイスのID</param>
        /// <param name="songID">検索する曲のSONG_ID</param>
        /// <param name="fileInfo">解析ファイル情報</param>
        /// <returns>ファイルの検索状態</returns>
        protected virtual AnalysisFileStatus GetAnalyzeFile(uint targetID, string songID, ref AnalyzeFileInfo fileInfo)
        {
            // Looks up the song under the database lock, resolves its real file path, and copies
            // the audio properties into fileInfo.
            ISongInfo song = null;
            using (_dbMaster.Lock())
            {
                fileInfo.targetID = targetID;
                fileInfo.songID = songID;
                song = _dbMaster.FindSongByID(fileInfo.targetID, fileInfo.songID);
            }
            if (song == null)
            {
                // The song was not found; only targetID and songID were updated.
                return AnalysisFileStatus.FileNotFound;
            }
            ManagedPathContext context = ManagedPathContext.Create();
            ManagedFilePath xid = new ManagedFilePath(song.FILE_DIR.ManagedPath + song.FILE_NAME);
            // The path is resolved from the managed directory plus the file name; an empty result
            // means the file cannot be located, and the song is treated as not found.
            fileInfo.filePath = context.GetRealPath(xid);
            if (string.IsNullOrEmpty(fileInfo.filePath))
            {
                return AnalysisFileStatus.FileNotFound;
            }
            fileInfo.masterSongID = xid.UniqueID;
            fileInfo.songName = song.SONG_NAME;
            fileInfo.fileSize = (uint)song.FILE_SIZE;
            // DURATION is multiplied by 1000 before the cast; for example, 3.5 becomes 3500.
            fileInfo.duration = (uint)(song.DURATION * 1000);
            fileInfo.channel = (uint)song.SAMPLE_CH;
            fileInfo.sampligRate = (uint)song.SAMPLE_RATE;
            fileInfo.genreName = song.GENRE_NAME;
            // Ends up true unless some 1001/0 attribute has a value other than 2 in slot 3; a song
            // with no such attribute, or with 2 there, counts as re-analysis.
            fileInfo.re_analyze = true;
            foreach (SongAttribute sng in song.SONGATT)
            {
                if (sng.ATT_ID == 1001 && sng.ATT_SUB_ID == 0 && sng.INT_VALUE[3] != 2)
                {
                    fileInfo.re_analyze = false;
                }
            }
            return AnalysisFileStatus.FileFound;
        }
        /// <summary>
        /// 解析対象ファイルを検索取得する(DBベース)
        /// </summary>
        /// <param name="fileInfo">解析ファイル情報</param>
        /// <returns>ファイルの検索状態</returns>
        protected virtual AnalysisFileStatus GetAnalyzeFile(ref AnalyzeFileInfo fileInfo)
        {
            // Picks the first pending attribute row (ATT_ID=1001, ATT_SUB_ID=0, INT_VALUE4<>2) and
            // looks that song up by target and ID.
            DataTable attTable = _dbMaster.GetSongAttTable();
            string strAttFilter = string.Format("{0}={1} and {2}={3} and {4}<>{5}",
                "ATT_ID", 1001,
                "ATT_SUB_ID", 0,
                "INT_VALUE4", 2);
            using (_dbMaster.Lock())
            {
                DataRow[] attRows = attTable.Select(strAttFilter);
                // Called with the pending count on every lookup, but only the first call of a
                // batch takes effect; for example, with 5 pending the max stays 5 while rows drop
                // to 4, 3 and so on.
                SetMaxProgressValue(attRows.Length);
                if (attRows.Length < 1)
                {
                    return AnalysisFileStatus.NoAnalysisFile;
                }
                var row = attRows[0];
                // Unboxing needs the exact stored type, so TARGET_ID must hold an Int32, or an
                // InvalidCastException is thrown.
                fileInfo.targetID = (uint)(int)row["TARGET_ID"];
                fileInfo.songID = (string)row["SONG_ID"];
            }
            return GetAnalyzeFile(fileInfo.targetID, fileInfo.songID, ref fileInfo);
        }

        /// <summary>
        /// 解析開始を通知するイベント
        /// </summary>
        /// <param name="songId">曲ID</param>
        /// <param name="songName">曲名・ファイル名</param>
        private void AnalizeStartNotifyEvent(string songId, string songName)
        {
            // The notification is dropped and logged when the form is missing, has no handle yet,
            // or is disposed.
            if (_parentForm == null || !_parentForm.IsHandleCreated || _parentForm.IsDisposed)
            {
                ExceptionLog.Write("AnalizeStartNotifyEvent: Form is not available.");
                return;
            }
            try
            {
                AnalyzeStartNotifyEventArgs e = new AnalyzeStartNotifyEventArgs(songId, songName, _nowAnalyzedFiles, _maxAnalysisFiles);
                // Only queued on the form's thread; the short sleep then yields to other threads.
                _parentForm.BeginInvoke(OnAnalyzeStartNotify, new object[] { this, e });
                Thread.Sleep(5);
            }
            catch (Exception e)
            {
                ExceptionLog.Write(e, "AnalizeStartNotifyEvent");
            }
        }
        /// <summary>
        /// 解析完了を通知するイベント
        /// </summary>
        /// <param name="result">解析結果</param>
        /// <param name="songId">曲ID</param>
        /// <param name="songName">曲名・ファイル名</param>
        /// <param name="category">解析結果情報</param>
        /// <param name="bReAnalyze">解析対象だった場合、解析のやり直しがあるかどうか</param>
        private void AnalizFinishedFileNotifyEvent(BackAnalyisResult result, string songId, string songName, int category, int zapTime, uint targetID, string masterSongID, bool bReAnalyze)
        {
            // The counters are read at this moment, so the handler sees the progress as it stands
            // when the file finishes.
            var args = new AnalizFinishedFileNotifyEventArgs(result, songId, songName, category, zapTime, targetID, masterSongID, _nowAnalyzedFiles, _maxAnalysisFiles, bReAnalyze);
            // Runs off the worker thread: it invokes the handler on the form's thread and then
            // sets the given handle; exceptions are swallowed so the handle is always set.
            SubDelegate<EventWaitHandle> subFunction = (EventWaitHandle hWait) =>
            {
                try
                {
                    // Fromハンドルが有効のうちに解析完了通知する
                    if (_parentForm.IsHandleCreated && !_parentForm.IsDisposed)
                    {
                        // Invoke waits until the form's handler has run.
                        _parentForm.Invoke(OnAnalizeFinishedFilesNotify, new object[] { this, args });
                    }
                }
                catch (Exception)
                {
                }
                hWait.Set();
            };

            // Once stop is signalled, no finished-file notification is sent.
            if (!_ewhStop.WaitOne(0))
            {
                // 解析完了通知が出来る
                if (_ewhWaitForMainForm.WaitOne(0))
                {
                    // Set means the previous notification finished, so the same handle is reused.
                    _ewhWaitForMainForm.Reset();
                }
                else
                {
                    // Unset means an earlier notification is still pending (its wait was ended by
                    // stop); a new handle keeps that late Set from releasing this wait.
                    _ewhWaitForMainForm = new EventWaitHandle(false, EventResetMode.ManualReset);
                }
                // メインFormスレッドで実行を受け付けているかどうか
                // 非同期呼び出しで実行させる。
                subFunction.BeginInvoke(_ewhWaitForMainForm, null, null);
                // 解析完了通知が終わるか、解析停止要求が出た時点で処理を続ける
                WaitHandle.WaitAny(new EventWaitHandle[] { _ewhStop, _ewhWaitForMainForm });
            }
        }

        /// <summary>解析対象楽曲を加算する(非同期)</summary>
        /// <param name="addCount">追加楽曲数</param>
        public void AddMaxProgressValue(int addCount)
        {
            // 解析中のみ有効
            if (_analysisStart)
            {
                // Has effect only while a batch is active; outside a batch the next
                // SetMaxProgressValue sets the max anyway.
                _maxAnalysisFiles += addCount;
            }
        }
        /// <summary>解析対象楽曲数を加算する(非同期)</summary>
        /// <param name="addCount">追加解析数</param>
        public void AddProgressValue(int addCount)
        {
            // 解析中のみ有効
            if (_analysisStart)
            {
                _nowAnalyzedFiles += addCount;
            }
        }
        /// <summary>解析開始する(解析中は変更しない)</summary>
        /// <param name="max">解析対象曲数</param>
        protected void SetMaxProgressValue(int max)
        {
            // 解析中の解析対象曲数の変更はしない
            if (!_analysisStart)
            {
                // Marks a batch as active and fixes its size until ResetProgress.
                _analysisStart = true;
                _maxAnalysisFiles = max;
            }
        }
        /// <summary>解析済み楽曲数を加算する</summary>
        private void AnalyzedFileCountIncrement()
        {
            // 解析中のみ有効
            if (_analysisStart)
            {
                _nowAnalyzedFiles++;
            }
        }
        /// <summary>解析状態をリセットする</summary>
        public void ResetProgress()
        {
            // The completed event fires only when a batch was active, so repeated empty lookups do
            // not raise it again.
            if (_analysisStart)
            {
                AnalyzeCompletedEvent();
            }
            _analysisStart = false;
            _maxAnalysisFiles = 0;
            _nowAnalyzedFiles = 0;
        }
        /// <summary>
        /// 解析処理終了を通知する
        /// </summary>
        private void AnalyzeCompletedEvent()
        {
            // Non-null while the no-op handler from the field initializer is still attached.
            if (OnAnalyzeCompleted != null)
            {
                // The handler is marshalled only when the last subscribed target is a control;
                // otherwise it runs on the analysis thread. (Mono gives a combined delegate no Target.)
                Delegate[] handlers = OnAnalyzeCompleted.GetInvocationList();
                // For example, with subscribers [no-op, form handler], target is the form,
                // InvokeRequired is true on the worker thread, and the whole invocation list is
                // posted to the form's thread.
                ISynchronizeInvoke target = handlers[handlers.Length - 1].Target as ISynchronizeInvoke;
                if (target != null && target.InvokeRequired)
                {
                    target.BeginInvoke(OnAnalyzeCompleted, new object[] { this, EventArgs.Empty });
                }
                else
                {
                    OnAnalyzeCompleted(this, EventArgs.Empty);
                }
            }
            // 他のスレッドは走らせろよ。
            Thread.Sleep(5);
        }

        /// <summary>
        /// Target of all Begin/Invoke notifications; set once in the constructor.
        /// </summary>
        private Form _parentForm;
        private IMasterDatabase2 _dbMaster;
        // バックグラウンド解析実行状態フラグ
        private bool _analysisStart = false;
        // 解析ファイル数
        private int _maxAnalysisFiles = 0;
        // 解析完了ファイル数
        private int _nowAnalyzedFiles = 0;
    }

    /// <summary>
    /// 解析開始通知イベント引数クラス
    /// </summary>
    public class AnalyzeStartNotifyEventArgs : EventArgs
    {
        /// <summary>曲ID</summary>
        public readonly string SongID;
        /// <summary>曲名・ファイル名</summary>
        public readonly string FileName;
        /// <summary>解析累計</summary>
        public readonly int ProgressNow;
        /// <summary>解析最大値</summary>
        public readonly int ProgressMax;

        /// <summary>
        /// Stores the values as given, with no checks.
        /// </summary>
        public AnalyzeStartNotifyEventArgs(string songId, string fileName, int now, int max)
        {
            this.SongID = songId;
            this.FileName = fileName;
            this.ProgressNow = now;
            this.ProgressMax = max;
        }
    }
    /// <summary>
    /// 解析状態通知イベント引数クラス
    /// </summary>
    public class StatusNotifyEventArgs : EventArgs
    {
        /// <summary>解析中のファイルパス</summary>
        public readonly string FilePath;
        /// <summary>解析中の楽曲ID</summary>
        public readonly string SongId;
        /// <summary>解析進捗率(%)</summary>
        public readonly int Percentage;
        /// <summary>解析累計</summary>
        public readonly int ProgressNow;
        /// <summary>解析最大値</summary>
        public readonly int ProgressMax;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="filePath">解析中のファイルパス</param>
        /// <param name="songId">解析中の楽曲ID</param>
        /// <param name="percentage">解析進捗率[%]</param>
        /// <param name="now">処理中の解析数</param>
        /// <param name="max">解析中の全楽曲数</param>
        public StatusNotifyEventArgs(string filePath, string songId, int percentage, int now, int max)
        {
            this.FilePath = filePath;
            this.SongId = songId;
            this.Percentage = percentage;
            this.ProgressNow = now;
            this.ProgressMax = max;
        }
    }
    /// <summary>
    /// 解析完了通知イベント引数クラス
    /// </summary>
    public class AnalizFinishedFileNotifyEventArgs : EventArgs
    {
        /// <summary>解析結果</summary>
        public readonly BackAnalyisResult Result;
        /// <summary>曲ID</summary>
        public readonly string SongId;
        /// <summary>曲名・ファイル名</summary>
        public readonly string SongName;
        /// <summary>解析カテゴリ</summary>
        public readonly int Category;
        /// <summary>片チャネル最大振幅位置</summary>
        public readonly int ZapTime;

        /// <summary>解析対象楽曲の固有ID</summary>
        public readonly string masterSongID;

        /// <summary>解析リムーバブルデバイスのID</summary>
        public readonly uint targetID;
        /// <summary>解析累計</summary>
        public readonly int ProgressNow;
        /// <summary>解析最大値</summary>
        public readonly int ProgressMax;

        /// <summary>解析しなおしたかどうか</summary>
        public readonly bool IsReAnalyze;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="result">解析結果</param>
        /// <param name="songId">曲ID</param>
        /// <param name="songName">曲名・ファイル名</param>
        /// <param name="category">解析カテゴリ</param>
        /// <param name="zapTime">片チャネル最大振幅位置</param>
        /// <param name="targetID">解析リムーバブルデバイスのID</param>
        /// <param name="masterSongID">解析対象楽曲の固有ID</param>
        /// <param name="now">処理中の解析数</param>
        /// <param name="max">解析中の全楽曲数</param>
        /// <param name="bReAnalyze">再度解析を行ったかどうか</param>
        public AnalizFinishedFileNotifyEventArgs(BackAnalyisResult result, string songId, string songName, int category, int zapTime, uint targetID, string masterSongID, int now, int max, bool bReAnalyze)
        {
            this.Result = result;
            this.SongId = songId;
            this.SongName = songName;
            this.Category = category;
            this.ZapTime = zapTime;
            this.targetID = targetID;
            this.masterSongID = masterSongID;
            this.ProgressNow = now;
            this.ProgressMax = max;
            this.IsReAnalyze = bReAnalyze;
        }
    }
}
