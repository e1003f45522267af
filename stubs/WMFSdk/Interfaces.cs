// Stand-in for the Windows Media Format SDK COM interfaces of the Yeti.WMFSdk sources
// (wmvcore.dll: IWMMetadataEditor, IWMHeaderInfo, IWMHeaderInfo3, IWMProfile,
// IWMProfileManager). Only the members the program calls; WM.CreateEditor hands out
// TagLibMetadataEditor, which implements them over TagLib#.
using System;
using System.Text;

namespace Yeti.WMFSdk
{
	public enum WMT_ATTR_DATATYPE
	{
		/// <summary>Not an SDK value: what WMHeaderInfo.GetAttribute reports for a missing name.</summary>
		NotFound = -1,
		WMT_TYPE_DWORD = 0,
		WMT_TYPE_STRING = 1,
		WMT_TYPE_BINARY = 2,
		WMT_TYPE_BOOL = 3,
		WMT_TYPE_QWORD = 4,
		WMT_TYPE_WORD = 5,
		WMT_TYPE_GUID = 6,
	}

	public interface IWMMetadataEditor
	{
		void Open(string pwszFilename);
		void Close();
		void Flush();
	}

	public interface IWMHeaderInfo
	{
		/// <summary>Adds or replaces the attribute; pValue points at cbLength bytes of the value.</summary>
		void SetAttribute(ushort wStreamNum, string pszName, WMT_ATTR_DATATYPE Type, IntPtr pValue, ushort cbLength);
	}

	public interface IWMHeaderInfo3 : IWMHeaderInfo
	{
		void GetAttributeCountEx(ushort wStreamNum, out ushort pcAttributes);
		void GetAttributeIndices(ushort wStreamNum, string pwszName, IntPtr pwLangIndex, ushort[] pwIndices, ref ushort pwCount);
		/// <summary>With pValue zero only the lengths and type are returned.</summary>
		void GetAttributeByIndexEx(ushort wStreamNum, ushort wIndex, StringBuilder pwszName, ref ushort pwNameLen, out WMT_ATTR_DATATYPE pType, out ushort pwLangIndex, IntPtr pValue, ref uint pdwDataLength);
		void DeleteAttribute(ushort wStreamNum, ushort wIndex);
	}

	public interface IWMProfile
	{
	}

	public interface IWMProfileManager
	{
		void LoadProfileByData(string pwszProfile, out IWMProfile ppProfile);
	}
}
