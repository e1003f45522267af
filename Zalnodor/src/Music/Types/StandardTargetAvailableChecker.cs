/*
 * Checker that accepts any path as a song without inspecting it and rejects all movies.
 */
using System.Collections.Generic;

namespace Zalnodor.Music.Types
{
    internal class StandardTargetAvailableChecker : IAvailableChecker
    {
        public bool AvailableMovie
        {
            get { return false; }
        }

        public bool CheckMovie(string fromFilePath)
        {
            return false;
        }

        public bool CheckSong(string fromFilePath)
        {
            return true;
        }

        public IList<string> GetAvailableMovieExtensions()
        {
            // A fixed-size array, so Add on the returned IList throws NotSupportedException.
            return new string[0];
        }
    }
}
