namespace Zalnodor.Win32
{
	/// <summary>
	/// Window message numbers.
	/// </summary>
	public static class Win32Defines
	{
		public const int WM_PAINT = 0x000F;
		public const int WM_TIMER = 0x0113;
	}
}
