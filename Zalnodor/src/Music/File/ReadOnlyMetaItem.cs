namespace Zalnodor.Music.File
{
	/// <summary>
	/// 解釈しない ilst 項目 ("----") をそのまま保持する
	/// </summary>
	public class ReadOnlyMetaItem : IMetaItem
	{
		private readonly byte[] item;

		public ReadOnlyMetaItem(byte[] item)
		{
			this.item = item;
		}

		public byte[] GetILstItem()
		{
			return this.item;
		}
	}
}
