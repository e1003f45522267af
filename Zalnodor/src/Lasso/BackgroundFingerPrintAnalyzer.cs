using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Zalnodor.Music.Types;
using Zalnodor.Utility;

namespace Zalnodor.Lasso
{
    /// <summary>
    /// バックグラウンド指紋分析処理クラス
    /// Looks the library's songs up one after another (fingerprint, track, album, performers) and hands
    /// the results over as table rows; Exec looks whole albums up by their IDs for a flash update.
    /// </summary>
    public class BackgroundFingerPrintAnalyzer
    {
        /// <summary>How a background lookup run ended.</summary>
        public enum AnalysisResut
        {
            OK,
            FingerprintError,
            OtherError,
            UnavailableAmgServer,
            UnavailableNetwork
        }

        /// <summary>One row to write into the song attribute table or the info table.</summary>
        public class TableUpdateData
        {
            public enum TableTypeEnum
            {
                SongAttTable,
                InfoTable
            }

            public readonly TableTypeEnum TableType;
            /// <summary>SONG_ID (song attribute table) or KEY (info table)</summary>
            public readonly string Key;
            public readonly int AttID;
            public readonly int SubID;
            public readonly int[] IntValues;
            public readonly string[] StrValues;

            public TableUpdateData(TableTypeEnum tableType, string key, int attID, int subID, int[] intValues, string[] strValues)
            {
                TableType = tableType;
                Key = key;
                AttID = attID;
                SubID = subID;
                IntValues = intValues;
                StrValues = strValues;
            }
        }

        /// <summary>ルックアップ終了通知 (on the thread that called Start)</summary>
        public event SubDelegate<AnalysisResut> NotifyCompletedEvent;
        /// <summary>一時停止・再開通知 (true: suspended)</summary>
        public event SubDelegate<bool> NotifyLookupSuspendedResumedEvent;

        // ATT_ID 1004: song attribute sub ID 1 holds states and IDs; info sub IDs 1 album, 2 performer, 3 track XML.
        const int ATT_LASSO = (int)AttributeId.ExpandInfo;
        const int SUB_SONG = (int)ExpandInfoKind.LassoPerformerMusicType;
        const int SUB_ALBUM = 1, SUB_PERFORMER = 2, SUB_TRACK = 3;
        // Lookup states stored in INT_VALUE1..3.
        const int STS_FOUND = 2, STS_NOT_FOUND = -1, STS_ERROR = -2;
        const int ALLOW_CONFIDENCE_VALUE = 8;
        const int MAX_RESPONSES = 30;

        string lassoServer;
        string lassoSak;
        DataTable songAttTable;
        DataTable infoTable;
        DataTable songMasterTable;
        ForegroundFingerprintAnalyzer.FindSongDelegate findSongMethod;
        SubDelegate<IList<TableUpdateData>> updateLookupData;

        /// <summary>
        /// Starts signalled so the lookup thread runs until Suspend resets it; Stop sets it again
        /// to release a thread waiting in WaitOne.
        /// </summary>
        readonly EventWaitHandle evRunning = new EventWaitHandle(true, EventResetMode.ManualReset);
        volatile bool isStopped = true;
        // bumped by Start and Stop: a lookup thread whose run is no longer current ends
        volatile int runId;
        volatile bool isSuspended;
        volatile bool cancelRequested;
        SynchronizationContext context;
        CultureInfo culture;
        /// <summary>
        /// Also the lock for pendingAlbums, so Cancel and the Exec thread never move an album
        /// between the two lists at the same time.
        /// </summary>
        List<string> failAlbums = new List<string>();
        // "subID:key" of the XML the info table held at Start plus what this run fetched (read on the lookup thread only)
        List<string> knownInfo = new List<string>();

