using System.Collections.Generic;

namespace Zalnodor.Utility.Win32
{
	/// <summary>
	/// Drive letter to volume serial.
	/// </summary>
	public interface ILetterSerialMap : IDictionary<char, uint>
	{
	}
}
