namespace Zalnodor.Common
{
	/// <summary>
	/// Folder and file names on a target device, relative to its root.
	/// </summary>
	public static class TargetDeviceSettingDefines
	{
		/// <summary>The management folder; its config.settings identifies the device.</summary>
		public const string ManagementFolderName = "zalnodor.dap";
		public const string ConfigSettingFileName = "config.settings";
		/// <summary>The device icon, saved as PNG.</summary>
		public const string IconFileName = "icon.png";
		/// <summary>The folder songs are copied to.</summary>
		public const string MusicFolderName = "MyMusic";
		public const string DAPDataBaseFileName = "music.dap";
		public const string MusicLibDataBaseFileName = "musiclib.db";
		public const string SQLiteDataBaseFileName = "zalnodor.db";
		public const string KadFileExtension = ".KAD";
	}
}
