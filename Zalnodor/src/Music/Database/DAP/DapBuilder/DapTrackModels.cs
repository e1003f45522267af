/*
 * Data models for building a DAP database. DAPTrackID wraps a string song ID and compares it
 * case-insensitively. DAPSongTrack carries one song's tags, file names, picture, impress, sabi and
 * slideshow data, and its constructor fills every string with empty and every list with a new
 * instance. DapPlaylist holds track IDs with a SongSummary of totals. ProgressStatus lets one
 * thread publish the current phase, item and free space under a lock while another thread polls it
 * for changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Drawing;
using System.Drawing.Imaging;
using Zalnodor.Music.Database.DAP.DapBuilder;
using Zalnodor.Music.Types;
using Zalnodor.Utility;

namespace Zalnodor.Music.Database.DAP.DapBuilder
{
	/// <summary>
	/// Generic ID wrapper whose implicit conversions run both ways, so a raw T and the wrapper can
	/// be passed where the other is expected; equality is left to subclasses such as DAPTrackID.
	/// </summary>
	public class TrackIDImpl<T> : ITrackID where T : IComparable<T>
	{
		public static implicit operator TrackIDImpl<T>(T value)
		{
			return new TrackIDImpl<T>(value);
		}
		public static implicit operator T(TrackIDImpl<T> value)
		{
			return value._ID;
		}

		private T _ID;

		public TrackIDImpl(T id)
		{
			_ID = id;
		}
	}
};
namespace Zalnodor.Music.Database.DAP
{
	public class DAPTrackID : TrackIDImpl<string>
	{
		/// <summary>
		/// コンストラクタです
		/// </summary>
		/// <param name="songID">曲ID</param>
		public DAPTrackID(string songID)
			: base(songID)
		{ }
		/// <summary>
		/// 曲IDを取得します
		/// </summary>
		public string SongID
		{
			// Returns through the inherited implicit conversion to string, which reads the stored
			// ID.
			get { return this; }
		}

		/// <summary>
		/// 等しいかどうかを判定します
		/// </summary>
		/// <param name="obj">オペランド</param>
		/// <returns>等しい場合は真、それ以外は偽</returns>
		public override bool Equals(object obj)
		{
			DAPTrackID other = obj as DAPTrackID;
			// Anything that is not a DAPTrackID, including null, is unequal; IDs "Ab12" and "AB12"
			// compare equal because the invariant culture comparison ignores case.
			return other == null ? false : StringComparer.InvariantCultureIgnoreCase.Equals(SongID, other.SongID);
		}
		public override int GetHashCode()
		{
			// Hashes with the same case-insensitive comparer as Equals, so IDs that compare equal
			// land in the same dictionary or set bucket.
			return StringComparer.InvariantCultureIgnoreCase.GetHashCode(SongID);
		}
		public override string ToString()
		{
			return SongID;
		}
	}
	public class DapPictInfo : IDapPictInfo
	{
		/// <summary>
		/// ピクチャ名
		/// </summary>
		public string PictFileName { set; get; }
		/// <summary>
		/// ピクチャファイルサイズ
		/// </summary>
		public int PictFileSize { set; get; }
		/// <summary>
		/// ピクチャ幅
		/// </summary>
		public int PictWidth { set; get; }
		/// <summary>
		/// ピクチャ高さ
		/// </summary>
		public int PictHeight { set; get; }
	}
	public class DAPSongTrack : IDapTrack, IDapPictInfo, IDapImpressInfo, IDapSabiInfo, IDapTrackSlideShow
	{
		/// <summary>
		/// Explicit interface member that hands the typed DAPTrackID out as the plain ITrackID the
		/// interface asks for.
		/// </summary>
		ITrackID IDapTrack.TrackID { get { return TrackID; } }

		public DAPTrackID TrackID { set; get; }
		public string TrackName { set; get; }
		public string GenreName { set; get; }
		public string ArtistName { set; get; }
		public string AlbumName { set; get; }
		public int AlbumTrack { set; get; }
		public string FolderName { set; get; }

		public string FileName { set; get; }
		public string ShortFolderName { set; get; }
		public string ShortFileName { set; get; }

		public uint ImpressX { set; get; }
		public uint ImpressY { set; get; }

		public uint SabiPosition { set; get; }
		public uint SabiTime { set; get; }

		public string PictFileName { set; get; }
		public int PictWidth { set; get; }
		public int PictHeight { set; get; }
		public int PictFileSize { set; get; }

		public long Duration { set; get; }
		public long FileSize { set; get; }

		/// <summary>
		/// The setter is internal, so code outside the assembly cannot swap the list, though it can
		/// still add or remove items.
		/// </summary>
		public IList<IDapPictInfo> AlbumSlideShow { internal set; get; }

		public DAPSongTrack()
		{
			TrackID = new DAPTrackID(String.Empty);
			TrackName = String.Empty;
			GenreName = String.Empty;
			ArtistName = String.Empty;
			AlbumName = string.Empty;
			AlbumTrack = 0;
			FolderName = String.Empty;
			FileName = String.Empty;
			ShortFolderName = String.Empty;
			ShortFileName = String.Empty;
			ImpressX = 0x80000000u;
			ImpressY = 0x80000000u;
			SabiPosition = uint.MaxValue;
			SabiTime = 0;
			PictFileName = String.Empty;
			PictWidth = 0;
			PictHeight = 0;
			PictFileSize = 0;
			Duration = 0;
			FileSize = 0;
			AlbumSlideShow = new List<IDapPictInfo>();
		}

		/// <summary>
		/// Field initializer, so this list exists before the constructor body runs.
		/// </summary>
		internal IList<String> AlbumSlideshowPicts = new List<String>();
	}
	public class DapPlaylist : IDapPlaylist, IDapPlaylistSlideShow
	{
		public IList<ITrackID> Tracks { set; get; }
		public SongSummary Summary { set; get; }
		public string PlaylistID { set; get; }
		public string Name { set; get; }

		public IList<IDapPictInfo> SlideShow { internal set; get; }

		public DapPlaylist() : this(String.Empty) { }
		public DapPlaylist(string name)
		{
			Name = name;
			Tracks = new List<ITrackID>();
			Summary = new SongSummary();
			PlaylistID = String.Empty;
			SlideShow = new List<IDapPictInfo>();
		}
		/// <summary>
		/// Copy constructor: the Tracks and SlideShow lists and the summary are new objects, so
		/// adding or removing entries on the copy leaves src unchanged, but the track ID and
		/// picture objects in the lists are shared with src.
		/// </summary>
		public DapPlaylist(DapPlaylist src)
		{
			Name = src.Name;
			Tracks = new List<ITrackID>(src.Tracks);
			Summary = new SongSummary(src.Summary);
			PlaylistID = src.PlaylistID;
			SlideShow = new List<IDapPictInfo>(src.SlideShow);
		}
	}
	/// <summary>
	/// Running totals for a set of songs; Clear returns to the same all-zero state the default
	/// constructor sets.
	/// </summary>
	public class SongSummary
	{
		public SongSummary()
		{
			Songs = 0;
			Duration = 0;
			FileSize = 0;
		}
		public SongSummary(SongSummary src)
		{
			Songs = src.Songs;
			Duration = src.Duration;
			FileSize = src.FileSize;
		}
		public void Clear()
		{
			Songs = 0;
			Duration = 0;
			FileSize = 0;
		}
		public long Songs { set; get; }
		public long Duration { set; get; }
		public long FileSize { set; get; }
	}
	public class ProgressStatus
	{
		public enum Phase
		{
			None,
			ReadDatabase,
			DeleteFiles,
			CopySongFile,
			CreateAlbumArt,
			CreateDatabase,
			CopyFiles,
		}
		public void Clear()
		{
			// Restores the same values the field initializers give: Phase.None, index -1, count 0,
			// empty file name and free space -1.
			UpdateProgress(Phase.None, -1, 0, string.Empty);
			UpdateFreeSpace(-1);
		}
		public void UpdateProgress(Phase phase, int index, int count, string file)
		{
			lock (oLock)
			{
				this.phase = phase;
				this.index = index;
				this.count = count;
				this.file = file;
			}
		}
		public void UpdateFreeSpace(long freeSpace)
		{
			lock (oLock)
			{
				this.freeSpace = freeSpace;
			}
		}
		public long GetFreeSpace()
		{
			lock (oLock)
			{
				return freeSpace;
			}
		}
		/// <summary>
		/// Change-detecting poll: the caller passes in the values it saw last, and if any of the
		/// five differs all five are copied out and true is returned, otherwise the refs are left
		/// untouched and false is returned. For example, holding (CopySongFile, 3, 10, "a", 500)
		/// after the writer moved index to 4 gives true with pIndex set to 4, and an immediate
		/// second call gives false.
		/// </summary>
		public bool GetProgress(ref Phase pPhase, ref int pIndex, ref int pCount, ref string pFileName, ref long pFreeSpace)
		{
			lock (oLock)
			{
				if (pPhase != phase || pIndex != index || pCount != count || pFileName != file || pFreeSpace != freeSpace)
				{
					pPhase = phase;
					pIndex = index;
					pCount = count;
					pFileName = file;
					pFreeSpace = freeSpace;
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// The same without the free space, which is left out of the change test.
		/// </summary>
		public bool GetProgress(ref Phase pPhase, ref int pIndex, ref int pCount, ref string pFileName)
		{
			// Passing the current free space as the caller's value makes it always match, so only
			// phase, index, count and file decide the result; the local copy is then discarded.
			long freeSpace = GetFreeSpace();
			return GetProgress(ref pPhase, ref pIndex, ref pCount, ref pFileName, ref freeSpace);
		}
		private Object oLock = new Object();
		private Phase phase = Phase.None;
		private int index = -1;
		private int count = 0;
		private string file = string.Empty;
		private long freeSpace = -1;

		/// <summary>
		/// Defaults to a no-op delegate so it can be invoked without first being assigned.
		/// </summary>
		public SubDelegate CheckCancel = () => { };
	}
	/// <summary>
	/// Adds sync-time fields, each defaulting to empty rather than null.
	/// </summary>
	public class DAPSongTrackForSync : DAPSongTrack
	{
		public string FromPath = String.Empty;
		public string PictID = String.Empty;
		public Size PictSizeOrg = Size.Empty;
		public string Year = String.Empty;
	}
};
