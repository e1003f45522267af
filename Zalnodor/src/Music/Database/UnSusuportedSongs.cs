/*
 * A dictionary from string keys to UnsuportedReason values; the second constructor copies every
 * entry of another instance.
 */
using System.Collections.Generic;

namespace Zalnodor.Music.Database
{
    public class UnSusuportedSongs 
        : Dictionary<string, UnsuportedReason>
        , IUnSusuportedSongs
    {
        public UnSusuportedSongs()
            : base() { }

        public UnSusuportedSongs(IUnSusuportedSongs org)
            : base(org) { }
    }
}
