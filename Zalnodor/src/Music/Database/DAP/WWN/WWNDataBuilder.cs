/*
 * Builds a player database file from CD TOC entries, per-album/track/artist lookup data and, for
 * older firmware, song and playlist tables. The two Write overloads differ in input and file
 * layout, but both follow the same path. First they queue IDs in dictionaries used as ordered
 * sets. Then processAlbum, processTrack, processArtist and processGenre run in that order, because
 * each adds keys that the later ones consume. Each record is taken from the first Dap3TocMaster
 * that holds it, or else from XML stored in the info table. Finally the section offsets are summed
 * into a TOC struct, and the header, the TOC and each section, each section preceded by a 16-byte
 * filler, are written in exactly that order.
 */
namespace Zalnodor.Music.Database.DAP.WWN {
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.IO;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using System.Xml;
	using System.Drawing;
	using System.Drawing.Imaging;
	using Zalnodor.Music.Types;
	using Zalnodor.Utility;

	/// <summary>
	/// Holds only static members and no instance state; every table and dictionary lives in locals
	/// of a Write call and is passed to the helpers explicitly.
	/// </summary>
	public class WWNDataBuilder {
		#region Inner Classes
		/// <summary>
		/// Describes one TOC key's target: the album it maps to, which medium of that album it is,
		/// and optional art. Write for firmware 3.x turns each one into a LassoToc record.
		/// </summary>
		public class CDTocEntry
		{
			public readonly String TocStr; // toc string (bar separated)
			public readonly String AlbumID; // Album ID of assigned lasso database
			public readonly int MediaNum; // media number inside album of assigned lasso database
			public readonly Bitmap AlbumArt; // bitmap of album art; null allowed

			public CDTocEntry(String tocStr, String albumID, int mediaNum, Bitmap albumArt)
			{
				TocStr = tocStr;
				AlbumID = albumID;
				MediaNum = mediaNum;
				AlbumArt = albumArt;
			}
		}
		#endregion

		#region Private Inner Classes
		/// <summary>
		/// Adds nothing to DataView. Both Write methods point it at the info table, keep only rows
		/// with ATT_ID 1004, and sort by ATT_SUB_ID then KEY, so that ReadLassoXML can Find a row
		/// by that key pair.
		/// </summary>
		private class ViewLassoInfo : DataView
		{
		}
		private class DictAlbum : Dictionary<String, String>
		{
			// key : album ID
			// value : (never used)
		}
		private class DictArtist : Dictionary<String, String>
		{
			// key : artist name
			// value : (never used)
		}
		private class DescRec
		{
			public String descName;
			public WWNMetaDesc.Info metaDesc;
			public DescRec(String descName, WWNMetaDesc.Info metaDesc)
			{
				this.descName = descName;
				this.metaDesc = metaDesc;
			}
		}
		private class DictDesc : Dictionary<String, DescRec>
		{
			// key : desc ID
			// value : DescRec
		}
		/// <summary>
		/// processAlbum fills the value with the disc and track position. processTrack's XML path
		/// reads it back, so a track ID queued from anywhere else keeps whatever pair it was given.
		/// </summary>
		private class DictTrack : Dictionary<String, int[]>
		{
			// key : track ID (associated lasso track, if any)
			// value : (int [] wants to be an tuple of (int mediaNum, int trackNum))
			//         new int [] { mediaNum, trackNum };
		}
		private class DictGenre : Dictionary<String, String>
		{
			// key : genre code
			// value : genre desc
		}

		/// <summary>
		/// Write uses only the keys: a picture whose unique ID is already present has had its file
		/// written, so identical art shared by several TOCs is saved once per call.
		/// </summary>
		private class DictPict : Dictionary<String, String>
		{
			// key : unique id
			// value : file name
		}
		#endregion

		private const int C_MAXSIZE = 220;

		#region Writer for Firmware 3.x

		/// <summary>
		/// Keeps the first value for a key and silently ignores later adds. For example, a genre
		/// code first queued by an album with description "Rock" keeps "Rock" even if a track later
		/// supplies another text. Duplicate keys therefore never throw.
		/// </summary>
		private static void AddDict<T>(Dictionary<String, T> dict, String key, T value)
		{
			if (!dict.ContainsKey(key))
			{
				dict.Add(key, value);
			}
		}

