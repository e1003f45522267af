using System.Runtime.InteropServices;

namespace Zalnodor.Utility.Com
{
	/// <summary>
	/// The base COM interface; every COM object casts to it, which is how ComDisposer recognises
	/// the objects it must release.
	/// </summary>
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("00000000-0000-0000-C000-000000000046")]
	public interface IUnknown
	{
	}
}