        /// <summary>
        /// Amg Lasso の情報と、結果を読み書きするテーブルを設定します。
        /// </summary>
        public void SetupForFingerPrint(string lassoServer, string lassoSak, DataTable songAttTable,
            ForegroundFingerprintAnalyzer.FindSongDelegate findSong, DataTable infoTable, DataTable songMasterTable,
            SubDelegate<IList<TableUpdateData>> updateLookupData)
        {
            this.lassoServer = lassoServer;
            this.lassoSak = lassoSak;
            this.songAttTable = songAttTable;
            this.findSongMethod = findSong;
            this.infoTable = infoTable;
            this.songMasterTable = songMasterTable;
            this.updateLookupData = updateLookupData;
        }

        /// <summary>停止中（未開始・完了・中止）であるか</summary>
        public bool IsStopped { get { return isStopped; } }

        /// <summary>一時停止中であるか</summary>
        public bool IsSuspended { get { return isSuspended; } }

        /// <summary>Exec で取得できなかったアルバムID</summary>
        public List<string> FailAlbums { get { lock (failAlbums) return new List<string>(failAlbums); } }

        /// <summary>
        /// 未ルックアップの曲 (_AMG_TRK_STS = 0) のバックグラウンド ルックアップを開始します。
        /// </summary>
        /// <returns>開始した場合 true (実行中・未設定・対象なしは false)</returns>
        public bool Start(CultureInfo culture)
        {
            // Returns false while a run is going or before SetupForFingerPrint has supplied the
            // song master table.
            if (!isStopped || songMasterTable == null) return false;
            List<string> songIDs = new List<string>();
            foreach (DataRow row in songMasterTable.Select("_AMG_TRK_STS = 0 and (ENC_TYPE='mp3' or ENC_TYPE='m4a' or ENC_TYPE='wma' or ENC_TYPE='flac' or ENC_TYPE='wav')"))
            {
                songIDs.Add((string)row["SONG_ID"]);
            }
            if (songIDs.Count < 1) return false;

            this.culture = culture;
            this.context = SynchronizationContext.Current;
            // A fresh list per run, seeded with the XML keys already in the info table, so
            // LookupSong does not fetch an album or performer that is already stored.
            knownInfo = new List<string>();
            if (infoTable != null)
            {
                foreach (DataRow row in infoTable.Select(string.Format("ATT_ID={0}", ATT_LASSO)))
                {
                    knownInfo.Add(row["ATT_SUB_ID"] + ":" + row["KEY"]);
                }
            }
            // The thread gets this run's number by value; Stop bumps runId, so the thread then
            // finds it is no longer current.
            int run = ++runId;
            isStopped = false;
            // Sets the wait handle in case an earlier Suspend left it reset. isStopped is already
            // false here, so the resumed notification is raised.
            Resume();
            Thread thread = new Thread(() => LookupThread(run, songIDs));
            thread.IsBackground = true;
            thread.Name = "BackgroundFingerPrintAnalyzer";
            thread.Start();
            return true;
        }

        /// <summary>ルックアップを止めます (終了通知はしません)。</summary>
        public void Stop()
        {
            runId++;
            isStopped = true;
            isSuspended = false;
            evRunning.Set();
        }

        /// <summary>一時停止します。</summary>
        public void Suspend()
        {
            // With no lookup running there is nothing to suspend: IsSuspended stays false, so the
            // callers (import, property, lookup, analyze again) resume background analysis instead.
            if (isStopped) return;
            isSuspended = true;
            evRunning.Reset();
            // Raised only after the handle is reset, so a handler sees the thread blocked at its
            // next song.
            if (!isStopped) Notify(NotifyLookupSuspendedResumedEvent, true);
        }

        /// <summary>再開します。</summary>
        public void Resume()
        {
            evRunning.Set();
            isSuspended = false;
            if (!isStopped) Notify(NotifyLookupSuspendedResumedEvent, false);
        }

        /// <summary>Exec を中止します。未取得のアルバムは FailAlbums に入ります。</summary>
        public void Cancel()
        {
            // Only the Exec loop reads this flag; the background run ignores it.
            cancelRequested = true;
            lock (failAlbums)
            {
                foreach (string id in pendingAlbums)
                {
                    if (!failAlbums.Contains(id)) failAlbums.Add(id);
                }
            }
        }