		/// <summary>
		/// Firmware 3.x writer. It also adds every TOC found in dap3Masters to the caller's
		/// dicTocToAlbum, so the caller's dictionary is larger after the call. TOC keys for which
		/// outputFilter returns false get no record, and their album is not queued. Neither the
		/// credits table nor a desc table gets records here.
		/// </summary>
		public static void Write(String fileOutput,
								 IDictionary<String, CDTocEntry> dicTocToAlbum,
								 DataTable tblInfo,
								 String serialNumber,
								 FunctionDelegate<bool, String> outputFilter,
								 IList<Dap3TocMaster> dap3Masters)
		{
			// Database definitions
			DictAlbum dictAlbum = new DictAlbum();
			DictArtist dictArtist = new DictArtist();
			DictDesc dictDesc = new DictDesc();
			WWNMetaDesc metaDesc = new WWNMetaDesc();

			DictTrack dictTrack = new DictTrack();
			DictGenre dictGenre = new DictGenre();
			DictPict dictPict = new DictPict();

			// view: LASSO_INFO
			ViewLassoInfo viewLassoInfo = new ViewLassoInfo();
			viewLassoInfo.Table = tblInfo;
			// Find in ReadLassoXML passes (subID, key), which only works because these two sort
			// columns match that key order.
			viewLassoInfo.RowFilter = String.Format("{0}={1}", "ATT_ID", 1004);
			viewLassoInfo.Sort = String.Format("{0}, {1}", "ATT_SUB_ID", "KEY");

			// Header
			DBHead head = new DBHead();
			// Both Write overloads put the same signature and version here, so the header alone
			// does not tell the two layouts apart.
			head.Signature = 0x3344574B;
			head.Version = 0x01010000;
			// ApplicationVersion1 records the running program's version and ApplicationVersion2
			// records this library's assembly version. Each part is cast to UInt16, so only its
			// low 16 bits are kept.
			Version version = Assembly.GetEntryAssembly().GetName().Version;
			head.ApplicationVersion1 = new UInt16[] {
				(UInt16) version.Major,
				(UInt16) version.Minor,
				(UInt16) version.Build,
				(UInt16) version.Revision,
			};
			version = Assembly.GetExecutingAssembly().GetName().Version;
			head.ApplicationVersion2 = new UInt16[] {
				(UInt16) version.Major,
				(UInt16) version.Minor,
				(UInt16) version.Build,
				(UInt16) version.Revision,
			};
			// Forty zero bytes; Tools.WriteAny writes whatever DBHead's marshalled layout holds.
			head.Reserved = new Byte[40];

			// Database
			WWNDB_StringTable dbStrTable = new WWNDB_StringTable();
			WWNDB_StringListTable dbStrListTable = new WWNDB_StringListTable();
			WWNDB_LassoList<LassoTrack> dbLassoTrackTable = new WWNDB_LassoList<LassoTrack>();
			WWNDB_LassoList<LassoAlbum> dbLassoAlbumTable = new WWNDB_LassoList<LassoAlbum>();
			WWNDB_AlbumTracksTable dbLassoAlbumTracksTable = new WWNDB_AlbumTracksTable();
			WWNDB_CreaditsTable dbLassoCreditTable = new WWNDB_CreaditsTable();
			WWNDB_LassoList<LassoArtist> dbLassoArtistTable = new WWNDB_LassoList<LassoArtist>();
			WWNDB_LassoList<LassoGenre> dbLassoGenreTable = new WWNDB_LassoList<LassoGenre>();
			WWNDB_LassoList<LassoToc> dbLassoTocTable = new WWNDB_LassoList<LassoToc>();
			WWNDB_TrackIndicesTable dbLassoTrackIndices = new WWNDB_TrackIndicesTable();
			WWNDB_TargetInfo dbTargetInfo = new WWNDB_TargetInfo();

			// Target Info
			dbTargetInfo.SerialNumber = dbStrTable.CreatePrivateString(serialNumber);

			List<String> albumIdList = new List<String>();
			// keyList2 snapshots the caller's keys before the loop below adds master TOCs, so
			// albumIdList ends up as the new master keys first, then the original keys. A master
			// TOC whose key the caller already had is not added from the master loop and appears
			// once, through keyList2.
			var keyList2 = new System.Collections.Generic.List<string>(dicTocToAlbum.Keys);
			//Toc with no album or track IDs must be added first else the lasso albums are affected.
			foreach (var master in dap3Masters)
			{
				foreach (var tocStr in master.Tocs.Values)
				{
					// master.StringTable turns a string-table ID into its text; the TOC's own key
					// is that text. Entries added from masters never carry art.
					var key = master.StringTable[tocStr.ID];
					if (!dicTocToAlbum.ContainsKey(key))
					{
						dicTocToAlbum.Add(key, (new WWNDataBuilder.CDTocEntry(key, master.StringTable[tocStr.AlbumID], tocStr.MediaNum, null)));
						albumIdList.Add(key);
					}
				}
			}
			albumIdList.AddRange(keyList2);
			foreach (String key in albumIdList)
			{
				// Skipped keys write no TOC record and do not queue their album.
				if (!outputFilter(key)) continue;

				CDTocEntry entry = dicTocToAlbum[key];
				LassoToc lassoToc = new LassoToc();
				lassoToc.ID = dbStrTable.Create(key);
				lassoToc.AlbumID = dbStrTable.Create(entry.AlbumID);
				// A media number above 65535 keeps only its low 16 bits.
				lassoToc.MediaNum = (UInt16)entry.MediaNum;

				if (entry.AlbumArt != null)
				{
					Bitmap bmp = entry.AlbumArt;
					Bitmap newImage = null;
					try
					{
						// Scales the art to fit a 220 by 220 box while keeping its aspect ratio.
						// For example, 500x250 gives ratioX 0.44 and ratioY 0.88, so ratio is 0.44
						// and the result is 220x110. Smaller images are scaled up: 100x50 gives
						// ratio 2.2 and also becomes 220x110.
						Double ratioX = 220.0 / bmp.Width;
						Double ratioY = 220.0 / bmp.Height;
						Double ratio = Math.Min(ratioX, ratioY);

						newImage = new Bitmap(bmp, (int)Math.Round(bmp.Width * ratio), (int)Math.Round(bmp.Height * ratio));
						bmp = newImage;

						// The JPEG bytes and their UniqueID come from PictureContents. The file
						// name is built from that ID, so the same image always maps to the same
						// file.
						IPictureContents pict = PictureContents.FromImage(bmp, ImageFormat.Jpeg);
						String fileNameArt = String.Format("{0}.jpg", pict.UniqueID);
						if (!dictPict.ContainsKey(pict.UniqueID))
						{
							// The art folder is created beside the output file, and its name must
							// match the player-side folder set below.
							String imgFolder = String.Format(@"{0}\dbupdateresponse.files", Path.GetDirectoryName(fileOutput));
							if (!Directory.Exists(imgFolder))
							{
								Directory.CreateDirectory(imgFolder);
							}

							File.WriteAllBytes(Path.Combine(imgFolder, fileNameArt), pict.Bytes);
							dictPict.Add(pict.UniqueID, String.Empty);
						}

						// The record stores a fixed path as the player sees it, not the local
						// folder the file was written to.
						String folderArt = "/zalnodor.dap/dbupdateresponse.files/";
						lassoToc.SolbetorPictFolderPath = dbStrTable.Create(folderArt);
						lassoToc.SolbetorArtFileName = dbStrTable.Create(fileNameArt);
					}
					finally
					{
						if (newImage != null)
						{
							newImage.Dispose();
							newImage = null;
						}
					}
				}

				// A record is added for every key that passes the filter, with or without art. An
				// album shared by several TOCs, such as one per disc, is queued only once.
				dbLassoTocTable.Add(lassoToc);
				AddDict(dictAlbum, entry.AlbumID, String.Empty);
			}

			// setting DB record
			processAlbum(dictAlbum, dap3Masters, viewLassoInfo, metaDesc, dictArtist, dictGenre, dictTrack, dictDesc, dbStrTable, dbStrListTable, dbLassoAlbumTracksTable, dbLassoTrackIndices, dbLassoCreditTable, dbLassoAlbumTable);
			processTrack(dictTrack, dap3Masters, viewLassoInfo, dictArtist, dictGenre, dbStrTable, dbLassoTrackTable);
			processArtist(dictArtist, dap3Masters, viewLassoInfo, metaDesc, dictGenre, dictDesc, dbStrTable, dbStrListTable, dbLassoArtistTable);
			processGenre(dictGenre, dbStrTable, dbLassoGenreTable);

			// Segmentation
			const Int32 FILLER_SIZE = 16;
			DBToc_1_1 toc = new DBToc_1_1();
			Byte[] filler = new Byte[FILLER_SIZE];
			// The filler's first byte holds its own length (16). Bytes 1 to 3 stay zero, and bytes
			// 4 to 15 are set to 0x33 by the loop.
			filler[0] = (Byte)FILLER_SIZE;
			for (int ndx = 4; ndx < filler.Length; ++ndx)
			{
				filler[ndx] = (Byte)0x33;
			}
			toc.OwnSize = (UInt32)Marshal.SizeOf(toc);
			// Each section's offset is the header and TOC sizes plus, for every earlier section,
			// its filler and its OwnSize, plus this section's own filler. For example, with a
			// 64-byte header and a 48-byte TOC, the string table would start at 64+48+16 = 128.
			// This sum must follow the same order as the writes below.
			UInt32 offset = (UInt32)Marshal.SizeOf(head) + toc.OwnSize;
			offset += (UInt32)filler.Length; toc.StringTable = offset;
			offset += dbStrTable.OwnSize;
			offset += (UInt32)filler.Length; toc.StringList = offset;
			offset += dbStrListTable.OwnSize;
			offset += (UInt32)filler.Length; toc.LassoTrack = offset;
			offset += dbLassoTrackTable.OwnSize;
			offset += (UInt32)filler.Length; toc.LassoAlbum = offset;
			offset += dbLassoAlbumTable.OwnSize;
			offset += (UInt32)filler.Length; toc.LassoAlbumTracks = offset;
			offset += dbLassoAlbumTracksTable.OwnSize;
			offset += (UInt32)filler.Length; toc.LassoArtist = offset;
			offset += dbLassoArtistTable.OwnSize;
			offset += (UInt32)filler.Length; toc.LassoGenre = offset;
			offset += dbLassoGenreTable.OwnSize;
			offset += (UInt32)filler.Length; toc.LassoToc = offset;
			offset += dbLassoTocTable.OwnSize;
			offset += (UInt32)filler.Length; toc.LassoTrackIndices = offset;
			offset += dbLassoTrackIndices.OwnSize;
			offset += (UInt32)filler.Length; toc.TargetInfo = offset;
			offset += dbLassoTrackIndices.OwnSize;

			// Writing to file
			using (FileStream file = File.Create(fileOutput))
			{
				Tools.WriteAny(file, head);
				Tools.WriteAny(file, toc);
				file.Write(filler, 0, filler.Length);
				dbStrTable.Write(file);
				file.Write(filler, 0, filler.Length);
				dbStrListTable.Write(file);
				file.Write(filler, 0, filler.Length);
				dbLassoTrackTable.Write(file);
				file.Write(filler, 0, filler.Length);
				dbLassoAlbumTable.Write(file);
				file.Write(filler, 0, filler.Length);
				dbLassoAlbumTracksTable.Write(file);
				file.Write(filler, 0, filler.Length);
				dbLassoArtistTable.Write(file);
				file.Write(filler, 0, filler.Length);
				dbLassoGenreTable.Write(file);
				file.Write(filler, 0, filler.Length);
				dbLassoTocTable.Write(file);
				file.Write(filler, 0, filler.Length);
				dbLassoTrackIndices.Write(file);
				file.Write(filler, 0, filler.Length);
				dbTargetInfo.Write(file);
				file.Write(filler, 0, filler.Length);
			}
		}
		#endregion

