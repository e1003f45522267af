namespace Zalnodor.Music.File
{
	/// <summary>
	/// MP4 ボックスの位置と大きさ
	/// </summary>
	internal class BoxPosition
	{
		/// <summary>Offset of the box header from the start of the file.</summary>
		public ulong box_position;
		/// <summary>Whole box size, header included.</summary>
		public ulong box_size;
		/// <summary>True when the size is held in the 64-bit field after the type.</summary>
		public bool bExtraSize;
		public string box_type;
		/// <summary>Types from the root, e.g. "/moov/udta/meta".</summary>
		public string box_path;
	}
}
