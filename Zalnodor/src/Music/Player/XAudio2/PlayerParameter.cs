namespace Zalnodor.Music.Player.XAudio2
{
	/// <summary>
	/// デコード単位の大きさ。
	/// The decoder hands PCM to the player one block at a time and the player keeps up to six
	/// blocks in the voice, so one block is one second of sound: long enough that the decoder,
	/// which decodes one block per 125 ms wait, stays ahead of playback.
	/// </summary>
	internal static class PlayerParameter
	{
		/// <summary>
		/// 1回のデコードのサンプル数（1秒分）
		/// </summary>
		/// <param name="samplingRate">サンプリングレート</param>
		public static uint GetSampleForOneDecode(uint samplingRate)
		{
			return samplingRate;
		}

		/// <summary>
		/// 1回のデコードのバイト数。例: 44100 Hz, 16 bit, 2 ch で 176400
		/// </summary>
		public static uint GetSizeForOneDecode(uint channel, uint bitsPerSample, uint samplingRate)
		{
			return GetSampleForOneDecode(samplingRate) * (bitsPerSample / 8) * channel;
		}
	}
}
