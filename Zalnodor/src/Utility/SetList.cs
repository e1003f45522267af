using System.Collections.ObjectModel;

namespace Zalnodor.Utility
{
	/// <summary>
	/// A list that holds each item once, in the order first added; adding an item already held
	/// changes nothing.
	/// </summary>
	public class SetList<T> : Collection<T>
	{
		protected override void InsertItem(int index, T item)
		{
			if (!Contains(item))
			{
				base.InsertItem(index, item);
			}
		}

		protected override void SetItem(int index, T item)
		{
			int found = IndexOf(item);
			if (found < 0 || found == index)
			{
				base.SetItem(index, item);
			}
		}
	}
}
