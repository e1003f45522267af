using System.Collections.Generic;

namespace Zalnodor.Utility
{
	public static class LinqExtensions
	{
		/// <summary>
		/// iter.Counter() is LoopContext.Counter(iter): LoopContext.Count is the index of the current
		/// item inside the loop.
		/// </summary>
		public static IEnumerable<T> Counter<T>(this IEnumerable<T> iter)
		{
			return LoopContext.Counter<T>(iter);
		}
	}
}
