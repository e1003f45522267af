namespace Zalnodor.Music.Types
{
    /// <summary>
    /// A target that is a removable drive (USB player or card).
    /// </summary>
    public interface IUSBDevice : ITargetDevice
    {
    }
}
