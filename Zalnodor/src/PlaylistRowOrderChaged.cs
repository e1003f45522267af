/*
 * Holds one playlist row's song id, list song id, selected flag and playback flag, and Clone
 * copies all four into a new instance.
 */
namespace Zalnodor
{
  internal class PlaylistRowOrderChaged
  {
    internal string SongId;
    internal int ListSongId;
    internal bool Selected;
    internal bool PlaybackSong;

    /// <summary>
    /// This overload sets PlaybackSong to false.
    /// </summary>
    internal PlaylistRowOrderChaged(string songId, int listSongId, bool selected) : this(songId, listSongId, selected, false)
    {
    }

    internal PlaylistRowOrderChaged(string songId, int listSongId, bool selected, bool playbackSong)
    {
      this.SongId = songId;
      this.ListSongId = listSongId;
      this.Selected = selected;
      this.PlaybackSong = playbackSong;
    }

    /// <summary>
    /// Copies the four fields into a new object, so changing the clone leaves this instance
    /// unchanged.
    /// </summary>
    internal PlaylistRowOrderChaged Clone()
    {
      PlaylistRowOrderChaged rowOrderChaged = new PlaylistRowOrderChaged(this.SongId, this.ListSongId, this.Selected, this.PlaybackSong);
      return rowOrderChaged;
    }
  }
}