        List<string> pendingAlbums = new List<string>();

        /// <summary>
        /// アルバムIDからアルバム・曲・演奏者の情報を取得し、情報テーブルに書き込みます (終わるまで戻りません)。
        /// 取得できた曲が trackCounts の曲数に満たないアルバムは失敗とします。
        /// </summary>
        public void Exec(IList<string> albumIDs, IDictionary<string, int> trackCounts, Converter<string, string> replaceText)
        {
            cancelRequested = false;
            lock (failAlbums)
            {
                failAlbums.Clear();
                // A copy, so Cancel can list the albums still pending while the worker removes
                // them one by one.
                pendingAlbums = new List<string>(albumIDs);
            }
            // Uses the culture of the last Start, or the UI culture if Start never ran.
            CultureInfo lang = culture ?? Thread.CurrentThread.CurrentUICulture;
            // A private handle that is always set, so Suspend and Resume of the background run
            // never pause Exec.
            EventWaitHandle running = new EventWaitHandle(true, EventResetMode.ManualReset);
            List<TableUpdateData> list = new List<TableUpdateData>();
            bool done = false;
            Thread thread = new Thread(() =>
            {
                try
                {
                    foreach (string albumID in albumIDs)
                    {
                        if (cancelRequested) break;
                        List<TableUpdateData> albumRows = new List<TableUpdateData>();
                        int tracks = 0;
                        try
                        {
                            XmlDocument album = LookupAlbum(running, lang, albumID);
                            if (album != null)
                            {
                                // Only Exec passes the XML through replaceText; LookupSong stores
                                // it unchanged.
                                albumRows.Add(InfoRow(SUB_ALBUM, albumID, replaceText(album.OuterXml)));
                                List<string> performers = new List<string>();
                                AddPerformer(performers, XMLUtil.GetNodeValueIndirect(album, "/dmrResponse/album/artistID"));
                                foreach (XmlNode track in album.SelectNodes("/dmrResponse/album/discs/disc/tracks/track"))
                                {
                                    if (cancelRequested) break;
                                    string trackID = XMLUtil.GetNodeValueIndirect(track, "trackID");
                                    if (string.IsNullOrEmpty(trackID)) continue;
                                    TrackLookupTask task = new TrackLookupTask(running, lassoServer, lassoSak, lang, trackID);
                                    task.Exec(0, null);
                                    XmlDocument xmlTrack = task.GetResult();
                                    // Tracks the service does not find are skipped and do not
                                    // count towards the album's track total.
                                    if (AmgLassoBaseResponseXML.IsNotFound(xmlTrack)) continue;
                                    albumRows.Add(InfoRow(SUB_TRACK, trackID, replaceText(xmlTrack.OuterXml)));
                                    tracks++;
                                    AddPerformer(performers, XMLUtil.GetNodeValueIndirect(xmlTrack, AmgLassoTrackResponseXPath.ArtistID));
                                }
                                foreach (string artistID in performers)
                                {
                                    if (cancelRequested) break;
                                    XmlDocument performer = LookupPerformer(running, lang, artistID);
                                    if (performer != null) albumRows.Add(InfoRow(SUB_PERFORMER, artistID, replaceText(performer.OuterXml)));
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            ExceptionLog.Write(e, "BackgroundFingerPrintAnalyzer.Exec");
                        }
                        int count;
                        // A cancelled album, or one with no track found, fails. Otherwise it fails
                        // only when it is short of trackCounts: an expected 12 with 10 found
                        // fails, 12 found passes, and an album with no entry passes.
                        bool ok = !cancelRequested && 0 < tracks && (!trackCounts.TryGetValue(albumID, out count) || count <= tracks);
                        lock (failAlbums)
                        {
                            pendingAlbums.Remove(albumID);
                            if (!ok && !failAlbums.Contains(albumID)) failAlbums.Add(albumID);
                        }
                        // All or nothing per album: a failed album contributes no rows, not even
                        // its album XML.
                        if (ok) list.AddRange(albumRows);
                    }
                }
                finally
                {
                    // Set in finally so the waiting loop below ends even if the worker throws.
                    done = true;
                }
            });
            thread.IsBackground = true;
            thread.Name = "BackgroundFingerPrintAnalyzer.Exec";
            thread.Start();
            // Exec blocks its caller but pumps messages, so the UI stays responsive and Cancel can
            // be clicked.
            while (!done)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            // With nothing to write there is no wait.
            if (list.Count < 1 || updateLookupData == null) return;

            // The rows are written by the caller's update; wait (at most a minute) until the info table has them.
            updateLookupData(list);
            DateTime limit = DateTime.Now.AddMinutes(1);
            // Cancel ends the wait early; after a minute Exec returns whether or not the rows have
            // appeared.
            while (!cancelRequested && DateTime.Now < limit && !InfoRowsPresent(list))
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        #region Private

        // Runs on the lookup thread: one song after another until done, stopped or the service fails.
        void LookupThread(int run, List<string> songIDs)
        {
            AnalysisResut result = AnalysisResut.OK;
            foreach (string songID in songIDs)
            {
                // Blocks while suspended. The runId check after it lets Stop end a thread that was
                // waiting here.
                evRunning.WaitOne();
                if (run != runId) return;
                try
                {
                    List<TableUpdateData> rows = LookupSong(songID);
                    if (rows == null)
                    {
                        result = AnalysisResut.FingerprintError;
                        // The song still gets a row, with the error state, and the run goes on.
                        // result is never set back to OK, so the completion reports
                        // FingerprintError unless an exception replaces it later.
                        rows = new List<TableUpdateData> { SongRow(songID, STS_ERROR, 0, 0, "", "", "", "") };
                    }
                    // A lookup can take long; rows from a run stopped meanwhile are dropped.
                    if (run != runId) return;
                    if (updateLookupData != null) Post(() => updateLookupData(rows));
                }
                catch (Exception e)
                {
                    ExceptionLog.Write(e, "BackgroundFingerPrintAnalyzer");
                    if (e is AMG.Lasso.CommunicationException) result = AnalysisResut.UnavailableNetwork;
                    else if (e is AMG.Lasso.LassoServerException || e is TimeoutException || e is AMG.Lasso.UnexpectedErrorException) result = AnalysisResut.UnavailableAmgServer;
                    else result = AnalysisResut.OtherError;
                    // A service or network failure ends the whole run; the remaining songs are
                    // left for a later Start.
                    break;
                }
            }
            if (run != runId) return;
            // Set before the completion is posted, so handlers already see IsStopped true and can
            // call Start again.
            isStopped = true;
            Post(() => Notify(NotifyCompletedEvent, result));
        }

        // Fingerprint, track, album and performer lookups of one song; null when no fingerprint can be made.
        // Service failures are thrown.
        List<TableUpdateData> LookupSong(string songID)
        {
            ISongInfo info;
            ISongFile file;
            // Songs the finder does not return, and protected songs, are reported as fingerprint
            // errors.
            if (findSongMethod == null || !findSongMethod(songID, out info, out file) || info.IS_PROTECTED) return null;
            AMG.Lasso.Fingerprint fp;
            try
            {
                FPAnalyzeTask fpTask = new FPAnalyzeTask(evRunning, info, file);
                fpTask.Exec(0, null);
                fp = fpTask.GetResult();
            }
            catch (Exception e)
            {
                ExceptionLog.Write(e, "BackgroundFingerPrintAnalyzer Fingerprint");
                return null;
            }
            if (fp == null) return null;
            // Non-empty tags override what the fingerprint carries, as the foreground lookup does.
            if (!string.IsNullOrEmpty(info.ALBUM_NAME)) fp.Album = info.ALBUM_NAME;
            if (!string.IsNullOrEmpty(info.ARTIST_NAME)) fp.Artist = info.ARTIST_NAME;
            if (!string.IsNullOrEmpty(info.SONG_NAME)) fp.Song = info.SONG_NAME;
            // Only the first four digits of the year are kept, so "1999-05-01" becomes "1999 XX
            // XX"; a year without four digits in a row is left to the fingerprint.
            Match mc = new Regex(@"\d{4}").Match(info.YEAR ?? string.Empty);
            if (mc.Success) fp.ReleaseDate = string.Format("{0} XX XX", mc.Value);
            if (0 < info.ALBUM_TRACK) fp.TrackNumber = info.ALBUM_TRACK;
            if (!string.IsNullOrEmpty(info.FILE_NAME)) fp.FileName = info.FILE_NAME;
            if (0 < info.BIT_RATE) fp.Bitrate = info.BIT_RATE;

            List<TableUpdateData> rows = new List<TableUpdateData>();
            TrackLookupTask trackTask = new TrackLookupTask(evRunning, lassoServer, lassoSak, culture, songID, fp);
            trackTask.Exec(0, null);
            XmlDocument xmlTrack = trackTask.GetResult();
            string trackID = string.Empty;
            // A match with confidence below 8, or with no confidence node (read as 0), counts as
            // not found.
            if (!AmgLassoBaseResponseXML.IsNotFound(xmlTrack)
                && ALLOW_CONFIDENCE_VALUE <= XMLUtil.GetNodeValueIndirect(xmlTrack, AmgLassoTrackResponseXPath.Confidence, 0))
            {
                trackID = XMLUtil.GetNodeValueIndirect(xmlTrack, AmgLassoTrackResponseXPath.TrackID);
            }
            if (string.IsNullOrEmpty(trackID))
            {
                rows.Add(SongRow(songID, STS_NOT_FOUND, 0, 0, "", "", "", ""));
                return rows;
            }
            // The track XML is written for every match; knownInfo is not checked for tracks.
            rows.Add(InfoRow(SUB_TRACK, trackID, xmlTrack.OuterXml));
            knownInfo.Add(SUB_TRACK + ":" + trackID);
            string artistID = XMLUtil.GetNodeValueIndirect(xmlTrack, AmgLassoTrackResponseXPath.ArtistID);
            string genre = XMLUtil.GetNodeValueIndirect(xmlTrack, AmgLassoTrackResponseXPath.GenreCode);

            // album of the track, then the album itself (its release XML is what the caller applies)
            AlbumLookupTask albumTask = new AlbumLookupTask(evRunning, lassoServer, lassoSak, culture, songID, trackID);
            // Caps the responses of the album-of-track lookup at 30.
            albumTask.maxResponses = MAX_RESPONSES;
            albumTask.Exec(0, null);
            string albumID = XMLUtil.GetNodeValueIndirect(albumTask.GetResult(), AmgLassoAlbumTracksResponseXPath.FullAlbumNode + "/albumID");
            int albumSts = STS_NOT_FOUND;
            List<string> performers = new List<string>();
            AddPerformer(performers, artistID);
            XmlDocument release = null;
            if (!string.IsNullOrEmpty(albumID))
            {
                if (!knownInfo.Contains(SUB_ALBUM + ":" + albumID))
                {
                    release = LookupAlbum(evRunning, culture, albumID);
                    if (release != null)
                    {
                        rows.Add(InfoRow(SUB_ALBUM, albumID, release.OuterXml));
                        knownInfo.Add(SUB_ALBUM + ":" + albumID);
                    }
                }
                // STS_FOUND when the album XML was already stored or was fetched now.
                albumSts = knownInfo.Contains(SUB_ALBUM + ":" + albumID) ? STS_FOUND : STS_NOT_FOUND;
                // Performers and composers of the matching track are added only when the release
                // was fetched in this call; an album stored earlier adds only the track's own
                // artist.
                if (release != null)
                {
                    foreach (XmlNode track in release.SelectNodes("/dmrResponse/album/discs/disc/tracks/track"))
                    {
                        if (XMLUtil.GetNodeValueIndirect(track, "trackID") != trackID) continue;
                        AddPerformer(performers, XMLUtil.GetNodeValueIndirect(track, "performers/shortPerformer/ID"));
                        AddPerformer(performers, XMLUtil.GetNodeValueIndirect(track, "composers/shortComposer/ID"));
                    }
                }
            }
            foreach (string id in performers)
            {
                if (knownInfo.Contains(SUB_PERFORMER + ":" + id)) continue;
                XmlDocument performer = LookupPerformer(evRunning, culture, id);
                if (performer == null) continue;
                rows.Add(InfoRow(SUB_PERFORMER, id, performer.OuterXml));
                knownInfo.Add(SUB_PERFORMER + ":" + id);
            }
            // STS_FOUND only when the artist's XML is stored in the info table or was fetched in
            // this run.
            int artistSts = knownInfo.Contains(SUB_PERFORMER + ":" + artistID) ? STS_FOUND : STS_NOT_FOUND;
            // The song row always comes first, ahead of the info rows it refers to.
            rows.Insert(0, SongRow(songID, STS_FOUND, albumSts, artistSts, trackID, artistID, genre, albumID));
            return rows;
        }

        XmlDocument LookupAlbum(EventWaitHandle running, CultureInfo lang, string albumID)
        {
            AlbumLookupTask task = new AlbumLookupTask(running, lassoServer, lassoSak, lang, albumID);
            task.Exec(0, null);
            XmlDocument doc = task.GetResult();
            return AmgLassoBaseResponseXML.IsNotFound(doc) ? null : doc;
        }

        XmlDocument LookupPerformer(EventWaitHandle running, CultureInfo lang, string artistID)
        {
            ArtistLookupTask task = new ArtistLookupTask(running, lassoServer, lassoSak, lang, artistID);
            task.Exec(0, null);
            XmlDocument doc = task.GetResult();
            return AmgLassoBaseResponseXML.IsNotFound(doc) ? null : doc;
        }

        static void AddPerformer(List<string> list, string id)
        {
            // Keeps the first occurrence of each ID that ArtistLookupUtility accepts.
            if (ArtistLookupUtility.IsAvailableArtistID(id) && !list.Contains(id)) list.Add(id);
        }

        static TableUpdateData SongRow(string songID, int trackSts, int albumSts, int artistSts, string trackID, string artistID, string genre, string albumID)
        {
            // Int values hold the track, album and artist states, then two zeros. String values
            // hold the track ID, artist ID, genre, album ID, then an empty string.
            return new TableUpdateData(TableUpdateData.TableTypeEnum.SongAttTable, songID, ATT_LASSO, SUB_SONG,
                new int[] { trackSts, albumSts, artistSts, 0, 0 }, new string[] { trackID, artistID, genre, albumID, string.Empty });
        }

        static TableUpdateData InfoRow(int subID, string key, string xml)
        {
            // An info row carries no int values and one string, the response XML.
            return new TableUpdateData(TableUpdateData.TableTypeEnum.InfoTable, key, ATT_LASSO, subID, new int[0], new string[] { xml });
        }

        // Whether the info table holds every row of the list (UI thread; quotes doubled as the callers do).
        bool InfoRowsPresent(List<TableUpdateData> list)
        {
            // With no info table there is nothing to wait for.
            if (infoTable == null) return true;
            foreach (TableUpdateData data in list)
            {
                // Single quotes are doubled for the DataTable filter, so the key O'B becomes
                // 'O''B'.
                string filter = string.Format("ATT_ID={0} and ATT_SUB_ID={1} and KEY='{2}'", data.AttID, data.SubID, data.Key.Replace("'", "''"));
                if (infoTable.Select(filter).Length < 1) return false;
            }
            return true;
        }

        void Post(SendOrPostCallback callback, object state)
        {
            // Without a synchronization context from Start, the callback runs on the calling
            // thread, which for the lookup thread is not the UI thread.
            if (context != null) context.Post(callback, state);
            else callback(state);
        }

        void Post(SubDelegate action)
        {
            Post(delegate(object o) { action(); }, null);
        }

        static void Notify<T>(SubDelegate<T> handler, T value)
        {
            if (handler != null) handler(value);
        }

        #endregion
    }
}
