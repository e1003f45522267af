using System.Collections.Generic;
using System.Drawing;

namespace Zalnodor
{
	/// <summary>
	/// Pairs a playlist name with an icon enum value; both are set once in the constructor and have
	/// only getters.
	/// </summary>
	public class DeletePlaylisItem
	{
		private string _name;
		private Zalnodor.Controls.IxdavoLibraryTargetTreeViewNodeIconIndex _index;

		public DeletePlaylisItem(string playlistName, Zalnodor.Controls.IxdavoLibraryTargetTreeViewNodeIconIndex iconIndex)
		{
			_name = playlistName;
			_index = iconIndex;
		}

		public string PlaylistName
		{
			get { return _name; }
		}

		public int IconIndex
		{
			// Casts the enum to its underlying integer for callers that need a plain numeric
			// index.
			get { return (int)_index; }
		}
	}


	/// <summary>
	/// Groups one target's name and icon with the playlist entries that belong to it.
	/// </summary>
	public class DeleteTargetPlaylistItem
	{
		private string _targetName;
		private IList<DeletePlaylisItem> _list;
		private Image _targetIcon;

		public DeleteTargetPlaylistItem(string targetName, Image icon, IList<DeletePlaylisItem> playlistInfos)
		{
			_targetName = targetName;
			_targetIcon = icon;
			// Keeps the caller's list reference, so later changes to that list show through
			// PlaylistInfos.
			_list = playlistInfos;
		}

		public string TargetName
		{
			get { return _targetName; }
		}

		public Image TargetIcon
		{
			get { return _targetIcon; }
		}

		public IList<DeletePlaylisItem> PlaylistInfos
		{
			get { return _list; }
		}
	}
}
