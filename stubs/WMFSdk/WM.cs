// Stand-in for Yeti.WMFSdk.WM (P/Invoke of WMCreateEditor and WMCreateProfileManager in
// wmvcore.dll): the editor reads and writes tags through TagLib#; the profile manager only
// keeps profile data as given.
namespace Yeti.WMFSdk
{
	public static class WM
	{
		public static IWMMetadataEditor CreateEditor()
		{
			return new TagLibMetadataEditor();
		}

		public static IWMProfileManager ProfileManager
		{
			get { return new DataProfileManager(); }
		}

		private class DataProfileManager : IWMProfileManager
		{
			public void LoadProfileByData(string pwszProfile, out IWMProfile ppProfile)
			{
				ppProfile = new WMProfile.DataProfile(pwszProfile);
			}
		}
	}
}
