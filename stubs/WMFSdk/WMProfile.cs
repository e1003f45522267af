// Stand-in for Yeti.WMFSdk.WMProfile (wrapper of an SDK IWMProfile whose ProfileData is the
// profile saved as XML by IWMProfileManager): here a profile is only its data string.
namespace Yeti.WMFSdk
{
	public class WMProfile
	{
		private readonly IWMProfile m_Profile;

		public WMProfile(IWMProfile profile)
		{
			m_Profile = profile;
		}

		public string ProfileData
		{
			get
			{
				DataProfile data = m_Profile as DataProfile;
				return data == null ? string.Empty : data.Data;
			}
		}

		internal class DataProfile : IWMProfile
		{
			public readonly string Data;

			public DataProfile(string data)
			{
				Data = data;
			}
		}
	}
}
