/*
 * Defines one-shot task objects that each do one step of song identification: computing an audio
 * fingerprint from a song file, or asking the LasS server through the AMG.Lasso Engine for track,
 * artist or album XML by fingerprint, ID, several track IDs or CD-TOC. Each task is built with its
 * inputs, then a caller runs Exec(int, object), which blocks on the caller's EventWaitHandle
 * (every task but TaskTocGet), does the work and stores the outcome for GetResult. Every server
 * query configures a fresh Engine with the URI, key, a timeout, a device ID from NetworkAdapter
 * and a user ID from CurrentUserInformation, then loads the reply into an XmlDocument.
 * ArtistLookupUtility separately tells whether an artist ID is one of a fixed set of excluded IDs.
 */
using System;
using System.Text;
using System.Xml;
using System.Threading;
using System.Globalization;
using AMG.Lasso;
using SounDecoder;
using Zalnodor.Music.Types;

namespace Zalnodor.Lasso
{
	using Utility;
	//--------------------------------------------------
	/// <summary>
	/// 楽曲情報解析のためのタスクを定義する
	/// </summary>
	internal class FPAnalyzeTask
	{
		/// <summary>
		/// タスク実行結果
		/// </summary>
		private Fingerprint result;
		/// <summary>タスク開始の同期用イベントハンドル</summary>
		private EventWaitHandle evRunning;
		/// <summary>音楽ファイル情報を示すオブジェクト</summary>
		public readonly ISongInfo info;
		/// <summary>
		/// Source of the PCM data read in Exec; its getFineDuration, not the info record, supplies
		/// the length passed to fingerprinting.
		/// </summary>
		public readonly ISongFile file;
		/// <summary>楽曲ID</summary>
		public readonly string songID;
		/// <summary>タスクに関連するリクエストID</summary>
		public object requestControlObject;
		/// <summary>
		/// タスクのコンストラクタ
		/// </summary>
		/// <param name="evRunning">タスク開始の同期用イベントハンドル</param>
		/// <param name="info">音楽ファイル情報を示すオブジェクト</param>
		/// <param name="file">音楽ファイル</param>
		public FPAnalyzeTask(EventWaitHandle evRunning, ISongInfo info, ISongFile file)
		{
			this.evRunning = evRunning;
			// songID is copied from info here, so a null info throws NullReferenceException at
			// construction rather than in Exec.
			this.songID = info.SONG_ID;
			this.info = info;
			this.file = file;
		}
		/// <summary>
		/// タスクを実行する
		/// </summary>
		/// <param name="reqID">タスクが関連づけられているリクエストID</param>
		/// <param name="o">タスクが関連づけられているオブジェクト</param>
		public void Exec(int reqID, object o)
		{
			// Blocks until the caller signals evRunning, so the caller controls when file reading
			// starts.
			evRunning.WaitOne();
			///// Fingerprintの処理
			int rate = info.SAMPLE_RATE;
			int bit = info.SAMPLE_BIT;
			int ch = info.SAMPLE_CH;
			System.IO.BinaryReader pcmReader = null;
			bool convert = false;
			// The fingerprint input is normalized to 44100 Hz, 16-bit, mono or stereo, and any
			// mismatch switches to the converting reader. Example: a 48000 Hz, 24-bit, 6-channel
			// file asks getPCMReaderEx for 44100, 16, 2, while a 44100 Hz 16-bit mono file uses
			// the plain reader and stays mono.
			if (rate != 44100)
			{
				rate = 44100;
				convert = true;
			}
			if (ch != 1 && ch != 2)
			{
				ch = 2;
				convert = true;
			}
			if (bit != 16)
			{
				bit = 16;
				convert = true;
			}
			
			if (convert)
			{
				pcmReader = file.getPCMReaderEx(rate, bit, ch);
			}
			else
			{
				pcmReader = file.getPCMReader();
			}
			// Either reader returning null is reported as an unsupported format for the file's
			// path.
			if (pcmReader == null)
			{	//Error Exception
				throw new MusicFileException(file.filePath, MusicFileException.ErrorType.UnsupportedFormat);
			}
			
			// With the values forced above, bytePerSample is 2 and bytePerSec is 44100 × 2 × 2 =
			// 176400 for stereo or 88200 for mono.
			int bytePerSample = bit/8;
			int bytePerSec = rate * bytePerSample * ch;
			double duration = file.getFineDuration();		//PCMファイルの実測値を再生時間とする。
			//---------------------------------------------------------------
			Fingerprint fp = null;
			byte[] buf = new byte[bytePerSec];				// 1秒分のバッファ
			// Fingerprint.Generate pulls audio through this callback: each call first skips
			// skipTime milliseconds forward from the current position if positive, then reads up
			// to one second into the shared buffer and returns that same array, so each call
			// overwrites the previous contents.
			Fingerprint.GetSamplesDelegate cbFunc = delegate(int skipTime) {
										if (0 < skipTime)		//移動時間指定があれば移動してバッファを読み込む
										{
											// The long cast keeps skipTime × bytePerSec from
											// overflowing int, which at 176400 bytes/s would
											// happen past about 12174 ms; e.g. skipTime 500 gives
											// 500 × 176400 / 1000 = 88200 bytes skipped.
											long skipPos = (long)skipTime * bytePerSec / 1000;
											pcmReader.BaseStream.Seek(skipPos, System.IO.SeekOrigin.Current);
										}
										pcmReader.BaseStream.Read(buf, 0, buf.Length);
										return buf;
								};

			// The using disposes the base stream when Generate returns or throws, so the callback
			// can only be used while Generate is running.
			using (System.IO.Stream stream = pcmReader.BaseStream)
			{
				// Seconds are truncated to whole milliseconds, e.g. 215.4567 s becomes 215456 ms.
				int durationMilli = (int)(duration * 1000);
				fp = Fingerprint.Generate(durationMilli, bytePerSample, rate, ch, cbFunc);
			}
			// result is set only after Generate returns; if anything above throws, it stays null
			// and GetResult returns null.
			result = fp;
		}
		/// <summary>
		/// タスクの実行結果を取得する
		/// </summary>
		/// <returns></returns>
		public Fingerprint GetResult()
		{
			return result;
		}
	}
	//-------------------------------------------------------
	/// <summary>
	/// Track LookUpのための解析タスクを定義する
	/// </summary>
	internal class TrackLookupTask
	{
		/// <summary>
		/// 解析結果
		/// </summary>
		private XmlDocument result;
		/// <summary>タスク開始の同期用イベントハンドル</summary>
		private readonly EventWaitHandle evRunning;
		/// <summary>LasSサーバーのURI</summary>
		private readonly string url;
		/// <summary>LasSアクセス用の鍵</summary>
		private readonly string sak;
		/// <summary>LasSに要求するためのデータ</summary>
		private readonly TrackRequest req;
		/// <summary>楽曲ID</summary>
		public readonly string songID;
		/// <summary>呼び出し元から(多分かなり便利に)使用できるように入れた</summary>
		public object Tag;
		/// <summary>タスクに関連するリクエストID</summary>
		public object requestControlObject;
		/// <summary>
		/// タスクのコンストラクタ
		/// </summary>
		/// <param name="evRunning">タスク開始の同期用イベントハンドル</param>
		/// <param name="url">LasSサーバーのURI</param>
		/// <param name="sak">LasSアクセス用の鍵</param>
		/// <param name="songID">楽曲ID</param>
		/// <param name="fp">楽曲の指紋</param>
		public TrackLookupTask(EventWaitHandle evRunning, string url, string sak, CultureInfo culture, string songID, Fingerprint fp)
		{	//fingerprintによるLook Up
			this.evRunning = evRunning;
			this.url = url;
			this.sak = sak;
			this.songID = songID;
			// This constructor keeps songID and builds the request from the fingerprint; the
			// track-ID constructor below leaves songID null.
			req = new TrackRequest(fp);
			req.Language = culture;
		}
		/// <summary>
		/// Builds the request from a single track ID instead of a fingerprint.
		/// </summary>
		public TrackLookupTask(EventWaitHandle evRunning, string url, string sak, CultureInfo culture, string trackID)
		{	//Text Searchによる検索
			this.evRunning = evRunning;
			this.url = url;
			this.sak = sak;
			this.songID = null;
			req = new TrackRequest(new Track(trackID));
			req.Language = culture;
		}
		/// <summary>
		/// タスクを実行する
		/// </summary>
		/// <param name="reqID">タスクが関連づけられているリクエストID</param>
		/// <param name="o">タスクが関連づけられているオブジェクト</param>
		public void Exec(int reqID, object o)
		{
			// Same start gate as FPAnalyzeTask: no network work happens until evRunning is
			// signalled.
			evRunning.WaitOne();
			///// AMG.Lasso.Engineの取得
			Engine engine = new Engine();
			// new Uri throws UriFormatException for a malformed url, only once the wait has
			// returned.
			engine.ServerUri = new Uri(this.url);
			engine.ServiceAccessKey = this.sak;
			// Timeout is in milliseconds: 60 × 1000 = 60 seconds.
			engine.Timeout			= 60 * 1000;
			// GetMacAddress throws CommunicationException when no suitable adapter is found, so
			// the lookup fails before any request is sent.
			engine.DeviceId = NetworkAdapter.GetMacAddress();
			// UserId comes from a hash cached for the process and computed once under a lock.
			engine.UserId = CurrentUserInformation.GetUserInfoHash();
			///// Trackの戻り値のPath文字列の取得
			XmlResponse res = engine.LookupXml(req, 1);
			// XmlDocument に変換して結果とする
			XmlDocument doc = new XmlDocument();
			// LoadXml throws XmlException on malformed XML, which leaves result null.
			doc.LoadXml(res.Xml);
			// Until this assignment runs, GetResult returns null.
			this.result = doc;
		}
		/// <summary>
		/// タスクの実行結果を取得する
		/// </summary>
		/// <returns></returns>
		public XmlDocument GetResult()
		{
			return this.result;
		}
	}
	//--------------------------------------------------
	/// <summary>
	/// Artist LookUpのための解析タスクを定義する
	/// </summary>
	internal class ArtistLookupTask
	{
		/// <summary>
		/// 解析結果
		/// </summary>
		private XmlDocument result;
		/// <summary>タスク開始の同期用イベントハンドル</summary>
		private EventWaitHandle evRunning;
		/// <summary>LasSサーバーのURI</summary>
		private string url;
		/// <summary>LasSアクセス用の鍵</summary>
		private string sak;
		/// <summary>LasSから取得する言語</summary>
		private CultureInfo culture;
		/// <summary>アーティストID</summary>
		public readonly string artistID;
		/// <summary>呼び出し元から(多分かなり便利に)使用できるように入れた</summary>
		public object Tag;
		/// <summary>タスクに関連するリクエストID</summary>
		public object requestControlObject;
		/// <summary>
		/// タスクのコンストラクタ
		/// </summary>
		/// <param name="evRunning">タスク開始の同期用イベントハンドル</param>
		/// <param name="url">LasSサーバーのURI</param>
		/// <param name="sak">LasSアクセス用の鍵</param>
		/// <param name="artistID">アーティストID</param>
		public ArtistLookupTask(EventWaitHandle evRunning, string url, string sak, CultureInfo culture, string artistID)
		{
			this.evRunning = evRunning;
			this.url = url;
			this.sak = sak;
			this.culture = culture;
			this.artistID = artistID;
		}
		/// <summary>
		/// タスクを実行する
		/// </summary>
		/// <param name="reqID">タスクが関連づけられているリクエストID</param>
		/// <param name="o">タスクが関連づけられているオブジェクト</param>
		public void Exec(int reqID, object o)
		{
			evRunning.WaitOne();
			///// AMG.Lasso.Engineの取得
			Engine engine = new Engine();
			engine.ServerUri = new Uri(this.url);
			engine.ServiceAccessKey = this.sak;
			engine.Timeout = 60 * 1000;
			engine.DeviceId = NetworkAdapter.GetMacAddress();
			engine.UserId = CurrentUserInformation.GetUserInfoHash();
			///// ArtistNameの取得
			PerformerRequest req
				= new PerformerRequest(PerformerType.Artist, new Performer(this.artistID));	//シンガーの情報を要求
			req.Language = this.culture;
			req.Mask = PerformerMasks.FullPerformer;
			///// ArtistNameの戻り値のPath文字列の取得
			XmlResponse res = engine.LookupXml(req, 1);
			// XmlDocument に変換して結果とする
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(res.Xml);
			this.result = doc;
		}
		/// <summary>
		/// タスクの実行結果を取得する
		/// </summary>
		/// <returns></returns>
		public XmlDocument GetResult()
		{
			return this.result;
		}
	}
	//---------------------------------------------------------------------
	/// <summary>
	/// Artist LookUpのための解析タスクを定義する
	/// </summary>
	internal class ArtistLookupTaskEx : ArtistLookupTask
	{
		/// <summary>楽曲ID</summary>
		public readonly string songID;
		/// <summary>
		/// タスクのコンストラクタ
		/// </summary>
		/// <param name="evRunning">タスク開始の同期用イベントハンドル</param>
		/// <param name="url">LasSサーバーのURI</param>
		/// <param name="sak">LasSアクセス用の鍵</param>
		/// <param name="artistID">アーティストID</param>
		public ArtistLookupTaskEx(EventWaitHandle evRunning, string url, string sak,
			CultureInfo culture, string artistID, string songID)
			: base (evRunning, url, sak, culture, artistID)
		{
			// Only adds songID on top of the base artist lookup; Exec and GetResult are inherited
			// unchanged.
			this.songID = songID;
		}
	}
	//-------------------------------------------------------
	/// <summary>
	/// 楽曲のアルバム情報を解析するタスクを定義する
	/// </summary>
	internal class AlbumLookupTask
	{
		/// <summary>
		/// タスク実行結果
		/// </summary>
		private XmlDocument result;
		/// <summary>タスク開始の同期用イベントハンドル</summary>
		private EventWaitHandle evRunning;
		/// <summary>LasSサーバーのURI</summary>
		private string url;
		/// <summary>LasSアクセス用の鍵</summary>
		private string sak;
		/// <summary>LasSから取得する言語</summary>
		private CultureInfo culture;
		/// <summary>楽曲ID</summary>
		public readonly string songID;
		/// <summary>検索用Trackで取得したTrack_Idを登録</summary>
		public readonly string trackID;
		/// <summary>検索用Albumで取得したAlbum_Idを登録</summary>
		public readonly string albumID;
		/// <summary>Albumの内部解析モード（初期値：AlbumTrack検索用実行メソッド）</summary>
		public readonly TaskMethodHandler Exec;
		/// <summary>呼び出し元から(多分かなり便利に)使用できるように入れた</summary>
		public object Tag;
		/// <summary>タスクに関連するリクエストID</summary>
		public object requestControlObject;
		/// <summary>一度のLasS Lookでの最大取得件数（初期値 1件）</summary>
		public int maxResponses = 1;
		/// <summary>タスク開始時のタイムアウト時間 [ms]（初期値 60 sec）</summary>
		public int timeout = 60 * 1000;
		/// <summary>
		/// タスクのコンストラクタ
		/// Track情報よりAlbum情報を取得する
		/// </summary>
		/// <param name="evRunning">タスク開始の同期用イベントハンドル</param>
		/// <param name="url">LasSサーバーのURI</param>
		/// <param name="sak">LasSアクセス用の鍵</param>
		/// <param name="songID">楽曲ID</param>
		/// <param name="trackID">検索用Trackで取得したTrack_Id</param>
		public AlbumLookupTask(EventWaitHandle evRunning, string url, string sak,
				CultureInfo culture, string songID, string trackID)
		{
			this.evRunning = evRunning;
			this.url = url;
			this.sak = sak;
			this.culture = culture;
			this.songID = songID;
			this.trackID = trackID;
			
			// Exec is a readonly delegate chosen by the constructor: this one binds the
			// track-based lookup, the albumID constructor binds ExecAlbumLookup, and callers
			// invoke task.Exec(reqID, o) the same way in both cases.
			Exec = ExecAlbumTrackLookup;				//AlbumTrack検索用実行メソッドセット
			albumID = null;					//廃止だけど、一応。
		}
		/// <summary>
		/// タスクを実行する
		/// </summary>
		/// <param name="reqID">タスクが関連づけられているリクエストID</param>
		/// <param name="o">タスクが関連づけられているオブジェクト</param>
		private void ExecAlbumTrackLookup(int reqID, object o)
		{
			this.evRunning.WaitOne();
			///// AMG.Lasso.Engineの取得
			Engine engine = new Engine();
			engine.ServerUri		= new Uri(this.url);
			engine.ServiceAccessKey	= this.sak;
			// timeout and maxResponses are public fields read only here, so changes must be made
			// before Exec runs; the album-ID path below ignores both and uses 60 seconds and one
			// response.
			engine.Timeout			= this.timeout;
			engine.DeviceId			= NetworkAdapter.GetMacAddress();
			engine.UserId			= CurrentUserInformation.GetUserInfoHash();
			///// AlbumIDの取得
			Track[] tracks = new Track[] { new Track(this.trackID) };				//Track検索用
			AlbumTracksRequest	req = new AlbumTracksRequest(tracks);
			req.Language	=	this.culture;
			req.Mask = AlbumMasks.FullAlbum;
			XmlResponse	res = engine.LookupXml(req, this.maxResponses);
			
			// XmlDocument に変換して結果とする
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(res.Xml);
			this.result = doc;
		}
		/// <summary>
		/// タスクのコンストラクタ
		/// AlbumID検索用
		/// </summary>
		/// <param name="evRunning">タスク開始の同期用イベントハンドル</param>
		/// <param name="url">LasSサーバーのURI</param>
		/// <param name="sak">LasSアクセス用の鍵</param>
		/// <param name="albumID">検索用Albumで取得したAlbum_Id</param>
		public AlbumLookupTask(EventWaitHandle evRunning, string url, string sak,
				CultureInfo culture, string albumID)
		{
			this.evRunning = evRunning;
			this.url = url;
			this.sak = sak;
			this.culture = culture;
			// songID and trackID stay null for tasks made this way.
			this.songID = null;
			this.trackID = null;
			
			Exec = ExecAlbumLookup;					//AlbumID検索用実行メソッドセット
			this.albumID = albumID;
		}
		/// <summary>
		/// タスクを実行する
		/// </summary>
		/// <param name="reqID">タスクが関連づけられているリクエストID</param>
		/// <param name="o">タスクが関連づけられているオブジェクト</param>
		private void ExecAlbumLookup(int reqID, object o)
		{
			this.evRunning.WaitOne();
			///// AMG.Lasso.Engineの取得
			Engine engine = new Engine();
			engine.ServerUri		= new Uri(this.url);
			engine.ServiceAccessKey	= this.sak;
			engine.Timeout = 60 * 1000;
			engine.DeviceId			= NetworkAdapter.GetMacAddress();
			engine.UserId			= CurrentUserInformation.GetUserInfoHash();
			///// AlbumIDの取得
			AlbumRequest	req = new AlbumRequest(new Album(this.albumID));
			req.Language	= this.culture;
			req.Mask = AlbumMasks.FullAlbum;
			///// Albumの戻り値のXM文字列をの取得
			XmlResponse		res = engine.LookupXml(req, 1);
			// XmlDocument に変換して結果とする
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(res.Xml);
			this.result = doc;
		}
		/// <summary>
		/// タスクの実行結果を取得する
		/// </summary>
		/// <returns></returns>
		public XmlDocument GetResult()
		{
			return this.result;
		}
	}
	//-------------------------------------------------------
	/// <summary>
	/// 楽曲のアルバム情報（候補付き）を解析するタスクを定義する
	/// </summary>
	/// <param name="evRunning">タスク開始の同期用イベントハンドル</param>
	/// <param name="url">LasSサーバーのURI</param>
	/// <param name="sak">LasSアクセス用の鍵</param>
	/// <param name="culture">LasSから取得する言語</param>
	/// <param name="trackIDs">検索用Trackで取得したTrack_Id</param>
	internal class AlbumLookupTaskByMultiTracks
	{
		/// <summary>
		/// タスク実行結果
		/// </summary>
		private XmlDocument result;
		/// <summary>タスク開始の同期用イベントハンドル</summary>
		private EventWaitHandle evRunning;
		/// <summary>LasSサーバーのURI</summary>
		private string url;
		/// <summary>LasSアクセス用の鍵</summary>
		private string sak;
		/// <summary>LasSから取得する言語</summary>
		private CultureInfo culture;
		/// <summary>検索用Trackで取得したTrack_Idを登録</summary>
		public readonly string[] trackIDs;
		/// <summary>検索用Albumで取得したAlbum_Idを登録</summary>
		public readonly string albumID;
		/// <summary>Albumの内部解析モード（初期値：AlbumTrack検索用実行メソッド）</summary>
		public readonly TaskMethodHandler Exec;
		/// <summary>呼び出し元から(多分かなり便利に)使用できるように入れた</summary>
		public object Tag;
		/// <summary>タスクに関連するリクエストID</summary>
		public object requestControlObject;
		/// <summary>一度のLasS Lookでの最大取得件数（初期値 1件）</summary>
		public int maxResponses = 1;
		/// <summary>タスク開始時のタイムアウト時間 [ms]（初期値 60 sec）</summary>
		public int timeout = 60 * 1000;
		/// <summary>
		/// タスクのコンストラクタ
		/// Track情報よりAlbum情報を取得する
		/// </summary>
		/// <param name="evRunning">タスク開始の同期用イベントハンドル</param>
		/// <param name="url">LasSサーバーのURI</param>
		/// <param name="sak">LasSアクセス用の鍵</param>
		/// <param name="trackIDs">検索用Trackで取得したTrack_Id</param>
		public AlbumLookupTaskByMultiTracks(EventWaitHandle evRunning, string url, string sak,
				CultureInfo culture, string[] trackIDs)
		{
			this.evRunning = evRunning;
			this.url = url;
			this.sak = sak;
			this.culture = culture;
			
			// The array is stored by reference, so changing its elements before Exec changes the
			// request.
			this.trackIDs = trackIDs;
			
			Exec = ExecAlbumTrackLookup;									//AlbumTrack検索用実行メソッドセット
			albumID = null;					//廃止だけど、一応。
		}
		/// <summary>
		/// タスクを実行する
		/// </summary>
		/// <param name="reqID">タスクが関連づけられているリクエストID</param>
		/// <param name="o">タスクが関連づけられているオブジェクト</param>
		private void ExecAlbumTrackLookup(int reqID, object o)
		{
			this.evRunning.WaitOne();
			///// AMG.Lasso.Engineの取得
			Engine engine = new Engine();
			engine.ServerUri		= new Uri(this.url);
			engine.ServiceAccessKey	= this.sak;
			engine.Timeout			= this.timeout;
			engine.DeviceId			= NetworkAdapter.GetMacAddress();
			engine.UserId			= CurrentUserInformation.GetUserInfoHash();
			///// AlbumIDの取得
			Track[] tracks = new Track[trackIDs.Length];
			for (int i = 0; i < trackIDs.Length; i++)
			{
				tracks[i] = new Track(trackIDs[i]);
			}
			AlbumTracksRequest	req = new AlbumTracksRequest(tracks);
			req.Language	= this.culture;
			req.Mask = AlbumMasks.FullAlbum;
			XmlResponse	res = engine.LookupXml(req, this.maxResponses);
			
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(res.Xml);
			this.result = doc;
		}
		/// <summary>
		/// タスクの実行結果を取得する
		/// </summary>
		/// <returns></returns>
		public XmlDocument GetResult()
		{
			return this.result;
		}
	}
	//-------------------------------------------------------
	/// <summary>
	/// CD-TOC情報からアルバム情報を取得するタスクを定義する
	/// </summary>
	/// <param name="url">LasSサーバーのURI</param>
	/// <param name="sak">LasSアクセス用の鍵</param>
	/// <param name="culture">LasSから取得する言語</param>
	/// <param name="tocID">CD-TOC情報（[2]~[4]の部分）</param>
	internal class TaskTocGet
	{
		/// <summary>1度の通信で検索するアルバム件数</summary>
		private const int MAX_TOCS = 30;
		/// <summary>LasSサーバー接続タイムアウト時間をミリ秒で指定（仮実装値60sec） </summary>
		private const int TIMEOUT = 60 * 1000;
		
