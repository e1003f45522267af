using System;
using System.Runtime.InteropServices;

using Zalnodor.Utility.Com;
using Zalnodor.Music.Player.XAudio2;

namespace Zalnodor.Utility.MediaFoundation
{
	public static class MF
	{
		public const uint STARTUP_FULL = 0;
		public const uint SDK_VERSION = 2;
		public const uint API_VERSION = 112;
		/// <summary>
		/// Packs the SDK version into the high 16 bits and the API version into the low 16. With
		/// the values here, (2 &lt;&lt; 16) | 112 = 0x00020070, which is passed to MFStartup.
		/// </summary>
		public const uint VERSION = (SDK_VERSION << 16 | API_VERSION );

		public const uint RESOLUTION_MEDIASOURCE = 0x00000001;

		private static class Dll
		{
			public const string mfdl = "mf.dll";
			public const string mfplat = "mfplat.dll";
		}
		/// <summary>
		/// Every import uses PreserveSig = false. A failed HRESULT becomes an exception, and the
		/// final out parameter becomes the return value.
		/// </summary>
		[DllImport(Dll.mfplat, EntryPoint = "MFStartup", CharSet = CharSet.Unicode, PreserveSig = false)]
		public static extern void Startup(uint Version, uint dwFlags);

		[DllImport(Dll.mfplat, EntryPoint = "MFShutdown", CharSet = CharSet.Unicode, PreserveSig = false)]
		public static extern void Shutdown();

		[DllImport(Dll.mfdl, EntryPoint = "MFCreateTopology", CharSet = CharSet.Unicode, PreserveSig = false)]
		public static extern IMFTopology CreateTopology();

		[DllImport(Dll.mfdl, EntryPoint = "MFCreateTopologyNode", CharSet = CharSet.Unicode, PreserveSig = false)]
		public static extern IMFTopologyNode CreateTopologyNode( TOPOLOGY_TYPE nodeType );

		[DllImport(Dll.mfdl, EntryPoint = "MFCreateMediaSession", CharSet = CharSet.Unicode, PreserveSig = false)]
		public static extern IMFMediaSession CreateMediaSession( IMFAttributes pConfiguration );

		[DllImport(Dll.mfdl, EntryPoint = "MFCreateSourceResolver", CharSet = CharSet.Unicode, PreserveSig = false)]
		public static extern IMFSourceResolver CreateSourceResolver();

		[DllImport(Dll.mfplat, EntryPoint = "MFCreateEventQueue", CharSet = CharSet.Unicode, PreserveSig = false)]
		public static extern IMFMediaEventQueue CreateEventQueue();

		/// <summary>
		/// Each queue allocated here should be released with UnlockWorkQueue once its work items
		/// are done.
		/// </summary>
		[DllImport(Dll.mfplat, EntryPoint = "MFAllocateWorkQueue", CharSet = CharSet.Unicode, PreserveSig = false)]
		public static extern uint AllocateWorkQueue();

		[DllImport(Dll.mfplat, EntryPoint = "MFUnlockWorkQueue", CharSet = CharSet.Unicode, PreserveSig = false)]
		public static extern void UnlockWorkQueue( uint dwWorkQueue );

		[DllImport(Dll.mfplat, EntryPoint = "MFPutWorkItem", CharSet = CharSet.Unicode, PreserveSig = false)]
		public static extern void PutWorkItem( [In] uint dwWorkQueue, [In] IMFAsyncCallback pCallback, [In] [MarshalAs( UnmanagedType.Interface )] object pState );

		[DllImport(Dll.mfplat, EntryPoint = "MFCreateWaveFormatExFromMFMediaType", CharSet = CharSet.Unicode, PreserveSig = false)]
		public static extern void CreateWaveFormatExFromMFMediaType( [In] IMFMediaType pMFType,
		[Out] out IntPtr ppWF, out uint pcbSize, WaveFormatExConvertFlags flags); // Flags:  0 => normal,, MFWaveFormatExConvertFlag_ForceExtensible => extensible

		[DllImport(Dll.mfplat, EntryPoint = "MFCreateMediaType", CharSet = CharSet.Unicode, PreserveSig = false)]
		public static extern IMFMediaType CreateMediaType();

		[DllImport(Dll.mfplat, EntryPoint = "MFCreateFile", CharSet = CharSet.Unicode, PreserveSig = false)]
		public static extern IMFByteStream CreateFile( [In] int accessMode, [In] int openMode, [In] int flags, [In] [MarshalAs( UnmanagedType.LPWStr )] string fileUrl );

		/// <summary>
		/// This is a native library outside the platform, exported with the cdecl convention. The
		/// name carries no extension, so the loader adds .dll and searches the usual paths.
		/// </summary>
		[DllImport( "MFWavSink", EntryPoint = "CreateWavSink", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, PreserveSig = false )]
		public static extern IMFMediaSink CreateWavSink( [In] IMFByteStream stream );


