/*
 * Reads albums ripped to an SD card and keeps extra per-album tags in a sync file on that card.
 * ReadRippingInfo walks the album list file, follows each album's folder to its Info.jdb3 for
 * album and track fields, and returns one SDRippingAlbumInfo per album record.
 * SDRippingSyncInfoUtil.Load then overlays names, ids, artwork and track tags from
 * sdrippinginfo.xml onto albums whose TOC matches. Save writes those values back, so the album
 * lists are the state passed between these steps.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using Zalnodor.Music.Database;
using Zalnodor.Music.Types;
using Zalnodor.Utility;
using System.Xml;
using System.Drawing;

namespace Zalnodor.Music.Database.SDRipping
{
	public static class SDRippingUtil
	{
		/// <summary>
		/// SDリッピングDB情報の読み込み
		/// </summary>
		/// <param name="drive"></param>
		/// <returns></returns>
		public static IList<SDRippingAlbumInfo> ReadRippingInfo(char drive)
		{
			List<SDRippingAlbumInfo> jti = new List<SDRippingAlbumInfo>();

			string jdbfile = DriveRoot(drive) + @"\zalnodor.direct.rec\memory13\db\MemoryAlbumList.jdb2";
			// Both files start with four characters that must spell the format name, and their
			// records begin at offset 0x40.
			using (BinaryReader br = new BinaryReader(System.IO.File.OpenRead(jdbfile),Encoding.UTF8))
			{
				if ("jdb2" != new string(br.ReadChars(4)))
				{
					throw new InvalidDataException("jdb2 Format Error");
				}

				br.BaseStream.Seek(0x40, SeekOrigin.Begin);
				// An end of stream in the album list stops reading; the album being parsed at that
				// point is dropped, and the earlier ones are returned.
				try
				{
					while (br.BaseStream.Position < br.BaseStream.Length)
					{
						uint len;
						string tag;
						string path;
						int pathLen;
						byte[] data;
						long pos;

						// Each album record is a dword length followed by tagged fields, each made
						// of a 4-character tag, an int32 length and that many bytes; unknown tags
						// are skipped.
						len = br.ReadUInt32();
						pos = br.BaseStream.Position + len;
						
						SDRippingAlbumInfo albumInfo = new SDRippingAlbumInfo();

						while(br.BaseStream.Position < pos)
						{
							tag=new string(br.ReadChars(4));
							pathLen = br.ReadInt32();
							data = ReadField(br, pathLen);
							path = StringFunctions.FromSZ(Encoding.UTF8.GetString(data));

							switch(tag)
							{
							case "TOCD": albumInfo.Toc = path; break;
							// The device path is mapped onto the drive, so "/mnt/sdcard/rec/001"
							// on drive E becomes "E:\rec\001".
							case "FOLD": albumInfo.Directory = DriveRoot(drive) + "\\" + path.Replace("/mnt/sdcard/", "").Replace('/','\\') ; break;
							default: break;
							}
						}

						// Albums without a FOLD field are still returned, with no album fields or
						// tracks; a missing Info.jdb3 throws out of the method.
						if (!string.IsNullOrEmpty(albumInfo.Directory))
						{
							string infoPath = Path.Combine(albumInfo.Directory, "Info.jdb3");
							using (BinaryReader sbr = new BinaryReader(System.IO.File.OpenRead(infoPath), Encoding.UTF8))
							{
								if ("jdb3" != new string(sbr.ReadChars(4)))
								{
									throw new InvalidDataException("jdb3 Format Error");
								}
								sbr.BaseStream.Seek(0x40, SeekOrigin.Begin);

								// An end of stream while reading Info.jdb3 stops that file only;
								// the album is still added with the tracks read so far.
								try
								{
									{
										// The first record of Info.jdb3 holds album-level fields,
										// and every later record describes one track.
										len = sbr.ReadUInt32();
										pos = sbr.BaseStream.Position + len;

										while (sbr.BaseStream.Position < pos)
										{
											tag = new string(sbr.ReadChars(4));
											pathLen = sbr.ReadInt32();
											data = ReadField(sbr, pathLen);

											switch (tag)
											{
											case "ALNM": albumInfo.AlbumName = StringFunctions.FromSZ(Encoding.UTF8.GetString(data)); break;
											case "ALID": albumInfo.AlbumID = StringFunctions.FromSZ(Encoding.UTF8.GetString(data)); break;
											default: break;
											}
										}
									}

									{
										int trackNo = 1;
										while (sbr.BaseStream.Position < sbr.BaseStream.Length)
										{

											len = sbr.ReadUInt32();
											pos = sbr.BaseStream.Position + len - 3;

											SDRippingTrackInfo trackInfo = new SDRippingTrackInfo();
											while (sbr.BaseStream.Position < pos)
											{
												tag = new string(sbr.ReadChars(4));
												pathLen = sbr.ReadInt32();
												data = ReadField(sbr, pathLen);

												switch (tag)
												{
												case "TRNO":
													{
														// Only the first byte is used, and 0 falls back to
														// the running position. The file name is built from
														// that running position, so the third record looks
														// for "03.krf2"; FileName stays empty when that file
														// is not there.
														trackInfo.TrackNo = data[0];
														if (trackInfo.TrackNo < 1) { trackInfo.TrackNo = trackNo; }
														string f = string.Format("{0:D2}.krf2", trackNo);
														string p = Path.Combine(albumInfo.Directory, f);
														if (System.IO.File.Exists(p))
														{
															trackInfo.FileName = f;
														}
													}
													break;
												case "TITL": trackInfo.Title = StringFunctions.FromSZ(Encoding.UTF8.GetString(data)); break;
												case "PFNM": trackInfo.Artist = StringFunctions.FromSZ(Encoding.UTF8.GetString(data)); break;
												case "TGNM": trackInfo.Genre = StringFunctions.FromSZ(Encoding.UTF8.GetString(data)); break;
												default: break;
												}
											}
											albumInfo.Tracks.Add(trackInfo);
											trackNo++;
										}
									}
								}
								catch(EndOfStreamException)
								{
									// no operation.
								}
							}
						}

						jti.Add(albumInfo);
					}
				}
				catch(EndOfStreamException)
				{
					// no operation.
				}
			}

			return jti;
		}

		/// <summary>
		/// Clips a field length to the bytes left so a truncated last field yields a short array;
		/// negative lengths pass through and make ReadBytes throw.
		/// </summary>
		/// <summary>
		/// The drive's root folder without the closing separator ("E:" on Windows).
		/// </summary>
		public static string DriveRoot(char drive)
		{
			return new DriveInfo(drive.ToString()).RootDirectory.FullName.TrimEnd('\\', '/');
		}

		private static byte[] ReadField(BinaryReader reader, int length)
		{
			long remaining = Math.Max(0, reader.BaseStream.Length - reader.BaseStream.Position);
			if (0 <= length && remaining < length)
			{
				length = (int)remaining;
			}
			return reader.ReadBytes(length);
		}
	}

	/// <summary>
	/// One album as read from the card; Load fills Artwork, PictID, AlbumArtistName and MediaNum,
	/// which ReadRippingInfo leaves empty.
	/// </summary>
	public class SDRippingAlbumInfo
	{
		public Bitmap Artwork;
		public string Toc=string.Empty;
		public string Directory=string.Empty;
		public string AlbumName = string.Empty;
		public string AlbumID = string.Empty;
		public readonly List<SDRippingTrackInfo> Tracks=new List<SDRippingTrackInfo>();
		public string PictID = string.Empty;
		public string AlbumArtistName = string.Empty;
		public string MediaNum = string.Empty;
	}

	/// <summary>
	/// MoodS and Sabi come only from the sync file; the other fields start from Info.jdb3 and Load
	/// may overwrite them.
	/// </summary>
	public class SDRippingTrackInfo
	{
		public int TrackNo;
		public int MoodS;
		public int Sabi;
		public string Title = string.Empty;
		public string Artist = string.Empty;
		public string Genre = string.Empty;
		public string FileName = string.Empty;
	}

	/// <summary>
	/// Reads and writes sdrippinginfo.xml in the zalnodor.dap folder at the root of the given
	/// drive.
	/// </summary>
	public class SDRippingSyncInfoUtil
	{
		private char chDrive;
		public SDRippingSyncInfoUtil(char chDrive)
		{
			this.chDrive = chDrive;
		}

		private string GetFilePath()
		{
			return SDRippingUtil.DriveRoot(chDrive) + @"\zalnodor.dap\sdrippinginfo.xml";
		}

		public bool Exists()
		{
			return System.IO.File.Exists(GetFilePath());
		}
		public bool Delete()
		{
			// Removes the file if present and then its folder if that folder is left empty; the
			// result is false in every case.
			if (Exists())
			{
				System.IO.File.Delete(GetFilePath());
			}

			// 空のディレクトリが残ってしまうので、消しておく。
			DirectoryInfo di = new DirectoryInfo(Path.GetDirectoryName(GetFilePath()));
			if (di.Exists)
			{
				if (di.GetFileSystemInfos().Length < 1)
				{
					di.Delete();
				}
			}

			return false;
		}

		public bool Load(IList<SDRippingAlbumInfo> jdbTocs)
		{
			if (!Exists())
			{
				return false;
			}

			// artworkを取得するための管理ファイルを読み込む。
			XmlDocument syncXml = new XmlDocument();
			// With no resolver, loading does not fetch DTDs or external entities that the file
			// refers to.
			syncXml.XmlResolver = null;
			syncXml.Load(GetFilePath());
			XmlDocument artSyncXml=new XmlDocument();
			artSyncXml.XmlResolver = null;
			string artSyncPath = SDRippingUtil.DriveRoot(chDrive) + @"\zalnodor.dap/art.sync";
			// A missing art.sync is treated as an empty sync file, so every artwork lookup fails
			// and clears PictID.
			if (System.IO.File.Exists(artSyncPath))
			{
				artSyncXml.Load(artSyncPath);
			}
			else
			{
				artSyncXml.LoadXml(@"<syncfile/>");
			}

			foreach (SDRippingAlbumInfo jdbToc in jdbTocs)
			{
				// Albums are matched by their TOC string; albums with no matching element keep the
				// values read from the card.
				XmlElement ae = syncXml.DocumentElement.SelectSingleNode(string.Format("Album[@toc='{0}']", jdbToc.Toc)) as XmlElement;
				if (ae != null)
				{
					int aTrackCount = TocGetterProgressGui.GetSongCountFromAMGTocString(jdbToc.Toc);
					XmlNodeList tes = ae.SelectNodes("Track");
					// Tags are applied only when the element's Track count equals the song count
					// that GetSongCountFromAMGTocString derives from the TOC, since tracks are
					// matched by position.
					if (tes.Count == aTrackCount)
					{
						jdbToc.AlbumName = XmlUtility.GetNodeValueIndirect(ae, "@name");
						jdbToc.AlbumID = XmlUtility.GetNodeValueIndirect(ae, "@id");
						jdbToc.AlbumArtistName = XmlUtility.GetNodeValueIndirect(ae, "@artist");
						jdbToc.MediaNum = XmlUtility.GetNodeValueIndirect(ae, "@medianum");

						jdbToc.PictID = XmlUtility.GetNodeValueIndirect(ae, "@artwork");
						if (!string.IsNullOrEmpty(jdbToc.PictID))
						{
							XmlElement fe = artSyncXml.DocumentElement.SelectSingleNode(string.Format("folder/file[@from='{0}']", jdbToc.PictID)) as XmlElement;
							if (fe == null)
							{
								jdbToc.PictID = string.Empty;
								jdbToc.Artwork=null;
							}
							else
							{
								string path = XmlUtility.GetNodeValueIndirect(fe, "../@path");
								string name = XmlUtility.GetNodeValueIndirect(fe, "@name");

								// The artwork file is the folder path plus the file name under
								// zalnodor.dap\art with '/' turned into '\'; path "/a/" and name
								// "1.jpg" give "<root>\zalnodor.dap\art\a\1.jpg".
								string artPath = SDRippingUtil.DriveRoot(chDrive) + @"\zalnodor.dap\art" + (path + name).Replace("/", @"\");
								if (System.IO.File.Exists(artPath))
								{
									IPictureContents pic = PictureContents.FromFile(artPath);
									jdbToc.Artwork = pic.CreateBitmap();
								}
								else
								{
									jdbToc.PictID = string.Empty;
									jdbToc.Artwork = null;
								}
							}
						}
						else
						{
							jdbToc.Artwork = null;
						}

						// The i-th Track element supplies the i-th track's tags; mood and sabi
						// default to 0.
						for (int iTrk = 0; iTrk < jdbToc.Tracks.Count; iTrk++)
						{
							XmlElement te = tes[iTrk] as XmlElement;
							SDRippingTrackInfo tracktag = jdbToc.Tracks[iTrk];

							tracktag.Title = XmlUtility.GetNodeValueIndirect(te, "@title");
							tracktag.Artist = XmlUtility.GetNodeValueIndirect(te, "@artist");
							tracktag.Genre = XmlUtility.GetNodeValueIndirect(te, "@genre");
							tracktag.MoodS = XmlUtility.GetNodeValueIndirect(te, "@mood", 0);
							tracktag.Sabi = XmlUtility.GetNodeValueIndirect(te, "@sabi", 0);
						}
					}
				}
			}

			return true;
		}

		public bool Save(IList<SDRippingAlbumInfo> jdbTocs)
		{
			// An empty list removes the file and its empty folder instead of writing an empty
			// document, and returns false.
			if (jdbTocs.Count < 1)
			{
				Delete();
				return false;
			}

			XmlDocument rootXmlDoc = new XmlDocument();
			
			rootXmlDoc.LoadXml(@"<Info/>");
			

			foreach (SDRippingAlbumInfo jdbToc in jdbTocs)
			{
				// Each album becomes an Album element under Info with Track children in list
				// order, the layout Load reads back; track numbers and file names are not written,
				// so Load depends on that order.
				XmlElement aelm = rootXmlDoc.CreateElement("Album");
				aelm.SetAttribute("toc", jdbToc.Toc);
				aelm.SetAttribute("name" , jdbToc.AlbumName);
				aelm.SetAttribute("id", jdbToc.AlbumID);
				aelm.SetAttribute("artist", jdbToc.AlbumArtistName);
				aelm.SetAttribute("artwork", jdbToc.PictID);
				aelm.SetAttribute("medianum", jdbToc.MediaNum);
				rootXmlDoc.DocumentElement.AppendChild(aelm);

				foreach (SDRippingTrackInfo track in jdbToc.Tracks)
				{
					XmlElement telm = rootXmlDoc.CreateElement("Track");
					telm.SetAttribute("title", track.Title);
					telm.SetAttribute("genre", track.Genre);
					telm.SetAttribute("artist", track.Artist);
					telm.SetAttribute("mood", track.MoodS.ToString());
					telm.SetAttribute("sabi", track.Sabi.ToString());
					aelm.AppendChild(telm);
				}
			}

			rootXmlDoc.Save(GetFilePath());

			return true;
		}
	}

}
