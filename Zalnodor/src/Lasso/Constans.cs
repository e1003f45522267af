namespace Zalnodor.Lasso
{
    /// <summary>
    /// LASSO constants named by the LassoConst alias in MainFrameForm.cs; the values in use live in
    /// MainFrameForm.LassoConst.
    /// </summary>
    public static class Constans
    {
    }
}
