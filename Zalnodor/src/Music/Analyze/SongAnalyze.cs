/*
 * Runs one song file through the SoundNavigator analyzer and returns a category and a position in
 * seconds. AnalyzeOnePath finds the file with SongFinder and picks a PCM reader that yields 44100
 * Hz, 16-bit, mono or stereo data. It then calls prepareAnalysis, feeds one-second chunks through
 * an unmanaged buffer with feedSoundData, and only after feeding calls finalizeAnalysis and the
 * result getters. A caller callback receives the progress and can cancel.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Zalnodor.Music.Types;
using Zalnodor.Utility;
using Zalnodor.Music.File;

namespace Zalnodor.Music.Analyze
{
	public class SongAnalyze 
	{
		#region PUBLIC delegate
		/// <summary>
		/// ZAP解析の進捗状況を通知する
		/// </summary>
		/// <param name="now">現在の進捗値</param>
		/// <param name="max">最大値</param>
		/// <returns>falseで中断</returns>
		public delegate bool ProgressNotifyEventHandler(int now, int max);
		#endregion

		#region PRIVATE フィールド
		private static ProgressNotifyEventHandler progressNotifyHandler;
		#endregion

		public enum MIRS_ID :uint
		{
			NONE = 0,
			/// <summary>FS_DIVIDER=44100/22050=2</summary>
			FS22K = 1,
			/// <summary>FS_DIVIDER=44100/32000=1.378125</summary>
			FS32K = 2,
			/// <summary>FS_DIVIDER=1</summary>
			FS44K = 3,
			/// <summary>FS_DIVIDER=44100/48000</summary>
			FS48K = 4
		}


		#region PRIVATE 解析機能
		private MIRS_ID GetSamplingFreqID(uint samplingFreq)
		{
			MIRS_ID mirs = MIRS_ID.NONE;

			if (samplingFreq.Equals(44100u)) {
				mirs = MIRS_ID.FS44K;
			} else if (samplingFreq.Equals(22050u)) {
				mirs = MIRS_ID.FS22K;
			} else if (samplingFreq.Equals(32000u)) {
				mirs = MIRS_ID.FS32K;
			} else if (samplingFreq.Equals(48000u)) {
				mirs = MIRS_ID.FS48K;
			}

			return mirs;
		}

		#endregion


		#region PUBLIC 解析情報

		/// <summary>
		/// 解析の処理結果を格納する構造体
		/// </summary>
		public struct AnalyzedData {
			/// <summary>
			/// 分類結果を取得する
			/// </summary>
			public int CategoryID;

			/// <summary>
			/// Zap位置を取得する
			/// </summary>
			public int ZapPos;
		}

		#endregion

		#region PUBLIC 解析処理
		#region AnalyzeOnePath メソッド

		/// <summary>
		/// 指定した楽曲ファイルに対して、ZAPを解析する
		/// </summary>
		/// <param name="backgroundAnalyze">バックグラウンド解析かどうか</param>
		/// <param name="filePath">楽曲ファイルのパス</param>
		/// <param name="fileSize">ファイルサイズ</param>
		/// <param name="duration">演奏時間（ミリ秒）</param>
		/// <param name="sampling">サンプリング周波数</param>
		/// <param name="channel">チャンネル数</param>
		/// <param name="genreName">ジャンル名</param>
		/// <param name="analyzedData">解析結果</param>
		/// <param name="callBackHandler">進捗通知</param>
		/// <returns>解析の成否</returns>
		public bool AnalyzeOnePath(bool backgroundAnalyze, string filePath, uint fileSize, uint duration, uint sampling, uint channel, string genreName, ref AnalyzedData analyzedData, ProgressNotifyEventHandler callBackHandler)
		{
			bool bResult = false;	// 解析の成否
			// These defaults, category 0 and position -1, are what the caller sees after any false
			// return, including cancellation.
			analyzedData.CategoryID = 0;
			analyzedData.ZapPos = -1;

			// Songs under 20 seconds (20000 ms) are refused before the file is searched; the
			// caller's duration is used only here, since it is replaced below.
			if ((duration < 20000) || !System.IO.File.Exists(filePath)) {
				return false;
			}

			//SongFileのlist取得
			IList<ISongFile> files = null;
			files = SongFinder.find(filePath);
			if (files.Count <= 0) {
				return false;
			}

			//SongInfo取得
			ISongInfo info = files[0].readSongInfo();
			if (info == null) {
				return false;
			}

			//解析用パラメータ設定
			FunctionDelegate<BinaryReader> factory = delegate() { return files[0].getPCMReader(); };

			bool bConvertForAnalyzer = false;	// 解析器用に変換フォーマットを指定するか

			{
				bConvertForAnalyzer = false;
				int sampleBit = info.SAMPLE_BIT;

				// Any other format is converted. For example, 48000 Hz, 24-bit, 6 channels becomes
				// 44100 Hz, 16-bit, 2 channels through getPCMReaderEx.
				if (sampling != 44100) {
					sampling = 44100;
					bConvertForAnalyzer = true;
				}

				if (channel != 1 && channel != 2) {
					channel = 2;
					bConvertForAnalyzer = true;
				}
				if (sampleBit != 16) {
					sampleBit = 16;
					bConvertForAnalyzer = true;
				}

				if (bConvertForAnalyzer) {
					factory = delegate() { return files[0].getPCMReaderEx((int)sampling, sampleBit, (int)channel); };
				}
			}

			// 事前に計算、取得しておくもの
			int nBytesPerSecForAnalyzer = 44100;

			// Uses the file's own length in milliseconds (183.456 s gives 183456); this drives the
			// loop and the progress percentage.
			duration = (uint)(files[0].getFineDuration() * 1000.0);		// ミリ秒に変更

			System.IO.BinaryReader pcmReader = null;	// 非圧縮データのreader
			IntPtr data = IntPtr.Zero;			// ネイティブ渡し用ポインタ
			byte[] streamData = null;			// 非圧縮ストリーム

			if (genreName == null) {
				genreName = "";
			}
			uint startParameter;
			bool bResultStart = SoundNavigator.prepareAnalysis((int)duration, (int)sampling, nBytesPerSecForAnalyzer, (short)channel, genreName, out startParameter);
			// Goes on only when preparation succeeds and startParameter is 0; this return comes
			// before anything is allocated.
			if(false == bResultStart || startParameter != 0){  return  false; }

			try {
				try {
					pcmReader = factory();	// wavもmp3もここでストリーム生成し取得できるはずだけど。。。
					if (pcmReader == null) {
						return false;
					}
				} catch (MusicFileException) {
					return false;
				}

				// Stereo gives 44100 * 2 * 2 = 176400 bytes and mono gives 88200; the managed
				// array and the unmanaged block have the same size.
				int bufferSize = (int)(nBytesPerSecForAnalyzer * channel * 2);

				data = System.Runtime.InteropServices.Marshal.AllocHGlobal(bufferSize);	// 1秒分
				streamData = new byte[bufferSize];

				if (callBackHandler == null) {
					callBackHandler = delegate(int now, int max) { return true; };	// ダミーでどんどん解析しちゃう
				}

				// uint.MaxValue marks that nothing has been fed yet; if it is still set after the
				// loop, finalization is skipped and the result is failure.
				uint callBackStatus = uint.MaxValue;

				bool feedComplete = true;

				// Each pass handles one second, so pos counts milliseconds.
				for (long pos = 0; pos < duration; pos += 1000) {
					int bytesRead = pcmReader.Read(streamData, 0, streamData.Length);
					// Keeps an even byte count so that no half 16-bit sample is fed; a single
					// leftover byte becomes 0 and is skipped.
					if(bytesRead%2 != 0)bytesRead--; //奇数バイトの場合末尾を１バイト削る
					if (bytesRead > 0) {
						if (feedComplete) {
							System.Runtime.InteropServices.Marshal.Copy(streamData, 0, data, bytesRead);
							SoundNavigator.feedSoundData(data, bytesRead, out callBackStatus);
							switch ((SoundNavigator.FeedStatus)callBackStatus) {
									// 以下は、まだ Result が出ていない時のフィード状況評価
									// コールバック値　と　メソッド返値　は別であることに注意する
								case SoundNavigator.FeedStatus.NoMoreData:
								case SoundNavigator.FeedStatus.Analyzed:
								case SoundNavigator.FeedStatus.Error:
									// After NoMoreData, Analyzed or Error, nothing more is fed,
									// and setting pos to duration makes this the last pass once
									// the progress call below has run.
									feedComplete = false;
									pos = duration;
									break;
							}
						}

						// Percent at the chunk's start, e.g. pos 30000 of 120000 gives 25, clamped
						// to 0..100.
						int p = (int)(pos * 100 / duration);
						p = Math.Max(0, Math.Min(p, 100));
						// A false reply cancels without finalizing; the finally block still
						// releases everything.
						if (!callBackHandler(p, 100)) {
							return false;
						}
					}
					if (bytesRead < streamData.Length) {
						break;
					}
				}

				// 最終パラメータ処理

				if (callBackStatus != uint.MaxValue) {
					// 終了フィード
					if (SoundNavigator.finalizeAnalysis()) {

						int category1 = SoundNavigator.getResult1();

						// Only a positive first result counts as success; the second result is
						// converted to seconds for ZapPos.
						if (category1 > 0) {	// 成功か

							analyzedData.CategoryID = SoundNavigator.getResult1();
							analyzedData.ZapPos = SoundNavigator.ToSeconds(SoundNavigator.getResult2());
							bResult = true;
						}
					}
				}
			} finally {
				// Runs on every exit from the try, including cancellation and exceptions, so the
				// reader is closed and the unmanaged block is freed.
				if (pcmReader != null) {
					pcmReader.Close();
				}

				streamData = null;
				if (data != IntPtr.Zero) {
					System.Runtime.InteropServices.Marshal.FreeHGlobal(data);
					data = IntPtr.Zero;
				}
			}

			return bResult;
		}

		#endregion
		#endregion


	}
}
