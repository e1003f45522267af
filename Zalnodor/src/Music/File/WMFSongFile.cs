/*
 * Reads tags, stream properties and artwork from Windows Media files into an ISongInfo, and writes
 * a few tags back, through the Windows Media Format metadata editor. readSongInfo and
 * getFineDuration each create an editor, open the file, read header attributes through the get*
 * helpers, then close and release the COM object. Fields the header leaves empty are filled from
 * the file name and the parent and grandparent folder names. Tag writing goes through the nested
 * TagEditor, whose Dispose commits the changes. PCM access wraps a WmaStream in a BinaryReader.
 */
using System;
using System.Text;
using System.IO;
using System.Drawing;
using System.Runtime.InteropServices;
using Zalnodor.Music.Types;
using Yeti.WMFSdk;
using WaveLib;
using System.Collections.Generic;
namespace Zalnodor.Music.File {
    /// <summary>
    /// WMFの楽曲ファイルをサポートするクラスです。
    /// </summary>
    class WMFSongFile : ISongFile {

        /// <summary>
        /// 楽曲ファイルのパス
        /// </summary>
        private string mFilePath;

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        /// <param name="filePath">楽曲ファイルのパス</param>
        public WMFSongFile(string filePath) {
            mFilePath = filePath;
        }

        /// <summary>
        /// 楽曲ファイルのパス
        /// </summary>
        public string filePath {
            get {
                return mFilePath;
            }
        }

        #region ヘルパメソッド
        /// <summary>
        /// 指定の属性名による整数値を取得します。
        /// </summary>
        /// <param name="head">楽曲情報</param>
        /// <param name="name">属性名</param>
        /// <returns>整数値</returns>
        private Int32 getInt(WMHeaderInfo head, String name) {
            // Narrows the Int64 from getLong with a plain cast, so it shares the same type
            // conversions and the same fallback to 0.
            return (int)getLong(head, name);
        }

        /// <summary>
        /// 指定の属性名によるLong値を取得します。
        /// </summary>
        /// <param name="head">楽曲情報</param>
        /// <param name="name">属性名</param>
        /// <returns>Long値</returns>
        private Int64 getLong(WMHeaderInfo head, String name) {
            // Converts the attribute by its reported type: BOOL gives 1 or 0, and WORD, DWORD and
            // QWORD give their numbers. For STRING the leading digits are parsed. Any other type,
            // including NotFound, falls through to the 0 at the end.
            try {
                WM_Attr attr = head.GetAttribute(name);
                if (attr.DataType == WMT_ATTR_DATATYPE.WMT_TYPE_BOOL)
                    return ((Boolean)attr.Value) ? 1 : 0;
                else if (attr.DataType == WMT_ATTR_DATATYPE.WMT_TYPE_DWORD)
                    return (uint)attr.Value;
                else if (attr.DataType == WMT_ATTR_DATATYPE.WMT_TYPE_QWORD)
                    return (long)(ulong)attr.Value;
                else if (attr.DataType == WMT_ATTR_DATATYPE.WMT_TYPE_STRING) {
                    // 文字列から数字を取り出す(取り出せない場合は 0 とする)
                    String s = (String)attr.Value;
                    // Collects the digits only up to the first non-digit. "12/15" gives 12, while
                    // "abc" or "" leaves sb empty and yields 0.
                    StringBuilder sb = new StringBuilder();
                    foreach (Char chr in s.ToCharArray()) {
                        if (!Char.IsDigit(chr))
                            break;
                        sb.Append(chr);
                    }
                    if (sb.Length < 1)
                        return 0;

                    // A digit run too long for Int64 makes Parse throw OverflowException, which
                    // the catch below turns into 0.
                    return Int64.Parse(sb.ToString());
                }else if (attr.DataType == WMT_ATTR_DATATYPE.WMT_TYPE_WORD)
                    return (UInt16)attr.Value;
            } catch (Exception) {
            }
            // Reached when the type is not handled or when any cast or lookup throws, so callers
            // cannot tell a missing attribute from a real 0.
            return 0;
        }

