using System.Collections.Generic;

namespace Zalnodor.Utility.Win32
{
	public class LetterSerialMap : Dictionary<char, uint>, ILetterSerialMap
	{
	}
}
