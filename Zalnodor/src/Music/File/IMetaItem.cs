namespace Zalnodor.Music.File
{
	/// <summary>
	/// ilst の一項目
	/// </summary>
	public interface IMetaItem
	{
		/// <summary>The whole ilst child box, header included, as written back to the file.</summary>
		byte[] GetILstItem();
	}
}