        /// <summary>
        /// 指定の属性名によるbool値を取得します。
        /// </summary>
        /// <param name="head">楽曲情報</param>
        /// <param name="name">属性名</param>
        /// <returns>true/false</returns>
        private Boolean getBool(WMHeaderInfo head, String name) {
            // Any nonzero number counts as true, so a string attribute such as "1" or "5x" is read
            // as true.
            return getInt(head, name) != 0;
        }

        /// <summary>
        /// 指定の属性名による文字列を取得します。
        /// </summary>
        /// <param name="head">楽曲情報</param>
        /// <param name="name">属性名</param>
        /// <returns>文字列</returns>
        private String getString(WMHeaderInfo head, String name) {
            try {
                WM_Attr attr = head.GetAttribute(name);
                // A missing attribute gives an empty string rather than null. This lets
                // readSongInfo compare the result with "" directly.
                if (attr.DataType == WMT_ATTR_DATATYPE.NotFound)
                    return String.Empty;
                // Surrounding whitespace is trimmed, so an attribute made only of spaces counts as
                // empty in the fallbacks of readSongInfo.
                return attr.Value.ToString().Trim();
            } catch (Exception) {
            }
            return "";
        }

        /// <summary>
        /// 指定の属性名による属性をすべて返します。
        /// https://msdn.microsoft.com/ja-jp/library/windows/desktop/aa817705(v=vs.100).aspx
        /// </summary>
        /// <param name="head">楽曲情報</param>
        /// <param name="name">属性名</param>
        /// <returns>属性のリスト</returns>
        private IList<WM_Attr> GetAttribute3(WMHeaderInfo head, string name) {
            // Returns every attribute whose name matches, in header order. Unlike
            // head.GetAttribute, it can return more than one value per name, for example several
            // pictures.
            IList<WM_Attr> attrs = new List<WM_Attr>();

            ushort stream = (ushort)0;
            uint dataLength = 0;
            Object data;
            WMT_ATTR_DATATYPE dataType = WMT_ATTR_DATATYPE.WMT_TYPE_DWORD;
            
            // Without IWMHeaderInfo3, only the single value from GetAttribute can be returned, so
            // the list holds zero or one entry.
            IWMHeaderInfo3 info = head.HeaderInfo as IWMHeaderInfo3;
            if (info == null) {
                WM_Attr attr = head.GetAttribute(name);
                if (attr.DataType != WMT_ATTR_DATATYPE.NotFound) {
                    attrs.Add(attr);
                }
                return attrs;
            }

            ushort count = 0;
            // Stream number 0 selects the file-level attributes. Each index from 0 to count-1 is
            // then queried twice.
            info.GetAttributeCountEx(stream, out count);
            for (ushort i = 0; i < count; i++) {
                
                // 属性名を取得する
                ushort nameLength = 0;
                ushort valueLength = 0;
                // The first query passes no name buffer and no data pointer, so it only reports
                // the name length, data type and data length. If it throws, the values from the
                // previous iteration stay in place.
                try {
                    // 読み出しに失敗することがある
                    info.GetAttributeByIndexEx(stream, i, null, ref nameLength, out dataType, out valueLength, IntPtr.Zero, ref dataLength);
                } catch (Exception) {
                }
                // Sized to the name length from the first query, so the second query can write the
                // name into it.
                StringBuilder infoname = new StringBuilder(nameLength);

                // Bufferを表す配列を初期化します。
                switch (dataType) {
                // Bool型データは UINT32扱いです。
                case WMT_ATTR_DATATYPE.WMT_TYPE_DWORD:
                case WMT_ATTR_DATATYPE.WMT_TYPE_BOOL:
                    // A value type is boxed here so the pinned handle below points straight at the
                    // box, and the SDK writes the value into it. That is why the BOOL case can
                    // later read (uint)data from the same object.
                    data = (uint)0;
                    break;
                case WMT_ATTR_DATATYPE.WMT_TYPE_GUID:
                        // The new Guid only provides a 16-byte box for the SDK to overwrite with
                        // the stored GUID.
                        data = Guid.NewGuid();
                        break;
                case WMT_ATTR_DATATYPE.WMT_TYPE_QWORD:
                    data = (ulong)0;
                    break;
                case WMT_ATTR_DATATYPE.WMT_TYPE_WORD:
                        data = (UInt16)0;
                        break;
                case WMT_ATTR_DATATYPE.WMT_TYPE_STRING:
                case WMT_ATTR_DATATYPE.WMT_TYPE_BINARY:
                    data = new byte[dataLength];
                    break;
                default:
                    // This exception is not caught inside the loop, so one attribute of another
                    // type ends the whole enumeration. getBitmap then logs it and returns null.
                    throw new InvalidOperationException(
                        String.Format("Not supported data type: {0}", dataType.ToString()));
                }

                // Pinning stops the garbage collector from moving the buffer while native code
                // writes through dataptr. It is freed in the finally after each attribute.
                GCHandle bufferPtr = GCHandle.Alloc(data, GCHandleType.Pinned);
                try {
                    IntPtr dataptr = bufferPtr.AddrOfPinnedObject();
                    // The second query fills the name and the pinned buffer, using the data length
                    // reported by the first query.
                    info.GetAttributeByIndexEx(stream, i, infoname, ref nameLength, out dataType, out valueLength, dataptr, ref dataLength);

                    // Datatypeに応じて変換します。
                    switch (dataType) {
                    case WMT_ATTR_DATATYPE.WMT_TYPE_STRING:
                        // The string bytes are decoded as UTF-16 up to the first null character,
                        // replacing the byte array with a String.
                        data = Marshal.PtrToStringUni(dataptr);
                        break;
                    case WMT_ATTR_DATATYPE.WMT_TYPE_BOOL:
                        // BOOL arrives as a 32-bit value in the pinned box, and any nonzero value
                        // becomes true.
                        data = ((uint)data != 0);
                        break;
                    }
                    // The match is exact and case-sensitive. Non-matching attributes are still
                    // fully read before they are skipped.
                    if (name != infoname.ToString()) {
                        continue;
                    }
                    attrs.Add(new WM_Attr(name, dataType, data));
                    // Leaving through continue inside try still runs the finally, so the handle is
                    // freed on every path.
                    continue;
                } finally {
                    bufferPtr.Free();
                }

            }
            return attrs;
        }
        

