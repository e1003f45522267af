namespace Zalnodor.Utility
{
	/// <summary>
	/// Unit names for sampling rate and bit rate, set once from the resources.
	/// </summary>
	public static class MusicFileInfoUtility
	{
		private static string _unitKHz = "kHz";
		private static string _unitKbps = "kbps";

		public static void Initialize(string unitKHz, string unitKbps)
		{
			_unitKHz = unitKHz;
			_unitKbps = unitKbps;
		}
	}
}
