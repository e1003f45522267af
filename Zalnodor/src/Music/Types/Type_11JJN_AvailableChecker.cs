/*
 * Checker that accepts songs and movies by file extension alone, matching a path's extension
 * against two fixed sets and exposing the movie set as a new list.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Zalnodor.Music.Types
{
    internal class Type_11JJN_AvailableChecker : IAvailableChecker
    {
        #region IAvailableChecker メンバ

        /// <summary>
        /// Used as sets: every value is null, and the comparer makes lookups case-insensitive.
        /// </summary>
        private Dictionary<String, Object> mapSong = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            {".mp3", null},
            {".wma", null},
            {".m4a", null},
            {".fla", null},
            {".flac", null},
            {".wav", null},
        };
        private Dictionary<String, Object> mapMovie = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            {".mp4", null},
            {".avi", null},
            {".wmv", null},
        };

        public bool AvailableMovie
        {
            get { return true; }
        }

        public bool CheckMovie(string fromFilePath)
        {
            // GetExtension keeps the leading dot, so "clip.MP4" yields ".mp4" and matches; a path
            // with no extension yields an empty string and is rejected.
            string ext = Path.GetExtension(fromFilePath).ToLower();

            return mapMovie.ContainsKey(ext);
        }

        public bool CheckSong(string fromFilePath)
        {
            string ext = Path.GetExtension(fromFilePath).ToLower();

            return mapSong.ContainsKey(ext);
        }

        public IList<string> GetAvailableMovieExtensions()
        {
            // Copies the keys, so callers may change the list without affecting mapMovie.
            return new List<string>(mapMovie.Keys);
        }

        #endregion
    }
}
