using System.Collections.Generic;
using Zalnodor.Music.Types;

namespace Zalnodor
{
    /// <summary>
    /// A target with its playlists, as listed when targets are taken out of the library.
    /// </summary>
    public class TargetModel
    {
        public uint ID { get; set; }
        public string Name { get; set; }
        public IPictureContents Icon { get; set; }
        public IList<PlaylistModel> Playlists { get; private set; }

        public TargetModel()
        {
            Playlists = new List<PlaylistModel>();
        }
    }
}
