using System.Collections.Generic;

namespace Zalnodor.Utility.Win32
{
	public class LetterMap : Dictionary<uint, char>, ILetterMap
	{
	}
}