		/// <summary>
		/// タスク実行結果
		/// </summary>
		private XmlDocument result;
		/// <summary>LasSサーバーのURI</summary>
		private string url;
		/// <summary>LasSアクセス用の鍵</summary>
		private string sak;
		/// <summary>LasSから取得する言語</summary>
		private CultureInfo culture;

		/// <summary>CD-TOC情報（[2]~[4]の部分）</summary>
		public readonly string tocID;
		
		/// <summary>タスクに関連するリクエストID</summary>
		public object requestControlObject;

		/// <summary>
		/// タスクのコンストラクタ
		/// タスク開始の同期用イベントハンドルを含まないので注意してください！
		/// </summary>
		/// <param name="url">LasSサーバーのURI</param>
		/// <param name="sak">LasSアクセス用の鍵</param>
		/// <param name="culture">LasSから取得する言語</param>
		/// <param name="tocID">CD-TOC情報（[2]~[4]の部分）</param>
		public TaskTocGet(string url, string sak, CultureInfo culture, string tocID)
		{
			this.url = url;
			this.sak = sak;
			this.culture = culture;
			
			this.tocID = tocID;
		}
		/// <summary>
		/// タスクを実行する
		/// </summary>
		/// <param name="reqID">タスクが関連づけられているリクエストID</param>
		/// <param name="o">タスクが関連づけられているオブジェクト</param>
		public void Exec(int reqID, object o)
		{
			///// AMG.Lasso.Engineの取得
			Engine engine = new Engine();
			// There is no WaitOne here: Exec starts the lookup as soon as it is called.
			engine.ServerUri		= new Uri(this.url);
			engine.ServiceAccessKey	= this.sak;
			engine.Timeout	= TIMEOUT;
			engine.DeviceId			= NetworkAdapter.GetMacAddress();
			engine.UserId			= CurrentUserInformation.GetUserInfoHash();
			
			// CdToc.FromString parses tocID, and the lookup asks for up to MAX_TOCS (30) responses
			// rather than the single response the other lookups here request by default.
			AlbumRequest req = new AlbumRequest(CdToc.FromString(tocID));
			req.Language = this.culture;
			req.Mask = AlbumMasks.FullAlbum;
			XmlResponse res = engine.LookupXml(req, MAX_TOCS);
			// XmlDocument に変換して結果とする
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(res.Xml);
			this.result = doc;
		}
		/// <summary>
		/// タスクの実行結果を取得する
		/// </summary>
		/// <returns></returns>
		public XmlDocument GetResult()
		{
			return this.result;
		}
	}
	//*****************************************
	//* 最も適当なMACアドレスを返す
	//*****************************************
	class NetworkAdapter
	{
		/// <summary>
		/// Walks adapters in the order GetAllNetworkInterfaces returns them and takes the first one
		/// that passes the filter below and has a six-byte address.
		/// </summary>
		public static string GetMacAddress()
		{
			string mac = string.Empty;
			System.Net.NetworkInformation.NetworkInterface[] nics = 
					System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
			foreach (System.Net.NetworkInformation.NetworkInterface adaptor in nics)
			{
				// 接続して(Up)
				// Ppp ⇒ ダイヤルアップではない
				// Loopback  ⇒ ループバックではない
				// Tunnel ⇒ トンネリングではない
				if (
					((adaptor.OperationalStatus	== System.Net.NetworkInformation.OperationalStatus.Up) && 
					(adaptor.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Ppp) &&
					(adaptor.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Loopback) &&
					(adaptor.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Tunnel) )
					)
				{
					System.Net.NetworkInformation.PhysicalAddress physicalAddress = adaptor.GetPhysicalAddress();
					byte[] macbytes = physicalAddress.GetAddressBytes();
					// An up adapter whose address is empty or not six bytes is skipped rather than
					// ending the search.
					if ((macbytes != null) && (macbytes.Length == 6))
					{
						// BitConverter formats the address as hyphen-separated hex, e.g. bytes 00
						// 1A 2B 3C 4D 5E become "00-1A-2B-3C-4D-5E".
						mac = BitConverter.ToString(macbytes);
						break;
					}
				}
			}
			// If no adapter qualified, a CommunicationException is thrown instead of returning an
			// empty string.
			if (string.IsNullOrEmpty(mac))
			{
				throw new CommunicationException("Network interface not available");
			}
			return mac;
		}
	}//NetworkAdapter
	//--------------NetworkAdapterここまで----------------
	/// <summary>
	/// アーティスト情報を検索するかどうかを判定するユーティリティー・クラスです。
	/// </summary>
	public class ArtistLookupUtility
	{
		/// <summary>
		/// 除外アーティストIDである場合はFalseを返します。
		/// </summary>
		/// <param name="artistID"></param>
		/// <returns></returns>
		public static bool IsAvailableArtistID(string artistID)
		{
//■artist_idをいくつか除外する：
//	・VA(Various Artists)
//	・NB(None = No Idential Artist)
//	・MST(Movie Soundtracks) SFX(Sound Effects) KAR(Karaoke)
//	参考ページ：http://development.allmusic.com/zh_tw/lasso_service_documentation/service_specification#artist
			if (string.IsNullOrEmpty(artistID))
			{
				// A null or empty ID is treated as excluded.
				return false;
			}
			// A string switch compares exactly and case-sensitively, so only exact matches of the
			// five constants return false; "va" or " VA" return true.
			switch (artistID)
			{
				case ExceptionArtistID.None:
				case ExceptionArtistID.MovieSoundtrack:
				case ExceptionArtistID.SoundEffects:
				case ExceptionArtistID.VariousArtists:
				case ExceptionArtistID.Karaoke:
					return false;
				default:
					break;
			}
			return true;
		}
		/// <summary>
		/// 除外アーティストIDを定義します。
		/// </summary>
		public class ExceptionArtistID
		{
			/// <summary>NB(None = No Idential Artist)</summary>
			public const string None			= "NB";
			/// <summary>MST:サウンドトラック</summary>
			public const string MovieSoundtrack	= "MST";
			/// <summary>SFX:効果音</summary>
			public const string SoundEffects	= "SFX";
			/// <summary>VA:Various Artists</summary>
			public const string VariousArtists	= "VA";
			/// <summary>KAR:Karaoke</summary>
			public const string Karaoke = "KAR";
		}
//■artist_idをいくつか除外する：以上
	}
	//------ユーティリティここまで------

