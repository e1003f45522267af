using AxQTOControlLib;

namespace Zalnodor.Music.File
{
	/// <summary>
	/// QuickTimeコントロールの、スレッドをまたいで使える窓口
	/// </summary>
	public interface IQTControlProxy
	{
		/// <summary>
		/// Handlers subscribe on the proxy instead of on the control itself, so the cross-thread
		/// window is kept.
		/// </summary>
		event _IQTControlEvents_QTEventEventHandler QTEvent;

		/// <summary>開いているムービー（なければnull）</summary>
		IQTMovieProxy Movie { get; }

		/// <summary>ムービーのURL（設定すると開く）</summary>
		string URL { get; set; }

		string Version { get; }

		int QuickTimeVersion { get; }
	}
}
