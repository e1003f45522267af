using System.Collections.Generic;
using Zalnodor.Music.Types;

namespace Zalnodor.Music.Database
{
    /// <summary>
    /// Target devices of the library keyed by TargetID.
    /// </summary>
    public interface ITargetDictionary : IDictionary<uint, ITargetDevice>
    {
    }
}