		#region Writer for Firmware 1.x / 2.x
		/// <summary>
		/// Firmware 1.x/2.x writer. It builds a SOLBETOR track table from T_SONG_MASTER and
		/// playlists from T_PLAYLIST_SONG, then the Lasso tables. There are no masters here, so
		/// every album, track and artist comes from XML in tblInfo. No records are added to
		/// dbLassoDescTable.
		/// </summary>
		public static void Write(String fileOutput, DataSet dsUSB, DataTable tblInfo)
		{
			// temporary hash table with Song ID
			Dictionary<String, UInt16> hashSongIDAndID = new Dictionary<String, UInt16>();

			// Database definitions
			DictAlbum dictAlbum = new DictAlbum();
			DictArtist dictArtist = new DictArtist();
			DictDesc dictDesc = new DictDesc();
			WWNMetaDesc metaDesc = new WWNMetaDesc();

			DictTrack dictTrack = new DictTrack();
			// Receives the tracks of every queued album together with their disc and track numbers
			// from processAlbum. dictTrack holds only track IDs found on songs. The two are merged
			// after processAlbum, so only tracks that songs use are written, but they carry the
			// album-derived numbers.
			DictTrack dictTrack0 = new DictTrack();
			DictGenre dictGenre = new DictGenre();

			// view: LASSO_INFO
			ViewLassoInfo viewLassoInfo = new ViewLassoInfo();
			viewLassoInfo.Table = tblInfo;
			viewLassoInfo.RowFilter = String.Format("{0}={1}", "ATT_ID", 1004);
			viewLassoInfo.Sort = String.Format("{0}, {1}", "ATT_SUB_ID", "KEY");

			// Header
			DBHead head = new DBHead();
			head.Signature = 0x3344574B;
			head.Version = 0x01010000;
			Version version = Assembly.GetEntryAssembly().GetName().Version;
			head.ApplicationVersion1 = new UInt16[] {
				(UInt16) version.Major,
				(UInt16) version.Minor,
				(UInt16) version.Build,
				(UInt16) version.Revision,
			};
			version = Assembly.GetExecutingAssembly().GetName().Version;
			head.ApplicationVersion2 = new UInt16[] {
				(UInt16) version.Major,
				(UInt16) version.Minor,
				(UInt16) version.Build,
				(UInt16) version.Revision,
			};
			head.Reserved = new Byte[40];

			// Database
			WWNDB_LassoList<SOLBETORTrack> dbSolbetorTrackTable = new WWNDB_LassoList<SOLBETORTrack>();
			WWNDB_LassoList<SOLBETORPlaylist> dbSolbetorPlaylistTable = new WWNDB_LassoList<SOLBETORPlaylist>();
			WWNDB_SOLBETORPlaylistTrackTable dbSOLBETORPlaylistTrackTable = new WWNDB_SOLBETORPlaylistTrackTable();
			WWNDB_StringTable dbStrTable = new WWNDB_StringTable();
			WWNDB_StringListTable dbStrListTable = new WWNDB_StringListTable();
			WWNDB_LassoList<LassoTrack> dbLassoTrackTable = new WWNDB_LassoList<LassoTrack>();
			WWNDB_LassoList<LassoAlbum> dbLassoAlbumTable = new WWNDB_LassoList<LassoAlbum>();
			WWNDB_AlbumTracksTable dbLassoAlbumTracksTable = new WWNDB_AlbumTracksTable();
			WWNDB_CreaditsTable dbLassoCredisTable = new WWNDB_CreaditsTable();
			WWNDB_LassoList<LassoArtist> dbLassoArtistTable = new WWNDB_LassoList<LassoArtist>();
			WWNDB_LassoList<LassoGenre> dbLassoGenreTable = new WWNDB_LassoList<LassoGenre>();
			WWNDB_LassoList<LassoDesc> dbLassoDescTable = new WWNDB_LassoList<LassoDesc>();
			WWNDB_TrackIndicesTable dbLassoTrackIndices = new WWNDB_TrackIndicesTable();

			// Set dummy data to row ID=0 of the album list.
			STRING strDummy = dbStrTable.CreatePrivateString(String.Empty);
			LassoTrack lassoDummy = new LassoTrack();
			lassoDummy.Id = strDummy;
			lassoDummy.nMediaNum = 1;
			dbLassoTrackTable.Add(lassoDummy);

			using (DataView viewTracks = new DataView())
			using (DataView icons = new DataView()) {
				viewTracks.Table = dsUSB.Tables["T_SONG_MASTER"];
				// The sort order decides each song's index in the SOLBETOR track table, and playlists
				// refer to songs by that index.
				viewTracks.Sort = String.Format("{0}, {1}", "ALBUM_NAME", "ALBUM_TRACK");
				icons.Table = dsUSB.Tables["T_SONGATT"];
				// Keeps only the rows with ATT_ID 1004 and ATT_SUB_ID 1. The SONG_ID sort lets
				// icons.Find(songID) locate them, returning -1 when the song has none.
				icons.RowFilter = String.Format("{0}={1} and {2}={3}", 
					"ATT_ID", 1004, 
					"ATT_SUB_ID", 1);
				icons.Sort = String.Format("{0}", "SONG_ID");
				foreach (DataRowView row in viewTracks) {
					// Every column read here must hold a value, because a DBNull makes the direct
					// cast throw. ALBUM_TRACK must be an int.
					String songID = (String) row["SONG_ID"];
					hashSongIDAndID.Add(songID, (UInt16) hashSongIDAndID.Count);
					String trackName = (String) row["SONG_NAME"];
					String trackFolder = (String) row["TARGET_FOLDER"];
					String trackFile = (String) row["FILE_NAME"];
					String albumName = (String) row["ALBUM_NAME"];
					String artistName = (String) row["ARTIST_NAME"];
					String genreName = (String) row["GENRE_NAME"];
					String pictID = (String) row["PICT_ID"];
					int trackNum = (int) row["ALBUM_TRACK"];
					String year = (String) row["YEAR"];
					String composer = (String) row["COMPOSER_NAME"];
					// A non-empty folder gets a leading slash, so "Music/A" becomes "/Music/A"; an
					// empty folder stays empty.
					if (!String.IsNullOrEmpty(trackFolder)) {
						trackFolder = "/" + trackFolder;
					}

					// album art
					String pictFilePath = String.Empty;
					String pictFileName = String.Empty;
					if (!String.IsNullOrEmpty(pictID)) {
						// The art folder name comes from the first two characters of the picture
						// ID. For example, "ab12" gives "/zalnodor.dap/art_ab/" and "ab12.jpg".
						// The ID must have at least two characters or Substring throws.
						pictFilePath = String.Format("/zalnodor.dap/art_{0}/", pictID.Substring(0, 2));
						pictFileName = String.Format("{0}.jpg", pictID);
					}
					
					// find trackID/albumID/artistID/genreID
					string strSolbetorTrackID, strSolbetorAlbumID, strSolbetorArtistID, strSolbetorGenreID;
					strSolbetorTrackID = strSolbetorAlbumID = strSolbetorArtistID = strSolbetorGenreID = String.Empty;

					// The attribute row maps STR_VALUE1 to the track ID, STR_VALUE2 to the artist
					// ID, STR_VALUE3 to the genre ID and STR_VALUE4 to the album ID. If the song
					// has no row, all four stay empty.
					int iid = icons.Find(songID);
					if (0 <= iid) {
						DataRowView attrs = icons[iid];
						strSolbetorTrackID	= (String) attrs["STR_VALUE1"];
						strSolbetorArtistID	= (String) attrs["STR_VALUE2"];
						strSolbetorGenreID	= (String) attrs["STR_VALUE3"];
						strSolbetorAlbumID	= (String) attrs["STR_VALUE4"];
					}
					// Genre IDs are not queued here; genres reach dictGenre only through
					// processAlbum, processTrack and processArtist. The { 0, 0 } track placeholder
					// is replaced after processAlbum if an album lists that track.
					if (!String.IsNullOrEmpty(strSolbetorAlbumID)) AddDict(dictAlbum, strSolbetorAlbumID, String.Empty);
					if (!String.IsNullOrEmpty(strSolbetorArtistID)) AddDict(dictArtist, strSolbetorArtistID, String.Empty);
					if (!String.IsNullOrEmpty(strSolbetorTrackID)) AddDict(dictTrack, strSolbetorTrackID, new int[] { 0, 0 });

					// Set DB records
					SOLBETORTrack dbSolbetorTrack = new SOLBETORTrack();
					dbSolbetorTrack.SolbetorTrackName = dbStrTable.Create(trackName);
					dbSolbetorTrack.SolbetorSongFolderPath = dbStrTable.Create(trackFolder);
					dbSolbetorTrack.SolbetorSongFileName = dbStrTable.Create(trackFile);
					dbSolbetorTrack.SolbetorSongID = dbStrTable.Create(songID);
					dbSolbetorTrack.SolbetorAlbumName = dbStrTable.Create(albumName);
					dbSolbetorTrack.SolbetorArtistName = dbStrTable.Create(artistName);
					dbSolbetorTrack.SolbetorGenreName = dbStrTable.Create(genreName);
					dbSolbetorTrack.SolbetorPictID = dbStrTable.Create(pictID);
					dbSolbetorTrack.SolbetorPictFolderPath = dbStrTable.Create(pictFilePath);
					dbSolbetorTrack.SolbetorArtFileName = dbStrTable.Create(pictFileName);

					// A song with an album ID but no track ID links to the dummy row 0. In every
					// other case the track ID string, possibly empty, is stored.
					if (!String.IsNullOrEmpty(strSolbetorAlbumID) && String.IsNullOrEmpty(strSolbetorTrackID)) {
						dbSolbetorTrack.LassoTrackID = strDummy;
					} else {
						dbSolbetorTrack.LassoTrackID = dbStrTable.Create(strSolbetorTrackID);
					}
					dbSolbetorTrack.LassoAlbumID = dbStrTable.Create(strSolbetorAlbumID);
					dbSolbetorTrack.LassoArtistID = dbStrTable.Create(strSolbetorArtistID);
					dbSolbetorTrack.LassoGenreID = dbStrTable.Create(strSolbetorGenreID);

					dbSolbetorTrack.SolbetorTrackNo = (UInt32) trackNum;
					dbSolbetorTrack.SolbetorYear = dbStrTable.Create(StringFunctions.ParseYear(year));
					dbSolbetorTrack.SolbetorComposerName = dbStrTable.Create(composer);

					dbSolbetorTrackTable.Add(dbSolbetorTrack);
				}
			}

			List<String> playlistNames = new List<String>();
			Dictionary<String, List<ushort>> trackLists = new Dictionary<String, List<ushort>>();
			using (DataView view = new DataView()) {
				view.Table = dsUSB.Tables["T_PLAYLIST_SONG"];
				// The sort puts each playlist's rows in PLAYLIST_NO order. Since playlistNames
				// records names as they are first seen, playlists come out in PLAYLIST_NAME order.
				view.Sort = "PLAYLIST_NAME, PLAYLIST_NO";
				foreach (DataRowView row in view) {
					String songID = (String) row["SONG_ID"];
					// Playlist rows whose song is not in the track table are dropped. A playlist
					// whose songs are all missing gets no record.
					if (hashSongIDAndID.ContainsKey(songID)) {
						UInt16 trackNum = hashSongIDAndID[songID];
						String playlistName = (String) row["PLAYLIST_NAME"];
						if (!trackLists.ContainsKey(playlistName)) {
							playlistNames.Add(playlistName);
							trackLists.Add(playlistName, new List<UInt16>());
						}
						trackLists[playlistName].Add(trackNum);
					}
				}
			}
			foreach (String playlistName in playlistNames) {
				SOLBETORPlaylist record = new SOLBETORPlaylist();
				record.SolbetorPlaylistName = dbStrTable.Create(playlistName);
				// The stored list holds track table indices from hashSongIDAndID, in playlist
				// order.
				record.SolbetorTrackList = dbSOLBETORPlaylistTrackTable.Create(trackLists[playlistName]);
				dbSolbetorPlaylistTable.Add(record);
			}

			// ----------
			// DBの作成
			// ----------
			IList<Dap3TocMaster> dap3Masters = new Dap3TocMaster[0];
			processAlbum(dictAlbum, dap3Masters, viewLassoInfo, metaDesc, dictArtist, dictGenre, dictTrack0, dictDesc, dbStrTable, dbStrListTable, dbLassoAlbumTracksTable, dbLassoTrackIndices, dbLassoCredisTable, dbLassoAlbumTable);
			// Iterating over a copy of the keys lets the loop assign values without enumerating
			// the dictionary it changes. Tracks that no album lists keep { 0, 0 }.
			foreach (String addTrackID in new List<String>(dictTrack.Keys))
			{
				if (dictTrack0.ContainsKey(addTrackID))
				{
					dictTrack[addTrackID] = dictTrack0[addTrackID];
				}
			}
			processTrack(dictTrack, dap3Masters, viewLassoInfo, dictArtist, dictGenre, dbStrTable, dbLassoTrackTable);
			processArtist(dictArtist, dap3Masters, viewLassoInfo, metaDesc, dictGenre, dictDesc, dbStrTable, dbStrListTable, dbLassoArtistTable);
			processGenre(dictGenre, dbStrTable, dbLassoGenreTable);

			// Segmentation
			const Int32 FILLER_SIZE = 16;
			// The older TOC layout adds SOLBETOR, credits and desc sections and has no target-info
			// section, so its offset chain differs from the 3.x writer.
			DBToc toc = new DBToc();
			Byte[] filler = new Byte[FILLER_SIZE];
			filler[0] = (Byte) FILLER_SIZE;
			for (int ndx = 4; ndx < filler.Length; ++ndx) {
				filler[ndx] = (Byte) 0x33;
			}
			toc.OwnSize = (UInt32) Marshal.SizeOf(toc);
			UInt32 offset = (UInt32) Marshal.SizeOf(head) + toc.OwnSize;
			offset += (UInt32) filler.Length; toc.SolbetorTrack = offset;
			offset += dbSolbetorTrackTable.OwnSize;
			offset += (UInt32) filler.Length; toc.SolbetorPlaylist = offset;
			offset += dbSolbetorPlaylistTable.OwnSize;
			offset += (UInt32) filler.Length; toc.SolbetorPlaylistTrack = offset;
			offset += dbSOLBETORPlaylistTrackTable.OwnSize;
			offset += (UInt32) filler.Length; toc.StringTable = offset;
			offset += dbStrTable.OwnSize;
			offset += (UInt32) filler.Length; toc.StringList = offset;
			offset += dbStrListTable.OwnSize;
			offset += (UInt32) filler.Length; toc.LassoTrack = offset;
			offset += dbLassoTrackTable.OwnSize;
			offset += (UInt32) filler.Length; toc.LassoAlbum = offset;
			offset += dbLassoAlbumTable.OwnSize;
			offset += (UInt32) filler.Length; toc.LassoAlbumTracks = offset;
			offset += dbLassoAlbumTracksTable.OwnSize;
			offset += (UInt32) filler.Length; toc.LassoCredits = offset;
			offset += dbLassoCredisTable.OwnSize;
			offset += (UInt32) filler.Length; toc.LassoArtist = offset;
			offset += dbLassoArtistTable.OwnSize;
			offset += (UInt32) filler.Length; toc.LassoGenre = offset;
			offset += dbLassoGenreTable.OwnSize;
			offset += (UInt32) filler.Length; toc.LassoDesc = offset;
			offset += dbLassoDescTable.OwnSize;
			offset += (UInt32) filler.Length; toc.LassoTrackIndices = offset;
			offset += dbLassoTrackIndices.OwnSize;

			// Writing to file
			using (FileStream file = File.Create(fileOutput)) {
				Tools.WriteAny(file, head);
				Tools.WriteAny(file, toc);
				file.Write(filler, 0, filler.Length);
				dbSolbetorTrackTable.Write(file);
				file.Write(filler, 0, filler.Length);
				dbSolbetorPlaylistTable.Write(file);
				file.Write(filler, 0, filler.Length);
				dbSOLBETORPlaylistTrackTable.Write(file);
				file.Write(filler, 0, filler.Length);
				dbStrTable.Write(file);
				file.Write(filler, 0, filler.Length);
				dbStrListTable.Write(file);
				file.Write(filler, 0, filler.Length);
				dbLassoTrackTable.Write(file);
				file.Write(filler, 0, filler.Length);
				dbLassoAlbumTable.Write(file);
				file.Write(filler, 0, filler.Length);
				dbLassoAlbumTracksTable.Write(file);
				file.Write(filler, 0, filler.Length);
				dbLassoCredisTable.Write(file);
				file.Write(filler, 0, filler.Length);
				dbLassoArtistTable.Write(file);
				file.Write(filler, 0, filler.Length);
				dbLassoGenreTable.Write(file);
				file.Write(filler, 0, filler.Length);
				dbLassoDescTable.Write(file);
				file.Write(filler, 0, filler.Length);
				dbLassoTrackIndices.Write(file);
				file.Write(filler, 0, filler.Length);
			}
		}
		#endregion

