using System;

namespace Zalnodor.Utility.WinDef
{
	/// <summary>
	/// A typed wrapper of an unmanaged address.
	/// </summary>
	public interface IPointer
	{
		IntPtr Pointer { get; }
	}
}
