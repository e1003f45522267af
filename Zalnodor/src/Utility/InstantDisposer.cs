/*
 * Runs the stored delegate on each Dispose call, letting a using block end with any chosen action.
 */
using System;
namespace Zalnodor.Utility
{
	/// <summary>
	/// 指定されたメソッドに Dispose する処理を法代し即座に実行させるクラス
	/// </summary>
	public class InstantDisposer : IDisposable
	{
		private readonly SubDelegate dispose;

		public InstantDisposer(SubDelegate dispose)
		{
			this.dispose = dispose;
		}

		public void Dispose()
		{
			dispose();
		}
	}
}
