/*
 * Keeps the main window's song views, playlists and edit menu in step with the song database.
 * Auto-complete requests from the smart playlist and property editors come in as events and are
 * answered from a sorted, de-duplicated column of a filtered song view. Default smart playlists
 * are built as property objects and written to the database through AddDynamicPlaylist, which then
 * moves the selection back to the target's all-songs view. The refresh methods rebuild the artist
 * list, album list and file grid in that order, because the artist refresh can rewrite
 * _songFilterParams and refresh _songSnapshot, which the album list and grid then read. A message
 * filter catches mouse input over the video controls and forwards wheel messages to the control
 * under the pointer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.Serialization.Formatters.Soap;
using System.Windows.Forms;
using Zalnodor.Common;
using Zalnodor.Controls;
using Zalnodor.Music.Database;
using Zalnodor.Music.Types;
using Zalnodor.Properties;
using Zalnodor.Utility;
using Zalnodor.Win32;
namespace Zalnodor
{
	public partial class MainFrameForm : System.Windows.Forms.Form, System.Windows.Forms.IMessageFilter
	{
		/// <summary>
		/// Undoes a LockRowSelectionChangingState call on the grid with the same
		/// rollback-then-unlock pair that RefreshFileListView uses at its end.
		/// </summary>
		private void UnlockRowSelection()
		{
			filelist.DataGridView.RollbackRowSelectionChangingState();
			filelist.DataGridView.UnlockRowSelectionChangingState();
		}

		private void SmartPlaylist_AutoCompleteDataRequested(object sender, SmartPlaylistAutoCompleteDataRequestEventArgs e)
		{
			// Targets with no case below keep None, and GetAutoCompleteData sets no sort column
			// for None, so the editor gets an empty list.
			AutoCompleteDataType type = AutoCompleteDataType.None;
			switch (e.SmartPlaylistTarget)
			{
				case SmartPlaylistTarget.ARTIST_NAME: type = AutoCompleteDataType.AritstName; break;
				case SmartPlaylistTarget.ALBUM_NAME: type = AutoCompleteDataType.AlbumName; break;
				case SmartPlaylistTarget.GENRE_NAME: type = AutoCompleteDataType.GenreName; break;
				case SmartPlaylistTarget.PUBLISHER: type = AutoCompleteDataType.Publisher; break;
				case SmartPlaylistTarget.WRITER_NAME: type = AutoCompleteDataType.WritterName; break;
				case SmartPlaylistTarget.COMPOSER_NAME: type = AutoCompleteDataType.ComposerName; break;
			}
			// An empty playlist name asks for the library-wide view, so suggestions come from all
			// library songs, not from the playlist being edited.
			e.AutoCompleteDataList = GetAutoCompleteData("", type);
		}

		#region 自动补完関連
		/// <summary>
		/// Returns the distinct non-empty values of one column, or of two for ArtistAndComposer,
		/// from the filtered view of target 0 and the given playlist. Case is ignored when removing
		/// duplicates, and the first casing met in sort order is kept. For example, rows "Queen",
		/// "queen" and "" give the single entry "Queen".
		/// </summary>
		private System.Collections.Generic.List<string> GetAutoCompleteData(string playlistName, AutoCompleteDataType autoCompleteType)
		{
			var list = new System.Collections.Generic.List<string>();
			using (var dv = _dbMaster.CreateCustomFilteredView(0, playlistName, null, null))
			{
				// arr[0] holds the column to read and arr[1] an optional second column; an arr[0]
				// left empty means the type has no column, and the method returns an empty list.
				var arr = new string[] { string.Empty, string.Empty };
				switch (autoCompleteType)
				{
					case AutoCompleteDataType.SongName: dv.Sort = arr[0] = "SONG_NAME"; break;
					case AutoCompleteDataType.AritstName: dv.Sort = arr[0] = "ARTIST_NAME"; break;
					case AutoCompleteDataType.AlbumName: dv.Sort = arr[0] = "ALBUM_NAME"; break;
					case AutoCompleteDataType.GenreName: dv.Sort = arr[0] = "GENRE_NAME"; break;
					case AutoCompleteDataType.TrackNo: dv.Sort = arr[0] = "ALBUM_TRACK"; break;
					case AutoCompleteDataType.Year: dv.Sort = arr[0] = "YEAR"; break;
					case AutoCompleteDataType.Publisher: dv.Sort = arr[0] = "PUBLISHER"; break;
					case AutoCompleteDataType.WritterName: dv.Sort = arr[0] = "WRITER_NAME"; break;
					case AutoCompleteDataType.ComposerName: dv.Sort = arr[0] = "COMPOSER_NAME"; break;
					case AutoCompleteDataType.ArtistAndComposer:
						// Only the artist column decides the view order, but both columns are read
						// for each row below.
						dv.Sort = "ARTIST_NAME";
						arr[0] = "ARTIST_NAME";
						arr[1] = "COMPOSER_NAME";
						break;
				}
				if (!string.IsNullOrEmpty(arr[0]))
				{
					// Holds lower-cased copies of the values already added, while list keeps the
					// original casing for display.
					var set = new System.Collections.Generic.List<string>();
					int colCount = (string.IsNullOrEmpty(arr[1])) ? 1 : 2;
					for (int i = 0; i < dv.Count; i++)
					{
						for (int j = 0; j < colCount; j++)
						{
							string val = dv[i][arr[j]].ToString();
							if (!string.IsNullOrEmpty(val) && (!set.Contains(val.ToLower())))
							{
								set.Add(val.ToLower());
								list.Add(val);
							}
						}
					}
					// The view was sorted for the scan, but with two columns the values
					// interleave, so the result is sorted again.
					list.Sort();
				}
			}
			return list;
		}

		private void Property_AutoCompleteDataRequested(object sender, PropertyAutoCompleteDataRequestArgs e)
		{
			// A single tab as the playlist name makes the lookup use the video view when the
			// selected tree node is a video node, and the library view ("") otherwise.
			e.AutoCompleteDataList = GetAutoCompleteData((nodeIsVideo(_selectedTargetNode) ? "	" : ""), e.AutoCompleteDataType);
		}

		/// <summary>
		/// Creates three smart playlists on the target. The names array and the types array are
		/// matched by position, so both must keep the same order and length.
		/// </summary>
		private void CreateDefaultPaylists(ITargetDevice target)
		{
			if ((object)target == null)
			{
				throw new ArgumentNullException("target");
			}

			var playlistNames = new string[] { Resources.String_DefaultPlaylist_LatestResisteredSongs,
				Resources.String_DefaultPlaylist_LatestReleasedSongs,
				Resources.String_DefaultPlaylist_FavariteSongs };
			var playlistTypes = new DefaultSmartPlaylistTypes[]
				{
					DefaultSmartPlaylistTypes.LatestResisteredSongs,
					DefaultSmartPlaylistTypes.LatestReleasedSongs,
					DefaultSmartPlaylistTypes.FavariteSongs
				};
			int idx = 0;
			foreach (var type in playlistTypes)
			{
				var prop = this.GetSmartPlaylistProperty(target, type);
				try
				{
					this.AddDynamicPlaylist(target.TargetID, playlistNames[idx], prop);
				}
				finally
				{
					idx++;
				}
			}
			// After the playlists are added, the selection is reset to the target's all-songs view
			// ("" playlist) with no artist or album filter.
			this._songSelectParams.TargetDevice = target.TargetID;
			this._songSelectParams.PlaylistName = "";
			this._songFilterParams.Clear();
		}

		/// <summary>
		/// Builds the settings for one default playlist type. NotSynchronizedSongs is passed to
		/// GetSmartPlaylistPropertyForWWN and may come back null; a type with no case gets an
		/// unconfigured SmartPlaylistProperty.
		/// </summary>
		private SmartPlaylistProperty GetSmartPlaylistProperty(ITargetDevice target, DefaultSmartPlaylistTypes playlistType)
		{
			var prop = new SmartPlaylistProperty();
			switch (playlistType)
			{
				case DefaultSmartPlaylistTypes.LatestResisteredSongs:
					prop.AndMatch = true;
					prop.AutoUpdate = false;
					prop.ExceedLimit = true;
					prop.LimitType = SmartPlaylistLimitType.Songs;
					prop.LimitValue = 10;
					prop.RandomSeed = 174842343;
					prop.SortOrder = SmartPlaylistSortOrderType.CREATED;
					prop.SortOrderReverce = true;
					prop.UseRules = false;
					break;
				case DefaultSmartPlaylistTypes.LatestReleasedSongs:
                    prop.AndMatch = true;
					prop.AutoUpdate = false;
					prop.ExceedLimit = true;
					prop.LimitType = SmartPlaylistLimitType.Songs;
					prop.LimitValue = 10;
					prop.RandomSeed = 15052770;
					prop.SortOrder = SmartPlaylistSortOrderType.Random;
					prop.SortOrderReverce = false;
					prop.UseRules = true;
					var rule1 = new SmartPlaylistRuleRecord();
					// The rule value is the current year minus three, so with current year Y the
					// playlist keeps songs whose YEAR is bigger than Y-3.
					int year = DateTime.Now.Year - 3;
					rule1.DateUnit = SmartPlaylistDateUnit.None;
					rule1.Operator = SmartPlaylistOperatorType.Bigger;
					rule1.RandomSeed = 0;
					rule1.Target = SmartPlaylistTarget.YEAR;
					rule1.UseCondition = true;
					rule1.Value = year.ToString();
					prop.Rules.Add(rule1);
					break;
				case DefaultSmartPlaylistTypes.FavariteSongs:
                    prop.AndMatch = true;
					prop.AutoUpdate = false;
					prop.ExceedLimit = true;
					prop.LimitType = SmartPlaylistLimitType.Songs;
					prop.LimitValue = 10;
					prop.RandomSeed = 0;
					prop.SortOrder = SmartPlaylistSortOrderType.USER_RATING;
					prop.SortOrderReverce = false;
					prop.UseRules = true;
					var rule2 = new SmartPlaylistRuleRecord();
					rule2.DateUnit = SmartPlaylistDateUnit.None;
					rule2.Operator = SmartPlaylistOperatorType.Bigger;
					rule2.RandomSeed = 0;
					rule2.Target = SmartPlaylistTarget.USER_RATING;
					rule2.UseCondition = true;
					rule2.Value = "3";
					prop.Rules.Add(rule2);
					break;
				case DefaultSmartPlaylistTypes.NotSynchronizedSongs:
					prop = GetSmartPlaylistPropertyForWWN(target);
					break;
			}
			return prop;
		}

		/// <summary>
		/// Does nothing, and leaves the selection unchanged, when GetSmartPlaylistPropertyForWWN
		/// returns null because the target has no model type.
		/// </summary>
		private void CreateDefaultPaylistsForWWN(Zalnodor.Music.Types.ITargetDevice target)
		{
			var prop = this.GetSmartPlaylistPropertyForWWN(target);
			if (prop != null)
			{
				this.AddDynamicPlaylist(target.TargetID, Resources.String_DefaultPlaylist_TransferList, prop);
				this._songSelectParams.TargetDevice = target.TargetID;
				this._songSelectParams.PlaylistName = "";
				this._songFilterParams.Clear();
			}
		}

		/// <summary>
		/// Creates the playlist, writes the serialized property XML as a playlist attribute and
		/// sets its song contents. A playlist without auto-update gets a fixed snapshot of the
		/// songs that match now, and an auto-update playlist is left with no stored songs.
		/// </summary>
		private void AddDynamicPlaylist(uint targetId, string defaultPlaylistName, SmartPlaylistProperty prop)
		{
			// The playlist ID is looked up by the name CreateNewPlylist returns, not by
			// defaultPlaylistName, so the two lookups agree on the name actually used.
			var playlistName = CreateNewPlylist(targetId, TreeViewPlaylistIcon.AutoPlaylist, defaultPlaylistName, PlaylistContentsKind.Song);
			var playlistId = _dbMaster.GetPlaylistID(targetId, playlistName);
			try
			{
				int autoUpdate = (prop.AutoUpdate) ? 1 : 0;
				string propXml = SmartPlaylistFunction.ToString(prop);
				if (!prop.AutoUpdate)
				{
					// This first write stores the value 1 with the property XML, so the filtered
					// view read just below is built with that setting in place. The final write
					// after the branch replaces it with the real autoUpdate value, which is 0 on
					// this path.
					_dbMaster.SetPlaylistAtt(targetId, playlistId, 2002, 1, new[] { 1 }, new[] { propXml });
					var list = new System.Collections.Generic.List<string>();
					using (var dv = _dbMaster.CreateCustomFilteredView(targetId, playlistName, null, null))
					{
						for (int i = 0; i < dv.Count; i++)
						{
							list.Add((string)dv[i]["SONG_ID"]);
						}
					}
					_dbMaster.ReplacePlaylistSong(targetId, playlistName, list);
				}
				else
				{
					_dbMaster.ReplacePlaylistSong(targetId, playlistName, new string[0]);
				}
				// Runs on both paths and leaves the attribute at 1 for auto-update playlists and 0
				// otherwise.
				_dbMaster.SetPlaylistAtt(targetId, playlistId, 2002, 1, new[] { autoUpdate }, new[] { propXml });
			}
			catch (Exception) { }
		}


		/// <summary>
		/// Builds an auto-update playlist of songs whose SYNCHRONIZED value is not "-", sorted by
		/// artist name and capped at 90 percent of the target's available area. Returns null when
		/// the target's extended info has no model type.
		/// </summary>
		private SmartPlaylistProperty GetSmartPlaylistPropertyForWWN(ITargetDevice target)
		{
			var targetEX = TargetExtendInfo.GetTargetExtendInfo(target);
			if (string.IsNullOrEmpty(targetEX.ModelType)) return null;
			var availableSize = (ulong)(targetEX.AvailableAreaSize * 0.9);
			float mbSize = MemorySizeUtility.ToMegabytes((long)availableSize);
			int LimitValue = 0;
			SmartPlaylistLimitType LimitType = SmartPlaylistLimitType.None;
            // Sizes above 99999 MB are given in gigabytes, with the fraction truncated. For
            // example, 150000 MB gives 146 GB, while 5000 MB stays 5000 MB.
            if (mbSize > 99999)
			{
				LimitValue = (int)(mbSize / 1024);
				LimitType = SmartPlaylistLimitType.GigaBytes;
			}
			else
			{
				LimitValue = (int)mbSize;
				LimitType = SmartPlaylistLimitType.MegaBytes;
			}
			var prop = new SmartPlaylistProperty();
			prop.AndMatch = true;
			prop.AutoUpdate = true;
			prop.ExceedLimit = true;
			prop.LimitType = LimitType;
			prop.LimitValue = LimitValue; //X SIZE以內
			prop.RandomSeed = 0;
			prop.SortOrder = SmartPlaylistSortOrderType.ARTIST_NAME;
			prop.SortOrderReverce = false;
			prop.UseRules = true;
			var rule = new SmartPlaylistRuleRecord();
			rule.DateUnit = SmartPlaylistDateUnit.None;
			rule.Operator = SmartPlaylistOperatorType.NotEqual;
			rule.RandomSeed = 0;
			rule.Target = SmartPlaylistTarget.SYNCHRONIZED;
			rule.UseCondition = true;
			rule.Value = "-";
			prop.Rules.Add(rule);
			return prop;
		}

		#endregion 自动补完関連

		#region 处理插播中单曲/歌单信息
		/// <summary> 选择指定歌单对应的图标
		/// </summary>
		private TreeViewPlaylistIcon GetTargetPlaylistIcon(uint targetId, string playlistName)
		{
			// The plain playlist icon is the default, used both for static playlists and when no
			// T_PLAYLIST row matches.
			var icon = TreeViewPlaylistIcon.Playlist;
			var tbl = _MasterDatabaseAccessor2.GetTable(_dbMaster, "T_PLAYLIST"); ;
			using (var dv = new DataView())
			{
				dv.Table = tbl;
				// dv.Find below needs the view sorted on exactly these two columns, in the same
				// order as the key array.
				dv.Sort = "TARGET_ID, PLAYLIST_NAME";
				// targetId is cast to int so that the key value can be compared with the TARGET_ID
				// column.
				var index = dv.Find(new object[] { (int)targetId, playlistName });
				if (0 <= index)
				{
					var row = dv[index].Row;
					if (!row.IsNull("_DYN_MOD"))
					{
						icon = TreeViewPlaylistIcon.AutoPlaylist;
					}
				}
			}
			return icon;
		}

		/// <summary>
		/// Returns true only while the grid shows a target's all songs and the "_1" cell value of
		/// the row has bit 8 set. In every other display mode it returns false, and it throws on a
		/// null row.
		/// </summary>
		private bool ContainsDynamicPlaylistSongs(DataGridViewRow row)
		{
			bool ret = false;
			if (null == row)
			{
				throw new System.ArgumentNullException("row");
			}
			// Outside TARGET_ALLSONGS the "_1" cell is not read.
			if (DISPLAY_MODE.TARGET_ALLSONGS == filelist.DataGridView.DisplayMode)
			{
				int displaySts = (int)row.Cells["_1"].Value;
				if (0 < (displaySts & 8))
				{
					ret = true;
				}
			}
			return ret;
		}

		private PlaylistTypeInfo GetTargetPlaylistType(uint targetId, string playlistName)
		{
			// Target 0 or an empty name can never match a row in this lookup and gives None/None
			// at once, as does a name with no matching row below.
			if (0 == targetId || string.IsNullOrEmpty(playlistName))
			{
				return new PlaylistTypeInfo(PlaylistTypes.None, PlaylistSubTypes.None);
			}
			var playlistType = PlaylistTypes.None;
			var playlistSubType = PlaylistSubTypes.None;
			//---------------用于查询的DataView和Table生成区域
			var tbl = _MasterDatabaseAccessor2.GetTable(_dbMaster, "T_PLAYLIST"); ;
			using (var dv = new DataView())
			{
				dv.Table = tbl;
				dv.Sort = "TARGET_ID, PLAYLIST_NAME";
				var index = dv.Find(new object[] { (int)targetId, playlistName });
				if (0 <= index)
				{
					var row = dv[index].Row;
					if (row.IsNull("_DYN_MOD"))
					{
						playlistType = PlaylistTypes.Static;
						playlistSubType = PlaylistSubTypes.Normal;
					}
					else
					{
						playlistType = PlaylistTypes.Dynamic;
						// A _DYN_MOD value other than 0 or 1 leaves the type Dynamic with sub-type
						// None.
						switch ((int)row["_DYN_MOD"])
						{
							case 0:
								playlistSubType = PlaylistSubTypes.WithoutLiveUpdate;
								break;
							case 1:
								playlistSubType = PlaylistSubTypes.WithLiveUpdate;
								break;
						}
					}
				}
			}
			return new PlaylistTypeInfo(playlistType, playlistSubType);
		}
		#endregion
		/// <summary>
		/// 菜单
		/// </summary>
		private void EditMenu_EnableControl()
		{
			// While synchronous processing runs, the edit menu is handed to
			// EditMenuEnabledForSynchronousProcessing and none of the availability checks below
			// run.
			if (IsSynchronousProcessing)
			{
				this.EditMenuEnabledForSynchronousProcessing(false);
				return;
			}
			if(this.IsCopyMenuAvialable)
			{
				this.mainMenu_EditMenu_Copy.Enabled = true;
			}
			else
			{
				this.mainMenu_EditMenu_Copy.Enabled = false;
			}
			if(this.IsPasteMenuAvialable)
			{
				this.mainMenu_EditMenu_Paste.Enabled = true;
			}
			else
			{
				this.mainMenu_EditMenu_Paste.Enabled = false;
			}
			if(this.IsDeleteMenuAvialable)
			{
				this.mainMenu_EditMenu_Delete.Enabled = true;
			}
			else
			{
				this.mainMenu_EditMenu_Delete.Enabled = false;
			}
			if(this.IsPropertyMenuAvailable)
			{
				this.mainMenu_EditMenu_Property.Enabled = true;
				// The toolbar Property button always follows the same availability as the Property
				// menu item.
				this.toolBar_Property.Enabled = true;
			}
			else
			{
				this.mainMenu_EditMenu_Property.Enabled = false;
				this.toolBar_Property.Enabled = false;
			}
			if (this.IsSelectAllMenuAvailable)
			{
				this.mainMenu_EditMenu_SelectAll.Enabled = true;
			}
			else
			{
				this.mainMenu_EditMenu_SelectAll.Enabled = false;
			}
		}

		/// <summary>
		/// Returning true drops a message before it reaches its window. Mouse messages aimed at
		/// either video control are dropped, and wheel messages on the active main form are sent to
		/// the deepest enabled, visible control under the pointer.
		/// </summary>
		public bool PreFilterMessage(ref Message m)
		{
			// WM_MOUSEFIRST..0x020E
			if (videoQT != null && videoQT.IsHandleCreated && !videoQT.IsDisposed && m.HWnd == videoQT.Handle
				&& 0x0200 <= m.Msg && m.Msg <= 0x020E)
			{
				return true;
			}
			if (videoWMP != null && videoWMP.IsHandleCreated && !videoWMP.IsDisposed && m.HWnd == videoWMP.Handle
				&& 0x0200 <= m.Msg && m.Msg <= 0x020E)
			{
				return true;
			}
			// WM_MOUSEWHEEL
			if (0x020A == m.Msg)
			{
				// Wheel input is left alone when another form, such as a dialog, is active.
				var frmAtiv = Form.ActiveForm;
				if (this != frmAtiv)
				{
					return false;
				}
				var base_ctrl = Control.FromHandle(m.HWnd);
				if (base_ctrl == null)
				{
					return false;
				}
				var child_ctrl = (Control)this;
				// For WM_MOUSEWHEEL, LParam holds the pointer position in screen coordinates, with
				// x in the low word and y in the high word.
				// Under Mono LParam holds the point in the client coordinates of the window under the
				// pointer; the pointer's screen position is the same point on either platform.
				var screenPoint = Environment.OSVersion.Platform == PlatformID.Unix ? Control.MousePosition : new Point(m.LParam.ToInt32());
				var p = PointToClient(screenPoint);
				// Walks down the control tree, turning the point into each child's client
				// coordinates at every step, until no enabled, visible child lies under it.
				// child_ctrl ends as the innermost control.
				var ctrl = child_ctrl;
				while ((ctrl = child_ctrl.GetChildAtPoint(p,
					GetChildAtPointSkip.Disabled | GetChildAtPointSkip.Invisible)) != null)
				{
					child_ctrl = ctrl;
					p = ctrl.PointToClient(screenPoint);
				}
				// When the pointer's control already received the message, the method returns
				// false and the message is handled as usual.
				if (child_ctrl != null && base_ctrl != child_ctrl)
				{
					switch (child_ctrl.GetType().Name)
					{
						case "IxdavoDataGridView":
						case "IxdavoMultiSelectableListBox":
						case "IxdavoLibraryTargetTreeView":
						case "IxdavoVolume":
							// Only these four control types get a copy of the message, sent with
							// SendMessage; for other types the wheel message is still dropped by
							// the return below.
							Message m2 = new Message();
							m2.Msg = m.Msg;
							m2.HWnd = child_ctrl.Handle;
							m2.WParam = m.WParam;
							m2.LParam = m.LParam;
							Win32API.SendMessage(m2.HWnd, m2.Msg, unchecked((int)m2.WParam.ToInt64()), (int)m2.LParam);
							return true;
					}
					return true;
				}
				else if (child_ctrl == null)
				{
					return true;
				}
			}
			return false;
		}


		/// <summary>
		/// Rebuilds the artist, album and file lists while keeping current selections; the target
		/// tree is not touched.
		/// </summary>
		private void RefreshViewWithoutTargetView()
		{
			RefreshArtistList(false);
			RefreshAlbumList(false);
			RefreshFileListView();
		}

		private void RefreshViewWithoutTargetView(bool isReset)
		{
			// A reset clears the artist and album filters and refreshes the snapshot first, so the
			// lists below are rebuilt from the unfiltered snapshot.
			if (isReset)
			{
				this._songFilterParams.ArtistNames.Clear();
				this._songFilterParams.AlbumNames.Clear();
				this._songSnapshot.Refresh(_songFilterParams);
			}
			RefreshArtistList(isReset);
			RefreshAlbumList(isReset);
			RefreshFileListView();
		}

		private void RefreshFileListAndAlbumList()
		{
			RefreshAlbumList(false);
			RefreshFileListView();
		}

		/// <summary>
		/// Rebuilds the grid rows from _songSnapshot.FilteredView, sets the display mode from the
		/// target and playlist name, and puts back the scroll position. It returns early while
		/// _bPendingRefreshFileListView is set.
		/// </summary>
		private void RefreshFileListView()
		{
			if (_bPendingRefreshFileListView) return;
			tmRefreshBGAnalyze.Enabled = false;
			tmRefreshBGAnalyze.Tag = null;

			// The return here comes before the selection lock, so no unlock is needed on this
			// path.
			if (null == filelist.DataGridView.DataSource)
			{
				var st = new StackTrace();
				ExceptionLog.Write("DataSource is null.\n{0}", st.ToString());
				return;
			}

			// Row selection changes stay locked until the rollback and unlock after the rows and
			// columns are rebuilt. Every return after this point must pass through that pair.
			filelist.DataGridView.LockRowSelectionChangingState();
			#region 现在选择中行数据的大致位置取得
			// The song ID is used only as a flag that some row was on screen before the refresh;
			// the scroll position itself is put back from urindex.
			string targetRowSongId = null;
			int urindex = filelist.DataGridView.FirstDisplayedScrollingRowIndex;
			if (0 <= urindex && urindex < filelist.DataGridView.RowCount)
			{
				var urow = filelist.DataGridView.Rows[urindex];
				targetRowSongId = (string)urow.Cells["SONG_ID"].Value;
			}
			#endregion
			var list = GetDisplayedColumnInfo();
			#region 近乎快速刷新设定
			filelist.DataGridView.Rows.Clear();
			// Clearing the rows and then setting RowCount to the filtered count sizes the grid to
			// the snapshot in one step.
			filelist.DataGridView.RowCount = _songSnapshot.FilteredView.Count;
			#endregion 近乎快速刷新设定
			// Target 0 is the library. Within either branch, an empty name selects all songs, a
			// single tab selects all videos and any other name is a playlist.
			if (0 == this._songSelectParams.TargetDevice)
			{
				switch (this._songSelectParams.PlaylistName)
				{
					case "":
						filelist.DataGridView.DisplayMode = DISPLAY_MODE.LIBRARY_ALLSONGS;
						break;
					case "	":
						filelist.DataGridView.DisplayMode = DISPLAY_MODE.LIBRARY_ALLVIDEOS;
						break;
					default:
						filelist.DataGridView.DisplayMode = DISPLAY_MODE.LIBRARY_PLAYLIST;
						break;
				}
			}
			else
			{
				switch (this._songSelectParams.PlaylistName)
				{
					case "":
						filelist.DataGridView.DisplayMode = DISPLAY_MODE.TARGET_ALLSONGS;
						break;
					case "	":
						filelist.DataGridView.DisplayMode = DISPLAY_MODE.TARGET_ALLVIDEOS;
						break;
					default:
						filelist.DataGridView.DisplayMode = DISPLAY_MODE.TARGET_PLAYLIST;
						break;
				}
			}
			var col = filelist.DataGridView.Columns["IMPORT_FOLDER"];
			col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.TopRight;
			UpdateNowTargetIdForFileListView();
			SetSortedColumnToFileList();
			filelist.DataGridView.UpdateRowIndexDictionary();//投机取巧的方法所以用于优化
			SetDisplayedColumnInfo(list);
			//曲ごとの選択を有効にする
			filelist.DataGridView.RollbackRowSelectionChangingState();
			filelist.DataGridView.UnlockRowSelectionChangingState();
			if (null != targetRowSongId)
			{
				if (0 < filelist.DataGridView.RowCount)
				{
					// The old top row is kept only when the same tree node is still selected and
					// the index still fits the new row count. After a node change the grid scrolls
					// to the top.
					if (!IsSelectedNodeChanged)
					{
						if (urindex < filelist.DataGridView.RowCount)
						{
							filelist.DataGridView.FirstDisplayedScrollingRowIndex = urindex;
						}
					}
					else if (0 < filelist.DataGridView.Rows.Count)
					{
						filelist.DataGridView.FirstDisplayedScrollingRowIndex = 0;
					}
				}
			}
			UpdatePlayerPanelDisplayForChangeFilteredView();
			UpdateNumberOfFilesDisplay(false);
			this.IsUpdateNumberOfFilesDisplay = true;
			UpdateLassoBackAnalysisButtonEnebled();
			filelist.DataGridView.Invalidate();
		}
		#region 列表
		/// <summary>
		/// Works out one lookup state for each distinct name from all T_SONG_MASTER rows that have
		/// that name in colName. Each row counts as finished or no-data from colStat; a row with
		/// any other colStat value counts as not-yet when _AMG_TRK_STS is NOT_YET or URI_NOT_FOUND,
		/// and as no-data otherwise.
		/// </summary>
		private Dictionary<string, Zalnodor.Controls.ListBoxAMGRequestState> GetLookupState(
			IList<string> names, string colName, string colStat)
		{
			// The same comparer is used for the dictionary keys and for the row-match check, so
			// names that differ only in case, kana type or width share one entry.
			var comp = new CustomComparer(System.Globalization.CompareOptions.IgnoreCase
				| System.Globalization.CompareOptions.IgnoreKanaType
				| System.Globalization.CompareOptions.IgnoreWidth);
			var ret = new Dictionary<string, Zalnodor.Controls.ListBoxAMGRequestState>(comp);
			if (names.Count < 1) { return ret; }
			using (var dv = new DataView())
			{
				dv.Table = _MasterDatabaseAccessor2.GetTable(_dbMaster, "T_SONG_MASTER");
				dv.Sort = colName;
				foreach (var name in names)
				{
					if (!ret.ContainsKey(name))
					{
						var res = Zalnodor.Controls.ListBoxAMGRequestState.None;
						int nameFinisedCount = 0;
						int nameNoDataCount = 0;
						int nameNotYetCount = 0;
						// The scan starts at the row Find returns and stops at the first row the
						// comparer does not treat as the same name. A name with no row gives -1
						// and skips the loop.
						for (int i = dv.Find(name); 0 <= i && i < dv.Count; i++)
						{
							var row = dv[i].Row;
							if (!comp.Equals(name, (string)row[colName])) { break; }
							int resultAmg = 0;
							int statusAmg = 0;
							if (!row.IsNull(colStat))
							{
								resultAmg = (int)row[colStat];
							}
							if (!row.IsNull("_AMG_TRK_STS"))
							{
								statusAmg = (int)row["_AMG_TRK_STS"];
							}
							switch (resultAmg)
							{
								case (int)Zalnodor.Music.Types.AmgArtistStatus.FINISHED:
									nameFinisedCount++;
									break;
								case (int)Zalnodor.Music.Types.AmgArtistStatus.NO_DATA:
									nameNoDataCount++;
									break;
								default:
									switch (statusAmg)
									{
										case (int)Zalnodor.Music.Types.AmgTrackStatus.NOT_YET:
										case (int)Zalnodor.Music.Types.AmgTrackStatus.URI_NOT_FOUND:
											nameNotYetCount++;
											break;
										default:
											nameNoDataCount++;
											break;
									}
									break;
							}
						}
						// Example: two finished rows give Finished; two finished and one no-data
						// give NoFinished; no rows, or only not-yet rows, give NotYet.
						if (0 < nameFinisedCount && nameNoDataCount == 0 && nameNotYetCount == 0) { res = ListBoxAMGRequestState.Finished; }
						else if (0 < nameNoDataCount && nameFinisedCount == 0 && nameNotYetCount == 0) { res = ListBoxAMGRequestState.NoData; }
						else if (nameFinisedCount == 0 && nameNoDataCount == 0) { res = ListBoxAMGRequestState.NotYet; }
						else { res = ListBoxAMGRequestState.NoFinished; }
						ret.Add(name, res);
					}
				}
			}
			return ret;
		}
		private Dictionary<string, Zalnodor.Controls.ListBoxAMGRequestState> GetArtistLookupState(IList<string> names)
		{
			return GetLookupState(names, "ARTIST_NAME", "_AMG_ART_STS");
		}
		private Dictionary<string, Zalnodor.Controls.ListBoxAMGRequestState> GetAlbumLookupState(IList<string> names)
		{
			return GetLookupState(names, "ALBUM_NAME", "_AMG_ALB_STS");
		}



		/// <summary>
		/// Rebuilds the artist list from the snapshot with AMG states and selects again the artists
		/// chosen before. The filter is then rewritten to the names actually selected, or cleared
		/// when none of them remain.
		/// </summary>
		private void RefreshArtistList(bool isReset)
		{
			var listArtistNames = _songSnapshot.ArtistNames;
			int topIndex = -1;
			// Keys are upper-cased so that previously chosen names match new list entries without
			// regard to case.
			var oldArtiSearchText = new Dictionary<string, string>();
			if (isReset)
			{
				if (filelist.ArtistListBox.Items.Count > 0)
				{
					topIndex = 0;
				}
			}
			else
			{
				if (filelist.ArtistListBox.Items.Count > 0)
				{
					topIndex = filelist.ArtistListBox.TopIndex;
				}
				foreach (var name in _songFilterParams.ArtistNames)
				{
					oldArtiSearchText.Add(name.ToUpper(), name);
				}
				// When the filter holds no artist names, the list box's current selection is used
				// as the set to select again.
				if (oldArtiSearchText.Count == 0)
				{
					foreach (Zalnodor.Controls.IxdavoMultiSelectableListBoxItemData item in filelist.ArtistListBox.SelectedItems)
					{
						oldArtiSearchText.Add(item.Text.ToUpper(), item.Text);
					}
				}
			}
			filelist.ArtistListBox.BeginUpdate();
			// Selection events stay off while items are cleared and selected again, so these
			// changes are not reported as user selections.
			filelist.ArtistListBox.AllowSelectedEventNotify = false;
			filelist.ArtistListBox.ClearItems();
			int idx = 0;
			bool isSelected = false;
			var ListBoxLookup = GetArtistLookupState(listArtistNames);
			ListBoxAMGRequestState itemAMGstate = ListBoxAMGRequestState.None;
			//表示内容の再構築
			foreach (string txt in listArtistNames)
			{
				itemAMGstate = ListBoxLookup[txt];
				idx = filelist.ArtistListBox.Items.Add(new IxdavoMultiSelectableListBoxItemData(txt, (int)itemAMGstate));
				if (oldArtiSearchText.ContainsKey(txt.ToUpper()))
				{
					//保存してあったものとリストのデータと比べて同一ならbackupしたものをfilterに設定する
					filelist.ArtistListBox.SelectedIndices.Add(idx);
					isSelected = true;
				}
			}
			// Some artists were chosen before, but none is still in the list, so the selection and
			// the artist filter are cleared and the snapshot is refreshed without them.
			if (oldArtiSearchText.Count != 0 && !isSelected)
			{
				filelist.ArtistListBox.SelectedIndices.Clear();
				this._songFilterParams.ArtistNames.Clear();
				this._songSnapshot.Refresh(this._songFilterParams);
			}
			else if (isSelected)
			{
				// The filter is rebuilt from the selected items' own text, so it takes the casing
				// of the new list entries.
				var count = filelist.ArtistListBox.SelectedItems.Count;
				var arr = new string[count];
				for (int i = 0; i < count; i++)
				{
					arr[i] = ((Zalnodor.Controls.IxdavoMultiSelectableListBoxItemData)filelist.ArtistListBox.SelectedItems[i]).Text;
				}
				if (filelist.ArtistListBox.Items.Count > topIndex)
				{
					filelist.ArtistListBox.TopIndex = topIndex;
				}
				this._songFilterParams.ArtistNames.Clear();
				this._songFilterParams.ArtistNames.AddRange(arr);
				this._songSnapshot.Refresh(this._songFilterParams);
			}
			filelist.ArtistListBox.AllowSelectedEventNotify = true;
			filelist.ArtistListBox.EndUpdate();
			// Runs after EndUpdate so that it sees the final selection.
			UpdateIsAllArtistAlbumSelected();
		}
		#endregion
	}
}