		/// <summary>
		/// Starts the platform with the version compiled in here and a full startup. Because
		/// PreserveSig is false, a failing HRESULT surfaces as an exception.
		/// </summary>
		public static void Startup()
		{
			Startup( VERSION );
		}

		public static void Startup( uint version )
		{
			Startup( version, STARTUP_FULL );
		}

		/// <summary>
		/// Convenience overload that always asks for the normal, non-extensible wave format.
		/// </summary>
		public static void CreateWaveFormatExFromMFMediaType( [In] IMFMediaType pMFType,
					[Out] out IntPtr ppWF, out uint pcbSize )
		{
			CreateWaveFormatExFromMFMediaType( pMFType, out ppWF, out pcbSize, WaveFormatExConvertFlags.Normal );
		}

		/// <summary>
		/// Converts a media type to a WAVEFORMATEX through the platform. Returns false, with a
		/// default-initialised struct, when the block it returns is smaller than WAVEFORMATEX. On
		/// that path nothing is read from the native block. Any extra bytes past WAVEFORMATEX, such
		/// as an extensible tail, are dropped.
		/// </summary>
		internal static bool MediaTypeToWaveFormat( IMFMediaType pMFType, out WAVEFORMATEX wf )
		{
			IntPtr ppWF = IntPtr.Zero;
			try
			{
				uint size;
				CreateWaveFormatExFromMFMediaType( pMFType, out ppWF, out size, WaveFormatExConvertFlags.Normal );

				int sz = Marshal.SizeOf( typeof( WAVEFORMATEX ) );

				// pcbSize counts the bytes the platform filled. Reading a full WAVEFORMATEX from a
				// smaller block would run past its end.
				if( sz <= size )
				{
					// The struct is copied out of native memory, so the copy stays valid after the
					// free in the finally block.
					wf = (WAVEFORMATEX)Marshal.PtrToStructure( ppWF, typeof( WAVEFORMATEX ) );
					return true;
				}
				else
				{
					wf = new WAVEFORMATEX();
					return false;
				}
			}
			finally
			{
				// The native block is task-memory allocated, so it is freed here even when the
				// conversion call throws or the size check fails. The zero check covers a throw
				// before ppWF was ever set.
				if( ppWF != IntPtr.Zero )
				{
					Marshal.FreeCoTaskMem( ppWF );
					ppWF = IntPtr.Zero;
				}
			}
		}

		/// <summary>
		/// This is a 64-bit time value. Pack = 0 leaves the platform's default packing in place.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 0)]
		public struct TIME
		{
			public Int64 value;
		}

		/// <summary>
		/// Keeps only the low 32 bits of a hex literal that does not fit in Int32. The unchecked
		/// cast then reinterprets them as a negative HRESULT. Example: 0xC00D36B6 becomes
		/// -1072875850, which can be compared with COMException.HResult.
		/// </summary>
		private static int _HRESULT_TYPEDEF_( Int64 value )
		{
			return (Int32)( value & 0x00000000ffffffff );
		}

		/// <summary>
		/// Error codes the platform returns, stored as signed Int32 so they compare directly with
		/// exception HResult values.
		/// </summary>
		public static class E
		{
			public static readonly Int32 STREAMSINKS_FIXED = _HRESULT_TYPEDEF_( 0xC00D4A3B );
			public static readonly Int32 INVALIDINDEX = _HRESULT_TYPEDEF_( 0xC00D36BF );
			public static readonly Int32 SHUTDOWN = _HRESULT_TYPEDEF_( 0xC00D3E85 );
			public static readonly Int32 INVALIDSTREAMNUMBER = _HRESULT_TYPEDEF_( 0xC00D36B3 );
			public static readonly Int32 INVALIDTYPE = _HRESULT_TYPEDEF_( 0xC00D36BD );
			public static readonly Int32 NO_CLOCK = _HRESULT_TYPEDEF_( 0xC00D36D7 );
			public static readonly Int32 NO_MORE_TYPES = _HRESULT_TYPEDEF_( 0xC00D36B9 );
			public static readonly Int32 NOT_INITIALIZED = _HRESULT_TYPEDEF_( 0xC00D36B6 );
			public static readonly Int32 NO_EVENTS_AVAILABLE = _HRESULT_TYPEDEF_( 0xC00D3E80 );
		}

		/// <summary>
		/// Creates a session with no configuration attributes, which leaves the platform defaults
		/// in place.
		/// </summary>
		public static IMFMediaSession CreateMediaSession()
		{
			return MF.CreateMediaSession( null );
		}

