/*
 * Declares the data-access contract for the master music database and for USB target databases,
 * plus two delegate types for deletion notifications. Nearly every operation takes a numeric
 * target ID that selects which device's data it works on. This lets one interface serve the master
 * and the targets alike. IUSBDatabase2 extends the base with deletion of synced files, and
 * SyncToTarget takes an IUSBDatabase2 as its destination. Selection state such as the current
 * playlist, search keyword and selected artists or albums is held behind properties, and changes
 * are announced through data-less EventHandler events.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Zalnodor.Music.Types;

namespace Zalnodor.Music.Database
{
    /// <summary>
    /// Handler signature for song deletions; the event data carries the target ID and the lists of
    /// song, artist, album and genre names.
    /// </summary>
    public delegate void DeletedSongInfoEventHandler(
        object sender, DeleteSongInfoEventArgs e);

    /// <summary>
    /// Counterpart for playlist deletions, carrying the target ID and a single playlist name.
    /// </summary>
    public delegate void DeletedPlaylistInfoEventHandler(
        object sender, DeletePlaylistInfoEventArgs e);

    /// <summary>
    /// Master Databaseと接続先Databaseの共通メソッドインターフェースクラス
    /// </summary>
    // IMasterDatabase はもはや物理DBにはアクセスしていないため
    // Interface ではない。
    // MasterDatabaseで実装されていた処理のうち
    // ファイル入出力に関すること、ダイアログ出力に関すること、
    // アプリケーション全体のスレッドセーフに関すること
    // 状態保持に関することをIMasterDatabase が管理する。
    public interface IMasterDatabaseBase
        : IDisposable
    {
        ////--------- IMasterDatabaseBase の実装部分で定義するメソッド ---------
        #region メソッド

        /// <summary>
        /// ソング情報を更新する
        /// </summary>
        /// <param name="targetID">ターゲットID</param>
        /// <param name="song">更新情報</param>
        void UpdateSong(UInt32 targetID, Zalnodor.Music.Types.ISongInfo song);

        /// <summary>
        /// ソング情報を更新する
        /// </summary>
        /// <param name="targetID">ターゲットID</param>
        /// <param name="song">更新情報</param>
        /// <param name="mask">更新項目</param>
        void UpdateSong(UInt32 targetID, Zalnodor.Music.Types.ISongInfo song, UpdateSongsMask mask);

        /// <summary>
        /// Songs are identified by string IDs throughout this interface, while targets are
        /// identified by unsigned numbers.
        /// </summary>
        Zalnodor.Music.Types.ISongInfo FindSongByID(uint targetID, string songID);

        /// <summary>
        /// デバイスに保存されているファイルが占有している領域のサイズを返す。
        /// </summary>
        /// <param name="targetID">ターゲットのID番号</param>
        /// <returns>デバイスに保存されているファイルが占有している領域の合計バイト数</returns>
        UInt64 GetTotalSongFileSize(uint targetID);

        /// <summary>
        /// Writes an attribute row for a song keyed by attID and subID; unlike SetPlaylistAtt, it
        /// takes no target ID.
        /// </summary>
        void SetSongAtt(string songID, int attID, int subID,
            IList<int> intValues, IList<string> strValues);

        /// <summary>
        /// ソングが保存されているデバイスの識別番号を取得する
        /// </summary>
        /// <param name="songID">ソングID</param>
        /// <returns>デバイスの識別番号</returns>
        [Obsolete("SOLBETOR2.0では0しか返しません。")]
        UInt32 GetTargetIDFromSong(string songID);

        //---------以下、プレイリスト関連

        IList<string> ReadPlaylistSong(UInt32 targetID, string playlistName);

        /// <summary>
        /// These playlist methods address playlists by name, whereas the attribute methods use a
        /// playlist ID; GetPlaylistID and GetPlaylistName convert between the two for a given
        /// target.
        /// </summary>
        void AddNewPlaylist(UInt32 targetID, String playlistName);

        void RenamePlaylist(uint targetID, string oldName, string newName);

        void DeletePlaylist(uint targetID, string playlistName);

        void ReplacePlaylistSong(uint targetID, string playlistName, IList<string> songIDs);

        /// <summary>
        /// Takes integer values, unlike ReplacePlaylistSong, which takes the songs' string IDs.
        /// </summary>
        void DeletePlaylistSong(UInt32 targetID, string playlistName, IList<int> listSongIDs);

        /// <summary>
        /// Takes a ProgressDelegate, as the other bulk song operations in this interface do.
        /// </summary>
        void DeleteSpecifiedSongWhichIsNotPlaylist(
            uint targetID, IList<string> songIDs, Zalnodor.Music.Types.ProgressDelegate callback);

        void ExportPlaylist(uint targetID, string playlistName, string outputFilename);

        //---------以下、DB関連

        /// <summary>
        /// DBのパスを指定して新しいDBを作成する。
        /// </summary>
        /// <param name="path"></param>
        void CreateDatabase(string path);

        /// <summary>
        /// DBのパスを指定してDBを開く。
        /// </summary>
        /// <param name="path"></param>
        void OpenDatabase(string path);

        /// <summary>
        /// Returns a standard System.Data IDbTransaction, so callers commit or roll back through
        /// that object.
        /// </summary>
        IDbTransaction BeginTrans();
        void CloseDatabase();

        //-- ウォッチフォルダ

        IList<string> ReadWatchFolders();

        void WriteWatchFolders(IList<string> watchFolders);

        //-- デバイス管理

        ITargetDictionary ReadDevices();

        /// <summary>
        /// Returns a bool while AddDevice returns nothing, so callers can test a device before
        /// adding it.
        /// </summary>
        bool TestAddDevice(ITargetDevice device);

        void AddDevice(ITargetDevice device);

        void DeleteDevice(ITargetDevice device);

        void UpdateDevice(ITargetDevice device);

        #endregion

        #region プロパティ

        /// <summary>
        /// 参照表示中のプレイリスト名
        /// </summary>
        IList<string> PlaylistNames { get; }

        /// <summary>
        /// 参照中のプレイリスト名
        /// </summary>
        string PlaylistName { get; set; }

        //---------以下、検索機能関連

        /// <summary>
        /// 絞込み検索機能に使用する検索キーワード
        /// </summary>
        string SearchKeyword { get; set; }

        /// <summary>
        /// 絞込み検索機能に使用する検索対象カラム
        /// </summary>
        SearchColumn SearchColumn { get; set; }

        //---------以下、アーティスト関連

        event EventHandler ChangeArtistNames;

        /// <summary>
        /// 検索結果以外にも関連するアーティスト名を含んだリスト
        /// </summary>
        IList<string> ArtistNames { get; }

        /// <summary>
        /// 条件に合致するアーティスト名のリスト
        /// </summary>
        /// <param name="artistNames"></param>
        /// <returns></returns>
        string[] SelectArtists(string[] artistNames);

        string[] GetSelectedArtists();


        //---------以下、アルバム関連

        event EventHandler ChangeAlbumNames;

        /// <summary>
        /// 検索結果以外にも関連するアルバム名を含んだリスト
        /// </summary>
        IList<string> AlbumNames { get; }

        /// <summary>
        /// 条件に合致するアルバム名のリスト
        /// </summary>
        /// <param name="albumNames"></param>
        /// <returns></returns>
        string[] SelectAlbums(string[] albumNames);

        string[] GetSelectedAlbums();

        //---------以下、ビュー表示制御

        /// <summary>
        /// RefreshView 検索結果変更時に発生する
        /// </summary>
        event EventHandler ChangeFilteredView;

        /// <summary>
        /// RefreshView 検索結果表示用のDataView
        /// </summary>
        DataView FilteredView { get; }

        //---------以下、ターゲットデバイス関連

        /// <summary>
        /// ターゲット機器の名前のリストを返す
        /// </summary>
        /// <returns>ターゲット機器の名前のリスト</returns>
        ITargetDictionary TargetDevices { get; }

        /// <summary>
        /// Numeric ID of the selected device, the same uint type that the targetID parameters
        /// elsewhere in this interface accept.
        /// </summary>
        UInt32 TargetDevice { get; set; }
        event EventHandler ChangeTargetPlaylistNames;
        IList<string> TargetPlaylistNames { get; }
        string TargetPlaylistName { get; set; }
        bool IsTargetSelected { get; }
        /// <summary>
        /// The two copy methods take a target ID; GetSongAttTable takes none, as SetSongAtt takes
        /// none.
        /// </summary>
        DataTable CopySongTable(uint targetID);
        DataTable CopyPlaylistSongTable(uint targetID);
        DataTable GetSongAttTable();
        /// <summary>
        /// Reports progress and file problems through two separate callbacks. It returns an
        /// IUnSusuportedSongs through the out parameter, which C# requires every implementation to
        /// assign before any normal return.
        /// </summary>
        bool SyncToTarget(IUSBDatabase2 dbUSB, Zalnodor.Music.Types.ITargetDevice dev,
            Zalnodor.Music.Types.ProgressDelegate progressCallback,
            Zalnodor.Music.Types.FileSyncCallback problemCallback,
            out IUnSusuportedSongs unsupportedSongs);
        /// <summary>
        /// Both return IDisposable, so they fit a using block, whose end disposes the returned
        /// object.
        /// </summary>
        IDisposable Lock();
        IDisposable TryLock();
        bool DeleteSongs(uint targetID, IList<String> songIDs, Zalnodor.Music.Types.ProgressDelegate callback);
        bool AddPlaylistSongs(uint toTargetID, string playlistName, UInt32 fromTargetID, IList<String> songIDs, Zalnodor.Music.Types.ProgressDelegate callback);
        bool CopyMasterSongsToTarget(uint targetID, IList<string> songIDs, Zalnodor.Music.Types.ProgressDelegate callback);
        IDictionary<String, DateTime> GetFileDateTimeDictionary(Zalnodor.Music.Types.FinderCallback callback);
        void UpdateSongs(uint targetID, IList<string> songIDs, UpdateSongsMask mask, Zalnodor.Music.Types.ISongInfo info);

        /// <summary>
        /// Returns a string. The parameterless RaiseAddSongEvent is declared beside it, so a caller
        /// can add several songs and then raise a single notification afterwards.
        /// </summary>
        string AddSong_NoEvent(uint targetID, Zalnodor.Music.Types.ISongInfo song, OverWriteConfirmDelegate callback);
        void RaiseAddSongEvent();
        string GetPlaylistID(uint targetID, string playlistName);
        string GetPlaylistName(uint targetID, string playlistID);

        /// <summary>
        /// Each takes only a target ID and returns string-to-string pairs for that target.
        /// </summary>
        Dictionary<string, string> GetAllTTrackNames(uint targetId);
        Dictionary<string, string> GetAllArtistNames(uint targetId);
        Dictionary<string, string> GetAllAlbumNames(uint targetId);
        Dictionary<string, string> GetAllGenreNames(uint targetId);
        Dictionary<string, string> GetAllPlaylistNames(uint targetId);

        int GetTotalSongCount(uint targetID);

        /// <summary>
        /// Writes attribute values keyed by attID and subID; GetPlaylistTableInfo reads one such
        /// row back as a PlaylistAttTableInfo with five integer slots and five string slots.
        /// </summary>
        void SetPlaylistAtt(uint targetID, string playlistID, int attID, int subID,
            IList<int> intValues, IList<string> strValues);

        DataTable GetPlaylistAttTable();

        PlaylistAttTableInfo GetPlaylistTableInfo(UInt32 target, string playlistID,
            int attID, int attSubID);
        void Vacuum();

        /// <summary>
        /// カスタム検索
        /// </summary>
        /// <param name="targetID"></param>
        /// <param name="playlistName"></param>
        /// <param name="artistNames"></param>
        /// <param name="albumNames"></param>
        /// <returns></returns>
        DataView CreateCustomFilteredView(uint targetID, string playlistName,
            string[] artistNames, string[] albumNames);


        /// <summary>
        /// すでにある _filteredView を
        /// 再検索してから通知を要求する。
        /// </summary>
        void RefreshView();


        /// <summary>
        /// プレイリストのコピー
        /// </summary>
        /// <param name="toTarget"></param>
        /// <param name="playlistName"></param>
        void CopyPlaylist(uint toTarget, uint fromTarget, string playlistName);

        /// <summary>
        /// インフォテーブルを見る
        /// </summary>
        /// <returns></returns>
        DataTable GetInfoTable();
        /// <summary>
        /// Info-table rows are keyed by attID, subID and a string key, and are written with the
        /// same integer and string value lists as the other attribute setters.
        /// </summary>
        void SetInfoTableValue(int attID, int subID, string key,
            IList<int> intValues, IList<string> strValues);

        /// <summary>
        /// AMGLassoデータを消す
        /// </summary>
        /// <param name="reportProgress"></param>
        void DeleteAllAmgLassoInfo(ReportProgressDelegate reportProgress);

        #endregion
    }

    /// <summary>
    /// USBデータベースクラスのインターフェース
    /// </summary>
    public interface IUSBDatabase2
        : IMasterDatabaseBase
    {
        /// <summary>
        /// /KMEM/ ディレクトリをすべて削除する
        /// </summary>
        /// <returns></returns>
        bool DeleteSyncFiles(Zalnodor.Music.Types.ITargetDevice dev,
            Zalnodor.Music.Types.ProgressDelegate progressCallback,
            Zalnodor.Music.Types.FileSyncCallback problemCallback);
    }

}
