/*
 * Reads and writes the application's per-user settings through Properties.Settings.Default,
 * converting between stored raw values and the types the rest of the program uses. Display-column
 * layout is packed into one uint per column: the load path decodes every column setting into a
 * DisplayItemInfo list, and the save path encodes each item back into the setting chosen by its
 * id. Window placement, volume, sort state, enabled file types, lookup options and background
 * analysis are mapped field by field. Setters only change the in-memory settings; nothing reaches
 * disk until Save is called.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Configuration;
using Zalnodor.Music.Types;
using Zalnodor.Win32;
namespace Zalnodor.DataManager
{
	public class UserSettingAccesser
	{
		/// <summary>
		/// When the per-user (roaming and local) config file does not exist yet, Upgrade is called
		/// on the settings so values the settings framework can carry over are loaded before any
		/// property is read; with the file present, nothing happens.
		/// </summary>
		public UserSettingAccesser()
		{
			if ( !File.Exists(ConfigurationManager.OpenExeConfiguration( ConfigurationUserLevel.PerUserRoamingAndLocal ).FilePath) )
			{
				Properties.Settings.Default.Upgrade();
			}
		}
		/// <summary>
		/// Writes all in-memory changes made by the setters below to the user config; any exception
		/// from the write is caught and dropped, so the caller gets no sign of whether it
		/// succeeded.
		/// </summary>
		public void Save()
		{
			try
			{
				Properties.Settings.Default.Save();
			}
			catch
			{
			}
		}
		#region Display Item
		/// <summary>
		/// Every get decodes all column settings anew and sorts them by DisplayItemInfo's own
		/// ordering, so changes made through the setter show up on the next read. The setter
		/// encodes each given item into its column setting; columns not in the list keep their
		/// stored values.
		/// </summary>
		public List<DisplayItemInfo> Items
		{
			get
			{
				List<DisplayItemInfo>	infoList = LoadDisplayItemSetting();
				infoList.Sort();
				return( infoList );
			}
			set
			{
				foreach( DisplayItemInfo item in value )
				{
					this.SaveDisplayItemSetting( item );
				}
			}
		}
		/// <summary>
		/// Filters Items down to the columns whose visible flag is set, keeping the sorted order;
		/// the setter is the same as the Items setter, so hidden items passed in are saved too.
		/// </summary>
		public List<DisplayItemInfo> SelectedItems
		{
			get
			{
				List<DisplayItemInfo>	ret = new List<DisplayItemInfo>();
				foreach( DisplayItemInfo item in this.Items )
				{
					if( item.visible.Equals(true) )
					{
						ret.Add( item );
					}
				}
				ret.Sort();
				return( ret );
			}
			set
			{
				foreach( DisplayItemInfo item in value )
				{
					this.SaveDisplayItemSetting( item );
				}
			}
		}
		/// <summary>
		/// Unpacks one stored column value: bits 24–31 hold flags, of which only bit 0 (visible) is
		/// read, bits 16–23 hold the position (0–255) and bits 0–15 the width (0–65535). Example:
		/// 0x01030064 gives visible true, position 3, width 100; 0x00030064 gives the same column
		/// hidden.
		/// </summary>
		private DisplayItemInfo			DecodeDisplayItemInfo( DisplayItemId itemId, uint loadData, string headerText, string columName )
		{
			DisplayItemInfo			info = new DisplayItemInfo();
			info.itemId = itemId;
			byte					flag = (byte)( loadData >> 24 );
			info.visible = ( ( flag & 0x01 ) == 0x00 ) ? false : true;
			info.position = (int)( ( loadData >> 16 ) & 0x00FF );
			info.width = (int)( loadData & 0x0000FFFF );
			info.columnHeaderText = headerText;
			info.columnName = columName;
			return( info );
		}
		/// <summary>
		/// Inverse of DecodeDisplayItemInfo. Each field is masked to its bit range, so out-of-range
		/// values are cut rather than rejected: position 300 (0x12C) is stored as 0x2C = 44 and
		/// width 70000 (0x11170) as 0x1170 = 4464. Visible, position 3 and width 100 give
		/// 0x01030064.
		/// </summary>
		private uint					EncodeDisplayItemInfo( DisplayItemInfo item )
		{
			uint					ret = 0;
			byte					flag = 0;
			if( item.visible )
			{
				flag |= 0x01;
			}
			ret |= (uint)( flag << 24 ) & 0xFF000000;
			ret |= (uint)( item.position << 16 ) & 0x00FF0000;
			ret |= (uint)( item.width ) & 0x0000FFFF;
			return( ret );
		}
		/// <summary>
		/// Builds one DisplayItemInfo per column in a fixed order, pairing each stored setting with
		/// a resource string for its header text and a fixed column-name string. If any read
		/// throws, the message is shown in a message box and the columns decoded so far are
		/// returned, so callers may get a shorter list.
		/// </summary>
		private List<DisplayItemInfo>	LoadDisplayItemSetting()
		{
			List<DisplayItemInfo>	ret = new List<DisplayItemInfo>();

			try
			{
				//	基本情報
				DisplayItemInfo			info;
				info = this.DecodeDisplayItemInfo( DisplayItemId.Title, Properties.Settings.Default.ColumTitle, Properties.Resources.String_FileListColumn_SongName, "SONG_NAME" );
				ret.Add( info );
				info = this.DecodeDisplayItemInfo( DisplayItemId.ArtistName, Properties.Settings.Default.ColumArtist, Properties.Resources.String_FileListColumn_ArtistName, "ARTIST_NAME" );
				ret.Add( info );
				info = this.DecodeDisplayItemInfo( DisplayItemId.AlbumName, Properties.Settings.Default.ColumAlbum, Properties.Resources.String_FileListColumn_AlbumName, "ALBUM_NAME" );
				ret.Add( info );
				info = this.DecodeDisplayItemInfo( DisplayItemId.GenreName, Properties.Settings.Default.ColumGenre, Properties.Resources.String_FileListColumn_GenreName, "GENRE_NAME" );
				ret.Add( info );
				info = this.DecodeDisplayItemInfo( DisplayItemId.TrackNumber, Properties.Settings.Default.ColumTrackNumber, Properties.Resources.String_FileListColumn_TrackNumber, "ALBUM_TRACK" );
				ret.Add( info );
				info = this.DecodeDisplayItemInfo( DisplayItemId.Duration, Properties.Settings.Default.ColumDuration, Properties.Resources.String_FileListColumn_Duration, "DURATION" );
				ret.Add( info );
				info = this.DecodeDisplayItemInfo( DisplayItemId.Year, Properties.Settings.Default.ColumYear, Properties.Resources.String_FileListColumn_Year, "YEAR" );
				ret.Add( info );
				info = this.DecodeDisplayItemInfo( DisplayItemId.Publisher, Properties.Settings.Default.ColumPublisher, Properties.Resources.String_FileListColumn_Publisher, "PUBLISHER" );
				ret.Add( info );
				info = this.DecodeDisplayItemInfo( DisplayItemId.Comment, Properties.Settings.Default.ColumComment, Properties.Resources.String_FileListColumn_Comment, "DESCRIPTION" );
				ret.Add( info );
				info = this.DecodeDisplayItemInfo( DisplayItemId.Rating, Properties.Settings.Default.ColumRating, Properties.Resources.String_FileListColumn_UserRating, "USER_RATING" );
				ret.Add( info );

				info = this.DecodeDisplayItemInfo( DisplayItemId.Composer, Properties.Settings.Default.ColumComposer, Properties.Resources.String_FileListColumn_Composer, "COMPOSER_NAME" );
				ret.Add( info );
				info = this.DecodeDisplayItemInfo( DisplayItemId.SongWriter, Properties.Settings.Default.ColumWriter, Properties.Resources.String_FileListColumn_SongWriter, "WRITER_NAME" );
				ret.Add( info );

				// 音声情報
				info = this.DecodeDisplayItemInfo( DisplayItemId.EncodeType, Properties.Settings.Default.ColumCodec, Properties.Resources.String_FileListColumn_EncodeType, "ENC_TYPE" );
				ret.Add( info );
				info = this.DecodeDisplayItemInfo( DisplayItemId.Bitrate, Properties.Settings.Default.ColumBitrate, Properties.Resources.String_FileListColumn_Bitrate, "BIT_RATE" );
				ret.Add( info );
				info = this.DecodeDisplayItemInfo( DisplayItemId.SamplingRate, Properties.Settings.Default.ColumSamplingRate, Properties.Resources.String_FileListColumn_SamplingRate, "SAMPLE_RATE" );
				ret.Add( info );

				// ファイル情報
				info = this.DecodeDisplayItemInfo( DisplayItemId.RegisterdDay, Properties.Settings.Default.ColumRegisteredDay, Properties.Resources.String_FileListColumn_ResisteredDay, "CREATED" );
				ret.Add( info );
				info = this.DecodeDisplayItemInfo( DisplayItemId.CreatedDay, Properties.Settings.Default.ColumCreatedDay, Properties.Resources.String_FileListColumn_CreatedDay, "FILE_CREATE_DATE" );
				ret.Add( info );
				info = this.DecodeDisplayItemInfo( DisplayItemId.FileSize, Properties.Settings.Default.ColumFileSize, Properties.Resources.String_FileListColumn_FileSize, "FILE_SIZE" );
				ret.Add( info );
				info = this.DecodeDisplayItemInfo( DisplayItemId.FilePath, Properties.Settings.Default.ColumFilePath, Properties.Resources.String_FileListColumn_FilePath, "IMPORT_FOLDER" );
				ret.Add( info );
				info = this.DecodeDisplayItemInfo( DisplayItemId.FileName, Properties.Settings.Default.ColumFileName, Properties.Resources.String_FileListColumn_FileName, "FILE_NAME" );
				ret.Add( info );

				info = this.DecodeDisplayItemInfo( DisplayItemId.AnalyzeStatus, Properties.Settings.Default.ColumAnalyzeStatus, Properties.Resources.String_FileListColumn_AnalizeStatus, "ANALYZE_STATUS_IMAGE" );
				ret.Add( info );

				info = this.DecodeDisplayItemInfo( DisplayItemId.AlbumArt, Properties.Settings.Default.ColumAlbumArtStatus, Properties.Resources.String_FileListColumn_AlbumArt, "ALBUM_ART_STATUS_IMAGE" );
				ret.Add( info );

				info = this.DecodeDisplayItemInfo( DisplayItemId.LastSyncDate, Properties.Settings.Default.ColumLastSyncDate, Properties.Resources.String_FileListColumn_LastSyncDate, "SYNCHRONIZED" );
				ret.Add( info );
				// The track lookup status column is added only while AMGEnabled is set; with it
				// off, the list has one fewer entry and that column's stored value is left
				// untouched.
				if (Properties.Settings.Default.AMGEnabled)
				{
					info = this.DecodeDisplayItemInfo( DisplayItemId.TrackLooupStatus, Properties.Settings.Default.ColumTrackLookupStatus, Properties.Resources.String_FileListColumn_TrackLookupStatus, "AMG_TRACK_STATUS_IMAGE" );
					ret.Add( info );
				}

			}
			catch( Exception ex )
			{
				System.Windows.Forms.MessageBox.Show( ex.Message );
			}
			return( ret );
		}
		/// <summary>
		/// Routes the encoded value to the setting named for the item's id, the same pairing
		/// LoadDisplayItemSetting reads from; an id with no case is ignored. The value lives only
		/// in memory until Save runs.
		/// </summary>
		private void			SaveDisplayItemSetting( DisplayItemInfo item )
		{
			uint				encoded = this.EncodeDisplayItemInfo( item );
			switch( item.itemId )
			{
			case DisplayItemId.Title			: Properties.Settings.Default.ColumTitle = encoded; break;
			case DisplayItemId.ArtistName		: Properties.Settings.Default.ColumArtist = encoded; break;
			case DisplayItemId.AlbumName		: Properties.Settings.Default.ColumAlbum = encoded; break;
			case DisplayItemId.GenreName		: Properties.Settings.Default.ColumGenre = encoded; break;
			case DisplayItemId.Duration			: Properties.Settings.Default.ColumDuration = encoded; break;
			case DisplayItemId.Publisher		: Properties.Settings.Default.ColumPublisher = encoded;  break;
			case DisplayItemId.Composer			: Properties.Settings.Default.ColumComposer = encoded; break;
			case DisplayItemId.SongWriter		: Properties.Settings.Default.ColumWriter = encoded;  break;
			case DisplayItemId.Bitrate			: Properties.Settings.Default.ColumBitrate = encoded; break;
			case DisplayItemId.RegisterdDay		: Properties.Settings.Default.ColumRegisteredDay = encoded;  break;
			case DisplayItemId.SamplingRate		: Properties.Settings.Default.ColumSamplingRate = encoded;  break;
			case DisplayItemId.TrackNumber		: Properties.Settings.Default.ColumTrackNumber = encoded; break;
			case DisplayItemId.Year				: Properties.Settings.Default.ColumYear = encoded;  break;
			case DisplayItemId.Comment			: Properties.Settings.Default.ColumComment = encoded; break;
			case DisplayItemId.FileName			: Properties.Settings.Default.ColumFileName = encoded; break;
			case DisplayItemId.FilePath			: Properties.Settings.Default.ColumFilePath = encoded;  break;
			case DisplayItemId.FileSize			: Properties.Settings.Default.ColumFileSize = encoded;  break;
			case DisplayItemId.Rating			: Properties.Settings.Default.ColumRating = encoded; break;
			case DisplayItemId.EncodeType		: Properties.Settings.Default.ColumCodec = encoded; break;
			case DisplayItemId.CreatedDay		: Properties.Settings.Default.ColumCreatedDay = encoded; break;
			case DisplayItemId.AnalyzeStatus	: Properties.Settings.Default.ColumAnalyzeStatus = encoded; break;
			case DisplayItemId.AlbumArt			: Properties.Settings.Default.ColumAlbumArtStatus = encoded; break;
			case DisplayItemId.LastSyncDate		: Properties.Settings.Default.ColumLastSyncDate = encoded; break;
			case DisplayItemId.TrackLooupStatus	: Properties.Settings.Default.ColumTrackLookupStatus = encoded;  break;
			default	: break;
			}
		}
		#endregion Display Item

		#region UI
		/// <summary>
		/// Rebuilds a WINDOWPLACEMENT from the stored point, rectangle and show-command settings,
		/// and the setter stores the same fields back one by one.
		/// </summary>
		public Win32API.WINDOWPLACEMENT	LastWinPos
		{
			get
			{
				Win32API.WINDOWPLACEMENT	placemant = new Win32API.WINDOWPLACEMENT();
				// Win32 placement calls expect Length to hold the struct's size, so it is filled
				// from the marshalled size here; it is never stored, which is why the setter skips
				// it.
				placemant.Length = System.Runtime.InteropServices.Marshal.SizeOf( placemant );

				placemant.ptMaxPosition.x = Properties.Settings.Default.WinPos_MaxX;
				placemant.ptMaxPosition.y = Properties.Settings.Default.WinPos_MaxY;

				placemant.ptMinPosition.x = Properties.Settings.Default.WinPos_MinX;
				placemant.ptMinPosition.y = Properties.Settings.Default.WinPos_MinY;

				placemant.rcNormalPosition.top = Properties.Settings.Default.WinPos_Top;
				placemant.rcNormalPosition.left = Properties.Settings.Default.WinPos_Left;
				placemant.rcNormalPosition.bottom = Properties.Settings.Default.WinPos_Bottom;
				placemant.rcNormalPosition.right = Properties.Settings.Default.WinPos_Right;

				placemant.showCmd = Properties.Settings.Default.WinPos_Show;
				return( placemant );
			}
			set
			{
				Properties.Settings.Default.WinPos_MaxX = value.ptMaxPosition.x;
				Properties.Settings.Default.WinPos_MaxY = value.ptMaxPosition.y;

				Properties.Settings.Default.WinPos_MinX = value.ptMinPosition.x;
				Properties.Settings.Default.WinPos_MinY = value.ptMinPosition.y;

				Properties.Settings.Default.WinPos_Top = value.rcNormalPosition.top;
				Properties.Settings.Default.WinPos_Left = value.rcNormalPosition.left;
				Properties.Settings.Default.WinPos_Bottom = value.rcNormalPosition.bottom;
				Properties.Settings.Default.WinPos_Right = value.rcNormalPosition.right;

				Properties.Settings.Default.WinPos_Show = value.showCmd;
			}
		}
		public bool		EnableStartupFolderWatching
		{
			get
			{
				return( Properties.Settings.Default.EnableStartupFolderWatching );
			}
			set
			{
				Properties.Settings.Default.EnableStartupFolderWatching = value;
			}
		}
		/// <summary>
		/// This and NotTransferSetting are stored and returned as raw ints with no range check.
		/// </summary>
		public int		SameNameSetting
		{
			get
			{
				return( Properties.Settings.Default.Trans_SameName );
			}
			set
			{
				Properties.Settings.Default.Trans_SameName = value;
			}
		}
		public int		NotTransferSetting
		{
			get
			{
				return( Properties.Settings.Default.Trans_NotTrans );
			}
			set
			{
				Properties.Settings.Default.Trans_NotTrans = value;
			}
		}
		/// <summary>
		/// The setter clamps to 0–100 rather than rejecting: 150 is stored as 100, -5 as 0, 40 as
		/// given. The getter returns whatever is stored without checking.
		/// </summary>
		public int		Volume
		{
			get
			{
				return( Properties.Settings.Default.Volume );
			}
			set
			{
				if( value > 100 )
				{
					Properties.Settings.Default.Volume = 100;
					return;
				}
				if( value < 0 )
				{
					Properties.Settings.Default.Volume = 0;
					return;
				}
				Properties.Settings.Default.Volume = value;
			}
		}
		#endregion UI
		#region SortOrder
		public string	SortedColumnName
		{
			get
			{
				return( Properties.Settings.Default.SortColumnName );
			}
			set
			{
				Properties.Settings.Default.SortColumnName = value;
			}
		}
		/// <summary>
		/// Values outside 0–2 are not clamped but reset to 0: 3 and -1 both store 0, while 2 is
		/// kept.
		/// </summary>
		public int		SortedOrder
		{
			get
			{
				return( Properties.Settings.Default.SortOrder );
			}
			set
			{
				if( value > 2 )
				{
					Properties.Settings.Default.SortOrder = 0;
					return;
				}
				if( value < 0 )
				{
					Properties.Settings.Default.SortOrder = 0;
					return;
				}
				Properties.Settings.Default.SortOrder = value;
			}
		}
		#endregion SortOrder

		#region AppSetting
		#region File type
		/// <summary>
		/// Splits the stored file-type mask into one bool per format. The constructor takes only
		/// the five audio flags, so MP4, WMV and AVI are set through the object initializer.
		/// </summary>
		public UserSettingEnableFileType		LoadFileSettingInfo()
		{
			FileMask	fileType = this.LoadFileSettingFileMask();

			bool		enableMp3 = ( ( fileType & FileMask.MP3 ) == 0 ) ? false : true;
			bool		enableWma = ( ( fileType & FileMask.WMA ) == 0 ) ? false : true;
			bool		enableWav = ( ( fileType & FileMask.WAV ) == 0 ) ? false : true;
			bool		enableM4a = ( ( fileType & FileMask.M4A ) == 0 ) ? false : true;
			bool		enableFlac = ( ( fileType & FileMask.FLAC ) == 0 ) ? false : true;
			bool		enableMp4 = ( ( fileType & FileMask.MP4 ) == 0 ) ? false : true;
			bool		enableWmv = ( ( fileType & FileMask.WMV ) == 0 ) ? false : true;
			bool		enableAvi = ( ( fileType & FileMask.AVI ) == 0 ) ? false : true;
			return( new UserSettingEnableFileType( enableMp3, enableWma, enableWav, enableM4a, enableFlac ) { EnableMP4 = enableMp4, EnableWMV = enableWmv, EnableAVI = enableAvi } );
		}
		/// <summary>
		/// Casts the stored uint to FileMask with no check, so bits that match no named flag pass
		/// through unchanged.
		/// </summary>
		public FileMask					LoadFileSettingFileMask()
		{
			return( (FileMask)Properties.Settings.Default.AvailableFileType );
		}
		/// <summary>
		/// Rebuilds the whole mask from the eight flags, starting at zero, so any stored bit
		/// outside these formats is cleared. A null argument leaves the setting unchanged. Example:
		/// only MP3 and AVI enabled stores FileMask.MP3 | FileMask.AVI as a uint.
		/// </summary>
		public void		SaveFileSettingInfo( UserSettingEnableFileType fileTypeInfo )
		{
			if( fileTypeInfo == null )
			{
				return;
			}

			try
			{
				uint		fileType = 0;
				if( fileTypeInfo.EnableMP3 )
				{
					fileType |= (uint)FileMask.MP3;
				}
				if( fileTypeInfo.EnableWMA )
				{
					fileType |= (uint)FileMask.WMA;
				}
				if( fileTypeInfo.EnableWAV )
				{
					fileType |= (uint)FileMask.WAV;
				}
				if( fileTypeInfo.EnabelM4A )
				{
					fileType |= (uint)FileMask.M4A;
				}
				if( fileTypeInfo.EnableFLAC )
				{
					fileType |= (uint)FileMask.FLAC;
				}
				FileMask	fileMask = FileMask.None;
				fileMask |= ( fileTypeInfo.EnableMP4 ? FileMask.MP4 : FileMask.None );
				fileMask |= ( fileTypeInfo.EnableWMV ? FileMask.WMV : FileMask.None );
				fileMask |= ( fileTypeInfo.EnableAVI ? FileMask.AVI : FileMask.None );
				fileType |= (uint)fileMask;

				Properties.Settings.Default.AvailableFileType = fileType;
			}
			catch( Exception )
			{
			}
		}
		#endregion File type
		#region Song Lookup Setting
		/// <summary>
		/// Pairs the stored replace-data mask with the stored language. An empty or null language
		/// falls back to the current UI culture's two-letter code, such as "en" for an English UI.
		/// </summary>
		public LookupSongSettingInfo		LoadLookupSongSettingInfo()
		{
			LookupSongSettingInfo		retInfo = null;
			uint						maskFlag = Properties.Settings.Default.LookupReplaceData;
			string  					language = Properties.Settings.Default.LookupLanguage;

			if ( string.IsNullOrEmpty(language) )
			{
				language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
			}
			
			retInfo = new LookupSongSettingInfo( maskFlag, language );
			return( retInfo );
		}
		/// <summary>
		/// Stores the mask and language as given; a null info throws before either setting changes
		/// and the exception is caught, so nothing is written. An empty language saved here reads
		/// back as the UI culture's code.
		/// </summary>
		public void							SaveLookupSongSettingInfo( LookupSongSettingInfo info )
		{
			try
			{
				Properties.Settings.Default.LookupReplaceData = info.MaskFlag;
				Properties.Settings.Default.LookupLanguage = info.Language;
			}
			catch( Exception )
			{
			}
		}
		#endregion Song Lookup Setting
		#region Background analysis
		/// <summary>
		/// The stored int is returned and saved as is, with no range check in either direction.
		/// </summary>
		public int		LoadBackgroundAnalysisSetting()
		{
			int		ret = Properties.Settings.Default.BackAnalysisSetting;
			return( ret );
		}
		public void		SaveBackgroundAnalysisSetting( int setting )
		{
			Properties.Settings.Default.BackAnalysisSetting = setting;
		}
		#endregion Background analysis
		#endregion AppSetting
	}
}