		public enum OBJECT_TYPE
		{
			MEDIASOURCE,
			BYTESTREAM,
			INVALID,
		}

		/// <summary>
		/// The handler is released when the using block ends. The major type GUID is returned by
		/// value, so it stays valid after the release.
		/// </summary>
		public static Guid GetStreamMajorType( IMFStreamDescriptor pSD )
		{
			using( var rc = new ComDisposer() )
			{
				IMFMediaTypeHandler pHandler = rc.Add( pSD.GetMediaTypeHandler() );
				return pHandler.GetMajorType();
			}
		}


		// Specifies how to match the attributes in GetAllItemsThatMatch
		public enum ATTRIBUTES_MATCH_TYPE : uint
		{
			OUR_ITEMS,          // Return true if this object has all attributes of our object and the values match
			THEIR_ITEMS,        // Return true if the other object has all attributes of our object and the values match
			ALL_ITEMS,          // Return true if all attributes and attribute values are the same
			INTERSECTION,       // Return true if the two objects have majority the same attributes
			SMALLER             // Return true if the smaller object is contained in the larger
		}

		// Data types for attribute values
		public enum ATTRIBUTE_TYPE : uint
		{
			UINT32 = 0x13,
			UINT64 = 0x15,
			DOUBLE = 0x05,
			GUID = 0x48,
			STRING = 0x1f,
			BLOB = 0x1011,
			IUNKNOWN = 0x0d,
		}

		public enum BYTESTREAM_SEEK_ORIGIN
		{
			msoBegin,
			msoCurrent,
		}


		/// <summary>
		/// Resolves a URL or path into a media source. The resolver is released on exit, while the
		/// returned source belongs to the caller. The cast throws InvalidCastException if the
		/// resolved object is not a media source. objectType is ignored.
		/// </summary>
		public static IMFMediaSource CreateMediaSource( string sUrl )
		{
			using( var rc = new ComDisposer() )
			{
				MF.OBJECT_TYPE objectType;

				IMFSourceResolver pSourceResolver = rc.Add( MF.CreateSourceResolver() );

				// RESOLUTION_MEDIASOURCE asks the resolver for a media source rather than a byte
				// stream. No property store is passed.
				var pSource = (IMFMediaSource)pSourceResolver.CreateObjectFromURL( sUrl, MF.RESOLUTION_MEDIASOURCE, null, out objectType );

				return pSource;
			}
		}

