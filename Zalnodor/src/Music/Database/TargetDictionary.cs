using System.Collections.Generic;
using Zalnodor.Music.Types;

namespace Zalnodor.Music.Database
{
    /// <summary>
    /// Target devices of the library keyed by TargetID.
    /// </summary>
    public class TargetDictionary : Dictionary<uint, ITargetDevice>, ITargetDictionary
    {
    }
}
