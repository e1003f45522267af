namespace Zalnodor.Win32
{
	/// <summary>
	/// ShowWindow commands.
	/// </summary>
	public enum WindowsStyles
	{
		SW_RESTORE = 9,
	}
}
