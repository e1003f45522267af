using System;

namespace Zalnodor.DataManager
{
	/// <summary>
	/// Display setting of one file list column; sorting orders by position.
	/// </summary>
	public class DisplayItemInfo : IComparable<DisplayItemInfo>
	{
		public DisplayItemId	itemId;
		public string			columnName;
		public string			columnHeaderText;
		public bool				visible;
		public int				width;
		public int				position;

		public int CompareTo( DisplayItemInfo other )
		{
			return( ( other == null ) ? 1 : this.position.CompareTo( other.position ) );
		}
	}
}
