using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Zalnodor.Utility
{
	public static class CastUtility
	{
		/// <summary>
		/// Each item of items cast to T, lazily; an item of another type throws InvalidCastException.
		/// </summary>
		public static IEnumerable<T> Cast<T>(IEnumerable items)
		{
			foreach (object o in items)
			{
				yield return (T)o;
			}
		}

		/// <summary>
		/// Copies the native structure at ptr into a T.
		/// </summary>
		public static T Get<T>(IntPtr ptr)
		{
			return (T)Marshal.PtrToStructure(ptr, typeof(T));
		}

		/// <summary>
		/// Copies the native structure offset bytes after ptr into a T.
		/// </summary>
		public static T Get<T>(IntPtr ptr, int offset)
		{
			return Get<T>(new IntPtr(ptr.ToInt64() + offset));
		}
	}
}
