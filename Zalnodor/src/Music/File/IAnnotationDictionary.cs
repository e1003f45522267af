using System.Collections.Generic;

namespace Zalnodor.Music.File
{
	/// <summary>
	/// ムービーのアノテーション（名前と値）
	/// </summary>
	public interface IAnnotationDictionary : IDictionary<string, string>
	{
	}
}
