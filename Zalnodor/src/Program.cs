/*
 * Runs the application as a single instance: a named mutex decides whether this process shows the
 * main form or instead brings an already running copy's window to the front and exits. In the
 * running path QuickTime support is started before the form and shut down after it, worker threads
 * are stopped, and the mutex is released last; an exception escaping the form is logged and shown
 * in an error box.
 */
using System;
using System.Windows.Forms;
using Zalnodor.Music.Player;
using Zalnodor.Music.File;
using Zalnodor.Win32;
using Zalnodor.Music.File.QTML;
using Zalnodor.Utility;

namespace Zalnodor
{
    static class Program
    {
        static System.Threading.Mutex mutexObject;

        [STAThread]
        static void Main()
        {
            // The log path is set first so that the catch below can already write to it.
            ExceptionLog.FilePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + @"\solbetor_exception_log.txt";

            // A null mutex means construction failed and the user has already seen a message, so
            // the process simply ends.
            mutexObject = CreateMutexObject();
            if (mutexObject == null)
            {
                return;
            }

            // A zero timeout tests ownership without blocking: true means no other process holds
            // the mutex named after the product, so this instance becomes the running one.
            if (mutexObject.WaitOne(0, false))
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                // QuickTime is started only when it is both required and available, and the thread
                // helper is initialized after the wrapper.
                if (QuicktimeRequire.IsQuickTimeRequire && QuicktimeAvailable.IsQuickTimeAvailable)
                {
                    if (!QTMLWrapper.Initialized)
                    {
                        QTMLWrapper.InitializeQuickTime();
                    }
                    QTThread.Initialize();
                }

                MainFrameForm mainFrameForm = null;
                try
                {
                    mainFrameForm = new MainFrameForm();
                    Application.Run(mainFrameForm);
                }
                catch (Exception ex)
                {
                    ExceptionLog.Write(ex, "Exception Exit");

                    System.IO.StringWriter sw = new System.IO.StringWriter();
                    sw.Write(global::Zalnodor.Properties.Resources.String_Message_ErrorHasOccurred);
                    sw.WriteLine(global::Zalnodor.Properties.Resources.String_Message_ApplicationWillBeTerminated);
                    sw.WriteLine();
                    sw.WriteLine(ex.Message);
                    sw.Flush();

                    string messageText = sw.ToString();

                    System.Windows.Forms.MessageBox.Show(
                        messageText,
                        System.Windows.Forms.Application.ProductName,
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Error);
                }
                finally
                {
                    // The inner try/finally releases the mutex even if stopping worker threads or
                    // QuickTime shutdown throws; QuickTime is torn down in the reverse order of
                    // its setup.
                    try
                    {
                        if (mainFrameForm != null)
                        {
                            mainFrameForm.StopWorkerThreads();
                        }

                        if (QTMLWrapper.Initialized)
                        {
                            QTThread.Terminate();
                            QTMLWrapper.TerminateQuickTime();
                        }
                    }
                    finally
                    {
                        mutexObject.ReleaseMutex();
                    }
                }
            }
            else
            {
                try
                {
                    // Reaching here means another instance owns the mutex; its window is activated
                    // only if a matching process with a main window is found.
                    System.Diagnostics.Process process = Program.GetPreviousProcess();
                    if ((process != null) && process.MainWindowHandle != IntPtr.Zero)
                    {
                        Program.WakeupAlreadyStartedWindow(process.MainWindowHandle);
                    }
                }
                finally
                {
                    // WaitOne failed, so this process never owned the mutex and only closes its
                    // handle.
                    mutexObject.Close();
                }
            }

        }

        /// <summary>
        /// 自プロセスのMutexオブジェクトを生成する
        /// </summary>
        /// <returns>Mutexオブジェクト</returns>
        public static System.Threading.Mutex CreateMutexObject()
        {
            System.Threading.Mutex mutexObject = null;

            try
            {
                // initiallyOwned is false, so creating the mutex never takes ownership; Main
                // acquires it separately with WaitOne. An ApplicationException is shown to the
                // user and turned into a null result, while other exceptions propagate.
                mutexObject = new System.Threading.Mutex(false, Application.ProductName);
            }
            catch (ApplicationException ex)
            {
                MessageBox.Show(ex.Message, Application.ProductName);
            }

            return mutexObject;

        }

        /// <summary>
        /// 前回に起動済みのプロセスを取得する
        /// </summary>
        /// <returns></returns>
        public static System.Diagnostics.Process GetPreviousProcess()
        {
            //現在アクティブなプロセスを取得
            System.Diagnostics.Process currentProcess = System.Diagnostics.Process.GetCurrentProcess();

            //いま起動したプロセスと同じ名前のプロセスを取得
            System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcessesByName(currentProcess.ProcessName);

            //同じ名前のプロセスをすべて調べる
            foreach (System.Diagnostics.Process process in processes)
            {
                //現在のプロセスを調べているとき
                if (process.Id == currentProcess.Id)
                {
                    continue;
                }

                //MainWindowが空のものは無視
                if (process.MainWindowHandle == IntPtr.Zero)
                {
                    continue;
                }

                //実行ファイルのパスが同じとき
                if (string.Compare(process.MainModule.FileName, currentProcess.MainModule.FileName, true) == 0)
                {
                    // The third argument makes the path comparison case-insensitive, so
                    // C:\App\X.exe and c:\app\x.exe match; the first such process found is
                    // returned.
                    return process;
                }
            }

            //見つからなかった
            return null;
        }

        /// <summary>
        /// すでに起動されているとき、対象のWindowをアクティブにする
        /// </summary>
        /// <param name="hWnd">対象のウィンドウハンドル</param>
        public static void WakeupAlreadyStartedWindow(IntPtr hWnd)
        {
            // A minimized window is restored before activation; ShowWindowAsync posts the request
            // without waiting for the other process's window thread.
            if (Win32.Win32API.IsIconic(hWnd))
            {
                //WINDOWを元に戻す
                Win32.Win32API.ShowWindowAsync(hWnd, (int)Win32.WindowsStyles.SW_RESTORE);
            }

            //WINDOWをアクティブにする
            Win32.Win32API.SetForegroundWindow(hWnd);
        }
    }
}