		#region Lasso XML processing
		/// <summary>
		/// The callers use subID 1 for albums, 2 for artists and 3 for tracks. The result is null
		/// when no row matches, when STR_VALUE1 is empty, or when the XML does not parse, and every
		/// caller then skips that ID without writing a record.
		/// </summary>
		private static XmlDocument ReadLassoXML(DataView viewLassoInfo, int subID, String key) {
			int find = viewLassoInfo.Find(new Object[] { subID, key });
			if (find < 0) {
				return null;
			}

			DataRowView row = viewLassoInfo[find]; 
			String xml = (String)row["STR_VALUE1"];
			if (String.IsNullOrEmpty(xml)) {
				return null;
			} else {
				XmlDocument doc = new XmlDocument();
				try {
					doc.LoadXml(xml);
				} catch (XmlException) {
					doc = null;
				}
				return doc;
			}
		}
		
		/// <summary>
		/// For each queued album ID, it uses the first master (in list order) whose reverse string
		/// table and album table both contain the ID, copying its fields. Otherwise it reads the
		/// album XML. An album found in neither place is skipped. Both paths queue the album's
		/// artist, genre and tracks for the later steps.
		/// </summary>
		private static void processAlbum(DictAlbum dictAlbum,
										IList<Dap3TocMaster> dap3Masters,
										ViewLassoInfo viewLassoInfo,
										WWNMetaDesc metaDesc,
										DictArtist dictArtist,
										DictGenre dictGenre,
										DictTrack dictTrack,
										DictDesc dictDesc,
										WWNDB_StringTable dbStrTable,
										WWNDB_StringListTable dbStrListTable,
										WWNDB_AlbumTracksTable dbLassoAlbumTracksTable,
										WWNDB_TrackIndicesTable dbLassoTrackIndices,
										WWNDB_CreaditsTable dbLassoCreditTable,
										WWNDB_LassoList<LassoAlbum> dbLassoAlbumTable)
		{
			foreach (String albumId in dictAlbum.Keys)
			{
				Dap3TocMaster master = null;
				LassoAlbum album = new LassoAlbum(); 
				LassoAlbum lassoAlbum = new LassoAlbum();
				List<STRING> trackIds = new List<STRING>();
				List<UInt32> firstTrackByMediaIndex = new List<UInt32>();

				foreach (var m in dap3Masters)
				{
					// StringTableR maps text back to a string-table ID, the reverse of
					// StringTable. The break makes the earliest matching master win.
					if (m.StringTableR.ContainsKey(albumId))
					{
						var id = m.StringTableR[albumId];
						if (m.Albums.ContainsKey(id))
						{
							master = m;
							album = m.Albums[id];
							break;
						}
					}
				}

				if (master != null)
				{
					if (!album.Performer.IsEmpty())
						AddDict(dictArtist, master.StringTable[album.Performer], string.Empty);

					if (!album.Genre.IsEmpty())
						AddDict(dictGenre, master.StringTable[album.Genre], master.StringTable[master.Genres[album.Genre].Name]);

					lassoAlbum.Id = dbStrTable.Create(albumId);
					lassoAlbum.nMediaNum = album.nMediaNum;
					lassoAlbum.nMediaCount = album.nMediaCount;

					lassoAlbum.Title = dbStrTable.Create(master.StringTable[album.Title]);
					lassoAlbum.TitleYomi = dbStrTable.Create(master.StringTable[album.TitleYomi]);
					lassoAlbum.Performer = dbStrTable.Create(master.StringTable[album.Performer]);
					lassoAlbum.Composer = dbStrTable.Create(master.StringTable[album.Composer]);
					lassoAlbum.Genre = dbStrTable.Create(master.StringTable[album.Genre]);

					lassoAlbum.nConfidence = album.nConfidence;
					lassoAlbum.Language = dbStrTable.Create(master.StringTable[album.Language]);
					lassoAlbum.ImageUrl = dbStrTable.Create(master.StringTable[album.ImageUrl]);

					lassoAlbum.Upc = dbStrTable.Create(master.StringTable[album.Upc]);

					lassoAlbum.RelYear = dbStrTable.Create(master.StringTable[album.RelYear]);
					lassoAlbum.nPickFlag = album.nPickFlag;
					lassoAlbum.KeyTitle = dbStrTable.Create(master.StringTable[album.KeyTitle]);

					// Track IDs
					foreach (var trackID in master.AlbumTracks[album.Tracks])
					{
						var track = master.Tracks[trackID];
						String tStr = master.StringTable[trackID];
						trackIds.Add(dbStrTable.Create(tStr));
						AddDict(dictTrack, tStr, new int[] { track.nMediaNum, track.nTrackNum });
					}

					// First Track indices
					foreach (var trackIdx in master.TrackIndices[album.FirstTrackByMedia])
					{
						firstTrackByMediaIndex.Add(trackIdx);
					}
					lassoAlbum.Tracks = dbLassoAlbumTracksTable.Create(trackIds);
					lassoAlbum.FirstTrackByMedia = dbLassoTrackIndices.Create(firstTrackByMediaIndex);
					dbLassoAlbumTable.Add(lassoAlbum);
				}
				else
				{
					XmlDocument doc = ReadLassoXML(viewLassoInfo, 1, albumId);
					if (doc == null) continue;
					XmlElement root = doc.SelectSingleNode("//album") as XmlElement;
					if (root == null) continue;
					lassoAlbum.Id = dbStrTable.Create(albumId);
					// XML albums always get media number 0, and nMediaCount falls back to 0 when
					// numDiscs is missing or not a number.
					lassoAlbum.nMediaNum = 0;
					lassoAlbum.nMediaCount = GetNodeValueIndirect(root, @"numDiscs/text()", 0);
					lassoAlbum.Title = dbStrTable.Create(GetNodeValueIndirect(root, @"title/text()"));
					lassoAlbum.TitleYomi = dbStrTable.Create(GetNodeValueIndirect(root, @"titleYOMI/text()"));
					var artist = GetNodeValueIndirect(root, @"artistID/text()");
					lassoAlbum.Performer = dbStrTable.Create(artist);
					// An album without artistID queues the empty string, which processArtist then
					// looks up like any other key.
					AddDict(dictArtist, artist, String.Empty);
					var genre = GetNodeValueIndirect(root, @"genreCode/text()");
					var desc = GetNodeValueIndirect(root, @"genreDesc/text()");
					lassoAlbum.Genre = dbStrTable.Create(genre);
					AddDict(dictGenre, genre, desc);

					lassoAlbum.nConfidence = GetNodeValueIndirect(root, @"confidence/text()", 0);
					lassoAlbum.Language = dbStrTable.Create(GetNodeValueIndirect(root, @"language/text()"));
					lassoAlbum.ImageUrl = dbStrTable.Create(GetNodeValueIndirect(root, @"imageURL/text()"));

					lassoAlbum.RelYear = dbStrTable.Create(GetNodeValueIndirect(root, @"date/text()"));
					lassoAlbum.nPickFlag = GetNodeValueIndirect(root, @"pick/text()", 0);
					lassoAlbum.KeyTitle = dbStrTable.Create(GetNodeValueIndirect(root, @"keyTitle/text()"));

					int sumTracks = 0;
					XmlNodeList discs = root.SelectNodes(@"discs/disc");
					for (int discIdx = 0, discCnt = discs.Count; discIdx < discCnt; ++discIdx)
					{
						XmlNode disc = discs[discIdx];
						XmlNodeList tracks = disc.SelectNodes(@"tracks/track");
						for (int trackIdx = 0, trackCnt = tracks.Count; trackIdx < trackCnt; ++trackIdx)
						{
							XmlNode track = tracks[trackIdx];
							string trackID = GetNodeValueIndirect(track, @"trackID/text()");
							if (!String.IsNullOrEmpty(trackID))
							{
								// The media number comes from the disc element, with 0 as the
								// default. The track number is the 1-based position among the
								// disc's track elements, not a value read from the XML.
								int mediaNum = GetNodeValueIndirect(disc, @"mediaNumber/text()", 0);
								int trackNum = trackIdx + 1;
								trackIds.Add(dbStrTable.Create(trackID));
								AddDict(dictTrack, trackID, new [] { mediaNum, trackNum });
							}
						}
						// Records where each disc starts in the album's running track count. For
						// example, discs of 12 and 10 tracks give [0, 12].
						firstTrackByMediaIndex.Add((UInt32) sumTracks);
						sumTracks += tracks.Count;
					}
					lassoAlbum.Tracks = dbLassoAlbumTracksTable.Create(trackIds);
					lassoAlbum.FirstTrackByMedia = dbLassoTrackIndices.Create(firstTrackByMediaIndex);
					dbLassoAlbumTable.Add(lassoAlbum);
				}
			}
		}

