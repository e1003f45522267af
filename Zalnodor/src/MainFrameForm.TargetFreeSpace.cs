/*
 * Keeps the main window's status bar, playlist menus and file list totals in step with the
 * selected target device, and creates or removes the target's configuration folder on disk. Free
 * space is computed lazily: UpdateTargetFreeSpace only raises a flag, and the Application.Idle
 * handler later takes a database lock, calls GetTargetTotalSize and writes the status label.
 * GetTargetTotalSize combines file sizes from the database, counters read from the device's extend
 * info (non-zero values have one taken off when read) and the live drive or folder size, then
 * rounds down to whole mebibytes. A file system watcher runs only while the form is active, and
 * its FreeAreaChanged event refreshes both the label and the free area stored with the device.
 * Playlist helpers check the per-kind playlist limit before creating or copying, and report
 * database errors in message boxes.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Soap;
using System.Windows.Forms;
using System.Xml.XPath;
using Zalnodor.Common;
using Zalnodor.Controls;
using Zalnodor.DataManager;
using Zalnodor.DeviceManager;
using Zalnodor.Music.Analyze;
using Zalnodor.Music.Database;
using Zalnodor.Music.File;
using Zalnodor.Music.Types;
using Zalnodor.Utility;
using Zalnodor.Win32;
using File = System.IO.File;

#endregion



namespace Zalnodor
{
    /// <summary>
    /// This is the Main Form
    /// </summary>
    public partial class MainFrameForm : Form, IMessageFilter
    {
        /// <summary>
        /// BeginInvoke queues ImportPlaylist on the form's message loop, so this returns at once
        /// and the import runs after the current handler, such as a drop, has finished.
        /// </summary>
        private void AsyncImportPlaylist(uint targetId, string playlistPath)
        {
            BeginInvoke(new AsyncImportPlaylistDelegate(ImportPlaylist), new object[] { targetId, playlistPath });
        }

        /// <summary>
        /// Returns true only when the data carries exactly one dropped path whose extension, once
        /// lower-cased, is .m3u or .m3u8. For example, a drop of "List.M3U8" gives true, while two
        /// files, a name with no extension or data that is not a file drop give false.
        /// </summary>
        private bool IsPlaylistFile(IDataObject dataObject)
        {
            if (dataObject != null)
            {
                if (dataObject.GetDataPresent(DataFormats.FileDrop))
                {
                    string[] paths = dataObject.GetData(DataFormats.FileDrop) as string[];
                    if (paths != null)
                    {
                        // A multi-file drop is rejected before any extension is looked at, so a
                        // playlist dropped together with songs is not taken as a playlist import.
                        if (paths.Length != 1)
                        {
                            return false;
                        }
                        
                        string extension = string.Empty;
                        int m3uCounter   = 0;

                        // Because of the length check above, this loop sees a single path and the
                        // counter ends at zero or one.
                        foreach (string i in paths)
                        {
                            extension = Path.GetExtension(i);

                            if (!string.IsNullOrEmpty(extension))
                            {
                                extension = extension.ToLower();

                                if ((extension == ".m3u") || (extension == ".m3u8"))
                                {
                                    ++m3uCounter;
                                }
                            }
                            
                            if (1 < m3uCounter)
                            {
                                break;
                            }
                        }

                        if (1 == m3uCounter)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        #region FileSystem method

        #region Device management

        /// <summary>
        /// Sets up to update library upon launch if settings say to
        /// </summary>
        private void PostMessageForUpdateLibrary()
        {
            // Stays true unless a library update was queued; it decides whether the first-run
            // import question is asked below.
            bool flag = true;
            IList<string> list;

            // With startup watching switched on, an update is queued only if watch folders are
            // stored. With none, the setting is turned off and saved so later launches skip this
            // branch, and control falls through to the first-run check.
            if (Properties.Settings.Default.EnableStartupFolderWatching.Equals(true))
            {
                list = _dbMaster.ReadWatchFolders();
                if (list.Count > 0)
                {
                    // PostMessage returns before the update runs, so the library update starts
                    // after the current startup code; wParam 0 selects the plain update mode.
                    Win32API.PostMessage(Handle, Win32API.WM.WM_KMM_UPDATELIBRARY, 0, 0);
                    flag = false;
                }
                else
                {
                    Properties.Settings.Default.EnableStartupFolderWatching = false;
                    Properties.Settings.Default.Save();
                }
            }

            if (flag)
            {
                // Both tables being empty means nothing was ever imported and nothing is watched;
                // only then is the user asked, and a Yes queues the update with wParam 1.
                var watchFolders = _dbMaster.GetTable("T_WATCHFOLDER");
                var librarySongs = _dbMaster.GetTable("T_SONG_MASTER");

                if ((0 == librarySongs.Rows.Count) && (0 == watchFolders.Rows.Count))
                {
                    using (var confirmForm = new ConfirmStartupFileImportForm(_userSettingAccesser))
                    {
                        if (DialogResult.Yes == confirmForm.ShowDialog())
                        {
                            Win32API.PostMessage(Handle, Win32API.WM.WM_KMM_UPDATELIBRARY, 1, 0);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mode 0 runs the Update Library menu handler with EventArgs.Empty and mode 1 with
        /// HDDScan.Empty, the same 0 and 1 that PostMessageForUpdateLibrary posts; any other value
        /// does nothing.
        /// </summary>
        private void UpUpdateLibraryUserMessaheHandler(int nMode)
        {
            if (nMode == 0)
            {
                mainMenu_ToolMenu_UpdateLibrary_Click(this, EventArgs.Empty);
            }

            if (nMode == 1)
            {
                mainMenu_ToolMenu_UpdateLibrary_Click(this, HDDScan.Empty);
            }
        }

        #endregion Device management

        /// <summary>
        /// Passing false blanks the status text instead of computing the totals.
        /// </summary>
        private void UpdateNumberOfFilesDisplay(bool visible)
        {
            if (visible)
            {
                UpdateNumberOfFilesDisplay();
            }
            else
            {
                filelist.StatusLabel.Text = string.Empty;
            }
        }

        /// <summary>
        /// Writes "count Songs / size / time" to the file list status label, using the grid's row
        /// count and the totals from GetFileListSongTotalSizeAndTotalTime, then fits the analysis
        /// file name label into the space to its right.
        /// </summary>
        private void UpdateNumberOfFilesDisplay()
        {
            int numberOfFiles = filelist.DataGridView.Rows.Count;
            ulong totalSize = 0;
            ulong totalTime = 0;
            GetFileListSongTotalSizeAndTotalTime(ref totalSize, ref totalTime);

            // Time
            int second = (int)(totalTime % 60);
            // Splits the seconds into hours, minutes and seconds; 3725 seconds give second 5, then
            // 62 minutes with minute 2, then hour 1, so the hour form is used. Under one hour only
            // minutes and seconds are shown.
            totalTime /= 60;
            int minute = (int)(totalTime % 60);
            totalTime /= 60;
            int hour = (int)totalTime;

            string sTime = null;
            if (0 < hour)
            {
                sTime = StringFunctions.FormatLocalizedTime(hour, minute, second);
            }
            else
            {
                sTime = StringFunctions.FormatLocalizedTime(minute, second);
            }
            string sSize = MemorySizeUtility.ToDisplayString((long)totalSize);

            filelist.StatusLabel.Text = string.Format("{0} {1} / {2} / {3}",
                numberOfFiles, Properties.Resources.String_Songs, sSize, sTime);

            // Update the width of analysis file name label.
            Rectangle boundsOfAnalysisFileName  = filelist.AnalysisFileName.Bounds;
            // The analysis label keeps its own right edge but now starts where the status label
            // ends. For example, a status label ending at 200 and an analysis label ending at 500
            // give X 200 and width 300; a zero or negative width hides the label instead.
            Rectangle boundsOfNumberOfFiles     = filelist.AnalysisFileName.Bounds;
            boundsOfNumberOfFiles.X             = filelist.StatusLabel.Bounds.Right;
            boundsOfNumberOfFiles.Width         = boundsOfAnalysisFileName.Right - boundsOfNumberOfFiles.Left;
            
            if (0 < boundsOfNumberOfFiles.Width)
            {
                filelist.AnalysisFileName.Bounds  = boundsOfNumberOfFiles;
                filelist.AnalysisFileName.Visible = true;
            }
            else
            {
                filelist.AnalysisFileName.Visible = false;
            }
        }

        /// <summary>
        /// ターゲットの空き領域ステータス表示を更新する。
        /// </summary>
        private void UpdateTargetFreeSpace()
        {
            // 同期処理フラグが立っていたら何もしない。
            if (true == IsSynchronousProcessing)
            {
                return;
            }

            // The label is blanked right away, while the costly recalculation is left to
            // UpdateTargetFreeSpaceOnIldeProc.
            statusStrip_Target_Label.Text = " ";

            // 何も選択されていなければ何もしない。
            if (0 == libraryTargetTreeView.GetSelectedTargetID())
            {
                return;
            }

            // Only records the request; Application_Idle does the work later, so several selection
            // changes in quick succession cost a single recalculation.
            _updateTargetFreeSpace     = true;
        }

        /// <summary>
        /// アイドル中にターゲットの空き領域ステータス表示を更新するメソッド。
        /// 重い処理のため、選択リストに変更が
        /// あった時にフラグで要求し、アイドル処理中で更新する。
        /// </summary>
        private void UpdateTargetFreeSpaceOnIldeProc()
        {
            // ターゲットの空き領域の表示更新要求が出ていなければ抜ける。
            if (false == _updateTargetFreeSpace)
            {
                return;
            }

            // TryLock returns null when the database lock cannot be taken. Returning here leaves
            // the request flag set, so the next idle pass tries again.
            IDisposable tryLockResult = _dbMaster.TryLock();

            if (null == tryLockResult)
            {
                return;
            }

            // Disposing the lock result at the end of the block releases the lock even if the
            // calculation throws, in which case the flag also stays set.
            using (tryLockResult)
            {
                // 表示を空にする。
                statusStrip_Target_Label.Text = " ";

                // The device comes from _songSelectParams rather than the tree view. An id missing
                // from ReadDevices leaves ss null, so the label ends up cleared.
                uint targetDeviceId = _songSelectParams.TargetDevice;
                ITargetDictionary devices = _dbMaster.ReadDevices();

                ITargetDevice dev;
                bool foundTarget = devices.TryGetValue(targetDeviceId, out dev);
                string ss = null;

                if (foundTarget)
                {
                    // A device with TargetKind 0 shows an empty label and skips the size
                    // calculation.
                    if (dev.TargetKind == 0)
                    {
                        // ターゲットが選択されていなければ、何も表示しない。
                        ss = string.Empty;
                    }
                    else
                    {
                        // 選択されたターゲットデバイスについて、現在選択中のプレイリストのサイズと、プレイリストを含めた
                        // ターゲットデバイス全体の空き領域を計算する。
                        ulong totalSize = GetTargetTotalSize(targetDeviceId);

                        // 空き領域の計算 単位はバイト
                        long nAvailableFreeAreaSize = (dev.TargetSize * 1024L * 1024L) - (long)totalSize;

                        // 空き領域
                        string strAvailableFreeAreaSize = MemorySizeUtility.ToDisplayString(nAvailableFreeAreaSize);

                        // Free area is the capacity in bytes minus GetTargetTotalSize; a 1024 MiB
                        // device with a 700 MiB total shows 324 MiB. The value is a signed long
                        // and goes below zero when the total exceeds the capacity.
                        ss = Properties.Resources.String_MemoryStatus_FreeArea + " : " + strAvailableFreeAreaSize;
                    }
                }

                // 表示する。
                statusStrip_Target_Label.Text = ss;
                // フラグをfalseにする。
                _updateTargetFreeSpace        = false;
            }
        }

        /// <summary>
        /// False clears the label and calls Refresh so the status strip repaints at once rather
        /// than at the next paint cycle.
        /// </summary>
        private void UpdateTargetFreeSpace(bool visible)
        {
            if (visible)
            {
                UpdateTargetFreeSpace();
            }
            else
            {
                statusStrip_Target_Label.Text = string.Empty;
                statusStrip_Target.Refresh();
            }
        }

        /// <summary>
        /// Calculates total size of target.The size is calculates as the sum of the following.
        /// 1) total size of mp3 files in the playlist
        /// 2) number of  mp3 files in the playlist * cluster size
        /// 3) total size of (mpg/mpeg1/mp2/m3u/m3u8) playlist files * cluster size
        /// </summary>
        /// <param name="targetId">Specify target to calculate the total size.</param>
        /// <returns>The size of target in bytes.</returns>
        private ulong GetTargetTotalSize(uint targetId)
        {
            // The indexer is used directly, so targetId has to exist in TargetDevices.
            ITargetDevice   target = _dbMaster.TargetDevices[targetId];
            TargetExtendInfo info  = TargetExtendInfo.GetTargetExtendInfo(target);

            ulong totalSongFileSize  = 0;
            int   totalSongFileCount = 0;
            long  totalHarddFileSize;
            ulong harddSongOnlySize = 0;
            ulong harddVideoOnlySize = 0;
            int   totalVideoFileCount = 0;
            long  totalVideoFileSize;

            // exact file size

            // Music
            totalSongFileSize = GetTotalSongFileSize(targetId, ref totalSongFileCount);

            // Video
            totalVideoFileSize = (long)GetTotalVideoFileSize(targetId, ref totalVideoFileCount);

            // Playlist files
            harddSongOnlySize = (ulong)((0 < info.TotalSongFileSize)  ? info.TotalSongFileSize  - 1 : 0);
            // Stored extend-info values are one higher than their meaning, so non-zero values lose
            // one and zero counts as unrecorded. These recorded song and video sizes are then
            // subtracted from the sizes summed from the database.
            harddVideoOnlySize = (ulong)((0 < info.TotalVideoFileSize) ? info.TotalVideoFileSize - 1 : 0);

            // Calculate total size
            totalHarddFileSize = (long)totalSongFileSize + totalVideoFileSize - (long)harddSongOnlySize - (long)harddVideoOnlySize;

            // compensate cluster size
            long unaccountedFileSize             = totalSongFileCount * 20L * 1024;
            // Each song row found in the database adds 20 × 1024 = 20480 bytes, and the recorded
            // song count takes the same amount off per song. With 10 rows and a stored count of 5
            // (four songs), 204800 bytes are added and 81920 removed.
            long unaccountedPlaylistOnlyFileSize = 0;
            if (0 < info.TotalSongCount)
            {
                unaccountedPlaylistOnlyFileSize = (info.TotalSongCount - 1) * 20L * 1024;
            }
            totalHarddFileSize += unaccountedFileSize - (unaccountedPlaylistOnlyFileSize);

            // calc real target free area
            long targetSizeInByte = ((long)target.TargetSize) << 20;
            var  realPath = _managedPathContext.GetRealPath(target.TargetFolder);

            // For USB devices the drive's free space is taken off the capacity to give the space
            // already used. With no real path, the free area kept in ExtendProperty is used
            // instead, which defaults to the full capacity when absent.
            if (target is IUSBDevice)
            {
                if (!string.IsNullOrEmpty(realPath))
                {
                    DriveInfo drv = new DriveInfo(realPath);
                    if (drv.IsReady)
                    {
                        long unaccountedFreeSpace = drv.AvailableFreeSpace;
                        // For example, 315,097,088 bytes free (300.5 MiB) becomes 314,572,800 (300
                        // MiB).
                        unaccountedFreeSpace = ((unaccountedFreeSpace >> 20) << 20); // force 1MB units
                        targetSizeInByte -= unaccountedFreeSpace;
                    }
                }
                else
                {
                    // use own deductive method
                    long unaccountedFreeSpace = (long)GetAvailableFreeAreaSizeInExtendProperty(target);
                    unaccountedFreeSpace = ((unaccountedFreeSpace >> 20) << 20); // force 1MB units
                    targetSizeInByte -= unaccountedFreeSpace;
                }
            }
            else if ((target is ICDRDevice) && !string.IsNullOrEmpty(realPath))
            {
                //＋ＣＤＲなら内容ファイルサイズから
                DirectoryInfo dirInfo = new DirectoryInfo(realPath);
                // For CD-R targets the size of everything under the folder replaces the capacity
                // outright rather than being subtracted. Any other device kind, or a CD-R with no
                // real path, keeps the full capacity here.
                ulong cdrTotalSize = 0;
                SearchDirectoryTotalFileSize(dirInfo, ref cdrTotalSize);

                long totalFileSize = (long)cdrTotalSize;
                totalFileSize = ((totalFileSize >> 20) << 20); // force 1MB units
                targetSizeInByte = totalFileSize;
            }

            // The adjustment from the database and extend info is added to the used space, the sum
            // is rounded down to whole MiB and a negative result becomes zero before the unsigned
            // cast. A 1024 MiB USB drive with 300 MiB free gives 724 MiB used; 50 MiB of
            // adjustments brings the result to 774 MiB.
            targetSizeInByte += totalHarddFileSize;
            targetSizeInByte = ((targetSizeInByte >> 20) << 20); // force 1MB units

            return (ulong)Math.Max(targetSizeInByte, 0);
        }

        /// <summary>
        /// Gets total size of files in FileListView control.
        /// </summary>
        /// <param name="totalSize">Total size in bytes.</param>
        /// <param name="totalTime">Total time in seconds.</param>
        private void GetFileListSongTotalSizeAndTotalTime(ref ulong totalSize, ref ulong totalTime)
        {
            // Both totals are reset first, so an empty grid or an unknown DataSource type reports
            // zero.
            totalSize = 0;
            totalTime = 0;

            if (0 < filelist.DataGridView.Rows.Count)
            {
                DataView view        = filelist.DataGridView.DataSource as DataView;
                DataTable table      = filelist.DataGridView.DataSource as DataTable;
                DataRow[] dataTables = null;
                // A table shows the rows of its DefaultView (the snapshot's filter and search), totalled as a view's.
                if (null != table && null == view)
                {
                    view = table.DefaultView;
                    table = null;
                }
                if (null != table)
                {
                    dataTables = table.Select();
                }
                else if (null != view)
                {
                    // Selecting from the underlying table with the view's RowFilter and Sort
                    // counts only the rows the view shows, not every row in the table.
                    dataTables = view.Table.Select(view.RowFilter, view.Sort);
                }

                if (null != dataTables)
                {
                    object obj = 0;

                    foreach (DataRow dr in dataTables)
                    {
                        // The unboxing casts need FILE_SIZE and DURATION to hold Int32 values. A
                        // DBNull cell is skipped on its own, so a row with no size still adds its
                        // duration.
                        obj = dr["FILE_SIZE"];
                        if (!(obj is DBNull))
                        {
                            totalSize += (ulong)(int)obj;
                        }

                        obj = dr["DURATION"];
                        if (!(obj is DBNull))
                        {
                            totalTime += (ulong)(int)obj;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets total size music (not video) files in the specified target.
        /// </summary>
        /// <param name="targetId">Specify target.</param>
        /// <param name="totalSongFileCount">Total number of files.</param>
        /// <returns>The total size in bytes.</returns>
        private ulong GetTotalSongFileSize(uint targetId, ref int totalSongFileCount)
        {
            ulong totalSize = 0;

            // An empty playlist name selects the target's songs. The count is set to the view's
            // row count, and each row's FILE_SIZE is summed with no DBNull check.
            using (DataView view = _dbMaster.CreateCustomFilteredView(targetId, "", null, null))
            {
                totalSongFileCount = view.Count;
                foreach (DataRowView dr in view)
                {
                    totalSize += (ulong)(int)dr["FILE_SIZE"];
                }
            }

            return totalSize;
        }

        /// <summary>
        /// Gets total size of video files in the specified target.
        /// </summary>
        /// <param name="targetId">Specify target.</param>
        /// <param name="totalSongFileCount">Total number of files.</param>
        /// <returns>The total size in bytes.</returns>
        private ulong GetTotalVideoFileSize(uint targetId, ref int totalSongFileCount)
        {
            ulong totalSize = 0;

            // Same query as GetTotalSongFileSize but with a tab string as the playlist name;
            // GetTargetTotalSize uses this result as the video total, and the ref parameter
            // receives that view's row count.
            using (DataView view = _dbMaster.CreateCustomFilteredView(targetId, "\t", null, null))
            {
                totalSongFileCount = view.Count;
                foreach (DataRowView dr in view)
                {
                    totalSize += (ulong)(int)dr["FILE_SIZE"];
                }
            }

            return totalSize;
        }

        /// <summary>
        /// Write the target device setting.
        /// </summary>
        /// <param name="basePath">Drive letter.</param>
        /// <param name="deviceSetup">Target device infomaton.</param>
        public bool WriteTargetDeviceConfigSetting(string basePath, ITargetDevice deviceSetup)
        {
            // Every path is basePath, a backslash and a fixed name; for example, basePath "E:"
            // puts the management folder at "E:\" followed by its name.
            string managementFolderPath = basePath + "\\" + TargetDeviceSettingDefines.ManagementFolderName;
            string configSettingPath = managementFolderPath + "\\" + TargetDeviceSettingDefines.ConfigSettingFileName;
            string configIconPath = managementFolderPath + "\\" + TargetDeviceSettingDefines.IconFileName;
            string musicFolderPath = basePath + "\\" + TargetDeviceSettingDefines.MusicFolderName;

            // Existing configuration is removed first. If that fails, nothing is written and false
            // is returned.
            if (false == DeleteTargetDeviceConfigSetting(basePath))
            {
                return false;
            }

            try
            {
                // The management folder must exist before the icon and settings files are written
                // into it.
                if (!Directory.Exists(managementFolderPath))
                {
                    Directory.CreateDirectory(managementFolderPath);
                }

                //==================================================
                //アイコンのシリアライズ
                deviceSetup.Icon.CreateBitmap().Save(Path.GetFullPath(configIconPath), System.Drawing.Imaging.ImageFormat.Png);

                //==================================================
                //設定ファイルの書き込み
                IFormatter serializeformat = new Zalnodor.Music.File.ConfigSettingsFormatter();
                // File.Create overwrites any existing settings file, and the using block closes
                // the stream even when serialization throws.
                using (Stream fs = System.IO.File.Create(configSettingPath))
                {
                    serializeformat.Serialize(fs, deviceSetup);
                }

                //==================================================
                //musicフォルダ生成
                if (!Directory.Exists(musicFolderPath))
                {
                    Directory.CreateDirectory(musicFolderPath);
                }
            }
            catch (Exception ex)
            {
                // Any failure shows its message and returns false. Files written before the
                // failure, such as the icon, stay on disk.
                MessageBox.Show(ex.Message, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Deletes the target device configuration.
        /// </summary>
        /// <param name="basePath">Drive letter.</param>
        /// <returns>If succeeded returns true; otherwise false.</returns>
        private bool DeleteTargetDeviceConfigSetting(string basePath)
        {
            bool realValue = true;

            string managementFolderPath = basePath + "\\" + TargetDeviceSettingDefines.ManagementFolderName;
            string sqliteDbPath = managementFolderPath + "\\" + TargetDeviceSettingDefines.SQLiteDataBaseFileName;
            string configSettingPath = managementFolderPath + "\\" + TargetDeviceSettingDefines.ConfigSettingFileName;
            string configIconPath = managementFolderPath + "\\" + TargetDeviceSettingDefines.IconFileName;
            string databasePath = managementFolderPath + "\\" + TargetDeviceSettingDefines.DAPDataBaseFileName;
            string musicDbPath = managementFolderPath + "\\" + TargetDeviceSettingDefines.MusicLibDataBaseFileName;
            string musicFolderPath = basePath + "\\" + TargetDeviceSettingDefines.MusicFolderName;

            // With no management folder there is nothing to delete, and the call counts as a
            // success.
            if (!Directory.Exists(managementFolderPath))
            {
                return true;
            }

            // Deletes all used directories
            if (Directory.Exists(managementFolderPath))
            {
                // Files are deleted one after another. The first exception stops the rest, shows
                // its message and makes the result false.
                try
                {
                    // Deletes config setting image file.
                    if (File.Exists(configIconPath))
                    {
                        File.Delete(configIconPath);
                    }

                    // Deletes device configuration setting file.
                    if (File.Exists(configSettingPath))
                    {
                        File.Delete(configSettingPath);
                    }

                    // DAL_AUDIO.DB
                    if (File.Exists(sqliteDbPath))
                    {
                        File.Delete(sqliteDbPath);
                    }

                    // old DAL_LIB.DB/LIBRARY.DB
                    if (File.Exists(musicDbPath)) { File.Delete(musicDbPath); }
                    if (File.Exists(databasePath)) { File.Delete(databasePath); }

                    // *.KAD files
                    string[] kadFiles = Directory.GetFiles(managementFolderPath, "*" + TargetDeviceSettingDefines.KadFileExtension);
                    // Every file in the management folder ending in KadFileExtension is deleted,
                    // whatever the rest of its name.
                    foreach (string filePath in kadFiles) { File.Delete(filePath); }

                    // if _MANAGED is still empty, remove it too
                    if (Directory.Exists(managementFolderPath) &&
                        (0 == Directory.GetFiles(managementFolderPath).Length) &&
                        (0 == Directory.GetDirectories(managementFolderPath).Length))
                    {
                        // The management folder itself goes only when no files or subfolders
                        // remain, so anything not deleted above keeps it in place.
                        Directory.Delete(managementFolderPath);
                    }

                    // delete MUSIC_PUB only if there are no files to avoid accidental file deletion.
                    if (Directory.Exists(musicFolderPath))
                    {
                        // The music folder is likewise removed only when it has neither files nor
                        // subfolders.
                        DirectoryInfo dir        = new DirectoryInfo(musicFolderPath);

                        if (null != dir)
                        {
                            FileInfo[] files         = dir.GetFiles();
                            DirectoryInfo[] subFolds = dir.GetDirectories();

                            if (files.Length.Equals(0) && subFolds.Length.Equals(0))
                            {
                                Directory.Delete(musicFolderPath);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    realValue = false;
                }
            }

            return realValue;
        }

        /// <summary>
        /// Reads icon file.
        /// </summary>
        /// <param name="driveLetter">Drive letter</param>
        /// <returns>Loaded image.</returns>
        private Image LoadTargetDeviceIcon(string driveLetter)
        {
            // The path is built from the first character of driveLetter, so an empty string throws
            // here before the try block.
            string iconPath = Zalnodor.Music.Database.SDRipping.SDRippingUtil.DriveRoot(driveLetter[0]) + "\\" + TargetDeviceSettingDefines.ManagementFolderName + "\\" + TargetDeviceSettingDefines.IconFileName;
            Image realValue = null;

            // A missing icon file gives null without a message; a file that fails to load shows
            // the error and also gives null.
            if (File.Exists(iconPath))
            {
                try
                {
                    realValue = Image.FromFile(Path.GetFullPath(iconPath));
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            return realValue;
        }

        #endregion FileSystem method

        #region UIEvent

        /// <summary>
        /// Cancels tooltips in two cases: the time bar's when its IsToolTipValid is false, and any
        /// other control's while that control is disabled.
        /// </summary>
        private void toolTipMainFrame_Popup(object sender, PopupEventArgs e)
        {
            if (null != e.AssociatedControl)
            {
                if (playerView.TimeBar.Equals(e.AssociatedControl))
                {
                    if (playerView.TimeBar.IsToolTipValid == false)
                    {
                        e.Cancel = true;
                    }
                }
                else if (!e.AssociatedControl.Enabled)
                {
                    e.Cancel = true;
                }
            }
        }

        #endregion UIEvent

        #region Target File System Watcher management

        /// <summary>
        /// Activation requests a free-space refresh and restarts the watcher for the selected
        /// target. Deactivation stops it, so target file changes are watched only while the window
        /// is active.
        /// </summary>
        private void MainFrameForm_Activated(object sender, EventArgs e)
        {
            using (DebugUtility.AutoTrace())
            {
                UpdateTargetFreeSpace();
                UpdateTargetFileSystemWatcher();
            }
        }

        private void MainFrameForm_Deactivate(object sender, EventArgs e)
        {
            StopTargetFileSystemWatcher();
        }

        /// <summary>
        /// Setting the cursor also steers background analysis: WaitCursor suspends it and any other
        /// cursor resumes it, before the base cursor is set. With no analysis module, only the
        /// cursor changes.
        /// </summary>
        public override Cursor Cursor
        {
            get
            {
                return base.Cursor;
            }
            set
            {
                if (null != _backgroundAnalyzeModule)
                {
                    if (value == Cursors.WaitCursor)
                    {
                        _backgroundAnalyzeModule.Suspend();
                    }
                    else
                    {
                        BackgroundAnalyzeResume();
                    }
                }
                
                base.Cursor = value;
            }
        }

        #endregion Target File System Watcher management

        private static bool IsConditionalSettingAvailableModel(ITargetDevice target)
        {
            return IsConditionalSettingAvailableModel(TargetExtendInfo.GetTargetExtendInfo(target).ModelType);
        }

        /// <summary>
        /// True for the listed model type strings and for an empty one; any other value, null
        /// included, gives false.
        /// </summary>
        private static bool IsConditionalSettingAvailableModel(string modelType)
        {
            if ((modelType == "07.5") ||
                (modelType == "08") ||
                (modelType == "08TOS") ||
                (modelType == "09WWN") ||
                (modelType == string.Empty) ||
                (modelType == "11JJN"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Parses ExtendProperty as XML and reads the first TotalSongFileSize element anywhere
        /// under the root. A non-zero value loses one, and a missing property or element gives 0.
        /// Malformed XML or non-numeric text throws.
        /// </summary>
        private static ulong GetTotalSongFileSizeInExtendProperty(ITargetDevice target)
        {
            ulong totalSongFileSize = 0;

            if ((target.ExtendProperty != null) && (target.ExtendProperty != string.Empty))
            {
                System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
                xDoc.LoadXml(target.ExtendProperty);
                System.Xml.XmlElement element = xDoc.DocumentElement;
                System.Xml.XmlNodeList nodeList = element.GetElementsByTagName("TotalSongFileSize");
                if (0 < nodeList.Count)
                {
                    string s = nodeList[0].InnerText;
                    totalSongFileSize = Convert.ToUInt64(s);
                    if (0 < totalSongFileSize)
                    {
                        --totalSongFileSize;
                    }
                }
            }

            return totalSongFileSize;
        }

        /// <summary>
        /// Same scheme as GetTotalSongFileSizeInExtendProperty, applied to the TotalSongCount
        /// element.
        /// </summary>
        private static int GetTotalSongFileCountInExtendProperty(ITargetDevice target)
        {
            int numberOfSong = 0;

            if ((target.ExtendProperty != null) && (target.ExtendProperty != string.Empty))
            {
                System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
                xDoc.LoadXml(target.ExtendProperty);
                System.Xml.XmlElement element = xDoc.DocumentElement;
                System.Xml.XmlNodeList nodeList = element.GetElementsByTagName("TotalSongCount");
                if (0 < nodeList.Count)
                {
                    string s = nodeList[0].InnerText;
                    numberOfSong = Convert.ToInt32(s);
                    if (0 < numberOfSong)
                    {
                        --numberOfSong;
                    }
                }
            }

            return numberOfSong;
        }

        /// <summary>
        /// Starts from the full capacity in bytes, TargetSize MiB shifted left by 20, and replaces
        /// it with the AvailableAreaSize element minus one when present. That element is written
        /// one higher by UpdateRealTargetFreeArea.
        /// </summary>
        private static ulong GetAvailableFreeAreaSizeInExtendProperty(ITargetDevice target)
        {
            ulong freeArea = ((ulong)target.TargetSize << 20);

            if ((target.ExtendProperty != null) && (target.ExtendProperty != string.Empty))
            {
                System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
                xDoc.LoadXml(target.ExtendProperty);
                System.Xml.XmlElement element = xDoc.DocumentElement;
                System.Xml.XmlNodeList nodeList = element.GetElementsByTagName("AvailableAreaSize");
                if (0 < nodeList.Count)
                {
                    string s = nodeList[0].InnerText;
                    freeArea = Convert.ToUInt64(s);
                    if (0 < freeArea)
                    {
                        --freeArea;
                    }
                }
            }

            return freeArea;
        }

        /// <summary>
        /// The grid's all-artists-and-albums state is set only when index 0 is selected in both the
        /// artist and the album list.
        /// </summary>
        private void UpdateIsAllArtistAlbumSelected()
        {
            if ((true == filelist.ArtistListBox.SelectedIndices.Contains(0)) &&
               (true == filelist.AlbumListBox.SelectedIndices.Contains(0)))
            {
                filelist.DataGridView.IsSelectedAllAtristAndAlbbum = true;
            }
            else
            {
                filelist.DataGridView.IsSelectedAllAtristAndAlbbum = false;
            }
        }

        private void InitializeFileSystemWatcher()
        {
            // The handler is attached before StartWatcher, so a FreeAreaChanged raised by the
            // first watch reaches it.
            _targetFileSystemWatcher.FreeAreaChanged += TargetFileSystemWatcher_FreeAreaChanged;

            // Watching starts only when devices exist and a target id is set. The device's current
            // free area is then measured and stored.
            if (0 < _dbMaster.TargetDevices.Count)
            {
                if (0 != _songSelectParams.TargetDevice)
                {
                    ITargetDevice target         = _dbMaster.TargetDevices[_songSelectParams.TargetDevice];
                    IManagedFilePath managedPath = target.TargetFolder;
                    string path                  = _managedPathContext.GetRealPath(managedPath);

                    _targetFileSystemWatcher.StartWatcher(path);
                    UpdateRealTargetFreeArea();
                }
            }
        }

        /// <summary>
        /// A free-area change both requests the status label update and writes the new free area
        /// into the device record.
        /// </summary>
        private void TargetFileSystemWatcher_FreeAreaChanged(object sneder, EventArgs e)
        {
            UpdateTargetFreeSpace();
            UpdateRealTargetFreeArea();
        }

        /// <summary>
        /// Same guards as UpdateTargetFreeSpace. With no devices, path stays null and is still
        /// passed to StartTargetFileSystemWatcher.
        /// </summary>
        private void UpdateTargetFileSystemWatcher()
        {
            if (true == IsSynchronousProcessing)
            {
                return;
            }

            if (0 == libraryTargetTreeView.GetSelectedTargetID())
            {
                return;
            }

            string path = null;
            
            if (0 < _dbMaster.TargetDevices.Count)
            {
                uint targetDeviceId          = _songSelectParams.TargetDevice;
                ITargetDevice target         = _dbMaster.TargetDevices[targetDeviceId];
                IManagedFilePath managedPath = target.TargetFolder;
                path                         = _managedPathContext.GetRealPath(managedPath);

                UpdateRealTargetFreeArea();
            }

            StartTargetFileSystemWatcher(path);
        }

        private void StartTargetFileSystemWatcher(string path)
        {
            _targetFileSystemWatcher.StartWatcher(path);
        }

        private void StopTargetFileSystemWatcher()
        {
            _targetFileSystemWatcher.StopWatcher();
        }

        /// <summary>
        /// Searches the directory specified and child directory, and get these files size.
        /// </summary>
        /// <param name="dir">searches this directory</param>
        /// <param name="totalSize">Num normal files size of this directory.</param>
        /// <returns>always true</returns>
        private bool SearchDirectoryTotalFileSize(DirectoryInfo dir, ref ulong totalSize)
        {
            // Adds the length of every file under dir, recursing into each subfolder; files of
            // 100, 200 and 300 bytes plus a subfolder holding 400 bytes add 1000. bRet never
            // changes, and a folder that cannot be read throws out through every level.
            bool bRet = true;

            // Indexes files size in this directory.
            FileInfo[] aryFiles = dir.GetFiles();
            foreach (FileInfo fi in aryFiles)
            {
                string path = System.IO.Path.Combine(dir.FullName, fi.Name);
                FileInfo realFileInfo = new FileInfo(path);
                totalSize += (ulong)realFileInfo.Length;
            }

            // Recursively Searches
            DirectoryInfo[] subDirectories = dir.GetDirectories();
            foreach (DirectoryInfo subDir in subDirectories)
            {
                SearchDirectoryTotalFileSize(subDir, ref totalSize);
            }

            return bRet;
        }

        /// <summary>
        /// Get real target free area.  The parameter targetDevice must not null.
        /// </summary>
        /// <param name="targetDevice">ITargetDevice</param>
        /// <returns>Returns real target free area. (read value from a target)</returns>
        private ulong GetRealTargetFreeArea(ITargetDevice targetDevice)
        {
            // A null device throws at once rather than failing on its TargetSize.
            if (targetDevice == null) { throw new ArgumentNullException("targetDevice"); }

            ulong nAvailableFreeArea = 0;
            ulong targetSizeInByte = ((ulong)targetDevice.TargetSize << 20);

            IManagedFilePath pathMgd = targetDevice.TargetFolder;
            string realPath = _managedPathContext.GetRealPath(pathMgd);

            // A null real path gives 0. UpdateRealTargetFreeArea also screens out an empty path
            // before calling.
            if (realPath != null)
            {
                // For CD-R the free area is capacity minus the content size, held at 0 when
                // content is larger, because ulong subtraction would wrap. A 700 MiB capacity with
                // 710 MiB of content gives 0.
                if (targetDevice is ICDRDevice)
                {
                    //＋ＣＤＲなら内容ファイルサイズから
                    ulong cdrTotalSize = 0;
                    DirectoryInfo dirInfo = new DirectoryInfo(realPath);
                    SearchDirectoryTotalFileSize(dirInfo, ref cdrTotalSize);

                    if (targetSizeInByte > cdrTotalSize)
                    {
                        nAvailableFreeArea = targetSizeInByte - cdrTotalSize;
                    }
                    else
                    {
                        nAvailableFreeArea = 0;
                    }
                }
                else
                {
                    // Other device kinds read the drive's available free space; a drive that is
                    // not ready gives 0.
                    DriveInfo driveInfo = new DriveInfo(realPath);
                    if ((driveInfo != null) && (driveInfo.IsReady))
                    {
                        nAvailableFreeArea = (ulong)driveInfo.AvailableFreeSpace;
                    }
                }
            }

            return nAvailableFreeArea;
        }

        /// <summary>
        /// Measures the target's free area and stores it with the device, writing to the database
        /// only when it differs from the stored value.
        /// </summary>
        private void UpdateRealTargetFreeArea()
        {
            // If target list get zero, no need to update the target free area.
            if (0 < _dbMaster.TargetDevices.Count)
            {
                // Gets target device, then get real target free area.
                uint targetDeviceId = _songSelectParams.TargetDevice;
                // An id that is not among the devices, including the unset value, returns without
                // any change.
                if (!_dbMaster.TargetDevices.ContainsKey(targetDeviceId))
                {
                    return;
                }
                ITargetDevice target = _dbMaster.TargetDevices[targetDeviceId];

                IManagedFilePath pathMgd = target.TargetFolder;

                // Get the real target path.
                string realPath = _managedPathContext.GetRealPath(pathMgd);

                // Return value must not be null and not empty.
                if ((realPath != null) && (realPath != string.Empty))
                {
                    ulong totalRealTargetFreeArea =
                        this.GetRealTargetFreeArea(target);

                    // Check the property exist in case the COMPACT DB is empty.
                    TargetExtendInfo extendInfo =
                        TargetExtendInfo.GetTargetExtendInfo(target);
                    // A null ModelName means the extend info holds no model record, and nothing is
                    // stored in that case.
                    if (extendInfo.ModelName != null)
                    {
                        if (totalRealTargetFreeArea != extendInfo.AvailableAreaSize)
                        {
                            // Add 1 before store value. This added value
                            // will be subtract, when this value is read from DB.
                            extendInfo.AvailableAreaSize =
                                totalRealTargetFreeArea + 1;

                            TargetExtendInfo.SetTargetExtendInfo(target, extendInfo);
                            _dbMaster.UpdateDevice(target);
                        }
                    }
                }
            }
        }

        private void UpdateCreatePlaylistMenuEnabled()
        {
            IxdavoLibraryTargetTreeNode selectedNode = libraryTargetTreeView.GetSelectedNode();

            if (null != selectedNode)
            {
                // Four node types enable all four playlist menu entries. Any other node type, or
                // no selection at all, disables them.
                if ((selectedNode.Type == IxdavoLibraryTargetTreeViewNodeType.Target) ||
                    (selectedNode.Type == IxdavoLibraryTargetTreeViewNodeType.TargetAllSongs) ||
                    (selectedNode.Type == IxdavoLibraryTargetTreeViewNodeType.TargetAllVideos) ||
                    (selectedNode.Type == IxdavoLibraryTargetTreeViewNodeType.Playlist))
                {
                    mainMenu_FileMenu_NewPlaylist.Enabled = true;
                    mainMenu_FileMenu_AutoPlaylist.Enabled = true;
                    mainMenu_FileMenu_NewVideoPlaylist.Enabled = true;
                    mainMenu_FileMenu_ImportPlaylist.Enabled = true;
                }
                else
                {
                    mainMenu_FileMenu_NewPlaylist.Enabled = false;
                    mainMenu_FileMenu_AutoPlaylist.Enabled = false;
                    mainMenu_FileMenu_NewVideoPlaylist.Enabled = false;
                    mainMenu_FileMenu_ImportPlaylist.Enabled = false;
                }
            }
            else
            {
                mainMenu_FileMenu_NewPlaylist.Enabled = false;
                mainMenu_FileMenu_AutoPlaylist.Enabled = false;
                mainMenu_FileMenu_NewVideoPlaylist.Enabled = false;
                mainMenu_FileMenu_ImportPlaylist.Enabled = false;
            }

            // The two toolbar buttons copy the menu state, so they always match their menu
            // entries.
            toolBar_NewPlaylist.Enabled = mainMenu_FileMenu_NewPlaylist.Enabled;
            toolBar_AutoPlaylist.Enabled = mainMenu_FileMenu_AutoPlaylist.Enabled;
        }

        private void InitilaizeIdleProcess()
        {
            // Application_Idle runs every time the message queue empties, which is where the
            // deferred display work is done.
            Application.Idle += Application_Idle;
        }

        private void Application_Idle(object sender, EventArgs e)
        {
            // The file count display is recomputed once per request, then the flag is cleared so
            // later idle passes skip it.
            if (IsUpdateNumberOfFilesDisplay == true)
            {
                this.UpdateNumberOfFilesDisplay();
                this.IsUpdateNumberOfFilesDisplay = false;
            }

            UpdateTargetFreeSpaceOnIldeProc();
            EditMenu_EnableControl();
        }

        private bool IsUpdateNumberOfFilesDisplay
        {
            get { return _updateNumberOfFilesDisplay; }
            set { _updateNumberOfFilesDisplay = value; }
        }

        /// <summary>
        /// Returns each SONG_ID once, in the view's order; ids A, B, A, C give A, B, C. The
        /// dictionary only serves as a fast membership test, and its values are unused.
        /// </summary>
        private System.Collections.Generic.List<string> GetFilteredSongIdListByParameters(uint srcTargetId, string playlistName, string[] artistName, string[] albumName)
        {
            System.Collections.Generic.List<string> listSongId = new System.Collections.Generic.List<string>();

            using (DataView view = _dbMaster.CreateCustomFilteredView(srcTargetId, playlistName, artistName, albumName))
            {
                System.Collections.Generic.Dictionary<string, int> dicSongId = new System.Collections.Generic.Dictionary<string, int>();

                for (int iSongId = 0; iSongId < view.Count; iSongId++)
                {
                    string songid = (string)view[iSongId]["SONG_ID"];
                    if (!dicSongId.ContainsKey(songid))
                    {
                        dicSongId.Add(songid, 0);
                        listSongId.Add(songid);
                    }
                }
            }

            return listSongId;
        }

        /// <summary>
        /// Songs of the given artists, taken from the source target and playlist, are added only
        /// when the destination names a playlist. An empty or tab destination adds nothing, though
        /// row selection is still locked and unlocked.
        /// </summary>
        private void AddArtistSongsToTarget(UInt32 destTargetId, string destPlaylistName, uint srcTargetId, string[] artistName, string srcPlaylistName)
        {
            System.Collections.Generic.List<string> listSongId = GetFilteredSongIdListByParameters(srcTargetId, srcPlaylistName, artistName, null);

            if (0 < listSongId.Count)
            {
                // Row selection in the grid is locked while the playlist changes and unlocked
                // afterwards.
                LockRowSelection();

                if ((destPlaylistName != "") && (destPlaylistName != "\t"))// Library root
                {
                    this.AddSongsToPlaylistForTarget(destTargetId, destPlaylistName, listSongId.ToArray());
                }

                UnlockRowSelection();
            }
        }

        /// <summary>
        /// Album counterpart of AddArtistSongsToTarget, filtering the source by albumName instead
        /// of artist.
        /// </summary>
        private void AddAlbumSongsToTarget(UInt32 destTargetId, string destPlaylistName, uint srcTargetId, string[] albumName, string srcPlaylistName)
        {
            System.Collections.Generic.List<string> listSongId = GetFilteredSongIdListByParameters(srcTargetId, srcPlaylistName, null, albumName);

            if (0 < listSongId.Count)
            {
                LockRowSelection();

                if (destPlaylistName != "" && destPlaylistName != "\t") // Library root
                {
                    this.AddSongsToPlaylistForTarget(destTargetId, destPlaylistName, listSongId.ToArray());
                }

                UnlockRowSelection();
            }
        }

        /// <summary>
        /// Creates a playlist named keywordName, adds songIds to it and refreshes the target's
        /// playlists. Returns false, without adding songs, when the limit is reached or creation
        /// fails.
        /// </summary>
        private bool AddKewordToTarget(uint targetId, string keywordID, string keywordName, string[] songIds, bool bLibraryAcitivate, PlaylistContentsKind kind)
        {
            bool realValue = false;

            // Checks the update target kind.
            Dictionary<string, string> playlistNames = _dbMaster.GetAllPlaylistNames(targetId, kind);
            // Only playlists of the same kind on this target count toward the limit; at the limit
            // nothing is created.
            if (playlistNames.Count >= PlaylistDefines.MaxPlaylistAllowLimit)
            {
                MessageBox.Show(Properties.Resources.String_PlaylistExeedAllowLimit, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // Adds new playlist
            try
            {
                _dbMaster.AddNewPlaylist(targetId, keywordName, kind);
                realValue = true;
            }
            catch (MusicRecordException ex)
            {
                string strMsg = null;
                // A name already in use gets its own message; any other database error gets a
                // general one.
                if (MusicRecordException.ErrorType.RecordExists == ex.errorType)
                {
                    strMsg = Properties.Resources.String_SamePlaylistNameErrorForAddNewPlaylist;
                }
                else
                {
                    strMsg = Properties.Resources.String_UnknownErrorForAddNewPlaylist;
                }

                MessageBox.Show(strMsg, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                realValue = false;
            }

            // Adds songs to playlist
            if (realValue == true)
            {
                try
                {
                    // Setting Cursor suspends background analysis through the Cursor override. The
                    // finally block restores Default, which resumes it even if adding songs
                    // throws.
                    Cursor = Cursors.WaitCursor;

                    _dbMaster.AddPlaylistSongs(targetId, keywordName, 0, songIds, null);

                    RefreshTargetPlaylist(targetId);
                }
                finally
                {
                    Cursor = Cursors.Default;
                }
            }

            return realValue;
        }

        private bool CopyPlaylistToCurrentTarget(uint toTarget, uint fromTarget, string playlistName, bool isPaste)
        {
            bool realValue = false;

            //  Checks playlist
            PlaylistContentsKind fromTargetKind = _dbMaster.GetPlaylistContentsKind(fromTarget, playlistName);
            // The source playlist's kind decides which destination playlists count toward the
            // limit.
            Dictionary<string, string> playlistNames = _dbMaster.GetAllPlaylistNames(toTarget, fromTargetKind);
            if (playlistNames.Count >= PlaylistDefines.MaxPlaylistAllowLimit)
            {
                MessageBox.Show(Properties.Resources.String_PlaylistExeedAllowLimit, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // Copy playlist from selected target to this target.
            try
            {
                _dbMaster.CopyPlaylist(toTarget, fromTarget, playlistName);
                realValue = true;
            }
            catch (MusicRecordException ex)
            {
                string strMsg = null;

                if (MusicRecordException.ErrorType.RecordExists == ex.errorType)
                {
                    strMsg = Properties.Resources.String_SamePlaylistNameErrorForAddNewPlaylist;
                }
                else
                {
                    strMsg = Properties.Resources.String_UnknownErrorForAddNewPlaylist;
                }

                MessageBox.Show(strMsg, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                realValue = false;
            }

            // Refresh TargetTreeView
            if ((true == realValue) && (isPaste != false))
            {
                // On success with isPaste set, the refresh names the copied playlist. Otherwise,
                // failures after the limit check included, the whole target's playlists are
                // refreshed.
                this.RefreshTargetPlaylist(toTarget, playlistName);
            }
            else
            {
                this.RefreshTargetPlaylist(toTarget);
            }

            return realValue;
        }

        private void LockRowSelection()
        {
            // Locks the grid's row selection state; the playlist helpers above pair it with
            // UnlockRowSelection.
            filelist.DataGridView.LockRowSelectionChangingState();
        }
    }
}
