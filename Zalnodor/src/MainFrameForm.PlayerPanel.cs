/*
 * Connects the main form's player panel to a MusicPlayer. It hosts optional Windows Media Player
 * and QuickTime video controls in a collapsed split panel, and subscribes to player events that
 * drive the play/pause button, the status icon, the time bar and the automatic advance to the next
 * song. UpdatePlayerPanelInfo walks the file-list grid from a starting row to the first playable
 * song and fills PlayerPanelInfo. The time-bar handlers, context menus,
 * SetMusicFileInfoForPlayback and the show-song button then read and change that shared state. A
 * climax (zap) time edit is pushed to the player, the seek position and the database together.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Zalnodor.AppControls;
using Zalnodor.Controls;
using Zalnodor.DataManager;
using Zalnodor.Music.Database;
using Zalnodor.Music.Types;
using Zalnodor.Music.Player;
using Zalnodor.Music.File;
using Zalnodor.Utility;

namespace Zalnodor
{
	public partial class MainFrameForm : Form, IMessageFilter
	{
		/// <summary>
		/// Creates _musicPlayer, so it must run before any handler below touches it. If either
		/// video control throws COMException while being built, that control is removed, disposed
		/// and left null, and the rest of the setup still runs.
		/// </summary>
		private void InitionalizeMusicPlayer()
		{
			// video player
			splitTreeVideo.Panel2Collapsed = true;
			// Both video controls share this host panel, which starts collapsed, and each control
			// is created hidden.
			Control videoHost = splitTreeVideo.Panel2;
			try
			{
				this.videoWMP = new AxWMPLib.AxWindowsMediaPlayer();
				// These properties are set once the ActiveX handle exists, when the underlying COM
				// control is live.
				this.videoWMP.HandleCreated += (s, a) =>
				{
					videoWMP.uiMode = "none";
					videoWMP.windowlessVideo = true;
				};
				((System.ComponentModel.ISupportInitialize)videoWMP).BeginInit();
				this.videoWMP.Enabled = true;
				this.videoWMP.Visible = false;
				this.videoWMP.Location = new System.Drawing.Point(0, 0);
				this.videoWMP.Name = "videoWMP";
				// The control starts at the host's client size, and the Resize handler below keeps
				// the two in step afterwards.
				this.videoWMP.Size = videoHost.ClientSize;
				videoHost.Controls.Add(videoWMP);
				((System.ComponentModel.ISupportInitialize)videoWMP).EndInit();

				// Fix size
				videoHost.Resize += (s, a) =>
				{
					Control ctlHost = s as Control;
					if (ctlHost != null) { videoWMP.Size = ctlHost.ClientSize; }
				};

				// WMPWrapper gets its control through this factory, which returns this form's
				// instance whatever argument it is given.
				WMPWrapper.ControlBuilderInjection = (obj) => { return this.videoWMP; };
			}
			catch (COMException)
			{
				// The cleanup works whatever step failed, because the control may or may not have
				// been added to the host yet.
				if (videoWMP != null)
				{
					if (videoHost.Controls.Contains(videoWMP))
					{
						videoHost.Controls.Remove(videoWMP);
					}
					videoWMP.Dispose();
					videoWMP = null;
				}
			}
			// NOTE: quicktimeが未インストールの環境では初期化に失敗するのでcatchする
			if (QuicktimeRequire.IsQuickTimeRequire)
			{
				// Only tried when QuickTime is flagged as required, and the failure path mirrors
				// the WMP one.
				try
				{
					this.videoQT = new AxQTOControlLib.AxQTControl();
					this.videoQT.HandleCreated += (s, a) =>
					{
						this.videoQT.BorderStyle = QTOControlLib.BorderStylesEnum.bsNone;
						this.videoQT.FullScreenSizing = QTOControlLib.QTFullScreenSizingModeEnum.qtFullScreenScaleAspect;
						this.videoQT.Sizing = QTOControlLib.QTSizingModeEnum.qtMovieFitsControlMaintainAspectRatio;
						this.videoQT.MovieControllerVisible = false;
					};
					((System.ComponentModel.ISupportInitialize)videoQT).BeginInit();
					this.videoQT.Enabled = true;
					this.videoQT.Visible = false;
					this.videoQT.Location = new System.Drawing.Point(0, 0);
					this.videoQT.Name = "videoQT";
					this.videoQT.Size = videoHost.ClientSize;
					videoHost.Controls.Add(videoQT);
					((System.ComponentModel.ISupportInitialize)videoQT).EndInit();
					// QTWrapper receives the control only after EndInit has succeeded.
					QTWrapper.VideoControl = videoQT;

					// Fix size
					videoHost.Resize += (s, a) =>
					{
						Control ctlHost = s as Control;
						if (ctlHost != null) { videoQT.Size = ctlHost.ClientSize; }
					};
				}
				catch (COMException)
				{
					if (videoQT != null)
					{
						if (videoHost.Controls.Contains(videoQT))
						{
							videoHost.Controls.Remove(videoQT);
						}
						videoQT.Dispose();
						videoQT = null;
					}
				}
			}
			// music player
			_musicPlayer = new MusicPlayer();
			// The starting volume comes from the saved user setting and is shown on the panel's
			// volume control.
			int nVolume = _userSettingAccesser.Volume;
			this.playerPanel.Volume.NowVolumeValue = nVolume;

			// The intro-skip (climax playback) length is bounded to 5–60 seconds on the time bar.
			// The 30-second default used elsewhere falls inside this range.
			this.playerView.TimeBar.MaximumIntroSkipPlaybackTime = 60;
			this.playerView.TimeBar.MinimumIntroSkipPlaybackTime = 5;

			// Playerに関するイベントハンドラを登録する。
			_musicPlayer.OnPlayStateChanged +=
				(object sender, PlayStateChangedEventArgs e) =>
			{
				// 再生、停止反映処理
				switch (e.State)
				{
					// NotReady, Ready and Stopped all get the same UI: the button unchecked, the
					// Min icon and the Play tooltip.
					case PlayState.NotReady:
					case PlayState.Ready:
					case PlayState.Stopped:
					  playerPanel.ButtonPlayPause.Checked = false;
					  // NOTE:
					  //   再生停止時も状態アイコンは最小再生状態にしておく。
					  //   アイコン表示はMusicPlayerの再生位置を見るため。
					  //   マウスドラッグで再生位置を取得するのはこのコントローラなので、
					  //   ここで表示を行う。
					  SetPlayBackStatusIcon(IxdavoDataGridView.PlayStatus.Min);
                      playerPanel.toolTip.SetToolTip(playerPanel.ButtonPlayPause, Properties.Resources.String_Player_Play);
					  break;
					// The Zap states map to the same UI as ordinary pause and play.
					case PlayState.Paused:
					case PlayState.ZapPaused:
					  playerPanel.ButtonPlayPause.Checked = false;
					  SetPlayBackStatusIcon(IxdavoDataGridView.PlayStatus.Pause);
                      playerPanel.toolTip.SetToolTip(playerPanel.ButtonPlayPause, Properties.Resources.String_Player_Play);
					  break;
					case PlayState.Playing:
					case PlayState.ZapPlaying:
					  playerPanel.ButtonPlayPause.Checked = true;
					  SetPlayBackStatusIcon(IxdavoDataGridView.PlayStatus.Play);
                      playerPanel.toolTip.SetToolTip(playerPanel.ButtonPlayPause, Properties.Resources.String_Player_Plause);
					  break;
				}
			};
			// Only MediaEnded advances to the next song. Any other stop state just unchecks the
			// button and restores the Play tooltip.
			_musicPlayer.OnStopMusicPlayback +=
				(object sender, StopMusicPlaybackEventArgs e) =>
			{
					// 再生が終了した場合「SendMessage」経由でMusicPlayerから送られてくる。
				  // Stopした場合は直接、各コンポーネントの処理がこちらで実行される。
				if(e.State == PlaybackStopState.MediaEnded)
				{
					playerPanel.ButtonPlayPause.Checked = false;
					this.playerPanel.toolTip.SetToolTip(this.playerPanel.ButtonPlayPause, Zalnodor.Properties.Resources.String_Player_Play);
					NextPlayBack();
				}
				else
				{
					playerPanel.ButtonPlayPause.Checked = false;
					this.playerPanel.toolTip.SetToolTip(this.playerPanel.ButtonPlayPause, Zalnodor.Properties.Resources.String_Player_Play);
				}
			};
			// Duration and position are both copied on every change, so TimeEnd follows whatever
			// file is loaded.
			_musicPlayer.OnCurrentPositionChanged +=
				(object sender, CurrentPositionChangedEventArgs e) =>
			{
				playerView.TimeBar.TimeEnd = e.Duration;
				playerView.TimeBar.TimeNow = e.CurrentPosition;
			};
			// Any player error moves on to the next song and then refreshes the file list.
			_musicPlayer.OnErrorHappened +=
				(object sender, MusicLibraryType type, MusicLibraryError reason) =>
				{
					NextPlayBack();
					RefreshFileListView();
				};
			_musicPlayer.ChangePlayFileInfo += new EventHandler(this.OnChangePlayFileInfo);
			// NOTE: 時刻表示コントロールにツールチップをつける。
			this.playerPanel.toolTip.SetToolTip(this.playerView.TimeBar, Properties.Resources.String_ClimaxPositionGauge);
            this.playerPanel.toolTip.Popup += new PopupEventHandler(this.toolTipMainFrame_Popup);
			this.playerView.AlbumArt.AllowDrop = true;

      // NOTE: 時刻表示のコロンはCultureInfoに合わせて切り替える
      char nTimeSepChar = Utility.StringFunctions.GetTimeSeparateChar();
      // The culture's time separator picks the colon image. Only '.' swaps it; ':' and any other
      // character keep the default.
      switch (nTimeSepChar)
      {
        case ':':
          // Default image
          break;
        case '.':
          this.playerView.TimeBar.ColonImage = CommonImageResource.no_period;
          break;
      }
		}
		/// <summary>
		/// Returns false without touching the player when no song is ready or the file no longer
		/// exists on disk. Otherwise it passes the path, climax start, climax length, duration and
		/// current panel volume to the player and returns the player's result.
		/// </summary>
		private bool SetMusicFileInfoForPlayback()
		{
			if (!PlayerPanelInfo.IsReady) { return false; }
            if (!System.IO.File.Exists(PlayerPanelInfo.FilePath)) { return false; }
			bool Success = _musicPlayer.SetPlayFileInfo(
				PlayerPanelInfo.FilePath,
				PlayerPanelInfo.ZapTime,
				PlayerPanelInfo.ZapPlayTime,
				PlayerPanelInfo.Duration,
				this.playerPanel.Volume.NowVolumeValue);
      return Success;
		}

		/// <summary>
		/// The volume goes only to the player and the tooltip; the saved setting is not written
		/// here.
		/// </summary>
		private void PlayerPanel_Volume_OnVolumeChanged_EventHandler(object sender, VolumeChangedEvent volumeChanged)
		{
			_musicPlayer.Volume = volumeChanged.VolumeValue;
			this.playerPanel.toolTip.SetToolTip(this.playerPanel.Volume, this._musicPlayer.Volume.ToString());
			// No save to DB
		}
		private void PlayerPanel_Volume_MuteChanged_EventHandler(object sender, VolumeMuteEventArgs e)
		{
			_musicPlayer.VolumeMute = e.Mute;
		}

		/// <summary>
		/// Dragging the time bar seeks the player directly to the dragged time.
		/// </summary>
		private void PlayerPanel_TimeBar_OnDragTimeBarChanged_EventHandler(object sender, DragTimeBarEventArgs e)
		{
			_musicPlayer.SeekPosition = e.SeekTime;
		}
		/// <summary>
		/// At Start, PlaybackProcedure is called only while playing. At End it is called only while
		/// paused, after any new climax time has been applied.
		/// </summary>
		private void PlayerPanel_TimeBar_OnChangedClimaxTime_EventHandler(object sender, ChangedClimaxTimeEventArgs e)
		{
			switch (e.Action)
			{
				case ClimaxTimeChangedAction.Start:
					if (_musicPlayer.PlayState == PlayState.Playing || _musicPlayer.PlayState == PlayState.ZapPlaying)
					{
						PlaybackProcedure();
					}
					break;
				case ClimaxTimeChangedAction.End:
					// Only a changed climax time does work: the player's zap window is reset,
					// playback seeks to the new climax and the user value is stored under the
					// song's ID.
					if (e.ClimaxTime != PlayerPanelInfo.ZapTime)
					{
						PlayerPanelInfo.ZapTime = e.ClimaxTime;
						_musicPlayer.ChangeZapTime(e.ClimaxTime, PlayerPanelInfo.ZapPlayTime);
						_musicPlayer.SeekPosition = e.ClimaxTime;
						SetUserZapTimeToDataBase(PlayerPanelInfo.SongID, e.ClimaxTime);
					}
					// The panel volume is reapplied on every End, even when the time did not
					// change.
					_musicPlayer.Volume = playerPanel.Volume.NowVolumeValue;
					if (_musicPlayer.PlayState == PlayState.Paused || _musicPlayer.PlayState == PlayState.ZapPaused)
					{
						PlaybackProcedure();
					}
					break;
				case ClimaxTimeChangedAction.Changing:
					// While dragging, the tooltip shows the candidate climax time as a localized
					// duration.
					string Time = StringFunctions.FormatLocalizedDuration2(e.ClimaxTime);
					this.playerPanel.toolTip.SetToolTip(this.playerView.TimeBar, Time);
					break;
			}
		}

		/// <summary>
		/// Puts back the default gauge tooltip, which Changing events overwrite with times.
		/// </summary>
		private void PlayerPanel_TimeBar_OnClimaxArrowButtonHovered_EventHandler(object sender, ClimaxPositionGaugeHoverEventArgs e)
		{
      if (e.ToolTipDisplayed)
			{
				this.playerPanel.toolTip.SetToolTip(this.playerView.TimeBar, Properties.Resources.String_ClimaxPositionGauge);
			}
		}

		private void PlayerPanel_TimeBar_OnChangedClimaxPlaybackTime_EventHandler(object sender, ChangedClimaxPlaybackTimeEventArgs e)
		{
			switch (e.Action)
			{
				case ClimaxTimeChangedAction.Start:
					if (_musicPlayer.PlayState == PlayState.Playing || _musicPlayer.PlayState == PlayState.ZapPlaying)
					{
						PlaybackProcedure();
					}
					break;
				case ClimaxTimeChangedAction.End:
					// Unlike the climax handler, the volume reapply and the resume happen only
					// when the playback length actually changed.
					if (PlayerPanelInfo.ZapPlayTime != e.ClimaxPlaybackTime)
					{
						PlayerPanelInfo.ZapPlayTime = e.ClimaxPlaybackTime;
						_musicPlayer.ChangeZapTime(PlayerPanelInfo.ZapTime, e.ClimaxPlaybackTime);
						_musicPlayer.SeekPosition = PlayerPanelInfo.ZapTime;
						SetUserZapPlaybackTimeToDataBase(PlayerPanelInfo.SongID, e.ClimaxPlaybackTime);
						_musicPlayer.Volume = playerPanel.Volume.NowVolumeValue;
						if (_musicPlayer.PlayState == PlayState.Paused || _musicPlayer.PlayState == PlayState.ZapPaused)
						{
							PlaybackProcedure();
						}
					}
					break;
				case ClimaxTimeChangedAction.Changing:
				case ClimaxTimeChangedAction.MouseDown:
					// Shows the climax playback length in seconds through the resource format
					// string.
					string Time = string.Format(Zalnodor.Properties.Resources.String_Format_Seconds, e.ClimaxPlaybackTime);
					this.playerPanel.toolTip.SetToolTip(this.playerView.TimeBar, Time);
					break;
			}
		}

		private void contextMenu_ClimaxTime_Opening(object sender, CancelEventArgs e)
		{
			// Undo is enabled only when the current climax differs from the value loaded from
			// MusicSommelier data in UpdatePlayerPanelInfo.
			if (PlayerPanelInfo.ZapTime != PlayerPanelInfo.OriginalZapTime)
			{
				contextMenu_ClimaxTime_Undo.Enabled = true;
			}
			else
			{
				contextMenu_ClimaxTime_Undo.Enabled = false;
			}
		}
		private void contextMenu_ClimaxTime_Undo_Click(object sender, EventArgs e)
		{
			PlayerPanelInfo.ZapTime = PlayerPanelInfo.OriginalZapTime;
			this.playerView.TimeBar.TimeClimax = PlayerPanelInfo.OriginalZapTime;
			// Local state gets the original value, while the database receives -1 instead of a
			// time.
			SetUserZapTimeToDataBase(PlayerPanelInfo.SongID, -1); // NOTE: デフォルトにはZapTime
			// The player is updated after PlayerPanelInfo, so the zap window and the seek both use
			// the restored time.
			_musicPlayer.ChangeZapTime(PlayerPanelInfo.ZapTime, PlayerPanelInfo.ZapPlayTime);
			_musicPlayer.SeekPosition = PlayerPanelInfo.ZapTime;
			// NOTE: 一時停止中にクライマックス移動したら再生する
			if (_musicPlayer.PlayState == PlayState.Paused ||
				_musicPlayer.PlayState == PlayState.Stopped ||
				_musicPlayer.PlayState == PlayState.ZapPaused)
			{
				// Stopped is included here, unlike the time-bar End handlers, so undo also starts
				// playback from a stop.
				PlaybackProcedure();
			}
		}
		private void contextMenu_IntroSkipTime_Undo_Click(object sender, EventArgs e)
		{
			// 30 seconds matches the fallback in UpdatePlayerPanelInfo and the value the Opening
			// handler compares against.
			PlayerPanelInfo.ZapPlayTime = 30;
			this.playerView.TimeBar.TimeClimaxPalyback = 30;
			SetUserZapPlaybackTimeToDataBase(PlayerPanelInfo.SongID, -1); // NOTE: デフォルトは30秒
			_musicPlayer.ChangeZapTime(PlayerPanelInfo.ZapTime, PlayerPanelInfo.ZapPlayTime);
			_musicPlayer.SeekPosition = PlayerPanelInfo.ZapTime;
			// NOTE: 一時停止中にクライマックス移動したら再生する
			if (_musicPlayer.PlayState == PlayState.Paused ||
				_musicPlayer.PlayState == PlayState.Stopped ||
				_musicPlayer.PlayState == PlayState.ZapPaused)
			{
				PlaybackProcedure();
			}
		}
		private void contextMenu_IntroSkipTime_Opening(object sender, CancelEventArgs e)
		{
			// Every item is cast to ToolStripMenuItem, and only the item with the undo name is
			// toggled.
			foreach (ToolStripMenuItem menuItem in contextMenu_IntroSkipTime.Items)
			{
				if (menuItem.Name == "contextMenu_IntroSkipTime_Undo")
				{
					if (PlayerPanelInfo.ZapPlayTime != 30)
					{
						menuItem.Enabled = true;
					}
					else
					{
						menuItem.Enabled = false;
					}
				}
			}
		}
		/// <summary>
		/// Resets the player and returns the row status icon to Min.
		/// </summary>
		private void ResetPlayback()
		{
			_musicPlayer.Reset();
            SetPlayBackStatusIcon(IxdavoDataGridView.PlayStatus.Min);
		}
		/// <summary>
		/// The chart map is enabled only when a song is loaded and MusicSommelier climax data was
		/// found for it.
		/// </summary>
		private void UpdateChartMap()
		{
			if (PlayerPanelInfo.IsReady)
			{
				if (PlayerPanelInfo.IsZapReady)
				{
          SetValueToChartMap(PlayerPanelInfo.ValueX, PlayerPanelInfo.ValueY);
					EnableChartMap(true);
				}
				else
				{
          EnableChartMap(false);
				}
			}
			else
			{
				EnableChartMap(false);
			}
		}
    private void SetValueToChartMap(int valueX, int valueY)
    {
      // Stored values are scaled by 1/1000; for example, 500 becomes 0.5f.
      float floatValueX = (float)valueX / 1000f;
      float floatValueY = (float)valueY / 1000f;
    }
		private void EnableChartMap(bool enabled)
		{
		}
		/// <summary>
		/// Brings the playing song into view. It derives a playlist key for the selected tree node
		/// and compares it with PlayerPanelInfo. If they match and the node is current, the song is
		/// shown at once. Otherwise a one-shot handler is queued on
		/// _onAfterDelayUpdateFileListView, and the tree selection is moved to the playing song's
		/// node, whose delayed list refresh then runs the handler.
		/// </summary>
		private void BbuttonShowSong_Click_EventHandler(object sender, EventArgs e)
		{
			if (PlayerPanelInfo.IsReady)
			{
				// The selected node is assumed to be a IxdavoLibraryTargetTreeNode; any other
				// node type gives null and the next line throws.
				IxdavoLibraryTargetTreeNode node = this.libraryTargetTreeView.SelectedNode as IxdavoLibraryTargetTreeNode;
				string playlistName = node.Text;

				// NOTE: ALLSONGSの表示もとに戻す前に再生曲を表示させるのでこのようになる。
				//       PlaylistでないものはPlaylistName == "" or "\t"という風に設定されているので、
				//       それも考慮して戻してやっている。
				//       ちょっと微妙だけど、そういうテーブル構成になっているので仕方ないかな…。
				switch (node.Type)
				{
					case IxdavoLibraryTargetTreeViewNodeType.Library:
					case IxdavoLibraryTargetTreeViewNodeType.LibraryAllSongs:
					case IxdavoLibraryTargetTreeViewNodeType.TargetAllSongs:
						// Uses the same key convention as PlayerPanelInfo.PlaylistName: "" for
						// all-songs nodes and "\t" for all-videos nodes. Target and VideoCategory
						// nodes keep their text.
						playlistName = "";
						break;
					case IxdavoLibraryTargetTreeViewNodeType.LibraryAllVideos:
					case IxdavoLibraryTargetTreeViewNodeType.TargetAllVideos:
						playlistName = "\t";
						break;
					case IxdavoLibraryTargetTreeViewNodeType.Target:
					case IxdavoLibraryTargetTreeViewNodeType.VideoCategory:
						// No adjustment.
						break;
				}

				{
					// NOTE: ローカルクロージャなので最初にdelegateを明示しておく
					SubDelegate showPlaybackSong = () =>
					{
						// NOTE: 再生曲が表示対象になるように表示設定を戻す
						//       アーティスト選択、アルバム選択、検索文字列、先頭列ソートは常にリセットされる
						filelist.ArtistListBox.SelectAll();
						filelist.AlbumListBox.SelectAll();
						// Clears the search text through the delete button's handler, so a filter
						// cannot hide the playing row.
						SearchBar_DeleteButton_Click_EventHandler(this, EventArgs.Empty);
						// 再生曲を表示する
						if (filelist.DataGridView.ShowPlaybackSong(
						  PlayerPanelInfo.TargetID,
						  PlayerPanelInfo.SongID,
						  PlayerPanelInfo.ListSongId,
						  PlayerPanelInfo.RowIndex))
						{
							filelist.DataGridView.Focus();
						}
					};
				
					// Same target and same key means the list is built from the same source as the
					// playing song.
					if (PlayerPanelInfo.TargetID == node.TargetID &&
						PlayerPanelInfo.PlaylistName == playlistName)
					{
						// NOTE: プレイリストかつ選択ノードが違う、リストの内容が時刻ソート等で違う
						if (node != _selectedTargetNode)
						{
							// The handler unsubscribes itself before running, so it fires once on
							// the next delayed list update.
							SubDelegate delayHandler = null;
							delayHandler = () =>
								{
									_onAfterDelayUpdateFileListView -= delayHandler;
									showPlaybackSong();
								};
							_onAfterDelayUpdateFileListView += delayHandler;
							// Returns before the tree selection code below, because the selected
							// node already matches the playing song's source.
							return;
						}
						else
						{
							showPlaybackSong(); return;
						}
					}
					else
					{
						// NOTE: DelayUpdateが動作してから実行しないと、元に戻らない。
						SubDelegate delayHandler = null;
						// The handler is registered before the tree selection changes below, so it
						// is in place when the resulting delayed update completes.
						delayHandler = () =>
							{
								_onAfterDelayUpdateFileListView -= delayHandler;
								showPlaybackSong();
							};
						_onAfterDelayUpdateFileListView += delayHandler;
					}
				}

				// 表示しているタグを先に再生中のものに合わせておく
				switch (PlayerPanelInfo.PlaylistName)
				{
					// TargetID 0 selects the library-wide node; any other ID selects that target's
					// own node.
					case "":
						// NOTE: 全曲表示しているノードを探して選択する
						if (PlayerPanelInfo.TargetID == 0)
						{
							this.libraryTargetTreeView.SelectedNode = this.libraryTargetTreeView.GetLibraryAllSongsNode();
						}
						else
						{
							this.libraryTargetTreeView.SelectTargetAllSongs(PlayerPanelInfo.TargetID);
						}
						break;
					case "\t":
						// NOTE: 全動画表示しているノードを探して選択する
						if (PlayerPanelInfo.TargetID == 0)
						{
							this.libraryTargetTreeView.SelectedNode = this.libraryTargetTreeView.GetLibraryAllVideosNode();
						}
						else
						{
							this.libraryTargetTreeView.SelectTargetAllVideos(PlayerPanelInfo.TargetID);
						}
						break;
					default:
						// NOTE: プレイリスト入力タブを探して選択する
						this.libraryTargetTreeView.SelectPlaylist(PlayerPanelInfo.TargetID, PlayerPanelInfo.PlaylistName);
						break;
				}
			}
		}
		private void UpdateShowPlaySongButtonEnabled()
		{
			if (PlayerPanelInfo.IsReady)
			{
				playerPanel.ButtonShowSong.Enabled = true;
			}
			else
			{
				playerPanel.ButtonShowSong.Enabled = false;
			}
		}
		/// <summary>
		/// Starting at rowIndex, checks each row for an existing file, a supported format, readable
		/// tags and a database record, and stops at the first row that passes all four. A failed
		/// row steps by the direction until the grid edge. It returns the status of the last row
		/// examined; e.g. forward from row 3, where row 3's file is missing and row 4 passes, info
		/// comes from row 4 and Ok is returned. With any other direction, only one row is tried.
		/// </summary>
		private PlaybackSongReady UpdatePlayerPanelInfo(int rowIndex, PlaybackSearchDirection playbackDirection)
		{
			bool isEnableSearchContinue = false;
			PlaybackSongReady issueKind = PlaybackSongReady.NoSong;
			// A start row past the end returns NoSong and leaves PlayerPanelInfo untouched.
			if (filelist.DataGridView.Rows.Count <= rowIndex) { return PlaybackSongReady.NoSong; }
			do
			{
				// 指定された行を取得する
				DataGridViewRow dr = filelist.DataGridView.Rows[rowIndex];
				// 指定された行から再生に必要な情報を取り出す
				ManagedFilePath filePath = new ManagedFilePath((string)dr.Cells["IMPORT_FOLDER"].Value);
				string contentsFolderPath = _managedPathContext.GetRealPath(filePath);
				// The full path is the real folder behind the managed import path, a backslash,
				// and the file name.
				contentsFolderPath = contentsFolderPath + @"\" + (string)dr.Cells["FILE_NAME"].Value;
				if (System.IO.File.Exists(contentsFolderPath))
				{
					// NOTE: プレイヤーが対応しているフォーマットかどうかチェック
					if(_musicPlayer.IsPlayerAvailable((string)dr.Cells["FILE_NAME"].Value) == false)
					{
						// 再生できないフォーマット
						SetFileNotFoundIcon(rowIndex, false);
						// An unsupported format is CantPlay, and the row's not-found icon is
						// cleared, not set.
						issueKind = PlaybackSongReady.CantPlay;
					}
					else
					{
					string songID = (string)dr.Cells["SONG_ID"].Value; //行よりSongIDを取得(ライブラリに登録したSongIDを取得)
					uint targetID = filelist.DataGridView.NowTargetID;
					string masterSongId = (string)dr.Cells["MASTER_SONG_ID"].Value;
					int duration = (int)dr.Cells["DURATION"].Value;
					int listSongId = (int)dr.Cells["LISTSONG_ID"].Value;

					string SeekSongId = songID;
					int valueX = 0;
					int valueY = 0;
					int zapTime = 0;
					int zapPlayTime = 0;

					// メタ情報をヘッダから取得してみて、ファイルが正しいかを判定する
					ISongInfo songInfo = _dbMaster.FindSongByID(targetID, songID);
					ISongInfo songInfoFromFile = null;
					// Any MusicFileException while reading tags leaves songInfoFromFile null,
					// which is then treated as CantPlay.
					try
					{
						List<ISongFile> songFile = SongFinder.find(contentsFolderPath);
						if (0 < songFile.Count)
						{
							songInfoFromFile = songFile[0].readSongInfo();
						}
					}
					catch (MusicFileException) { }

					if (songInfoFromFile == null) // ファイルにメタ情報が書き込まれていなかったら
					{
						SetFileNotFoundIcon(rowIndex, false);
						issueKind = PlaybackSongReady.CantPlay;
					}
					else if (songInfo != null)
					{
						// 再生情報欄に情報を書き込んでいく
						if (PlayerPanelInfo.SongID != songID)
						{
							// NOTE: 曲が変わった
							this.playerView.ArtistName.SetAlbumArtistName(songInfo.ALBUM_NAME, songInfo.ARTIST_NAME, ArtistAlbumDisplayTextType.ArtistName);
							// Artist and track text are rewritten only when the song ID changes,
							// but the art caption is always refreshed from the track text.
							this.playerView.TrackName.DisplayText = songInfo.SONG_NAME;
						}
						this.playerView.AlbumArt.Caption = playerView.TrackName.DisplayText;
						if (songInfo.PICT_ID != null)
						{
							this.playerView.AlbumArt.AlbumArt = songInfo.PICT_ID.CreateBitmap();
						}
						else
						{
							this.playerView.AlbumArt.AlbumArt = null;
						}
						// These fields are written only for a passing row, so a search that finds
						// nothing keeps the previous song's info.
						PlayerPanelInfo.SongID = songID;
						PlayerPanelInfo.TargetID = targetID;
						PlayerPanelInfo.MasterSongID = masterSongId;
						PlayerPanelInfo.Duration = duration;
						PlayerPanelInfo.FilePath = contentsFolderPath;
						PlayerPanelInfo.ListSongId = listSongId;
						PlayerPanelInfo.RowIndex = rowIndex;

						// クライマックスタイム情報の読み込み
						MusicSommelierDataType sommelierType =
							GetZapTime(SeekSongId, out valueX, out valueY, out zapTime, MusicSommelierDataType.MusicSommelier);
						// MusicSommelier data sets both the current and the original climax.
						// OriginalZapTime is what the climax undo restores and compares against.
						if (MusicSommelierDataType.MusicSommelier == sommelierType)
						{
							PlayerPanelInfo.ValueX = valueX;
							PlayerPanelInfo.ValueY = valueY;
							PlayerPanelInfo.ZapTime = zapTime;
							PlayerPanelInfo.OriginalZapTime = zapTime;
							PlayerPanelInfo.IsZapReady = true;
						}
						else
						{
							PlayerPanelInfo.ValueX = 0;
							PlayerPanelInfo.ValueY = 0;
							PlayerPanelInfo.ZapTime = 0;
							PlayerPanelInfo.OriginalZapTime = 0;
							PlayerPanelInfo.IsZapReady = false;
						}
						// ユーザ情報の読み込み
						sommelierType =
							GetZapTime(SeekSongId, out valueX, out valueY, out zapTime, MusicSommelierDataType.UserData);
						// A stored user value overrides ZapTime but not OriginalZapTime, so the
						// undo item becomes enabled whenever the two differ.
						if (MusicSommelierDataType.UserData == sommelierType)
						{
							PlayerPanelInfo.ZapTime = zapTime;
							PlayerPanelInfo.IsUserZapSetting = true;
						}
						else
						{
							PlayerPanelInfo.IsUserZapSetting = false;
						}

						// ユーザ情報の読み込み
						if (GetZapPlaybackTime(SeekSongId, out zapPlayTime))
						{
							PlayerPanelInfo.ZapPlayTime = zapPlayTime;
						}
						else
						{
							// With no stored intro-skip length, 30 seconds is used.
							PlayerPanelInfo.ZapPlayTime = 30;
						}

						playerView.TimeBar.TimeEnd = duration;
						playerView.TimeBar.TimeClimax = PlayerPanelInfo.ZapTime;
						playerView.TimeBar.TimeClimaxPalyback = PlayerPanelInfo.ZapPlayTime;
						// With the zap playback button checked, the bar starts at the climax;
						// otherwise it starts at 0.
						if (playerPanel.ButtonZapPlaybackChange.Checked)
						{
							playerView.TimeBar.TimeNow = PlayerPanelInfo.ZapTime;
						}
						else
						{
							playerView.TimeBar.TimeNow = 0;
						}
						// クライマックス変更許可
						switch (filelist.DataGridView.DisplayMode)
						{
							// Each listed mode allows climax editing and records the same key
							// BbuttonShowSong compares: "" for all songs, "\t" for all videos, and
							// the selected playlist name for playlist modes. Other modes leave
							// both values as they were.
							case DISPLAY_MODE.LIBRARY_ALLSONGS:
								PlayerPanelInfo.PlaylistName = "";
								playerView.TimeBar.AllowClimaxChange = true;
								break;
							case DISPLAY_MODE.LIBRARY_PLAYLIST:
								PlayerPanelInfo.PlaylistName = _songSelectParams.PlaylistName;
								playerView.TimeBar.AllowClimaxChange = true;
								break;
							case DISPLAY_MODE.TARGET_ALLSONGS:
								PlayerPanelInfo.PlaylistName = "";
								playerView.TimeBar.AllowClimaxChange = true;
								break;
							case DISPLAY_MODE.TARGET_PLAYLIST:
								PlayerPanelInfo.PlaylistName = _songSelectParams.PlaylistName;
								playerView.TimeBar.AllowClimaxChange = true;
								break;
							case DISPLAY_MODE.LIBRARY_ALLVIDEOS:
								PlayerPanelInfo.PlaylistName = "\t";
								playerView.TimeBar.AllowClimaxChange = true;
								break;
							case DISPLAY_MODE.TARGET_ALLVIDEOS:
								PlayerPanelInfo.PlaylistName = "\t";
								playerView.TimeBar.AllowClimaxChange = true;
								break;
						}
						// 行をチェックする
						isEnableSearchContinue = true;
						// A passing row clears its not-found icon, and the Ok status ends the
						// loop.
						SetFileNotFoundIcon(rowIndex, false);
						issueKind = PlaybackSongReady.Ok;
					}
					else
					{
						SetFileNotFoundIcon(rowIndex, true);
						issueKind = PlaybackSongReady.FileNotFount;
					}
					}
				}
				else
				{
					SetFileNotFoundIcon(rowIndex, true);
					issueKind = PlaybackSongReady.FileNotFount;
				}
				// 前後の曲を検索して、見つかるまで探す
				if (false == isEnableSearchContinue)
				{
					// A failed row moves one step, and the loop condition stops at either edge of
					// the grid.
					if (PlaybackSearchDirection.Forward == playbackDirection) { ++rowIndex; }
					else if (PlaybackSearchDirection.Backward == playbackDirection) { --rowIndex; }
					else { break; }
				}
			}
			while (!isEnableSearchContinue && filelist.DataGridView.Rows.Count > rowIndex && rowIndex >= 0);
			// The chart map is refreshed only on success; any failure disables it.
			if (PlaybackSongReady.Ok == issueKind)
			{
				UpdateChartMap();
			}
			else
			{
				EnableChartMap(false);
			}
			return issueKind;
		}
		/// <summary>
		/// Resets the player and the shown song state after the song disappears. TimeClimax -1
		/// marks no climax, and climax editing is turned off. The show-song button is updated last,
		/// once the info fields are cleared.
		/// </summary>
		private void ClearPlayerPanelInfo()
		{
			_musicPlayer.Reset(); // NOTE: 曲が消えたので、プレイヤーをリセット
			playerView.ArtistName.SetAlbumArtistName(string.Empty, string.Empty, ArtistAlbumDisplayTextType.ArtistName);
			playerView.TrackName.DisplayText = "";
			playerView.AlbumArt.AlbumArt = null;
			playerView.TimeBar.TimeClimax = -1; // NOTE: クライマックススイッチ初期化でTimeBarは見た目更新される。
			playerView.TimeBar.TimeNow = 0;
			playerView.TimeBar.TimeEnd = 0;
			playerView.TimeBar.AllowClimaxChange = false; // NOTE: TimeBarのクライマックスポイント編集不可にする。
			PlayerPanelInfo.SongID = null;
			PlayerPanelInfo.MasterSongID = null;
			PlayerPanelInfo.PlaylistName = null;
			// UInt32.MinValue is 0, the same ID the show-song logic treats as the library itself.
			PlayerPanelInfo.TargetID = UInt32.MinValue;
			PlayerPanelInfo.IsZapReady = false;
			SetPlayBackStatusIcon(); // NOTE: NotReadyになる
			EnableChartMap(false);
			UpdateShowPlaySongButtonEnabled();
		}
	} // End of class
} // End of namespace
