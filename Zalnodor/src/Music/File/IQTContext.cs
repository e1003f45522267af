namespace Zalnodor.Music.File
{
	/// <summary>
	/// QuickTimeを扱う実行コンテキスト（QTThread と QTContext）
	/// </summary>
	public interface IQTContext
	{
		/// <summary>処理中ならtrue</summary>
		bool IsBusy { get; }

		/// <summary>ムービーのURL</summary>
		string URL { get; set; }
	}
}
