/*
 * Shows a modal progress dialog while a background thread scans a player drive for song files,
 * reads each file's tags and writes the player's track database into the management folder. The
 * worker reaches the dialog only through Post, which queues progress updates and the final
 * DialogResult on the UI thread, and Ask, which blocks on Invoke to get the caller's answer for an
 * unreadable file. Cancel sets a volatile flag that the worker checks before each file and before
 * writing, and Run returns true only when the database was written and Cancel was not pressed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Zalnodor.Common;
using Zalnodor.Controls;
using Zalnodor.Music.Database.DAP;
using Zalnodor.Music.Database.DAP.DapBuilder;
using Zalnodor.Music.File;
using Zalnodor.Music.Types;
using Zalnodor.Properties;
using Zalnodor.Utility;

namespace Zalnodor
{
    /// <summary>
    /// データベース出力進捗ダイアログ
    /// Writes the database of a player without registering it as a target: the songs already on
    /// the player are read and listed in X:\zalnodor.dap\music.dap, with a progress bar and a Cancel
    /// button. A song that cannot be read is handed to the caller's FileSyncCallback (on the UI
    /// thread): Stop ends the output, any other answer leaves the song out.
    /// </summary>
    public partial class DataBaseOutputProgressForm : IxdavoForm
    {
        private readonly string _driveLetter;
        /// <summary>
        /// Volatile so the worker thread sees the UI thread's write; only the Cancel button sets
        /// it.
        /// </summary>
        private volatile bool _canceled = false;

        /// <param name="driveLetter">プレイヤーのドライブ（"E:" など）</param>
        public DataBaseOutputProgressForm(string driveLetter)
        {
            _driveLetter = driveLetter;
            InitializeComponent();
            this.Text = this.ProductName;
            this.labelMessage.Text = Resources.String_Progress_DatabaseCreating;
        }

        /// <summary>
        /// 進捗ダイアログを表示してデータベースを出力する
        /// </summary>
        /// <param name="managedPathContext">曲ファイルのパスから曲IDを作るコンテキスト</param>
        /// <param name="callBack">読めない曲の扱いを問い合わせるコールバック</param>
        /// <returns>データベースを書き込んだとき true、中止・失敗のとき false</returns>
        public bool Run(ManagedPathContext managedPathContext, FileSyncCallback callBack)
        {
            bool written = false;
            // The worker starts from Shown, so the window handle exists before its first Post or
            // Ask; without a handle Post does nothing and Ask answers Stop.
            this.Shown += delegate
            {
                Thread worker = new Thread(delegate()
                {
                    try
                    {
                        // Captured local, read by Run after ShowDialog returns.
                        written = WriteDatabase(managedPathContext, callBack);
                    }
                    catch (Exception ex)
                    {
                        ExceptionLog.Write(ex, "DataBaseOutputProgressForm");
                        // Any unexpected error is reported as IOError with no file name; the
                        // answer is ignored and written stays false.
                        Ask(callBack, FileSyncProblem.IOError, null, ex);
                    }
                    Post(new MethodInvoker(delegate
                    {
                        // After Cancel the dialog already holds DialogResult.Cancel, so the
                        // worker's result does not replace it.
                        if (!_canceled)
                        {
                            this.DialogResult = written ? DialogResult.OK : DialogResult.Abort;
                        }
                    }));
                });
                worker.IsBackground = true;
                worker.Start();
            };
            this.ShowDialog();
            // ShowDialog can return on Cancel while the worker is still running, so the flag
            // decides then; even if the database was already written, a cancelled run returns
            // false.
            return written && !_canceled;
        }

        private bool WriteDatabase(ManagedPathContext managedPathContext, FileSyncCallback callBack)
        {
            string root = new DriveInfo(_driveLetter).RootDirectory.FullName;
            string managementFolder = Path.Combine(root, TargetDeviceSettingDefines.ManagementFolderName);
            string rootDir = DapDirectory(root);
            // The short form is uppercased so it matches the uppercased short song paths built
            // below.
            string rootShortDir = DapDirectory(FileUtil.ToShortPathName(root).ToUpper());

            List<string> files = new List<string>();
            foreach (string file in SongFinder.enumFiles(root))
            {
                // Files inside the management folder are skipped, so the player's own database
                // folder is never listed as songs.
                if (!file.StartsWith(managementFolder, StringComparison.OrdinalIgnoreCase) && SongFinder.isSongFile(file))
                {
                    files.Add(file);
                }
            }

            List<IDapTrack> tracks = new List<IDapTrack>();
            for (int i = 0; i < files.Count; i++)
            {
                if (_canceled)
                {
                    return false;
                }
                // Example: with 4 files the bar shows 0, 25, 50 and 75, each set before that file
                // is read.
                int percent = (i * 100) / files.Count;
                string current = files[i];
                Post(new MethodInvoker(delegate
                {
                    this.progressBar.Value = percent;
                    this.labelFile.Text = current;
                }));

                ISongInfo info;
                try
                {
                    info = SongFinder.GetSongFile(current).readSongInfo();
                }
                catch (Exception ex)
                {
                    // Ask blocks the worker until the callback returns on the UI thread; Stop
                    // abandons the whole output with nothing written.
                    if (Ask(callBack, FileSyncProblem.ReadError, current, ex) == FileSyncAnswer.Stop)
                    {
                        return false;
                    }
                    continue;
                }
                // A file that yields no info is skipped without asking the caller.
                if (info == null)
                {
                    continue;
                }

                string shortPath = FileUtil.ToShortPathName(current).ToUpper();
                DAPSongTrack track = new DAPSongTrack();
                // The ID comes from the managed path that the caller's context builds for the full
                // file path.
                track.TrackID = new DAPTrackID(managedPathContext.GetManagedPath(current).UniqueID);
                track.TrackName = info.SONG_NAME ?? string.Empty;
                track.ArtistName = info.ARTIST_NAME ?? string.Empty;
                track.AlbumName = info.ALBUM_NAME ?? string.Empty;
                track.GenreName = info.GENRE_NAME ?? string.Empty;
                track.AlbumTrack = info.ALBUM_TRACK;
                // Example: "E:\Music\A\song.mp3" with root "E:/" gives folder "/Music/A/" and file
                // name "song.mp3".
                track.FolderName = "/" + RelativeFolder(rootDir, current);
                track.FileName = Path.GetFileName(current);
                track.ShortFolderName = "/" + RelativeFolder(rootShortDir, shortPath);
                track.ShortFileName = Path.GetFileName(shortPath);
                track.Duration = info.DURATION;
                track.FileSize = info.FILE_SIZE;
                tracks.Add(track);
            }
            if (_canceled)
            {
                return false;
            }

            Directory.CreateDirectory(managementFolder);
            // File.Create replaces any existing database file.
            using (Stream stream = System.IO.File.Create(Path.Combine(managementFolder, TargetDeviceSettingDefines.DAPDataBaseFileName)))
            {
                // Only the scanned tracks are written; both playlist lists are empty.
                DapWriter.Write(stream, (DAPFeature)0, tracks, new List<IDapPlaylist>(), new List<DapExtensiblePlaylist>(), DapBuilder.UnknownName_Song);
            }
            return true;
        }

        /// <summary>
        /// "E:\" → "E:/" (DAP のパスは "/" 区切り)
        /// </summary>
        private static string DapDirectory(string path)
        {
            string dir = path.Replace(@"\", "/");
            // Example: "E:\" becomes "E:/"; a path without a trailing separator gets one added.
            return dir.EndsWith("/") ? dir : dir + "/";
        }

        /// <summary>
        /// ルートからのフォルダ部分（"/" 区切り、末尾 "/"）
        /// </summary>
        private static string RelativeFolder(string rootDir, string fullPath)
        {
            string relative = fullPath.Replace(@"\", "/");
            // A path outside the root is kept whole.
            if (relative.StartsWith(rootDir, StringComparison.OrdinalIgnoreCase))
            {
                relative = relative.Substring(rootDir.Length);
            }
            // Keeps everything up to the last slash, so "Music/A/song.mp3" gives "Music/A/" and a
            // file directly in the root gives "".
            return relative.Substring(0, relative.LastIndexOf('/') + 1);
        }

        private FileSyncAnswer Ask(FileSyncCallback callBack, FileSyncProblem problem, string readFile, Exception ex)
        {
            // Without a callback or a live window, the answer is Stop, so a read error ends the
            // output.
            if (callBack == null || IsDisposed || !IsHandleCreated)
            {
                return FileSyncAnswer.Stop;
            }
            // Invoke runs the callback on the UI thread and waits for its answer; the fourth
            // argument is always passed as null here.
            return (FileSyncAnswer)Invoke(callBack, problem, readFile, null, ex);
        }

        private void Post(MethodInvoker method)
        {
            try
            {
                if (!IsDisposed && IsHandleCreated)
                {
                    // BeginInvoke queues the update without waiting, so the worker keeps reading
                    // while the UI repaints.
                    BeginInvoke(method);
                }
            }
            catch (InvalidOperationException)
            {
                // closed by Cancel meanwhile
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // The flag is set before DialogResult closes the dialog, so Run sees it once
            // ShowDialog returns.
            _canceled = true;
            this.DialogResult = DialogResult.Cancel;
        }
    }
}
