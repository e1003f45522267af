using System;

namespace Zalnodor.Music.Types
{
    /// <summary>
    /// A player or card on a removable drive. config.settings names this class (ConfigSettingsFormatter).
    /// </summary>
    [Serializable]
    public class StandardUSBDevice : StandardTargetDevice, IUSBDevice
    {
    }
}
