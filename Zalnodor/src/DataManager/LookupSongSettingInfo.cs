namespace Zalnodor.DataManager
{
	/// <summary>
	/// Song lookup setting: which fields a lookup may replace (AmgReplaceDataFlags bits) and the
	/// lookup language, such as "en".
	/// </summary>
	public class LookupSongSettingInfo
	{
		public LookupSongSettingInfo( uint maskFlag, string language )
		{
			this.MaskFlag = maskFlag;
			this.Language = language;
		}
		public uint		MaskFlag { get; private set; }
		public string	Language { get; private set; }
	}
}
