/*
 * Builds a music.dap database and its album-art and motion-browse image files under zalnodor.dap
 * on a target drive from a list of ripped albums. The constructor wraps the caller's progress and
 * problem callbacks, and SyncToTarget and SyncDelete both run syncToTargetCore. That method turns
 * each existing track file into a song record and each album artwork into one entry per picture
 * ID. It then deletes and copies art through FileSynchronizer, writes music.dap, copies
 * motion-browse images, and finally saves or removes the art.sync and mbart.sync records. Progress
 * is weighted by bytes, and a false answer from the caller cancels the run.
 */
namespace Zalnodor.Music.Database
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Drawing;
    using Zalnodor.Win32;
    using Zalnodor.Utility;
    using Zalnodor.Music.Database.DAP;
    using Zalnodor.Music.Types;
    using Zalnodor.Music.Database.DAP.DapBuilder;
    using static Zalnodor.Music.Analyze.SoundNavigator;
    using System.Collections;
    using Zalnodor.Music.File.Sync;
    using Zalnodor.Music.Database.SDRipping;
    using Zalnodor.Music.File;

    public partial class SDRippingMediaSynchronizer
    {
        /// <summary>
        /// Keeps a song map and a playlist map side by side, both keyed by string; Clear empties
        /// both together so they stay in step.
        /// </summary>
        private class SongSyncData
        {
            public readonly Dictionary<string, DAPSongTrackForSync> dictSongs = new Dictionary<string, DAPSongTrackForSync>();
            public Dictionary<string, DapPlaylist> dictPlaylists = new Dictionary<string, DapPlaylist>();
            public void Clear()
            {
                dictSongs.Clear();
                dictPlaylists.Clear();
            }
        }
        /// <summary>
        /// Loads the copied-file map from a sync XML record when constructed and writes it back
        /// with Save.
        /// </summary>
        private class FileSyncObject
        {
            public readonly string BaseFolder;
            public readonly string SyncXMLFile;
            public IDictionary<string, FileInfo[]> FileInfos;
            public IDictionary<string, string> CopiedFiles;
            public FileSyncObject(string baseFolder, string syncXMLFile, IEnumerable<string> itFromFiles)
            {
                BaseFolder = baseFolder;
                SyncXMLFile = syncXMLFile;
                CopiedFiles = FileSynchronizer.LoadSyncXML(SyncXMLFile, BaseFolder);
                FileInfos = new Dictionary<string, FileInfo[]>();
            }
            public void Save()
            {
                // Sizes come from the second FileInfo stored for each key, so every key in
                // CopiedFiles needs a FileInfos entry with at least two elements before Save is
                // called, or the lookup throws.
                FileSynchronizer.SaveSyncXML(SyncXMLFile, BaseFolder, CopiedFiles, f => FileInfos[f][1].Length);
            }
        }
        /// <summary>
        /// Thrown by AutoRetry when the problem callback answers Stop; syncToTargetCore catches it
        /// and returns false.
        /// </summary>
        private class ErrorStopException : ApplicationException
        {
            public ErrorStopException()
            {
            }
        }
        /// <summary>
        /// Turns absolute paths under one root into root-relative paths with forward slashes, in
        /// long form and in upper-case short form, as the song records store them. Both roots end
        /// with a slash, so with root "E:\" the path "E:\Music\A" becomes "/Music/A".
        /// </summary>
        private class DapPathContext
        {
            private string _rootLong;
            private string _rootShort;
            public DapPathContext(string rootDir)
            {
                _rootLong = toSlash(rootDir);
                if (!_rootLong.EndsWith("/")) _rootLong += "/";
                // The short root is upper-cased by toShort, matching the upper-cased short paths
                // that GetShortDir and GetShortFile compare against it.
                _rootShort = toSlash(toShort(rootDir));
                if (!_rootShort.EndsWith("/")) _rootShort += "/";
            }
            public string GetDir(string path)
            {
                // Replace swaps every occurrence of the root text, not only a leading one; the
                // trailing slash is then added, giving "/Music/A/" in the example above.
                path = GetPath(path);
                if (!path.EndsWith("/")) path += "/";
                return path;
            }
            public string GetShortDir(string path)
            {
                // Converts to the short name before stripping the root, so the result is a
                // short-form directory relative to the root with a trailing slash.
                path = toSlash(toShort(path)).Replace(_rootShort, "/");
                if (!path.EndsWith("/")) path += "/";
                return path;
            }
            public string GetPath(string path)
            {
                return toSlash(path).Replace(_rootLong, "/");
            }
            public string GetFile(string path)
            {
                return Path.GetFileName(path);
            }
            public string GetShortFile(string path)
            {
                path = toSlash(toShort(path));
                // When there is no slash, LastIndexOf gives -1, so i is 0 and the whole short path
                // is returned.
                var i = path.LastIndexOf('/') + 1;
                return path.Substring(i);
            }
            private string toSlash(string path)
            {
                return path.Replace("\\", "/");
            }
            private string toShort(string pathLong)
            {
                return FileUtil.ToShortPathName(pathLong).ToUpper();
            }
        }
        /// <summary>
        /// Source side of an art copy: its existence is decided by the caller rather than by the
        /// file system.
        /// </summary>
        private class ArtSrc : FileSynchronizer.ISourceInfo
        {
            private string fullName;
            private bool bExists;
            public ArtSrc(string fullName, bool bExists)
            {
                this.fullName = fullName;
                this.bExists = bExists;
            }
            public bool Exists
            {
                get { return bExists; }
            }
            public DateTime LastWriteTime
            {
                // Always DateTime.MinValue, the same value ArtDest reports, so both sides of an
                // art copy carry one fixed time.
                get { return DateTime.MinValue; }
            }
            public string FullName
            {
                get { return fullName; }
            }
        }
        /// <summary>
        /// Destination side of an art copy; existence and names come from a FileDstInfo on the
        /// target path, while the time is fixed.
        /// </summary>
        private class ArtDest : FileSynchronizer.IDestInfo
        {
            private FileSynchronizer.FileDstInfo info;
            public ArtDest(string path)
            {
                info = new FileSynchronizer.FileDstInfo(path);
            }
            public bool Exists
            {
                get { return info.Exists; }
            }
            public DateTime LastWriteTime
            {
                get { return DateTime.MinValue; }
            }
            public string FullName
            {
                get { return info.FullName; }
            }
            public string DirectoryName
            {
                get { return info.DirectoryName; }
            }
        }
        /// <summary>
        /// Forwards every picture member to the wrapped contents and adds the artwork's original
        /// pixel size, which becomes each song's PictSizeOrg.
        /// </summary>
        private class SyncPictureContents : IPictureContents
        {
            public readonly Size Size;
            private IPictureContents _org;
            public SyncPictureContents(IPictureContents org, Size size)
            {
                _org = org;
                Size = size;
            }
            public string UniqueID
            {
                get { return _org.UniqueID; }
            }
            public string ContentType
            {
                get { return _org.ContentType; }
            }
            public string Description
            {
                get { return _org.Description; }
            }
            public int PictureType
            {
                get { return _org.PictureType; }
            }
            public byte[] Bytes
            {
                get { return _org.Bytes; }
            }
            public Bitmap CreateBitmap()
            {
                return _org.CreateBitmap();
            }
            public Bitmap CreateBitmap(Size bounds)
            {
                return _org.CreateBitmap(bounds);
            }
        }

        /// <summary>
        /// Replaced by an empty array in the constructor when null, so the sync loop can always
        /// enumerate it.
        /// </summary>
        private IList<SDRippingAlbumInfo> _rippingAlbum = null;
        private char _targetDrive = Char.MinValue;
        private ProgressDelegate _progressCallback = null;
        private FileSyncCallback _problemCallback = null;

        public static readonly Size C_MAXSIZE_MOT1 = new Size(94, 94);
        public static readonly Size C_MAXSIZE_MOT2 = new Size(82, 94);
        /// <summary>
        /// Bounding boxes used when art is resized before saving; slide art (IDs ending "_sld")
        /// uses C_MAXSIZE_SLD, and all other art uses C_MAXSIZE_ART.
        /// </summary>
        private readonly Size C_MAXSIZE_ART = new Size(256, 256);
        private readonly Size C_MAXSIZE_SLD = new Size(256, 256);
        private static readonly Bitmap _SlidShadow_Left = CommonImageResource.Shadow_Left;
        private static readonly Bitmap _SlidShadow_Right = CommonImageResource.Shadow_Right;
        private static readonly Bitmap _SlidShadow_Bottom = CommonImageResource.Shadow_bottom;
        private static readonly SolidBrush _BlackBrush = new SolidBrush(Color.Black);

        public SDRippingMediaSynchronizer(IList<SDRippingAlbumInfo> albumList, char driveLetter, ProgressDelegate progressCallback, FileSyncCallback problemCallback)
        {
            // A missing progress callback becomes one that always answers true, so the run never
            // cancels on its own.
            if (progressCallback == null)
            {
                progressCallback += (i, n) => true;
            }
            // A missing problem callback logs any exception and answers Stop for every problem.
            if (problemCallback == null)
            {
                problemCallback += (probrem, readFile, writeFile, exception) =>
                {
                    if (exception != null)
                    {
                        ExceptionLog.Write(exception, "{0}: read={1}, write={2}", probrem.ToString(), readFile, writeFile);
                    }
                    return FileSyncAnswer.Stop;
                };
            }
            SafeTick progressTick = new SafeTick();
            IDelayInvoker delay = new DelayInvokerTimerImpl();
            bool bProgressContinue = true;
            // Throttles calls to the caller's callback. When progressTick has reached 100, any
            // pending delayed call is cancelled, the caller runs at once and its answer is
            // returned. Otherwise a delayed call is scheduled and true is returned, so a cancel
            // given in a delayed call is only seen on the next call.
            _progressCallback = (now, max) =>
            {
                // Once the caller has answered false, every later call returns false without
                // calling the caller again.
                if (!bProgressContinue) return false;
                if (100 <= progressTick.TickCount)
                {
                    delay.Cancel();
                    progressTick.Reset();
                    bProgressContinue = progressCallback(now, max);
                    return bProgressContinue;
                }
                else
                {
                    // The delayed call captures this call's now and max, and its answer is stored
                    // in bProgressContinue instead of being returned.
                    delay.Invoke(100, () => { bProgressContinue = progressCallback(now, max); });
                    return true;
                }
            };
            _problemCallback = problemCallback;
           
            _targetDrive = driveLetter;
            _rippingAlbum = albumList;
            if (_rippingAlbum == null)
            {
                _rippingAlbum = new SDRippingAlbumInfo[0];
            }
        }

        public bool SyncToTarget()
        {
            return syncToTargetCore(false);
        }
        public bool SyncDelete()
        {
            return syncToTargetCore(true);
        }
        /// <summary>
        /// Deletes each existing file in every set and records each parent directory, stopping at
        /// one already recorded; dirBase is recorded first. It then removes the recorded
        /// directories that are empty. Paths are compared case-insensitively, and a Stop answer
        /// from the problem callback ends the whole method.
        /// </summary>
        private void deleteFileAndEmptyDirectory(string dirBase, FileSyncCallback problem, params IEnumerable<string>[] files)
        {
            var dictDir = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            dictDir.Add(dirBase, dirBase);
            foreach (var fileSet in files)
            {
                foreach (var f in fileSet)
                {
                    try
                    {
                        if (!File.Exists(f)) continue;
                        File.Delete(f);
                        var dir = Path.GetDirectoryName(f);
                        // Climbs until the path is empty, already recorded or missing. Deleting
                        // "X:\a\b\c.jpg" with dirBase "X:\a" records only "X:\a\b".
                        while (!string.IsNullOrEmpty(dir) && !dictDir.ContainsKey(dir) && Directory.Exists(dir))
                        {
                            dictDir.Add(dir, dir);
                            dir = Path.GetDirectoryName(dir);
                        }
                    }
                    catch (Exception ex)
                    {
                        var result = problem(FileSyncProblem.Delete, string.Empty, f, ex);
                        if (result == FileSyncAnswer.Stop) return;
                    }
                }
            }

            var lstDir = new List<string>(dictDir.Keys);
            // Sorting longest paths first tries a child such as "X:\a\b" before its parent "X:\a",
            // so the parent can be empty by the time its turn comes.
            Comparison<string> lengthComparer = (a, b) => b.Length - a.Length;
            lstDir.Sort(lengthComparer);
            foreach (var d in lstDir)
            {
                try
                {
                    var i = new DirectoryInfo(d);
                    // Any directory that is gone or still holds files or subdirectories is left
                    // alone, and that includes dirBase.
                    if (!i.Exists || 0 < i.GetFiles().Length || 0 < i.GetDirectories().Length) continue;
                    Directory.Delete(d);
                }
                catch (Exception ex)
                {
                    var result = problem(FileSyncProblem.Delete, string.Empty, d, ex);
                    if (result == FileSyncAnswer.Stop) return;
                }
            }
        }
        /// <summary>
        /// bDeleteOnly only decides whether art byte sizes are summed for progress weighting; every
        /// other step runs in both modes. Returns false on cancel or Stop, and otherwise whether
        /// both sync records were saved without a disk-full error.
        /// </summary>
        private bool syncToTargetCore(bool bDeleteOnly)
        {
            // Builds "<drive root>\zalnodor.dap\<name>" for the database, the motion-browse folder
            // and the sync records.
            FunctionDelegate<string, string> getPath = f => string.Format("{0}\\zalnodor.dap\\{1}", SDRippingUtil.DriveRoot(_targetDrive), f);
            var dapContext = new DapPathContext(SDRippingUtil.DriveRoot(_targetDrive) + "\\");
            var dapDirInfo = new DirectoryInfo(getPath(""));
            var dapFileInfo = new FileInfo(getPath("music.dap"));
            // The previous music.dap is removed before anything else, so a run that fails or has
            // no songs leaves no old database behind.
            if (dapFileInfo.Exists) dapFileInfo.Delete();

            // ファイル状態の列挙
            var dictSongs = new Dictionary<string, DAPSongTrackForSync>();

            // アートのファイル名を取得（重複排除後のリスト）
            var dictArt = new Dictionary<string, SyncPictureContents>();

            foreach (var albumInfo in _rippingAlbum)
            {
                var dapPath = dapContext.GetDir(albumInfo.Directory);
                var dapShortPath = dapContext.GetShortDir(albumInfo.Directory);

                foreach (var trackInfo in albumInfo.Tracks)
                {                    
                    // Tracks with no file name or a missing file get no song record. An album's
                    // artwork is only registered once at least one of its track files exists.
                    if (string.IsNullOrEmpty(trackInfo.FileName)) continue;
                    var fileName = albumInfo.Directory + "\\" + trackInfo.FileName;
                    if (!File.Exists(fileName)) { continue; }

                    // Stays empty for albums without artwork; such songs skip every picture field
                    // later.
                    var pictID = string.Empty;
                    // アートワーク
                    if (albumInfo.Artwork != null)
                    {
                        // ピクチャーコンテンツ
                        var pict = PictureContents.FromImage(albumInfo.Artwork);

                        // ピクチャーID
                        // アートIDが無ければ　uniqueID　で代用
                        pictID = albumInfo.PictID;
                        if (string.IsNullOrEmpty(pictID))
                        {
                            pictID = pict.UniqueID;
                        }

                        // アート抽出リストに登録
                        if (!dictArt.ContainsKey(pictID))
                        {
                            // Only the first album to register an ID supplies the contents and
                            // size; later albums sharing that ID reuse them.
                            dictArt.Add(pictID, new SyncPictureContents(pict, albumInfo.Artwork.Size));
                        }
                    }


                    // DAP情報
                    if (!dictSongs.ContainsKey(fileName))
                    {
                        var song = new DAPSongTrackForSync();
                        song.AlbumName = albumInfo.AlbumName;
                        song.AlbumTrack = trackInfo.TrackNo;
                        song.ArtistName = trackInfo.Artist;
                        song.FileName = dapContext.GetFile(fileName);
                        song.FolderName = dapPath;
                        song.GenreName = trackInfo.Genre;
                        // Sabi is cast straight to uint, and SabiTime is left at 0.
                        song.SabiPosition = (uint)trackInfo.Sabi;
                        song.SabiTime = 0;
                        song.ShortFileName = dapContext.GetShortFile(fileName);
                        song.ShortFolderName = dapShortPath;
                        song.TrackID = new DAPTrackID(fileName);
                        song.TrackName = trackInfo.Title;
                        song.PictID = pictID;
                        if (!string.IsNullOrEmpty(pictID))
                        {
                            // This lookup cannot miss, because any non-empty pictID was added to
                            // dictArt just above.
                            song.PictSizeOrg = dictArt[pictID].Size;
                        }
                        // インプレッション値
                        var impress = (CategoryID)trackInfo.MoodS;
                        // error impress value
                        switch (impress)
                        {
                            case CategoryID.dapUnanalyzed:
                                song.ImpressY = 5;  // 解析不能レコードを　4-4 をはめ込む
                                song.ImpressX = 14;
                                break;
                            case CategoryID.dapAnalysisError:
                                song.ImpressY = 5;  // 解析エラーレコードを　4-5 をはめ込む
                                song.ImpressX = 15;
                                break;
                            default:
                                // For other categories X is the raw category value and Y comes
                                // from Conv13To4.
                                song.ImpressX = (uint)impress;
                                song.ImpressY = (uint)Conv13To4(impress);
                                break;
                        }
                        dictSongs.Add(fileName, song);
                    }
                }
            }

            // mb画像の抽出・・・＞DAP情報用にファイル名・サイズ等
            long totalArtSize = 0;
            // Filled in once the needed motion-browse images are known. Until then, progress is
            // weighted by art bytes alone.
            long totalMBArtSize = 0;
            if (!bDeleteOnly)
            {
                // Sums the encoded byte length of each distinct artwork, weighting copy progress
                // by bytes rather than by file count.
                LoopContext.ForEach(dictArt.Values, p => totalArtSize += p.Bytes.Length);
            }

            // とりあえず同期処理
            var processSyncFiles = new FileSynchronizer();
            // The motion-browse synchronizer works in the mbart folder and starts from the file
            // list saved in mbart.sync by the previous run.
            var mbSync = new MotionPictureSynchronizer(getPath("mbart"));
            mbSync.ProblemCallback += _problemCallback;
            mbSync.SyncInit(FileSynchronizer.LoadSyncXML(getPath("mbart.sync"), getPath("mbart")));
            // プログレス
            var progress = new ProgressStatus();
            // Filled in by progress.GetProgress each time checkCancel runs.
            var phase = ProgressStatus.Phase.None;
            int index = 0, count = 0;
            string file = string.Empty;
            int lastProgressPercentage = 0;
            // While art is copied, converts index/count into bytes and scales to 98. For example,
            // with totalArtSize 307200 and totalMBArtSize 102400, index 2 of 4 gives now 153600
            // and percent 153600*98/409600 = 36. Other phases re-report the last percentage.
            SubDelegate checkCancel = () =>
            {
                if (progress.GetProgress(ref phase, ref index, ref count, ref file))
                {
                    if (phase == ProgressStatus.Phase.CopyFiles)
                    {
                        if (0 != count)
                        {
                            var now = totalArtSize * index / count;
                            //UI 微調整　４−１２　対応　
                            var iSyncPercent = (long)(totalArtSize + totalMBArtSize);
                            var percent = (now * 98) / iSyncPercent;
                            lastProgressPercentage = (int)percent;
                        }
                    }
                    if (!_progressCallback(lastProgressPercentage, 100))
                    {
                        throw new UserCancelException();
                    }
                }
            };
            // Counts the art as fully copied and adds the motion-browse share. At i == files the
            // sum equals the total, giving 98; the final 100 comes after the whole copy.
            mbSync.ProgressCallback += (p, i, files) =>
            {
                if (MotionPictureSynchronizer.SyncProgressPhase.Copy == p && 0 < files)
                {
                    var now = totalArtSize + totalMBArtSize * i / files;
                    //UI 微調整　４−１２　対応　
                    var iSyncPercent = (long)(totalArtSize + totalMBArtSize);
                    var percent = (now * 98) / iSyncPercent;
                    lastProgressPercentage = (int)percent;
                }
                if (!_progressCallback(lastProgressPercentage, 100))
                {
                    throw new UserCancelException();
                }
            };
            var syncArt = Path.Combine(SDRippingUtil.DriveRoot(_targetDrive) + "\\zalnodor.dap", "art");
            var syncArtXML = Path.Combine(SDRippingUtil.DriveRoot(_targetDrive) + "\\zalnodor.dap", "art.sync");
            // Loads the art files copied on earlier runs; this map is updated during the sync and
            // saved in the finally block.
            var copiedArtFiles = FileSynchronizer.LoadSyncXML(syncArtXML, syncArt);
            // Set to false only when saving a sync record hits a disk-full error.
            var bSyncSaved = true;
            try
            {
                // mb画像を先にシンク
                var seqMBfiles = new DapBuilder();
                seqMBfiles.UnknownName = DapBuilder.UnknownName_Song;
                seqMBfiles.Build(DAPFeature.Picture, new List<IDapTrack>(CastUtility.Cast<IDapTrack>(dictSongs.Values)),
                    new IDapPlaylist[0], new DapExtensiblePlaylist[0]);
                totalMBArtSize = mbSync.GetFileInfoFromDap(seqMBfiles).Count * 20L * 1024L;

                // 通常画像を同期
                var seqPictSrc = createPictSourceSeq(dictArt.Keys);
                var copiedSrc = createAlbumartPathResolver(syncArt, seqPictSrc, copiedArtFiles);

                var artsyncmgr = createAlbumArtSyncManager(dictArt);

                // Progress is reset, and checkCancel attached, before both the delete pass and the
                // copy pass.
                progress.Clear();
                progress.CheckCancel = checkCancel;
                // Art deletions run first, then motion-browse deletions, and the art copy consumes
                // the data returned here. music.dap is written after that, because the
                // motion-browse copy needs its appendix.
                var compData = processSyncFiles.SyncDelete(seqPictSrc, syncArt, copiedSrc, copiedArtFiles,
                    progress, artsyncmgr, _problemCallback);
                mbSync.SyncDelete(seqMBfiles);
                
                progress.Clear();
                progress.CheckCancel = checkCancel;
                processSyncFiles.SyncCopy(compData);

                DapBuilder appendix = null;
                // Without songs no music.dap is written, and the motion-browse copy receives a
                // null appendix.
                if (0 < dictSongs.Count)
                {
                    // Songs sharing a picture ID reuse the fields of the first song with that ID,
                    // so each art file is looked up and measured once.
                    var dictSyncSongID = new Dictionary<string, DAPSongTrackForSync>();
                    foreach (var v in dictSongs.Values)
                    {
                        if (string.IsNullOrEmpty(v.PictID)) continue;
                        if (dictSyncSongID.ContainsKey(v.PictID))
                        {
                            var exist = dictSyncSongID[v.PictID];
                            v.PictFileName = exist.PictFileName;
                            v.PictWidth = exist.PictWidth;
                            v.PictHeight = exist.PictHeight;
                            v.PictFileSize = exist.PictFileSize;
                        }
                        else
                        {
                            // Looks up the target path the resolver assigned to this ID, which
                            // already ends in ".jpeg".
                            var pictFile = copiedSrc[v.PictID];
                            var fi = new FileInfo(pictFile);
                            // Picture paths are stored relative to the zalnodor.dap folder, with
                            // forward slashes, as the player expects.
                            v.PictFileName = dapContext.GetPath(pictFile).Replace("/zalnodor.dap/", "");
                            // Records the bounding size, not the actual dimensions of the resized
                            // JPEG.
                            v.PictWidth = C_MAXSIZE_ART.Width;
                            v.PictHeight = C_MAXSIZE_ART.Height;
                            // The size is read from the file just written and narrowed to int.
                            v.PictFileSize = (int)fi.Length;
                            dictSyncSongID.Add(v.PictID, v);
                        }
                    }

                    // プレイリスト
                    var plSeq = new List<DapExtensiblePlaylist>();
                    listupExPlaylist(plSeq, dictSongs);

                    // DAPビルド
                    if (!dapDirInfo.Exists)
                    {
                        dapDirInfo.Create();
                        dapDirInfo.Refresh();
                    }
                                      
                    using (var stream = File.Create(dapFileInfo.FullName))
                    {
                        var specifyFeature = (DAPFeature.Picture | DAPFeature.Sabi | DAPFeature.SlidShow | DAPFeature.MusicLink);
                        // Writes every song with the listed features and returns the appendix that
                        // the motion-browse copy needs.
                        appendix = DapWriter.Write(stream, specifyFeature, CastUtility.Cast<IDapTrack>(dictSongs.Values), null, plSeq, DapBuilder.UnknownName_Song);
                    }
                }
                // MB,ART画像の書きこみ
                try
                {
                    // Rebuilds the art map typed as IPictureContents for the motion-browse copy.
                    var list = new Dictionary<string, IPictureContents>();
                    foreach (var v in dictArt.Keys)
                    {
                        if (!list.ContainsKey(v))
                        {
                            list.Add(v, dictArt[v]);
                        }
                    }
                    mbSync.SyncCopy(appendix, list);
                }
                catch(Exception)
                {
                    // DAPのクリーンナップ
                    try
                    {
                        if (File.Exists(dapFileInfo.FullName))
                        {
                            File.Delete(dapFileInfo.FullName);
                        }
                    }
                    catch(Exception deleteEx)
                    {
                        ExceptionLog.Write(deleteEx, "Motion Browse Abort Cleanup Error");
                    }
                    throw;
                }

                // Reports completion directly, since the scaled values stop at 98.
                _progressCallback(100, 100);
            }
            catch (UserCancelException)
            {
                return false;
            }
            catch (ErrorStopException)
            {
                return false;
            }
            finally
            {
                var syncArtCountSizeSum = new FileSynchronizer.CountAndSize(0, 0);
                var syncMBArtCountSizeSum = new FileSynchronizer.CountAndSize(0, 0);

                try
                {
                    // Saves art.sync with sizes read from disk when art files remain. Otherwise it
                    // deletes the record and removes the art folder if it is empty.
                    if (0 < copiedArtFiles.Count)
                    {
                        FileSynchronizer.SaveSyncXML(syncArtXML, syncArt, copiedArtFiles, f => getFileSize(f));
                    }
                    else
                    {
                        FileInfo xmlInfo = new FileInfo(syncArtXML);
                        if (xmlInfo.Exists) xmlInfo.Delete();
                        try
                        {
                            // 空のディレクトリだったら削除する
                            DirectoryInfo artDirInfo = new DirectoryInfo(syncArt);
                            if (artDirInfo.Exists && artDirInfo.GetFiles().Length < 1 && artDirInfo.GetDirectories().Length < 1)
                            {
                                artDirInfo.Delete();
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionLog.Write(ex, "Sync.DeleteArtDir");
                        }
                    }
                }
                catch (DiskFullException ex)
                {
                    // Only a disk-full error is handled here. It marks the run as not saved; other
                    // exceptions leave the finally block.
                    syncArtCountSizeSum = new FileSynchronizer.CountAndSize(ex.Count, ex.Size);
                    bSyncSaved = false;
                }

                try
                {
                    // Saves the motion-browse file list the same way, or deletes mbart.sync when
                    // the list is empty.
                    var mbcopied = mbSync.GetFileSyncInfo();
                    if (0 < mbcopied.Count)
                    {
                        FileSynchronizer.SaveSyncXML(getPath("mbart.sync"), getPath("mbart"), mbcopied, f => getFileSize(f));
                    }
                    else
                    {
                        FileInfo xmlInfo = new FileInfo(getPath("mbart.sync"));
                        if (xmlInfo.Exists) xmlInfo.Delete();
                    }
                }
                catch (DiskFullException ex)
                {
                    syncMBArtCountSizeSum = new FileSynchronizer.CountAndSize(ex.Count, ex.Size);
                    bSyncSaved = false;
                }
            }

            return bSyncSaved;
        }
        /// <summary>
        /// Reads the current length from disk; FileInfo.Length throws FileNotFoundException when
        /// the file is gone.
        /// </summary>
        static private long getFileSize(string filePath)
        {
            var i = new FileInfo(filePath);
            return i.Length;
        }
        /// <summary>
        /// Copies the IDs and sorts them with case-insensitive ordinal comparison, giving a
        /// repeatable order for the art sync.
        /// </summary>
        private IEnumerable<string> createPictSourceSeq(IEnumerable<string> pictIDs)
        {
            var lstString = new List<string>();
            foreach (var p in pictIDs)
            {
                lstString.Add(p);
            }
            lstString.Sort(StringComparer.OrdinalIgnoreCase.Compare);
            return lstString;
        }
        private IDictionary<string, string> createAlbumartPathResolver(string basePath, IEnumerable<string> seqFromPath, IDictionary<string, string> copiedFiles)
        {
            var resolver = FileSynchronizer.CreateStandardSyncFilePathResolver<string>(basePath, seqFromPath, copiedFiles);
            // 拡張子を付加しておいてほしい
            foreach (var key in new List<string>(resolver.Keys))
            {
                resolver[key] += ".jpeg";
            }
            return resolver;
        }
        /// <summary>
        /// Scales by the smaller of the two ratios, keeping the aspect ratio; it also enlarges
        /// images smaller than the limit. For example, 500x250 within 256x256 gives min(0.512,
        /// 1.024) = 0.512, so the result is 256x128.
        /// </summary>
        static public Size calcPictSize(Size szOrg, Size szLim)
        {
            double w = (double)szLim.Width / (double)szOrg.Width;
            double h = (double)szLim.Height / (double)szOrg.Height;
            var zoomratio = Math.Min(w, h);
            return new Size
            {
                Width = (int)Math.Round(szOrg.Width * zoomratio),
                Height = (int)Math.Round(szOrg.Height * zoomratio)
            };
        }
        /// <summary>
        /// Treats a source as present when its name without extension is a picts key. A copy
        /// decodes that picture, resizes it into its bound, and saves it as JPEG at the
        /// destination.
        /// </summary>
        private FileSynchronizer.ISyncManager createAlbumArtSyncManager(IDictionary<string, SyncPictureContents> picts)
        {
            return new FileSynchronizer.StandardSyncManager
            {
                CreateSourceInfoImpl = fullPath => new ArtSrc(fullPath, picts.ContainsKey(Path.GetFileNameWithoutExtension(fullPath))),
                CreateDestInfoImpl = fullPath => new ArtDest(fullPath),
                CopyImpl = (src, dst) =>
                {
                    var fileNameKey = src.FullName;
                    // The source full name is the picture ID itself, so it indexes picts directly.
                    var pictContents = picts[fileNameKey];

                    // CombineDisposer disposes both the decoded bitmap and the resized one,
                    // whether or not the save succeeds.
                    using (var l = new CombineDisposer())
                    {
                        var bitmap = pictContents.CreateBitmap();
                        l.Add(bitmap);
                        try
                        {
                            if (fileNameKey.EndsWith("_sld"))
                            {
                                var szNew = calcPictSize(bitmap.Size, C_MAXSIZE_SLD);
                                bitmap = new Bitmap(bitmap, szNew);
                                l.Add(bitmap);
                                bitmap.Save(dst.FullName, System.Drawing.Imaging.ImageFormat.Jpeg);
                            }
                            else
                            {
                                var szNew = calcPictSize(bitmap.Size, C_MAXSIZE_ART);
                                bitmap = new Bitmap(bitmap, szNew);
                                l.Add(bitmap);
                                bitmap.Save(dst.FullName, System.Drawing.Imaging.ImageFormat.Jpeg);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Save failures are logged and rethrown so the synchronizer sees the
                            // error.
                            ExceptionLog.Write(ex, "SynArtCopy");
                            throw;
                        }
                    }
                }
            };
        }
        /// <summary>
        /// Runs fTry until it succeeds or fCatch answers something other than Do. A success returns
        /// Do: one failure answered with Do, then a success, returns Do, while a failure answered
        /// with Skip returns Skip.
        /// </summary>
        private static FileSyncAnswer Retry(SubDelegate fTry, FunctionDelegate<FileSyncAnswer, Exception> fCatch)
        {
            var answer = FileSyncAnswer.Do;
            while (answer == FileSyncAnswer.Do)
            {
                try
                {
                    fTry();
                }
                catch (Exception ex)
                {
                    answer = fCatch(ex);
                    continue;
                }
                break;
            }
            return answer;
        }
        /// <summary>
        /// Returns true on success and false on Skip. Stop throws ErrorStopException, which
        /// syncToTargetCore turns into false; Do and any other answer run fTry again.
        /// </summary>
        private bool AutoRetry(SubDelegate fTry, FunctionDelegate<FileSyncAnswer, Exception> exceptionCallback)
        {
            while (true)
            {
                try
                {
                    fTry();
                    return true;
                }
                catch (Exception ex)
                {
                    switch (exceptionCallback(ex))
                    {
                        case FileSyncAnswer.Do:
                            continue;     // 再試行
                        case FileSyncAnswer.Skip:
                            return false;
                        case FileSyncAnswer.Stop:
                            throw new ErrorStopException();     // 強制キャンセル
                        default:
                            continue;
                    }
                }
            }
        }
    }
}