        /// <summary>
        /// 指定の属性名によるビットマップ画像を取得します。
        /// </summary>
        /// <param name="head">楽曲情報</param>
        /// <param name="name">属性名</param>
        /// <returns>ビットマップ画像</returns>
        private PictureContents getBitmap(WMHeaderInfo head, String name) {
            // Uses only the first matching WM/Picture entry and builds a PictureContents from the
            // raw bytes the SDK returned.
            try {
                IList<WM_Attr> attrs = GetAttribute3(head, name);
                if (attrs.Count < 1)
                    return null;

                WM_Attr attr = attrs[0];
                byte[] value = (byte[])attr.Value;
                
                // The bytes are read in order as: a 4-byte address of a UTF-16 MIME type, a 1-byte
                // picture type, a 4-byte address of a UTF-16 description, a 4-byte image size, and
                // a 4-byte address of the image bytes.
                BinaryReader br = new BinaryReader(new MemoryStream(value));
                IntPtr ip = new IntPtr( br.ReadInt32() );
                String mimeType = Marshal.PtrToStringUni(ip);

                byte pictureType = br.ReadByte();
                ip = new IntPtr(br.ReadInt32());
                String description = Marshal.PtrToStringUni(ip);

                int pictureSize = (int)br.ReadUInt32();
                ip = new IntPtr(br.ReadInt32());
                byte[] image = new byte[pictureSize];
                // Copies pictureSize bytes from the native address into a managed array, so the
                // PictureContents owns its image data.
                Marshal.Copy(ip, image, 0, pictureSize);
                
                PictureContents picture = new PictureContents(mimeType, image, pictureType, description);
                return picture;
            } catch (Exception e) {
                System.Diagnostics.Trace.WriteLine(e.GetType().Name);
                System.Diagnostics.Trace.WriteLine(e.Message);
                System.Diagnostics.Trace.WriteLine(e.StackTrace);
            }
            // Any failure while reading or converting is written to the trace output and reported
            // as "no picture".
            return null;
        }
        private PictureContents getBitmap22(WMHeaderInfo head, String name) {
            try {
                WM_Attr attr = head.GetAttribute(name);
                if (attr.DataType == WMT_ATTR_DATATYPE.NotFound)
                    return null;

                byte[] value = (byte[])attr.Value;
                Encoding encoding = Encoding.Default;
                MemoryStream stream = new MemoryStream(value);
                switch (stream.ReadByte()) {
                    case 1: encoding = Encoding.Unicode; break;
                    case 2: encoding = Encoding.BigEndianUnicode; break;
                    case 3: encoding = Encoding.UTF8; break;
                    case 0: break;
                    default:
                        stream.Seek(0, SeekOrigin.Begin);
                        break;
                }

                BinaryReader reader = new BinaryReader(stream, encoding);
                String head1 = new string(reader.ReadChars(3));    //ページ２２では先頭３バイトがピクチャーフォーマットです。
                String type = "image/" + head1.ToLower();          //mimi形式に成るように修正し直し
                byte pictureType = reader.ReadByte();
                StringBuilder sb = new StringBuilder();
                char value1;
                while ((value1 = reader.ReadChar()) != '\0')
                    sb.Append(value1);
                string description = sb.ToString();
                byte[] image = reader.ReadBytes(value.Length - (int)stream.Position);

                PictureContents picture = new PictureContents(type, image, pictureType, description);
                return picture;
            } catch (Exception e) {
                System.Diagnostics.Trace.WriteLine(e.GetType().Name);
                System.Diagnostics.Trace.WriteLine(e.Message);
                System.Diagnostics.Trace.WriteLine(e.StackTrace);
            }
            return null;
        }

