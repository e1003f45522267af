namespace Zalnodor.DataManager
{
	/// <summary>
	/// What a sync does with a file of the same name on the target; stored as its number
	/// (setting Trans_SameName, default 1).
	/// </summary>
	public enum TrnasSettingSameName
	{
		AlwaysOverwrite = 0,
		LatestOverwrite = 1,
		NotOverwrite = 2,
		StopAndDialog = 3,
	}
}