		/// <summary>
		/// Attribute keys set on topology nodes. The GUIDs must match the platform exactly, or
		/// attribute lookups will miss.
		/// </summary>
		public static class TOPONODE
		{
			public static readonly Guid DRAIN = new Guid( 0x494bbce9U, 0xb031, 0x4e38, 0x97, 0xc4, 0xd5, 0x42, 0x2d, 0xd6, 0x18, 0xdc );
			public static readonly Guid D3DAWARE = new Guid( 0x494bbcedU, 0xb031, 0x4e38, 0x97, 0xc4, 0xd5, 0x42, 0x2d, 0xd6, 0x18, 0xdc );
			public static readonly Guid RESOLUTION_STATUS = new Guid( 0x494bbcdeU, 0xb031, 0x4e38, 0x97, 0xc4, 0xd5, 0x42, 0x2d, 0xd6, 0x18, 0xdc );
			public static readonly Guid ERRORCODE = new Guid( 0x494bbceeU, 0xb031, 0x4e38, 0x97, 0xc4, 0xd5, 0x42, 0x2d, 0xd6, 0x18, 0xdc );
			public static readonly Guid CONNECT_METHOD = new Guid( 0x494bbcf1U, 0xb031, 0x4e38, 0x97, 0xc4, 0xd5, 0x42, 0x2d, 0xd6, 0x18, 0xdc );
			public static readonly Guid LOCKED = new Guid( 0x494bbcf7U, 0xb031, 0x4e38, 0x97, 0xc4, 0xd5, 0x42, 0x2d, 0xd6, 0x18, 0xdc );
			public static readonly Guid WORKQUEUE_ID = new Guid( 0x494bbcf8U, 0xb031, 0x4e38, 0x97, 0xc4, 0xd5, 0x42, 0x2d, 0xd6, 0x18, 0xdc );
			public static readonly Guid WORKQUEUE_MMCSS_CLASS = new Guid( 0x494bbcf9U, 0xb031, 0x4e38, 0x97, 0xc4, 0xd5, 0x42, 0x2d, 0xd6, 0x18, 0xdc );
			public static readonly Guid DECRYPTOR = new Guid( 0x494bbcfaU, 0xb031, 0x4e38, 0x97, 0xc4, 0xd5, 0x42, 0x2d, 0xd6, 0x18, 0xdc );
			public static readonly Guid DISCARDABLE = new Guid( 0x494bbcfbU, 0xb031, 0x4e38, 0x97, 0xc4, 0xd5, 0x42, 0x2d, 0xd6, 0x18, 0xdc );
			public static readonly Guid ERROR_MAJORTYPE = new Guid( 0x494bbcfdU, 0xb031, 0x4e38, 0x97, 0xc4, 0xd5, 0x42, 0x2d, 0xd6, 0x18, 0xdc );
			public static readonly Guid ERROR_SUBTYPE = new Guid( 0x494bbcfeU, 0xb031, 0x4e38, 0x97, 0xc4, 0xd5, 0x42, 0x2d, 0xd6, 0x18, 0xdc );
			public static readonly Guid WORKQUEUE_MMCSS_TASKID = new Guid( 0x494bbcffU, 0xb031, 0x4e38, 0x97, 0xc4, 0xd5, 0x42, 0x2d, 0xd6, 0x18, 0xdc );
			public static readonly Guid MARKIN_HERE = new Guid( 0x494bbd00U, 0xb031, 0x4e38, 0x97, 0xc4, 0xd5, 0x42, 0x2d, 0xd6, 0x18, 0xdc );
			public static readonly Guid MARKOUT_HERE = new Guid( 0x494bbd01U, 0xb031, 0x4e38, 0x97, 0xc4, 0xd5, 0x42, 0x2d, 0xd6, 0x18, 0xdc );
			public static readonly Guid DECODER = new Guid( 0x494bbd02U, 0xb031, 0x4e38, 0x97, 0xc4, 0xd5, 0x42, 0x2d, 0xd6, 0x18, 0xdc );
			public static readonly Guid MEDIASTART = new Guid( 0x835c58eaU, 0xe075, 0x4bc7, 0xbc, 0xba, 0x4d, 0xe0, 0x00, 0xdf, 0x9a, 0xe6 );
			public static readonly Guid MEDIASTOP = new Guid( 0x835c58ebU, 0xe075, 0x4bc7, 0xbc, 0xba, 0x4d, 0xe0, 0x00, 0xdf, 0x9a, 0xe6 );
			public static readonly Guid SOURCE = new Guid( 0x835c58ecU, 0xe075, 0x4bc7, 0xbc, 0xba, 0x4d, 0xe0, 0x00, 0xdf, 0x9a, 0xe6 );
			public static readonly Guid PRESENTATION_DESCRIPTOR = new Guid( 0x835c58edU, 0xe075, 0x4bc7, 0xbc, 0xba, 0x4d, 0xe0, 0x00, 0xdf, 0x9a, 0xe6 );
			public static readonly Guid STREAM_DESCRIPTOR = new Guid( 0x835c58eeU, 0xe075, 0x4bc7, 0xbc, 0xba, 0x4d, 0xe0, 0x00, 0xdf, 0x9a, 0xe6 );
			public static readonly Guid SEQUENCE_ELEMENTID = new Guid( 0x835c58efU, 0xe075, 0x4bc7, 0xbc, 0xba, 0x4d, 0xe0, 0x00, 0xdf, 0x9a, 0xe6 );
			public static readonly Guid TRANSFORM_OBJECTID = new Guid( 0x88dcc0c9U, 0x293e, 0x4e8b, 0x9a, 0xeb, 0x0a, 0xd6, 0x4c, 0xc0, 0x16, 0xb0 );
			public static readonly Guid STREAMID = new Guid( 0x14932f9bU, 0x9087, 0x4bb4, 0x84, 0x12, 0x51, 0x67, 0x14, 0x5c, 0xbe, 0x04 );
			public static readonly Guid NOSHUTDOWN_ON_REMOVE = new Guid( 0x14932f9cU, 0x9087, 0x4bb4, 0x84, 0x12, 0x51, 0x67, 0x14, 0x5c, 0xbe, 0x04 );
			public static readonly Guid RATELESS = new Guid( 0x14932f9dU, 0x9087, 0x4bb4, 0x84, 0x12, 0x51, 0x67, 0x14, 0x5c, 0xbe, 0x04 );
			public static readonly Guid DISABLE_PREROLL = new Guid( 0x14932f9eU, 0x9087, 0x4bb4, 0x84, 0x12, 0x51, 0x67, 0x14, 0x5c, 0xbe, 0x04 );
			public static readonly Guid PRIMARYOUTPUT = new Guid( 0x6304ef99, 0x16b2, 0x4ebe, 0x9d, 0x67, 0xe4, 0xc5, 0x39, 0xb3, 0xa2, 0x59 );
		}
		public static class EVENT
		{
			public static readonly Guid TOPOLOGY_STATUS = new Guid( 0x30C5018D, 0x9A53, 0x454B, 0xAD, 0x9E, 0x6D, 0x5F, 0x8F, 0xA7, 0xC4, 0x3B );

