// Stand-in for Yeti.WMFSdk.WMHeaderInfo (helper over the SDK IWMHeaderInfo of an open
// editor): looks attributes up by name in the TagLibMetadataEditor behind it.
namespace Yeti.WMFSdk
{
	public class WMHeaderInfo
	{
		private readonly IWMHeaderInfo m_HeaderInfo;

		public WMHeaderInfo(IWMHeaderInfo headinfo)
		{
			m_HeaderInfo = headinfo;
		}

		public IWMHeaderInfo HeaderInfo
		{
			get { return m_HeaderInfo; }
		}

		/// <summary>The first attribute of that name; DataType NotFound when there is none.</summary>
		public WM_Attr GetAttribute(string name)
		{
			TagLibMetadataEditor editor = m_HeaderInfo as TagLibMetadataEditor;
			return editor == null ? new WM_Attr(name, WMT_ATTR_DATATYPE.NotFound, null) : editor.GetAttribute(name);
		}
	}
}
