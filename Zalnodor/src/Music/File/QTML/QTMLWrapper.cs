using System;
using System.Collections.Generic;
using QuickTimeMediaLayer;

namespace Zalnodor.Music.File.QTML
{
	/// <summary>
	/// QuickTime Media Layer によるデコード。
	/// Initializes QTML for the process and extracts a movie's sound as interleaved signed integer
	/// PCM through the Movie Toolbox's audio extraction, half a second per block.
	/// </summary>
	public class QTMLWrapper
	{
		/// <summary>QTMLの操作に失敗した</summary>
		public class QTMLException : ApplicationException
		{
			public QTMLException(string function, int err)
				: base(string.Format("{0} failed ({1})", function, err))
			{
			}
		}

		private const uint kAudioFormatLinearPCM = 0x6c70636d; // 'lpcm'
		private const uint kAudioFormatFlagIsSignedInteger = 1 << 2;
		private const uint kAudioFormatFlagIsPacked = 1 << 3;

		/// <summary>QTMLが初期化済みならtrue</summary>
		public static bool Initialized { get; private set; }

		/// <summary>取り出したPCMの形式（最初のブロックを返した後に有効）</summary>
		public AudioStreamBasicDescription Asbd { get; private set; }

		/// <summary>QTMLとMovie Toolboxを初期化する</summary>
		public static void InitializeQuickTime()
		{
			check("InitializeQTML", QTMLClient.InitializeQTML(0));
			short err = QTMLClient.EnterMovies();
			if (err != 0)
			{
				QTMLClient.TerminateQTML();
				check("EnterMovies", err);
			}
			Initialized = true;
		}

		/// <summary>QTMLを終了する</summary>
		public static void TerminateQuickTime()
		{
			if (!Initialized)
			{
				return;
			}
			QTMLClient.ExitMovies();
			QTMLClient.TerminateQTML();
			Initialized = false;
		}

		/// <summary>
		/// QuickTimeで開けて音声トラックを持つファイルならtrue
		/// </summary>
		public static bool CheckPath(string path)
		{
			if (!Initialized)
			{
				return false;
			}
			IntPtr movie;
			if (QTMLClient.OpenMovie(path, out movie) != 0)
			{
				return false;
			}
			try
			{
				return QTMLClient.GetMovieIndTrackType(movie, 1, QTMLClient.SoundMediaType, QTMLClient.movieTrackMediaType) != IntPtr.Zero;
			}
			finally
			{
				QTMLClient.DisposeMovie(movie);
			}
		}

		/// <summary>
		/// 音声をPCMで取り出す（ブロックは列挙に合わせて順にデコードされる）
		/// </summary>
		/// <param name="url">ファイルパス</param>
		/// <param name="fs">サンプリングレート</param>
		/// <param name="bits">ビット数</param>
		/// <param name="ch">チャンネル数</param>
		public IEnumerable<byte[]> Extract(string url, int fs, int bits, int ch)
		{
			if (!Initialized)
			{
				throw new QTMLException("QTMLWrapper.Extract", QTMLClient.qtmlDllLoadErr);
			}
			IntPtr movie;
			check("OpenMovie", QTMLClient.OpenMovie(url, out movie));
			try
			{
				IntPtr session;
				check("MovieAudioExtractionBegin", QTMLClient.MovieAudioExtractionBegin(movie, 0, out session));
				try
				{
					AudioStreamBasicDescription asbd = new AudioStreamBasicDescription();
					asbd.mSampleRate = fs;
					asbd.mFormatID = kAudioFormatLinearPCM;
					asbd.mFormatFlags = kAudioFormatFlagIsSignedInteger | kAudioFormatFlagIsPacked;
					asbd.mChannelsPerFrame = (uint)ch;
					asbd.mBitsPerChannel = (uint)bits;
					asbd.mBytesPerFrame = (uint)(ch * bits / 8);
					asbd.mFramesPerPacket = 1;
					asbd.mBytesPerPacket = asbd.mBytesPerFrame;
					check("MovieAudioExtractionSetProperty", QTMLClient.MovieAudioExtractionSetProperty(session,
						QTMLClient.kQTPropertyClass_MovieAudioExtraction_Audio,
						QTMLClient.kQTMovieAudioExtractionAudioPropertyID_AudioStreamBasicDescription, ref asbd));
					Asbd = asbd;

					uint flags = 0;
					while ((flags & QTMLClient.kQTMovieAudioExtractionComplete) == 0)
					{
						uint frames = (uint)fs / 2;
						byte[] buffer = new byte[frames * asbd.mBytesPerFrame];
						check("MovieAudioExtractionFillBuffer", QTMLClient.MovieAudioExtractionFillBuffer(session, ref frames, buffer, out flags));
						if (frames * asbd.mBytesPerFrame < buffer.Length)
						{
							Array.Resize(ref buffer, (int)(frames * asbd.mBytesPerFrame));
						}
						yield return buffer;
					}
				}
				finally
				{
					QTMLClient.MovieAudioExtractionEnd(session);
				}
			}
			finally
			{
				QTMLClient.DisposeMovie(movie);
			}
		}

		private static void check(string function, short err)
		{
			if (err != 0)
			{
				throw new QTMLException(function, err);
			}
		}
	}
}
