namespace Zalnodor
{
	/// <summary>
	/// Values of the BackAnalysisSetting user setting: 0 keeps background analysis suspended, any
	/// other value lets it run (the default is 2).
	/// </summary>
	public static class BACKGROUNDANALYSIS_SETTING
	{
		public const int SUSPEND = 0;
		public const int RESUME = 2;
	}
}
