namespace Zalnodor.Music.File
{
	/// <summary>
	/// QuickTimeムービーの窓口。時間は TimeScale 単位
	/// </summary>
	public interface IQTMovieProxy
	{
		/// <summary>
		/// Time and Duration are in TimeScale units, e.g. a Duration of 1200 with a TimeScale of
		/// 600 is 2 seconds.
		/// </summary>
		int Time { get; set; }

		int Duration { get; }

		int TimeScale { get; }

		/// <summary>音量（0.0～1.0）</summary>
		float AudioVolume { get; set; }

		bool AudioMute { get; set; }

		IQTEventListenersProxy EventListeners { get; }

		void Play(object movieRate);

		void Stop();

		void Pause();
	}
}
