namespace Zalnodor.Common
{
	/// <summary>
	/// How a sync treats the next file that already exists on the target.
	/// </summary>
	public enum ConfirmOverwriteState
	{
		StopAndDialog,
		AlwaysOverwrite,
		LatestOverwrite,
		AlwaysSkip,
		Cancel,
	}
}
