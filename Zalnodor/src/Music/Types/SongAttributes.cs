/*
 * Holds a song's attributes as a plain serializable list of ISongAttribute.
 */
using System;
using System.Collections.Generic;

namespace Zalnodor.Music.Types
{
    [Serializable]
    public class SongAttributes : List<ISongAttribute>, ISongAttributes
    {
    }
}