		/// <summary>
		/// Uses the same master-then-XML lookup as processAlbum, keyed by track ID. It queues each
		/// track's performer, composer and genre. A track found in neither source writes no record,
		/// because continue skips the Add.
		/// </summary>
		private static void processTrack(DictTrack dictTrack,
										IList<Dap3TocMaster> dap3Masters,
										ViewLassoInfo viewLassoInfo,
										DictArtist dictArtist,
										DictGenre dictGenre,
										WWNDB_StringTable dbStrTable,
										WWNDB_LassoList<LassoTrack> dbLassoTrackTable)
		{
			foreach (String trackId in dictTrack.Keys)
			{
				Dap3TocMaster master = null;
				LassoTrack src = new LassoTrack();
				LassoTrack dst = new LassoTrack();
				foreach (var m in dap3Masters)
				{
					if (m.StringTableR.ContainsKey(trackId))
					{
						var id = m.StringTableR[trackId];
						if (m.Tracks.ContainsKey(id))
						{
							master = m;
							src = m.Tracks[id];
							break;
						}
					}
				}

				if (master != null)
				{
					if (!src.Performer.IsEmpty())
						AddDict(dictArtist, master.StringTable[src.Performer], string.Empty);

					if (!src.Composer.IsEmpty())
						AddDict(dictArtist, master.StringTable[src.Composer], string.Empty);

					if (!src.Genre.IsEmpty())
						AddDict(dictGenre, master.StringTable[src.Genre], master.StringTable[master.Genres[src.Genre].Name]);

					dst.Id = dbStrTable.Create(trackId);
					dst.Title = dbStrTable.Create(master.StringTable[src.Title]);
					dst.TitleYomi = dbStrTable.Create(master.StringTable[src.TitleYomi]);
					dst.Performer = dbStrTable.Create(master.StringTable[src.Performer]);
					dst.Composer = dbStrTable.Create(master.StringTable[src.Composer]);
					dst.Genre = dbStrTable.Create(master.StringTable[src.Genre]);
					dst.nTime = src.nTime;
					dst.Language = dbStrTable.Create(master.StringTable[src.Language]);
					dst.nConfidence = src.nConfidence;
					dst.nMediaNum = src.nMediaNum;
					dst.nTrackNum = src.nTrackNum;
					dst.nPickFlag = src.nPickFlag;
					dst.KeyTitle = dbStrTable.Create(master.StringTable[src.KeyTitle]);
					dst.Work = dbStrTable.Create(master.StringTable[src.Work]);
					dst.Part = dbStrTable.Create(master.StringTable[src.Part]);
					dst.Conductor = dbStrTable.Create(master.StringTable[src.Conductor]);
					dst.PerfDate = dbStrTable.Create(master.StringTable[src.PerfDate]);
					dst.CompDate = dbStrTable.Create(master.StringTable[src.CompDate]);
				}
				else
				{
					XmlDocument doc = ReadLassoXML(viewLassoInfo, 3, trackId);
					if (doc == null) continue;
					XmlElement root = doc.SelectSingleNode("//track") as XmlElement;
					if (root == null) continue;
					dst.Id = dbStrTable.Create(trackId);
					dst.Title = dbStrTable.Create(GetNodeValueIndirect(root, @"title/text()"));
					dst.TitleYomi = dbStrTable.Create(GetNodeValueIndirect(root, @"titleYOMI/text()"));
					// Only the first performer and the first composer are taken, because of the
					// [1] in each XPath. Both are queued as artists, even when empty.
					var artist = GetNodeValueIndirect(root, @"performers/shortPerformer[1]/ID/text()");
					dst.Performer = dbStrTable.Create(artist);
					AddDict(dictArtist, artist, String.Empty);
					artist = GetNodeValueIndirect(root, @"composers/shortComposer[1]/ID/text()");
					dst.Composer = dbStrTable.Create(artist);
					AddDict(dictArtist, artist, String.Empty);

					var genre = GetNodeValueIndirect(root, @"genreCode/text()");
					var desc = GetNodeValueIndirect(root, @"genreDesc/text()");
					dst.Genre = dbStrTable.Create(genre);
					AddDict(dictGenre, genre, desc);

					dst.nTime = GetNodeValueIndirect(root, @"time/text()", 0);
					dst.Language = dbStrTable.Create(GetNodeValueIndirect(root, @"language/text()"));

					dst.nConfidence = GetNodeValueIndirect(root, @"confidence/text()", 0);
					// The disc and track numbers come from the dictTrack value set when the track
					// was queued, not from the track XML.
					dst.nMediaNum = dictTrack[trackId][0];
					dst.nTrackNum = dictTrack[trackId][1];
					dst.nPickFlag = GetNodeValueIndirect(root, @"pick/text()", 0);
					dst.KeyTitle = dbStrTable.Create(GetNodeValueIndirect(root, @"keyTitle/text()"));
					dst.Work = dbStrTable.Create(GetNodeValueIndirect(root, @"work/text()"));
					dst.Part = dbStrTable.Create(GetNodeValueIndirect(root, @"part/text()"));
					dst.Conductor = dbStrTable.Create(GetNodeValueIndirect(root, @"ClassicalTrackData/Conductors/conductor[1]/ID/text()"));
					dst.PerfDate = dbStrTable.Create(GetNodeValueIndirect(root, @"ClassicalTrackData/performanceDate/text()"));
					dst.CompDate = dbStrTable.Create(GetNodeValueIndirect(root, @"ClassicalTrackData/compositionDate/text()"));
				}
				dbLassoTrackTable.Add(dst);
			}
		}

