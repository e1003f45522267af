using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using WORD = Zalnodor.Utility.WinDef.WORD;

namespace Zalnodor.Music.Database.DAP.DapBuilder
{
    /// <summary>
    /// A track record that is one WORD (a slideshow entry: index of the picture in the album art
    /// table).
    /// </summary>
    public class DapExtensibleWordTrack : IDapExtensiblePlaylistTrack
    {
        private readonly WORD _value;

        public DapExtensibleWordTrack(WORD value)
        {
            _value = value;
        }

        public uint RecordSize
        {
            get { return (uint)Marshal.SizeOf(typeof(WORD)); }
        }

        public void FixStringIndex(DapExtensiblePlaylistStringTable dict)
        {
        }

        public uint WriteToStream(Stream outputStream, IDictionary<ITrackID, ushort> dictTrack, DapExtensiblePlaylistStringTable dict)
        {
            DapWriter.WriteStruct(outputStream, _value);
            return RecordSize;
        }
    }

    /// <summary>
    /// A track record that is one fixed-layout structure, written as it is marshaled.
    /// </summary>
    public class DapExtensibleStructTrack<T> : IDapExtensiblePlaylistTrack where T : struct
    {
        private readonly T _value;

        public DapExtensibleStructTrack(T value)
        {
            _value = value;
        }

        public uint RecordSize
        {
            get { return (uint)Marshal.SizeOf(typeof(T)); }
        }

        public void FixStringIndex(DapExtensiblePlaylistStringTable dict)
        {
        }

        public uint WriteToStream(Stream outputStream, IDictionary<ITrackID, ushort> dictTrack, DapExtensiblePlaylistStringTable dict)
        {
            DapWriter.WriteStruct(outputStream, _value);
            return RecordSize;
        }
    }

    /// <summary>
    /// A video entry: the file path on the device and the title, both as strings of the category's
    /// string table.
    /// </summary>
    public class DapExtensibleVideoTrack : IDapExtensiblePlaylistTrack
    {
        private readonly string _path;
        private readonly string _title;

        public DapExtensibleVideoTrack(string path, string title)
        {
            _path = path;
            _title = title;
        }

        public uint RecordSize
        {
            get { return (uint)(2 * Marshal.SizeOf(typeof(DAPSTR))); }
        }

        public void FixStringIndex(DapExtensiblePlaylistStringTable dict)
        {
            dict.Add(_path);
            dict.Add(_title);
        }

        public uint WriteToStream(Stream outputStream, IDictionary<ITrackID, ushort> dictTrack, DapExtensiblePlaylistStringTable dict)
        {
            DapWriter.WriteStruct(outputStream, dict[_path]);
            DapWriter.WriteStruct(outputStream, dict[_title]);
            return RecordSize;
        }
    }
}
