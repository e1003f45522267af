// Stand-in for Yeti.WMFSdk.WM_Attr (one Windows Media Format SDK header attribute with its
// value converted to a .NET object).
namespace Yeti.WMFSdk
{
	public struct WM_Attr
	{
		public WM_Attr(string name, WMT_ATTR_DATATYPE type, object value)
		{
			Name = name;
			DataType = type;
			Value = value;
		}

		public string Name { get; private set; }

		public WMT_ATTR_DATATYPE DataType { get; private set; }

		/// <summary>uint for DWORD, bool for BOOL, ulong for QWORD, ushort for WORD, string, byte[] or Guid.</summary>
		public object Value { get; private set; }
	}
}
