// Stands in for the Media Foundation COM interfaces (mfobjects.h, mfidl.h) that Utility/MediaFoundation/MF.cs and
// WavSinkStreamAdapter name. Media Foundation does not exist here, so no COM object of these kinds is ever handed out;
// each interface declares only the members the project calls (IMFByteStream in full, since the project implements it).
using System;
using System.Runtime.InteropServices;

namespace Zalnodor.Utility.MediaFoundation
{
	/// <summary>
	/// Empty, unlike Media Foundation's IMFAttributes with its attribute getters and setters; the
	/// empty interfaces below likewise drop all methods of their Media Foundation namesakes.
	/// </summary>
	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("2cd2d921-c447-44a7-a13c-4adabfc247e3")]
	public interface IMFAttributes { }

	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("ac6b7889-0740-4d51-8619-905994a55cc6")]
	public interface IMFAsyncResult { }

	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("a27003cf-2354-4f2a-8d6a-ab7cff15437e")]
	public interface IMFAsyncCallback { }

	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("36f846fc-2256-48b6-b58e-e2b638316581")]
	public interface IMFMediaEventQueue { }

	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("90377834-21d0-4dee-8214-ba2e3e6c1127")]
	public interface IMFMediaSession { }

	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("6ef2a660-47c0-4666-b13d-cbb717f2fa2c")]
	public interface IMFMediaSink { }

	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("279a808d-aec7-40c8-9c6b-a6b492c78a66")]
	public interface IMFMediaSource { }

	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("44ae0fa8-ea31-4109-8d2e-4cae4997c555")]
	public interface IMFMediaType { }

	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("83cf873a-f6da-4bc8-823f-bacfd55dc433")]
	public interface IMFTopology { }

	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("83cf873a-f6da-4bc8-823f-bacfd55dc430")]
	public interface IMFTopologyNode { }

	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("e93dcf6c-4b07-4e1e-8123-aa16ed6eadf5")]
	public interface IMFMediaTypeHandler
	{
		/// <summary>
		/// Media Foundation's IMFMediaTypeHandler puts five methods before GetMajorType in its
		/// vtable; here it comes first.
		/// </summary>
		Guid GetMajorType();
	}

	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("56c03d9c-9dbb-45f5-ab4b-d80f47c05938")]
	public interface IMFStreamDescriptor
	{
		/// <summary>
		/// Media Foundation's IMFStreamDescriptor inherits IMFAttributes and puts
		/// GetStreamIdentifier before this method.
		/// </summary>
		IMFMediaTypeHandler GetMediaTypeHandler();
	}

	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("fbe5a32d-a497-4b61-bb85-97b1a848a6e3")]
	public interface IMFSourceResolver
	{
		[return: MarshalAs(UnmanagedType.IUnknown)]
		object CreateObjectFromURL([MarshalAs(UnmanagedType.LPWStr)] string url, uint flags, [MarshalAs(UnmanagedType.IUnknown)] object props, out MF.OBJECT_TYPE objectType);
	}

	/// <summary>A byte stream (in vtable order; lengths and positions in bytes).</summary>
	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("ad4c1b00-4bf7-422f-9175-756693d9130d")]
	public interface IMFByteStream
	{
		uint GetCapabilities();
		ulong Length { get; set; }
		ulong CurrentPosition { get; set; }
		[return: MarshalAs(UnmanagedType.Bool)]
		bool IsEndOfStream();
		uint Read([Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] pb, uint cb);
		void BeginRead([Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] pb, uint cb, IMFAsyncCallback pCallback, [MarshalAs(UnmanagedType.IUnknown)] object punkState);
		uint EndRead(IMFAsyncResult pResult);
		uint Write([In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] pb, uint cb);
		void BeginWrite([In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] pb, uint cb, IMFAsyncCallback pCallback, [MarshalAs(UnmanagedType.IUnknown)] object punkState);
		uint EndWrite(IMFAsyncResult pResult);
		ulong Seek(MF.BYTESTREAM_SEEK_ORIGIN origin, long llSeekOffset, uint dwSeekFlags);
		void Flush();
		void Close();
	}
}