        #endregion

        #region ISongFileの実装

        /// <summary>
        /// 楽曲情報を取得します。
        /// </summary>
        /// <returns>楽曲情報</returns>
        public ISongInfo readSongInfo() {
            
            // Throws FileNotFound only when neither the file nor its directory exists. A missing
            // file in an existing folder goes on to the code below.
            if (!System.IO.File.Exists(mFilePath) &&
                !Directory.Exists(Path.GetDirectoryName(mFilePath)) ) {
                throw new MusicFileException(mFilePath,MusicFileException.ErrorType.FileNotFound);
            }
            ManagedPathContext context = ManagedPathContext.Create();
            context.GetManagedPath(mFilePath);

            SongInfo song = new SongInfo();

            // ファイルに関する情報の設定
            FileInfo info = new FileInfo(mFilePath);

            // Records the file's UTC creation time, in the format StringFunctions produces, as a
            // song attribute with the IDs set here.
            SongAttribute attr = new SongAttribute();
            attr.ATT_ID = 1002;
            attr.ATT_SUB_ID = 0;
            attr.STR_VALUE.Add(Zalnodor.Utility.StringFunctions.FormatSOLBETORDateTime(info.CreationTimeUtc));
            song.SONGATT.Add(attr);

            song.FILE_DATE = info.LastWriteTime;
            song.FILE_DIR = context.GetManagedPath(info.DirectoryName);
            // The extension is stored without the dot and in lower case, so "Song.WMA" gives
            // "wma". It is reused as ENC_TYPE below.
            song.FILE_EXT = (info.Extension == null)? "":info.Extension.Replace(".", "").ToLower();
            song.FILE_NAME = info.Name;
            song.FILE_SIZE = (int)info.Length;

            IWMMetadataEditor edit = WM.CreateEditor();
            try {
                edit.Open(mFilePath);
                try {
                    WMHeaderInfo WMHeadInfo = new WMHeaderInfo((IWMHeaderInfo)edit);

                    // Duration is stored in 100-nanosecond units, so dividing by 10,000,000 gives
                    // whole seconds. For example, 2,345,670,000 becomes 234, with the fraction
                    // dropped; getFineDuration keeps 234.567.
                    song.DURATION = (int)(getLong(WMHeadInfo, "Duration") / 10000000L);
                    song.ENC_TYPE = song.FILE_EXT;
                    song.BIT_RATE = getInt(WMHeadInfo, "Bitrate");
                    song.IS_PROTECTED = getBool(WMHeadInfo, "Is_Protected");
                    song.IS_VBR = getBool(WMHeadInfo, "IsVBR");

                    song.GENRE_NAME = getString(WMHeadInfo, "WM/Genre");
                    song.AUTHOR_NAME = getString(WMHeadInfo, "Author");
                    song.ALBUM_ARTIST_NAME = getString(WMHeadInfo, "WM/AlbumArtist");
                    // The artist comes from Author when it is set, otherwise from WM/AlbumArtist.
                    // If both are empty, it may still be filled from the grandparent folder name
                    // further down.
                    if (song.AUTHOR_NAME != "") {
                        song.ARTIST_NAME = song.AUTHOR_NAME;                //作成者をアーティストネームと置く
                    } else {
                        song.ARTIST_NAME = song.ALBUM_ARTIST_NAME;
                    }
                    song.ALBUM_NAME = getString(WMHeadInfo, "WM/AlbumTitle");
                    song.ALBUM_TRACK = getInt(WMHeadInfo, "WM/TrackNumber");
                    song.SONG_NAME = getString(WMHeadInfo, "Title");
                    // An empty Title falls back to the file name without its extension, so a song
                    // name is always set.
                    if (song.SONG_NAME.Equals("")) {
                        song.SONG_NAME = System.IO.Path.GetFileNameWithoutExtension(song.FILE_NAME);
                    }

                    song.COMPOSER_NAME = getString(WMHeadInfo, "WM/Composer");
                    song.CONDUCTOR_NAME = getString(WMHeadInfo, "WM/Conductor");
                    song.DESCRIPTION = getString(WMHeadInfo, "Description");
                    song.PUBLISHER = getString(WMHeadInfo, "WM/Publisher");
                    song.WRITER_NAME = getString(WMHeadInfo, "WM/Writer");
                    song.YEAR = Zalnodor.Utility.StringFunctions.ParseYear(getString(WMHeadInfo, "WM/Year"));
                    song.USER_RATING = 0;

                    // The artwork is decoded into a 256x256 bitmap. A decoding failure only logs a
                    // warning, and the song is still returned without a picture.
                    PictureContents picCont = getBitmap(WMHeadInfo, "WM/Picture");
                    if (picCont != null) {
                        try {
                            System.Drawing.Bitmap bitmap = picCont.CreateBitmap(
                                new Size(256, 256)
                                );
                            // The first picture is taken. A later picture replaces it only when
                            // the kept one's type is not 1 and the new one's type is 1, and
                            // PICTURE is then cleared so it holds one bitmap.
                            if (song.PICT_ID == null) {
                                song.PICT_ID = picCont;
                                song.PICTURE.Add(bitmap);
                            } else if (song.PICT_ID.PictureType != 1 &&
                                        picCont.PictureType == 1) {
                                song.PICT_ID = picCont;
                                song.PICTURE.Clear();
                                song.PICTURE.Add(bitmap);
                            }
                        } catch (Exception) {
                            Zalnodor.Utility.ExceptionLog.Write("Warning: Artwork format error.({0})", mFilePath);
                        }
                    }

                    song.SONG_ID = context.GetManagedPath(mFilePath).UniqueID;

                    DirectoryInfo dInfo = Directory.GetParent(mFilePath);
                    // A folder name containing '\', '/' or ':' is skipped. This excludes a drive
                    // root such as "C:\" from being used as an album or artist name.
                    if (dInfo != null && dInfo.Name.IndexOfAny(new char[] { '\\', '/', ':' }) < 0) {
                        if (String.IsNullOrEmpty(song.ALBUM_NAME)) {
                            song.ALBUM_NAME = dInfo.Name;                   //属性が無い場合はデイレクトリー名を設定する
                        }

                        // Only the grandparent folder can supply the artist, and only when the
                        // tags left ARTIST_NAME empty.
                        DirectoryInfo dInfo2 = dInfo.Parent;                //一つ上にアーティスト名に準じるフォルダー名があれば読み込む
                        if (dInfo2 != null && dInfo2.Name.IndexOfAny(new char[] { '\\', '/', ':' }) < 0 && String.IsNullOrEmpty(song.ARTIST_NAME)) {
                            song.ARTIST_NAME = dInfo2.Name;
                        }
                    }
                }finally{
                    // The inner finally closes the file even when reading a tag throws, before the
                    // outer catch wraps the error.
                    edit.Close();
                }
            } catch (Exception e) {
                // Any failure while opening or reading the header, including COM errors, is
                // reported as UnsupportedFormat, with the cause as the inner exception.
                throw new MusicFileException(mFilePath, MusicFileException.ErrorType.UnsupportedFormat, "", e);
            } finally {
                if (edit != null) {
                    try {
                        // The COM object is released no matter how the block ended. Errors during
                        // release are ignored so they cannot hide the result or the original
                        // exception.
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(edit);
                    } catch { }
                    edit = null;
                }
            }

            // Sample format is read only for unprotected files, because the PCM stream has to be
            // opened for it. If that fails, the sample fields keep whatever SongInfo set by
            // default.
            if (song.IS_PROTECTED == false) {
                try {
                    using (WmaStream stream = new WmaStream(this.mFilePath)) {
                        WaveFormat format2 = stream.Format;
                        song.SAMPLE_BIT = format2.wBitsPerSample;
                        song.SAMPLE_RATE = format2.nSamplesPerSec;
                        song.SAMPLE_CH = format2.nChannels;
                    }
                } catch (Exception) {
                    //例外は無視して処理継続
                }
            }

            return song;
        }

