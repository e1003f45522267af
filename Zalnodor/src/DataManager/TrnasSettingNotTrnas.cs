namespace Zalnodor.DataManager
{
	/// <summary>
	/// What a sync does when a file cannot be transferred; stored as its number (setting
	/// Trans_NotTrans, default 0).
	/// </summary>
	public enum TrnasSettingNotTrnas
	{
		StopAndDialog = 0,
		Continue = 1,
	}
}
