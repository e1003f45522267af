/*
 * Fingerprints queued songs and chains online lookups for each song. The chain runs fingerprint,
 * then track lookup, then album lookup for a confident track, with artist lookups spun off from
 * track and album results and deduplicated by artist ID. Each stage has its own task manager whose
 * state-change handler stores the outcome in the song's response, submits the next stage and calls
 * ProgressReports, which may finish the song and pulls the next queued one.
 * NotifyAllCompletedEvent waits for an empty song queue, no pending responses and every artist
 * resolved. Composer IDs use a separate queue, manager and completion event, and all tasks share
 * one wait handle that Suspend and Resume toggle.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using AMG.Lasso;
using Zalnodor.Utility;
using Zalnodor.Music.Types;

namespace Zalnodor.Lasso
{
    /// <summary>
    /// フォアグラウンド指紋分析処理クラス
    /// </summary>
    public class ForegroundFingerprintAnalyzer
    {

        // 最大レスポンス数
        const int MAX_RESPONSES = 30;

        // 信頼性(整数/0-10)
        // 値 8,  頻度 394
        // 値 9,  頻度 625
        // 値 10, 頻度 2554
        const int ALLOW_CONFIDENCE_VALUE = 8;

#region 転送モジュール
		/// <summary>
		/// 指紋分析フェーズを表わします。
		/// </summary>
		public enum ForegroundFingerprintAnalysisPhase
		{
			/// <summary>
			/// Passed to the progress and completion events to say which stage a report is about;
			/// SetLookupData stores data only for Fingerprint, LookupTrack and LookupAlbum.
			/// </summary>
			Fingerprint,
			LookupTrack,
			LookupArtist,
			LookupAlbum,
            /// <summary>
            /// Used only for composer reports; ProgressReportsComposer always sends this phase
            /// whatever phase it is given.
            /// </summary>
            LookupComposer,
			Completed
		}

		/// <summary>
		/// AMG-Lasso 指紋分析結果を格納する構造体クラスです。
		/// </summary>
		public class ForegroungFingerprintResponse
		{
			/// <summary>
			/// Amg Lasso レスポンス状態を取得 または 設定します。
			/// </summary>
			public AmgLassoResponseState State
			{
				// Holds the state of whichever stage wrote last, because SetLookupData overwrites
				// it at every stage, so a song that reached the album stage carries the album
				// result here.
				get { return this._state; }
				set { this._state = value; }
			}

			/// <summary>
			/// AMG-Lasso 指紋作成結果 を取得 または 設定します。
			/// </summary>
			public AMG.Lasso.Fingerprint Fingerprint
			{
				// Null when fingerprinting failed or produced nothing; otherwise its tag fields
				// were overwritten with the local song metadata where that metadata was present.
				get { return this._fingerprint; }
				set { this._fingerprint = value; }
			}

			/// <summary>
			/// Amg-/track 検索結果 XML を取得 または 設定します。
			/// </summary>
			public XmlDocument Track
			{
				// Null unless the track lookup completed, because a failed lookup stores the null
				// document.
				get { return this._xmlTrack; }
				set { this._xmlTrack = value; }
			}

			/// <summary>
			/// Amg-/album 検索結果 XML を取得 または 設定します。
			/// </summary>
			public XmlDocument Album
			{
				// Written only by the album stage, which runs only after a track lookup with
				// enough confidence and a trackID.
				get { return this._xmlAlbum; }
				set { this._xmlAlbum = value; }
			}

            #region Private Members

            private AmgLassoResponseState _state;
            private AMG.Lasso.Fingerprint _fingerprint;

            private XmlDocument _xmlTrack;
            private XmlDocument _xmlAlbum;

            #endregion
        }

        /// <summary>
        /// AMG-Lasso 指紋分析に必要な音声メタ取得時言語を取得します。
        /// </summary>
        public delegate System.Globalization.CultureInfo DesiredLangugaeSettingDelegate();

		/// <summary>
		/// 曲を見つけます。
		/// </summary>
        public delegate bool FindSongDelegate(string songID, out ISongInfo info, out ISongFile file);

		/// <summary>
		/// 指紋分析の進捗状況を報告するデリゲート
		/// </summary>
		public delegate void NotifyProgressDelegate(string songId, ForegroundFingerprintAnalysisPhase phase, TaskState state);

		/// <summary>
		/// 指紋分析完了時のイベント デリゲート
		/// </summary>
		public delegate void NotifyTrackCompletedDelegate(string songId, ForegroundFingerprintAnalysisPhase phase, ForegroungFingerprintResponse e);

        /// <summary>
        /// 全て指紋分析完了時のイベント デリゲート
        /// </summary>
        public delegate void NotifyAllCompletedDelegate();

		/// <summary>
		/// 指紋分析の進捗状況を報告するイベント
		/// </summary>
		public event NotifyProgressDelegate NotifyProgressEvent;

        /// <summary>
        /// 作曲者情報の進捗状況を報告するイベント
        /// </summary>
        public event NotifyProgressDelegate NotifyComposerProgressEvent;

		/// <summary>
		/// 指紋分析完了時のイベント
		/// </summary>
		public event NotifyTrackCompletedDelegate NotifyTrackCompletedEvent;

        /// <summary>
        /// 全て指紋分析完了時のイベント
        /// </summary>
        public event NotifyAllCompletedDelegate NotifyAllCompletedEvent;

        /// <summary>
        /// 作曲者情報取得が全て完了した時のイベント
        /// </summary>
        public event NotifyAllCompletedDelegate NotifyComposerCompletedEvent;

        #region Private Members

        // キュー
        private Queue<string> requestQueue = new Queue<string>();
        /// <summary>
        /// Composer IDs waiting for lookup; unlike requestQueue, neither Clear nor
        /// ClearComposerRequest empties it.
        /// </summary>
        private Queue<string> requestQueueComposer = new Queue<string>();

        // スレッドプールに送信したリクエスト ID を保持するリスト
        private List<int> fpRequestIds = new List<int>();
        /// <summary>
        /// Each list holds the request IDs this instance submitted to the matching manager, and a
        /// handler ignores events whose ID is absent; the track, album, artist and composer
        /// handlers remove an ID when its task completes.
        /// </summary>
        private List<int> trackRequestIds	= new List<int>();
        private List<int> albumRequestIds = new List<int>();
        private List<int> artistRequestIds	= new List<int>();
        private List<int> composerRequestIds	= new List<int>();

        // リクエストパラメータ キーは曲ID
        private IDictionary<string, ForegroungFingerprintResponse> dictTrackAlbum = new Dictionary<string, ForegroungFingerprintResponse>();
        
        //日本時の一部アーティストに対し、英語のメタを取りに行く場合があるので
        //アーティストの結果を保持するクラスを用意
        private ArtistResultManager artistResultManager = new ArtistResultManager();
        /// <summary>
        /// Kept apart from artistResultManager so composer IDs do not dedupe against performer IDs
        /// and do not hold back NotifyAllCompletedEvent.
        /// </summary>
        private ArtistResultManager composerResultManager = new ArtistResultManager();

		/// <summary>
		/// Manual-reset handle given to every task; Suspend resets it, while Resume and Stop set it
		/// again.
		/// </summary>
		EventWaitHandle evRunning;

		/// <summary>
		/// One manager per stage so each stage's state changes reach their own handler; the
		/// constructor creates all five with an argument of 1.
		/// </summary>
		IBackgroundTaskManager taskManFP;
        IBackgroundTaskManager taskManTrack;
        IBackgroundTaskManager taskManAlbum;
        IBackgroundTaskManager taskManArtist;
        IBackgroundTaskManager taskManComposer;

		/// <summary>
		/// Only forwarded to lookup task constructors; filled in by Setup.
		/// </summary>
		string lassoServer;
		string lassoSak;

        /// <summary>
        /// Invoked by AddTrackRequest and null until Setup, so submitting a song before Setup
        /// throws at that call.
        /// </summary>
        FindSongDelegate findSongMethod;
		/// <summary>
		/// Called afresh each time a track, album, artist or composer task is built, so the
		/// returned culture can change between lookups.
		/// </summary>
		DesiredLangugaeSettingDelegate DesiredLangugaeSettingMethod;

        /// <summary>
        /// Makes NotifyAllCompletedEvent fire once per batch; only Clear resets it.
        /// </summary>
        bool isCompleted;
        bool _isSuspended;

#endregion

#endregion

        #region PublicMethod

		/// <summary>
		/// 初期化を行います。
		/// </summary>
		public ForegroundFingerprintAnalyzer()
		{

			// Starts signaled, the same state that Resume restores.
			evRunning = new EventWaitHandle(true, EventResetMode.ManualReset);


			// Handlers are attached before any request can be submitted, so every state change of
			// a submitted task has a handler to reach.
			this.taskManFP = new DelegateBackgroundTaskManagerImpl(1);
			this.taskManFP.TaskStateChangeEvent += new TaskStateChangeEventHandler(taskManFP_TaskStateChangeEvent);
			

            this.taskManTrack = new DelegateBackgroundTaskManagerImpl(1);
            this.taskManTrack.TaskStateChangeEvent += new TaskStateChangeEventHandler(taskManTrack_TaskStateChangeEvent);

            this.taskManAlbum = new DelegateBackgroundTaskManagerImpl(1);
            this.taskManAlbum.TaskStateChangeEvent += new TaskStateChangeEventHandler(taskManAlbum_TaskStateChangeEvent);

            this.taskManArtist = new DelegateBackgroundTaskManagerImpl(1);
            this.taskManArtist.TaskStateChangeEvent += new TaskStateChangeEventHandler(tastManArtist_TaskStateChangeEvent);

            this.taskManComposer = new DelegateBackgroundTaskManagerImpl(1);
            this.taskManComposer.TaskStateChangeEvent += new TaskStateChangeEventHandler(tastManComposer_TaskStateChangeEvent);
            
		}


		/// <summary>
		/// Amg Lasso の情報を取得 または 設定します。
		/// </summary>
        public void Setup(string lassoServer, string lassoSak, FindSongDelegate findSong, DesiredLangugaeSettingDelegate desiredLangugae)
		{
			// Must run before Start, because AddTrackRequest invokes the find-song callback and
			// every lookup task is built with the language callback's result.
			this.lassoServer=lassoServer;
			this.lassoSak=lassoSak;
            this.findSongMethod = findSong;

            // コールバックメソッドを設定します
            DesiredLangugaeSettingMethod = desiredLangugae;
		}


		/// <summary>
		/// AMG-Lasso 指紋分析リクエストを新規追加します。
		/// </summary>
		public void AddRequest(string songID)
		{
			// Only enqueues, and nothing runs until Start or a later progress report calls
			// NextRequest; an ID queued again while its first copy is still pending makes
			// Dictionary.Add in AddTrackRequest throw.
			this.requestQueue.Enqueue(songID);
		}

        /// <summary>
        /// AMG-Lasso 指紋分析リクエストを新規追加します。
        /// </summary>
        public void AddComposerRequest(string amgComposerId)
        {
            // Duplicates are dropped later, when ExecuteComposerRequest finds the ID already
            // registered.
            this.requestQueueComposer.Enqueue(amgComposerId);
        }

        /// <summary>
        /// 処理中のスレッドがあるかを判断します。
        /// </summary>
        public bool IsActive
        {
            get
            {
                // True while any of the five managers reports an active thread; IDs still waiting
                // in a queue do not count.
                if (this.taskManFP.ActiveThreadCount > 0 ||
                    this.taskManTrack.ActiveThreadCount > 0 ||
                    this.taskManArtist.ActiveThreadCount > 0 ||
                    this.taskManAlbum.ActiveThreadCount > 0 ||
                    this.taskManComposer.ActiveThreadCount > 0)
                {
                    return true;
                }
                return false;
            }
        }


		/// <summary>
		/// 指紋分析を開始します。
		/// </summary>
		public void Start()
		{
            // Submits at most one song here; later songs are pulled by NextRequest from each
            // ProgressReports call.
            this.NextRequest();
		}

        /// <summary>
        /// 指紋分析を開始します。
        /// </summary>
        public void StartComposetRequest()
        {
            // The count is taken before NextComposerRequest drains the queue. If every queued ID
            // was already registered, no task runs and no handler would report completion, so the
            // completed event is raised here; an empty queue raises nothing.
            bool hadRequests = this.requestQueueComposer.Count > 0;
            if (!this.NextComposerRequest() && hadRequests) AllComposerCompletedEvent();
        }
        

		/// <summary>
		/// 指紋分析を停止します。
		/// </summary>
		public void Stop()
		{
			// Cancels every stage before the handle is set again and the state is cleared.
			this.taskManFP.CalcelAll();
            this.taskManTrack.CalcelAll();
            this.taskManAlbum.CalcelAll();

            this.taskManArtist.CalcelAll();
            this.taskManComposer.CalcelAll();

            // A reset handle is set again so the tasks holding it are not left with it reset.
            if (this.IsSuspended) this.Resume();

            // Drops queued songs, pending responses and artist and composer results, but leaves
            // queued composer IDs.
            Clear();
		}

        /// <summary>
        /// 指紋分析を一時停止します。
        /// </summary>
        public void Suspend()
        {
            // The flag is set before the handle is reset, and Resume sets the handle before
            // clearing the flag, so IsSuspended is already true by the time the handle is reset.
            _isSuspended = true;
            this.evRunning.Reset();
        }

        /// <summary>
        /// 指紋分析を再開します。
        /// </summary>
        public void Resume()
        {		
            this.evRunning.Set();

            _isSuspended = false;
        }

        /// <summary>
        /// 一時停止中であるかを判断します。
        /// </summary>
        public bool IsSuspended
        {
            get { return _isSuspended; }
        }

        /// <summary>
        /// 指定した曲の指紋分析結果を取得します。
        /// </summary>
        public ForegroungFingerprintResponse GetResultValue(string songID)
        {
            ForegroungFingerprintResponse response = null;

            // Reading removes the entry, so a second call for the same song returns null and later
            // SetLookupData calls for it are dropped. TrackAlbumRequestCompleted relies on this to
            // hand out the result and shrink the pending set that AllRequestCompleted checks.
            if (this.dictTrackAlbum.TryGetValue(songID, out response))
            {
                this.dictTrackAlbum.Remove(songID);
            }
            return response;
        }

        /// <summary>
        /// Amg lasso のアーティスト情報を取る為のリクエストIDリストを取得します
        /// </summary>
        public Dictionary<string, ArtistResultInfo> GetArtsitResultValue()
        {
            // Returns the manager's own dictionary rather than a copy, so entries keep changing as
            // lookups finish and Clear empties it.
            return this.artistResultManager.GetResult();
        }


        /// <summary>
        /// Amg lasso の作曲者 情報を取る為のリクエストIDリストを取得します
        /// </summary>
        public Dictionary<string, ArtistResultInfo> GetComposerResultValue()
        {
            // Same live dictionary behaviour as the artist results, fed only by composer lookups.
            return this.composerResultManager.GetResult();
        }

        #endregion

        #region EventHundler

        #region 指紋

        // 指紋分析進捗報告
        private void taskManFP_TaskStateChangeEvent(ITaskStateChangeArgs args)
        {
            // A canceled task only pulls the next queued song; nothing is recorded or reported for
            // it.
            if (args.TaskCanceled)
            {
                NextRequest();
                return;
            }

            if (!this.fpRequestIds.Contains(args.RequestID))
            {
                // 他のインスタンスのリクエストであるかもしれない
                NextRequest();
                return;
            }

            FPAnalyzeTask task = (FPAnalyzeTask)args.UserParams;
            TaskState state = args.TaskState;
            // Stays None for Active and other interim states, so ProgressReports then neither
            // finishes the song nor records a failure.
            AmgLassoResponseState resultCode = AmgLassoResponseState.None;

            if (args.TaskState == TaskState.Complete)
            {
                AMG.Lasso.Fingerprint fp = task.GetResult();
                if (null != fp)
                {
                    this.fpRequestIds.Remove(args.RequestID);

                    // Local metadata overrides the fingerprint's tags only where present. Empty
                    // names, a track number or bitrate of 0 or less, and a year without four
                    // consecutive digits all keep the fingerprint's own values. For YEAR "1998/05"
                    // the first match is "1998", which gives ReleaseDate "1998 XX XX".
                    Regex reg = new Regex(@"\d{4}");
                    if (!string.IsNullOrEmpty(task.info.ALBUM_NAME)) fp.Album = task.info.ALBUM_NAME;
                    if (!string.IsNullOrEmpty(task.info.ARTIST_NAME)) fp.Artist = task.info.ARTIST_NAME;
                    if (!string.IsNullOrEmpty(task.info.SONG_NAME)) fp.Song = task.info.SONG_NAME;
                    Match mc = reg.Match(task.info.YEAR);
                    if (mc.Success) fp.ReleaseDate = string.Format("{0} XX XX", mc.Value);
                    if (0 < task.info.ALBUM_TRACK) fp.TrackNumber = task.info.ALBUM_TRACK;

					if (!string.IsNullOrEmpty(task.info.FILE_NAME)) fp.FileName = task.info.FILE_NAME;
					if (0 < task.info.BIT_RATE) fp.Bitrate = task.info.BIT_RATE;

                    // The language callback is read now, so the track lookup uses whatever culture
                    // it returns at this moment.
                    TrackLookupTask trackLookupTask = new TrackLookupTask(
						this.evRunning, this.lassoServer, this.lassoSak, this.DesiredLangugaeSettingMethod(), task.songID, fp);

                    int reqID = this.taskManTrack.AddRequest(new TaskMethodHandler(trackLookupTask.Exec), trackLookupTask);
                    this.trackRequestIds.Add(reqID);

                    // Marks the song Completed for now; the track stage overwrites the state
                    // later.
                    this.SetLookupData(task.songID, ForegroundFingerprintAnalysisPhase.Fingerprint, fp, AmgLassoResponseState.Completed);

                    resultCode = AmgLassoResponseState.Completed;
                }
                else
                {
                    // A Complete task that returned no fingerprint counts as failed, so
                    // ProgressReports finishes the song without any lookup.
                    resultCode = AmgLassoResponseState.Failed;
                    this.SetLookupData(task.songID, ForegroundFingerprintAnalysisPhase.Fingerprint, null, AmgLassoResponseState.Failed);
                }
            }
            else if (args.TaskState == TaskState.Failed)
            {
                resultCode = AmgLassoResponseState.Failed;
                this.SetLookupData(task.songID, ForegroundFingerprintAnalysisPhase.Fingerprint, null, AmgLassoResponseState.Failed);
            }
            // Reported for every non-canceled state, including Active; when a progress handler is
            // attached, this also pulls the next song.
            ProgressReports(task.songID, ForegroundFingerprintAnalysisPhase.Fingerprint, state, resultCode);
        }

        #endregion

        #region 曲検索

        // 指紋分析進捗報告
        void taskManTrack_TaskStateChangeEvent(ITaskStateChangeArgs args)
        {
            if (args.TaskCanceled)
            {
                NextRequest();
                return;
            }

            if (!this.trackRequestIds.Contains(args.RequestID))
            {
                // 他のインスタンスのリクエストであるかもしれない
                NextRequest();
                return;
            }

            AmgLassoResponseState resultCode = AmgLassoResponseState.None;
            XmlDocument xmlDoc = null;


            TrackLookupTask task = (TrackLookupTask)args.UserParams;
             TaskState state = args.TaskState;

            if (args.TaskState == TaskState.Complete)
            {

                this.trackRequestIds.Remove(args.RequestID);
                xmlDoc = task.GetResult();

                // Each of these becomes NoData and ends the song in ProgressReports: a not-found
                // response, a confidence below the threshold, or a missing trackID. Only Completed
                // keeps the song waiting for the album stage.
                if (!AmgLassoBaseResponseXML.IsNotFound(xmlDoc))
                {
                    // A missing or unparseable node reads as 0 and never passes. For example, "9"
                    // passes, while "7" gives NoData.
                    int confidence = this.GetIntNode(xmlDoc.SelectSingleNode(@"/dmrResponse/track/confidence/text()"), 0);
                    if (confidence >= ALLOW_CONFIDENCE_VALUE)
                    {
                        XmlNode node = xmlDoc.SelectSingleNode(@"/dmrResponse/track/trackID/text()");

                        if (null != node)
                        {
                            string trackId = node.Value;
                            AlbumLookupTask albumTask = new AlbumLookupTask(this.evRunning,
                                this.lassoServer, this.lassoSak, this.DesiredLangugaeSettingMethod(), task.songID, trackId);
                            albumTask.maxResponses = MAX_RESPONSES;

                            int reqID = this.taskManAlbum.AddRequest(new TaskMethodHandler(albumTask.Exec), albumTask);
                            this.albumRequestIds.Add(reqID);

                            resultCode = AmgLassoResponseState.Completed;
                        }
                        else
                        {
                            resultCode = AmgLassoResponseState.NoData;
                        }

                        // performers->shortPerformer->ID
                        string artistId = string.Empty;
                        // The performer lookup runs whenever confidence passed, even without a
                        // trackID. AddInfo returns false for an artist already registered by an
                        // earlier song or album, so each artist is looked up once until Clear.
                        XmlNode artistNode = xmlDoc.SelectSingleNode(@"/dmrResponse/track/performers/shortPerformer/ID/text()");
                        if (null != artistNode)
                        {
                            artistId = (string)artistNode.Value;
                            if (ArtistLookupUtility.IsAvailableArtistID(artistId))
                            {
                                if (this.artistResultManager.AddInfo(artistId))
                                {
                                    ArtistLookupTask artistTask = new ArtistLookupTask(this.evRunning, this.lassoServer, this.lassoSak, this.DesiredLangugaeSettingMethod(), artistId);
                                    int reqID = this.taskManArtist.AddRequest(new TaskMethodHandler(artistTask.Exec), artistTask);
                                    this.artistRequestIds.Add(reqID);
                                }
                            }
                        }
                    }    
                    else
                    {
                        resultCode = AmgLassoResponseState.NoData;
                    }                    
                }
                else
                {
                    resultCode = AmgLassoResponseState.NoData;
                }
            }
            else if (args.TaskState == TaskState.Failed)
            {
                // Communication, server, timeout and unexpected errors give Failed, and any other
                // exception gives NoData; both end the song.
                resultCode = ConfirmLookupOccuredException(args);
            }
            // Active reports store nothing, so the response keeps the previous stage's data and
            // state.
            if (args.TaskState != TaskState.Active)
            {
                this.SetLookupData(task.songID, ForegroundFingerprintAnalysisPhase.LookupTrack, xmlDoc, resultCode);
            }
            ProgressReports(task.songID, ForegroundFingerprintAnalysisPhase.LookupTrack, state, resultCode);
        }
        #endregion

        #region アーティスト

        // 指紋分析進捗報告
        private void tastManArtist_TaskStateChangeEvent(ITaskStateChangeArgs args)
        {
            if (args.TaskCanceled)
            {
                NextRequest();
                return;
            }

            if (!this.artistRequestIds.Contains(args.RequestID))
            {
                // 他のインスタンスのリクエストであるかもしれない
                NextRequest();
                return;
            }

            AmgLassoResponseState resultCode = AmgLassoResponseState.None;
            XmlDocument xmlDoc = null;

            ArtistLookupTask task = (ArtistLookupTask)args.UserParams;
            TaskState state = args.TaskState;

            // Active reports are dropped entirely here, whereas the song stages still raise
            // progress for them.
            if (args.TaskState == TaskState.Active)
            {
                return;
            }

            if (args.TaskState == TaskState.Complete)
            {
                this.artistRequestIds.Remove(args.RequestID);
                xmlDoc = task.GetResult();

                if (!AmgLassoBaseResponseXML.IsNotFound(xmlDoc))
                {
                    resultCode = AmgLassoResponseState.Completed;                    
                }
                else
                {
                    resultCode = AmgLassoResponseState.NoData;
                }
            }
            else
            {
                // Any other non-Complete state is classified by its exception, and a state
                // carrying no exception yields NoData.
                resultCode = ConfirmLookupOccuredException(args);
            }

            ArtistResultInfo info;
            // Setting State moves the entry out of None, which is what IsCompleted waits for. The
            // document is kept only for Completed, so NoData and Failed leave XML unset.
            if (this.artistResultManager.TryGetArtistResultInfo(task.artistID, out info))
            {
                if (resultCode == AmgLassoResponseState.Completed)
                {
                    info.XML = xmlDoc;
                }
                info.State = resultCode;
                // Artist results never pass through ProgressReports, so completion is rechecked
                // here in case the last artist finishes after the last song was handed out; the
                // once-only flag prevents a second event.
                AllRequestCompleted();
            }

        }


        #endregion

        #region アルバム

        // 指紋分析進捗報告
        private void taskManAlbum_TaskStateChangeEvent(ITaskStateChangeArgs args)
        {
            if (args.TaskCanceled)
            {
                NextRequest();
                return;
            }

            if (!this.albumRequestIds.Contains(args.RequestID))
            {
                // 他のインスタンスのリクエストであるかもしれない
                NextRequest();
                return;
            }

            AmgLassoResponseState resultCode = AmgLassoResponseState.None;
            XmlDocument xmlDoc = null;

            TaskState state = args.TaskState;
            AlbumLookupTask task = (AlbumLookupTask)args.UserParams;

            if (args.TaskState == TaskState.Complete)
            {
                this.albumRequestIds.Remove(args.RequestID);
                xmlDoc = task.GetResult();

                if (!AmgLassoBaseResponseXML.IsNotFound(xmlDoc))
                {
                    resultCode = AmgLassoResponseState.Completed;

                    // アルバムに含まれるアーティストの情報も取得する
                    List<string> artistIdList = this.GetArtistIDListFromAlbumTracks(xmlDoc);
                    foreach (string artistId in artistIdList)
                    {
                        if (ArtistLookupUtility.IsAvailableArtistID(artistId) &&
                            !this.artistResultManager.ContainsArtistID(artistId) &&
                            this.artistResultManager.AddInfo(artistId))
                        {
                            ArtistLookupTask artistTask = new ArtistLookupTask(this.evRunning, this.lassoServer, this.lassoSak, this.DesiredLangugaeSettingMethod(), artistId);
                            int reqID = this.taskManArtist.AddRequest(new TaskMethodHandler(artistTask.Exec), artistTask);
                            this.artistRequestIds.Add(reqID);
                        }
                    }
                }
                else
                {
                    resultCode = AmgLassoResponseState.NoData;
                }
            }
            else if (args.TaskState == TaskState.Failed)
            {
                resultCode = ConfirmLookupOccuredException(args);
            }
            if (args.TaskState != TaskState.Active)
            {
                this.SetLookupData(task.songID, ForegroundFingerprintAnalysisPhase.LookupAlbum, xmlDoc, resultCode);
            }
            // For this phase, ProgressReports finishes the song on any non-Active report, whatever
            // the result.
            ProgressReports(task.songID, ForegroundFingerprintAnalysisPhase.LookupAlbum, state, resultCode);
        }

        #endregion

        #region 作曲者

        // 指紋分析進捗報告
        private void tastManComposer_TaskStateChangeEvent(ITaskStateChangeArgs args)
        {
            // Composer handlers pull the next composer ID instead of the next song.
            if (args.TaskCanceled)
            {
                NextComposerRequest();
                return;
            }

            if (!this.composerRequestIds.Contains(args.RequestID))
            {
                // 他のインスタンスのリクエストであるかもしれない
                NextComposerRequest();
                return;
            }

            AmgLassoResponseState resultCode = AmgLassoResponseState.None;
            XmlDocument xmlDoc = null;

            ArtistLookupTask task = (ArtistLookupTask)args.UserParams;
            TaskState state = args.TaskState;

            if (args.TaskState == TaskState.Active)
            {
                return;
            }

            if (args.TaskState == TaskState.Complete)
            {
                this.composerRequestIds.Remove(args.RequestID);
                xmlDoc = task.GetResult();

                if (!AmgLassoBaseResponseXML.IsNotFound(xmlDoc))
                {
                    resultCode = AmgLassoResponseState.Completed;
                }
                else
                {
                    resultCode = AmgLassoResponseState.NoData;
                }
            }
            else
            {
                resultCode = ConfirmLookupOccuredException(args);
            }

            ArtistResultInfo info;
            // Only a registered composer raises a progress event, and that report pulls the next
            // queued composer ID.
            if (this.composerResultManager.TryGetArtistResultInfo(task.artistID, out info))
            {
                if (resultCode == AmgLassoResponseState.Completed)
                {
                    info.XML = xmlDoc;
                }
                info.State = resultCode;
                ProgressReportsComposer(task.artistID, ForegroundFingerprintAnalysisPhase.LookupComposer, state, resultCode);
            }
            // Runs for every non-Active result, registered or not; nothing here limits the
            // completed event to a single raise.
            AllComposerCompletedEvent();
        }
        #endregion

        #endregion

        #region private Method

        /// <summary>
        /// AMG-Lasso へのリクエスト中の例外の原因を特定します。
        /// </summary>
        private AmgLassoResponseState ConfirmLookupOccuredException(ITaskStateChangeArgs args)
        {
            // Only the exception types tested here map to Failed. Anything else maps to NoData,
            // and so does no exception at all, because "is" on null is false. For example, a
            // TimeoutException gives Failed and a FormatException gives NoData.
            AmgLassoResponseState state;

            // リクエスト中の例外を分類
            if (args.OccuredException is AMG.Lasso.CommunicationException)
            {
                state = AmgLassoResponseState.Failed;
            }
            else if (args.OccuredException is AMG.Lasso.LassoServerException ||
                args.OccuredException is System.TimeoutException ||
                args.OccuredException is AMG.Lasso.UnexpectedErrorException
                )
            {
                state = AmgLassoResponseState.Failed;
            }
            else
            {
                state = AmgLassoResponseState.NoData;
            }

            return state;
        }
        
        // バックグラウンド処理を行うリクエストがあるときは実行して true を返します。
        private bool NextRequest()
        {
            // Returns true while songs remain queued, even when nothing is dequeued on this call.
            // It returns false when the queue is empty or the dequeued ID could not be submitted,
            // and it never dequeues more than one song per call.
            if (this.requestQueue.Count > 0)
            {
                if (this.taskManFP.AvailableThreadCount < 1)
                {

					string songID = this.requestQueue.Dequeue();

                    // A rejected ID was already marked Failed and reported by AddTrackRequest, so
                    // it is not put back.
                    if (!this.AddTrackRequest(songID))
                    {
						return false;
					}
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true once a lookup is submitted, and false when the queue was empty or drained
        /// with every ID already registered.
        /// </summary>
        private bool NextComposerRequest()
        {
            while (this.requestQueueComposer.Count > 0)
            {
                // Composer IDs are dequeued until one lookup is queued. Further IDs are pulled one
                // at a time as each composer result is reported.
                string amgID = this.requestQueueComposer.Dequeue();

                if (this.ExecuteComposerRequest(amgID))
                {
                    return true;
                }
            }

            return false;
        }

        // 指紋分析リクエストを追加します。
        private bool AddTrackRequest(string songID)
		{
			// Null or empty IDs are rejected before any entry exists, so no failure is reported
			// for them. The entry is added before the song is looked up so SetLookupData has
			// somewhere to store a failure, and Dictionary.Add throws if the same ID is still
			// pending.
			if (string.IsNullOrEmpty(songID)) return false;
            this.dictTrackAlbum.Add(songID, new ForegroungFingerprintResponse());

            ISongInfo info;
            ISongFile file;

            // The protected flag is read only when the callback returned true, because || skips it
            // otherwise. A missing or protected song is reported as a failed Fingerprint stage,
            // which finishes it at once.
            if (!this.findSongMethod(songID, out info, out file) || info.IS_PROTECTED)
            {
                this.SetLookupData(songID, ForegroundFingerprintAnalysisPhase.Fingerprint, null, AmgLassoResponseState.Failed);
                // This failure report ends the song and, through ProgressReports, already pulls
                // the next queued song before this method returns false.
                this.ProgressReports(songID, ForegroundFingerprintAnalysisPhase.Fingerprint, TaskState.Failed, AmgLassoResponseState.Failed);
                return false;
            }
			// The task keeps the song's info, which the fingerprint handler later copies into the
			// fingerprint.
			FPAnalyzeTask task = new FPAnalyzeTask(this.evRunning, info, file);
			int reqID = this.taskManFP.AddRequest(new TaskMethodHandler(task.Exec), task);
			this.fpRequestIds.Add(reqID);

            return true;
		}

        // 指紋分析リクエストを追加します。
        private bool ExecuteComposerRequest(string composerId)
        {
            // A composer ID already registered is not looked up again, and the call then returns
            // false because nothing was queued.
            if (composerResultManager.AddInfo(composerId))
            {
                ArtistLookupTask artistTask = new ArtistLookupTask(this.evRunning, this.lassoServer, this.lassoSak, this.DesiredLangugaeSettingMethod(), composerId);
                int reqID = this.taskManComposer.AddRequest(new TaskMethodHandler(artistTask.Exec), artistTask);
                this.composerRequestIds.Add(reqID);
                return true;
            }
            return false;
        }

        // 指紋分析進捗報告
        private void ProgressReports(string songId, ForegroundFingerprintAnalysisPhase phase, TaskState state, AmgLassoResponseState result)
        {
            // Finishing songs and pulling the next one both happen only when a progress handler is
            // attached; without one, songs stay pending and stage results do not advance the
            // queue.
            if (this.NotifyProgressEvent != null)
            {
                this.NotifyProgressEvent(songId, phase, state);

                #region 全て指紋分析終了

                // A song ends on Failed or NoData at any stage, or on any non-Active album report.
                // For example, a track lookup with confidence 6 gives NoData, so the song ends at
                // LookupTrack with no album stage.
                if (result == AmgLassoResponseState.Failed ||
					result == AmgLassoResponseState.NoData ||
                    (phase == ForegroundFingerprintAnalysisPhase.LookupAlbum && state != TaskState.Active))
                {
                    TrackAlbumRequestCompleted(songId, phase);
                }

                #endregion

                // Called after every report, so each stage result gives the queue a chance to
                // submit the next song.
                this.NextRequest();
            }
        }

        // 指紋分析進捗報告
        private void ProgressReportsComposer(string composerId, ForegroundFingerprintAnalysisPhase phase, TaskState state, AmgLassoResponseState result)
        {
            if (this.NotifyComposerProgressEvent != null)
            {
                this.NotifyComposerProgressEvent(composerId, ForegroundFingerprintAnalysisPhase.LookupComposer, state);

                #region 全て指紋分析終了

                // Pulls at most one further composer ID per report, so composer lookups are
                // chained from each reported result.
                this.NextComposerRequest();

              
                #endregion
            }


        }

        // 曲とアルバムの AMG-Lasso Http リクエストが全て完了した時の処理
        private void TrackAlbumRequestCompleted(string songID, ForegroundFingerprintAnalysisPhase phase)
        {
            // Without a completion handler the response is never taken, so the song stays in
            // dictTrackAlbum and AllRequestCompleted never sees an empty set.
            if (this.NotifyTrackCompletedEvent != null)
            {
                this.NotifyTrackCompletedEvent(songID, phase, GetResultValue(songID));
                AllRequestCompleted();
            }
        }

        // 全て指紋分析 完了時の処理
        private void AllRequestCompleted()
        {
            // Fires when no song is queued or pending, every registered artist has a result, and
            // the event has not fired since the last Clear; an empty artist record counts as
            // complete.
            if (this.requestQueue.Count < 1 &&
                this.dictTrackAlbum.Count < 1 &&
                this.artistResultManager.IsCompleted &&
                !isCompleted)
            {
                this.isCompleted = true;
                if (this.NotifyAllCompletedEvent != null)
                {
                    this.NotifyAllCompletedEvent();
                }
            }
        }

        // 作曲者情報が全て完了した時の処理
        private void AllComposerCompletedEvent()
        {
            // Unlike AllRequestCompleted there is no once-only flag, so every call that finds the
            // composer queue empty and all composers resolved raises the event again.
            if (this.requestQueueComposer.Count < 1 &&
                this.composerResultManager.IsCompleted)
            {
                if (this.NotifyComposerCompletedEvent != null)
                {
                    // The event is raised only when the delegate's Target implements
                    // ISynchronizeInvoke, and then through BeginInvoke, so handlers run
                    // asynchronously on that object's thread. For a multicast delegate, Target is
                    // the last handler's object, and a static handler has a null Target.
                    if (NotifyComposerCompletedEvent.Target is ISynchronizeInvoke)
                    {
                        ((ISynchronizeInvoke)(NotifyComposerCompletedEvent.Target)).BeginInvoke(NotifyComposerCompletedEvent, null);
                    }
                }
            }
        }

        // 解析結果を格納
        private void SetLookupData(string songId, ForegroundFingerprintAnalysisPhase phase, object value, AmgLassoResponseState state)
        {
            try
            {
                // The indexer throws for a song already handed out or cleared, and the empty catch
                // drops that write; a value of the wrong type is dropped the same way. When the
                // key exists, State is always overwritten, and phases outside the switch change
                // only State.
                ForegroungFingerprintResponse response = this.dictTrackAlbum[songId];
                response.State = state;
                switch (phase)
                {
                    case ForegroundFingerprintAnalysisPhase.Fingerprint:
                        response.Fingerprint = (AMG.Lasso.Fingerprint)value;
                        break;

                    case ForegroundFingerprintAnalysisPhase.LookupTrack:
                        response.Track = (XmlDocument)value;
                        break;

                    case ForegroundFingerprintAnalysisPhase.LookupAlbum:
                        response.Album = (XmlDocument)value;
                        break;
                }
            }
            catch (System.Exception)
            {
            }
        }

        // XmlNode の Value と intDefaultValue を渡して成功するのであれば Value intDefaultValue を返します
        private int GetIntNode(XmlNode node, int defaultValue)
        {
            // Returns the default for a null node, a null value, or text that int.Parse rejects;
            // for example, "10" gives 10, and "ten" gives 0 with a default of 0.
            int intRet = defaultValue;
            if (null != node)
            {
                string strVal = node.Value;
                if (null != strVal)
                {
                    try
                    {
                        intRet = int.Parse(strVal);
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
            return intRet;
        }

        #endregion

        #region Clear

        /// <summary>
        /// Forgets all request IDs, so events from tasks still running are afterwards treated as
        /// foreign and only pull the next request. Resetting isCompleted lets
        /// NotifyAllCompletedEvent fire again for a new batch.
        /// </summary>
        public void Clear()
        {
            this.fpRequestIds.Clear();
            this.trackRequestIds.Clear();
            this.albumRequestIds.Clear();
            this.artistRequestIds.Clear();
            this.composerRequestIds.Clear();
            this.requestQueue.Clear();
            this.dictTrackAlbum.Clear();
            this.artistResultManager.Clear();
            this.composerResultManager.Clear();
            this.isCompleted = false;
        }

        /// <summary>
        /// Leaves requestQueueComposer and all song state untouched, and composer lookups still in
        /// flight are afterwards treated as foreign.
        /// </summary>
        public void ClearComposerRequest()
        {
            this.composerRequestIds.Clear();
            this.composerResultManager.Clear();        
        }

        #endregion

        /// <summary>
        /// Album/Tracks に含まれている Album/Tracks 自体の情報を削除するのが面倒なので
        /// 名前空間指定なしで artistID を取得して List にして返す。XML は非常に長いので
        /// HashSet で重複を削除してゴミ取りするのがクールらしいがバージョンが古いので却下
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        private List<string> GetArtistIDListFromAlbumTracks(XmlDocument xml)
        {
            // Returns an empty list for a null document or when nothing matches; IDs keep document
            // order, and a linear Contains check skips repeats.
            List<string> artistIdList = new List<string>();
            if (null != xml)
            {
                XmlNodeList artistIdNodeList = xml.SelectNodes(@"/dmrResponse/albumsFromTracks/album/artistID/text()");
                if ((null != artistIdNodeList) && (0 < artistIdNodeList.Count))
                {
                    foreach (XmlNode nd in artistIdNodeList)
                    {
                        if (!artistIdList.Contains(nd.Value))
                        {
                            artistIdList.Add(nd.Value);
                        }                        
                    }
                }
            }
            return artistIdList;
        }

        #region ArtsitResult

        /// <summary>
        /// Holds one entry per artist ID, so each ID is looked up once until Clear; the handlers
        /// write each entry's State and XML, and IsCompleted reads State.
        /// </summary>
        public class ArtistResultManager
        {
            /// <summary>
            /// 結果を管理するディクショナリー
            /// Listで管理しないのはリクエストIDを保持せず、曲・アルバム検索完了時に制御するため
            /// </summary>
            private Dictionary<string, ArtistResultInfo> _dictResult = new Dictionary<string, ArtistResultInfo>();

            public ArtistResultManager()
            {

            }
            
            /// <summary>
            /// アーティストIDを追加する
            /// </summary>
            /// <param name="amgArtistId"></param>
            /// <returns>同一IDが登録されている場合はfalse(処理中)</returns>
            public bool AddInfo(string amgArtistId)
            {
                if (!_dictResult.ContainsKey(amgArtistId))
                {
                    ArtistResultInfo info = new ArtistResultInfo(amgArtistId);
                    _dictResult.Add(amgArtistId, info);
                    return true;
                }
                return false;
            }

            /// <summary>
            /// 指定したIDが登録されているか
            /// </summary>
            /// <param name="amgArtistId"></param>
            /// <returns></returns>
            public bool ContainsArtistID(string amgArtistId)
            {
                return this._dictResult.ContainsKey(amgArtistId);
            }


            public bool TryGetArtistResultInfo(string amgArtistId, out ArtistResultInfo info)
            {
                info = null;
                return this._dictResult.TryGetValue(amgArtistId, out info);

            }
            
            /// <summary>
            /// Any entry still in None makes this false, and an empty dictionary gives true, which
            /// is why a batch with no artists can complete.
            /// </summary>
            public bool IsCompleted
            {
                get
                {
                    foreach (ArtistResultInfo info in this._dictResult.Values)
                    {
                        if (info.State == AmgLassoResponseState.None)
                        {
                            return false;
                        }
                    }

                    return true ;
                }
            }

            public void Clear()
            {
                _dictResult.Clear();
            }

            public Dictionary<string, ArtistResultInfo> GetResult()
            {
                return _dictResult;
            }
        }

        /// <summary>
        /// アーティストIDと処理結果を持つクラス
        /// </summary>
        public class ArtistResultInfo
        {
            private string _amgArtsitId;
            private AmgLassoResponseState _state;
            private XmlDocument _xml;

            public ArtistResultInfo(string artsitId)
            {
                this._amgArtsitId = artsitId;
                
            }

            /// <summary>
            /// Written by the artist or composer handler when that lookup ends.
            /// </summary>
            public AmgLassoResponseState State
            {
                get { return this._state; }
                set { this._state = value; }
            }

            /// <summary>
            /// Set only for lookups that ended Completed.
            /// </summary>
            public XmlDocument XML
            {
                get { return this._xml; }
                set { this._xml = value; }
            }
        }

        #endregion
    }

}
