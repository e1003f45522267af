/*
 * Synchronizes a target device with the master database: it picks the songs and videos meant for
 * the device, copies them together with reduced JPEG artwork and mbart pictures through
 * FileSynchronizer, writes the music.dap and video.dap databases, and records sync times and
 * device totals. SyncToTarget and SyncDelete both run syncToTargetCore. That method fills local
 * track and picture dictionaries through the listup helpers, runs every delete pass before any
 * copy pass, then rewrites the DAP paths of the copied tracks and builds playlists from them. The
 * device, its extended info, the managed path context and a throttled progress callback are set
 * once in the constructor and shared by all steps. Whatever the outcome, the finally block saves
 * the .sync maps and the device totals.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Data;
using Zalnodor.Music.Types;
using Zalnodor.Music.Analyze;
using Zalnodor.Music.Database.DAP;
using Zalnodor.Music.Database.DAP.DapBuilder;
using Zalnodor.Music.File.Sync;
using Zalnodor.Utility;
using Zalnodor.Music.File;
using System.Drawing;

namespace Zalnodor.Music.Database
{
    public partial class SOLRITOSynchronizer
    {
        #region MB-Art 仕様変更対応
        /// <summary>
        /// Public size limits of 94 by 94 and 82 by 94 pixels; being static readonly, these Size
        /// values are fixed once when the type is initialized and are shared by all instances.
        /// </summary>
        public static readonly Size C_MAXSIZE_MOT1 = new Size(94, 94);
        public static readonly Size C_MAXSIZE_MOT2 = new Size(82, 94);        
        #endregion
        #region SLD-Art 仕様変更対応
        /// <summary>
        /// The shadow bitmaps and the black brush are loaded once, when the type is initialized,
        /// from CommonImageResource, and every instance shares them.
        /// </summary>
        private static readonly System.Drawing.Bitmap _SlidShadow_Left = CommonImageResource.Shadow_Left;
        private static readonly System.Drawing.Bitmap _SlidShadow_Right = CommonImageResource.Shadow_Right;
        private static readonly System.Drawing.Bitmap _SlidShadow_Bottom = CommonImageResource.Shadow_bottom;
        private static readonly System.Drawing.SolidBrush _BlackBrush = new SolidBrush(Color.Black);
        #endregion

        #region メンバー変数
        /// <summary>
        /// The constructor casts the given IMasterDatabase2 to this concrete type, so any other
        /// implementation fails there with InvalidCastException; the table, adapter and transaction
        /// calls below all go through this field.
        /// </summary>
        private MasterDBObject3 _dbMaster;
        private ITargetDevice _dev;
        /// <summary>
        /// Extended device settings. ModelType picks the destination layout and whether DAP
        /// databases are written, EnableAlbumArt and EnableUpdateTag switch steps on, and the
        /// Total* members are overwritten at the end of every sync.
        /// </summary>
        private TargetExtendInfo _devExt;
        /// <summary>
        /// A throttled wrapper around the caller's progress delegate, built in the constructor;
        /// returning false means the user asked to stop.
        /// </summary>
        private ProgressDelegate _progressCallback;
        private FileSyncCallback _problemCallback;
        /// <summary>
        /// Converts between managed paths and real PC paths; GetManagedPath(path).UniqueID turns a
        /// source file path back into the SONG_ID key used by the track dictionaries.
        /// </summary>
        private ManagedPathContext _ctx;

        /// <summary>
        /// Song IDs that the model's format checker rejected, keyed by ID with a reason; cleared at
        /// the start of each sync, then filled by listupSong and listupVideo.
        /// </summary>
        private IUnSusuportedSongs _unsupportedSongs = new UnSusuportedSongs();

        //アートワークの最大サイズ
        private readonly System.Drawing.Size C_MAXSIZE_ART = new System.Drawing.Size(256, 256);

        //SlidShow Art の最大サイズ
        private readonly System.Drawing.Size C_MAXSIZE_SLD = new System.Drawing.Size(256, 256);

        #endregion
        #region プロパティ
        /// <summary>
        /// Valid after a sync: holds the IDs the last run skipped for format reasons.
        /// </summary>
        public IUnSusuportedSongs UnsupportedSongs
        {
            get { return _unsupportedSongs; }
        }
        #endregion
        //コンストラクタ
        public SOLRITOSynchronizer(IMasterDatabase2 dbMaster, ITargetDevice dev,
            ProgressDelegate progressCallback, FileSyncCallback problemCallback)
        {
            // Any IMasterDatabase2 that is not a MasterDBObject3 throws InvalidCastException here,
            // before any other field is set.
            _dbMaster = (MasterDBObject3)dbMaster;
            _dev = dev;
            // Read once per synchronizer; totals written into this object are saved back with
            // SetTargetExtendInfo at the end of syncToTargetCore.
            _devExt = TargetExtendInfo.GetTargetExtendInfo(dev);

            //プログレスバー用のtickカウントを更新するメソッド
            SafeTick progressTick = new SafeTick();
            // The delay invoker holds at most the pending deferred report; Cancel drops it when a
            // direct report goes out first.
            IDelayInvoker delay = new DelayInvokerTimerImpl();

            // Captured by the delegate below and shared by all of its calls: once the caller's
            // callback returns false, every later call returns false at once without reaching the
            // caller again.
            bool bProgressContinue = true;
            _progressCallback = delegate(int now, int max)
            {
                if (bProgressContinue == false)
                    return false;

                // Reports are throttled. When the tick counter reads 100 or more since its last
                // reset, any pending deferred report is cancelled, the counter restarts, and the
                // real callback runs now and its answer is returned. Otherwise the report is
                // deferred and true is returned, so a cancel reported by a deferred call shows up
                // on a later call.
                if (100 <= progressTick.TickCount)
                {
                    delay.Cancel();
                    progressTick.Reset();

                    bProgressContinue = progressCallback(now, max);
                    return bProgressContinue;
                }
                else
                {
                    // The deferred delegate stores its answer in bProgressContinue. Only that flag
                    // carries a cancel back, which is why the check at the top of the delegate
                    // returns false first.
                    delay.Invoke(100, delegate()
                    {
                        bProgressContinue = progressCallback(now, max);
                    });
                    return true;
                }
            };
            _problemCallback = problemCallback;

            // Only ModelType "11JJN" or an empty ModelType is accepted. An empty one later selects
            // the artist/album folder layout and skips writing DAP databases.
            if (_devExt.ModelType != "11JJN" &&
                !string.IsNullOrEmpty(_devExt.ModelType))
            {
                throw new ArgumentException("プログラムエラー。サポート外のターゲットタイプです。");
            }

            // The path context is created last, after the model check has passed.
            _ctx = ManagedPathContext.Create();
        }

        #region sync 時の PC 側のパス情報取得メソッド
        /// <summary>
        /// These three overloads resolve a managed path (string, object, or directory plus file
        /// name) into a real PC path through _ctx; every device folder used by the sync goes
        /// through them.
        /// </summary>
        private string getFullPath(string smPath)
        {
            return _ctx.GetRealPath2(new ManagedFilePath(smPath));
        }
        private string getFullPath(IManagedFilePath mPath)
        {
            return _ctx.GetRealPath2(mPath);
        }
        private string getFullPath(IManagedFilePath mDir, string sFile)
        {
            return Path.Combine(_ctx.GetRealPath2(mDir), sFile);
        }
        #endregion
        #region 同期処理の公開メソッド
        /// <summary>
        /// ターゲットデバイスと同期する。
        /// </summary>
        /// <returns>キャンセルまたは中止された場合は false</returns>
        public bool SyncToTarget()
        {
            // Full sync: lists the tracks, deletes stale files, copies new ones, writes DAP
            // databases and records sync times.
            return syncToTargetCore(false);
        }
        /// <summary>
        /// ターゲットデバイスから同期すべき曲を削除するする。
        /// </summary>
        /// <returns>キャンセルまたは中止された場合は false</returns>
        public bool SyncDelete()
        {
            // Runs the same pipeline with empty track and picture lists, so the delete passes and
            // the final bookkeeping run with nothing to copy.
            return syncToTargetCore(true);
        }
        #endregion
        #region 同期処理のメソッド

        /// <summary>
        /// Deletes every existing file in the given sequences, then removes any directory left
        /// empty, deepest first. Each failure goes to the problem callback; a Stop answer ends the
        /// whole method at once, and any other answer moves on to the next item.
        /// </summary>
        private void deleteFileAndEmptyDirectory(string dirBase, FileSyncCallback problem, params IEnumerable<string>[] files)
        {
            // Used as a case-insensitive set of directories to check afterwards. It is seeded with
            // dirBase so that the parent walk below stops there and does not climb above the base.
            Dictionary<string, string> emptyCheckTargetDirs = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            emptyCheckTargetDirs.Add(dirBase, dirBase);

                foreach (IEnumerable<string> seq in files)
                {
                    foreach (string file in seq)
                    {
                        try
                        {
                            // A file that no longer exists is skipped without calling the problem
                            // callback.
                            if (System.IO.File.Exists(file) == false)
                                continue;

                            System.IO.File.Delete(file);

                            // ディレクトリに関しては削除成否に関わらず、空ディレクトリのチェック対象に加える。

                            for (string dir = Path.GetDirectoryName(file); string.IsNullOrEmpty(dir) == false && emptyCheckTargetDirs.ContainsKey(dir) == false 
                                && Directory.Exists(dir); dir = Path.GetDirectoryName(dir))
                            {
                                // The walk climbs from the file's folder until it meets a folder
                                // already recorded, one that is gone, or the root. For example,
                                // deleting base/a/b/f.jpg records base/a/b and then base/a, and
                                // stops at base.
                                emptyCheckTargetDirs.Add(dir, dir);
                            }
                        }
                        catch (Exception exception)
                        {
                            // Stop returns at once, so the remaining files and the whole
                            // empty-directory pass are skipped.
                            FileSyncAnswer answer = problem(FileSyncProblem.Delete, string.Empty, file, exception);
                            if (answer == FileSyncAnswer.Stop)
                                return;
                        }
                    }
                }

                // Sorting by length, longest first, puts children ahead of their parents: base/a/b
                // (longer) is removed before base/a, so base/a can then be empty too. dirBase
                // itself is in the list and goes too if nothing is left in it.
                List<string> lsDirs = new List<string>(emptyCheckTargetDirs.Keys);
                Comparison<string> compareByRank = delegate(string a, string b)
                {
                    return b.Length - a.Length;
                };

                lsDirs.Sort(compareByRank);

                foreach (string dir in lsDirs)
                {
                    try
                    {
                        DirectoryInfo info = new DirectoryInfo(dir);
                        // A directory is removed only when it exists and has neither files nor
                        // subdirectories.
                        if (info.Exists == false || 0 < info.GetFiles().Length || 0 < info.GetDirectories().Length)
                            continue;
                        
                        Directory.Delete(dir);
                    }
                    catch (Exception exception)
                    {
                        // A failed directory removal is reported as a Delete problem with that
                        // directory as the path.
                        FileSyncAnswer answer = problem(FileSyncProblem.Delete, string.Empty, dir, exception);
                        if (answer == FileSyncAnswer.Stop)
                            return;
                    }
                }
            
        }
        public void DeleteSystemFiles()
        {
            // Every problem is answered Skip, so failed deletions are passed over silently and
            // never stop the cleanup.
            FileSyncCallback problem = delegate(FileSyncProblem reason, string fileR, string fileW, Exception exception)
            {
                return FileSyncAnswer.Skip;
            };

            // All targets below are fixed file names inside the device's system folder.
            string systemDir = getFullPath(_dev.SystemFolder);

            List<string> deleteTargets = new List<string>();
            deleteTargets.Add(Path.Combine(systemDir, "music.dap"));
            deleteTargets.Add(Path.Combine(systemDir, "video.dap"));
            deleteTargets.Add(Path.Combine(systemDir, "dbupdaterequest.xml"));
            deleteTargets.Add(Path.Combine(systemDir, "dbupdaterequest.dap3"));
            deleteTargets.Add(Path.Combine(systemDir, "dbupdateresponse.dap3"));
            deleteTargets.Add(Path.Combine(systemDir, "music.sync"));
            deleteTargets.Add(Path.Combine(systemDir, "video.sync"));
            deleteTargets.Add(Path.Combine(systemDir, "art.sync"));
            deleteTargets.Add(Path.Combine(systemDir, "mbart.sync"));

            //フォルダごと削除できない（作りがフラットでないため）ので、ファイル削除の後、空フォルダが残っていないか調べつつ削除しています。

            IDictionary<string, string> artFiles = FileSynchronizer.LoadSyncXML(Path.Combine(systemDir, "art.sync"), Path.Combine(systemDir, "art"));
            // Both maps are read before any deletion, because art.sync and mbart.sync are
            // themselves on the delete list above; their keys are then handed over as further
            // files to delete.
            IDictionary<string, string> mbartFiles = FileSynchronizer.LoadSyncXML(Path.Combine(systemDir, "mbart.sync"), Path.Combine(systemDir, "mbart"));

            // The system folder is the base, so empty art and mbart subfolders, and the system
            // folder itself if it ends up empty, are removed.
            deleteFileAndEmptyDirectory(systemDir, problem, deleteTargets, artFiles.Keys, mbartFiles.Keys);

        }


        #endregion
        /// <summary>
        /// Runs one sync and returns false on user cancel or a Stop answer. Order: drop the old DAP
        /// files, list tracks and pictures, load the previous .sync maps, run every delete pass,
        /// run every copy pass, write the DAP databases, stamp sync times in one transaction, and
        /// in finally save the maps and totals. Any other exception propagates after the finally
        /// block.
        /// </summary>
        private bool syncToTargetCore(bool bDeleteOnly)
        {
            FileInfo musicDapInfo = new FileInfo(getFullPath(_dev.SystemFolder, "music.dap"));
            FileInfo videoDapInfo = new FileInfo(getFullPath(_dev.SystemFolder, "video.dap"));
            byte[] bufVideoCopy = null;

            // The old databases are deleted first, so a sync that fails or is cancelled leaves no
            // database that lists files it no longer matches.
            if (musicDapInfo.Exists)
                musicDapInfo.Delete();

            if (videoDapInfo.Exists)
                videoDapInfo.Delete();

            // Tracks are keyed by SONG_ID; pictures are keyed by picture ID, with "_sld" appended
            // for slideshow pictures; playlists are keyed by name.
            Dictionary<string, DAPSongTrackForSync> dictSongs = new Dictionary<string, DAPSongTrackForSync>();
            Dictionary<string, DapPlaylist> playlitsSong = new Dictionary<string, DapPlaylist>();
            Dictionary<string, DAPSongTrackForSync> dictVideo = new Dictionary<string, DAPSongTrackForSync>();
            Dictionary<string, DapPlaylist> playlitsVideo = new Dictionary<string, DapPlaylist>();
            Dictionary<string, SyncPictureContents> dictPicts = new Dictionary<string, SyncPictureContents>();

            // Cleared here, and again in listupSong, so that a delete-only run also reports an
            // empty set.
            _unsupportedSongs.Clear();
            long totalSongSize = 0;
            long totalArtSize = 0;
            long totalVideoSize = 0;
            long totalMBArtSize = 0;

            // In delete-only mode none of the dictionaries are filled and all totals stay 0.
            if (bDeleteOnly == false)
            {
                try
                {
                    // sync 曲リストの作成 と サイズの総和計算
                    totalSongSize = listupSong(dictSongs, _unsupportedSongs, dictPicts);

                    // slideshow の image の uniqueID をリストアップする
                    listupPlaylistSlidShow(dictPicts);

                    // dap super set 作成に使用するリストの作成
                    totalVideoSize = listupVideo(dictVideo, _unsupportedSongs, dictPicts);
                }
                catch (ErrorStopException)
                {
                    // A Stop answer during listing aborts before anything on the device has been
                    // touched, apart from the two DAP files already deleted.
                    return false;
                }

                // 画像サイズの総和計算
                foreach (SyncPictureContents p in dictPicts.Values)
                {
                    // Bytes comes from the wrapped original picture, so this total counts source
                    // image sizes, not the reduced JPEG sizes written later.
                    totalArtSize += p.Bytes.Length;
                }
            }

            // ポータブルオーディオではアートワークを使用しないため、領域節約のため消去する
            if (_devExt.EnableAlbumArt == false)
            {
                // Clearing the picture map empties the art copy list, so the art delete pass finds
                // nothing to keep.
                dictPicts.Clear();
            }

            FileSynchronizer syncheck = new FileSynchronizer();

            /* Motion Browse Version2 */
            MotionPictureSynchronizer syncMB = new MotionPictureSynchronizer(getFullPath(_dev.SystemFolder, "mbart"));
            // The mbart synchronizer reports its problems through the same callback as the file
            // passes.
            syncMB.ProblemCallback += _problemCallback;

            // The previous mbart map gives the synchronizer its starting state before SyncDelete
            // and SyncCopy run against it.
            syncMB.SyncInit(FileSynchronizer.LoadSyncXML(getFullPath(_dev.SystemFolder, "mbart.sync"),
                                                         getFullPath(_dev.SystemFolder, "mbart")));

            // These locals are filled by reference through GetProgress and shared by all four
            // progress delegates; lastProgressPercentage keeps the last value, so phases outside
            // CopyFiles report it unchanged.
            ProgressStatus progress = new ProgressStatus();
            ProgressStatus.Phase phase = ProgressStatus.Phase.None;
            int index = 0;
            int count = 0;
            string file = string.Empty;
            int lastProgressPercentage = 0;

            // Song phase: done = totalSongSize * index / count, scaled into 0..98. Example: songs
            // 800, art 100, video 100, mbart 0, at file 5 of 10: done = 400 and 400 * 98 / 1000 =
            // 39%. A false answer from the callback throws UserCancelException, which unwinds the
            // copy.
            SubDelegate cancelSong = delegate()
            {
                if (progress.GetProgress(ref phase, ref index, ref count, ref file))
                {
                    if (phase == ProgressStatus.Phase.CopyFiles && count != 0 && totalSongSize + totalVideoSize != 0)
                    {
                        long done = totalSongSize * index / count;
                        long percentage = done * 98 / (totalSongSize + totalArtSize + totalVideoSize + totalMBArtSize);
                        lastProgressPercentage = (int)percentage;
                    }

                    if (_progressCallback(lastProgressPercentage, 100) == false)
                        throw new UserCancelException();
                }
            };
            // Art phase: by precedence done = totalSongSize + totalArtSize * index / count. With
            // the numbers above at art file 5 of 10: 800 + 50 = 850, giving 83%.
            SubDelegate cancelArt = delegate()
            {
                if (progress.GetProgress(ref phase, ref index, ref count, ref file))
                {
                    if (phase == ProgressStatus.Phase.CopyFiles && count != 0 && totalSongSize + totalVideoSize != 0)
                    {
                        long done = totalSongSize + totalArtSize * index / count;
                        long percentage = done * 98 / (totalSongSize + totalArtSize + totalVideoSize + totalMBArtSize);
                        lastProgressPercentage = (int)percentage;
                    }

                    if (_progressCallback(lastProgressPercentage, 100) == false)
                        throw new UserCancelException();
                }
            };
            // The condition here is combined, so unlike the song and art delegates this one calls
            // the progress callback on every check, even when GetProgress reports nothing new. It
            // is also called after every 1 MiB chunk of a video copy.
            SubDelegate cancelVideo = delegate()
            {
                if (progress.GetProgress(ref phase, ref index, ref count, ref file)
                    && phase == ProgressStatus.Phase.CopyFiles && count != 0 && totalSongSize + totalVideoSize != 0)
                {
                    long done = totalSongSize + totalArtSize + totalVideoSize * index / count;
                    long percentage = done * 98 / (totalSongSize + totalArtSize + totalVideoSize + totalMBArtSize);
                    lastProgressPercentage = (int)percentage;
                }

                if (_progressCallback(lastProgressPercentage, 100) == false)
                    throw new UserCancelException();
            };

            // The mbart copy fills the last slice: done = song + art + video + totalMBArtSize * i
            // / files. Only 98 is reached here; 100 is reported after the databases are written.
            syncMB.ProgressCallback += delegate(MotionPictureSynchronizer.SyncProgressPhase p, int i, int files)
            {
                if (p == MotionPictureSynchronizer.SyncProgressPhase.Copy && 0 < files)
                {
                    long done = totalSongSize + totalArtSize + totalVideoSize + totalMBArtSize * i / files;
                    long percentage = done * 98 / (totalSongSize + totalArtSize + totalVideoSize + totalMBArtSize);
                    lastProgressPercentage = (int)percentage;
                }

                if (_progressCallback(lastProgressPercentage, 100) == false)
                    throw new UserCancelException();
            };

            // The previous music map, read from music.sync. The same maps are saved in the finally
            // block, so whatever the passes leave in them becomes the new record.
            IDictionary<string, string> syncMusic = FileSynchronizer.LoadSyncXML(
                getFullPath(_dev.SystemFolder, "music.sync"),
                getFullPath(_dev.SongFolder));

            // Art files live under the system folder, and art.sync lists them; both paths are
            // reused when the art map is saved in finally.
            string pBaseArt = getFullPath(_dev.SystemFolder, "art");
            string pRelativeXmlArt = getFullPath(_dev.SystemFolder, "art.sync");
            IDictionary<string, string> syncArt = FileSynchronizer.LoadSyncXML(pRelativeXmlArt, pBaseArt);

            IDictionary<string, string> syncVideo = FileSynchronizer.LoadSyncXML(
                    getFullPath(_dev.SystemFolder, "video.sync"),
                            getFullPath(_dev.VideoFolder));
            try
            {
                //削除優先
                FileSynchronizer.StandardSyncManager songManager = new FileSynchronizer.StandardSyncManager();
               
                // When tag updating is enabled, the copy step of the song manager is wrapped so
                // that each copied file gets its tags rewritten from the database. The wrapper
                // needs dictSongs, which is why it is built inline.
                if (_devExt.EnableUpdateTag == true)
               	{ //曲の同期との関連もあるため、関数にしない
                    // The original copy delegate is captured before it is replaced, so the wrapper
                    // can call it first and then touch the copy.
                    SubDelegate<FileSynchronizer.ISourceInfo, FileSynchronizer.IDestInfo> orgCopy = songManager.CopyImpl;
               	    songManager.CopyImpl = delegate(FileSynchronizer.ISourceInfo src, FileSynchronizer.IDestInfo dst)
                    {
                        orgCopy.Invoke(src, dst);
                       
                        try
                        {
                            FileInfo fInfo = new FileInfo(dst.FullName);
                            // The copy's write time is recorded before the tag write and restored
                            // after it, so the timestamp stays the one the copy step left.
                            DateTime origin = fInfo.LastWriteTime;

                            // The source path is mapped back to its SONG_ID through the path
                            // context; the copy pass only handles paths taken from dictSongs, so
                            // the key comes from the same set.
                            DAPSongTrackForSync t = dictSongs[_ctx.GetManagedPath(src.FullName).UniqueID];

                            SongInfo song = new SongInfo();

                            song.SONG_NAME = t.TrackName;
                            song.GENRE_NAME = t.GenreName;
                            song.ARTIST_NAME = t.ArtistName;
                            song.ALBUM_NAME = t.AlbumName;
                            song.ALBUM_TRACK = t.AlbumTrack;
                            song.YEAR = t.Year;

                            Music.Types.ISongFile songF = SongFinder.GetSongFile(dst.FullName);
                            // Formats the tag writer does not support throw NotSupportedException,
                            // which is swallowed so the untagged copy stays; other exceptions
                            // propagate to the copy pass.
                            songF.writeSongInfo(song);

                           fInfo.LastWriteTime = origin;
                        }
                        catch (NotSupportedException) { }
                    };
                }

                    // Motion Browse のファイル数見積もり用
                    DapBuilder mbBuilder = new DapBuilder();
                    // This builder is used only for counting: it builds a picture-feature DAP in
                    // memory from all listed songs, with no playlists, so the mbart synchronizer
                    // can work out which files it needs.
                    mbBuilder.UnknownName = DapBuilder.UnknownName_Song;
                    mbBuilder.Build(DAPFeature.Picture, new List<IDapTrack>(CastUtility.Cast<IDapTrack>(dictSongs.Values)),
                        new IDapPlaylist[0], new DapExtensiblePlaylist[0]);
                    // Each mbart file is estimated at 20 KiB for progress weighting; for example,
                    // 50 files count as 50 * 20 * 1024 = 1,024,000 bytes.
                    totalMBArtSize = syncMB.GetFileInfoFromDap(mbBuilder).Count * 20L * 1024L;

                    string songDir = getFullPath(_dev.SongFolder);
                    // Source paths are sorted with FileSynchronizer.SortPath, so the same tracks
                    // give the same sequence and the same destination choices on every run.
                    IEnumerable<string> seqSong = FileSynchronizer.SortPath(LoopContext.Convert<DAPSongTrackForSync, string>(dictSongs.Values,
                        delegate(DAPSongTrackForSync o) { return o.FromPath; }));
                    IDictionary<string, string> resolverSong = null;
                    // An empty ModelType places files in artist/album folders built from the tags.
                    // The other supported model uses the standard resolver, which also gets the
                    // previous map.
                    if (string.IsNullOrEmpty(_devExt.ModelType))
                        resolverSong = createArtistAlbumPathResolver(songDir, seqSong, dictSongs);
                    else
                        resolverSong = FileSynchronizer.CreateStandardSyncFilePathResolver<string>(songDir, seqSong, syncMusic);

                    progress.Clear();
                    progress.CheckCancel = cancelSong;
                    // Only stale files are deleted here; the returned ticket carries the pending
                    // copies for SyncCopy below. All delete passes run before any copy, so free
                    // space is recovered first.
                    FileSynchronizer.ISyncCopyTicket songTicket = syncheck.SyncDelete(seqSong, songDir, resolverSong,
                                                       syncMusic, progress, songManager, _problemCallback);

                    // Picture IDs serve as source "paths"; the art manager below turns each ID
                    // into a JPEG written from memory.
                    IEnumerable<string> seqPict = createPictSourceSeq(dictPicts.Keys);
                    IDictionary<string, string> resolverArt = createAlbumartPathResolver(pBaseArt, seqPict, syncArt);
                    FileSynchronizer.ISyncManager artManager = createAlbumArtSyncManager(dictPicts);

                    progress.Clear();
                    progress.CheckCancel = cancelArt;
                    FileSynchronizer.ISyncCopyTicket artTicket = syncheck.SyncDelete(seqPict, pBaseArt, resolverArt,
                                                       syncArt, progress, artManager, _problemCallback);
                    // The mbart set is pruned against the estimate builder before any copying
                    // starts.
                    syncMB.SyncDelete(mbBuilder);

                    string videoDir = getFullPath(_dev.VideoFolder);
                    IEnumerable<string> seqVideo = FileSynchronizer.SortPath(LoopContext.Convert<DAPSongTrackForSync, string>(dictVideo.Values,
                        delegate(DAPSongTrackForSync o) { return o.FromPath; }));
                    IDictionary<string, string> resolverVideo = null;
                    if (string.IsNullOrEmpty(_devExt.ModelType))
                        resolverVideo = createArtistAlbumPathResolver(videoDir, seqVideo, dictVideo);
                    else
                        resolverVideo = FileSynchronizer.CreateStandardSyncFilePathResolver<string>(videoDir, seqVideo, syncVideo);

                    progress.Clear();
                    progress.CheckCancel = cancelVideo;
                    FileSynchronizer.StandardSyncManager videoManager = new FileSynchronizer.StandardSyncManager();
                    // Videos are copied by hand in 1 MiB chunks, so a cancel can land in the
                    // middle of a large file instead of only between files.
                    videoManager.CopyImpl = delegate(FileSynchronizer.ISourceInfo src, FileSynchronizer.IDestInfo dst)
                    {
                        FileInfo srcInfo = new FileInfo(src.FullName);
                        FileInfo dstInfo = new FileInfo(dst.FullName);

                        if (dstInfo.Exists)
                        {
                            // XOR runs only when ReadOnly is set, so it clears the flag and never
                            // sets it; the delete below would not work on a read-only file.
                            if ((dstInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                                dstInfo.Attributes ^= FileAttributes.ReadOnly;

                            dstInfo.Delete();
                        }

                        try
                        {
                            using (FileStream input = new FileStream(srcInfo.FullName, FileMode.Open, FileAccess.Read, FileShare.Read))
                            {
                                using (FileStream output = new FileStream(dstInfo.FullName, FileMode.Create, FileAccess.Write, FileShare.Read))
                                {
                                    // The buffer is created on first use and captured by the
                                    // delegate, so every video in this sync reuses the same 1 MiB
                                    // array.
                                    if (bufVideoCopy == null)
                                        bufVideoCopy = new byte[1024 * 1024];

                                    int read;
                                    while (0 < (read = input.Read(bufVideoCopy, 0, bufVideoCopy.Length)))
                                    {
                                        output.Write(bufVideoCopy, 0, read);
                                        // This runs cancelVideo, which may throw
                                        // UserCancelException; the catch below then deletes the
                                        // partial file before rethrowing.
                                        progress.CheckCancel();
                                    }

                                    output.Flush();
                                }
                            }

                            // Refresh reloads the new file's state before the source's creation,
                            // write and access times are copied onto it.
                            dstInfo.Refresh();
                            dstInfo.CreationTime = srcInfo.CreationTime;
                            dstInfo.LastWriteTime = srcInfo.LastWriteTime;
                            dstInfo.LastAccessTime = srcInfo.LastAccessTime;
                        }
                        catch (Exception exception)
                        {
                            // Any failure, including a cancel, is logged, a partial destination is
                            // deleted, and the exception is rethrown unchanged; a failure during
                            // that cleanup is only logged.
                            ExceptionLog.Write(exception, "Video Copy");

                            dstInfo.Refresh();
                            if (dstInfo.Exists)
                            {
                                try
                                {
                                    dstInfo.Delete();
                                }
                                catch (Exception e1)
                                {
                                    ExceptionLog.Write(e1, "ビデオ同期エラーでのクリンナップ失敗({0})", dstInfo.FullName);
                                }
                            }

                            throw;
                        }
                    };
                    // The video delete pass runs last among the deletes, after the mbart pruning.
                    FileSynchronizer.ISyncCopyTicket videoTicket = syncheck.SyncDelete(seqVideo, videoDir, resolverVideo,
                                                       syncVideo, progress, videoManager, _problemCallback);

                    //メインの処理
                    progress.Clear();
                    // Copy passes run in the same order as the deletes: songs, art, videos. Each
                    // returns the map of files actually copied, which drives the database steps
                    // below.
                    progress.CheckCancel = cancelSong;
                    IDictionary<string, string> copiedSong =
                       syncheck.SyncCopy(songTicket);

                    progress.Clear();
                    progress.CheckCancel = cancelArt;
                    IDictionary<string, string> copiedArt =
                       syncheck.SyncCopy(artTicket);

                    progress.Clear();
                    progress.CheckCancel = cancelVideo;
                    IDictionary<string, string> copiedVideo =
                       syncheck.SyncCopy(videoTicket);

                    // DAPデータベースの作成
                    if (!string.IsNullOrEmpty(_devExt.ModelType))
                    {
                        DapBuilder builder = null;

                        // With no copied songs, builder stays null, no music.dap is written, and
                        // mbart sync gets a null builder.
                        if (0 < copiedSong.Count)
                        {
                            // Drops tracks whose file was not copied and fills in device-relative
                            // paths and artwork for the rest; it must run before the playlists are
                            // listed, which filter on dictSongs.
                            setupFilePath_and_removeErrorTrack(dictSongs, copiedSong, copiedArt, dictPicts);

                            playlitsSong = listupPlaylist(dictSongs, PlaylistContentsKind.Song, copiedArt, dictPicts);

                            List<DapExtensiblePlaylist> lsExPlaylists = new List<DapExtensiblePlaylist>();
                            listupExPlaylist(lsExPlaylists, dictSongs);

                            // The music database gets picture, sabi, slideshow and music-link
                            // features plus extensible playlists. The builder that is returned
                            // describes it for the mbart step.
                            using (Stream stream = System.IO.File.Create(musicDapInfo.FullName))
                            {
                                builder = DapWriter.Write(stream, DAPFeature.Picture | DAPFeature.Sabi | DAPFeature.SlidShow | DAPFeature.MusicLink,
                                    CastUtility.Cast<IDapTrack>(dictSongs.Values), CastUtility.Cast<IDapPlaylist>(playlitsSong.Values), lsExPlaylists, DapBuilder.UnknownName_Song);
                            }
                        }

                        try
                        {
                            // Copies the reduced pictures into an IPictureContents map, which is
                            // what the mbart synchronizer takes.
                            Dictionary<string, IPictureContents> pictContents = new Dictionary<string, IPictureContents>();

                            foreach (string pictID in dictPicts.Keys)
                            {
                                if (pictContents.ContainsKey(pictID) == false)
                                    pictContents.Add(pictID, dictPicts[pictID]);
                            }

                            syncMB.SyncCopy(builder, pictContents);
                        }
                        catch (Exception)
                        {
                            try
                            {
                                // If mbart sync fails, the freshly written music.dap is deleted so
                                // the device is not left with a database whose mbart set is
                                // incomplete; the failure is rethrown afterwards.
                                if (System.IO.File.Exists(musicDapInfo.FullName))
                                    System.IO.File.Delete(musicDapInfo.FullName);
                            }
                            catch (Exception e1)
                            {
                                ExceptionLog.Write(e1, "Motion Browse Abort Cleanup Error");
                            }

                            throw;
                        }

                        if (0 < copiedVideo.Count)
                        {
                            // Videos use the same path setup as songs. Their playlists get a null
                            // art map, which listupPlaylist turns into an empty one, so video
                            // playlists carry no slideshow pictures.
                            setupFilePath_and_removeErrorTrack(dictVideo, copiedVideo, copiedArt, dictPicts);

                            playlitsVideo = listupPlaylist(dictVideo, PlaylistContentsKind.Video, null, dictPicts);


                            using (Stream stream = System.IO.File.Create(videoDapInfo.FullName))
                            {
                                List<DapExtensiblePlaylist> lsVideoPlaylist = new List<DapExtensiblePlaylist>();
                                // Video playlists are also written as an extensible video playlist
                                // with device-relative paths.
                                listupVideoPlaylist(lsVideoPlaylist, playlitsVideo, dictVideo, copiedVideo);

                                DapWriter.Write(stream,
                                    DAPFeature.Picture, CastUtility.Cast<IDapTrack>(dictVideo.Values), CastUtility.Cast<IDapPlaylist>(playlitsVideo.Values),
                                    lsVideoPlaylist, DapBuilder.UnknownName_Video);
                            }
                        }
                    }

                    // Reported directly, so the caller sees 100 even after the copy phases stopped
                    // at 98.
                    _progressCallback(100, 100);

                    {
                        // A single timestamp string is used for every record written in this
                        // transaction.
                        string sync_dt = TableUtilitiy.CurrentDateTimeStr();

                        IDbTransaction tran = _dbMaster.BeginTrans();
                        try
                        {
                            // Song and video rows are matched with TARGET_ID 0 in
                            // updateRecordSyncDateTime, while playlist rows are matched with this
                            // device's TargetID.
                            updateSongSyncDateTime(copiedSong, sync_dt);
                            updateSongSyncDateTime(copiedVideo, sync_dt);
                            updatePlaylistSyncDateTime(playlitsSong, sync_dt);
                            updatePlaylistSyncDateTime(playlitsVideo, sync_dt);
                            updateSyncDateTime(sync_dt);

                            tran.Commit();
                        }
                        finally
                        {
                            // Dispose runs even when an update throws, so the transaction is
                            // closed before the exception leaves.
                            tran.Dispose();
                        }
                    }




                }
                catch (Music.File.Sync.UserCancelException)
                {
                    // A user cancel or a Stop answer returns false; the finally block still saves
                    // the sync maps and totals first.
                    return false;
                }
                catch (ErrorStopException)
                {
                    return false;
                }
                finally
                {
                    // SongInfo の同期情報（トランザクションに属さない、現存ファイルの情報）を保存

                    FileSynchronizer.CountAndSize newMusSyncInfo = new FileSynchronizer.CountAndSize(0, 0);
                    // This block runs on success, on cancel, on Stop, and on any other exception.
                    // It saves the .sync maps of the files now on the device, so the next run
                    // starts from the real device state, and then stores the totals.
                    FileSynchronizer.CountAndSize newVidSyncInfo = new FileSynchronizer.CountAndSize(0, 0);
                    FileSynchronizer.CountAndSize newArtSyncInfo = new FileSynchronizer.CountAndSize(0, 0);
                    FileSynchronizer.CountAndSize newMbartSyncInfo = new FileSynchronizer.CountAndSize(0, 0);

                    try
                    {
                        // An empty map means no music is on the device, so the stale music.sync is
                        // deleted instead of being saved as an empty file.
                        if (0 < syncMusic.Count)
                        {
                            newMusSyncInfo =
                                FileSynchronizer.SaveSyncXML(getFullPath(_dev.SystemFolder, "music.sync"),
                                                             getFullPath(_dev.SongFolder),
                                                             syncMusic,
                                                             getFileSize);
                        }
                        else
                        {
                            FileInfo xml = new FileInfo(getFullPath(_dev.SystemFolder, "music.sync"));
                            if (xml.Exists)
                                xml.Delete();
                        }
                    }
                    catch (DiskFullException exception)
                    {
                        // On a full disk the exception's count and size are used as the totals.
                        newMusSyncInfo = new FileSynchronizer.CountAndSize(exception.Count, exception.Size);
                    }


                    try
                    {
                        // The art save result is not kept: the art totals stay 0 unless the disk
                        // fills up.
                        if (0 < syncArt.Count)
                        {
                            FileSynchronizer.SaveSyncXML(pRelativeXmlArt,
                                                         pBaseArt,
                                                         syncArt,
                                                         getFileSize);
                        }
                        else
                        {
                            FileInfo xml = new FileInfo(pRelativeXmlArt);
                            if (xml.Exists)
                                xml.Delete();

                            try
                            {
                                DirectoryInfo dirAbt = new DirectoryInfo(pBaseArt);
                                // The art folder is removed only when it has neither files nor
                                // subfolders; any error here is just logged.
                                if (dirAbt.Exists && dirAbt.GetFiles().Length < 1 && dirAbt.GetDirectories().Length < 1)
                                {
                                    dirAbt.Delete();
                                }
                            }
                            catch (Exception e1)
                            {
                                ExceptionLog.Write(e1, "Sync.DeleteArtDir");
                            }
                        }
                    }
                    catch (DiskFullException exception)
                    {
                        newArtSyncInfo = new FileSynchronizer.CountAndSize(exception.Count, exception.Size);
                    }

                    try
                    {
                        // Video follows the same save-or-delete rule as music.
                        if (0 < syncVideo.Count)
                        {
                            newVidSyncInfo =
                                FileSynchronizer.SaveSyncXML(getFullPath(_dev.SystemFolder, "video.sync"),
                                                             getFullPath(_dev.VideoFolder),
                                                             syncVideo,
                                                             getFileSize);
                        }
                        else
                        {
                            FileInfo xml = new FileInfo(getFullPath(_dev.SystemFolder, "video.sync"));
                            if (xml.Exists)
                                xml.Delete();
                        }
                    }
                    catch (DiskFullException exception)
                    {
                        newVidSyncInfo = new FileSynchronizer.CountAndSize(exception.Count, exception.Size);
                    }
                    try
                    {
                        // The mbart map comes from the synchronizer's current state, not from a
                        // map loaded here.
                        IDictionary<string, string> files = syncMB.GetFileSyncInfo();

                        if (0 < files.Count)
                        {
                            newMbartSyncInfo =
                                FileSynchronizer.SaveSyncXML(getFullPath(_dev.SystemFolder, "mbart.sync"),
                                                             getFullPath(_dev.SystemFolder, "mbart"),
                                                             files,
                                                             getFileSize);
                        }
                        else
                        {
                            FileInfo xml = new FileInfo(getFullPath(_dev.SystemFolder, "mbart.sync"));
                            if (xml.Exists)
                                xml.Delete();
                        }
                    }
                    catch (DiskFullException exception)
                    {
                        newMbartSyncInfo = new FileSynchronizer.CountAndSize(exception.Count, exception.Size);
                    }


                    // ターゲット情報の保存
                    using (IDbTransaction tran = _dbMaster.BeginTrans())
                    {

                        // Counts and sizes come from the save results above; on a save that was
                        // skipped they stay 0.
                        _devExt.TotalSongCount = (int)newMusSyncInfo.Count;
                        _devExt.TotalSongFileSize = (ulong)newMusSyncInfo.Size;
                        _devExt.TotalVideoCount = (int)newVidSyncInfo.Count;
                        _devExt.TotalVideoFileSize = (ulong)newVidSyncInfo.Size;

                        _devExt.TotalMBArtCount = (int)newMbartSyncInfo.Count;
                        _devExt.TotalMBArtFileSize = (ulong)newMbartSyncInfo.Size;

                        // The extended info is written onto the device object, and the device row
                        // is updated inside its own transaction.
                        TargetExtendInfo.SetTargetExtendInfo(_dev, _devExt);
                        _dbMaster.UpdateDevice(_dev);
                        tran.Commit();
                    }
                }


            // Reached only when no exception escaped the try block.
            return true;
        }

        #region private メソッド
        #region プライベートメソッド（データベースの呼び出し・曲データのDAP変換）

        /// <summary>
        /// Lists the songs this device should hold: every row of the device's filtered view whose
        /// file the model's checker accepts and that exists. It returns the sum of their file
        /// sizes. It also registers album and cover pictures in dictPicts. A Stop answer surfaces
        /// as ErrorStopException from AutoRetry.
        /// </summary>
        private long listupSong(Dictionary<string, DAPSongTrackForSync> dictSongs,
           IUnSusuportedSongs unsupported, IDictionary<string, SyncPictureContents> dictPicts)
        {
            long total = 0;

            unsupported.Clear();

            dictSongs.Clear();
            // The checker is chosen by ModelType; rejected files are recorded as unsupported and
            // never reach the track list.
            IAvailableChecker checker = AvailableMap.Default[_devExt.ModelType];

            // Maps album name to a picture-ID list. The first song of an album creates the list
            // and later songs of that album share the same list instance.
            Dictionary<string, IList<string>> albumListupForArtwork = new Dictionary<string, IList<string>>();

            using (DataView view = _dbMaster.CreateCustomFilteredView(_dev.TargetID, string.Empty, null, null))
            {
                foreach (DataRowView row in view)
                {
                    string key = (string)row["SONG_ID"];
                    string sFolder = getFullPath((string)row["IMPORT_FOLDER"]);
                    string sFileName = (string)row["FILE_NAME"];

                    string sFilePath = Path.Combine(sFolder, sFileName);
                    // Each unsupported ID is added once, even when it shows up in several rows.
                    if (checker.CheckSong(sFilePath) == false)
                    {
                        if (unsupported.ContainsKey(key) == false)
                        {
                            unsupported.Add(key, UnsuportedReason.UnsupportedFileFormat);
                        }

                        continue; // Poratble Audioがサポートしないファイルの設定はしてはいけない
                    }

                    if (dictSongs.ContainsKey(key) == false)
                    {
                        FileInfo info = null;

                        // FileInfo creation is retried while the callback asks to; Skip leaves the
                        // file out and Stop throws ErrorStopException.
                        bool bExists = AutoRetry(
                            delegate() { info = new FileInfo(sFilePath); },
                            delegate(Exception exception)
                            {
                                return _problemCallback(FileSyncProblem.ReadError, sFilePath, null, exception);
                            });

                        if (bExists == false)
                            continue;

                        // A file that has gone missing is dropped silently and its size is not
                        // counted.
                        if (info.Exists)
                        {
                            total += info.Length;
                            DAPSongTrackForSync newSong = createDAPSong(row, dictPicts);

                            // YE1 のアルバムアートワークに関する処理
                            string album_name = (string)row["ALBUM_NAME"];
                            // Only the first song of each album name reads the album's pictures;
                            // the else branch below hands later songs the same list object, which
                            // setupFilePath relies on to build the slideshow once per album.
                            if (albumListupForArtwork.ContainsKey(album_name) == false)
                            {
                                IList<string> imageUniqueIDs = new List<string>();

                                albumListupForArtwork.Add(album_name, imageUniqueIDs);
                                newSong.AlbumSlideshowPicts = imageUniqueIDs;

                                // Album pictures are read with target ID 0, keyed by album name.
                                IList<IPictureContents> picts = _dbMaster.ReadPictureList(0, album_name);
                                foreach (IPictureContents p in picts)
                                {
                                    // The "_sld" suffix keeps a slideshow picture apart from the
                                    // same image used as cover art; the art copy manager checks
                                    // the suffix to pick its size limit.
                                    string key_draw = p.UniqueID + "_sld";
                                    newSong.AlbumSlideshowPicts.Add(key_draw);
                                    if (dictPicts.ContainsKey(key_draw) == false)
                                    {
                                        Size size;
                                        // The bitmap is decoded once only to learn its size, then
                                        // disposed.
                                        using (Bitmap bitmap = p.CreateBitmap())
                                        {
                                          size = bitmap.Size;
                                        }
                                
                                        // Fitted inside 256 by 256 with its aspect ratio kept; for
                                        // example, 1024 by 768 becomes 256 by 192.
                                        Size newSize = calcPictSize(size, C_MAXSIZE_SLD);
                                        SyncPictureContents pict_Reduction = new SyncPictureContents(p, newSize);
                                        dictPicts.Add(key_draw, pict_Reduction);
                                    }
                                }

                            }
                            else
                                newSong.AlbumSlideshowPicts = albumListupForArtwork[album_name];
                            dictSongs.Add(key, newSong);
                        }
                    }
                }
            }
            return total;
        }

        /// <summary>
        /// Adds the slideshow pictures of every song playlist on this device that has at least one
        /// row, using the same "_sld" keys and size fitting as the album pictures, and skipping
        /// pictures already registered.
        /// </summary>
        private void listupPlaylistSlidShow(IDictionary<string, SyncPictureContents> dictPicts)
        {
            IDictionary<string, string> playlists = _dbMaster.GetAllPlaylistNames(_dev.TargetID, PlaylistContentsKind.Song);

            foreach (string playlist in playlists.Values)
            {
                using (DataView view = _dbMaster.CreateCustomFilteredView(_dev.TargetID, playlist, null, null))
                {
                    // The view is disposed before the pictures are read; it is only used to skip
                    // empty playlists.
                    if (view.Count < 1)
                        continue;
                }
                IList<IPictureContents> picts = _dbMaster.ReadPictureList(_dev.TargetID, playlist);
                foreach (IPictureContents p in picts)
                {
                    string key_draw = p.UniqueID + "_sld";

                    if (dictPicts.ContainsKey(key_draw) == false)
                    {
                        Size size;
                        using (Bitmap bitmap = p.CreateBitmap())
                        {
                            size = bitmap.Size;
                        }

                        Size newSize = calcPictSize(size, C_MAXSIZE_SLD);
                        SyncPictureContents pict_Reduction = new SyncPictureContents(p, newSize);
                        dictPicts.Add(key_draw, pict_Reduction);
                    }
                }
            }
        }
        /// <summary>
        /// Passed to SaveSyncXML as the size source, so the totals count the real sizes on the
        /// device.
        /// </summary>
        private static long getFileSize(string filePath)
        {
            FileInfo info = new FileInfo(filePath);
            return info.Length;
        }

        /// <summary>
        /// Turns the copied-file map, keyed by source path, into a map keyed by SONG_ID. If two
        /// paths map to the same ID, Add throws.
        /// </summary>
        private void updateSongSyncDateTime<TValue>(IDictionary<string, TValue> fileMap, string sSyncDT)
        {
            Dictionary<string, TValue> dictSongIDtoSyncValue = new Dictionary<string, TValue>();
            foreach (string smFile in fileMap.Keys)
            {
                dictSongIDtoSyncValue.Add(_ctx.GetManagedPath(smFile).UniqueID, fileMap[smFile]);
            }
            updateRecordSyncDateTime("T_SONG_MASTER", "SONG_ID", dictSongIDtoSyncValue, sSyncDT, 0);
        }

        private void updatePlaylistSyncDateTime<TValue>(IDictionary<string, TValue> playlistMap, string sSyncDT)
        {
            // Playlist rows are limited to this device's TargetID, matched by playlist name.
            updateRecordSyncDateTime("T_PLAYLIST", "PLAYLIST_NAME", playlistMap, sSyncDT, _dev.TargetID); //limit to the same target
        }

        /// <summary>
        /// Stamps SYNCHRONIZED on every row of the table that has the given TARGET_ID and whose key
        /// is in keySet, then writes the whole table back through the adapter. An empty keySet
        /// changes no row.
        /// </summary>
        private void updateRecordSyncDateTime<TValue>(string tableName, string keyName, IDictionary<string, TValue> keySet, string sSyncDT, uint targetID)
        {
            DataTable table = _MasterDatabaseAccessor2.GetTable(_dbMaster, tableName);
            AdapterSubset adapter = _MasterDatabaseAccessor2.GetAdapter(_dbMaster, tableName);
            foreach (DataRow row in table.Select(string.Format("{0}={1}", "TARGET_ID", targetID)))
            {
                string key = (string)row[keyName];
                if (keySet.ContainsKey(key))
                {
                    row.BeginEdit();
                    row["SYNCHRONIZED"] = sSyncDT;
                    row.EndEdit();
                }
            }
            adapter.Update(table);
        }

        /// <summary>
        /// Keeps the last-sync attribute row (ATT_ID 1, ATT_SUB_ID 2): it is inserted with CREATED
        /// on first use and updated afterwards, and it stores the time and this machine's name.
        /// </summary>
        private void updateSyncDateTime(string sSyncDT)
        {
            DataTable table = _MasterDatabaseAccessor2.GetTable(_dbMaster, "T_DBATT");
            AdapterSubset adapter = _MasterDatabaseAccessor2.GetAdapter(_dbMaster, "T_DBATT");

            DataRow[] rows = table.Select(string.Format("ATT_ID={0} and ATT_SUB_ID={1}", 1, 2));
            if (rows.Length < 1)
            {
                DataRow newRow = table.NewRow();
                newRow.BeginEdit();
                newRow["ATT_ID"] = 1;
                newRow["ATT_SUB_ID"] = 2;
                newRow["STR_VALUE1"] = newRow["CREATED"] = newRow["MODIFIED"] = sSyncDT;
                newRow["STR_VALUE2"] = Environment.MachineName;
                newRow.EndEdit();
                table.Rows.Add(newRow);
            }
            else
            {
                DataRow updateRow = rows[0];
                updateRow.BeginEdit();
                updateRow["STR_VALUE1"] = updateRow["MODIFIED"] = sSyncDT;
                updateRow["STR_VALUE2"] = Environment.MachineName;
                updateRow.EndEdit();
            }

            adapter.Update(table);
        }

        /// <summary>
        /// The video counterpart of listupSong. It uses CheckMovie, adds no picture lists, and does
        /// not clear the unsupported set, so video rejections are added to those found for songs.
        /// </summary>
        private long listupVideo(Dictionary<string, DAPSongTrackForSync> dictSongs,
           IUnSusuportedSongs unsupported, IDictionary<string, SyncPictureContents> dictPicts)
        {
            long total = 0;

            dictSongs.Clear();
            IAvailableChecker checker = AvailableMap.Default[_devExt.ModelType];

            // A tab string is passed as the filter argument where listupSong passes an empty
            // string.
            using (DataView view = _dbMaster.CreateCustomFilteredView(_dev.TargetID, "\t", null, null))
            {
                foreach (DataRowView row in view)
                {
                    string key = (string)row["SONG_ID"];
                    string sFolder = getFullPath((string)row["IMPORT_FOLDER"]);
                    string sFileName = (string)row["FILE_NAME"];

                    string sFilePath = Path.Combine(sFolder, sFileName);
                    if (checker.CheckMovie(sFilePath) == false)
                    {
                        if (unsupported.ContainsKey(key) == false)
                        {
                            unsupported.Add(key, UnsuportedReason.UnsupportedFileFormat);
                        }

                        continue;
                    }

                    if (dictSongs.ContainsKey(key) == false)
                    {
                        FileInfo info = null;

                        bool bExists = AutoRetry(
                            delegate() { info = new FileInfo(sFilePath); },
                            delegate(Exception exception)
                            {
                                return _problemCallback(FileSyncProblem.ReadError, sFilePath, null, exception);
                            });

                        if (bExists == false)
                            continue;

                        if (info.Exists)
                        {
                            total += info.Length;
                            dictSongs.Add(key, createDAPSong(row, dictPicts));
                        }
                    }
                }
            }
            return total;
        }

        #endregion
        #region プライベートメソッド 3:LM+5 (ターゲットDB作成)

        //ターゲットDBに書き込むファイルの情報を書き換える関数
        private void setupFilePath_and_removeErrorTrack(IDictionary<string, DAPSongTrackForSync> dictSongs,
            IDictionary<string, string> syncMusic, IDictionary<string, string> syncArt, IDictionary<string, SyncPictureContents> dictPicts)
        {
            // Both the long and the uppercase short form of the target folder are turned into
            // slash-terminated prefixes, so that both path forms of each file can be made
            // relative.
            string targetDir = getFullPath(_dev.TargetFolder);
            string targetDirShortPath = FileUtil.ToShortPathName(targetDir).ToUpper();
            targetDir = DapPath.BaseDirectory(targetDir);
            targetDirShortPath = DapPath.BaseDirectory(targetDirShortPath);

            // SystemフォルダはYA5、YE1共通のフラットなフォルダ階層を利用していているので、相対パスの基準に Target的ルートフォルダは利用できない
            string systemDir = getFullPath(_dev.SystemFolder);
            // Picture paths are made relative to the system folder instead of the target root.
            string systemDirShortPath = FileUtil.ToShortPathName(systemDir).ToUpper();
            systemDir = DapPath.BaseDirectory(systemDir);
            systemDirShortPath = DapPath.BaseDirectory(systemDirShortPath);

            // Keyed by list reference: List uses reference equality, so each album's shared
            // picture-ID list builds its DapPictInfo list once and every song of that album gets
            // the same result.
            Dictionary<IList<string>, IList<IDapPictInfo>> dictAlbumSlidListup = new Dictionary<IList<string>, IList<IDapPictInfo>>();

            // The keys are copied first, because tracks are removed from the dictionary inside the
            // loop.
            foreach (string songID in new List<string>(dictSongs.Keys))
            {
                string fullPath = dictSongs[songID].FromPath;
                // A track whose source is not in the copied map (copy failed or skipped) is
                // removed, so it cannot show up in the database or in playlists.
                if (syncMusic.ContainsKey(fullPath) == false)
                {
                    dictSongs.Remove(songID);
                    continue;
                }
                DAPSongTrackForSync song = dictSongs[songID];

                string to = syncMusic[fullPath];
                string shortNameTo = FileUtil.ToShortPathName(to).ToUpper();
                // For example, with the prefix "X:/TARGET/" and the destination
                // X:\TARGET\MUSIC\A\x.mp3, FolderName becomes "/MUSIC/A/" and FileName "x.mp3".
                song.FolderName = "/" + DapPath.DapDirectory(targetDir, to);
                song.FileName = DapPath.DapFile(targetDir, to);
                song.ShortFolderName = "/" + DapPath.DapDirectory(targetDirShortPath, shortNameTo);
                song.ShortFileName = DapPath.DapFile(targetDirShortPath, shortNameTo);

                // Cover art is linked only when its JPEG was copied and still exists.
                if (string.IsNullOrEmpty(song.PictID) == false)
                {
                    if (syncArt.ContainsKey(song.PictID))
                    {
                        string toPict = syncArt[song.PictID];
                        FileInfo info = new FileInfo(toPict);
                        if (info.Exists)
                        {
                            song.PictFileName = DapPath.DapRelativePath(systemDir, toPict);
                            song.PictFileSize = (int)info.Length;

                            // The width and height stored in the database are computed from the
                            // original size with the same 256 by 256 limit the art copy step uses.
                            Size szThumb = calcPictSize(song.PictSizeOrg, C_MAXSIZE_ART);

                            song.PictWidth = szThumb.Width;
                            song.PictHeight = szThumb.Height;
                        }
                    }
                }

                // A later song of an album reuses the list already built for it.
                if (dictAlbumSlidListup.ContainsKey(song.AlbumSlideshowPicts))
                {
                    song.AlbumSlideShow = dictAlbumSlidListup[song.AlbumSlideshowPicts];
                }
                else
                {
                    List<IDapPictInfo> list = new List<IDapPictInfo>();
                    song.AlbumSlideShow = list;
                    dictAlbumSlidListup.Add(song.AlbumSlideshowPicts, song.AlbumSlideShow);

                    foreach (string pictID in song.AlbumSlideshowPicts)
                    {
                        // Slideshow pictures that were not copied, or whose file has disappeared,
                        // are left out of the list.
                        if (syncArt.ContainsKey(pictID) == false)
                            continue;

                        string toArt = syncArt[pictID];

                        FileInfo info = new FileInfo(toArt);
                        if (info.Exists)
                        {
                            DapPictInfo ret = new DapPictInfo();
                            ret.PictFileName = DapPath.DapRelativePath(systemDir, toArt);
                            ret.PictFileSize = (int)info.Length;
                            // Width and height are the fitted sizes stored in SyncPictureContents
                            // when the picture was listed.
                            ret.PictWidth = dictPicts[pictID].Size.Width;
                            ret.PictHeight = dictPicts[pictID].Size.Height;
                            list.Add(ret);
                        }
                    }
                }
            }

        }

        //ターゲットDBに書き込むプレイリストの設定をする
        private Dictionary<string, DapPlaylist> listupPlaylist<T>(IDictionary<string, T> dictSyncSongID, PlaylistContentsKind kind,
        IDictionary<string, string> syncArt, IDictionary<string, SyncPictureContents> dictPicts)
        {
            // A null map stands for "no art copied", so every picture is skipped.
            if (syncArt == null)
                syncArt = new Dictionary<string, string>();

            Dictionary<string, DapPlaylist> ret = new Dictionary<string, DapPlaylist>();

            IDictionary<string, string> playlists = _dbMaster.GetAllPlaylistNames(_dev.TargetID, kind);
            foreach (string playlist in playlists.Values)
            {
                // Playlists with no rows in the view are left out entirely.
                using (DataView view = _dbMaster.CreateCustomFilteredView(_dev.TargetID, playlist, null, null))
                {
                    if (view.Count < 1)
                        continue;

                    // A playlist with rows is added even if none of its tracks survived the copy,
                    // so it can end up with an empty track list.
                    DapPlaylist newPlaylist = new DapPlaylist(playlist);
                    ret.Add(playlist, newPlaylist);
                    foreach (DataRowView row in view)
                    {
                        string key = (string)row["SONG_ID"];
                        // Only tracks still in the synced map are listed, so tracks removed by
                        // setupFilePath drop out.
                        if (dictSyncSongID.ContainsKey(key) == false)
                            continue;

                        newPlaylist.Tracks.Add(new DAPTrackID(key));
                    }

                    string systemDir = getFullPath(_dev.SystemFolder);
                    systemDir = DapPath.BaseDirectory(systemDir);

                    // Slideshow pictures are looked up by their "_sld" key in the copied art map.
                    IList<IPictureContents> imgs = _dbMaster.ReadPictureList(_dev.TargetID, playlist);
                    foreach (IPictureContents img in imgs)
                    {
                        string key = img.UniqueID + "_sld";
                        if (syncArt.ContainsKey(key) == false)
                            continue;

                        string fromPath = syncArt[key];

                        FileInfo info = new FileInfo(fromPath);
                        if (info.Exists == false)
                            continue;

                        DapPictInfo pict = new DapPictInfo();

                        pict.PictFileName = DapPath.DapRelativePath(systemDir, fromPath);
                        pict.PictFileSize = (int)info.Length;
                        pict.PictWidth = dictPicts[key].Size.Width;
                        pict.PictHeight = dictPicts[key].Size.Height;

                        newPlaylist.SlideShow.Add(pict);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Builds one extensible video playlist holding every named playlist that has at least one
        /// copied video, and returns true if it was added. It returns false when there are no
        /// playlists or no copied videos.
        /// </summary>
        private bool listupVideoPlaylist(List<DapExtensiblePlaylist> exPlaylists, IDictionary<string, DapPlaylist> dictPlaylists,
            IDictionary<string, DAPSongTrackForSync> dictTracks, IDictionary<string, string> dictSyncVideoFile)
        {

                if (dictPlaylists.Count < 1)
                    return false;

                if (dictSyncVideoFile.Count < 1)
                    return false;

                string baseDir = getFullPath(_dev.TargetFolder);
                DapExtensiblePlaylist_Video videoplst = new DapExtensiblePlaylist_Video();

                foreach (DapPlaylist plst in dictPlaylists.Values)
                {
                    string name = plst.Name;

                    if (string.IsNullOrEmpty(name))
                        continue;

                    List<DapExtensibleVideoTrack> tracks = new List<DapExtensibleVideoTrack>();

                    // プレイリストの作成
                    foreach (DAPTrackID id in CastUtility.Cast<DAPTrackID>(plst.Tracks))
                    {
                        if (dictTracks.ContainsKey(id.SongID) == false)
                            continue;

                        DAPSongTrackForSync song = dictTracks[id.SongID];
                        string from = song.FromPath;

                        // The key is the source path; the value taken next is the file's path on
                        // the device.
                        if (dictSyncVideoFile.ContainsKey(from) == false)
                            continue;

                        from = dictSyncVideoFile[from];

                        string title = song.TrackName;
                        // A video without a title uses its device file name without the extension.
                        if (string.IsNullOrEmpty(title))
                            title = Path.GetFileNameWithoutExtension(from);

                        // For example, with the base X:\T the file X:\T\VIDEO\a.mp4 becomes
                        // "\VIDEO\a.mp4" and then "/VIDEO/a.mp4".
                        from = from.Replace(baseDir, "\\").Replace('\\', '/');

                        tracks.Add(new DapExtensibleVideoTrack(from, title));
                    }

                    if (0 < tracks.Count)
                    {
                        videoplst.AddPlaylist(name, tracks);
                    }
                }

                // Playlists that ended up with no tracks were never added, so this is false when
                // none qualified.
                if (0 < videoplst.Playlists.Count)
                {
                    exPlaylists.Add(videoplst);
                    return true;
                }
            
            return false;
        }
        #endregion
        #region プライベートメソッド 4:LM+5 (ターゲットDB作成のサブルーチン　曲作成)

        /// <summary>
        /// Builds a track from a view row. The device paths stay empty until setupFilePath fills
        /// them in. Cover art is registered in dictPicts on first use. Impression and sabi values
        /// come from the analysis columns.
        /// </summary>
        private DAPSongTrackForSync createDAPSong(DataRowView row, IDictionary<string, SyncPictureContents> dictPicts)
        {
            string folderBase = getFullPath((string)row["IMPORT_FOLDER"]);
            string fileName = (string)row["FILE_NAME"];
            string fullPath = Path.Combine(folderBase, fileName);

            DAPSongTrackForSync ret = new DAPSongTrackForSync();

            ret.TrackID = new DAPTrackID((string)row["SONG_ID"]);
            ret.TrackName = (string)row["SONG_NAME"];
            ret.AlbumName = (string)row["ALBUM_NAME"];
            ret.AlbumTrack = (int)row["ALBUM_TRACK"];
            ret.ArtistName = (string)row["ARTIST_NAME"];
            ret.Duration = (int)row["DURATION"];
            ret.FileName = (string)row["FILE_NAME"];
            ret.FileSize = (int)row["FILE_SIZE"];
            ret.GenreName = (string)row["GENRE_NAME"];
            ret.Year = (string)row["YEAR"];

            ret.FromPath = fullPath;
            // FileName was set from the row above, but it is cleared here along with the other
            // device paths; FromPath keeps the source location.
            ret.FolderName = string.Empty;
            ret.FileName = string.Empty;
            ret.ShortFolderName = string.Empty;
            ret.ShortFileName = string.Empty;



            string pictID = (string)row["PICT_ID"];
            // Cover art is attached only when the row has a picture ID and the device shows album
            // art.
            if (pictID != string.Empty && _devExt.EnableAlbumArt)
            {
                if (dictPicts.ContainsKey(pictID) == false)
                {
                    DataTable pictTbl = _MasterDatabaseAccessor2.GetTable(_dbMaster, "T_PICT");
                    // Single quotes are doubled because the ID is placed inside a DataTable.Select
                    // string literal.
                    DataRow[] foundPict = pictTbl.Select(string.Format("PICT_ID='{0}'", pictID.Replace("'", "''")));
                    if (0 < foundPict.Length)
                    {
                        DataRow pictRow = foundPict[0];

                        SyncPictureContents pict = new SyncPictureContents(new PictureContents((string)pictRow["CONTENT_TYPE"],
                                                (byte[])pictRow["PICT_DATA"],
                                                (int)pictRow["PICT_TYPE"],
                                                (string)pictRow["DESCRIPTION"]),
                                    new Size((int)pictRow["PICT_WIDTH"], (int)pictRow["PICT_HEIGHT"]));
                        dictPicts.Add(pictID, pict);

                        // PictID is set only when the T_PICT row is found, so a dangling ID leaves
                        // the track without art.
                        ret.PictID = pictID;
                        ret.PictSizeOrg.Width = (int)pictRow["PICT_WIDTH"];
                        ret.PictSizeOrg.Height = (int)pictRow["PICT_HEIGHT"];
                    }
                }
                else
                {
                    // A picture already registered, by an earlier song or an earlier row, supplies
                    // its stored size instead of being looked up again.
                    SyncPictureContents pict = dictPicts[pictID];
                    ret.PictID = pictID;
                    ret.PictSizeOrg.Width = pict.Size.Width;
                    ret.PictSizeOrg.Height = pict.Size.Height;
                }
            }

            {
                // These defaults, 5 and 15, stay when _ANA_F is null; any other _ANA_F value
                // except 2 gives 5 and 14.
                ret.ImpressY = 5;
                ret.ImpressX = 15;

                if (row.Row.IsNull("_ANA_F"))
                {
                    ret.ImpressY = 5;
                    ret.ImpressX = 15;
                }
                else if ((int)(row["_ANA_F"]) != 2)
                {
                    ret.ImpressY = 5;
                    ret.ImpressX = 14;
                }
                else if ((row["_SOM_X"] is DBNull) == false)
                {
                    // When _ANA_F is 2 and _SOM_X is set, the stored category and its converted
                    // four-way category replace the defaults, each only when it is neither 0 nor
                    // Unclassifiable.
                    SoundNavigator.CategoryID cat13 = (SoundNavigator.CategoryID)((int)row["_SOM_X"]);

                    SoundNavigator.CategoryID4 cat4 = SoundNavigator.Conv13To4(cat13);

                    if ((int)cat13 != 0 && cat13 != SoundNavigator.CategoryID.Unclassifiable)
                    {
                        ret.ImpressX = (uint)((int)cat13);
                    }

                    if ((int)cat4 != 0 && cat4 != SoundNavigator.CategoryID4.Unclassifiable)
                    {
                        ret.ImpressY = (uint)((int)cat4);
                    }
                }

                {
                    // A user-set sabi position overrides the analysed one; the sabi time is taken
                    // only from the user column.
                    if ((row["_USR_ZAP_S"] is DBNull) == false)
                    {
                        ret.SabiPosition = (uint)((int)row["_USR_ZAP_S"]);
                    }
                    else if ((row["_ZAP_S"] is DBNull) == false)
                    {
                        ret.SabiPosition = (uint)((int)row["_ZAP_S"]);
                    }

                    if ((row["_USR_ZAP_T"] is DBNull) == false)
                    {
                        ret.SabiTime = (uint)((int)row["_USR_ZAP_T"]);
                    }
                }
            }

            return ret;
        }
        #endregion
        #region プライベートメソッド 5:LM+5 (Callback関連)

        // アーティスト名フォルダとアルバム名フォルダを作成し、その下に元のファイル名で配置する同期リストを作成する。
        private IDictionary<string, string> createArtistAlbumPathResolver(string basePath, IEnumerable<string> seqFromPath,
            Dictionary<string, DAPSongTrackForSync> _dictSongs)
        {
            // Maps each source path to basePath/artist/album/original file name. Names differing
            // only by case in the same folder get a numbered suffix. The previous sync map is not
            // consulted, so every run places files afresh.
            Dictionary<string, string> result = new Dictionary<string, string>();
            Dictionary<string, string> relativeCheck = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            FunctionDelegate<string, string> convName = delegate(string name)
            {
                // Artist and album names are cut to 35 characters before SafeFileName cleans them,
                // so a name can get shorter again there.
                if (35 < name.Length)
                    name = name.Substring(0, 35);

                name = StringFunctions.SafeFileName(name);

                return name;
            };

            foreach (string orgPath in seqFromPath)
            {
                string uniqueID = _ctx.GetManagedPath(orgPath).UniqueID;
                string destArtist = convName(_dictSongs[uniqueID].ArtistName);
                string destAlbum = convName(_dictSongs[uniqueID].AlbumName);

                string destDir = Path.Combine(Path.Combine(basePath, destArtist), destAlbum);
                string name = Path.GetFileNameWithoutExtension(orgPath);
                string ext = Path.GetExtension(orgPath);

                string destAddExt = Path.Combine(destDir, string.Format("{0}{1}", name, ext));

                // For example, two "Intro.mp3" files in the same artist/album folder become
                // Intro.mp3 and Intro(1).mp3; a third becomes Intro(2).mp3.
                int append = 1;
                while (relativeCheck.ContainsKey(destAddExt))
                {
                    destAddExt = Path.Combine(destDir, string.Format("{0}({1}){2}", name, append, ext));
                    append++;
                }

                result.Add(orgPath, destAddExt);
                relativeCheck.Add(destAddExt, orgPath);
            }

            return result;


        }

        /// <summary>
        /// Copies the picture IDs into a list sorted case-insensitively, so the art resolver sees
        /// the same order on every run.
        /// </summary>
        private IEnumerable<string> createPictSourceSeq(IEnumerable<string> pictIDs)
        {
            List<string> ret = new List<string>();

            foreach (string pictID in pictIDs)
            {
                ret.Add(pictID);
            }

            ret.Sort(StringComparer.OrdinalIgnoreCase.Compare);
            return ret;
        }

        /// <summary>
        /// Album-Artwork用の IDictionary<string, string> を生成します。この時のキー情報 と アートワーク取り込みパス情報は unique で、
        /// ファイル名に .jpeg の拡張子がつくことが特徴です（それ以外はCreateStandardSyncFilePathResolver()に従います）。
        /// 同期対象データベース(ターゲットデバイスのデータベース)や、スーパーセットに登録するパス情報の dictionary を作成する目的です。
        /// </summary>
        /// <param name="basePath">取り込み先のベースフォルダ</param>
        /// <param name="seqFromPath">同期対象データベース(ターゲットデバイスのデータベース)のパス情報のリスト</param>
        ///<param name="copiedFiles">前回取り込みの同期対象データベース情報</param>
        /// <returns>>Album-Artwork用の IDictionary<string, string></returns>
        private IDictionary<string, string> createAlbumartPathResolver(string basePath, IEnumerable<string> seqFromPath,
           IDictionary<string, string> copiedFiles)
        {
            // The standard resolver is reused and only ".jpeg" is appended to each destination
            // path; keys stay picture IDs.
            IDictionary<string, string> ret = FileSynchronizer.CreateStandardSyncFilePathResolver(basePath, seqFromPath, copiedFiles);

            foreach (string name in new List<string>(ret.Keys))
            {
                ret[name] = ret[name] + ".jpeg";
            }

            return ret;
        }


        /// <summary>
        /// 画像の縮小比率を元に作られるサイズを作る。
        /// </summary>
        /// <param name="szOrg">原画のサイズ</param>
        /// <param name="szLim">リサイズ後の制限サイズ</param>
        /// <returns>縮小後のサイズ</returns>
        public static Size calcPictSize(Size szOrg, Size szLim)
        {
            // The smaller of the two ratios is used, so the picture fits inside the limit with its
            // aspect ratio kept. Smaller pictures are enlarged. Example: 512 by 384 with a 256 by
            // 256 limit gives min(0.5, 0.667) = 0.5, so 256 by 192; 100 by 50 gives 2.56, so 256
            // by 128.
            double wRate = (double)szLim.Width / (double)szOrg.Width;
            double hRate = (double)szLim.Height / (double)szOrg.Height;

            double rate = Math.Min(wRate, hRate);

            Size ret = new Size();
            ret.Width = (int)Math.Round(szOrg.Width * rate);
            ret.Height = (int)Math.Round(szOrg.Height * rate);

            return ret;
        }

        // アートワーク用の同期マネージャ。ソースは画像ID、コピー時に縮小したJPEGを書き出す。
        private FileSynchronizer.ISyncManager createAlbumArtSyncManager(IDictionary<string, SyncPictureContents> picts)
        {
            // In this manager the source "path" is a picture ID. A picture counts as present if
            // its ID is in picts, and copying writes a resized JPEG to the destination.
            FileSynchronizer.StandardSyncManager manager = new FileSynchronizer.StandardSyncManager();

            manager.CreateSourceInfoImpl = delegate(string fullPath)
            {
                // The file name without its extension is looked up, so an ID like "abc_sld" is
                // found as it is.
                return new ArtSrc(fullPath, picts.ContainsKey(Path.GetFileNameWithoutExtension(fullPath)));
            };
            manager.CreateDestInfoImpl = delegate(string fullPath)
            {
                return new ArtDest(fullPath);
            };
            manager.CopyImpl = delegate(FileSynchronizer.ISourceInfo src, FileSynchronizer.IDestInfo dst)
            {
                // The source's FullName is the picture ID itself, which indexes picts directly.
                string pictID = src.FullName;
                SyncPictureContents pict = picts[pictID];

                using (CombineDisposer disposer = new CombineDisposer())
                {
                    Bitmap bitmap = pict.CreateBitmap();
                    disposer.Add(bitmap);

                    try
                    {
                        // The "_sld" suffix selects the slideshow limit; cover art uses the
                        // artwork limit. Both limits are 256 by 256.
                        if (pictID.EndsWith("_sld"))
                        {
                            Size newSize = calcPictSize(bitmap.Size, C_MAXSIZE_SLD);
                            bitmap = new Bitmap(bitmap, newSize);
                            disposer.Add(bitmap);
                            bitmap.Save(dst.FullName, System.Drawing.Imaging.ImageFormat.Jpeg);
                        }
                        else
                        {
                            Size newSize = calcPictSize(bitmap.Size, C_MAXSIZE_ART);
                            bitmap = new Bitmap(bitmap, newSize);
                            disposer.Add(bitmap);
                            bitmap.Save(dst.FullName, System.Drawing.Imaging.ImageFormat.Jpeg);
                        }
                    }
                    catch (Exception exception)
                    {
                        // Errors are logged and swallowed, so a picture that fails is not reported
                        // to the copy pass; setupFilePath later leaves out any JPEG that does not
                        // exist.
                        ExceptionLog.Write(exception, "SynArtCopy");
                    }
                }
            };

            return manager;
        }

        #endregion
        #region プライベートメソッド 6:LM+3 (manage base of 検索語句)

        /// <summary>
        /// Holds a track map and a playlist map together; Clear empties both.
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

        #endregion
        #region プライベートメソッド 7:(Archive)

        /// <summary>
        /// Bundles a base folder, its .sync file, the map loaded from that file, and per-file
        /// FileInfo arrays. Save writes the map back, taking each file's size from the second
        /// FileInfo of its entry.
        /// </summary>
        private class FileSyncObject
        {
            public readonly string BaseFolder;
            public readonly string SyncXMLFile;
            public IDictionary<string, FileInfo[]> FileInfos;
            public IDictionary<string, string> CopiedFiles;

            public FileSyncObject(string baseFolder, string syncXMLFile, IEnumerable<string> itFromFiles)
            {
                this.BaseFolder = baseFolder;
                this.SyncXMLFile = syncXMLFile;

                this.CopiedFiles = FileSynchronizer.LoadSyncXML(this.SyncXMLFile, this.BaseFolder);

                this.FileInfos = new Dictionary<string, FileInfo[]>();
            }

            public void Save()
            {
                // Save requires FileInfos to have an entry with at least two elements for every
                // saved file; otherwise the size delegate throws.
                FileSynchronizer.SaveSyncXML(SyncXMLFile, BaseFolder, CopiedFiles, delegate(string f)
                {
                    return FileInfos[f][1].Length;
                });
            }
        }
        #endregion
        #region プライベートメソッド 9:ユーティリティー的な小さい関数

        /// <summary>
        /// Runs fTry, asking fCatch after each failure, until an attempt succeeds or fCatch answers
        /// something other than Do. It returns Do on success and the final answer otherwise.
        /// </summary>
        private static FileSyncAnswer Retry(SubDelegate fTry, FunctionDelegate<FileSyncAnswer, Exception> fCatch)
        {
            FileSyncAnswer answer = FileSyncAnswer.Do;
            while (answer == FileSyncAnswer.Do)
            {
                try
                {
                    fTry();
                }
                catch (Exception exception)
                {
                    answer = fCatch(exception);
                    continue;
                }
                break;
            }
            return answer;
        }

        /// <summary>
        /// Runs fTry until it succeeds (true). After a failure, Skip returns false, Stop throws
        /// ErrorStopException, and any other answer retries.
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
                catch (Exception exception)
                {
                    switch (exceptionCallback(exception))
                    {
                        case FileSyncAnswer.Skip:
                            return false;
                        case FileSyncAnswer.Stop:
                            throw new ErrorStopException();
                        default:
                            continue;
                    }
                }
            }
        }

        #endregion
        #endregion
        /// <summary>
        /// Signals a Stop answer; syncToTargetCore catches it and returns false.
        /// </summary>
        private class ErrorStopException : ApplicationException
        {
        }
        #region Private Static
        /// <summary>
        /// String helpers that convert PC paths into the slash-separated, base-relative form
        /// written into DAP records.
        /// </summary>
        private static class DapPath
        {
            /// <summary>
            /// Converts backslashes to slashes and makes sure of a trailing slash: X:\A\B becomes
            /// "X:/A/B/".
            /// </summary>
            public static string BaseDirectory(string fullPath)
            {
                string ret = fullPath.Replace(@"\", "/");
                if (!ret.EndsWith("/"))
                {
                    ret += "/";
                }

                return ret;
            }

            /// <summary>
            /// Every occurrence of baseDir is removed, matched case-sensitively, so baseDir must
            /// use the same case and form as the converted path.
            /// </summary>
            public static string DapRelativePath(string baseDir, string fullPath)
            {
                return fullPath.Replace(@"\", "/").Replace(baseDir, "");
            }

            /// <summary>
            /// Returns the relative folder with its trailing slash, for example "MUSIC/A/" from
            /// "MUSIC/A/x.mp3"; with no slash, LastIndexOf gives -1 and the result is "".
            /// </summary>
            public static string DapDirectory(string baseDir, string fullPath)
            {
                string relative = DapRelativePath(baseDir, fullPath);

                int iName = relative.LastIndexOf('/') + 1;

                return relative.Substring(0, iName);
            }

            /// <summary>
            /// Returns the part after the last slash, "x.mp3" in the example above, or the whole
            /// string when there is no slash.
            /// </summary>
            public static string DapFile(string baseDir, string fullPath)
            {
                string relative = DapRelativePath(baseDir, fullPath);

                int iName = relative.LastIndexOf('/') + 1;

                return relative.Substring(iName);
            }
        }

        /// <summary>
        /// A source entry for an art picture. Its existence is fixed when the entry is created,
        /// from the picture map, and LastWriteTime always returns the default DateTime.
        /// </summary>
        private class ArtSrc : Music.File.Sync.FileSynchronizer.ISourceInfo
        {
            private string fullName;
            private bool bExists;
            public ArtSrc(string fullName, bool bExists)
            {
                this.fullName = fullName;
                this.bExists = bExists;
            }

            #region ISourceInfo メンバ

            public bool Exists
            {
                get { return bExists; }
            }

            public DateTime LastWriteTime
            {
                get { return new DateTime(); }
            }

            public string FullName
            {
                get { return fullName; }
            }

            #endregion
        }

        /// <summary>
        /// Wraps FileDstInfo for a destination JPEG but always reports the default DateTime as
        /// LastWriteTime, matching ArtSrc.
        /// </summary>
        private class ArtDest : Music.File.Sync.FileSynchronizer.IDestInfo
        {
            Music.File.Sync.FileSynchronizer.FileDstInfo info;

            public ArtDest(string path)
            {
                this.info = new Music.File.Sync.FileSynchronizer.FileDstInfo(path);
            }
            #region IDestInfo メンバ

            public bool Exists
            {
                get { return info.Exists; }
            }

            public DateTime LastWriteTime
            {
                get { return new DateTime(); }
            }

            public string FullName
            {
                get { return info.FullName; }
            }

            public string DirectoryName
            {
                get { return info.DirectoryName; }
            }

            #endregion

        }

        /// <summary>
        /// Wraps a picture together with the fitted size it will have on the device; every other
        /// member forwards to the original, including Bytes and the unscaled bitmaps.
        /// </summary>
        private class SyncPictureContents : IPictureContents
        {
            public readonly Size Size;
            private IPictureContents _org;

            public SyncPictureContents(IPictureContents org, Size size)
            {
                this._org = org;
                this.Size = size;
            }

            #region IPictureContents メンバ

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

            /// <summary>
            /// These are the original image bytes, which syncToTargetCore sums into totalArtSize.
            /// </summary>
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

            #endregion
        }

        #endregion
    }
}
