/*
 * Event data carrying a target ID and a playlist name that are fixed at construction, plus an
 * IsStaticPlaylist flag that handlers can set for the code that raised the event to read
 * afterwards.
 */
using System;

namespace Zalnodor
{
    public class StaticPlaylistTypeEventArgs : EventArgs
    {
        private UInt32 _targetId;
        /// <summary>
        /// Stays false unless a handler sets IsStaticPlaylist.
        /// </summary>
        private bool _isStaticPlaylist;
        private string _playlistName = string.Empty;

        /// <summary>
        /// The parameters share the fields' names, so "this." is required to assign to the fields.
        /// </summary>
        public StaticPlaylistTypeEventArgs(UInt32 _targetId, string _playlistName)
        {
            this._targetId = _targetId;
            this._playlistName = _playlistName;
        }

        public UInt32 TargetID
        {
            get { return _targetId; }
        }

        public string PlaylistName
        {
            get { return _playlistName; }
        }

        public bool IsStaticPlaylist
        {
            get { return _isStaticPlaylist; }
            set { _isStaticPlaylist = value; }
        }
    }
}