			public static readonly Guid START_PRESENTATION_TIME = new Guid( 0x5ad914d0, 0x9b45, 0x4a8d, 0xa2, 0xc0, 0x81, 0xd1, 0xe5, 0x0b, 0xfb, 0x07 );
			public static readonly Guid PRESENTATION_TIME_OFFSET = new Guid( 0x5ad914d1, 0x9b45, 0x4a8d, 0xa2, 0xc0, 0x81, 0xd1, 0xe5, 0x0b, 0xfb, 0x07 );
			public static readonly Guid START_PRESENTATION_TIME_AT_OUTPUT = new Guid( 0x5ad914d2, 0x9b45, 0x4a8d, 0xa2, 0xc0, 0x81, 0xd1, 0xe5, 0x0b, 0xfb, 0x07 );

			public static class FLAG
			{
				/// <summary>
				/// Passed to GetEvent so it returns at once instead of blocking. When nothing is
				/// queued, it fails with NO_EVENTS_AVAILABLE.
				/// </summary>
				public const int NO_WAIT = 0x00000001;
			}

		}

		public static class MediaType
		{
			public static readonly Guid Default = new Guid( 0x81a412e6, 0x8103, 0x4b06, 0x85, 0x7f, 0x18, 0x62, 0x78, 0x10, 0x24, 0xac );
			/// <summary>
			/// The first four bytes of the audio and video major types are ASCII tags. The rest is
			/// the standard base GUID shared with AudioFormat.PCM.
			/// </summary>
			public static readonly Guid Audio = new Guid( 0x73647561U, 0x0000, 0x0010, 0x80, 0x00, 0x00, 0xaa, 0x00, 0x38, 0x9b, 0x71 );
			public static readonly Guid Video = new Guid( 0x73646976U, 0x0000, 0x0010, 0x80, 0x00, 0x00, 0xaa, 0x00, 0x38, 0x9b, 0x71 );
			public static readonly Guid Protected = new Guid( 0x7b4b6fe6, 0x9d04, 0x4494, 0xbe, 0x14, 0x7e, 0x0b, 0xd0, 0x76, 0xc8, 0xe4 );
			public static readonly Guid SAMI = new Guid( 0xe69669a0, 0x3dcd, 0x40cb, 0x9e, 0x2e, 0x37, 0x08, 0x38, 0x7c, 0x06, 0x16 );
			public static readonly Guid Script = new Guid( 0x72178c22, 0xe45b, 0x11d5, 0xbc, 0x2a, 0x00, 0xb0, 0xd0, 0xf3, 0xf4, 0xab );
			public static readonly Guid Image = new Guid( 0x72178c23, 0xe45b, 0x11d5, 0xbc, 0x2a, 0x00, 0xb0, 0xd0, 0xf3, 0xf4, 0xab );
			public static readonly Guid HTML = new Guid( 0x72178c24, 0xe45b, 0x11d5, 0xbc, 0x2a, 0x00, 0xb0, 0xd0, 0xf3, 0xf4, 0xab );
			public static readonly Guid Binary = new Guid( 0x72178c25, 0xe45b, 0x11d5, 0xbc, 0x2a, 0x00, 0xb0, 0xd0, 0xf3, 0xf4, 0xab );
			public static readonly Guid FileTransfer = new Guid( 0x72178c26, 0xe45b, 0x11d5, 0xbc, 0x2a, 0x00, 0xb0, 0xd0, 0xf3, 0xf4, 0xab );
			public static readonly Guid E_REPRESENTATION = new Guid( 0xe2e42ad2, 0x132c, 0x491e, 0xa2, 0x68, 0x3c, 0x7c, 0x2d, 0xca, 0x18, 0x1f );
			public static readonly Guid eoFormat = new Guid( 0xaed4ab2d, 0x7326, 0x43cb, 0x94, 0x64, 0xc8, 0x79, 0xca, 0xb9, 0xc4, 0x3d );
		}

		public static class MT
		{
			public static readonly Guid MAJOR_TYPE = new Guid( 0x48eba18e, 0xf8c9, 0x4687, 0xbf, 0x11, 0x0a, 0x74, 0xc9, 0xf9, 0x6a, 0x8f );
			public static readonly Guid SUBTYPE = new Guid( 0xf7e34c9a, 0x42e8, 0x4714, 0xb7, 0x4b, 0xcb, 0x29, 0xd7, 0x2c, 0x35, 0xe5 );

