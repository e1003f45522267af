/*
 * Reads and writes FLAC tags through a native libFLAC bridge that walks a metadata block chain.
 * The constructor checks the bridge and the file, then builds and initializes the chain.
 * getSongInfo fills a SongInfo in three passes: file-system facts, a walk over every metadata
 * block, then fixed defaults. During the walk, STREAMINFO, VORBIS_COMMENT and PICTURE blocks set
 * entries in a shared flag array so the first value found is kept, and empty names then fall back
 * to folder names. setSongInfo rewrites the first Vorbis comment block, or appends one if none
 * exists, then writes the chain back to the file.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Zalnodor.Utility;
using Zalnodor.Music.Types;

namespace Zalnodor.Music.File
{
    internal class NativeFlacMetaEditor : IMetaEditor, IDisposable
    {
        /// <summary>
        /// The marker and block header sizes are subtracted from the file size when estimating the
        /// audio bitrate.
        /// </summary>
        const uint FLAC_MARKER_SIZE = 4;
        const uint FLAC_METADATA_BLOCK_HEADER_SIZE = 4;
        /// <summary>
        /// Set only at the end of a successful constructor. Every public method throws
        /// MusicFileException while it is false.
        /// </summary>
        bool _isAvailable = false;

        string _path;
        /// <summary>
        /// The constructor goes on to build the chain only when checkExistSoundFile returns Other.
        /// Any other value is the reason reported later.
        /// </summary>
        Types.MusicFileException.ErrorType _error;
        NativeFlacMetaChain _chain;
        /// <summary>
        /// Filled from STREAMINFO as fractional seconds, and read by getStrictSongTime.
        /// </summary>
        double _strictDuration;

        /// <summary>
        /// Table index j pairs with flag index j+1, so TITLE sets META_TYPE_SONG_NAME. PERFORMER is
        /// stored in AUTHOR_NAME.
        /// </summary>
        readonly string[] _commentSearchTable = { "TITLE", "TRACKNUMBER", "ALBUM", "ARTIST", "GENRE", "DATE", "ORGANIZATION", "PERFORMER" };
        /// <summary>
        /// These constants index the flag array. SONG_NAME to AUTHOR_NAME are 1 to 8, PICT_ID is 9,
        /// and META_TYPE_NUM (10) is the array length.
        /// </summary>
        const uint META_TYPE_BASIC_INFO = 0;
        const uint META_TYPE_SONG_NAME = META_TYPE_BASIC_INFO + 1;
        const uint META_TYPE_ALBUM_TRACK = META_TYPE_SONG_NAME + 1;
        const uint META_TYPE_ALBUM_NAME = META_TYPE_ALBUM_TRACK + 1;
        const uint META_TYPE_ARTIST_NAME = META_TYPE_ALBUM_NAME + 1;
        const uint META_TYPE_GENRE_NAME = META_TYPE_ARTIST_NAME + 1;
        const uint META_TYPE_YEAR = META_TYPE_GENRE_NAME + 1;
        const uint META_TYPE_PUBLISHER = META_TYPE_YEAR + 1;
        const uint META_TYPE_AUTHOR_NAME = META_TYPE_PUBLISHER + 1;
        const uint META_TYPE_PICT_ID = META_TYPE_AUTHOR_NAME + 1;
        const uint META_TYPE_NUM = META_TYPE_PICT_ID + 1;


        public NativeFlacMetaEditor(string path)
        {
            // Without the bridge, _path stays null and _isAvailable stays false, so later public
            // calls throw.
            if (!LibFlacBridge.IsAvaliable)
                return;

            _path = path;
            _error = checkExistSoundFile(path);
            if (_error != MusicFileException.ErrorType.Other)
                return;

            // The chain must be initialized before _isAvailable is set, because every reader and
            // writer builds an iterator over _chain.Chain.
            _chain = new NativeFlacMetaChain(path);

            _chain.initialize();
            _isAvailable = true;

            _strictDuration = 0.0;

            return;
        }


        /// <summary>
        /// This is an explicit interface implementation, so it runs only through an IDisposable
        /// reference or a using block.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (_chain != null)
                ((IDisposable)_chain).Dispose();
        }


        private MusicFileException.ErrorType checkExistSoundFile(string path)
        {
            // For a root path, Path.GetDirectoryName returns null, and Directory.Exists(null) is
            // false, so the result is DirectoryNotFound.
            if (!Directory.Exists(Path.GetDirectoryName(path)))
                return MusicFileException.ErrorType.DirectoryNotFound;

            if (!System.IO.File.Exists(path))
                return MusicFileException.ErrorType.FileNotFound;

            return MusicFileException.ErrorType.Other;
        }


        public ISongInfo getSongInfo()
        {
            if (!_isAvailable)
                throw new MusicFileException(_path, _error);

            // The order matters: setFileInfo must set FILE_SIZE and FILE_NAME first, because
            // setMetaInfo uses them for the bitrate and the title fallback. setFixInfo runs last
            // and overwrites its fields.
            return setFixInfo(setMetaInfo(setFileInfo(new SongInfo())));
        }


        private ISongInfo setFileInfo(ISongInfo song)
        {
            FileInfo fileInfo = new FileInfo(_path);

            song.FILE_DATE = fileInfo.LastWriteTime;

            // The dot is removed and the text lowercased, so ".FLAC" becomes "flac". A file with
            // no extension gives "".
            song.FILE_EXT = ("".CompareTo(fileInfo.Extension) == 0) ? "" : fileInfo.Extension.Replace(".", "").ToLower();

            song.ENC_TYPE = "flac";

            song.FILE_NAME = fileInfo.Name;

            song.FILE_SIZE = (int)fileInfo.Length;

            song.FILE_DIR = ManagedPathContext.Create().GetManagedPath(fileInfo.DirectoryName);

            // Adds attribute ID 1002, sub ID 0, holding the file's creation time in UTC, formatted
            // by StringFunctions.
            Types.SongAttribute att = new Zalnodor.Music.Types.SongAttribute();
            att.ATT_ID = 1002;
            att.ATT_SUB_ID = 0;
            att.STR_VALUE.Add(StringFunctions.FormatSOLBETORDateTime(fileInfo.CreationTimeUtc));
            song.SONGATT.Add(att);

            song.SONG_ID = ManagedPathContext.Create().GetManagedPath(_path).UniqueID;
            return song;
        }


        private ISongInfo setMetaInfo(ISongInfo song)
        {
            using (var iter = new NativeFlacMetaIterator(_chain.Chain, _path))
            {
                uint totalBlockSize = 0;

                bool[] gottons = new bool[META_TYPE_NUM];
                for (int i = 0; i < gottons.Length; i++)
                    gottons[i] = false;

                // do-while handles the current block before advancing, so the first block is
                // always read even if next() returns false at once.
                do
                {
                    LibFlacBridge.FLAC__StreamMetadata block = new LibFlacBridge.FLAC__StreamMetadata();
                    {
                        iter.getCurrentBody(ref block);

                        switch (iter.getCurrentType())
                        {
                            case LibFlacBridge.FLAC__MetadataType.FLAC__METADATA_TYPE_STREAMINFO:
                                getSongInfoFromStreamInfo(song, ref block, gottons);
                                break;
                            case LibFlacBridge.FLAC__MetadataType.FLAC__METADATA_TYPE_VORBIS_COMMENT:
                                getSongInfoFromVorbisComment(song, ref block, gottons);
                                break;
                            case LibFlacBridge.FLAC__MetadataType.FLAC__METADATA_TYPE_PICTURE:
                                getSongInfoFromPicture(song, ref block, gottons);
                                break;
                            case LibFlacBridge.FLAC__MetadataType.FLAC__METADATA_TYPE_CUESHEET:
                                break;
                        }
                        // Every block counts toward the total, including unhandled types, plus its
                        // 4-byte header. setBitrate subtracts the total from the file size.
                        totalBlockSize += block.length + FLAC_METADATA_BLOCK_HEADER_SIZE;
                    }
                } while (iter.next());

                // The picture flag is part of this check, so a file without artwork still reaches
                // completeMetaInfo. That method only fills fields that are still empty.
                if (!isAllInformationDone(gottons))
                    completeMetaInfo(song);

                setBitrate(song, totalBlockSize);
            }
            return song;
        }


        private void completeMetaInfo(ISongInfo song)
        {
            if (song.SONG_NAME.CompareTo("") == 0)
                song.SONG_NAME = Path.GetFileNameWithoutExtension(song.FILE_NAME);

            // The parent folder name becomes the album and the grandparent the artist. Names
            // containing '\\', '/' or ':', such as a drive root, are skipped.
            DirectoryInfo upper = System.IO.Directory.GetParent(_path);
            if ((song.ALBUM_NAME.CompareTo("") == 0) && (upper != null) && (upper.Name.IndexOfAny(new char[] { '\\', '/', ':' }) < 0))
                song.ALBUM_NAME = upper.Name;

            upper = upper.Parent;
            if ((song.ARTIST_NAME.CompareTo("") == 0) && (upper != null) && (upper.Name.IndexOfAny(new char[] { '\\', '/', ':' }) < 0))
                song.ARTIST_NAME = upper.Name;
        }


        private void getSongInfoFromStreamInfo(ISongInfo song, ref LibFlacBridge.FLAC__StreamMetadata data, bool[] gottons)
        {
            LibFlacBridge.FLAC__StreamMetadata_StreamInfo stream0 = data.body.stream_info;

            // The first STREAMINFO with a nonzero sample rate wins. A zero rate is skipped before
            // the division and leaves the flag false.
            if (gottons[META_TYPE_BASIC_INFO])
                return;

            if (stream0.sample_rate == 0)
                return;

            song.SAMPLE_RATE = (int)stream0.sample_rate;
            song.SAMPLE_BIT = (int)stream0.bits_per_sample;
            song.SAMPLE_CH = (int)stream0.channels;
            // DURATION truncates to whole seconds. For example, 10,600,000 samples at 44100 Hz
            // give DURATION 240, while _strictDuration is about 240.36.
            song.DURATION = (int)(stream0.total_samples / (UInt64)song.SAMPLE_RATE);
            _strictDuration = (double)stream0.total_samples / (double)song.SAMPLE_RATE;

            gottons[META_TYPE_BASIC_INFO] = true;
        }


        private void getSongInfoFromVorbisComment(ISongInfo song, ref LibFlacBridge.FLAC__StreamMetadata data, bool[] gottons)
        {
            // Returns at once when all eight text fields already came from an earlier comment
            // block.
            if (gottons[META_TYPE_SONG_NAME] && gottons[META_TYPE_ALBUM_TRACK] && gottons[META_TYPE_ALBUM_NAME] 
                && gottons[META_TYPE_ARTIST_NAME] && gottons[META_TYPE_GENRE_NAME] && gottons[META_TYPE_YEAR] 
                && gottons[META_TYPE_PUBLISHER] && gottons[META_TYPE_AUTHOR_NAME])
                 return;

            LibFlacBridge.FLAC__StreamMetadata_VorbisComment vorbis0 = data.body.vorbis_comment;
            LibFlacBridge.FLAC__StreamMetadata_VorbisComment_Entry entry0 = new LibFlacBridge.FLAC__StreamMetadata_VorbisComment_Entry();

            for (uint i = 0; i < vorbis0.num_comments; i++)
            {
                // Each entry struct is read at offset i times the marshalled entry size from the
                // native comments array.
                entry0 = Utility.CastUtility.Get<LibFlacBridge.FLAC__StreamMetadata_VorbisComment_Entry>(vorbis0.comments, (int)(Marshal.SizeOf(typeof(LibFlacBridge.FLAC__StreamMetadata_VorbisComment_Entry)) * i));

                using (Utility.M_UTF8 comm = new M_UTF8(entry0.entry, entry0.length))
                {
                    for (int j = 0; j < _commentSearchTable.Length; j++)
                    {
                        try
                        {
                            // The upper-case copy makes field names case-insensitive, and the name
                            // plus "=" must start at position 0. "Artist=Foo" matches ARTIST, and
                            // the Substring on the original text yields "Foo". A field whose flag
                            // is already set is skipped, so the first occurrence wins.
                            if ((gottons[j + 1])
                                || (comm.STR.ToUpper().IndexOf(_commentSearchTable[j] + "=") != 0))
                                continue;

                            string str = comm.STR.Substring((_commentSearchTable[j] + "=").Length);

                            // The switch runs on the flag index, not j. default catches j = 7
                            // (PERFORMER), which fills AUTHOR_NAME.
                            switch ((uint)(j + 1))
                            {
                                case META_TYPE_SONG_NAME:
                                    song.SONG_NAME = str;
                                    break;
                                case META_TYPE_ALBUM_TRACK:
                                    int val;
                                    // A non-numeric track such as "3/12" fails TryParse and leaves
                                    // ALBUM_TRACK unchanged. The TRACKNUMBER flag is still set
                                    // below.
                                    if (int.TryParse(str, out val))
                                        song.ALBUM_TRACK = val;
                                    break;
                                case META_TYPE_ALBUM_NAME:
                                    song.ALBUM_NAME = str;
                                    break;
                                case META_TYPE_ARTIST_NAME:
                                    song.ARTIST_NAME = str;
                                    break;
                                case META_TYPE_GENRE_NAME:
                                    song.GENRE_NAME = str;
                                    break;
                                case META_TYPE_YEAR:
                                    song.YEAR = str;
                                    break;
                                case META_TYPE_PUBLISHER:
                                    song.PUBLISHER = str;
                                    break;
                                default:
                                    song.AUTHOR_NAME = str;
                                    break;
                            }

                            gottons[j + 1] = true;
                            // Stops scanning the table once a match is found, so one comment entry
                            // fills at most one field.
                            break;
                        }
                        catch (OutOfMemoryException) { throw; }
                        catch (StackOverflowException) { throw; }
                        catch (ExecutionEngineException) { throw; }
                        catch (Exception ex)
                        {
                            ExceptionLog.Write(ex, "Flac:getSongInfoFromVorbisComment(_path={0}, j={1})", _path, j);
                            continue;
                        }
                    }
                }
            }

            return;
        }


        private void getSongInfoFromPicture(ISongInfo song, ref LibFlacBridge.FLAC__StreamMetadata data, bool[] gottons)
        {
            LibFlacBridge.FLAC__StreamMetadata_Picture pict0 = data.body.picture;

            // Only the first PICTURE block becomes PICT_ID.
            if (gottons[META_TYPE_PICT_ID])
                return;

            using (M_UTF8 mime = new M_UTF8(pict0.mime_type))
            {
                using (M_UTF8 desc = new M_UTF8(pict0.description))
                {
                    using (M_BYTES img = new M_BYTES(pict0.data, pict0.data_length))
                    {
                        // PictureContents receives the MIME type, image bytes, numeric picture
                        // type and description, each read from native memory through the wrappers.
                        song.PICT_ID = new PictureContents(mime.STR, img.BYTES, (int)pict0.type, desc.STR);
                        gottons[META_TYPE_PICT_ID] = true;
                    }
                }
            }
        }


        /// <summary>
        /// Serves both the ten-entry read flags and the two-entry write flags.
        /// </summary>
        private bool isAllInformationDone(bool[] dones)
        {
            for (int i = 0; i < dones.Length; i++)
                if (dones[i] == false)
                    return false;

            return true;
        }


        private ISongInfo setFixInfo(ISongInfo song)
        {
            // These values are set unconditionally, overwriting anything set earlier.
            song.IS_VBR = true;
            song.COMPOSER_NAME = "";
            song.CONDUCTOR_NAME = "";
            song.WRITER_NAME = "";
            song.IS_PROTECTED = false;
            song.USER_RATING = 0;
            song.DESCRIPTION = "";
            song.ALBUM_ARTIST_NAME = "";
            return song;
        }


        private void setBitrate(ISongInfo song, uint metaSize)
        {
            // Leaves BIT_RATE unchanged when the file is no larger than metadata plus marker, or
            // DURATION is 0, which also prevents dividing by zero.
            if ((song.FILE_SIZE < metaSize + FLAC_MARKER_SIZE) || (song.DURATION == 0))
                return;

            // Audio bytes times 8, divided by seconds. For example, a 30,000,000-byte file with
            // 8,196 metadata bytes and 240 s gives (30,000,000 - 8,200) * 8 / 240 = 999,726 bits
            // per second.
            song.BIT_RATE = (int)(((song.FILE_SIZE - (metaSize + FLAC_MARKER_SIZE)) * 8) / (uint)song.DURATION);
            return;
        }


        public void setSongInfo(ISongInfo song)
        {
            if (!_isAvailable)
                throw new MusicFileException(_path, _error);

            // writtens[0] marks the Vorbis comment and writtens[1] the picture. Nothing on this
            // path sets writtens[1], so the loop visits every block and flushResetSongInfo is
            // always reached.
            bool[] writtens = { false, false };

            using (var iter = new NativeFlacMetaIterator(_chain.Chain, _path))
            {
                // Built once with all eight fields, empty values included. ALBUM_TRACK is written
                // as text, so 0 becomes "0".
                KeyValuePair<string, string>[] comment = createKeyValuePairComment(song);

                do
                {
                    // Passes a pointer to the native block body, so replacements edit the chain in
                    // place before writeChainToFile.
                    IntPtr block = iter.getCurrentBodyPtr();
                    LibFlacBridge.FLAC__MetadataType type = iter.getCurrentType();

                    switch (type)
                    {
                        case LibFlacBridge.FLAC__MetadataType.FLAC__METADATA_TYPE_VORBIS_COMMENT:
                            replaceSongInfoToVorbisComment(iter, block, comment, writtens);
                            break;
                    }

                } while (iter.next() && !isAllInformationDone(writtens));

                if (!isAllInformationDone(writtens))
                    flushResetSongInfo(iter, song, writtens);

                // Changes reach the file only here, after replacement or append has edited the
                // chain.
                _chain.writeChainToFile();
            }

            return;
        }


        private KeyValuePair<string, string>[] createKeyValuePairComment(ISongInfo song)
        {
            string[] info = new string[] { song.SONG_NAME, song.ALBUM_TRACK.ToString(), song.ALBUM_NAME, song.ARTIST_NAME
                                    , song.GENRE_NAME, song.YEAR, song.PUBLISHER, song.AUTHOR_NAME };

            KeyValuePair<string, string>[] result = new KeyValuePair<string, string>[info.Length];

            for (int i = 0; i < result.Length; i++)
                result[i] = new KeyValuePair<string, string>(_commentSearchTable[i], info[i]);

            return result;
        }


        /// <summary>
        /// Unlike createKeyValuePairComment, this drops empty values. ALBUM_TRACK.ToString() is
        /// never empty, so TRACKNUMBER is always included.
        /// </summary>
        private KeyValuePair<string, string>[] createKeyValuePairCommentForAppend(ISongInfo song)
        {
            List<KeyValuePair<string, string>> kv = new List<KeyValuePair<string, string>>();

            string[] info = new string[] { song.SONG_NAME, song.ALBUM_TRACK.ToString(), song.ALBUM_NAME, song.ARTIST_NAME
                                    , song.GENRE_NAME, song.YEAR, song.PUBLISHER, song.AUTHOR_NAME };

            for (int i = 0; i < info.Length; i++)
            {
                if (info[i].CompareTo("") != 0)
                    kv.Add(new KeyValuePair<string, string>(_commentSearchTable[i], info[i]));
            }

            return kv.ToArray();
        }


        private void replaceSongInfoToVorbisComment(NativeFlacMetaIterator iterator, IntPtr block, KeyValuePair<string, string>[] comments, bool[] writtens)
        {
            // Only the first VORBIS_COMMENT block in the chain is rewritten.
            if (writtens[0])
                return;

            for (uint i = 0; i < comments.Length; i++)
            {
                iterator.replaceVorbisCommentField(block, comments[i].Key, comments[i].Value);
            }

            writtens[0] = true;
        }


        private void replaceSongInfoToPicture(NativeFlacMetaIterator iterator, ISongInfo song, bool[] writtens)
        {
            if (writtens[1])
                return;

            iterator.replacePicture(song.PICT_ID.ContentType, song.PICT_ID.Description, song.PICT_ID.Bytes);
            writtens[1] = true;
        }


        /// <summary>
        /// Appends a new comment block only when the block walk found no Vorbis comment.
        /// </summary>
        private void flushResetSongInfo(NativeFlacMetaIterator iterator, ISongInfo song, bool[] writtens)
        {
            if (!writtens[0])
            {
                KeyValuePair<string, string>[] comment = createKeyValuePairCommentForAppend(song);
                iterator.appendVorbisComment(comment);
                return;
            }
        }


        public double getStrictSongTime()
        {
            if (!_isAvailable)
                throw new MusicFileException(_path, _error);

            // Re-reads the whole song info to refresh _strictDuration. The value stays at the
            // constructor's 0.0 if no STREAMINFO had a nonzero sample rate.
            getSongInfo();
            return _strictDuration;
        }
    }

}
