/*
 * Parses an MPEG-4 audio file's box tree when constructed and keeps three things from it: where
 * the boxes that a later rewrite touches sit in the file, the metadata items under
 * /moov/udta/meta/ilst, and per-track sample information taken from mdhd, hdlr and the audio
 * sample description. Each box gets a path such as "/moov/udta/meta", which is matched against an
 * ordered regex table, and the first match decides how the box is handled. Callers read and edit
 * items through the text, track-number and add/remove methods, then call Write. Write builds a new
 * meta box in memory and writes it in place, adjusting moov/udta sizes, a root free box, chunk
 * offsets and the mdat position when the size changes. The editor holds the file stream open until
 * Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Text.RegularExpressions;


namespace Zalnodor.Music.File
{
	/// <summary>
	/// M4AタグエディタのModel
	/// </summary>
	public class M4ATagEditor : IDisposable
	{
		/// <summary>
		/// Set by the first Dispose call so that later calls return at once.
		/// </summary>
		private bool disposed;

		private String fileName;

		/// <summary>
		/// Open from the constructor until Dispose. Parsing and Write both depend on its current
		/// position, which each analyzeCurrent call leaves at the end of the box it read.
		/// </summary>
		private Stream fileStream;

		/// <summary>
		/// Order matters because analyzeCurrent stops at the first match. The "----" entry must
		/// precede the generic ilst/[^/]+ entry. The "/data" entry is reachable because [^/]+
		/// cannot match across a slash. Boxes whose path matches nothing are skipped whole.
		/// </summary>
		private readonly BoxPattern[] boxPatterns = 
		{
			new BoxPattern(new Regex("^/ftyp$"),                                               BoxType.Ftyp),
			new BoxPattern(new Regex("^/moov/mvhd$"),                                          BoxType.Leaf),
			new BoxPattern(new Regex("^/moov$"),                                               BoxType.StandardContainer),

			new BoxPattern(new Regex("^/moov/trak$"),                                          BoxType.TrakContainer),
			new BoxPattern(new Regex("^/moov/trak/mdia$"),                                     BoxType.StandardContainer),
			new BoxPattern(new Regex("^/moov/trak/mdia/mdhd$"),                                BoxType.MdhdFullBox),
			new BoxPattern(new Regex("^/moov/trak/mdia/hdlr$"),                                BoxType.HdlrFullBox),
			new BoxPattern(new Regex("^/moov/trak/mdia/minf$"),                                BoxType.StandardContainer),
			new BoxPattern(new Regex("^/moov/trak/mdia/minf/stbl$"),                           BoxType.StandardContainer),
			new BoxPattern(new Regex("^/moov/trak/mdia/minf/stbl/stsd$"),                      BoxType.StsdContainer),
			new BoxPattern(new Regex(@"^/moov/trak/mdia/minf/stbl/stsd/(mp4a|drms|alac)$"),    BoxType.Mp4aContainer),
			new BoxPattern(new Regex("^/moov/trak/mdia/minf/stbl/stco$"),                      BoxType.Leaf),
			new BoxPattern(new Regex("^/moov/trak/mdia/minf/stbl/co64$"),                      BoxType.Leaf),
             
			new BoxPattern(new Regex("^/moov/udta$"),                                          BoxType.StandardContainer),
			new BoxPattern(new Regex("^/moov/udta/meta$"),                                     BoxType.MetaContainer),
			new BoxPattern(new Regex("^/moov/udta/meta/hdlr$"),                                BoxType.MetaHandler),
			new BoxPattern(new Regex("^/moov/udta/meta/ilst$"),                                BoxType.StandardContainer),
			new BoxPattern(new Regex("^/moov/udta/meta/ilst/----$"),                           BoxType.ReadOnlyMetaItem),
			new BoxPattern(new Regex("^/moov/udta/meta/ilst/[^/]+$"),                          BoxType.StandardSkipContainer),
			new BoxPattern(new Regex("^/moov/udta/meta/ilst/[^/]+/data$"),                     BoxType.MetaItemData),
			new BoxPattern(new Regex("^/moov/udta/meta/(free|skip)$"),                         BoxType.MetaFree),

			new BoxPattern(new Regex("^/(free|skip)$"),                                        BoxType.RootFree),
			new BoxPattern(new Regex("^/mdat$"),                                               BoxType.Leaf),
		};

		/// <summary>
		/// Containers and leaves that Write later looks up by path, in the order they were met. A
		/// parent is added before its children, and findBoxPosition returns the first match, so
		/// with several trak boxes only the first track's stco/co64 is found.
		/// </summary>
		private List<BoxPosition> boxPositions = new List<BoxPosition>();

		/// <summary>
		/// Items in file order, which Write keeps as the ilst order. Freeform "----" entries are
		/// stored as ReadOnlyMetaItem, the data children of other ilst entries as MetaItem.
		/// </summary>
		private List<IMetaItem> metaItems = new List<IMetaItem>();
		/// <summary>
		/// Summed size of free/skip boxes found directly inside meta.
		/// </summary>
		private ulong metaFreeLength;

		/// <summary>
		/// Rebuilt header of the first meta box: size, type, an optional 64-bit size, and
		/// version/flags. That is 12 bytes, or 20 when the box used the 64-bit size form. Write
		/// reuses it and patches the size.
		/// </summary>
		private byte[] metaHeader;
		/// <summary>
		/// Raw bytes of the first meta hdlr box, header included, which Write copies unchanged into
		/// the new meta box.
		/// </summary>
		private byte[] metaHander;

		/// <summary>
		/// Stays null when the file has no root ftyp box, and FindType then returns false.
		/// </summary>
		private Ftyp ftyp;
		/// <summary>
		/// brands[0] is the major brand and the compatible brands follow it; version is the minor
		/// version that sits between them in the box.
		/// </summary>
		private class Ftyp
		{
			public uint version;
			public List<string> brands = new List<string>();
		}

		private class BoxPattern
		{
			public readonly Regex path_pattern;
			public readonly BoxType box_type;

			private BoxPattern()
			{
			}

			public BoxPattern(Regex path_pattern, BoxType box_type)
			{
				this.path_pattern = path_pattern;
				this.box_type = box_type;
			}
		}

		/// <summary>
		/// Keyed by the handler type read from each track's hdlr. A later track with the same
		/// handler type replaces the earlier entry.
		/// </summary>
		public readonly Dictionary<string, SampleInfo> SampleInfos = new Dictionary<string,SampleInfo>();
		/// <summary>
		/// Replaced at each trak box and filled by that track's mdhd, hdlr and sample entry. hdlr
		/// stores this same object in SampleInfos, so fields set later from stsd still reach the
		/// dictionary entry.
		/// </summary>
		private SampleInfo currentSampleInfo = new SampleInfo();

		#region constructor / destructor

		/// <summary>
		/// M4ATagEditorを作成します。更新を伴う編集可能モードでファイルをオープンします。
		/// </summary>
		/// <param name="fileName">対象ファイル名</param>
		public M4ATagEditor(string fileName)
			:
			this(fileName, true)
		{
		}

		/// <summary>
		/// M4ATagEditorを作成します。
		/// </summary>
		/// <param name="fileName">対象ファイル名</param>
		/// <param name="update">更新を伴う編集可能モードでファイルを開くならtrue</param>
		public M4ATagEditor(string fileName, bool update)
		{
			this.fileName = fileName;
			// Update mode opens the file exclusively for read/write. Otherwise it is opened
			// read-only and other readers may share it.
			if (update)
			{
				this.fileStream = new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
			}
			else
			{
				this.fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
			}

			// On a structure error in read-only mode the error is only logged, and the editor
			// keeps whatever was collected before the bad box.
			try
			{
				this.analyzeRoot();
			}
			catch (InvalidDataException ex)
			{
				Utility.ExceptionLog.Write("Warning: {0}({1})", ex.Message, fileName);
				// An editor opened for update must not write back a structure it read only in part.
				if (update)
				{
					this.fileStream.Dispose();
					throw;
				}
			}
		}

		/// <summary>
		/// Walks the root-level boxes until the end of the file.
		/// </summary>
		private void analyzeRoot()
		{
			while (this.fileStream.Position < this.fileStream.Length)
			{
				this.analyzeCurrent("");
			}
		}

		/// <summary>
		/// Reads one box header at the current stream position and builds its path by appending the
		/// type to the parent path. It then handles the box by the first matching pattern,
		/// recursing for containers, and finally seeks to the box end.
		/// </summary>
		private void analyzeCurrent(string pathCurrent)
		{
			BoxPosition boxPosition = new BoxPosition();

			boxPosition.box_position = (ulong)this.fileStream.Position;
			// A 32-bit size of 0 means the box runs to the end of the file; 1 means a 64-bit size
			// follows the type.
			boxPosition.box_size = StreamAccessor.readUint(this.fileStream);
			boxPosition.box_type = StreamAccessor.readString(this.fileStream, 4, StreamAccessor.EncLatin1);
			boxPosition.box_path = String.Format("{0}/{1}", pathCurrent, boxPosition.box_type);

			if (boxPosition.box_size == 0)
			{
				// For example, a box with size 0 at offset 1000 in a 5000-byte file gets size
				// 4000.
				boxPosition.box_size = (ulong)this.fileStream.Length - boxPosition.box_position;
			}
			else if (boxPosition.box_size == 1)
			{
				boxPosition.bExtraSize = true;
				boxPosition.box_size = StreamAccessor.readULong(this.fileStream);
			}

			// Rejects a zero size and any box that would run past the end of the file.
			if (boxPosition.box_size <= 0 || boxPosition.box_size > (ulong)this.fileStream.Length - boxPosition.box_position)
			{
				throw new InvalidDataException("mpeg4 structure error.");
			}

			ulong boxEndPosition = boxPosition.box_position + boxPosition.box_size;
			// 8 for a normal header, 16 when the 64-bit size was read.
			ulong headerLength = (ulong)this.fileStream.Position - boxPosition.box_position;

			// For example, a 64-bit size of 10 cannot hold its own 16-byte header.
			if (boxPosition.box_size < headerLength)
			{
				throw new InvalidDataException("mpeg4 structure error.");
			}

			foreach (BoxPattern pattern in this.boxPatterns)
			{
				Match matchMetaItemParent = pattern.path_pattern.Match(boxPosition.box_path);

				if (matchMetaItemParent.Success)
				{
					if (pattern.box_type == BoxType.MetaContainer)
					{
						// meta is a full box, so its 4 version/flags bytes are read here and
						// counted as part of the header before the children are parsed.
						uint value = StreamAccessor.readUint(this.fileStream);
						headerLength += 4;

						if (this.metaHeader == null)
						{
							using (MemoryStream tempStream = new MemoryStream())
							{
								// Keeps the 64-bit form so that Write can recognise it by the
								// header length of 20.
								if (boxPosition.bExtraSize)
								{
									StreamAccessor.writeInt(tempStream, 1);
									StreamAccessor.writeString(tempStream, boxPosition.box_type, StreamAccessor.EncLatin1);
									StreamAccessor.writeLong(tempStream, boxPosition.box_size);
								}
								else
								{
									StreamAccessor.writeInt(tempStream, (uint)boxPosition.box_size);
									StreamAccessor.writeString(tempStream, boxPosition.box_type, StreamAccessor.EncLatin1);
								}
								StreamAccessor.writeInt(tempStream, value);

								tempStream.Flush();
								tempStream.Close();

								this.metaHeader = tempStream.ToArray();
							}
						}
					}

					switch (pattern.box_type)
					{
						// Parses the children without recording the box itself. Individual ilst
						// entries use this so their data children are reached.
						case BoxType.StandardSkipContainer:
							while (this.fileStream.Position < (long)boxEndPosition)
							{
								this.analyzeCurrent(boxPosition.box_path);
							}
							break;
						case BoxType.StandardContainer:
						case BoxType.MetaContainer:
							// Recorded before the children are parsed, so in boxPositions the
							// parent precedes its children.
							this.boxPositions.Add(boxPosition);
							while (this.fileStream.Position < (long)boxEndPosition)
							{
								this.analyzeCurrent(boxPosition.box_path);
							}
							break;
						// Rewinds to the box start and keeps the whole box, header included, so
						// Write emits it byte for byte. The int.MaxValue check exists because the
						// read length is an int.
						case BoxType.ReadOnlyMetaItem:
							if (boxPosition.box_size > int.MaxValue)
							{
								throw new InvalidDataException("mpeg4 structure error.");
							}
							this.fileStream.Position = (long)boxPosition.box_position;
							byte[] item = StreamAccessor.readBytes(this.fileStream, (int)(boxPosition.box_size));

							var readOnlyMetaItem = new ReadOnlyMetaItem(item);
							this.metaItems.Add(readOnlyMetaItem);
							break;
						case BoxType.MetaItemData:
							// The payload is a 4-byte type, a 4-byte locale and the value. For
							// example, a data box of size 24 with an 8-byte header leaves 24-8-8 =
							// 8 value bytes.
							if (boxPosition.box_size - headerLength < 8 || boxPosition.box_size - headerLength - 8 > int.MaxValue)
							{
								throw new InvalidDataException("mpeg4 structure error.");
							}
							// The item name is the last segment of the parent path:
							// "/moov/udta/meta/ilst/trkn" gives "trkn". Each data child becomes a
							// separate MetaItem with that name.
							String msname = pathCurrent.Substring(pathCurrent.LastIndexOf('/') + 1);

							MetaItem metaItem = new MetaItem(msname);
							metaItem.data_type = StreamAccessor.readUint(this.fileStream);
							metaItem.data_locale = StreamAccessor.readUint(this.fileStream);
							metaItem.data = StreamAccessor.readBytes(this.fileStream, (int)(boxPosition.box_size - headerLength) - 4 - 4);

							this.metaItems.Add(metaItem);
							break;
						case BoxType.RootFree:
						{
							// A root free/skip box is recorded only when a meta box was met
							// earlier in the file. Write may borrow space from it or grow it.
							if (this.metaHeader == null)
								break;
							this.boxPositions.Add(boxPosition);
							break;
						}
						case BoxType.Leaf:
							this.boxPositions.Add(boxPosition);
							break;
						case BoxType.MetaFree:
							this.metaFreeLength += boxPosition.box_size;
							break;
						case BoxType.MetaHandler:
							// Only the first meta hdlr is kept as bytes, but every one is recorded
							// as a position.
							if (this.metaHander == null)
							{
								if (boxPosition.box_size > int.MaxValue)
								{
									throw new InvalidDataException("mpeg4 structure error.");
								}
								this.fileStream.Position = (long)boxPosition.box_position;
								metaHander = StreamAccessor.readBytes(this.fileStream, (int)(boxPosition.box_size));
							}
							this.boxPositions.Add(boxPosition);
							break;
						case BoxType.Ftyp:
							// Body layout: major brand, minor version, then compatible brands up
							// to the box end.
							this.ftyp = new Ftyp();
							this.ftyp.brands.Add(StreamAccessor.readString(this.fileStream, 4, StreamAccessor.EncLatin1));
							this.ftyp.version = StreamAccessor.readUint(this.fileStream);
							while (this.fileStream.Position < (long)boxEndPosition)
							{
								this.ftyp.brands.Add(StreamAccessor.readString(this.fileStream, 4, StreamAccessor.EncLatin1));
							}
							this.boxPositions.Add(boxPosition);
							break;
						case BoxType.TrakContainer:
						{
							// Each track starts with fresh sample information and is then parsed
							// as an ordinary container.
							this.currentSampleInfo = new SampleInfo();
							goto case BoxType.StandardContainer;
						}
						case BoxType.MdhdFullBox:
						{
							uint uValue;

							// The first word is version (8 bits) plus flags (24 bits). It is
							// compared as a whole, so only version 0 or 1 with zero flags is
							// parsed. Any other value leaves timescale and duration unset.
							uValue = StreamAccessor.readUint(this.fileStream);

							if (uValue == 0)
							{
								Mdhd_V0 mdhd = StreamAccessor.readStruct<Mdhd_V0>(this.fileStream);
								this.currentSampleInfo.timescale = mdhd.timescale;
								// For example, duration 441000 at timescale 44100 gives 10.0
								// seconds.
								this.currentSampleInfo.fine_duration = (Double)mdhd.duration / mdhd.timescale;
							}
							else if (uValue == 1)
							{
								Mdhd_V1 mdhd = StreamAccessor.readStruct<Mdhd_V1>(this.fileStream);
								this.currentSampleInfo.timescale = mdhd.timescale;
								this.currentSampleInfo.fine_duration = (Double)mdhd.duration / mdhd.timescale;
							}

							break;
						}
						case BoxType.HdlrFullBox:
						{
							// Skips version/flags and pre_defined; the next four bytes are the
							// handler type used as the SampleInfos key.
							StreamAccessor.readUint(this.fileStream);
							StreamAccessor.readUint(this.fileStream);
							string trackType = StreamAccessor.readString(this.fileStream, 4, StreamAccessor.EncLatin1);
							this.SampleInfos[trackType] = this.currentSampleInfo;
							break;
						}
						case BoxType.StsdContainer:
						{
							// Skips version/flags and the entry count, then parses the sample
							// entries as children.
							StreamAccessor.readUint(this.fileStream);
							StreamAccessor.readUint(this.fileStream);
							goto case BoxType.StandardSkipContainer;
						}
						case BoxType.Mp4aContainer:
						{
							this.currentSampleInfo.sample_type = boxPosition.box_type;
							Mp4a mp4a = StreamAccessor.readStruct<Mp4a>(this.fileStream);
							this.currentSampleInfo.ch = mp4a.channelcount;
							this.currentSampleInfo.bits = mp4a.samplesize;
							// The sample entry stores the rate as 16.16 fixed point; for example
							// 0xAC440000 >> 16 = 44100.
							this.currentSampleInfo.sample_rate = mp4a.sample_rate >>16;
							// An esds box is expected directly after the fixed sample entry
							// fields. If something else is found, the 8 header bytes are unread
							// and the box-end seek handles the rest.
							uint esdsSize = StreamAccessor.readUint(this.fileStream);
							String esds = StreamAccessor.readString(this.fileStream, 4, StreamAccessor.EncLatin1);
							if (esds == "esds")
							{
								StreamAccessor.readUint(this.fileStream);
								// esdsSize minus 12 accounts for the 8-byte box header and the 4
								// version/flags bytes already read.
								long esdsEnd = this.fileStream.Position + esdsSize - 12;
								while (this.fileStream.Position < esdsEnd)
								{
									byte tag = StreamAccessor.readByte(this.fileStream);
									long len = 0;
									byte val = 0xff;
									// Reads length bytes while the high bit is set, with the low 7
									// bits of each contributing; a single byte 0x22 gives a length
									// of 34.
									while ((val & 0x80) != 0)
									{
										len <<= 8;
										val = StreamAccessor.readByte(this.fileStream);
										len |= (val & 0x7F);
									}
									switch (tag)
									{
										case 0x03:
											// Only the fixed fields of the ES descriptor are read,
											// so its nested descriptors are met as the next tags
											// of this loop.
											StreamAccessor.readStruct<ESDescriptor_Type3>(this.fileStream);
											break;
										case 0x04:
											ESDescriptor_Type4 desc = StreamAccessor.readStruct<ESDescriptor_Type4>(this.fileStream);
											this.currentSampleInfo.max_bitrate = desc.maxBitrate;
											this.currentSampleInfo.avg_bitrate = desc.avgBitrate;
											break;
										case 0x05:
											// Decoder-specific info: the first two bytes carry a
											// 5-bit object type, a 4-bit sampling frequency index
											// and the channel configuration. For example, bytes
											// 0x12 0x10 give value 0x1210, index (0x1210 >> 7) &
											// 15 = 4, which is 44100, and channels (0x10 >> 3) &
											// 15 = 2.
											if (2 <= len)
											{
												byte[] audioConfig = StreamAccessor.readBytes(this.fileStream, 2);
												int value = (audioConfig[0] << 8) | audioConfig[1];
												int samplingFrequencyIndex = (value >> 7) & 15;
												// Index 15 means an explicit rate follows in the
												// next bytes. The code assembles it across byte
												// boundaries, then lets the last byte stand in for
												// the channel byte so the channel field is read from
												// its shifted position.
												if (samplingFrequencyIndex == 15)
												{
													byte[] sampleRate = StreamAccessor.readBytes(this.fileStream, 3);
													this.currentSampleInfo.sample_rate = 
														((UInt32)(audioConfig[0] & 0x7F) << 17) |
														((UInt32)sampleRate[0] << 9) |
														((UInt32)sampleRate[1] << 1) |
														((UInt32)sampleRate[2] >> 7);
													audioConfig[1] = sampleRate[2];
												}
												else if (0 <= samplingFrequencyIndex && samplingFrequencyIndex < 12)
												{
													UInt32[] rates = 
													{
														96000, 88200,
														64000, 48000,
														44100, 32000,
														24000, 22050,
														16000, 12000,
														11025, 8000
													};
													this.currentSampleInfo.sample_rate = rates[samplingFrequencyIndex];
												}
												this.currentSampleInfo.ch = (audioConfig[1] >> 3) & 15;
											}
											break;
										default:
											// Descriptors other than tags 3, 4 and 5 are skipped
											// by their decoded length.
											this.fileStream.Seek(len, SeekOrigin.Current);
											break;
									}
								}
							}
							else
							{
								this.fileStream.Seek(-8, SeekOrigin.Current);
							}
							break;
						}
					}
					break;
				}
			}

			// Every box ends with the stream at its declared end, whether its handler read less or
			// nothing, so sibling parsing stays aligned.
			if (this.fileStream.Position != (long)boxEndPosition)
			{
				this.fileStream.Seek((long)boxEndPosition, SeekOrigin.Begin);
			}
		}

		/// <summary>
		/// Returns the first recorded box whose path matches, or null.
		/// </summary>
		private BoxPosition findBoxPosition(Regex patternPath)
		{
			foreach (var item in this.boxPositions)
			{
				if (patternPath.Match(item.box_path).Success)
				{
					return item;
				}
			}
			return null;
		}

		protected virtual void Dispose(bool disposing)
		{
			if (this.disposed)
			{
				return;
			}

			this.disposed = true;
			this.fileName = null;

			if (fileStream != null)
			{
				fileStream.Close();
				fileStream = null;
			}
		}

		~M4ATagEditor()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			// Finalization is suppressed first, so the finalizer does not run again after explicit
			// disposal.
			GC.SuppressFinalize(this);
			Dispose(true);
		}
		#endregion
		#region get/change/write tags

		/// <summary>
		/// メタアイテムを順に列挙します。
		/// </summary>
		/// <returns>メタアイテムのシーケンス。</returns>
		public IEnumerable<MetaItem> GetMetaItems()
		{
			// Only editable MetaItem entries are yielded, so name searches and the setters never
			// see read-only freeform entries.
			foreach (IMetaItem item in this.metaItems)
			{
				if (item is MetaItem)
				{
					yield return item as MetaItem;
				}
			}
		}

		/// <summary>
		/// メタアイテムを名前で検索します。
		/// </summary>
		/// <param name="names">メタアイテム名の配列。</param>
		/// <returns>見つかったメタアイテムのリスト</returns>
		public IList<MetaItem> FindMetaItems(params String[] names)
		{
			// Items come back in file order. An item is added once for each matching entry in
			// names, so repeated names give duplicates.
			List<MetaItem> array = new List<MetaItem>();
			foreach (MetaItem find in this.GetMetaItems())
			{
				foreach (string elem in names)
				{
					if (find.Name == elem)
					{
						array.Add(find);
					}
				}
			}
			return array;
		}

		/// <summary>
		/// MetaItemをメタデータツリーから取り除きます。
		/// </summary>
		/// <param name="item">取り除くMetaItem</param>
		public void RemoveMetaItem(IMetaItem item)
		{
			// Changes only the in-memory list; the file changes at Write.
			this.metaItems.Remove(item);
		}

		/// <summary>
		/// MetaItemをメタデータツリーに加えます。
		/// </summary>
		/// <param name="item">加えるMetaItem</param>
		public void AddMetaItem(IMetaItem item)
		{
			// Appended at the end, so the item is written after all existing items.
			this.metaItems.Add(item);
		}

		/// <summary>
		/// Rebuilds the meta box and fits it into the file. mdatMove is the number of bytes by
		/// which the new meta box exceeds the old one, or falls short of it when padding cannot
		/// absorb the gap. That difference goes into the udta and moov sizes and is absorbed by the
		/// root free box where possible. Any rest shifts the chunk offsets and the mdat bytes. Then
		/// the meta bytes are written and the mvhd modification time is updated.
		/// </summary>
		public void Write()
		{
			BoxPosition moov = this.findBoxPosition(new Regex(@"^/moov$"));
			BoxPosition mvhd = this.findBoxPosition(new Regex(@"^/moov/mvhd$"));
			BoxPosition udta = this.findBoxPosition(new Regex(@"^/moov/udta$"));
			BoxPosition meta = this.findBoxPosition(new Regex(@"^/moov/udta/meta$"));
			BoxPosition meta_hdlr = this.findBoxPosition(new Regex(@"^/moov/udta/meta/hdlr$"));
			BoxPosition free = this.findBoxPosition(new Regex(@"^/(free|skip)$"));
			BoxPosition mdat = this.findBoxPosition(new Regex(@"^/mdat$"));
            BoxPosition stco = this.findBoxPosition(new Regex(@"^/moov/trak/mdia/minf/stbl/stco$"));
            BoxPosition co64 = this.findBoxPosition(new Regex(@"^/moov/trak/mdia/minf/stbl/co64$"));

			long mdatMove = 0;
			bool freeMoved = false;
			Byte[] newMetas = null;
			using (MemoryStream stream = new MemoryStream())
			{
				Boolean bExtraSize = false;
				long posMetaData = 0; 
				
				if (metaHeader != null)
				{
					// A 20-byte header means the meta size is stored in the 64-bit field after
					// size and type.
					if (metaHeader.Length == 20)
					{
						bExtraSize = true; // 無いはず
					}
					StreamAccessor.writeBytes(stream, this.metaHeader);
				}
				else
				{
					 // write default values
					StreamAccessor.writeInt(stream, 0);					// size
					StreamAccessor.writeString(stream, "meta", StreamAccessor.EncLatin1);	// type
					StreamAccessor.writeInt(stream, 0);					// version(8) + flags(24)
				}

				if (metaHander != null)
				{
					StreamAccessor.writeBytes(stream, this.metaHander);
				}
				else
				{
					// Default hdlr of 0x22 = 34 bytes: 8 header, 4 version/flags, 4 pre_defined, 4
					// handler type, 12 reserved and 2 name bytes.
					StreamAccessor.writeInt(stream, 0x22);				// size
					StreamAccessor.writeString(stream, "hdlr", StreamAccessor.EncLatin1);	// type
					StreamAccessor.writeInt(stream, 0);					// version(8) + flags(24)
					StreamAccessor.writeInt(stream, 0);					// pre_defined
					StreamAccessor.writeString(stream, "mdir", StreamAccessor.EncLatin1);	// handler_type
					StreamAccessor.writeInt(stream, 0);					// reserved[0]
					StreamAccessor.writeInt(stream, 0);					// reserved[1]
					StreamAccessor.writeInt(stream, 0);					// reserved[2]
					StreamAccessor.writeBytes(stream, new Byte[2] { 0, 0 });	// name
				}
				stream.Flush();
				
				// Remembers where ilst starts so its size can be patched once all items are
				// written.
				posMetaData = stream.Position;
				StreamAccessor.writeInt(stream, 0);						// size
				StreamAccessor.writeString(stream, "ilst", StreamAccessor.EncLatin1);	// type

                // Tagデータ部を作る
				foreach (IMetaItem item in this.metaItems)
				{
					StreamAccessor.writeBytes(stream, item.GetILstItem());
				}
				stream.Flush();

				// Measured from the ilst header to the end, so this is the ilst box size.
				var metaSize = stream.Length - posMetaData;

				stream.Seek(posMetaData, SeekOrigin.Begin);
				StreamAccessor.writeInt(stream, (UInt32)metaSize);
				stream.Flush();

				// freeなしでタグ部を作成
				stream.Position = stream.Length;
				// Length of the new meta box without any padding.
				var afterMetaData = stream.Length;

				var metaPosition = 0L;
				if (meta != null)
				{
					// Size of the old meta box; it stays 0 when the file had none.
					metaPosition = (long)meta.box_size;
				}
				// The space left for a free box's body. Old meta 500 and new 400 give 92, so a
				// 100-byte free box keeps meta at 500. New 495 gives -3, too small, so mdatMove is
				// -5. New 520 gives mdatMove 20.
				var metaFreeLength = metaPosition - afterMetaData - 8L;
				if (8 <= metaFreeLength)
				{
					StreamAccessor.writeInt(stream, (UInt32)(metaFreeLength + 8));
					StreamAccessor.writeString(stream, "free", StreamAccessor.EncLatin1);	// type
					var buf = new Byte[metaFreeLength];
					StreamAccessor.writeBytes(stream, buf);
					stream.Flush();
				}
				else
				{
					// freeを作れない (1バイト..7バイト余る)
					mdatMove = afterMetaData - metaPosition;
				}

				// Patches the total meta size at offset 8 for the 64-bit form, otherwise at offset
				// 0.
				if (bExtraSize)
				{
					stream.Seek(8, SeekOrigin.Begin);
					StreamAccessor.writeLong(stream, (UInt64)stream.Length);
				}
				else
				{
					stream.Seek(0, SeekOrigin.Begin);
					StreamAccessor.writeInt(stream, (UInt32)stream.Length);
				}
				stream.Flush();

				stream.Close();
				newMetas = stream.ToArray();
			}

			// The size change also reaches the enclosing udta and moov headers. Without a udta
			// box, 8 more bytes are counted for the udta header created later.
			if (mdatMove != 0)
			{
				if (udta != null)
				{
					udta.box_size += (UInt64)mdatMove;
					if (udta.bExtraSize)
					{
						this.fileStream.Position = (long)udta.box_position + 8;
						StreamAccessor.writeLong(this.fileStream, udta.box_size);
					}
					else
					{
						this.fileStream.Position = (long)udta.box_position;
						StreamAccessor.writeInt(this.fileStream, (UInt32) udta.box_size);
					}
				}
				else
				{
					mdatMove += 8;
				}

				moov.box_size += (UInt64)mdatMove;
				if (moov.bExtraSize)
				{
					this.fileStream.Position = (long)moov.box_position + 8;
					StreamAccessor.writeLong(this.fileStream, moov.box_size);
				}
				else
				{
					this.fileStream.Position = (long)moov.box_position;
					StreamAccessor.writeInt(this.fileStream, (UInt32) moov.box_size);
				}
				this.fileStream.Flush();
			}

			if (mdatMove < 0)
			{
				// Shrinking: the root free box is extended backward over the freed bytes and
				// rewritten as zeros. mdatMove becomes 0 so nothing is shifted.
				UInt64 remain = (UInt64)Math.Abs(mdatMove);

				if (free != null)
				{
					free.box_position -= remain;
					free.box_size += remain;

					this.fileStream.Position = (long)free.box_position;
					StreamAccessor.writeInt(this.fileStream, (UInt32)free.box_size);
					StreamAccessor.writeString(this.fileStream, "free", StreamAccessor.EncLatin1);	// type

					var buf = new Byte[remain + 8];
					StreamAccessor.writeBytes(this.fileStream, buf);
					mdatMove = 0;
				}
				else
				{
					if (16 <= remain)
					{
						this.fileStream.Position = (long)(meta.box_position + meta.box_size - remain);
						StreamAccessor.writeInt(this.fileStream, (UInt32)free.box_size);
						StreamAccessor.writeString(this.fileStream, "free", StreamAccessor.EncLatin1);	// type
						
						var buf = new Byte[remain - 8];
						StreamAccessor.writeBytes(this.fileStream, buf);
					}
				}

				this.fileStream.Flush();
			}
			else if (0 < mdatMove)
			{
				// Growing: bytes are borrowed from the root free box, which keeps at least 16
				// bytes. A 100-byte free box and 30 bytes of growth give a 70-byte free box and no
				// shift. Growth of 100 takes 84 and leaves 16 to shift.
				var remain = Math.Abs(mdatMove);

				// freeボックスをへらす
				if (free != null)
				{
					var freeRemain = (long)free.box_size - 16;
					if (0 < freeRemain)
					{
						var freePlus = Math.Min(freeRemain, remain);
						free.box_position += (UInt64)remain;
						free.box_size -= (UInt64)freePlus;
						freeMoved = true;
						mdatMove -= freePlus;
					}
				}
			}

			// Shifting mdat changes absolute sample offsets, so every stco (32-bit) or co64
			// (64-bit) entry gets mdatMove added. Offset 12 skips the 8-byte header and 4
			// version/flags bytes, and 8 more bytes are skipped for a 64-bit size.
			if (mdatMove != 0)
			{
				if (stco != null)
				{
					this.fileStream.Position = (long)stco.box_position + 12;
					if (stco.bExtraSize)
					{
						this.fileStream.Position += 8;
					}
					var stcoCount = StreamAccessor.readUint(this.fileStream);
					for (UInt32 stcoIndex = 0; stcoIndex < stcoCount; stcoIndex++)
					{
						var pos = (Int32)StreamAccessor.readUint(this.fileStream);
						this.fileStream.Position -= 4;
						StreamAccessor.writeInt(this.fileStream, (UInt32)(pos + mdatMove));
					}
					this.fileStream.Flush();
				}
				

				if (co64 != null)
				{
					this.fileStream.Position = (long)co64.box_position + 12;
					if (co64.bExtraSize)
					{
						this.fileStream.Position += 8;
					}
					var co64Count = StreamAccessor.readUint(this.fileStream);
					for (UInt32 co64Index = 0; co64Index < co64Count; co64Index++)
					{
						var pos = (Int64)StreamAccessor.readULong(this.fileStream);
						this.fileStream.Position -= 8;
						StreamAccessor.writeLong(this.fileStream, (UInt64)(pos + mdatMove));
					}
					this.fileStream.Flush();
				}
			}

			if (mdatMove != 0)
			{
				// データを移動(前->縮める、後->のばす)
				if (mdatMove < 0)
				{
					// Moving earlier: mdat is copied in 4096-byte chunks from its start toward
					// lower addresses, then the file is truncated by the shift.
					long diff = Math.Abs(mdatMove);
					
					var buf = new Byte[4096];
					long src = (long)mdat.box_position;
					long dst = src - diff;
					long remain = (long)mdat.box_size;
					while (0 < remain)
					{
						Int32 len = (Int32)Math.Min((Int64)buf.Length, remain);

						this.fileStream.Position = src;
						Int32 rlen = this.fileStream.Read(buf, 0, len);
						this.fileStream.Position = dst;
						this.fileStream.Write(buf, 0, rlen);

						src += rlen;
						dst += rlen;
						remain -= rlen;
					}
					this.fileStream.SetLength(this.fileStream.Length - diff);
					this.fileStream.Flush();
				}
				else
				{
					// Moving later: the file is extended first, then mdat is copied from its end
					// backward, so no source bytes are overwritten before they are read.
					long diff = Math.Abs(mdatMove);
					
					var buf = new Byte[4096];
					long start = (long)(mdat.box_position + mdat.box_size);
					long dst = start + diff;
					Int64 remain = (long)mdat.box_size;
					this.fileStream.SetLength(this.fileStream.Length + diff);
					while (0 < remain)
					{
						Int32 len = (Int32)Math.Min((Int64)buf.Length, remain);

						start -= len;
						dst -= len;

						this.fileStream.Position = start;
						int rlen = this.fileStream.Read(buf, 0, len);
						if (len != rlen)
						{
							// A short read stops the move with an exception, leaving the data
							// partly moved.
							throw new EndOfStreamException();
						}
						this.fileStream.Position = dst;
						this.fileStream.Write(buf, 0, rlen);
						remain -= rlen;
					}
					this.fileStream.Flush();
				}
			}

			// The shrunk free box's header is written after the data moves so they cannot
			// overwrite it.
			if (freeMoved)
			{
				this.fileStream.Position = (long)free.box_position;
				StreamAccessor.writeInt(this.fileStream, (UInt32)free.box_size);
				StreamAccessor.writeString(this.fileStream, "free", StreamAccessor.EncLatin1);	// type
				this.fileStream.Flush();
			}

			// With no udta, a new udta header is placed so the udta ends where the (already
			// enlarged) moov ends. For example, moov at 32 of size 5000 and 300 meta bytes give a
			// udta of size 308 at 4724.
			if (udta == null)
			{
				udta = new BoxPosition();
				udta.box_type = "udta";
				udta.box_path = String.Format("{0}/{1}", "/moov", udta.box_type);
				udta.box_size = (UInt64)8 + (UInt64)newMetas.Length;
				udta.bExtraSize = false;
				udta.box_position = moov.box_position + moov.box_size + (UInt64)(moov.bExtraSize ? 8 : 0);
				udta.box_position -= udta.box_size;
				this.fileStream.Position = (long)udta.box_position;

				StreamAccessor.writeInt(this.fileStream, (UInt32)udta.box_size);
				StreamAccessor.writeString(this.fileStream,  udta.box_type, StreamAccessor.EncLatin1);

				mdatMove -= 8;
			}


			// The new meta goes where the old one started, or right after the new udta header.
			var metaAreaTop = 0L;
			if (meta != null)
			{
				metaAreaTop = (Int64)meta.box_position;
			}
			else
			{
				metaAreaTop = (Int64)udta.box_position + 8;
			}
			if (metaAreaTop == 0)
			{
				throw new Exception("ファイル不正");
			}
			this.fileStream.Position = metaAreaTop;
			StreamAccessor.writeBytes(this.fileStream, newMetas);
			this.fileStream.Flush();
            
			// Sets the mvhd modification time to seconds since 1904-01-01 UTC. Version 1 skips the
			// 64-bit creation time and writes 64 bits; version 0 skips 32 bits and writes 32.
			if (mvhd != null)
			{
				TimeSpan ts = DateTime.UtcNow - (new DateTime(1904, 1, 1, 0, 0, 0, DateTimeKind.Utc));

				UInt64 epoch = (UInt64)ts.TotalSeconds;
				this.fileStream.Position = (long)mvhd.box_position + 8;
				if (mvhd.bExtraSize)
				{
					this.fileStream.Position += 8;
				}
				byte[] version = StreamAccessor.readBytes(this.fileStream, 4);
				if (version[0] == 1)
				{
					this.fileStream.Position += 8;
					StreamAccessor.writeLong(this.fileStream, epoch);
				}
				else
				{
					this.fileStream.Position += 4;
					StreamAccessor.writeInt(this.fileStream, (UInt32)epoch);
				}
				this.fileStream.Flush();
			}
		}

        /// <summary>
        /// メタアイテムの文字列値をセットします。
        /// </summary>
        /// <param name="name">メタアイテム名</param>
        /// <param name="value">セットする値</param>
		public void SetText(string name, string value)
		{
			// An empty value removes every item of that name. Otherwise the first item is kept,
			// any duplicates are removed, and a new item is appended when none exist.
			IList<MetaItem> find = FindMetaItems(name);
			if (value != String.Empty)
			{
				MetaItem uItem = null;
				if (0 < find.Count)
				{
					uItem = find[0];
					for (int elem = 1; elem < find.Count; elem++)
					{
						RemoveMetaItem(find[elem]);
					}
				}
				else
				{
					uItem = new MetaItem(name);
					AddMetaItem(uItem);
				}
				uItem.SetString(value);
			}
			else
			{
				foreach (MetaItem elem in find)
				{
					RemoveMetaItem(elem);
				}
			}
		}

        /// <summary>
        /// メタアイテムの文字列値を取得します。
        /// </summary>
        /// <param name="name">メタアイテム名</param>
        /// <returns>取得した値を返します。取得出来ない場合は空文字が返されます。</returns>
		public String GetText(string name)
		{
			var find = FindMetaItems(name);
			if (0 < find.Count)
			{
				// Only the first item with that name is read.
				var text = find[0].GetString();
				return text;
			}
			else
			{
				return "";
			}
		}

        /// <summary>
        /// トラック番号をセットします。
        /// </summary>
        /// <param name="value">トラック番号</param>
		public void SetTrackNumber(int value)
		{
			// The trkn value is written as four Int16 fields: zero, the track number, and two
			// zeros. A value of 0 removes the item instead.
			const string itemName = "trkn";

			IList<MetaItem> find = FindMetaItems(itemName);

			if (value != 0)
			{
				MetaItem uItem = null;
				if (0 < find.Count)
				{
					uItem = find[0];
					for (int elem = 1; elem < find.Count; elem++)
					{
						RemoveMetaItem(find[elem]);
					}
				}
				else
				{
					uItem = new MetaItem(itemName);
					AddMetaItem(uItem);
				}
				using (MemoryStream stream = new MemoryStream())
				{
					StreamAccessor.writeInt(stream, (Int16) 0);
					StreamAccessor.writeInt(stream, (Int16) value);
					StreamAccessor.writeInt(stream, (Int16) 0);
					StreamAccessor.writeInt(stream, (Int16) 0);
					stream.Flush();
					stream.Close();

					uItem.data_type = 0;
						uItem.data = stream.ToArray();
				}
			}
			else
			{
				foreach (MetaItem elem in find)
				{
					RemoveMetaItem(elem);
				}
			}
		}

        /// <summary>
        /// トラック番号を返します。
        /// </summary>
        /// <returns>トラック番号</returns>
		public int GetTrackNumber()
		{
			const string itemName = "trkn";

			IList<MetaItem> find = FindMetaItems(itemName);

			if (0 < find.Count)
			{
				// Reads the track number from data bytes 2 and 3 as big-endian: 00 00 00 0C gives
				// 12.
				return find[0].data[2] * 256 + find[0].data[3];
			}
			else
			{
				return 0;
			}
		}

		/// <summary>
		/// Returns true when any given brand is the major brand or one of the compatible brands.
		/// </summary>
		public Boolean FindType(params string[] types)
		{
			if (this.ftyp == null)
			{
				return false;
			}
			foreach (var typ in types)
			{
				if (this.ftyp.brands.Contains(typ))
				{
					return true;
				}
			}
			return false;
		}
		#endregion
	}
}