			public static readonly Guid ALL_SAMPLES_INDEPENDENT = new Guid( 0xc9173739, 0x5e56, 0x461c, 0xb7, 0x13, 0x46, 0xfb, 0x99, 0x5c, 0xb9, 0x5f );
			public static readonly Guid FIXED_SIZE_SAMPLES = new Guid( 0xb8ebefaf, 0xb718, 0x4e04, 0xb0, 0xa9, 0x11, 0x67, 0x75, 0xe3, 0x32, 0x1b );
			public static readonly Guid COMPRESSED = new Guid( 0x3afd0cee, 0x18f2, 0x4ba5, 0xa1, 0x10, 0x8b, 0xea, 0x50, 0x2e, 0x1f, 0x92 );
			public static readonly Guid SAMPLE_SIZE = new Guid( 0xdad3ab78, 0x1990, 0x408b, 0xbc, 0xe2, 0xeb, 0xa6, 0x73, 0xda, 0xcc, 0x10 );
			public static readonly Guid WRAPPED_TYPE = new Guid( 0x4d3f7b23, 0xd02f, 0x4e6c, 0x9b, 0xee, 0xe4, 0xbf, 0x2c, 0x6c, 0x69, 0x5d );
			public static readonly Guid AUDIO_NUM_CHANNELS = new Guid( 0x37e48bf5, 0x645e, 0x4c5b, 0x89, 0xde, 0xad, 0xa9, 0xe2, 0x9b, 0x69, 0x6a );
			public static readonly Guid AUDIO_SAMPLES_PER_SECOND = new Guid( 0x5faeeae7, 0x0290, 0x4c31, 0x9e, 0x8a, 0xc5, 0x34, 0xf6, 0x8d, 0x9d, 0xba );
			public static readonly Guid AUDIO_FLOAT_SAMPLES_PER_SECOND = new Guid( 0xfb3b724a, 0xcfb5, 0x4319, 0xae, 0xfe, 0x6e, 0x42, 0xb2, 0x40, 0x61, 0x32 );
			public static readonly Guid AUDIO_AVG_BYTES_PER_SECOND = new Guid( 0x1aab75c8, 0xcfef, 0x451c, 0xab, 0x95, 0xac, 0x03, 0x4b, 0x8e, 0x17, 0x31 );
			public static readonly Guid AUDIO_BLOCK_ALIGNMENT = new Guid( 0x322de230, 0x9eeb, 0x43bd, 0xab, 0x7a, 0xff, 0x41, 0x22, 0x51, 0x54, 0x1d );
			public static readonly Guid AUDIO_BITS_PER_SAMPLE = new Guid( 0xf2deb57f, 0x40fa, 0x4764, 0xaa, 0x33, 0xed, 0x4f, 0x2d, 0x1f, 0xf6, 0x69 );
			public static readonly Guid AUDIO_VALID_BITS_PER_SAMPLE = new Guid( 0xd9bf8d6a, 0x9530, 0x4b7c, 0x9d, 0xdf, 0xff, 0x6f, 0xd5, 0x8b, 0xbd, 0x06 );
			public static readonly Guid AUDIO_SAMPLES_PER_BLOCK = new Guid( 0xaab15aac, 0xe13a, 0x4995, 0x92, 0x22, 0x50, 0x1e, 0xa1, 0x5c, 0x68, 0x77 );
			public static readonly Guid AUDIO_CHANNEL_MASK = new Guid( 0x55fb5765, 0x644a, 0x4caf, 0x84, 0x79, 0x93, 0x89, 0x83, 0xbb, 0x15, 0x88 );
		}

		public static class AudioFormat
		{
			/// <summary>
			/// PCM is wave format tag 1 placed into the base GUID.
			/// </summary>
			public static readonly Guid PCM = new Guid( 0x00000001, 0x0000, 0x0010, 0x80, 0x00, 0x00, 0xaa, 0x00, 0x38, 0x9b, 0x71 );
		}


		// PROPERTYKEY in propidl.h
		public struct PROPERTYKEY
		{
			public Guid fmtid;
			public UInt32 pid;
		}

		// TOPOID
		public struct TOPOID
		{
			public UInt64 value;
		}


		// Topology types.
		public enum TOPOLOGY_TYPE : UInt32
		{
			/// <summary>
			/// Output Node
			/// </summary>
			OUTPUT_NODE = 0,

			/// <summary>
			/// Source Stream Node
			/// </summary>
			SOURCESTREAM_NODE = 1,

			/// <summary>
			/// Transform Node
			/// </summary>
			TRANSFORM_NODE = 2,

			/// <summary>
			/// Tee Node
			/// </summary>
			TEE_NODE = 3,

			/// <summary>
			/// Undefined
			/// </summary>
			MAX = 0xFFFFFFFF
		}

		/// <summary>
		/// Status values found on topology status events. READY means the topology can start, and
		/// ENDED means it has finished.
		/// </summary>
		public static class TOPOSTATUS
		{
			public const int READY = 100;
			public const int ENDED = 400;
		}

