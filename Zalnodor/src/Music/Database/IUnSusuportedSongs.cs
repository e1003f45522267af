using System.Collections.Generic;

namespace Zalnodor.Music.Database
{
    /// <summary>
    /// Songs that could not be synchronized, keyed by song, with the reason.
    /// </summary>
    public interface IUnSusuportedSongs : IDictionary<string, UnsuportedReason>
    {
    }
}
