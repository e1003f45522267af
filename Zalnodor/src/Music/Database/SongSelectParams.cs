namespace Zalnodor.Music.Database
{
    /// <summary>
    /// Starts with all songs of the library.
    /// </summary>
    public class SongSelectParams : ISongSelectParams
    {
        /// <summary>
        /// A new instance starts with device zero and an empty playlist name.
        /// </summary>
        private uint _targetDevice = 0;
        private string _playlistName = string.Empty;

        public uint TargetDevice
        {
            get { return _targetDevice; }
            set { _targetDevice = value; }
        }

        public string PlaylistName
        {
            get { return _playlistName; }
            set { _playlistName = value; }
        }
    }
}
