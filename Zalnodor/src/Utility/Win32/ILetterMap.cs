using System.Collections.Generic;

namespace Zalnodor.Utility.Win32
{
	/// <summary>
	/// Volume serial to drive letter.
	/// </summary>
	public interface ILetterMap : IDictionary<uint, char>
	{
	}
}