		/// <summary>
		/// Uses the same master-then-XML lookup for artists, keyed by the ID queued from albums and
		/// tracks. It queues each artist's genre, so it must run before processGenre.
		/// </summary>
		private static void processArtist(DictArtist dictArtist,
										IList<Dap3TocMaster> dap3Masters,
										ViewLassoInfo viewLassoInfo,
										WWNMetaDesc metaDesc,
										DictGenre dictGenre,
										DictDesc dictDesc,
										WWNDB_StringTable dbStrTable,
										WWNDB_StringListTable dbStrListTable,
										WWNDB_LassoList<LassoArtist> dbLassoArtistTable)
		{
			foreach (String artistId in dictArtist.Keys)
			{
				Dap3TocMaster master = null;
				LassoArtist src = new LassoArtist();
				LassoArtist dst = new LassoArtist();
				foreach (var m in dap3Masters)
				{
					if (m.StringTableR.ContainsKey(artistId))
					{
						var id = m.StringTableR[artistId];
						if (m.Artists.ContainsKey(id))
						{
							master = m;
							src = m.Artists[id];
							break;
						}
					}
				}

				if (master != null)
				{
					if (!src.Genre.IsEmpty())
						AddDict(dictGenre, master.StringTable[src.Genre], master.StringTable[master.Genres[src.Genre].Name]);

					dst.Id = dbStrTable.Create(artistId);
					dst.Name = dbStrTable.Create(master.StringTable[src.Name]);
					dst.NameYomi = dbStrTable.Create(master.StringTable[src.NameYomi]);
					dst.KeyName = dbStrTable.Create(master.StringTable[src.KeyName]);
					dst.Genre = dbStrTable.Create(master.StringTable[src.Genre]);
				}
				else
				{
					XmlDocument doc = ReadLassoXML(viewLassoInfo, 2, artistId);
					if (doc == null) continue;
					XmlElement root = doc.SelectSingleNode("//performer") as XmlElement;
					if (root == null) continue;
					dst.Id = dbStrTable.Create(artistId);
					dst.Name = dbStrTable.Create(GetNodeValueIndirect(root, @"performerName/text()"));
					dst.NameYomi = dbStrTable.Create(GetNodeValueIndirect(root, @"performerNameYOMI/text()"));
					dst.KeyName = dbStrTable.Create(GetNodeValueIndirect(root, @"performerKeyName/text()"));
					var genre = GetNodeValueIndirect(root, @"genreCode/text()");
					var desc = GetNodeValueIndirect(root, @"genreDesc/text()");
					dst.Genre = dbStrTable.Create(genre);
					AddDict(dictGenre, genre, desc);
				}
				dbLassoArtistTable.Add(dst);
			}
		}

