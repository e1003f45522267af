/*
 * Drives the main form's player panel. It picks which list row plays and loads that song's details
 * and start-point values. It switches between normal and zap playback, steps to the next or
 * previous row, and keeps buttons, menu items and row status icons in step with the player.
 * PlayerPanelInfo holds the current song, and _musicPlayer.PlayState decides what each button
 * press does. A start usually runs UpdatePlayerPanelInfo, then SetMusicFileInfoForPlayback, then
 * PlaybackProcedure, then UpdatePlaybackButtonEnabled; stepping to another row calls ResetPlayback
 * first. Sort settings and per-song zap settings are also saved from here.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using AMG.Lasso;

using Zalnodor.AppControls;
using Zalnodor.Controls;
using Zalnodor.Music.Database;
using Zalnodor.Music.Player;
using Zalnodor.Music.Types;


namespace Zalnodor
{
    public partial class MainFrameForm : Form, System.Windows.Forms.IMessageFilter
    {
        /// <summary>
        /// Reloads the current song's labels, album art and zap values from the database. It does
        /// nothing unless PlayerPanelInfo.IsReady is true.
        /// </summary>
        private void UpdatePlayerPanelInfoByPropertySetting()
        {
            if (PlayerPanelInfo.IsReady)
            {
                string songId = PlayerPanelInfo.SongID;
                // When no song is found for this target and id, the labels and art are left as
                // they are, but the zap values below are still recalculated.
                ISongInfo songInfo = _dbMaster.FindSongByID(PlayerPanelInfo.TargetID, songId);
                if (songInfo != null)
                {
                    // The labels are rewritten only when the album, artist or song name differs
                    // from what is already shown.
                    if (songInfo.ALBUM_NAME != playerView.ArtistName.AlbumName
                        || songInfo.ARTIST_NAME != playerView.ArtistName.ArtistName
                        || songInfo.SONG_NAME != playerView.TrackName.DisplayText)
                    {
                        playerView.ArtistName.SetAlbumArtistName(songInfo.ALBUM_NAME, songInfo.ARTIST_NAME, ArtistAlbumDisplayTextType.ArtistName);
                        playerView.TrackName.DisplayText = songInfo.SONG_NAME;
                    }
                    // A null PICT_ID clears the art, so the previous song's picture does not stay
                    // on screen.
                    if (songInfo.PICT_ID != null)
                    {
                        playerView.AlbumArt.AlbumArt = songInfo.PICT_ID.CreateBitmap();
                    }
                    else
                    {
                        playerView.AlbumArt.AlbumArt = null;
                    }
                }

                int valueX, valueY, songZapTime;
                // MusicSommelier data is tried first. When it exists, its X/Y values and zap time
                // fill the panel info and IsZapReady becomes true.
                MusicSommelierDataType dataType = GetZapTime(songId, out valueX, out valueY, out songZapTime, MusicSommelierDataType.MusicSommelier);
                if (MusicSommelierDataType.MusicSommelier == dataType)
                {
                    PlayerPanelInfo.ValueX = valueX;
                    PlayerPanelInfo.ValueY = valueY;
                    PlayerPanelInfo.OriginalZapTime = songZapTime;
                    // A user-set zap time takes priority. OriginalZapTime still records the
                    // data-derived value, but ZapTime only follows it when IsUserZapSetting is
                    // false.
                    if (!PlayerPanelInfo.IsUserZapSetting)
                    {
                        PlayerPanelInfo.ZapTime = songZapTime;
                    }
                    PlayerPanelInfo.IsZapReady = true;
                }
                else
                {
                    // Without MusicSommelier data, X and Y are zeroed and the user data is queried
                    // instead. Only when that also returns None is the user flag cleared and
                    // ZapTime set to 0, so an existing user value keeps its ZapTime.
                    PlayerPanelInfo.ValueX = 0;
                    PlayerPanelInfo.ValueY = 0;
                    // This call overwrites songZapTime. That new value is what feeds TimeClimax
                    // below when no user setting is active.
                    dataType = GetZapTime(songId, out valueX, out valueY, out songZapTime, MusicSommelierDataType.UserData);
                    if (MusicSommelierDataType.None == dataType)
                    {
                        PlayerPanelInfo.IsUserZapSetting = false;
                        PlayerPanelInfo.ZapTime = 0;
                    }
                    PlayerPanelInfo.OriginalZapTime = 0;
                    PlayerPanelInfo.IsZapReady = false;
                }

                int zapPlayTime;
                // When no zap playback length is stored, 30 is used.
                // SetUserZapPlaybackTimeToDataBase deletes a stored 30 for that reason, since
                // storing it would give the same result.
                if (GetZapPlaybackTime(songId, out zapPlayTime))
                {
                    PlayerPanelInfo.ZapPlayTime = zapPlayTime;
                }
                else
                {
                    PlayerPanelInfo.ZapPlayTime = 30;
                }

                // With a user zap setting active, the time bar's climax marker is left where it is
                // rather than moved to the derived time.
                if (!PlayerPanelInfo.IsUserZapSetting)
                {
                    playerView.TimeBar.TimeClimax = songZapTime;
                }

                UpdateChartMap();
            }
        }

        /// <summary>
        /// With a song loaded, every transport button is enabled. Otherwise backward and forward
        /// are disabled, and play and zap depend on the tree selection and on whether the list has
        /// rows. For example, with an UnresistTarget node selected, play is disabled even when rows
        /// exist.
        /// </summary>
        private void UpdatePlaybackButtonEnabled()
        {
            if (PlayerPanelInfo.IsReady)
            {
                playerPanel.ButtonBackward.Enabled = true;
                playerPanel.ButtonForward.Enabled = true;
                playerPanel.ButtonPlayPause.Enabled = true;
                playerPanel.ButtonZapPlaybackChange.Enabled = true;
            }
            else
            {
                if (CanSelectNextPrevPlayback == false)
                {
                    playerPanel.ButtonPlayPause.Enabled = false;
                    playerPanel.ButtonZapPlaybackChange.Enabled = false;
                    this.mainMenu_PlayMenu_Play.Enabled = false;
                }
                else
                {
                    if (filelist.DataGridView.Rows.Count > 0)
                    {
                        playerPanel.ButtonPlayPause.Enabled = true;
                        playerPanel.ButtonZapPlaybackChange.Enabled = true;
                        this.mainMenu_PlayMenu_Play.Enabled = true;
                    }
                    else
                    {
                        playerPanel.ButtonPlayPause.Enabled = false;
                        playerPanel.ButtonZapPlaybackChange.Enabled = false;
                        this.mainMenu_PlayMenu_Play.Enabled = true;
                    }
                }
                // Previous and next need a current song to step from, so they stay disabled
                // whenever no song is ready.
                playerPanel.ButtonBackward.Enabled = false;
                playerPanel.ButtonForward.Enabled = false;
            }
            // The menu items are copied from the panel buttons last. Whatever the branches above
            // assigned to the play menu item is replaced by the play button's state.
            this.mainMenu_PlayMenu_Play.Enabled = playerPanel.ButtonPlayPause.Enabled;
            this.mainMenu_PlayMenu_Previous.Enabled = playerPanel.ButtonBackward.Enabled;
            this.mainMenu_PlayMenu_Next.Enabled = playerPanel.ButtonForward.Enabled;
            this.mainMenu_PlayMenu_IntroSkipPlay.Enabled = playerPanel.ButtonZapPlaybackChange.Enabled;
        }

        /// <summary>
        /// A failed advance clears the panel info before the buttons are refreshed, so the buttons
        /// reflect an empty player. The show-song button is refreshed on both outcomes.
        /// </summary>
        private void SetNextPlaybackSong(bool immediatelyPlayback)
        {
            if (SetNextPlaybackSongInfo(immediatelyPlayback))
            {
                UpdatePlaybackButtonEnabled();
            }
            else
            {
                ClearPlayerPanelInfo();
                UpdatePlaybackButtonEnabled();
            }
            UpdateShowPlaySongButtonEnabled();
        }

        private void PlayerPanel_ButtonPlayPause_MouseUp_EventHandler(object sender, MouseEventArgs e)
        {
            // PlaybackProcedure chooses start, pause or resume from the current PlayState, so this
            // one button covers all three actions.
            PlaybackProcedure();
        }

        private void PlayerPanel_ButtonBackward_Click_EventHandler(object sender, EventArgs e)
        {
            // AllowClick is switched off while the song switch runs and switched back on when the
            // handler finishes.
            playerPanel.ButtonBackward.AllowClick = false;

            // This call either rewinds the current song or moves to the previous row. A false
            // result means neither happened, so the panel info is cleared.
            if (SetPreviousPlaybackSongInfo())
            {
                UpdatePlaybackButtonEnabled();
            }
            else
            {
                ClearPlayerPanelInfo();
                UpdatePlaybackButtonEnabled();
            }
            UpdateShowPlaySongButtonEnabled();
            playerPanel.ButtonBackward.AllowClick = true;
        }

        private void PlayerPanel_ButtonForward_Click_EventHandler(object sender, EventArgs e)
        {
            playerPanel.ButtonForward.AllowClick = false;

            // Passing true makes the next song start playing at once instead of only being loaded.
            this.SetNextPlaybackSong(true);

            playerPanel.ButtonForward.AllowClick = true;
        }

        private void playerPanel_ButtonZapPlaybackChange_CheckedChange_EventHandler(object sender, EventArgs e)
        {
            // Checking the button marks the time bar and starts zap play. Unchecking it returns to
            // normal play, but only when a song is loaded.
            playerPanel.ButtonZapPlaybackChange.AllowClick = false;

			if (playerPanel.ButtonZapPlaybackChange.Checked == true)
			{
				playerView.TimeBar.ClimaxPlaying = true;
				// When nothing is loaded, the full PlaybackProcedure path loads the play row.
				// Because the zap button is already checked, that path then calls ZapPlay.
				if(_musicPlayer.PlayState == PlayState.NotReady)
				{
					this.PlaybackProcedure();
				}
				else
				{
					// A player that already has a song switches to zap play in place, using the
					// current ZapTime and ZapPlayTime.
					_musicPlayer.ChangeToZapPlay(PlayerPanelInfo.ZapTime, PlayerPanelInfo.ZapPlayTime);
				}
            }
            else
            {
                playerView.TimeBar.ClimaxPlaying = false;
                if (PlayerPanelInfo.IsReady)
                {
                    _musicPlayer.ChangeToNormalPlay();
                }
            }

            playerPanel.ButtonZapPlaybackChange.AllowClick = true;
        }

        /// <summary>
        /// Acts on the player state. NotReady and Stopped load a song first and then start it.
        /// Ready starts the song. Playing and ZapPlaying pause it. Paused resumes normal play, and
        /// ZapPaused resumes zap play. Calling it twice while playing therefore pauses and then
        /// resumes, which the synchronization suspend/resume pair below relies on.
        /// </summary>
        private void PlaybackProcedure()
        {
            switch (_musicPlayer.PlayState)
            {
                case PlayState.NotReady:
                case PlayState.Stopped:
                    // If loading fails for any reason, the play button is unchecked and the method
                    // returns without starting, so the button does not show a playing state with
                    // no song.
                    switch (this.SetPlaybackSongInfo())
                    {
                        case PlaybackSongReady.Ok:
                            UpdatePlaybackButtonEnabled();
                            UpdateShowPlaySongButtonEnabled();
                            break;
                        case PlaybackSongReady.FileNotFount:
                        case PlaybackSongReady.CantPlay:
                        case PlaybackSongReady.NoSong:
                            playerPanel.ButtonPlayPause.Checked = false;
                            return;
                    }
                    // On a fresh start, the zap button decides between ZapPlay from ZapTime and a
                    // normal Play from the loaded position.
                    if (playerPanel.ButtonZapPlaybackChange.Checked)
                    {
                        _musicPlayer.ZapPlay(PlayerPanelInfo.ZapTime, PlayerPanelInfo.ZapPlayTime);
                    }
                    else
                    {
                        _musicPlayer.Play();
                    }
                    break;
                case PlayState.Ready:
                    if (playerPanel.ButtonZapPlaybackChange.Checked)
                    {
                        _musicPlayer.ZapPlay(PlayerPanelInfo.ZapTime, PlayerPanelInfo.ZapPlayTime);
                    }
                    else
                    {
                        _musicPlayer.Play();
                    }
                    break;
                case PlayState.Playing:
                case PlayState.ZapPlaying:
                    _musicPlayer.Pause();
                    break;
                case PlayState.Paused:
                    _musicPlayer.Play();
                    break;
                case PlayState.ZapPaused:
                    // Resuming from ZapPaused uses the ZapPlay overload without arguments, unlike
                    // a fresh start, which passes ZapTime and ZapPlayTime.
                    _musicPlayer.ZapPlay();
                    break;
            }
        }

        /// <summary>
        /// Returns Ok at once when a song is already loaded. Otherwise it loads the grid's play
        /// row. A row index of -1, or a NoSong result, gives NoSong. An Ok result from
        /// UpdatePlayerPanelInfo only counts if SetMusicFileInfoForPlayback also succeeds;
        /// otherwise the result stays NoSong.
        /// </summary>
        private PlaybackSongReady SetPlaybackSongInfo()
        {
            PlaybackSongReady result = PlaybackSongReady.NoSong;
            if (!PlayerPanelInfo.IsReady)
            {
                int rowIndex = filelist.DataGridView.GetPlayBackSongRowIndex();
                if (rowIndex != -1)
                {
                    // Passes PlaybackSearchDirection.None, whereas the next and previous paths
                    // pass Forward and Backward.
                    var t = UpdatePlayerPanelInfo(rowIndex, PlaybackSearchDirection.None);
                    switch (t)
                    {
                        case PlaybackSongReady.Ok:
                            if (SetMusicFileInfoForPlayback())
                            {
                                result = PlaybackSongReady.Ok;
                            }
                            break;
                        case PlaybackSongReady.FileNotFount:
                            result = PlaybackSongReady.FileNotFount;
                            break;
                        case PlaybackSongReady.CantPlay:
                            result = PlaybackSongReady.CantPlay;
                            break;
                    }
                }
            }
            else
            {
                result = PlaybackSongReady.Ok;
            }
            return result;
        }

        /// <summary>
        /// Needs a loaded song. The next row is looked up only when the loaded song's playlist name
        /// matches the one currently selected, with null and empty counted as equal. ResetPlayback
        /// runs before the new row is loaded. immediatelyPlayback chooses between starting the song
        /// at once and leaving it loaded with a pause icon.
        /// </summary>
        private bool SetNextPlaybackSongInfo(bool immediatelyPlayback)
        {
            bool result = false;
            if (PlayerPanelInfo.IsReady)
            {
                // When the tree selection does not allow stepping, playback is reset and false is
                // returned without searching the list.
                if (!CanSelectNextPrevPlayback)
                {
                    this.ResetPlayback();
                    return false;
                }

                if (filelist.DataGridView.Rows.Count > 0)
                {
                    int rowIndex = -1;
                    if (PlayerPanelInfo.TargetID > 0)
                    {
                        // If the loaded song came from a different playlist than the one shown,
                        // rowIndex stays -1 and the else branch resets playback.
                        if (IsSamePlaylistName(PlayerPanelInfo.PlaylistName, _songSelectParams.PlaylistName))
                        {
                            rowIndex = filelist.DataGridView.GetNextPlaybackSongRowIndex(PlayerPanelInfo.TargetID, PlayerPanelInfo.SongID, PlayerPanelInfo.ListSongId, PlayerPanelInfo.RowIndex);
                        }
                    }
                    else
                    {
                        if (IsSamePlaylistName(PlayerPanelInfo.PlaylistName, _songSelectParams.PlaylistName))
                        {
                            rowIndex = filelist.DataGridView.GetNextPlaybackSongRowIndex(PlayerPanelInfo.TargetID, PlayerPanelInfo.SongID, PlayerPanelInfo.ListSongId, PlayerPanelInfo.RowIndex);
                        }
                    }

                    if (rowIndex != -1)
                    {
                        switch (_musicPlayer.PlayState)
                        {
                            case PlayState.NotReady:
                            case PlayState.Stopped:
                                break;
                            default:
                                break;
                        }

                        // The player is reset before UpdatePlayerPanelInfo replaces the song
                        // details, so the old song is not still loaded when the new file is set.
                        this.ResetPlayback();

                        var t = UpdatePlayerPanelInfo(rowIndex, PlaybackSearchDirection.Forward);
                        if (t == PlaybackSongReady.Ok)
                        {
                            if (SetMusicFileInfoForPlayback())
                            {
                                if (immediatelyPlayback)
                                {
                                    this.PlaybackProcedure();
                                }
                                else
                                {
                                    // The song is loaded but not started: the play button is
                                    // unchecked and the row icon is set to Pause.
                                    playerPanel.ButtonPlayPause.Checked = false;
                                    this.SetPlayBackStatusIcon(IxdavoDataGridView.PlayStatus.Pause);
                                }
                                result = true;
                            }
                        }
                    }
                    else
                    {
                        this.ResetPlayback();
                    }
                }
            }
            // Every false outcome ends here with ResetPlayback, including a row that was found but
            // failed to load, and even when a reset already ran above.
            if (!result)
            {
                this.ResetPlayback();
            }
            return result;
        }

        /// <summary>
        /// Moves back a row only near the start of the song; later in the song it rewinds instead.
        /// The threshold is 3 in normal mode and ZapTime + 3 in zap mode. For example, with ZapTime
        /// 60 and zap on, a TimeNow of 62 moves to the previous row, while 70 seeks back to 60.
        /// Unlike next, a row change here always starts playing at once.
        /// </summary>
        private bool SetPreviousPlaybackSongInfo()
        {
            bool result = false;
            if (PlayerPanelInfo.IsReady)
            {
                if (!CanSelectNextPrevPlayback)
                {
                    this.ResetPlayback();
                    return false;
                }

                // The state is read before any reset, so the rewind branch still knows whether the
                // song was already playing.
                PlayState playState = _musicPlayer.PlayState;
                int zapTime = 3;
                if (playerPanel.ButtonZapPlaybackChange.Checked)
                {
                    zapTime = PlayerPanelInfo.ZapTime + 3;
                }

                if (playerView.TimeBar.TimeNow <= zapTime)
                {
                    if (filelist.DataGridView.Rows.Count > 0)
                    {
                        int rowIndex = -1;
                        if (PlayerPanelInfo.TargetID > 0)
                        {
                            if (IsSamePlaylistName(PlayerPanelInfo.PlaylistName, _songSelectParams.PlaylistName))
                            {
                                rowIndex = filelist.DataGridView.GetPreviousPlaybackSongRowIndex(PlayerPanelInfo.TargetID, PlayerPanelInfo.SongID, PlayerPanelInfo.ListSongId, PlayerPanelInfo.RowIndex);
                            }
                        }
                        else
                        {
                            if (IsSamePlaylistName(PlayerPanelInfo.PlaylistName, _songSelectParams.PlaylistName))
                            {
                                rowIndex = filelist.DataGridView.GetPreviousPlaybackSongRowIndex(PlayerPanelInfo.TargetID, PlayerPanelInfo.SongID, PlayerPanelInfo.ListSongId, PlayerPanelInfo.RowIndex);
                            }
                        }

                        if (rowIndex != -1)
                        {
                            this.ResetPlayback();

                            var t = UpdatePlayerPanelInfo(rowIndex, PlaybackSearchDirection.Backward);
                            if (t == PlaybackSongReady.Ok)
                            {
                                if (SetMusicFileInfoForPlayback())
                                {
                                    this.PlaybackProcedure();
                                    result = true;
                                }
                            }
                        }
                        else
                        {
                            this.ResetPlayback();
                        }
                    }
                }
                else
                {
                    // Rewinds to the start point without changing song. PlaybackProcedure runs
                    // only when the player was not in Playing or ZapPlaying, so a paused or
                    // stopped song starts, while a playing one just jumps back. The result is true
                    // in both cases.
                    ResetPlaybackPosition();
                    if (PlayState.Playing != playState && PlayState.ZapPlaying != playState)
                    {
                        PlaybackProcedure();
                    }
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns false only when a node is selected and its Type is UnresistTarget. With no
        /// selected node, it returns true.
        /// </summary>
        private bool CanSelectNextPrevPlayback
        {
            get
            {
                var node = libraryTargetTreeView.GetSelectedNode();
                if (node != null)
                {
                    var nodeType = libraryTargetTreeView.GetSelectedNodeType();
                    if (node.Type == IxdavoLibraryTargetTreeViewNodeType.UnresistTarget)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Treats null and empty as the same name before comparing: "" versus null gives true.
        /// Other strings are compared with the ordinal, case-sensitive string ==, so "Rock" versus
        /// "rock" gives false.
        /// </summary>
        private bool IsSamePlaylistName(string playlistName1, string playlistName2)
        {
            string n1 = null;
            string n2 = null;
            if (playlistName1 == "" || playlistName1 == null)
            {
                n1 = null;
            }
            else
            {
                n1 = playlistName1;
            }
            if (playlistName2 == "" || playlistName2 == null)
            {
                n2 = null;
            }
            else
            {
                n2 = playlistName2;
            }

            if (n1 == n2)
            {
                return true;
            }
            return false;
        }

        private void ResetPlaybackPosition()
        {
            // In zap mode, the fade-in/out volume is reset before seeking to ZapTime; otherwise
            // the seek goes to 0. The player and the time bar get the same value, so the display
            // matches the seek.
            if (playerPanel.ButtonZapPlaybackChange.Checked)
            {
                _musicPlayer.ResetFadeInOutVolume();
                _musicPlayer.SeekPosition = PlayerPanelInfo.ZapTime;
                playerView.TimeBar.TimeNow = PlayerPanelInfo.ZapTime;
            }
            else
            {
                _musicPlayer.SeekPosition = 0;
                playerView.TimeBar.TimeNow = 0;
            }
        }

        /// <summary>
        /// Subscribers are added to and removed from gy, which is the same delegate that
        /// NextPlayBack fills and AsyncSetNextPlaybackSong invokes.
        /// </summary>
        private event DelegateNextPlaybackSong OnPlaybackCallback
        {
            add { gy += value; }
            remove { gy -= value; }
        }

        private void NextPlayBack()
        {
            // When nothing has subscribed, AyncPlaybackCallback is installed, so gy always holds a
            // delegate before the asynchronous call below reads it.
            if (gy == null)
            {
                gy = new DelegateNextPlaybackSong(AyncPlaybackCallback);
            }
            DelegateNextPlaybackSong d = new DelegateNextPlaybackSong(AsyncSetNextPlaybackSong);
            // BeginInvoke on the delegate runs AsyncSetNextPlaybackSong on a thread-pool thread
            // and returns at once, with no callback and no EndInvoke.
            d.BeginInvoke(null, null);
        }

        private void AsyncSetNextPlaybackSong()
        {
            // Delegate.Target is the object of the last method in gy's invocation list. When that
            // object is a control that needs marshalling, the call is posted to its thread with
            // BeginInvoke; otherwise gy runs directly on the current worker thread. With the
            // default AyncPlaybackCallback, the target is this form, so the advance runs on the UI
            // thread.
            ISynchronizeInvoke s = gy.Target as ISynchronizeInvoke;
            if (s != null)
            {
                if (s.InvokeRequired)
                {
                    s.BeginInvoke(gy, null);
                    return;
                }
            }
            gy.Invoke();
        }

        private void AyncPlaybackCallback()
        {
            // The song may have been cleared between the asynchronous start and this point, so the
            // advance happens only if one is still loaded. It then plays at once.
            if (PlayerPanelInfo.IsReady)
            {
                this.SetNextPlaybackSong(true);
            }
        }

        /// <summary>
        /// Maps the player state to a row icon: both paused states give Pause, both playing states
        /// give Play, and any other state gives Min.
        /// </summary>
        private void SetPlayBackStatusIcon()
        {
            switch (_musicPlayer.PlayState)
            {
                case PlayState.Paused:
                case PlayState.ZapPaused:
                    SetPlayBackStatusIcon(IxdavoDataGridView.PlayStatus.Pause);
                    break;
                case PlayState.Playing:
                case PlayState.ZapPlaying:
                    SetPlayBackStatusIcon(IxdavoDataGridView.PlayStatus.Play);
                    break;
                case PlayState.Stopped:
                default:
                    SetPlayBackStatusIcon(IxdavoDataGridView.PlayStatus.Min);
                    break;
            }
        }

        /// <summary>
        /// Always clears every row icon first, then sets one only when the loaded song belongs to
        /// the list shown and its row is found. In library modes this needs TargetID 0 and the same
        /// playlist name. In target modes it needs TargetID equal to _songSelectParams.TargetDevice
        /// and the same name. Any other display mode leaves isDifferentPlaylist false, so the row
        /// lookup is still tried.
        /// </summary>
        private void SetPlayBackStatusIcon(IxdavoDataGridView.PlayStatus newStatus)
        {
            bool isDifferentPlaylist = false;
            if (PlayerPanelInfo.IsReady)
            {
                switch (filelist.DataGridView.DisplayMode)
                {
                    case DISPLAY_MODE.LIBRARY_ALLSONGS:
                    case DISPLAY_MODE.LIBRARY_PLAYLIST:
                    case DISPLAY_MODE.LIBRARY_ALLVIDEOS:
                        if (PlayerPanelInfo.TargetID == 0)
                        {
                            if (!IsSamePlaylistName(PlayerPanelInfo.PlaylistName, _songSelectParams.PlaylistName))
                            {
                                isDifferentPlaylist = true;
                            }
                        }
                        else
                        {
                            isDifferentPlaylist = true;
                        }
                        break;
                    case DISPLAY_MODE.TARGET_ALLSONGS:
                    case DISPLAY_MODE.TARGET_PLAYLIST:
                    case DISPLAY_MODE.TARGET_ALLVIDEOS:
                        if (PlayerPanelInfo.TargetID == _songSelectParams.TargetDevice)
                        {
                            if (!IsSamePlaylistName(PlayerPanelInfo.PlaylistName, _songSelectParams.PlaylistName))
                            {
                                isDifferentPlaylist = true;
                            }
                        }
                        else
                        {
                            isDifferentPlaylist = true;
                        }
                        break;
                }
                if (isDifferentPlaylist)
                {
                    filelist.DataGridView.ClearPlayBackStatus();
                }
                else
                {
                    filelist.DataGridView.ClearPlayBackStatus();
                    int rowIndex = filelist.DataGridView.GetRowIndexBySongId(PlayerPanelInfo.TargetID, PlayerPanelInfo.SongID, PlayerPanelInfo.ListSongId, false);
                    if (-1 != rowIndex)
                    {
                        // The row's LISTSONG_ID and its current index are written back to
                        // PlayerPanelInfo. The next and previous lookups pass RowIndex and
                        // ListSongId from there, so they start from the row's current position.
                        PlayerPanelInfo.ListSongId = (int)filelist.DataGridView.Rows[rowIndex].Cells["LISTSONG_ID"].Value;
                        PlayerPanelInfo.RowIndex = rowIndex;
                        filelist.DataGridView.SetPlayBackStatus(PlayerPanelInfo.TargetID, PlayerPanelInfo.SongID, PlayerPanelInfo.ListSongId, PlayerPanelInfo.RowIndex, newStatus);
                    }
                }
            }
            else
            {
                filelist.DataGridView.ClearPlayBackStatus();
            }
        }

        /// <summary>
        /// playbackRowIndex is set to -1 up front, so the caller sees -1 on every false return. In
        /// the listed modes only the playlist name is compared, not the target. Other modes go
        /// straight to the row lookup.
        /// </summary>
        private bool IsPlaybackSongInDisplayFileListView(ref int playbackRowIndex)
        {
            bool result = false;
            playbackRowIndex = -1;
            if (PlayerPanelInfo.IsReady)
            {
                switch (filelist.DataGridView.DisplayMode)
                {
                    case DISPLAY_MODE.LIBRARY_ALLSONGS:
                    case DISPLAY_MODE.LIBRARY_PLAYLIST:
                    case DISPLAY_MODE.LIBRARY_ALLVIDEOS:
                        if (!IsSamePlaylistName(PlayerPanelInfo.PlaylistName, _songSelectParams.PlaylistName))
                        {
                            return false;
                        }
                        break;
                    case DISPLAY_MODE.TARGET_ALLSONGS:
                    case DISPLAY_MODE.TARGET_PLAYLIST:
                    case DISPLAY_MODE.TARGET_ALLVIDEOS:
                        if (!IsSamePlaylistName(PlayerPanelInfo.PlaylistName, _songSelectParams.PlaylistName))
                        {
                            return false;
                        }
                        break;
                }

                int rowIndex = filelist.DataGridView.GetRowIndexBySongId(PlayerPanelInfo.TargetID, PlayerPanelInfo.SongID, PlayerPanelInfo.ListSongId, true);
                if (rowIndex != -1)
                {
                    playbackRowIndex = rowIndex;
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Walks the reorder list and advances rowIndex only past entries that are not Selected,
        /// then stops at the first entry matching the song id, the given list-song id and the
        /// PlaybackSong flag. For example, entries [selected, unselected, unselected-and-matching]
        /// give rowIndex 1. A null list changes nothing.
        /// </summary>
        private void UpdatePlaybackStatusIconInfoForPlaylistOrderChange(List<PlaylistRowOrderChaged> playlistOrderList, int playbackListId)
        {
            if (playlistOrderList == null)
            {
                return;
            }
            int rowIndex = 0;
            foreach (var playlistOrder in playlistOrderList)
            {
                if (playlistOrder.Selected)
                {
                    continue;
                }
                if ((PlayerPanelInfo.SongID == playlistOrder.SongId)
                    && (playbackListId == playlistOrder.ListSongId)
                    && (playlistOrder.PlaybackSong == true))
                {
                    // ListSongId is refreshed from the grid row at that position, and the icon
                    // there is then set from the current player state.
                    PlayerPanelInfo.ListSongId = (int)filelist.DataGridView.Rows[rowIndex].Cells["LISTSONG_ID"].Value;
                    IxdavoDataGridView.PlayStatus playStatus = IxdavoDataGridView.PlayStatus.Min;
                    switch (_musicPlayer.PlayState)
                    {
                        case PlayState.Playing:
                        case PlayState.ZapPlaying:
                            playStatus = IxdavoDataGridView.PlayStatus.Play;
                            break;
                        case PlayState.Paused:
                        case PlayState.ZapPaused:
                            playStatus = IxdavoDataGridView.PlayStatus.Pause;
                            break;
                        case PlayState.Stopped:
                        default:
                            playStatus = IxdavoDataGridView.PlayStatus.Min;
                            break;
                    }
                    filelist.DataGridView.SetPlayBackStatus(PlayerPanelInfo.TargetID, PlayerPanelInfo.SongID, PlayerPanelInfo.ListSongId, rowIndex, playStatus);
                    break;
                }
                rowIndex++;
            }
        }

        private void FileListDataGridView_OnColumnSorted_EventHandler(object sender, EventArgs e)
        {
            // After a column sort, the icon is placed again on the playing song's new row, and the
            // chosen sort is saved.
            SetPlayBackStatusIcon();
            SetSortedColumnSetting();
        }

        private void SetSortedColumnToFileList()
        {
            // The saved sort column and order are applied only while LockFileListViewSort has not
            // set the lock.
            if (_lockfileListViewSort == false)
            {
                string columnName = _userSettingAccesser.SortedColumnName;
                int sortidOrder = _userSettingAccesser.SortedOrder;
                this.filelist.DataGridView.SetSortedColumn(columnName, sortidOrder);
            }
        }

        private void SetSortedColumnSetting()
        {
            string columnName = null;
            int sortOrder = 0;
            // Saves only when the grid reports a sorted column. An unsorted grid leaves the
            // previously saved values in place.
            bool isSorted = filelist.DataGridView.GetSortedColumn(ref columnName, ref sortOrder);

            if (isSorted)
            {
                _userSettingAccesser.SortedColumnName = columnName;
                _userSettingAccesser.SortedOrder = sortOrder;
            }
        }

        private void ClearSortedColumnStting()
        {
            // Clears the saved sort by storing an empty column name and order 0.
            _userSettingAccesser.SortedColumnName = "";
            _userSettingAccesser.SortedOrder = 0;
        }

        private void LockFileListViewSort()
        {
            _lockfileListViewSort = true;
        }

        private void UnlockFileListViewSort()
        {
            _lockfileListViewSort = false;
        }

        private void LockFileListViewSortByConditions()
        {
            // The lock is taken only when the grid has no sorted column.
            if (filelist.DataGridView.SortedColumn == null)
            {
                LockFileListViewSort();
            }
        }

        /// <summary>
        /// A non-negative value is stored as the third slot of the int array under keys 1001 and 1,
        /// and the song is marked as user-set. A negative value removes the entry and clears the
        /// flag. For example, 45 stores MakeSongAttIntValue(0, 0, 45, 0), and -1 removes it. A
        /// database exception is shown in a message box, returns false and leaves the flag
        /// unchanged.
        /// </summary>
        private bool SetUserZapTimeToDataBase(string songId, int newZapTime)
        {
            bool result = false;
            try
            {
                int dummyX, dummyY, zapTime;
                GetZapTime(songId, out dummyX, out dummyY, out zapTime, MusicSommelierDataType.MusicSommelier);
                if (newZapTime >= 0)
                {
                    int[] attInts = SongAttTableColumnName.MakeSongAttIntValue(0, 0, newZapTime, 0);
                    _dbMaster.SetSongAtt(songId, 1001, 1, attInts, null);
                    PlayerPanelInfo.IsUserZapSetting = true;
                }
                else
                {
                    _dbMaster.SetSongAtt(songId, 1001, 1, null, null);
                    PlayerPanelInfo.IsUserZapSetting = false;
                }
                result = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                result = false;
            }
            return result;
        }

        private bool SetUserZapPlaybackTimeToDataBase(string songId, int newZapPlaybackTime)
        {
            bool result = false;
            try
            {
                // Only values from 5 to 60 other than 30 are stored under keys 1001 and 2; every
                // other value removes the entry. For example, 20 is stored, while 30, 4 and 90 are
                // removed, and the player then falls back to 30.
                if (5 <= newZapPlaybackTime && newZapPlaybackTime <= 60 && newZapPlaybackTime != 30)
                {
                    int[] attInts = SongAttTableColumnName.MakeSongAttIntValue(0, 0, 0, newZapPlaybackTime);
                    _dbMaster.SetSongAtt(songId, 1001, 2, attInts, null);
                }
                else
                {
                    _dbMaster.SetSongAtt(songId, 1001, 2, null, null);
                }
                result = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// The new status is NotFound when fileNotFound is true; otherwise it is Min or CantPlay,
        /// depending on whether the player accepts the row's FILE_NAME. The status is written to
        /// the master table (only when the lock is obtained) and to the grid's own data, and then
        /// the icon cell is redrawn. An index at or beyond the row count returns early.
        /// </summary>
        private void SetFileNotFoundIcon(int rowIndex, bool fileNotFound)
        {
            if (rowIndex >= filelist.DataGridView.Rows.Count)
            {
                return;
            }

            DataGridViewCellCollection cells = filelist.DataGridView.Rows[rowIndex].Cells;

            IxdavoDataGridView.PlayStatus status = IxdavoDataGridView.PlayStatus.NotFound;
            if (!fileNotFound)
            {
                if (_musicPlayer.IsPlayerAvailable((string)cells["FILE_NAME"].Value))
                {
                    status = IxdavoDataGridView.PlayStatus.Min;
                }
                else
                {
                    status = IxdavoDataGridView.PlayStatus.CantPlay;
                }
            }

            // The grid's data source may be a DataView or a DataTable. A table is reached through
            // its DefaultView, and any other source returns without changes.
            DataView dataView = filelist.DataGridView.DataSource as DataView;
            if (dataView == null)
            {
                DataTable dataTable = filelist.DataGridView.DataSource as DataTable;
                if (dataTable == null)
                {
                    return;
                }
                dataView = dataTable.DefaultView;
            }

            // The same rowIndex addresses both the grid row and the DataView entry, so the two
            // orders are expected to agree.
            DataRowView orgRow = dataView[rowIndex];
            string songId = (string)orgRow["SONG_ID"];
            // TryLock can return null when the lock is not obtained. using accepts a null
            // resource, and in that case only the master table update is skipped; the view row
            // below is still updated.
            using (IDisposable locker = _dbMaster.TryLock())
            {
                if (locker != null)
                {
                    DataTable table = _MasterDatabaseAccessor2.GetTable(_dbMaster, "T_SONG_MASTER");
                    DataRow playlistRow = table.Rows.Find(songId);
                    playlistRow.BeginEdit();
                    playlistRow["PLAY_STATUS"] = (int)status;
                    playlistRow.EndEdit();
                    // AcceptChanges commits the status edit, so the row is not left as a pending
                    // modification in the master table.
                    playlistRow.AcceptChanges();
                }
            }
            orgRow.BeginEdit();
            orgRow["PLAY_STATUS"] = (int)status;
            orgRow.EndEdit();
            // AcceptChanges on the whole table commits every pending change in it, not just the
            // edited row.
            dataView.Table.AcceptChanges();
            filelist.DataGridView.InvalidateCell(filelist.DataGridView.Rows[rowIndex].Cells["PLAY_STATUS_IMAGE"]);
        }

        private void StopPlaybackAfterPlaylistDeleted(uint targetId, string playlistName)
        {
            // Clears the player panel only when the loaded song came from the deleted playlist on
            // the same target.
            if (PlayerPanelInfo.IsReady && targetId == PlayerPanelInfo.TargetID && playlistName == PlayerPanelInfo.PlaylistName)
            {
                ClearPlayerPanelInfo();
                UpdatePlaybackButtonEnabled();
            }
        }

        private void StopPlaybackAfterTargetDeleted(uint targetId)
        {
            if (PlayerPanelInfo.IsReady && targetId == PlayerPanelInfo.TargetID)
            {
                ClearPlayerPanelInfo();
                UpdatePlaybackButtonEnabled();
            }
        }

        private void StopPlaybackAfterDynamincPlaylistChanged(uint targetId, string playlistName)
        {
            // Clears the player panel only when the loaded song's SONG_ID is no longer present in
            // the grid's DataTable. Single quotes are doubled for the filter expression, so an id
            // of O'Neil becomes 'O''Neil', and a null id is searched as empty. When the data
            // source is not a DataTable, nothing is checked.
            if (PlayerPanelInfo.IsReady && targetId == PlayerPanelInfo.TargetID && playlistName == PlayerPanelInfo.PlaylistName)
            {
                DataTable dataTable = filelist.DataGridView.DataSource as DataTable;
                if (dataTable != null)
                {
                    string escapedSongId = (PlayerPanelInfo.SongID ?? String.Empty).Replace("'", "''");
                    DataRow[] rows = dataTable.Select(String.Format("SONG_ID = '{0}'", escapedSongId));
                    if (rows == null || rows.Length == 0)
                    {
                        ClearPlayerPanelInfo();
                        UpdatePlaybackButtonEnabled();
                    }
                }
            }
        }

        public void PlaybackPlaylistNameChanged(uint targetId, string newPlaylistName, string oldPlaylistName)
        {
            // Keeps the loaded song linked to its playlist after a rename, so the playlist-name
            // comparisons used for next, previous and icons still match.
            if (PlayerPanelInfo.IsReady && targetId == PlayerPanelInfo.TargetID && oldPlaylistName == PlayerPanelInfo.PlaylistName)
            {
                PlayerPanelInfo.PlaylistName = newPlaylistName;
            }
        }

        private void FinalizeMusicPlayer()
        {
            // Only the current volume is saved to user settings here.
            _userSettingAccesser.Volume = playerPanel.Volume.NowVolumeValue;
        }

        private void PlaybackSuspendBeforeSynchronization()
        {
            // Only an actively playing song is paused, through PlaybackProcedure. The flag records
            // this, so the resume call knows to call PlaybackProcedure again, which continues from
            // Paused or ZapPaused.
            if(_musicPlayer.PlayState == PlayState.Playing || _musicPlayer.PlayState == PlayState.ZapPlaying)
            {
                _resumePlayback = true;
                this.PlaybackProcedure();
            }
        }

        private void PlaybackResumeAfterSynchronization()
        {
            if (_resumePlayback)
            {
                // The flag is cleared before resuming, so a second resume call does nothing.
                _resumePlayback = false;
                this.PlaybackProcedure();
            }
        }

        /// <summary>
        /// A negative index is ignored. Ok resets the player, loads the row, starts it and
        /// refreshes the buttons. FileNotFount and CantPlay leave the current state as it is.
        /// NoSong resets and clears the panel. The show-song button is refreshed for every
        /// non-negative index.
        /// </summary>
        private void PlaybackStartByIndex(int rowIndex)
        {
            if (rowIndex >= 0)
            {
                var sect = UpdatePlayerPanelInfo(rowIndex, PlaybackSearchDirection.None);
                switch (sect)
                {
                    case PlaybackSongReady.Ok:
                        ResetPlayback();
                        if (SetMusicFileInfoForPlayback())
                        {
                            PlaybackProcedure();
                            UpdatePlaybackButtonEnabled();
                        }
                        break;
                    case PlaybackSongReady.FileNotFount:
                    case PlaybackSongReady.CantPlay:
                        break;
                    case PlaybackSongReady.NoSong:
                        this.ResetPlayback();
                        ClearPlayerPanelInfo();
                        UpdatePlaybackButtonEnabled();
                        break;
                }

                UpdateShowPlaySongButtonEnabled();
            }
        }

        private void UpdatePlayerPanelDisplayForChangeFilteredView()
        {
            // Row icons are updated before StopPlaybackAfterRefreshView, and the button states are
            // refreshed after it.
            this.SetPlayBackStatusIcon();
            this.StopPlaybackAfterRefreshView();
            UpdatePlaybackButtonEnabled();
            UpdateShowPlaySongButtonEnabled();
        }

        private void UpdatePlayerPanelDisplay(string songName,
            string artistName,
            string albumName,
            string duration,
            Image albumArt)
        {
            playerView.AlbumArt.AlbumArt = albumArt;
            playerView.ArtistName.SetAlbumArtistName(albumName, artistName, ArtistAlbumDisplayTextType.ArtistName);
            playerView.TrackName.DisplayText = songName;
            // Convert.ToInt32 gives 0 for a null duration and throws FormatException for text that
            // is not a number. The current position is reset to 0 for the new song.
            playerView.TimeBar.TimeEnd = Convert.ToInt32(duration);
            playerView.TimeBar.TimeNow = 0;
        }
    }
}
