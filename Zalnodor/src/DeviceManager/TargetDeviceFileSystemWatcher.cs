/*
 * Watches a directory tree for size changes and deletions, and raises FreeAreaChanged once the
 * changes have settled. Each file-system event bumps a counter and starts a one-second timer on
 * the first event. Each tick compares the counter with the value held at the previous tick, and
 * only when a full interval passes with no new events is the event posted and both counters
 * cleared. StartWatcher always stops the current watch first, and the handlers and the tick ignore
 * calls while the watcher is not raising events.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;

namespace Zalnodor.DeviceManager
{
    /// <summary>
    /// FileSystemWatcherを使ったファイルシステム監視クラス
    /// </summary>
    public class TargetDeviceFileSystemWatcher
    {
        /// <summary>
        /// メンバ変数定義
        /// </summary>
        FileSystemWatcher _fileSystemWatcher = new FileSystemWatcher();
        /// <summary>
        /// A Windows Forms timer, so its ticks run on the thread that owns the message loop.
        /// </summary>
        Timer timerWatcher = new Timer();
        int _counter = 0;                       //FileSystemWatcherを走行毎に自動設定されるカウンター。
        /// <summary>
        /// Zero means no burst of changes is pending; otherwise it holds the counter as of the last
        /// check.
        /// </summary>
        int _holdCounter = 0;                   //前回の走行カウンターを保持する。
        long _availableFreeArea = 0;

        /// <summary>
        /// プロパティ定義 
        /// </summary>
        public long AvailableFreeArea
        {
            get{ return this._availableFreeArea; }
        }

        /// <summary>
        /// イベント
        /// </summary>
        public delegate void FreeAreaChanedEventHandler(object sender, EventArgs e);
        public event FreeAreaChanedEventHandler FreeAreaChanged = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TargetDeviceFileSystemWatcher()
        {
            _fileSystemWatcher.Changed += new FileSystemEventHandler(FileSystemWatcher_Changed);
            _fileSystemWatcher.Deleted += new FileSystemEventHandler(FileSystemWatcher_Deleted);
            _fileSystemWatcher.Error += new ErrorEventHandler(FileSystemWatcher_Error);

            timerWatcher.Tick += new EventHandler(TimerWatcher_Tick);
            timerWatcher.Interval = 1000;
            // Enabling and then stopping leaves the timer idle with its interval set; it runs only
            // once a change arrives.
            timerWatcher.Enabled = true;
            timerWatcher.Stop();
        }

        /// <summary>
        /// 監視開始
        /// </summary>
        public void StartWatcher(string path)
        {
            //この実装で行えば、途中状態変更してもFileSystemWatcher側で対応出来るようになる。
            StopWatcher();
            // A null, empty or missing path leaves the watcher stopped and reports zero free area.
            if (path == null || path == String.Empty || !System.IO.Directory.Exists(path))
            {
                this._availableFreeArea = 0;
                return;
            }
            if (_fileSystemWatcher.Path != path)
            {
                _fileSystemWatcher.Path = path;
            }
            // Adds size changes to whatever filters are already set.
            _fileSystemWatcher.NotifyFilter |= NotifyFilters.Size;
            _fileSystemWatcher.EnableRaisingEvents = true;
            _fileSystemWatcher.IncludeSubdirectories = true;
            if (FreeAreaChanged != null)
            {
                // Events are marshalled to the subscriber's object when that target implements
                // ISynchronizeInvoke, such as a control; Delegate.Target gives the target of the
                // last subscribed handler. The object is chosen only once and kept across later
                // starts.
                if (_fileSystemWatcher.SynchronizingObject == null)
                {
                    _fileSystemWatcher.SynchronizingObject = FreeAreaChanged.Target as ISynchronizeInvoke;
                }
            }
        }
        /// <summary>
        /// 監視終了
        /// </summary>
        public void StopWatcher()
        {
            timerWatcher.Stop();
            _holdCounter = _counter = 0;
            if (_fileSystemWatcher.Path != null && _fileSystemWatcher.Path != string.Empty)
            {
                _fileSystemWatcher.EnableRaisingEvents = false;
            }
        }

        #region FileSystemWatchrイベントハンドラ FileSystemWatcher_Event
        void FileSystemWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            if (!_fileSystemWatcher.EnableRaisingEvents) { return; }
            _counter++;
            // Example: three changes before the first tick give counter 3 and hold 1. The first
            // tick sees 3 against 1 and holds 3, the second tick finds no change, so the event
            // fires one to two seconds after the last change.
            if (_holdCounter == 0)
            {
                timerWatcher.Start();
                _holdCounter = _counter;
            }
        }
        void FileSystemWatcher_Deleted(object sender, FileSystemEventArgs e)
        {
            if (!_fileSystemWatcher.EnableRaisingEvents) { return; }
            _counter++;
            if (_holdCounter == 0)
            {
                timerWatcher.Start();
                _holdCounter = _counter;
            }
        }
        void FileSystemWatcher_Error(object sender, ErrorEventArgs e)
        {
            //ここでは何もしない
        }
        #endregion

        #region TimerWatcher_Tick
        /// <summary>
        /// Ticikコントロールがタイムアウトした時に残容量を見に行くロジック
        /// </summary>
        void TimerWatcher_Tick(object sender, EventArgs e)
        {
            if (!_fileSystemWatcher.EnableRaisingEvents) { return; }
            if (_counter == _holdCounter)
            {
                timerWatcher.Stop();
                if (FreeAreaChanged != null)
                {
                    // The event is raised only through BeginInvoke on the handler's target, so a
                    // handler whose target is not ISynchronizeInvoke, such as a static method, is
                    // never called.
                    ISynchronizeInvoke si = FreeAreaChanged.Target as ISynchronizeInvoke;
                    if (si != null)
                    {
                        si.BeginInvoke(FreeAreaChanged, new object[] { this, EventArgs.Empty });
                    }
                }
                _holdCounter = _counter = 0;
            }
            else
            {
                _holdCounter = _counter;
            }
        }
        #endregion
    }
}
