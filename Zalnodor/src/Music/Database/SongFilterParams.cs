using System.Collections.Generic;

namespace Zalnodor.Music.Database
{
    public class SongFilterParams : ISongFilterParams
    {
        /// <summary>
        /// Both lists are readonly and handed out directly. Callers fill them in place, and Clear
        /// empties them without replacing them.
        /// </summary>
        private readonly List<string> _artistNames = new List<string>();
        private readonly List<string> _albumNames = new List<string>();

        public List<string> ArtistNames
        {
            get { return _artistNames; }
        }

        public List<string> AlbumNames
        {
            get { return _albumNames; }
        }

        public void Clear()
        {
            _artistNames.Clear();
            _albumNames.Clear();
        }
    }
}
