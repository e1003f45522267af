using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Zalnodor.Music.Analyze;
using WORD = Zalnodor.Utility.WinDef.WORD;

namespace Zalnodor.Music.Database.DAP.DapBuilder
{
    /// <summary>
    /// The mood (Sound Navigator) playlists of a DAP. DALVITRO13 has one playlist for each 13-class
    /// value a track's ImpressX can hold (0 to 15), DALVITRO4 one for each 4-class ImpressY (0 to 5);
    /// their records are the tracks' indices in the DAP. DALVITRO4To13 has one playlist for each
    /// 4-class value, whose records are the 13-class values in it. A playlist's position is its value,
    /// so empty playlists are kept.
    /// </summary>
    public static class DapDalvitroPlaylists
    {
        private const int C_MAX_CLASS13 = (int)SoundNavigator.CategoryID.dapAnalysisError;
        private const int C_MAX_CLASS4 = (int)SoundNavigator.CategoryID4.dapUnclassifiable;

        public static void Listup(IList<DapExtensiblePlaylist> exPlaylists, IEnumerable<IDapTrack> tracks)
        {
            List<IDapExtensiblePlaylistTrack>[] class13 = newLists(C_MAX_CLASS13);
            List<IDapExtensiblePlaylistTrack>[] class4 = newLists(C_MAX_CLASS4);
            List<IDapExtensiblePlaylistTrack>[] class4To13 = newLists(C_MAX_CLASS4);

            foreach (IDapTrack track in tracks)
            {
                IDapImpressInfo impress = track as IDapImpressInfo;
                if (impress == null)
                    continue;
                if (impress.ImpressX <= C_MAX_CLASS13)
                    class13[impress.ImpressX].Add(new DapExtensibleTrackIndex(track.TrackID));
                if (impress.ImpressY <= C_MAX_CLASS4)
                    class4[impress.ImpressY].Add(new DapExtensibleTrackIndex(track.TrackID));
            }
            for (int i = 0; i <= C_MAX_CLASS13; i++)
            {
                int i4 = (int)SoundNavigator.Conv13To4((SoundNavigator.CategoryID)i);
                if (0 <= i4 && i4 <= C_MAX_CLASS4)
                    class4To13[i4].Add(new DapExtensibleWordTrack((WORD)(ushort)i));
            }

            exPlaylists.Add(create(new DapExtensiblePlaylist_DALVITRO13(), class13));
            exPlaylists.Add(create(new DapExtensiblePlaylist_DALVITRO4(), class4));
            exPlaylists.Add(create(new DapExtensiblePlaylist_DALVITRO4To13(), class4To13));
        }

        private static List<IDapExtensiblePlaylistTrack>[] newLists(int max)
        {
            List<IDapExtensiblePlaylistTrack>[] ret = new List<IDapExtensiblePlaylistTrack>[max + 1];
            for (int i = 0; i <= max; i++)
                ret[i] = new List<IDapExtensiblePlaylistTrack>();
            return ret;
        }

        private static DapExtensiblePlaylist create(DapExtensiblePlaylist exPlaylist, List<IDapExtensiblePlaylistTrack>[] lists)
        {
            foreach (List<IDapExtensiblePlaylistTrack> list in lists)
                exPlaylist.AddPlaylist(string.Empty, list);
            return exPlaylist;
        }
    }

    public class DapExtensiblePlaylist_DALVITRO13 : DapExtensiblePlaylist
    {
        public DapExtensiblePlaylist_DALVITRO13() : base(DapExtensiblePlaylistType.DALVITRO13) { }
    }

    public class DapExtensiblePlaylist_DALVITRO4 : DapExtensiblePlaylist
    {
        public DapExtensiblePlaylist_DALVITRO4() : base(DapExtensiblePlaylistType.DALVITRO4) { }
    }

    public class DapExtensiblePlaylist_DALVITRO4To13 : DapExtensiblePlaylist
    {
        public DapExtensiblePlaylist_DALVITRO4To13() : base(DapExtensiblePlaylistType.DALVITRO4To13) { }
    }

    /// <summary>
    /// A track record that is one WORD: the track's index in the DAP.
    /// </summary>
    public class DapExtensibleTrackIndex : IDapExtensiblePlaylistTrack
    {
        private readonly ITrackID _trackID;

        public DapExtensibleTrackIndex(ITrackID trackID)
        {
            _trackID = trackID;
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
            DapWriter.WriteStruct(outputStream, (WORD)dictTrack[_trackID]);
            return RecordSize;
        }
    }
}