		// Media event types
		public enum MediaEventType : UInt32
		{
			MEUnknown = 0,              // unknown event ID
			MEError = 1,                // an error has occurred
			MEExtendedType = 2,                // [Media Foundation] An extended type?
			MENonFatalError = 3,                // [Media Foundation] A non fatal error?
			MEGenericV1Anchor = 3,
			MESessionUnknown = 100,                // unknown session event ID
			MESessionTopologySet = 101,                // topology has been set for session
			MESessionTopologiesCleared = 102,                // all the current topoloies have been cleared
			MESessionStarted = 103,                // session has been started
			MESessionPaused = 104,                // session has been paused
			MESessionStopped = 105,                // session has been stoped
			MESessionClosed = 106,                // session has been closed
			MESessionEnded = 107,                // the decode or ttheffect to a presentation has ended
			MESessionRateChanged = 108,                // rate has been changed
			MESessionScrubSampleComplete = 109,                // scubbing sample complete
			MESessionCapabilitiesChanged = 110,                // the capabilities enabled for this sessions have changed.
			MESessionTopologyStatus = 111,                // topology status changed
			MESessionNotifyPresentationTime = 112,                // presentation time notification
			MENewPresentation = 113,                // a new presenatation is requested
			MELicenseAcquisitionStart = 114,                // license acquisition has started.
			MELicenseAcquisitionCompleted = 115,                // license acquisition has completed
			MEIndividualizationStart = 116,                // license individualization has started
			MEIndividualizationCompleted = 117,                // license individualization has completed.
			MEEnablerProgress = 118,                // enabler operation is in progress
			MEEnablerCompleted = 119,                // encaler operating comleted
			MEPolicyError = 120,                // policy error occurred
			MEPolicyReport = 121,                // policy events en route to app
			MEBufferingStarted = 122,                // buffering has started, generated by source
			MEBufferingStopped = 123,                // buffering stopped, generated by source
			MEConnectStart = 124,                // [Media Foundation] Connect start?
			MEConnectEnd = 125,                // [Media Foundation] Connect end?
			MEReconnectStart = 126,                // [Media Foundation] Reconnect start?
			MEReconnectEnd = 127,                // [Media Foundation] Reconnect end?
			MERendererEvent = 128,                // media sample was dispatched to a misbehaving renderer
			MESessionStreamSinkFormatChanged = 129,                // notification about format changes in sink stream
			MESessionV1Anchor = 129,
			MESourceUnknown = 200,                // unknown media source event ID
			MESourceStarted = 201,                // source has been started
			MEStreamStarted = 202,                // source stream has been started
			MESourceSeeked = 203,                // source has been seeked
			MEStreamSeeked = 204,                // source stream has been seeked
			MENewStream = 205,                // new stream created
			MEUpdatedStream = 206,                // stream updated
			MESourceStopped = 207,                // source has been stopped
			MEStreamStopped = 208,                // source stream has been stopped
			MESourcePaused = 209,                // source has been paused
			MEStreamPaused = 210,                // source stream has been paused
			MEEndOfPresentation = 211,                // presentation reached end
			MEEndOfStream = 212,                // source stream reached end
			MEMediaSample = 213,                // media sample was produced
			MEStreamTick = 214,                // stream has skipped
			MEStreamThinMode = 215,                // [Media Foundation] Thin mode on a stream?
			MEStreamFormatChanged = 216,                // stream format has been changed
			MESourceRateChanged = 217,                // source rate has been changed
			MEEndOfPresentationSegment = 218,                // reached end of presentation segment generated by source
			MESourceCharacteristicsChanged = 219,                // characteristics for the source has changed
			MESourceRateChangeRequested = 220,                // notification of an asynchronous source rate change
			MESourceMetadataChanged = 221,                // generated by a source if metadata in container has changed
			MESequencerSourceTopologyUpdated = 222,                // sent by the Sequencer source for a topology status update
			MESourceV1Anchor = 222,
			MESinkUnknown = 300,                // unknown media sink event ID
			MEStreamSinkStarted = 301,                // stream sink has been started
			MEStreamSinkStopped = 302,                // stream sink has been stopped
			MEStreamSinkPaused = 303,                // stream sink has been paused
			MEStreamSinkRateChanged = 304,                // stream sink rate has been changed
			MEStreamSinkRequestSample = 305,                // request sample
			MEStreamSinkMarker = 306,                // [Media Foundation] A marker event in the sink stream?
			MEStreamSinkPrerolled = 307,                // preroll has completed
			MEStreamSinkScrubSampleComplete = 308,                // scrubbing sample complete
			MEStreamSinkFormatChanged = 309,                // stream sink format has been changed
			MEStreamSinkDeviceChanged = 310,                // [Media Foundation] Device changed on the sink stream?
			MEQualityNotify = 311,                // quality change notification
			MESinkInvalidated = 312,                // media sink is invalid, including all streams
			MEAudioSessionNameChanged = 313,                // display name for the session changed
			MEAudioSessionVolumeChanged = 314,                // session volume changed
			MEAudioSessionDeviceRemoved = 315,                // session playback device removed
			MEAudioSessionServerShutdown = 316,                // audio service shutdown
			MEAudioSessionGroupingParamChanged = 317,                // session grouping parameter changed
			MEAudioSessionIconChanged = 318,                // session icon changed
			MEAudioSessionFormatChanged = 319,                // audio stream format changed
			MEAudioSessionDisconnected = 320,                // audio stream disconnected
			MEAudioSessionExclusiveModeOverride = 321,                // audio session exclusive mode overridden
			MESinkV1Anchor = 321,
			METrustUnknown = 400,                // unknown trust event ID
			MEPolicyChanged = 401,                // policy has changed
			MEContentProtectionMessage = 402,                // an output protection change message
			MEPolicySet = 403,                // all polices have been set
			METrustV1Anchor = 403,
			MEWMDRMLicenseBackupCompleted = 500,                // license backup completed
			MEWMDRMLicenseBackupProgress = 501,                // license backup progress
			MEWMDRMLicenseRestoreCompleted = 502,                // license restored
			MEWMDRMLicenseRestoreProgress = 503,                // license restore progress
			MEWMDRMLicenseAcquisitionCompleted = 506,                // license acquired
			MEWMDRMIndividualizationCompleted = 508,                // DrmAPI
			MEWMDRMIndividualizationProgress = 513,                // DrmAPI
			MEWMDRMProximityCompleted = 514,                // DRmAPI
			MEWMDRMLicenseStoreCleaned = 515,                // DRmAPI
			MEWMDRMRevocationDownloadCompleted = 516,                // DRM24x release revocation download complete
			MEWMDRMV1Anchor = 516,
			METransformUnknown = 600,                // unknown transform event
			METransformNeedInput = 601,                // transform needs input
			METransformHaveOutput = 602,                // transform has an output
			METransformDrainComplete = 603,                // transform has been drained
			METransformMarker = 604,                // transform marker tick event
			/// <summary>
			/// This upper bound sits outside every event range above.
			/// </summary>
			MEReservedMax = 10000		// this is in mferror.h
		}

