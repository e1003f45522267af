/*
 * Drives the synchronization of the library to the selected target device on a background worker,
 * and holds the checks and control toggling done around it. DoWork builds two callbacks, one for
 * progress and cancellation and one for per-file problems, then stamps the device's extended info
 * and config file before and after running the synchronizer. When a callback needs the user, it
 * sends a dialog to the UI thread with BeginInvoke and blocks on EndInvoke, so the worker waits
 * for the answer. The _syncCancel flag is shared between threads under lock(this), and the
 * overwrite choice is carried across callbacks by reference. RunWorkerCompleted then restores
 * views, menus and playback whatever the outcome.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security;
using System.Text;
using Zalnodor.Utility;
using Zalnodor.Common;
using Zalnodor.Controls;
using Zalnodor.Win32;
using Zalnodor.DataManager;
using Zalnodor.AppControls;
using Zalnodor.Music.Database;
using Zalnodor.Music.Types;
using Zalnodor.Music.File;
using Zalnodor.Music.File.Sync;


namespace Zalnodor
{
    public partial class MainFrameForm : System.Windows.Forms.Form, System.Windows.Forms.IMessageFilter
    {
        #region backgroundWorkerSync event
        // worker thread開始直後に呼ばれるイベント
        // 実処理はここに書かれる
        private void backgroundWorkerSync_DoWork(object sender, DoWorkEventArgs e)
        {
            MainFrameForm.SyncProcWorkerThreadArgs doWorkArg = (MainFrameForm.SyncProcWorkerThreadArgs)e.Argument;
            // This local is captured by the file callback and passed by ref into
            // SyncConfirmOverwrite, so an "all" answer lasts for the rest of this run; the next
            // run starts again from the user setting.
            Zalnodor.Common.ConfirmOverwriteState syncConfirmOverwriteState = InitialConfirmOverwriteState((TrnasSettingSameName)this._userSettingAccesser.SameNameSetting);
            // Read once per run; every CopyError callback in this run decides with this value.
            TrnasSettingNotTrnas caseOfNotTransferedSettting = (TrnasSettingNotTrnas)this._userSettingAccesser.NotTransferSetting;

            // 同期処理の進捗状況を通知するメソッド
            ProgressDelegate syncProgressCallback = new ProgressDelegate((int now, int max) =>
            {
                // In the returned value, true means carry on. It becomes false only when the flag
                // is set and the user then confirms the abort.
                bool synccancel = true;
                var dwp = new MainFrameForm.SyncProcWorkerThreadProgressResult()
                {
                    Now = now,
                    Max = max
                };
                // ReportProgress raises ProgressChanged on the UI thread with dwp as UserState;
                // now is also passed as the percent argument.
                backgroundWorkerSync.ReportProgress(now, dwp);
                // キャンセルメッセージが表示されている間もProgressDialog上に残ったキャンセルボタンのマウス受付を禁止する
                lock (this)
                {
                    // The flag is read under the same lock that ConfirmSyncAbortShowDialog uses
                    // when it clears it.
                    if (this._syncCancel == true)
                    {
                        synccancel = false;
                    }
                }
                if (synccancel.Equals(false))
                {
                    // The abort question is shown on the UI thread, and EndInvoke blocks this
                    // worker until the user answers, so no further file is handled in the
                    // meantime.
                    SubDelegate abortMessageFormap = new SubDelegate(this.ConfirmSyncAbortShowDialog);
                    IAsyncResult abortMmsgAsyncResult = this.BeginInvoke(abortMessageFormap);
                    this.EndInvoke(abortMmsgAsyncResult);
                    // The flag is read again after the dialog. A No answer has cleared it, so this
                    // returns true and the run continues; a Yes leaves it set, and false stops the
                    // synchronizer.
                    lock (this)
                    {
                        if (this._syncCancel == true)
                        {
                            synccancel = false;
                        }
                        else
                        {
                            synccancel = true;
                        }
                    }
                }
                return synccancel;
            });
            // 同期処理中のエラー状態を通知するメソッド
            FileSyncCallback syncFileCallback = new FileSyncCallback(
                (FileSyncProblem probrem, string fileRead, string fileWrite, Exception ex) =>
                {
                // Every problem is answered with Do, Skip or Stop, and the synchronizer acts on
                // that answer.
                switch (probrem)
                {
                    case FileSyncProblem.Delete:
                        // Deletions on the target go ahead without asking.
                        return FileSyncAnswer.Do;
                    case FileSyncProblem.Overwrite:
                        // The captured state goes by ref, so AllYes or AllNo chosen on one file
                        // changes the handling of every later overwrite in this run.
                        return this.SyncConfirmOverwrite(fileRead, fileWrite, ref syncConfirmOverwriteState);
                    case FileSyncProblem.CopyError:
                        return this.SyncConfirmWriteError(fileWrite, caseOfNotTransferedSettting, ex);
                    case FileSyncProblem.IOError:
                        // The message is shown and the answer is always Do, because
                        // SyncIOExceptionError returns Do after the dialog closes.
                        return this.SyncIOExceptionError(ex.Message);
                    case FileSyncProblem.ReadError:
                    case FileSyncProblem.DeleteError:
                        // Read and delete errors share one dialog. The delegate is built here so
                        // that it captures probrem and can run on the UI thread through
                        // BeginInvoke.
                        FunctionDelegate<FileSyncAnswer, Exception, string> confirmSyncFileWriteErrorForm =
                            new FunctionDelegate<FileSyncAnswer, Exception, string>(
                                (Exception exReason, string errorFile) =>
                                    {
                                        StringBuilder sb = new StringBuilder();
                                        sb.Append(Properties.Resources.String_Message_ErrorHasOccurred);
                                        if (exReason != null)
                                        {
                                            sb.Append("\n");
                                            sb.Append(exReason.Message);
                                        }
                                        // Maps the three dialog buttons to answers: Abort stops,
                                        // Ignore skips, Retry tries again. A result outside these
                                        // keys throws inside the delegate, and EndInvoke rethrows
                                        // that into the catch below.
                                        Dictionary<ConfirmDialogResult, FileSyncAnswer> answer = new Dictionary<ConfirmDialogResult, FileSyncAnswer>()
                                        {
                                            {ConfirmDialogResult.Abort, FileSyncAnswer.Stop},
                                            {ConfirmDialogResult.Ignore, FileSyncAnswer.Skip},
                                            {ConfirmDialogResult.Retry, FileSyncAnswer.Do}
                                        };
                                        using (ConfirmSyncFileWriteErrorForm dialog = new ConfirmSyncFileWriteErrorForm(sb.ToString(), errorFile))
                                        {
                                            // Only read errors take the product name as caption;
                                            // delete errors keep the form's own caption.
                                            if (probrem == FileSyncProblem.ReadError)
                                            {
                                                dialog.Text = Application.ProductName;
                                            }
                                            dialog.ShowDialog(this);
                                            return answer[dialog.ConfirmWriteErrorDialogResult];
                                        }
                                    });
                        // Picks the path to show: the target file for a failed delete, the source
                        // file for a failed read.
                        Dictionary<FileSyncProblem, string> fileDictionary = new Dictionary<FileSyncProblem, string>() { { FileSyncProblem.DeleteError, fileWrite }, { FileSyncProblem.ReadError, fileRead } };
                        IAsyncResult errorMessage = this.BeginInvoke(confirmSyncFileWriteErrorForm, new object[] { ex, fileDictionary[probrem] });
                        FileSyncAnswer answer2;
                        try
                        {
                            // Exceptions from the dialog delegate come out of EndInvoke here. They
                            // are logged under the problem's name and the sync is stopped.
                            answer2 = (FileSyncAnswer)this.EndInvoke(errorMessage);
                        }
                        catch (Exception exception)
                        {
                            ExceptionLog.Write(exception, probrem.ToString());
                            answer2 = FileSyncAnswer.Stop;
                        }
                        return answer2;
                    default:
                            // Any problem kind not handled above stops the sync.
                            return FileSyncAnswer.Stop;
                }
            });
            try
            {
                // The device is looked up by the selected id. If the lookup fails, the general
                // catch below reports the error and the result becomes false.
                ITargetDevice device = _dbMaster.TargetDevices[_songSelectParams.TargetDevice];
                // 拡張情報を取得。無い場合にはデフォルト値が作られる。
                TargetExtendInfo tea = TargetExtendInfo.GetTargetExtendInfo(device);
                // 対象デバイスのパスを取得
                string devicePath = _managedPathContext.GetRealPath(device.TargetFolder);
                // RegisterProduct が NULL or EMPTY であればデフォルト値をセットする
                if (string.IsNullOrEmpty(tea.RegisterdProduct))
                    tea.RegisterdProduct = C_RegisterdProductForDevice;
                // 同期前情報を設定する
                tea.Sync_Store(Assembly.GetExecutingAssembly().GetName().Version, 3);
                // 拡張情報を戻す
                TargetExtendInfo.SetTargetExtendInfo(device, tea);
                // ターゲットデバイス情報をデータベースに保存
                _dbMaster.UpdateDevice(device);
                // ターゲットデバイス配下に同期前情報を書く(データベース情報反映後に処理)
                WriteOnlyTargetDeviceConfigSetting(devicePath, device);
                // 同期処理の実施
                var synchronizer = new SOLRITOSynchronizer(this._dbMaster, device, syncProgressCallback, syncFileCallback);
                // Runs synchronously on this worker thread. Both callbacks above are called from
                // inside it.
                bool result = synchronizer.SyncToTarget();
                // The boxed bool is what RunWorkerCompleted later casts back.
                e.Result = result;
                // 結果がTrueの場合に限って対応していないファイルリストを取得
                if (result == true)
                    this.syncUnsuporttedSongs = new UnSusuportedSongs(synchronizer.UnsupportedSongs);
            }
            catch (ErrorStopException werdse)
            {
                // A stop raised by the synchronizer is only logged, with no dialog.
                ExceptionLog.Write(werdse, "Sync");
                e.Result = false;
            }
            catch (Exception ex)
            {
                ExceptionLog.Write(ex, "Sync");
                System.Diagnostics.Trace.WriteLine(ex.StackTrace);
                // Any other failure is shown to the user through the UI-thread dialog; the
                // returned answer is ignored.
                this.SyncIOExceptionError(ex.Message);
                e.Result = false;
            }
            // true.Equals(object) holds only for a boxed true, so the post-sync stamp runs only
            // after a successful sync.
            if (true.Equals(e.Result))
            try
            {
                ITargetDevice device2 = _dbMaster.TargetDevices[_songSelectParams.TargetDevice];
                TargetExtendInfo tea2 = TargetExtendInfo.GetTargetExtendInfo(device2);
                // Stage value 2 marks the finished sync. If this step fails, the whole result
                // turns false even though copying completed.
                tea2.Sync_Store(Assembly.GetExecutingAssembly().GetName().Version, 2);
                TargetExtendInfo.SetTargetExtendInfo(device2, tea2);
                string devicePath2 = _managedPathContext.GetRealPath(device2.TargetFolder);
                _dbMaster.UpdateDevice(device2);
                WriteOnlyTargetDeviceConfigSetting(devicePath2, device2);
            }
            catch (Exception ex2)
            {
                ExceptionLog.Write(ex2, "Sync");
                e.Result = false;
            }
        } // DoWork()

        // worker threadから定期的に呼ばれるイベント
        // 同期のプロセスの進捗を通知する
        private void backgroundWorkerSync_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            // Runs on the UI thread for each ReportProgress call from the worker.
            this.panelTargetInfo.syncExcuteButton.Enabled = true;
            MainFrameForm.SyncProcWorkerThreadProgressResult result =
                (MainFrameForm.SyncProcWorkerThreadProgressResult)e.UserState;
            // Now and Max come from the progress callback; true keeps the progress display shown.
            UpdateSyncPanelProgress(result.Now, result.Max, true);
            this.panelTargetInfo.syncExcuteButton.Invalidate();
        }

        // DoWork()終了後に呼ばれるイベント
        // 終了後の処理を行う
        private void backgroundWorkerSync_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The cast relies on DoWork setting e.Result, which it does on every path shown.
            SyncRunWorkerCompleted((bool)e.Result, this.panelTargetInfo.syncExcuteButton);
        }
        #endregion
        /// <summary>
        /// Runs on the UI thread after the worker ends. The messages appear only on an uncancelled
        /// success, but every restoring step after them runs in all cases.
        /// </summary>
        private void SyncRunWorkerCompleted(bool result, IxdavoSyncButton syncButton)
        {
            // バックグランド動作状態のパネルアニメーションを停止
            if (this.backgroundFP.IsSuspended)
            {
                // Resumes whichever background activity was held: a suspended backgroundFP, or
                // otherwise the background analysis.
                this.backgroundFP.Resume();
            }
            else
            {
                this.BackgroundAnalyzeResume();
            }
            syncButton.AnimationStop();
            // 同期のメッセージ表示
            if (!this._syncCancel && result.Equals(true))
            {
                this.UpdateSyncPanelProgress(1, 1, true);
                // 同期非対応ファイルがある場合は確認ダイアログを出す
                if (this.syncUnsuporttedSongs != null && 0 < this.syncUnsuporttedSongs.Count)
                    if (MessageBox.Show(Properties.Resources.String_Confirm_SyncUnsupportedFileType,
                        this.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes) {
                        // Casting through object compiles for any declared type, and it throws
                        // InvalidCastException at run time if _dbMaster is not a MasterDBObject3.
                        MasterDBObject3 mdbo = (MasterDBObject3)(object)this._dbMaster;
                        SongListForm.ShowDialog(mdbo._T_SONG_MASTER.Table, this.syncUnsuporttedSongs.Keys,
                                Zalnodor.Properties.Resources.String_Message_Sync_CannotCopyUnsupportedFile);
                    }
                // Brings the main window forward before the completion box appears.
                this.Activate();
                // 同期完了のメッセージ表示
                MessageBox.Show(Properties.Resources.String_SyncProc_Completed, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            // 各種viewの更新
            ((ISongSnapshotSelector)this._dbMaster).SelectSnapshot(_songSnapshot, _songSelectParams, _songFilterParams);
            // 同期ボタンを有効化
            syncButton.Enabled = true;
            // Zero of zero with false clears the progress display.
            this.UpdateSyncPanelProgress(0, 0, false);
            // 以降のメニユー操作を有効化
            this.IsSynchronousProcessing = false;
            this.RefreshFileListView();
            this.UpdateTargetFreeSpace();
            this.UpdateTargetFileSystemWatcher();
            // Re-enables the controls. The file menu re-evaluates its playlist entries rather than
            // enabling them outright.
            this.ControlEnabledForSynchronousProcessing(true);
            this.PlaybackResumeAfterSynchronization();
        }

        #region private method for sync
        /// <summary>
        /// Decides one overwrite. syncTimeState is the state for the whole run, while nowState is
        /// the decision for this file only.
        /// </summary>
        private FileSyncAnswer SyncConfirmOverwrite(string fileRead, string fileWrite, ref Zalnodor.Common.ConfirmOverwriteState syncTimeState)
        {
            Zalnodor.Common.ConfirmOverwriteState nowState = syncTimeState;
            // フォーム表示時の状態がStopAndDialog場合のみ上書き確認ダイアログを表示
            if (nowState == Zalnodor.Common.ConfirmOverwriteState.StopAndDialog)
            {
                // フォーム表示をメインスレッドで行う。
                FunctionDelegate<ConfirmDialogResult, string> confirmOverwriteMessageFormap =
                    new FunctionDelegate<ConfirmDialogResult, string>(this.ConfirmOverwriteShowDialog);
                // Shown on the UI thread; EndInvoke blocks the worker until the user picks.
                IAsyncResult confirmOverwriteMsgAsyncResult = this.BeginInvoke(confirmOverwriteMessageFormap, fileRead);
                ConfirmDialogResult result = (ConfirmDialogResult)this.EndInvoke(confirmOverwriteMsgAsyncResult);
                // ユーザの入力によって状態を切り替える
                switch (result)
                {
                    // Yes, Overwrite and No affect this file only. AllYes and AllNo also rewrite
                    // syncTimeState, so later conflicts skip the dialog. For example, AllNo on the
                    // first conflict makes every later conflict Skip without asking.
                    case ConfirmDialogResult.Yes:
                        nowState = Zalnodor.Common.ConfirmOverwriteState.AlwaysOverwrite;
                        break;
                    case ConfirmDialogResult.AllYes:
                        nowState = Zalnodor.Common.ConfirmOverwriteState.AlwaysOverwrite;
                        syncTimeState = Zalnodor.Common.ConfirmOverwriteState.AlwaysOverwrite;
                        break;
                    case ConfirmDialogResult.Overwrite:
                        nowState = Zalnodor.Common.ConfirmOverwriteState.LatestOverwrite;
                        break;
                    case ConfirmDialogResult.No:
                        nowState = Zalnodor.Common.ConfirmOverwriteState.AlwaysSkip;
                        break;
                    case ConfirmDialogResult.AllNo:
                        nowState = Zalnodor.Common.ConfirmOverwriteState.AlwaysSkip;
                        syncTimeState = Zalnodor.Common.ConfirmOverwriteState.AlwaysSkip;
                        break;
                    // Cancel, and any unexpected dialog result, become Stop.
                    case ConfirmDialogResult.Cancel:
                        nowState = Zalnodor.Common.ConfirmOverwriteState.Cancel;
                        break;
                    default:
                        nowState = Zalnodor.Common.ConfirmOverwriteState.Cancel;
                        break;
                }
            }
            // Past the dialog, nowState is never StopAndDialog, because every dialog result maps
            // to another state.
            switch (nowState)
            {
                case Zalnodor.Common.ConfirmOverwriteState.AlwaysOverwrite:
                    {
                        return FileSyncAnswer.Do;
                    }
                case Zalnodor.Common.ConfirmOverwriteState.AlwaysSkip:
                    {
                        return FileSyncAnswer.Skip;
                    }
                case Zalnodor.Common.ConfirmOverwriteState.Cancel:
                    {
                        return FileSyncAnswer.Stop;
                    }
                // Newer-wins mode compares the last write times of the two files.
                case Zalnodor.Common.ConfirmOverwriteState.LatestOverwrite:
                    {
                        // 最新に更新するファイルの場合、比較関数の結果に応じて同期処理を行う。
                        FileInfo readFileInfo = new FileInfo(fileRead);
                        FileInfo writeFileInfo = new FileInfo(fileWrite);
                        DateTime readTime = readFileInfo.LastWriteTime;
                        DateTime writeTime = writeFileInfo.LastWriteTime;
                        // The copy happens only if the source is strictly newer. For example, a
                        // target written at 10:00 and a source at 10:05 gives Do, while equal
                        // times give Skip.
                        if (writeTime.Ticks < readTime.Ticks)
                        {
                            return FileSyncAnswer.Do;
                        }
                        else
                        {
                            return FileSyncAnswer.Skip;
                        }
                    }
                default:
                    // Reached only for states not listed above.
                    throw new InvalidOperationException(Properties.Resources.String_Message_ErrorHasOccurred);
            }
        }

        /// <summary>
        /// 同期ファイル上書き確認時のステータス遷移を初期化
        /// </summary>
        /// <param name="caseOfSamaFileNameSetting">初期化に使うステータス</param>
        /// <returns></returns>
        private Zalnodor.Common.ConfirmOverwriteState InitialConfirmOverwriteState(TrnasSettingSameName caseOfSamaFileNameSetting)
        {
            // Unknown settings fall back to asking the user.
            switch (caseOfSamaFileNameSetting)
            {
                case TrnasSettingSameName.AlwaysOverwrite:
                    {
                        return Zalnodor.Common.ConfirmOverwriteState.AlwaysOverwrite;
                    }
                case TrnasSettingSameName.LatestOverwrite:
                    {
                        return Zalnodor.Common.ConfirmOverwriteState.LatestOverwrite;
                    }
                // A setting of never overwriting maps to skipping every conflict.
                case TrnasSettingSameName.NotOverwrite:
                    {
                        return Zalnodor.Common.ConfirmOverwriteState.AlwaysSkip;
                    }
                case TrnasSettingSameName.StopAndDialog:
                default:
                    {
                        return Zalnodor.Common.ConfirmOverwriteState.StopAndDialog;
                    }
            }
        }
        /// <summary>
        /// 上書きファイルの確認ダイアログ
        /// </summary>
        /// <param name="overwriteFile">上書きするファイルの絶対パス</param>
        /// <returns></returns>
        private ConfirmDialogResult ConfirmOverwriteShowDialog(string overwriteFile)
        {
            // Called on the UI thread through BeginInvoke. The result is read before the form is
            // disposed.
            using (ConfirmOverwiteForm frm = new ConfirmOverwiteForm(
                Properties.Resources.String_ConfirmSyncOverwrite_FollowingAlreadyTransfered, overwriteFile))
            {
                frm.ShowDialog(this);
                return frm.ConfirmOverwriteDialogResult;
            }
        }
        /// <summary>
        /// Handles copy errors by the not-transferred setting. Continue skips without asking,
        /// StopAndDialog asks, and any other setting stops.
        /// </summary>
        private FileSyncAnswer SyncConfirmWriteError(string filePath, TrnasSettingNotTrnas nowState, Exception exReason)
        {
            if (nowState.Equals(TrnasSettingNotTrnas.Continue))
            {
                return FileSyncAnswer.Skip;
            }
            if (nowState.Equals(TrnasSettingNotTrnas.StopAndDialog))
            {
                FunctionDelegate<ConfirmDialogResult, string, Exception> confirmWriteErrorMessageFormap =
                    new FunctionDelegate<ConfirmDialogResult, string, Exception>(this.ConfirmWriteErrorShowDialog);
                IAsyncResult confirmWriteErrorMsgAsyncResult = this.BeginInvoke(confirmWriteErrorMessageFormap, filePath, exReason);
                // Blocks the worker until the dialog on the UI thread closes.
                ConfirmDialogResult result = (ConfirmDialogResult)this.EndInvoke(confirmWriteErrorMsgAsyncResult);
                // Starts as Do, so a dialog result outside the three cases below leads to a retry.
                FileSyncAnswer answer = FileSyncAnswer.Do;
                switch (result)
                {
                    case ConfirmDialogResult.Retry:
                        answer = FileSyncAnswer.Do;
                        break;
                    case ConfirmDialogResult.Abort:
                        answer = FileSyncAnswer.Stop;
                        break;
                    case ConfirmDialogResult.Ignore:
                        answer = FileSyncAnswer.Skip;
                        break;
                }
                return answer;
            }
            else
            {
                return FileSyncAnswer.Stop;
            }
        }
        /// <summary>
        /// Blocks the worker until the user dismisses the error box, then always answers Do so the
        /// sync carries on.
        /// </summary>
        private FileSyncAnswer SyncIOExceptionError(string errorMessage)
        {
            SubDelegate<string> syncIOErrorMessageFormap = new SubDelegate<string>(this.SyncIOErrorShowDialog);
            IAsyncResult ioErrorMsgAsyncResult = this.BeginInvoke(syncIOErrorMessageFormap, errorMessage);
            this.EndInvoke(ioErrorMsgAsyncResult);
            return FileSyncAnswer.Do;
        }

        private ConfirmDialogResult ConfirmWriteErrorShowDialog(string errorFile, Exception exReason)
        {
            StringBuilder sb = new StringBuilder();
            // The message is the write-error text, plus the exception message on a new line when
            // an exception is given.
            sb.Append(Properties.Resources.String_SyncProc_WriteError);
            if (exReason != null)
            {
                sb.Append("\n");
                sb.Append(exReason.Message);
            }
            using (ConfirmSyncFileWriteErrorForm dialog = new ConfirmSyncFileWriteErrorForm(sb.ToString(), errorFile))
            {
                dialog.ShowDialog(this);
                // The result is read before the using block disposes the dialog.
                return dialog.ConfirmWriteErrorDialogResult;
            }
        }

        private void ConfirmSyncAbortShowDialog()
        {
            // The default button is No. No clears _syncCancel, so the progress callback returns
            // true and the sync goes on; Yes leaves the flag set.
            DialogResult result = MessageBox.Show(this, Properties.Resources.String_SyncProc_DoesAbortSyncProc,
                                                    this.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (DialogResult.No.Equals(result))
            {
                // Uses the same lock as the progress callback that reads the flag.
                lock (this)
                {
                    this._syncCancel = false;
                }
            }

        }

        // IOErrorダイアログ
        private void SyncIOErrorShowDialog(string errorMessage)
        {

            // Shows the error with the window as owner and a single OK button.
            MessageBox.Show(this, errorMessage, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);

        }
        #endregion

        #region SynchronousProcessing 同期処理準備

        /// <summary>
        ///  同期処理が行われる直前の処理
        /// </summary>
        /// <returns>処理チェック結果</returns>
        private bool CheckTargetFolder(uint targetId)
        {
            // The result is also true when the id is not in the device dictionary. It is false
            // only for a known device whose real path resolves to null or empty, after an error
            // box.
            bool result = true;
            ITargetDictionary dictionary = this._dbMaster.ReadDevices();

            ITargetDevice targetDevice;
            if (dictionary.TryGetValue(targetId, out targetDevice).Equals(true))
            {
                string realDevicePath = this._managedPathContext.GetRealPath(targetDevice.TargetFolder);
                if (realDevicePath == null || realDevicePath == "")
                {
                    MessageBox.Show(Zalnodor.Properties.Resources.String_NoExistFolderPathForCDImage,
                                            this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// 同期などで変更をしないよう、指定したコントロールを使用不可にする。
        /// </summary>
        /// <param name="enabled">True:有効、False:無効</param>
        private void ControlEnabledForSynchronousProcessing(bool enabled)
        {
            // The same enabled value goes to every control listed, including the navigation split,
            // toolbar, search panel and player.
            this.filelist.splitContainer_NavigationFileListSplit.Enabled = enabled;
            this.toolBar_FileImport.Enabled = enabled;
            this.toolBar_FolderImport.Enabled = enabled;
            this.toolBar_NewPlaylist.Enabled = enabled;
            this.toolBar_AutoPlaylist.Enabled = enabled;
            this.toolBar_OptionSetting.Enabled = enabled;
            this.toolBar_LibraryUpdate.Enabled = enabled;
            this.toolBar_Property.Enabled = enabled;
            this.searchPanel.SearchIcon.Enabled = enabled;
            this.searchPanel.SelectedItemIcon.Enabled = enabled;
            this.searchPanel.SelectItemList.Enabled = enabled;
            this.searchPanel.SearchText.ControlEnabled = enabled;
            this.playerView.Enabled = enabled;
            this.playerPanel.Enabled = enabled;
            // Each menu group and the target panel are switched by their own helpers.
            this.FileMenuEnabledForSynchronousProcessing(enabled);
            this.EditMenuEnabledForSynchronousProcessing(enabled);
            this.PlayMenuEnabledForSynchronousProcessing(enabled);
            this.ToolMenuEnabledForSynchronousProcessing(enabled);
            this.TargetInfoPanelEnabledForSync(enabled);
        }

        /// <summary>
        /// ファイルメニューのみの同期系機能を使わせなくする。
        /// </summary>
        /// <param name="enabled">True:有効、False:無効</param>
        /// <remarks>
        /// フィルタをかけると選択された各ペインに対して作成可能な
        /// グルーピング変更系のメニューは、操作対象が無いと
        /// 全ての状態で無効にしなくてはならないため、この状態を維持する処理を有効にしている。
        /// </remarks>
        private void FileMenuEnabledForSynchronousProcessing(bool enabled)
        {
            // Enabling re-evaluates the playlist-creation menus from the current selection instead
            // of switching them on. Disabling turns them off directly.
            if (enabled)
            {
                // 何かしらの再選択があった場合を考え再評価。
                this.UpdateCreatePlaylistMenuEnabled();
            }
            else
            {
                // 無効の場合はそのまま無効にして良い
                this.mainMenu_FileMenu_NewPlaylist.Enabled = false;
                this.mainMenu_FileMenu_AutoPlaylist.Enabled = false;
                this.mainMenu_FileMenu_NewVideoPlaylist.Enabled = false;
            }
            // These file menu items simply follow the flag.
            this.mainMenu_FileMenu_FileImport.Enabled = enabled;
            this.mainMenu_FileMenu_FolderImport.Enabled = enabled;
            this.mainMenu_FileMenu_CleanupDatabase.Enabled = enabled;
            // プレイリストインポートメニュー
            this.mainMenu_FileMenu_ImportPlaylist.Enabled = enabled;
        }

        private void EditMenuEnabledForSynchronousProcessing(bool enabled)
        {
            // toolBar_Property is also set by ControlEnabledForSynchronousProcessing, always with
            // the same value.
            this.mainMenu_EditMenu_Copy.Enabled = enabled;
            this.mainMenu_EditMenu_Paste.Enabled = enabled;
            this.mainMenu_EditMenu_Property.Enabled = enabled;
            this.toolBar_Property.Enabled = enabled;
            this.mainMenu_EditMenu_Delete.Enabled = enabled;
            this.mainMenu_EditMenu_SelectAll.Enabled = enabled;
        }

        /// <summary>
        /// 再生のみの同期系機能を使わせなくする。
        /// </summary>
        /// <param name="enabled">True:有効、False:無効</param>
        private void PlayMenuEnabledForSynchronousProcessing(bool enabled)
        {
            // All playback menu items, including volume, follow the flag.
            this.mainMenu_PlayMenu_Play.Enabled = enabled;
            this.mainMenu_PlayMenu_IntroSkipPlay.Enabled = enabled;
            this.mainMenu_PlayMenu_Next.Enabled = enabled;
            this.mainMenu_PlayMenu_Previous.Enabled = enabled;
            this.mainMenu_PlayMenu_VolumeDown.Enabled = enabled;
            this.mainMenu_PlayMenu_VolumeUp.Enabled = enabled;
            this.mainMenu_PlayMenu_VolumeMute.Enabled = enabled;
        }

        /// <summary>
        /// ツールメニューのみの同期系機能を使わせなくする。
        /// </summary>
        /// <param name="enabled">True:有効、False:無効</param>
        private void ToolMenuEnabledForSynchronousProcessing(bool enabled)
        {
            // Library update and options are locked during a sync.
            this.mainMenu_ToolMenu_UpdateLibrary.Enabled = enabled;
            this.mainMenu_ToolMenu_OptionSetting.Enabled = enabled;
        }
        /// <summary>
        /// 同期処理の前にCDへの書込みができるか確認する。
        /// </summary>
        /// <returns>書き込みができる場合は真</returns>
        private bool TargetTotalSizeChecBoforeSynchronousProcessing(uint targetId)
        {
            // Returns true when the device is not found; the caller ensures that it exists.
            bool result = true;

            // The total size is in bytes and is computed before the device lookup.
            ulong totalSize = GetTargetTotalSize(targetId);

            ITargetDictionary dictionary = this._dbMaster.ReadDevices();
            ITargetDevice targetDevice;
            // 指定したデバイスが存在することは呼び出し側で保証する。
            if (dictionary.TryGetValue(targetId, out targetDevice).Equals(true))
            {
                // ターゲットのサイズはMByte単位のため、Byte単位に変換する。
                UInt64 targetSizeByByte = targetDevice.TargetSize * 1024ul * 1024ul;
                // TargetSize is in megabytes, and the 1024ul factors keep the math in ulong. For
                // example, 4096 MB gives 4,294,967,296 bytes; a larger total shows the no-space
                // error and returns false.
                if (targetSizeByByte < totalSize)
                {
                    string dialogMessage =
                        Properties.Resources.String_WriteError_NoFreeAreaForWritting;
                    MessageBox.Show(dialogMessage, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// 走っているメッセージループのWM_TIMERとWM_PAINTの処理をその場で行い、
        /// 次のメッセージの後に再度処理を行われるのを防ぐ。
        /// </summary>
        private void PeekTimerAndPaintMessage()
        {
            // PeekMessage filters on an inclusive id range, so every queued message whose id lies
            // between the two constants is removed and dispatched. The loop repeats until none is
            // left.
            Win32API.MSG msg = new Win32API.MSG();
            while (Win32API.PeekMessage(ref msg, 0, Win32Defines.WM_PAINT, Win32Defines.WM_TIMER, Win32API.PeekMsgOption.PM_REMOVE))
            {
                Win32API.DispatchMessage(ref msg);
            }
        }

        /// <summary>
        /// バックグラウンドワーカーを初期化する。
        /// </summary>
        private void IntializeSTABackgroundWorker()
        {
            // バックグラウンドワーカーを初期化
            if (backgroundWorkerSync == null)
            {
                // Handlers are attached only when the worker is created, so repeated calls never
                // subscribe twice.
                backgroundWorkerSync = new STABackgroundWorker();
                backgroundWorkerSync.DoWork += new DoWorkEventHandler(backgroundWorkerSync_DoWork);
                backgroundWorkerSync.RunWorkerCompleted +=
                    new RunWorkerCompletedEventHandler(backgroundWorkerSync_RunWorkerCompleted);
                backgroundWorkerSync.ProgressChanged +=
                    new ProgressChangedEventHandler(backgroundWorkerSync_ProgressChanged);
            }
        }

        private bool TargetConditionSettingBeforeSynchronize()
        {
            // Returns false at once if the selected device no longer exists.
            if (!this._dbMaster.TargetDevices.ContainsKey(_songSelectParams.TargetDevice))
                return false;

            // 拡張情報を取得、古いV2.0フォーマットの場合で、情報ファイルが無い場合は
            // My Music配下のファイルをクリア
            Music.Types.ITargetDevice device = this._dbMaster.TargetDevices[_songSelectParams.TargetDevice];
            TargetExtendInfo tei = TargetExtendInfo.GetTargetExtendInfo(device);
            // Asks for confirmation only when Sync_Stat is zero and ModelType equals this literal.
            // Any answer other than Yes cancels the sync.
            if (tei.Sync_Stat == 0
                && tei.ModelType == "08TOS")
            {
                // 後ほど確認メッセージをだす。
                string dialogMessage =
                    Properties.Resources.String_Confirm_PreviousMyMusicFolderWillBeDeleted;
                if (MessageBox.Show(dialogMessage, AssemblyInfoAccesser.ProductName,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) {

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// ターゲット数が最大値(現状20固定)に達しているかをメッセージボックスで通知して判定する
        /// </summary>
        /// <returns></returns>
        private bool TargetsExceedsTheAllowedLimitMessageBox()
        {
            // The limit is fixed at 20. With 19 devices the result is true; with 20 or more an
            // error box appears and the result is false.
            bool bRet = true;
            if (20 <= this._dbMaster.TargetDevices.Count)
            {
                System.Windows.Forms.MessageBox.Show(Zalnodor.Properties.Resources.String_Message_TargetsExceedsTheAllowedLimit,
                                this.ProductName,
                                System.Windows.Forms.MessageBoxButtons.OK,
                                System.Windows.Forms.MessageBoxIcon.Error);
                bRet = false;
            }
            return bRet;
        }

        public void WriteOnlyTargetDeviceConfigSetting(string basePath, Music.Types.ITargetDevice deviceSetup)
        {
            // The path is built as basePath, then the management folder, then the config file
            // name, joined with the platform separator.
            string folder = basePath + System.IO.Path.DirectorySeparatorChar
                + Common.TargetDeviceSettingDefines.ManagementFolderName;
            string filePath = folder + System.IO.Path.DirectorySeparatorChar
                + Common.TargetDeviceSettingDefines.ConfigSettingFileName;

            // ディレクトリがなければ作る
            if (!System.IO.Directory.Exists(folder))
            {
                // CreateDirectory also creates any missing parent folders.
                System.IO.Directory.CreateDirectory(folder);
            }

            // ConfigSettingファイルを書き出す。
            Music.File.ConfigSettingsFormatter formatter =
                    new Music.File.ConfigSettingsFormatter();
            // File.Create replaces an existing file. Exceptions propagate to the caller, and in
            // DoWork they are caught and turn the result false.
            using (FileStream fs = System.IO.File.Create(filePath))
            {
                formatter.Serialize(fs, deviceSetup);
            }
        }

        /// <summary>
        /// V2.0時代の同期先にある My Music 内のファイルを削除する
        /// </summary>
        /// <param name="basePath">読込み位置</param>
        private bool recoverV20Target(string basePath)
        {
            // bRet is never changed, so this returns true.
            bool bRet = true;
            // 待機ダイアログ(内部で使用したのみなく、フォーム内に表示文字列をベタで記載していることに注意)
            WaitModalForm frm = new WaitModalForm();
            frm.Text = this.ProductName;
            frm.Label.Text = Properties.Resources.String_Message_Wait;
            // The deletion runs in the Shown handler, on the UI thread while the modal wait form
            // is up. frm.Close at the end lets ShowDialog return.
            frm.Shown += new EventHandler((object sender, EventArgs e) =>
            {
                string path = Path.Combine(basePath, "MyMusic");
                // Visits 256 subfolders named with two-digit lowercase hex, from "00" to "ff".
                for (int i = 0; i <= 0xff; i++)
                {
                    string p = i.ToString("x2");
                    string pp = Path.Combine(path, p);
                    // 16進フォルダーが存在しているなら
                    if (Directory.Exists(pp))
                    {
                        foreach (string f in Directory.GetFiles(pp))
                        {
                            // DoEvents before each file keeps the wait form painting during a long
                            // deletion.
                            Application.DoEvents();
                            try
                            {
                                FileInfo inf = new FileInfo(f);
                                // Read-only files are kept, and only the four audio extensions are
                                // deleted, compared in lower case.
                                if (!inf.IsReadOnly)
                                {
                                    string t = inf.Extension.ToLower();
                                    if (t == ".m4a" || t == ".mp3"
                                        || t == ".wav" || t == ".wma")
                                    {
                                        inf.Delete();
                                    }
                                }
                            }
                            // ファイル削除は失敗しても処理続行可能
                            catch (IOException) { }
                            catch (SecurityException) { }
                            catch (UnauthorizedAccessException) { }
                        }
                    }
                }
                frm.Close();
            });
            // Blocks until the Shown handler finishes and closes the form.
            frm.ShowDialog(this);
            return bRet;
        }
        #endregion

    }
}
