using System.Collections.Generic;

namespace Zalnodor.Music.Types
{
    /// <summary>
    /// The attributes of one song.
    /// </summary>
    public interface ISongAttributes : ICollection<ISongAttribute>
    {
    }
}