		/// <summary>
		/// Writes one record per queued genre code. The name is the description from whichever step
		/// queued that code first.
		/// </summary>
		private static void processGenre(Dictionary<String, String> dictGenre,
										WWNDB_StringTable dbStrTable,
										WWNDB_LassoList<LassoGenre> dbLassoGenreTable)
		{
			foreach (String genreId in dictGenre.Keys)
			{
				LassoGenre record = new LassoGenre();
				record.Id = dbStrTable.Create(genreId);
				record.Name = dbStrTable.Create(dictGenre[genreId]);
				dbLassoGenreTable.Add(record);
			}
		}
		#endregion

		#region Text
		/// <summary>
		/// Makes a lookup text fit for the string table: null becomes empty, and control characters
		/// (a null would end the string on the player) become spaces.
		/// </summary>
		public static String ReplaceText(String text) {
			if (text == null) {
				return String.Empty;
			}
			// Length and position are kept, so only the affected characters change: "a\tb" becomes
			// "a b".
			char[] chars = text.ToCharArray();
			for (int i = 0; i < chars.Length; ++i) {
				if (Char.IsControl(chars[i])) {
					chars[i] = ' ';
				}
			}
			return new String(chars);
		}
		#endregion

		#region Node Value Extracters
		/// <summary>
		/// Element nodes have a null Value, which is why every XPath used here selects text(). A
		/// missing node also returns the default.
		/// </summary>
		private static String GetNodeValue(XmlNode node, String strDefault) {
			if ((node == null) || (node.Value == null)) {
				return strDefault;
			} else {
				return node.Value;
			}
		}
		/// <summary>
		/// The default is used for a missing node, empty text, non-numeric text or a value outside
		/// Int32. For example, "12a" gives nDefault, while " 7 " parses to 7.
		/// </summary>
		private static int GetNodeValue(XmlNode node, int nDefault) {
			int nReturn;
			if ((node == null) || String.IsNullOrEmpty(node.Value) || !Int32.TryParse(node.Value, out nReturn)) {
				nReturn = nDefault;
			}
			return nReturn;
		}
		private static long GetNodeValue(XmlNode node, long nDefault) {
			long nReturn;
			if ((node == null) || String.IsNullOrEmpty(node.Value) || !Int64.TryParse(node.Value, out nReturn)) {
				nReturn = nDefault;
			}
			return nReturn;
		}

		/// <summary>
		/// The XPath is evaluated relative to ndBase, so paths such as "title/text()" read a child
		/// of the album, track or performer element passed in.
		/// </summary>
		private static String GetNodeValueIndirect(XmlNode ndBase, String sXPath, String strDefault) {
			return GetNodeValue(ndBase.SelectSingleNode(sXPath), strDefault);
		}
		private static String GetNodeValueIndirect(XmlNode ndBase, String sXPath) {
			return GetNodeValue(ndBase.SelectSingleNode(sXPath), String.Empty);
		}
		/// <summary>
		/// Missing or unparsable values become nDefault; the callers use 0 for counts, flags and
		/// times.
		/// </summary>
		private static int GetNodeValueIndirect(XmlNode ndBase, String sPath, int nDefault) {
			return GetNodeValue(ndBase.SelectSingleNode(sPath), nDefault);
		}
		#endregion
	}
}