        /// <summary>
        /// 楽曲ファイルを操作するためのエディタを取得します。
        /// </summary>
        /// <returns>操作オブジェクト</returns>
        private TagEditor getEditor() {
            // Uses the same existence rule as readSongInfo. Opening the file itself happens in the
            // TagEditor constructor.
            if (!System.IO.File.Exists(this.mFilePath) &&
                !Directory.Exists(Path.GetDirectoryName(this.mFilePath)) ) {
                throw new MusicFileException(this.mFilePath, MusicFileException.ErrorType.FileNotFound);
            }
            return new TagEditor(mFilePath);
        }

        /// <summary>
        /// 楽曲情報を設定します。
        /// </summary>
        /// <param name="info">楽曲情報</param>
        public void writeSongInfo(ISongInfo info) {
            // The changes are committed when the using block disposes the editor, because Dispose
            // flushes before closing. If a later SetText throws, Dispose still runs and flushes
            // the attributes already set.
            using (TagEditor edit = this.getEditor()) {
                //
                // WMF/ASFでは曲名のタグは Titleを使用する
                //
                edit.SetText("Title", info.SONG_NAME);
                edit.SetText("WM/Genre", info.GENRE_NAME);

                //
                // ドキュメントでは、偶数文字であることと表示されるが
                // サンプルプログラムでは奇数で指定しておりそれに従う。
                //
                edit.SetText("Author", info.ARTIST_NAME);
                // Album artist is always cleared on write, so after writing, readSongInfo's artist
                // comes from Author.
                edit.SetText("WM/AlbumArtist", String.Empty);
                edit.SetText("WM/AlbumTitle", info.ALBUM_NAME);
                // A track number of 0 deletes every WM/TrackNumber attribute instead of storing 0.
                // Any other value is written as a DWORD.
                if (info.ALBUM_TRACK == 0) {
                    edit.RemoveItem("WM/TrackNumber");
                } else {
                    edit.SetInt("WM/TrackNumber", info.ALBUM_TRACK);
                }
                edit.SetText("WM/Year", info.YEAR);
            }
        }