	//-----------------------------------
	// ■ Current User の UserLogonName.Hashの取得
	//-----------------------------------
	static class CurrentUserInformation
	{
		/// <summary>
		/// Returns an MD5 hash of the local application data folder path, taken as bytes in
		/// Encoding.Default and formatted as 16 hyphen-separated hex pairs (47 characters); it is
		/// computed on the first call and reused afterwards.
		/// </summary>
		public static string GetUserInfoHash()
		{
			// The lock lets concurrent first calls from task threads compute and store the cache
			// only once.
			lock (lockObj)
			{
				string strHash = string.Empty;
				if (string.IsNullOrEmpty(_userNameHash))
				{
					string strLocalAppDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
					byte[] btyes = Encoding.Default.GetBytes(strLocalAppDataFolder);
					System.Security.Cryptography.MD5CryptoServiceProvider csp = new System.Security.Cryptography.MD5CryptoServiceProvider();
					byte[] hashBytes = csp.ComputeHash(btyes);
					strHash = _userNameHash = BitConverter.ToString(hashBytes);
				}
				else
				{
					strHash = _userNameHash;
				}
				return strHash;
			}
		}

		static readonly object lockObj = new object();
		/// <summary>
		/// Empty means not yet computed; IsNullOrEmpty on it decides whether to hash.
		/// </summary>
		static string _userNameHash = string.Empty;
	}
}
