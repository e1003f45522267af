/*
 * Event data for deletions: one class carries a target ID with the song, artist, album and genre
 * names involved, the other a target ID with a playlist name.
 */
using System;
using System.Collections.Generic;

namespace Zalnodor.Music.Database
{
    public class DeleteSongInfoEventArgs : EventArgs
    {
        public readonly UInt32 TargetId;
        public readonly IList<string> SongNameList;
        public readonly IList<string> ArtistNameList;
        public readonly IList<string> AlbumNameList;
        public readonly IList<string> GenreNameList;
        /// <summary>
        /// Keeps the list references it is given, so later changes the caller makes to those lists
        /// show through these fields.
        /// </summary>
        public DeleteSongInfoEventArgs(UInt32 targetId, IList<string> songNames, IList<string> artistNames,
            IList<string> albumNames, IList<string> genreNames)
        {
            this.TargetId = targetId;
            this.SongNameList = songNames;
            this.ArtistNameList = artistNames;
            this.AlbumNameList = albumNames;
            this.GenreNameList = genreNames;
        }
    }

    public class DeletePlaylistInfoEventArgs : EventArgs
    {
        public readonly UInt32 TargetId;
        public readonly string PlaylistName;
        public DeletePlaylistInfoEventArgs(UInt32 targetId, string playlistName)
        {
            this.TargetId = targetId;
            this.PlaylistName = playlistName;
        }
    }

}