        /// <summary>
        /// 楽曲情報再構成設定します。
        /// </summary>
        /// <param name="info">楽曲情報</param>
        public void restoructSongInfo(ISongInfo info) {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 楽曲情報を削除します。
        /// </summary>
        public void removeSongInfo() {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 楽曲情報を追加します。
        /// </summary>
        /// <param name="info">楽曲情報</param>
        private void addSongInfo(TagEditor edit, ISongInfo info) {
            return;
        }

        /// <summary>
        /// PCMストリームへのリーダを取得します。
        /// </summary>
        /// <returns>リーダ</returns>
        public BinaryReader getPCMReader() {
            
            // Separates a missing directory from a missing file so callers get the more specific
            // error type.
            if (!System.IO.File.Exists(this.mFilePath)) {
                if (!Directory.Exists(Path.GetDirectoryName(this.mFilePath)))
                    throw new MusicFileException(this.mFilePath, MusicFileException.ErrorType.DirectoryNotFound);
                throw new MusicFileException(this.mFilePath, MusicFileException.ErrorType.FileNotFound);
            }
            try {
                // The caller owns the returned reader. Disposing it closes the WmaStream
                // underneath, as BinaryReader closes its stream by default.
                return new BinaryReader(new WmaStream(this.mFilePath));
            } catch (Exception) {
                // Any failure to open or decode the stream is reported as UnsupportedFormat, with
                // no inner exception attached.
                throw new MusicFileException(this.mFilePath, MusicFileException.ErrorType.UnsupportedFormat);
            }
        }
        public BinaryReader getPCMReaderEx(int outputSampleRate, int outputSampleBit, int outputSampleCh) {

            if (!System.IO.File.Exists(this.mFilePath)) {
                if (!Directory.Exists(Path.GetDirectoryName(this.mFilePath))) {
                    throw new MusicFileException(this.mFilePath, MusicFileException.ErrorType.DirectoryNotFound);
                }
                throw new MusicFileException(this.mFilePath, MusicFileException.ErrorType.FileNotFound);
            }

            try {
                WaveFormat outFormat = null;
                // Requests conversion to the given output format, for example 44100, 16, 2 for
                // 44.1 kHz, 16-bit stereo.
                outFormat = new WaveFormat(outputSampleRate, outputSampleBit, outputSampleCh);
                return new BinaryReader(new WmaStream(this.mFilePath, outFormat));
            } catch (System.Runtime.InteropServices.COMException ) {
                //例外は無視して処理継続
                return null;
            }
        }

        /// <summary>
        /// 楽曲の再生時間を正確に取得する
        /// </summary>
        /// <returns></returns>
        public double getFineDuration() {
            // Opens, reads and releases the editor in the same way as readSongInfo, but returns
            // only the duration.
            if (!System.IO.File.Exists(mFilePath) &&
                !Directory.Exists(Path.GetDirectoryName(mFilePath))) {
                throw new MusicFileException(mFilePath, MusicFileException.ErrorType.FileNotFound);
            }
            IWMMetadataEditor edit = WM.CreateEditor();
            try {
                edit.Open(mFilePath);
                try {
                    WMHeaderInfo WMHeadInfo = new WMHeaderInfo((IWMHeaderInfo)edit);
                    // Floating-point division keeps the fraction, so 2,345,670,000
                    // hundred-nanosecond units become 234.567 seconds.
                    return (double)(getLong(WMHeadInfo, "Duration") / 10000000.0);
                } finally {
                    edit.Close();
                }
            } catch (Exception e) {
                throw new MusicFileException(mFilePath, MusicFileException.ErrorType.UnsupportedFormat, "", e);
            } finally {
                if (edit != null) {
                    try {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(edit);
                    } catch { }
                    edit = null;
                }
            }
        }
        #endregion

        /// <summary>
        /// WMFのエディタを操作するための補助クラスです。
        /// </summary>
        private class TagEditor : IDisposable {

            /// <summary>
            /// WMFのエディタ
            /// </summary>
            private IWMMetadataEditor _edit;

            /// <summary>
            /// インスタンスを初期化します。
            /// </summary>
            /// <param name="path">楽曲ファイルのパス</param>
            public TagEditor(string path) {
                // The editor is opened immediately and stays open until Dispose, so each TagEditor
                // is meant to be used in a using block.
                _edit = WM.CreateEditor();
                _edit.Open(path);
            }

            /// <summary>
            /// エディタを取得します。
            /// </summary>
            /// <typeparam name="T">要求された型</typeparam>
            /// <param name="rObj">引き渡すメモリ</param>
            public void GetEditor<T>(out T rObj) where T : class{
                // Returns null through rObj when the editor does not implement T, rather than
                // throwing.
                rObj = _edit as T;
            }

            /// <summary>
            /// 文字列を設定します。
            /// </summary>
            /// <param name="name">属性名</param>
            /// <param name="value">値</param>
            public void SetText(String name, String value) {
                IWMHeaderInfo3 headInfo = (IWMHeaderInfo3)_edit;
                // The string is copied into a BSTR, which is freed in the finally whether or not
                // SetAttribute succeeds.
                IntPtr ptr = Marshal.StringToBSTR(value);
                try{
                    headInfo.SetAttribute(0, name, WMT_ATTR_DATATYPE.WMT_TYPE_STRING,
                                    ptr, (ushort)((value.Length + 1) * 2));
                } finally{
                    if (ptr != IntPtr.Zero){
                        Marshal.FreeBSTR(ptr);
                        ptr = IntPtr.Zero;
                    }
                }
            }

            /// <summary>
            /// 整数値を設定します。
            /// </summary>
            /// <param name="name">属性名</param>
            /// <param name="value">値</param>
            public void SetInt(String name, int value) {
                WMT_ATTR_DATATYPE type = WMT_ATTR_DATATYPE.WMT_TYPE_DWORD;
                ushort length = sizeof(int);
                IWMHeaderInfo3 headInfo = (IWMHeaderInfo3)_edit;
                // Four bytes of unmanaged memory hold the int as a DWORD. They are freed after the
                // call, since SetAttribute receives only the pointer.
                IntPtr ptr = Marshal.AllocHGlobal(length);
                Marshal.Copy(new int[] { value }, 0, ptr, 1);
                try {
                    headInfo.SetAttribute(0, name, type, ptr, length);
                } finally {
                    if (ptr != IntPtr.Zero) {
                        Marshal.FreeHGlobal(ptr);
                        ptr = IntPtr.Zero;
                    }
                }
            }

            /// <summary>
            /// 項目を削除します。
            /// </summary>
            /// <param name="name">属性名</param>
            public void RemoveItem(String name) {
                IWMHeaderInfo3 headInfo = (IWMHeaderInfo3)_edit;

                // max is both input and output for GetAttributeIndices: on input it is the
                // capacity of index, and on output the number of matching attributes found.
                ushort max = (ushort)20;
                ushort[] index = new ushort[max];
                do {
                    // After each deletion the indices are queried again, because deleting can
                    // shift the remaining indices. Only index[0] is removed per pass, and the loop
                    // ends when no match is left.
                    headInfo.GetAttributeIndices((ushort)0, name, IntPtr.Zero, index, ref max);
                    if (0 < max) {
                        headInfo.DeleteAttribute((ushort)0, index[0]);
                    }
                } while (0 < max);
            }

            #region IDisposableの実装
            /// <summary>
            /// Flush writes the pending attribute changes to the file before Close. The COM release
            /// in the finally runs even if Flush or Close throws. Setting _edit to null makes a
            /// second Dispose do nothing.
            /// </summary>
            public void Dispose() {
                if (_edit != null) {
                    try {
                        _edit.Flush();
                        _edit.Close();
                    } finally {
                        if (Marshal.IsComObject(_edit))
                            Marshal.ReleaseComObject(_edit);
                        _edit = null;
                    }
                }
            }
            #endregion
        }
    }
}
