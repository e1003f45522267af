using System;

namespace Zalnodor.Music.Database
{
    /// <summary>
    /// What a playlist holds; All matches both kinds.
    /// </summary>
    [Flags]
    public enum PlaylistContentsKind
    {
        Song = 0x1,
        Video = 0x2,
        All = Song | Video,
    }
}
