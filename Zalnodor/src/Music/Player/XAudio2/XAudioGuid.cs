/*
 * Managed bindings for the XAudio2 audio engine: a COM interface for the engine object and four
 * structs whose fields are stdcall delegates, one per native method, for the engine callback and
 * for mastering, source and submix voices. Each delegate takes the native object pointer
 * explicitly as me, because these are plain function pointers rather than COM-bound methods. The
 * engine creates a voice and hands it back as a raw IntPtr through a ref parameter, and calls on
 * that voice then go through the matching delegate struct with that pointer. All three voice
 * structs declare one shared sequence of methods in the same order, and the source voice adds its
 * playback and buffer methods after DestroyVoice.
 */
using System;
using System.Runtime.InteropServices;

namespace Zalnodor.Music.Player.XAudio2
{
	#region XAudio 2 Interface
	/// <summary>
	/// ComImport with InterfaceIsIUnknown maps these methods, in declaration order, onto the vtable
	/// slots that follow QueryInterface, AddRef and Release, so adding, removing or reordering a
	/// method here calls the wrong native function. The Guid is the interface identifier used when
	/// this interface is requested.
	/// </summary>
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("8bcf1f58-9fe7-4583-8ac6-e2adc465c8bb")]
	public interface IXAudio2
	{
		/// <summary>
		/// PreserveSig returns the native HRESULT as an int instead of throwing, so callers must
		/// check for negative (failure) values themselves.
		/// </summary>
		[PreserveSig()]
		int GetDeviceCount(ref UInt32 pCount);

		[PreserveSig()]
		int GetDeviceDetails(UInt32 Index, ref XAUDIO2_DEVICE_DETAILS pDeviceDetails);

		[PreserveSig()]
		int Initialize(UInt32 Flags, XAUDIO2_PROCESSOR XAudio2Processor);

		/// <summary>
		/// The callback is passed as a raw pointer, so whatever it points to must stay alive and
		/// unmoved until UnregisterForCallbacks is called with the same pointer.
		/// </summary>
		[PreserveSig()]
		int RegisterForCallbacks(IntPtr pCallback);

		/// <summary>
		/// Returns void, so unregistering reports no failure.
		/// </summary>
		[PreserveSig()]
		void UnregisterForCallbacks(IntPtr pCallback);

		/// <summary>
		/// On success ppSourceVoice receives the native voice pointer to pass as me to the
		/// IXAudio2SourceVoice delegates. pSourceFormat fixes the sample format and rate for every
		/// buffer later submitted to that voice, and the three IntPtr arguments can be IntPtr.Zero
		/// when no callback, send list or effect chain is wanted.
		/// </summary>
		[PreserveSig()]
		int CreateSourceVoice(ref IntPtr ppSourceVoice,
			ref WAVEFORMATEXTENSIBLE pSourceFormat,
			UInt32 Flags,
			float MaxFrequencyRatio,
			IntPtr pCallback,
			IntPtr pSendList,
			IntPtr pEffectChain);

		/// <summary>
		/// ProcessingStage orders submix voices: a voice can only send to submix voices in a later
		/// stage.
		/// </summary>
		[PreserveSig()]
		int CreateSubmixVoice(ref IntPtr ppSubmixVoice,
			UInt32 InputChannels,
			UInt32 InputSampleRate,
			UInt32 Flags,
			UInt32 ProcessingStage,
			IntPtr pSendList,
			IntPtr pEffectChain);

		/// <summary>
		/// The mastering voice is the final mix sent to the device chosen by DeviceIndex, and
		/// InputChannels and InputSampleRate describe the mix it receives.
		/// </summary>
		[PreserveSig()]
		int CreateMasteringVoice(ref IntPtr ppMasteringVoice,
			UInt32 InputChannels,
			UInt32 InputSampleRate,
			UInt32 Flags,
			UInt32 DeviceIndex,
			IntPtr pEffectChain);

		[PreserveSig()]
		int StartEngine();

		/// <summary>
		/// Returns void, so stopping the engine reports no failure.
		/// </summary>
		[PreserveSig()]
		void StopEngine();

		/// <summary>
		/// Applies every change queued under OperationSet by the voice methods that take an
		/// OperationSet argument; changes made with OperationSet 0 do not wait for this call.
		/// </summary>
		[PreserveSig()]
		int CommitChanges(UInt32 OperationSet);

		[PreserveSig()]
		void GetPerformanceData(ref XAUDIO2_PERFORMANCE_DATA pPerfData);

		[PreserveSig()]
		void SetDebugConfiguration(ref XAUDIO2_DEBUG_CONFIGURATION pDebugConfiguration, IntPtr pReserved);
	}

	/// <summary>
	/// Holds the three engine notifications as stdcall delegates; each receives the callback object
	/// pointer as me, and OnCriticalError also receives an Int32 error code. Any delegate stored
	/// here must stay referenced from managed code for as long as native code may call it, because
	/// the garbage collector does not see native references to the delegate's function pointer.
	/// </summary>
	public struct IXAudio2EngineCallback
	{
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate void _OnProcessingPassStart(IntPtr me);
		public _OnProcessingPassStart	OnProcessingPassStart;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate void _OnProcessingPassEnd(IntPtr me);
		public _OnProcessingPassEnd		OnProcessingPassEnd;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate void _OnCriticalError(IntPtr me, Int32 Error);
		public _OnCriticalError			OnCriticalError;
	}
	#endregion

	#region IXAudio2Voice
	/// <summary>
	/// Delegate table for a mastering voice: the shared voice methods from GetVoiceDetails through
	/// DestroyVoice, with no start, stop or buffer methods. The effect-enable pair is named the
	/// other way round from its siblings: the delegate type is EnableEffect and the field is
	/// _EnableEffect, so callers reach it through _EnableEffect.
	/// </summary>
	public struct IXAudio2MasteringVoice
	{
		/// <summary>
		/// Fills the caller's XAUDIO2_VOICE_DETAILS in place through the ref argument.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate void _GetVoiceDetails(IntPtr me, ref XAUDIO2_VOICE_DETAILS pVoiceDetails);
		public _GetVoiceDetails GetVoiceDetails;

		/// <summary>
		/// pSendList lists the voices this voice outputs to, and the HRESULT comes back as an int.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int _SetOutputVoices(IntPtr me, ref XAUDIO2_VOICE_SENDS pSendList);
		public _SetOutputVoices SetOutputVoices;
		
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int _SetEffectChain(IntPtr me, ref XAUDIO2_EFFECT_CHAIN pEffectChain);
		public _SetEffectChain SetEffectChain;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int EnableEffect(IntPtr me, UInt32 EffectIndex, UInt32 OperationSet);
		public EnableEffect _EnableEffect;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int _DisableEffect(IntPtr me, UInt32 EffectIndex, UInt32 OperationSet);
		public _DisableEffect DisableEffect;

		/// <summary>
		/// MarshalAs Bool marshals pEnabled as a 4-byte Win32 BOOL, so the native side writes a
		/// full int rather than a single byte.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate void _GetEffectState(IntPtr me, UInt32 EffectIndex, [MarshalAs(UnmanagedType.Bool)] ref bool pEnabled);
		public _GetEffectState GetEffectState;

		/// <summary>
		/// pParameters points to ParametersByteSize bytes that the caller allocates and owns, and
		/// that size must match what the effect at EffectIndex expects.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int _SetEffectParameters(IntPtr me, UInt32 EffectIndex, IntPtr pParameters, UInt32 ParametersByteSize, UInt32 OperationSet);
		public _SetEffectParameters SetEffectParameters;

		/// <summary>
		/// The native side copies parameters into the caller's buffer, which must already hold
		/// ParametersByteSize bytes.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int _GetEffectParameters(IntPtr me, UInt32 EffectIndex, IntPtr pParameters, UInt32 ParametersByteSize);
		public _GetEffectParameters GetEffectParameters;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int _SetFilterParameters(IntPtr me, ref XAUDIO2_FILTER_PARAMETERS pParameters, UInt32 OperationSet);
		public _SetFilterParameters SetFilterParameters;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate void _GetFilterParameters(IntPtr me, ref XAUDIO2_FILTER_PARAMETERS pParameters);
		public _GetFilterParameters GetFilterParameters;

		/// <summary>
		/// pDestinationVoice picks one of this voice's outputs, so the filter applies to that send
		/// only.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int _SetOutputFilterParameters(IntPtr me, ref IXAudio2Voice pDestinationVoice, ref XAUDIO2_FILTER_PARAMETERS pParameters, UInt32 OperationSet);
		public _SetOutputFilterParameters SetOutputFilterParameters;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate void _GetOutputFilterParameters(IntPtr me, ref IXAudio2Voice pDestinationVoice, ref XAUDIO2_FILTER_PARAMETERS pParameters);
		public _GetOutputFilterParameters GetOutputFilterParameters;

		/// <summary>
		/// Volume is a linear float gain; OperationSet 0 applies it at once, and any other value
		/// holds it until CommitChanges is called with that set.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int _SetVolume(IntPtr me, float Volume, UInt32 OperationSet);
		public _SetVolume SetVolume;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate void _GetVolume(IntPtr me, ref float pVolume);
		public _GetVolume GetVolume;

		/// <summary>
		/// pVolumes must point to Channels floats, one gain per channel.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int _SetChannelVolumes(IntPtr me, UInt32 Channels, IntPtr pVolumes, UInt32 OperationSet);
		public _SetChannelVolumes SetChannelVolumes;

		/// <summary>
		/// Writes Channels floats into pVolumes, so the buffer must already hold that many.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate void _GetChannelVolumes(IntPtr me, UInt32 Channels, IntPtr pVolumes);
		public _GetChannelVolumes GetChannelVolumes;

		/// <summary>
		/// pLevelMatrix points to SourceChannels times DestinationChannels floats, so a stereo
		/// source sent to a 6-channel destination needs 2 x 6 = 12 floats.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int _SetOutputMatrix(IntPtr me, ref IXAudio2Voice pDestinationVoice, UInt32 SourceChannels,
			UInt32 DestinationChannels, IntPtr pLevelMatrix, UInt32 OperationSet);
		public _SetOutputMatrix SetOutputMatrix;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate void _GetOutputMatrix(IntPtr me, ref IXAudio2Voice pDestinationVoice, UInt32 SourceChannels,
			UInt32 DestinationChannels, IntPtr pLevelMatrix);
		public _GetOutputMatrix GetOutputMatrix;

		/// <summary>
		/// After DestroyVoice the native pointer is no longer valid, so no delegate in this struct
		/// should be called with it again.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate void _DestroyVoice(IntPtr me);
		public _DestroyVoice DestroyVoice;
	}

	/// <summary>
	/// Delegate table for a source voice: the shared voice methods in the same order as the other
	/// two voice structs, followed by Start through SetSourceSampleRate, which control playback and
	/// feed audio buffers.
	/// </summary>
	public struct IXAudio2SourceVoice
	{
		// WAVEFORMATEXTENSIBLE structure specifies the sample format and sample rate of the data
		//		which will be submitted to each source voice.

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate void _GetVoiceDetails(IntPtr me, ref XAUDIO2_VOICE_DETAILS pVoiceDetails);
		public _GetVoiceDetails GetVoiceDetails;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int _SetOutputVoices(IntPtr me, ref XAUDIO2_VOICE_SENDS pSendList);
		public _SetOutputVoices SetOutputVoices;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int _SetEffectChain(IntPtr me, ref XAUDIO2_EFFECT_CHAIN pEffectChain);
		public _SetEffectChain SetEffectChain;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int _EnableEffect(IntPtr me, UInt32 EffectIndex, UInt32 OperationSet);
		public _EnableEffect EnableEffect;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int _DisableEffect(IntPtr me, UInt32 EffectIndex, UInt32 OperationSet);
		public _DisableEffect DisableEffect;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate void _GetEffectState(IntPtr me, UInt32 EffectIndex, [MarshalAs(UnmanagedType.Bool)] ref bool pEnabled);
		public _GetEffectState GetEffectState;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int _SetEffectParameters(IntPtr me, UInt32 EffectIndex, IntPtr pParameters, UInt32 ParametersByteSize, UInt32 OperationSet);
		public _SetEffectParameters SetEffectParameters;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int _GetEffectParameters(IntPtr me, UInt32 EffectIndex, IntPtr pParameters, UInt32 ParametersByteSize);
		public _GetEffectParameters GetEffectParameters;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int _SetFilterParameters(IntPtr me, ref XAUDIO2_FILTER_PARAMETERS pParameters, UInt32 OperationSet);
		public _SetFilterParameters SetFilterParameters;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate void _GetFilterParameters(IntPtr me, ref XAUDIO2_FILTER_PARAMETERS pParameters);
		public _GetFilterParameters GetFilterParameters;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int _SetOutputFilterParameters(IntPtr me, ref IXAudio2Voice pDestinationVoice, ref XAUDIO2_FILTER_PARAMETERS pParameters, UInt32 OperationSet);
		public _SetOutputFilterParameters SetOutputFilterParameters;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate void _GetOutputFilterParameters(IntPtr me, ref IXAudio2Voice pDestinationVoice, ref XAUDIO2_FILTER_PARAMETERS pParameters);
		public _GetOutputFilterParameters GetOutputFilterParameters;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int _SetVolume(IntPtr me, float Volume, UInt32 OperationSet);
		/// <summary>
		/// Same gain and OperationSet rules as SetVolume on the mastering voice.
		/// </summary>
		public _SetVolume SetVolume;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate void _GetVolume(IntPtr me, ref float pVolume);
		public _GetVolume GetVolume;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int _SetChannelVolumes(IntPtr me, UInt32 Channels, IntPtr pVolumes, UInt32 OperationSet);
		public _SetChannelVolumes SetChannelVolumes;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate void _GetChannelVolumes(IntPtr me, UInt32 Channels, IntPtr pVolumes);
		public _GetChannelVolumes GetChannelVolumes;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int _SetOutputMatrix(IntPtr me, ref IXAudio2Voice pDestinationVoice, UInt32 SourceChannels,
			UInt32 DestinationChannels, IntPtr pLevelMatrix, UInt32 OperationSet);
		/// <summary>
		/// Same matrix sizing as on the mastering voice: 2 source channels into 6 destination
		/// channels takes 12 floats.
		/// </summary>
		public _SetOutputMatrix SetOutputMatrix;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate void _GetOutputMatrix(IntPtr me, ref IXAudio2Voice pDestinationVoice, UInt32 SourceChannels,
			UInt32 DestinationChannels, IntPtr pLevelMatrix);
		public _GetOutputMatrix GetOutputMatrix;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate void _DestroyVoice(IntPtr me);
		public _DestroyVoice DestroyVoice;

		/// <summary>
		/// With a non-zero OperationSet, Start and Stop wait for CommitChanges, so the voice keeps
		/// its current state until the engine commits.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int _Start(IntPtr me, UInt32 Flags, UInt32 OperationSet);
		public _Start Start;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int _Stop(IntPtr me, UInt32 Flags, UInt32 OperationSet);
		public _Stop Stop;

		/// <summary>
		/// pBuffer describes audio data in memory the caller owns, which must stay valid and in
		/// place until the voice has finished with it; pBufferWMA can be IntPtr.Zero for data that
		/// is not WMA.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int _SubmitSourceBuffer(IntPtr me, ref XAUDIO2_BUFFER pBuffer, IntPtr pBufferWMA);
		public _SubmitSourceBuffer SubmitSourceBuffer;

		/// <summary>
		/// Removes buffers still queued on the voice.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int _FlushSourceBuffers(IntPtr me);
		public _FlushSourceBuffers FlushSourceBuffers;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int _Discontinuity(IntPtr me);
		public _Discontinuity Discontinuity;

		/// <summary>
		/// Ends looping of the current buffer; with a non-zero OperationSet the change waits for
		/// CommitChanges.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int _ExitLoop(IntPtr me, UInt32 OperationSet);
		public _ExitLoop ExitLoop;

		/// <summary>
		/// Fills XAUDIO2_VOICE_STATE in place through the ref argument.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate void _GetState(IntPtr me, ref XAUDIO2_VOICE_STATE pVoiceState);
		public _GetState GetState;

		/// <summary>
		/// Ratio scales pitch and speed together, so 2.0 plays an octave higher at twice the speed;
		/// the value cannot exceed the MaxFrequencyRatio given to CreateSourceVoice.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int _SetFrequencyRatio(IntPtr me, float Ratio, UInt32 OperationSet);
		public _SetFrequencyRatio SetFrequencyRatio;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate void _GetFrequencyRatio(IntPtr me, ref float pRatio);
		public _GetFrequencyRatio GetFrequencyRatio;

		/// <summary>
		/// Changes only the sample rate of the incoming data; the rest of the format given to
		/// CreateSourceVoice stays as it was.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int _SetSourceSampleRate(IntPtr me, UInt32 NewSourceSampleRate);
		public _SetSourceSampleRate	SetSourceSampleRate;
	}

	/// <summary>
	/// Delegate table for a submix voice, with the same methods in the same order as the mastering
	/// voice. Here the effect-parameter getter is named the other way round: the delegate type is
	/// GetEffectParameters and the field is _GetEffectParameters.
	/// </summary>
	public struct IXAudio2SubmixVoice
	{
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate void _GetVoiceDetails(IntPtr me, ref XAUDIO2_VOICE_DETAILS pVoiceDetails);
		public _GetVoiceDetails GetVoiceDetails;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int _SetOutputVoices(IntPtr me, ref XAUDIO2_VOICE_SENDS pSendList);
		public _SetOutputVoices SetOutputVoices;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int _SetEffectChain(IntPtr me, ref XAUDIO2_EFFECT_CHAIN pEffectChain);
		public _SetEffectChain SetEffectChain;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int _EnableEffect(IntPtr me, UInt32 EffectIndex, UInt32 OperationSet);
		public _EnableEffect EnableEffect;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int _DisableEffect(IntPtr me, UInt32 EffectIndex, UInt32 OperationSet);
		public _DisableEffect DisableEffect;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate void _GetEffectState(IntPtr me, UInt32 EffectIndex, [MarshalAs(UnmanagedType.Bool)] ref bool pEnabled);
		public _GetEffectState GetEffectState;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int _SetEffectParameters(IntPtr me, UInt32 EffectIndex, IntPtr pParameters, UInt32 ParametersByteSize, UInt32 OperationSet);
		public _SetEffectParameters SetEffectParameters;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int GetEffectParameters(IntPtr me, UInt32 EffectIndex, IntPtr pParameters, UInt32 ParametersByteSize);
		/// <summary>
		/// Reached through _GetEffectParameters, and the caller's buffer must hold
		/// ParametersByteSize bytes.
		/// </summary>
		public GetEffectParameters _GetEffectParameters;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int _SetFilterParameters(IntPtr me, ref XAUDIO2_FILTER_PARAMETERS pParameters, UInt32 OperationSet);
		public _SetFilterParameters SetFilterParameters;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate void _GetFilterParameters(IntPtr me, ref XAUDIO2_FILTER_PARAMETERS pParameters);
		public _GetFilterParameters GetFilterParameters;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int _SetOutputFilterParameters(IntPtr me, ref IXAudio2Voice pDestinationVoice, ref XAUDIO2_FILTER_PARAMETERS pParameters, UInt32 OperationSet);
		public _SetOutputFilterParameters SetOutputFilterParameters;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate void _GetOutputFilterParameters(IntPtr me, ref IXAudio2Voice pDestinationVoice, ref XAUDIO2_FILTER_PARAMETERS pParameters);
		public _GetOutputFilterParameters GetOutputFilterParameters;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int _SetVolume(IntPtr me, float Volume, UInt32 OperationSet);
		/// <summary>
		/// Same linear gain and OperationSet rules as the other voices' SetVolume.
		/// </summary>
		public _SetVolume SetVolume;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate void _GetVolume(IntPtr me, ref float pVolume);
		public _GetVolume GetVolume;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int _SetChannelVolumes(IntPtr me, UInt32 Channels, IntPtr pVolumes, UInt32 OperationSet);
		public _SetChannelVolumes SetChannelVolumes;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate void _GetChannelVolumes(IntPtr me, UInt32 Channels, IntPtr pVolumes);
		public _GetChannelVolumes GetChannelVolumes;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate int _SetOutputMatrix(IntPtr me, ref IXAudio2Voice pDestinationVoice, UInt32 SourceChannels,
			UInt32 DestinationChannels, IntPtr pLevelMatrix, UInt32 OperationSet);
		/// <summary>
		/// pLevelMatrix needs SourceChannels times DestinationChannels floats, as on the other
		/// voices.
		/// </summary>
		public _SetOutputMatrix SetOutputMatrix;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate void _GetOutputMatrix(IntPtr me, ref IXAudio2Voice pDestinationVoice, UInt32 SourceChannels,
			UInt32 DestinationChannels, IntPtr pLevelMatrix);
		public _GetOutputMatrix GetOutputMatrix;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate void _DestroyVoice(IntPtr me);
		/// <summary>
		/// As with the other voices, the me pointer must not be used after this call.
		/// </summary>
		public _DestroyVoice DestroyVoice;
	}
	#endregion
}
