/*
 * Looks up the songs picked in the file list by audio fingerprint, shows progress and results in a
 * grid, and on OK writes the ticked results to the library. The constructor builds one grid row
 * per distinct SONG_ID. OnShown queues those IDs with the analyzer and starts it. The analyzer
 * reports from other threads, and Post hands each report to the UI thread. There, OnTrackCompleted
 * fills _results, and OnAllCompleted adds artist names, marks unfinished rows failed and enables
 * OK. buttonOk_Click writes every ticked result through WriteResult inside one transaction, and
 * closing the form stops the analyzer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;
using Zalnodor.Controls;
using Zalnodor.DataManager;
using Zalnodor.Lasso;
using Zalnodor.Music.Database;
using Zalnodor.Music.Types;
using Zalnodor.Properties;
using Zalnodor.Utility;

namespace Zalnodor
{
    /// <summary>
    /// 楽曲逆引きダイアログ
    /// Looks up the selected songs on the AMG Lasso server by fingerprint (ForegroundFingerprintAnalyzer)
    /// and lists what was found for each. On OK the found information of the ticked songs is stored
    /// as the background lookup stores it (song attribute 1004/1, performer XML in the info table)
    /// and the tags chosen in the lookup settings are replaced.
    /// </summary>
    public partial class LookupSongsForm : IxdavoForm
    {
        /// <summary>
        /// WriteResult stores the song row under sub C_SUB_SONG and the performer XML under
        /// C_SUB_PERFORMER; each part of the song row's status array is C_STS_FOUND or
        /// C_STS_NOT_FOUND.
        /// </summary>
        private const int C_ATT_ID = (int)AttributeId.ExpandInfo;
        private const int C_SUB_SONG = (int)ExpandInfoKind.LassoPerformerMusicType;
        private const int C_SUB_PERFORMER = 2;
        private const int C_STS_FOUND = 2;
        private const int C_STS_NOT_FOUND = -1;

        private readonly IMasterDatabase2 _dbMaster;
        private readonly UserSettingAccesser _userSettingAccesser;
        private readonly ForegroundFingerprintAnalyzer.FindSongDelegate _findSong;
        private readonly ForegroundFingerprintAnalyzer _analyzer = new ForegroundFingerprintAnalyzer();
        /// <summary>
        /// All three dictionaries are touched only on the UI thread, because every analyzer report
        /// goes through Post; _rows and _results are keyed by song ID, _performers by artist ID.
        /// </summary>
        private readonly Dictionary<string, DataGridViewRow> _rows = new Dictionary<string, DataGridViewRow>();
        private readonly Dictionary<string, LookupSongInfo> _results = new Dictionary<string, LookupSongInfo>();
        private readonly Dictionary<string, XmlDocument> _performers = new Dictionary<string, XmlDocument>();
        /// <summary>
        /// Keeps OnAllCompleted from running twice, for example when it is called directly for an
        /// empty list and the analyzer also reports completion.
        /// </summary>
        private bool _completed = false;

        /// <param name="dbMaster">ライブラリ</param>
        /// <param name="userSettingAccesser">ユーザー設定（検索言語）</param>
        /// <param name="selectedRowList">ファイル一覧で選択された行（SONG_ID 列）</param>
        /// <param name="findSong">曲とファイルを探すメソッド</param>
        /// <param name="ownerHandle">メインウィンドウのハンドル</param>
        public LookupSongsForm(IMasterDatabase2 dbMaster, UserSettingAccesser userSettingAccesser,
            List<DataGridViewRow> selectedRowList, ForegroundFingerprintAnalyzer.FindSongDelegate findSong, IntPtr ownerHandle)
        {
            _dbMaster = dbMaster;
            _userSettingAccesser = userSettingAccesser;
            _findSong = findSong;
            InitializeComponent();
            this.Text = this.ProductName;
            this.Owner = Control.FromHandle(ownerHandle) as Form;
            this.Column_Status.HeaderText = Resources.String_LookUpState;
            this.Column_SongName.HeaderText = Resources.String_TrackName;
            this.buttonSuspend.Text = Resources.String_LookUp_Suspend;
            this.buttonOk.Enabled = false;

            foreach (DataGridViewRow selected in selectedRowList)
            {
                string songID = Convert.ToString(selected.Cells["SONG_ID"].Value);
                // An empty ID is skipped, and a song selected twice gets only one row and one
                // request.
                if (string.IsNullOrEmpty(songID) || _rows.ContainsKey(songID))
                {
                    continue;
                }
                ISongInfo song = _dbMaster.FindSongByID(0, songID);
                // Values follow the column order: Use unticked, title, artist, status "not yet",
                // then the three empty found columns; a song missing from the library still gets a
                // row with empty title and artist.
                int index = this.dataGridView.Rows.Add(false,
                    song != null ? song.SONG_NAME : string.Empty,
                    song != null ? song.ARTIST_NAME : string.Empty,
                    Resources.String_LookUpState_NotYet, string.Empty, string.Empty, string.Empty);
                _rows.Add(songID, this.dataGridView.Rows[index]);
            }
        }

        /// <summary>
        /// If loading the setting fails or its language name is empty or unknown,
        /// CreateSpecificCulture throws, and the current UI culture is kept.
        /// </summary>
        private CultureInfo GetLookupCulture()
        {
            CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            try
            {
                culture = CultureInfo.CreateSpecificCulture(_userSettingAccesser.LoadLookupSongSettingInfo().Language);
            }
            catch (Exception) { }
            return culture;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Computed once and captured, so the analyzer gets the same culture for every request.
            CultureInfo culture = GetLookupCulture();
            _analyzer.Setup(MainFrameForm.LassoConst.Server, MainFrameForm.LassoConst.SAK, _findSong, () => culture);
            // The analyzer reports on its own threads; every report is handed to the UI thread.
            _analyzer.NotifyProgressEvent += (songID, phase, state) => Post(() => OnProgress(songID, state));
            _analyzer.NotifyTrackCompletedEvent += (songID, phase, response) => Post(() => OnTrackCompleted(songID, response));
            _analyzer.NotifyAllCompletedEvent += () => Post(OnAllCompleted);
            foreach (string songID in _rows.Keys)
            {
                _analyzer.AddRequest(songID);
            }
            _analyzer.Start();
            // With nothing queued, OK is enabled here directly instead of waiting for a completion
            // report.
            if (_rows.Count == 0)
            {
                OnAllCompleted();
            }
        }

        /// <summary>
        /// BeginInvoke does not block the analyzer thread. Reports are dropped once the dialog is
        /// disposed, and the catch covers the handle being destroyed between the check and the
        /// call.
        /// </summary>
        private void Post(MethodInvoker method)
        {
            try
            {
                if (!IsDisposed && IsHandleCreated)
                {
                    BeginInvoke(method);
                }
            }
            catch (InvalidOperationException)
            {
                // The dialog has been closed meanwhile.
            }
        }

        private void OnProgress(string songID, TaskState state)
        {
            DataGridViewRow row;
            // Only Active reports change the text, and not once a result is stored, so a late
            // report cannot turn "finished" back into "looking up".
            if (state == TaskState.Active && _rows.TryGetValue(songID, out row) && !_results.ContainsKey(songID))
            {
                row.Cells["Column_Status"].Value = Resources.String_LookUpState_LookingUp;
            }
        }

        private void OnTrackCompleted(string songID, ForegroundFingerprintAnalyzer.ForegroungFingerprintResponse response)
        {
            DataGridViewRow row;
            if (!_rows.TryGetValue(songID, out row))
            {
                return;
            }
            // Nothing is added to _results here, so a failed song can never be applied on OK.
            if (response == null || response.State == AmgLassoResponseState.Failed)
            {
                row.Cells["Column_Status"].Value = Resources.String_LookUpState_Failed;
                return;
            }
            string trackID = response.Track == null ? string.Empty : XMLUtil.GetNodeValueIndirect(response.Track, AmgLassoTrackResponseXPath.TrackID);
            // Without a track ID there is nothing to store, so the result counts as no data even
            // when the state is not NoData.
            if (response.State == AmgLassoResponseState.NoData || string.IsNullOrEmpty(trackID))
            {
                row.Cells["Column_Status"].Value = Resources.String_LookUpState_NoData;
                return;
            }

            XmlDocument track = response.Track;
            XmlDocument album = response.Album;
            // Album fields are read under this node; when no album response came back, album ID,
            // name and track number stay empty.
            string albumBase = AmgLassoAlbumTracksResponseXPath.FullAlbumNode;
            // Slots not filled from the responses get empty strings or 0; the artist name is
            // filled later, in OnAllCompleted.
            LookupSongInfo found = new LookupSongInfo(songID, trackID,
                XMLUtil.GetNodeValueIndirect(track, AmgLassoTrackResponseXPath.ArtistID),
                album == null ? string.Empty : XMLUtil.GetNodeValueIndirect(album, albumBase + "/albumID"),
                XMLUtil.GetNodeValueIndirect(track, AmgLassoTrackResponseXPath.GenreCode),
                XMLUtil.GetNodeValueIndirect(track, AmgLassoTrackResponseXPath.ComposerID),
                string.Empty,
                XMLUtil.GetNodeValueIndirect(track, AmgLassoTrackResponseXPath.TrackName),
                album == null ? string.Empty : XMLUtil.GetNodeValueIndirect(album, albumBase + "/title"),
                string.Empty, string.Empty,
                album == null ? string.Empty : XMLUtil.GetNodeValueIndirect(album, AmgLassoAlbumTracksResponseXPath.FullTrackNumber),
                string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, 0,
                XMLUtil.GetNodeValueIndirect(track, AmgLassoTrackResponseXPath.TrackKeyName), string.Empty);
            found.InternalConfidence = XMLUtil.GetNodeValueIndirect(track, AmgLassoTrackResponseXPath.Confidence, 0);
            // The indexer lets a repeated completion for the same song replace the earlier result.
            _results[songID] = found;

            row.Cells["Column_Status"].Value = Resources.String_LookUpState_Finished;
            row.Cells["Column_FoundSongName"].Value = found.SongName;
            row.Cells["Column_FoundAlbumName"].Value = found.AlbumName;
            // Found songs are ticked by default, and the user can untick them before pressing OK.
            row.Cells["Column_Apply"].Value = true;
        }

        private void OnAllCompleted()
        {
            if (_completed)
            {
                return;
            }
            _completed = true;

            // Artist names come from the performer lookups the analyzer made for the found tracks.
            Dictionary<string, ForegroundFingerprintAnalyzer.ArtistResultInfo> artists = _analyzer.GetArtsitResultValue();
            foreach (KeyValuePair<string, LookupSongInfo> pair in _results)
            {
                ForegroundFingerprintAnalyzer.ArtistResultInfo artist;
                if (artists.TryGetValue(pair.Value.ArtsitID, out artist)
                    && artist.State == AmgLassoResponseState.Completed && artist.XML != null)
                {
                    _performers[pair.Value.ArtsitID] = artist.XML;
                    pair.Value.ArtistName = XMLUtil.GetNodeValueIndirect(artist.XML, "/dmrResponse/performer/performerName");
                    _rows[pair.Key].Cells["Column_FoundArtistName"].Value = pair.Value.ArtistName;
                }
            }
            // Rows the analyzer never finished still show "not yet" or "looking up"; Equals
            // compares these status texts by value.
            foreach (DataGridViewRow row in _rows.Values)
            {
                if (Equals(row.Cells["Column_Status"].Value, Resources.String_LookUpState_NotYet)
                    || Equals(row.Cells["Column_Status"].Value, Resources.String_LookUpState_LookingUp))
                {
                    row.Cells["Column_Status"].Value = Resources.String_LookUpState_Failed;
                }
            }
            this.buttonSuspend.Enabled = false;
            this.buttonOk.Enabled = true;
        }

        private void buttonSuspend_Click(object sender, EventArgs e)
        {
            if (_analyzer.IsSuspended)
            {
                _analyzer.Resume();
                this.buttonSuspend.Text = Resources.String_LookUp_Suspend;
            }
            else
            {
                _analyzer.Suspend();
                this.buttonSuspend.Text = Resources.String_LookUp_Resume;
            }
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // Commits a pending check-box edit so that the last click in the grid is counted.
            this.dataGridView.EndEdit();
            LassoPropertyReplaceSettingsChecker checker = new LassoPropertyReplaceSettingsChecker();
            this.Cursor = Cursors.WaitCursor;
            try
            {
                // If WriteResult throws, Commit is skipped and disposing the transaction ends it;
                // the exception propagates, and the dialog stays open because DialogResult is not
                // set.
                using (IDbTransaction trans = _dbMaster.BeginTrans())
                {
                    foreach (KeyValuePair<string, LookupSongInfo> pair in _results)
                    {
                        // A null or false cell value counts as unticked.
                        if (Equals(_rows[pair.Key].Cells["Column_Apply"].Value, true))
                        {
                            WriteResult(pair.Key, pair.Value, checker);
                        }
                    }
                    trans.Commit();
                }
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
            // Setting DialogResult closes the modal dialog.
            this.DialogResult = DialogResult.OK;
        }

        private void WriteResult(string songID, LookupSongInfo found, LassoPropertyReplaceSettingsChecker checker)
        {
            XmlDocument performer;
            bool hasPerformer = _performers.TryGetValue(found.ArtsitID, out performer);
            if (hasPerformer)
            {
                _dbMaster.SetInfoTableValue(C_ATT_ID, C_SUB_PERFORMER, found.ArtsitID, new int[0], new string[] { performer.OuterXml });
            }
            // The first status is always found, because a result exists only with a track ID; for
            // example, no album ID and no completed performer give {2, -1, -1, 0, 0}. The strings
            // hold the track, artist, genre and album IDs.
            _dbMaster.SetSongAtt(songID, C_ATT_ID, C_SUB_SONG,
                new int[] { C_STS_FOUND, string.IsNullOrEmpty(found.AlbumID) ? C_STS_NOT_FOUND : C_STS_FOUND, hasPerformer ? C_STS_FOUND : C_STS_NOT_FOUND, 0, 0 },
                new string[] { found.TrackID, found.ArtsitID, found.GenreCode, found.AlbumID, string.Empty });

            // A field is written only when its replace setting is on and the found value is
            // usable.
            ISongInfo info = new SongInfo();
            UpdateSongsMask mask = UpdateSongsMask.None;
            if (checker.IsReplaceSongName && !string.IsNullOrEmpty(found.SongName))
            {
                info.SONG_NAME = found.SongName;
                mask |= UpdateSongsMask.SONG_NAME;
            }
            if (checker.IsReplaceArtistName && !string.IsNullOrEmpty(found.ArtistName))
            {
                info.ARTIST_NAME = found.ArtistName;
                mask |= UpdateSongsMask.ARTIST_NAME;
            }
            if (checker.IsReplaceAlbumName && !string.IsNullOrEmpty(found.AlbumName))
            {
                info.ALBUM_NAME = found.AlbumName;
                mask |= UpdateSongsMask.ALBUM_NAME;
            }
            int trackNo;
            // A value such as "7" is written, while empty text, "0" or non-numeric text leaves the
            // track number unchanged.
            if (checker.IsReplaceAlbumTrack && int.TryParse(found.TrackNo, out trackNo) && trackNo > 0)
            {
                info.ALBUM_TRACK = trackNo;
                mask |= UpdateSongsMask.ALBUM_TRACK;
            }
            // UpdateSongs is skipped when no field qualified.
            if (mask != UpdateSongsMask.None)
            {
                _dbMaster.UpdateSongs(0, new List<string> { songID }, mask, info);
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Stops the analyzer on close; reports already in flight are dropped by the checks in
            // Post.
            _analyzer.Stop();
            base.OnFormClosed(e);
        }
    }
}
