/*
 * Declares the operations the program performs on the library database: opening and closing the
 * file, transactions and locking, songs and their attributes, playlists, song snapshots, the info
 * table, watch folders and target devices. Most song and playlist members take a target ID first,
 * so the same calls serve the library and each device. Playlists are named in most calls but
 * identified by ID in GetPlaylistName and SetPlaylistAtt. GetPlaylistID and GetPlaylistName
 * convert between the two.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Zalnodor.Music.Types;

namespace Zalnodor.Music.Database
{
    /// <summary>
    /// The library database as the program uses it (implemented by MasterDBObject3). Target 0
    /// is the library itself; other targets are devices.
    /// </summary>
    public interface IMasterDatabase2
    {
        void OpenDatabase(string path);
        void CloseDatabase();
        void Vacuum();

        IDbTransaction BeginTrans();

        /// <summary>
        /// Lock returns a handle that releases the lock when disposed; TryLock returns null when
        /// another thread holds the lock.
        /// </summary>
        IDisposable Lock();
        IDisposable TryLock();

        //-- songs
        string AddSong_NoEvent(uint targetID, ISongInfo song, OverWriteConfirmDelegate callback);
        ISongInfo FindSongByID(uint targetID, string songID);
        void UpdateSongs(uint targetID, IList<string> songIDs, UpdateSongsMask mask, ISongInfo info);
        bool DeleteSongs(uint targetID, IList<string> songIDs, ProgressDelegate callback);
        void SetSongAtt(string songID, int attID, int subID, IList<int> intValues, IList<string> strValues);
        DataTable GetSongAttTable();
        IDictionary<string, DateTime> GetFileDateTimeDictionary(FinderCallback callback);
        void DeleteAllAmgLassoInfo(ReportProgressDelegate reportProgress);

        //-- playlists
        Dictionary<string, string> GetAllPlaylistNames(uint targetID, PlaylistContentsKind mask);
        void AddNewPlaylist(uint targetID, string playlistName, PlaylistContentsKind kind);
        PlaylistContentsKind GetPlaylistContentsKind(uint targetID, string playlistName);
        string GetPlaylistID(uint targetID, string playlistName);
        string GetPlaylistName(uint targetID, string playlistID);
        void RenamePlaylist(uint targetID, string oldName, string newName);
        /// <summary>
        /// DatabaseUpdater.DeleteUnavailableDynamicPlaylist first collects the names from the
        /// playlist rows and only then calls this for each one.
        /// </summary>
        void DeletePlaylist(uint targetID, string playlistName);
        /// <summary>
        /// The destination target comes first and the source target second, the same order
        /// AddPlaylistSongs uses.
        /// </summary>
        void CopyPlaylist(uint toTarget, uint fromTarget, string playlistName);
        IList<string> ReadPlaylistSong(uint targetID, string playlistName);
        void ReplacePlaylistSong(uint targetID, string playlistName, IList<string> songIDs);
        /// <summary>
        /// toTargetID receives the songs, and fromTargetID is the target that songIDs belong to.
        /// The progress callback may be left out.
        /// </summary>
        bool AddPlaylistSongs(uint toTargetID, string playlistName, uint fromTargetID, IList<string> songIDs, ProgressDelegate callback = null);
        void DeletePlaylistSong(uint targetID, string playlistName, IList<int> listSongIDs);
        void SetPlaylistAtt(uint targetID, string playlistID, int attID, int subID, IList<int> intValues, IList<string> strValues);

        //-- song lists
        ISongSnapshot CreateSnapshot();
        /// <summary>
        /// Fills a snapshot made by CreateSnapshot with the selection in baseParam, then narrows
        /// its view by filter.
        /// </summary>
        void SelectSnapshot(ISongSnapshot result, ISongSelectParams baseParam, ISongFilterParams filter);
        DataView CreateCustomFilteredView(uint targetID, string playlistName, string[] artistNames, string[] albumNames);

        //-- info table
        DataTable GetInfoTable();
        void SetInfoTableValue(int attID, int subID, string key, IList<int> intValues, IList<string> strValues);

        //-- watch folders
        IList<string> ReadWatchFolders();
        void WriteWatchFolders(IList<string> watchFolders);

        //-- devices
        ITargetDictionary TargetDevices { get; }
        /// <summary>
        /// DeleteUnavailableTarget copies the Values of the result into a new list before calling
        /// DeleteDevice inside its loop.
        /// </summary>
        ITargetDictionary ReadDevices();
        void AddDevice(ITargetDevice device);
        void UpdateDevice(ITargetDevice device);
        void DeleteDevice(ITargetDevice device);
    }
}
