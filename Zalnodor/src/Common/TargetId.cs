/*
 * Keeps two selected target IDs in static fields behind plain get/set properties, so every caller
 * in the process reads and replaces the same single value of each.
 */
using System.Windows.Forms;
using Microsoft.Win32;

namespace Zalnodor.Common
{
	public class TargetId
	{
		public const uint Library = 0;

		private static uint _selecetedFileListViewTargetId;
		public static uint SelectedFileListTargetID
		{
			get
			{
				return _selecetedFileListViewTargetId;
			}
			set
			{
				_selecetedFileListViewTargetId = value;
			}
		}
 
		private static uint _selectedTargetId;
		public static uint SelectedTargetID
		{
			get
			{
				return (_selectedTargetId);
			}
			set
			{
				_selectedTargetId = value;
			}
		} // End SelectedTargetID

	} // End class TargetId
}