		public enum STREAMSINK_MARKER_TYPE
		{
			MFSTREAMSINK_MARKER_DEFAULT,
			MFSTREAMSINK_MARKER_ENDOFSEGMENT,
			MFSTREAMSINK_MARKER_TICK,
			MFSTREAMSINK_MARKER_EVENT,
		}


		/// <summary>
		/// Bit flags that may be combined. They are tested against the mask returned by the sink's
		/// characteristics call.
		/// </summary>
		public struct MEDIASINK
		{
			// IMFMediaSink::GetCharacteristics
			public const uint FIXED_STREAMS = 0x00000001;
			public const uint CANNOT_MATCH_CLOCK = 0x00000002;
			public const uint RATELESS = 0x00000004;
			public const uint CLOCK_REQUIRED = 0x00000008;
			public const uint CAN_PREROLL = 0x00000010;
			public const uint REQUIRE_REFERENCE_MEDIATYPE = 0x00000020;
		}


	public struct CLOCK
	{
		/// <summary>
		/// The clock frequency in 100 ns units is 1000 * 1000 * 10 = 10,000,000 ticks per second.
		/// </summary>
		public const UInt32 FREQUENCY_HNS = ( 1000U * 1000U * 10U ); // In 100ns units.
		public const UInt32 TOLERANCE_UNKNOWN = 50000;
		public const UInt32 JITTER_ISR = 1000;
		public const UInt32 JITTER_DPC = 4000;
		public const UInt32 JITTER_PASSIVE = 10000;
	}

	public struct CLOCK_PROPERTIES
	{
		public UInt64 qwCorrelationRate;
		public Guid guidClockId;
		public UInt32 dwClockFlags;
		public UInt64 qwClockFrequency;
		public UInt32 dwClockTolerance;
		public UInt32 dwClockJitter;
	};

	public enum CLOCK_STATE
	{
		MFCLOCK_STATE_INVALID,
		MFCLOCK_STATE_RUNNING,
		MFCLOCK_STATE_STOPPED,
		MFCLOCK_STATE_PAUSED,
	}

		/// <summary>
		/// The values are passed as int to the conversion call. ForceExtensible asks for a
		/// WAVEFORMATEXTENSIBLE layout.
		/// </summary>
		public enum WaveFormatExConvertFlags : int
		{
			Normal = 0x00000000, 
			ForceExtensible = 0x00000001, 
		}

	}
}
