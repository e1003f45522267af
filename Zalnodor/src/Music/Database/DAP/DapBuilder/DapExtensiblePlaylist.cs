using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DWORD = Zalnodor.Utility.WinDef.DWORD;

namespace Zalnodor.Music.Database.DAP.DapBuilder
{
    /// <summary>
    /// One category of extensible playlists (slideshows, videos, MusicLink reverse indices...).
    ///
    /// Directory entry, 32 bytes: WORD type, WORD playlist count, DWORD data pointer (file offset),
    /// DWORD data size, WORD entry size (16), WORD 0, then the offsets from the data pointer of the
    /// entries, the track records and the string table, and DWORD string table size.
    ///
    /// Data: one 16-byte entry per playlist (DAPSTR name, WORD track count, WORD track record size,
    /// DWORD offset of its first track record from the data pointer), the track records of all
    /// playlists in order, the string table.
    /// </summary>
    public abstract class DapExtensiblePlaylist
    {
        private const uint C_HEADER_SIZE = 32;
        private const uint C_ENTRY_SIZE = 16;

        private readonly DapExtensiblePlaylistType _type;
        private readonly List<DapExtensiblePlaylistEntry> _playlists = new List<DapExtensiblePlaylistEntry>();
        private DapExtensiblePlaylistStringTable _strings = new DapExtensiblePlaylistStringTable();

        protected DapExtensiblePlaylist(DapExtensiblePlaylistType type)
        {
            _type = type;
        }

        public DapExtensiblePlaylistType PlaylistType
        {
            get { return _type; }
        }

        public IList<DapExtensiblePlaylistEntry> Playlists
        {
            get { return _playlists; }
        }

        public void AddPlaylist(string name, IEnumerable<IDapExtensiblePlaylistTrack> tracks)
        {
            _playlists.Add(new DapExtensiblePlaylistEntry(name, tracks));
        }

        /// <summary>
        /// Fixes the string table; must run before the sizes are taken and the data is written.
        /// </summary>
        public void Build()
        {
            _strings = new DapExtensiblePlaylistStringTable();
            foreach (DapExtensiblePlaylistEntry playlist in _playlists)
            {
                _strings.Add(playlist.Name);
                foreach (IDapExtensiblePlaylistTrack track in playlist.Tracks)
                {
                    track.FixStringIndex(_strings);
                }
            }
        }

        public uint GetHeaderSize()
        {
            return C_HEADER_SIZE;
        }

        public uint GetDataSize()
        {
            return EntriesSize + TracksSize + _strings.Size;
        }

        private uint EntriesSize
        {
            get { return C_ENTRY_SIZE * (uint)_playlists.Count; }
        }

        private uint TracksSize
        {
            get
            {
                uint size = 0;
                foreach (DapExtensiblePlaylistEntry playlist in _playlists)
                {
                    size += playlist.TracksSize;
                }
                return size;
            }
        }

        public void WriteHeaderToStream(Stream outputStream, DWORD dataOffset)
        {
            using (BinaryWriter writer = new BinaryWriter(outputStream, Encoding.Unicode, true))
            {
                writer.Write((ushort)_type);
                writer.Write((ushort)_playlists.Count);
                writer.Write((uint)dataOffset);
                writer.Write(GetDataSize());
                writer.Write((ushort)C_ENTRY_SIZE);
                writer.Write((ushort)0);
                writer.Write((uint)0);
                writer.Write(EntriesSize);
                writer.Write(EntriesSize + TracksSize);
                writer.Write(_strings.Size);
            }
        }

        public void WriteDataToStream(Stream outputStream, IDictionary<ITrackID, ushort> dictTrack)
        {
            using (BinaryWriter writer = new BinaryWriter(outputStream, Encoding.Unicode, true))
            {
                uint trackOffset = EntriesSize;
                foreach (DapExtensiblePlaylistEntry playlist in _playlists)
                {
                    writer.Flush();
                    DapWriter.WriteStruct(outputStream, _strings[playlist.Name]);
                    writer.Write((ushort)playlist.Tracks.Count);
                    writer.Write((ushort)(0 < playlist.Tracks.Count ? playlist.Tracks[0].RecordSize : 0));
                    writer.Write(trackOffset);
                    trackOffset += playlist.TracksSize;
                }
                writer.Flush();
            }
            foreach (DapExtensiblePlaylistEntry playlist in _playlists)
            {
                foreach (IDapExtensiblePlaylistTrack track in playlist.Tracks)
                {
                    track.WriteToStream(outputStream, dictTrack, _strings);
                }
            }
            byte[] strings = _strings.GetBytes();
            outputStream.Write(strings, 0, strings.Length);
        }
    }

    /// <summary>
    /// One named playlist of an extensible playlist category.
    /// </summary>
    public class DapExtensiblePlaylistEntry
    {
        public readonly string Name;
        public readonly IList<IDapExtensiblePlaylistTrack> Tracks;

        internal DapExtensiblePlaylistEntry(string name, IEnumerable<IDapExtensiblePlaylistTrack> tracks)
        {
            Name = name;
            Tracks = new List<IDapExtensiblePlaylistTrack>(tracks);
        }

        internal uint TracksSize
        {
            get
            {
                uint size = 0;
                foreach (IDapExtensiblePlaylistTrack track in Tracks)
                {
                    size += track.RecordSize;
                }
                return size;
            }
        }
    }

    public class DapExtensiblePlaylist_SlideShow : DapExtensiblePlaylist
    {
        public DapExtensiblePlaylist_SlideShow() : base(DapExtensiblePlaylistType.SlideShow) { }
    }

    public class DapExtensiblePlaylist_Video : DapExtensiblePlaylist
    {
        public DapExtensiblePlaylist_Video() : base(DapExtensiblePlaylistType.Video) { }
    }

    public class DapExtensiblePlaylist_MLReverseIndices : DapExtensiblePlaylist
    {
        public DapExtensiblePlaylist_MLReverseIndices() : base(DapExtensiblePlaylistType.MLReverseIndex) { }
    }
}
