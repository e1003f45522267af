// Stands in for the QuickTime Media Layer (QTMLClient.dll and the Movie Toolbox calls of QuickTime.qts) that the
// project's QTMLWrapper uses to decode a movie's sound. QuickTime is not installed here, so every call fails with
// the QTML load error, as the real library's loader does on a machine without QuickTime.
using System;

namespace QuickTimeMediaLayer
{
	/// <summary>Format of extracted audio (CoreAudio AudioStreamBasicDescription).</summary>
	public struct AudioStreamBasicDescription
	{
		public double mSampleRate;
		public uint mFormatID;
		public uint mFormatFlags;
		public uint mBytesPerPacket;
		public uint mFramesPerPacket;
		public uint mBytesPerFrame;
		public uint mChannelsPerFrame;
		public uint mBitsPerChannel;
		public uint mReserved;
	}

	public static class QTMLClient
	{
		/// <summary>QTML could not be loaded (QuickTime is not installed).</summary>
		public const short qtmlDllLoadErr = -2092;
		public const uint SoundMediaType = 0x736f756e; // 'soun'
		public const uint movieTrackMediaType = 1 << 0;
		public const uint kQTPropertyClass_MovieAudioExtraction_Audio = 0x78616175; // 'xaau'
		public const uint kQTMovieAudioExtractionAudioPropertyID_AudioStreamBasicDescription = 0x61736264; // 'asbd'
		public const uint kQTMovieAudioExtractionComplete = 1 << 0;

		public static short InitializeQTML(int flags) { return qtmlDllLoadErr; }
		public static void TerminateQTML() { }
		public static short EnterMovies() { return qtmlDllLoadErr; }
		public static void ExitMovies() { }

		/// <summary>Opens the movie file at a native path (NativePathNameToFSSpec, OpenMovieFile, NewMovieFromFile).</summary>
		public static short OpenMovie(string path, out IntPtr movie)
		{
			movie = IntPtr.Zero;
			return qtmlDllLoadErr;
		}

		public static void DisposeMovie(IntPtr movie) { }

		public static IntPtr GetMovieIndTrackType(IntPtr movie, int index, uint trackType, uint flags) { return IntPtr.Zero; }

		public static short MovieAudioExtractionBegin(IntPtr movie, uint flags, out IntPtr session)
		{
			session = IntPtr.Zero;
			return qtmlDllLoadErr;
		}

		public static short MovieAudioExtractionSetProperty(IntPtr session, uint propClass, uint propID, ref AudioStreamBasicDescription value)
		{
			return qtmlDllLoadErr;
		}

		/// <summary>Fills buffer with up to ioNumFrames frames; sets ioNumFrames to the frames filled.</summary>
		public static short MovieAudioExtractionFillBuffer(IntPtr session, ref uint ioNumFrames, byte[] buffer, out uint outFlags)
		{
			ioNumFrames = 0;
			outFlags = kQTMovieAudioExtractionComplete;
			return qtmlDllLoadErr;
		}

		public static short MovieAudioExtractionEnd(IntPtr session) { return 0; }
	}
}
