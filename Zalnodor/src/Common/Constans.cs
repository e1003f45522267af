namespace Zalnodor.Common
{
    /// <summary>
    /// Common constants named by the CommonConst alias in MainFrameForm.cs.
    /// </summary>
    public static class Constans
    {
    }
}
