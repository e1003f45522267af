namespace Zalnodor.Music.Types
{
    /// <summary>
    /// A target that is a folder to be written to CD-R.
    /// </summary>
    public interface ICDRDevice : ITargetDevice
    {
    }
}
