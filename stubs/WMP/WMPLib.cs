// Stands in for the Windows Media Player type library (Interop.WMPLib.dll from wmp.dll): the enums and the media
// object the project names. Values are those of the real library.
namespace WMPLib
{
	public enum WMPPlayState
	{
		wmppsUndefined = 0,
		wmppsStopped = 1,
		wmppsPaused = 2,
		wmppsPlaying = 3,
		wmppsScanForward = 4,
		wmppsScanReverse = 5,
		wmppsBuffering = 6,
		wmppsWaiting = 7,
		wmppsMediaEnded = 8,
		wmppsTransitioning = 9,
		wmppsReady = 10,
		wmppsReconnecting = 11,
	}

	public enum WMPOpenState
	{
		wmposUndefined = 0,
		wmposMediaChanging = 8,
		wmposMediaOpening = 12,
		wmposMediaOpen = 13,
	}

	/// <summary>A media item; duration in seconds (0 when the file can't be read).</summary>
	public interface IWMPMedia
	{
		double duration { get; }
		string sourceURL { get; }
	}
}
