/*
 * Managed mirrors of XAudio2's native structures, enums and function tables, kept beside the
 * player's own state and preparation types, so the native audio engine can be driven through
 * platform invoke. Each function table is a struct of delegate fields whose declaration order is
 * their slot order. Every delegate takes the native object pointer as its first argument, because
 * a call through a table has no implicit this. The data structs use sequential layout, so field
 * order and packing decide the byte offsets the native side reads. The pContext each queued buffer
 * carries comes back to the callback table as pBufferContext.
 */
using System;
using System.Runtime.InteropServices;
using Zalnodor.Music.Types;

namespace Zalnodor.Music.Player.XAudio2
{
    /// <summary> PCM情報 </summary>
    public struct PCM_DATA_INFO
    {
        /// <summary> PCM </summary>
        public byte[]   pcmData;
        /// <summary> ポジション </summary>
        public uint    position;
        /// <summary> 最終フラグ </summary>
        public bool    isLast;
    }

    /// <summary> サビ情報 </summary>
    public struct SABI_INFO
    {
        /// <summary> 開始位置 </summary>
        public uint Start;
        /// <summary> 長さ </summary>
        public uint Duration;
    }

    /// <summary> 再生情報 </summary>
    public struct PLAY_INFO
    {
        /// <summary> 再生時間 </summary>
        public uint playingTime;
        /// <summary> 総再生時間 </summary>
        public uint duration;
        /// <summary> ミュートフラグ </summary>
        public bool isMute;
        /// <summary> ボリューム </summary>
        public uint volume;
        /// <summary> 再生状態 </summary>
        public PLAY_STATUS status;
    }

    /// <summary>
    /// スレッドステータス
    /// </summary>
    public enum THREAD_STATUS
    {
        /// <summary> スレッド開始 </summary>
        THREAD_STATUS_START,
        /// <summary> スレッド終了 </summary>
        THREAD_STATUS_END,
    }

    /// <summary>
    /// プレイヤーステータス
    /// </summary>
    public enum MUSIC_PLAYER_STATUS
    {
        /// <summary> 初期化前 </summary>
        UNINITIALIZED = 0,
        /// <summary> 状態なし（初期化前と同じ値） </summary>
        NONE = UNINITIALIZED,
        /// <summary> 最初のファイル情報待ち </summary>
        WAIT_FIRST_FILE_INFO = 1,
        /// <summary> 再生準備完了 </summary>
        IDLE = 2,
        /// <summary> デコーダ準備待機 </summary>
        WAIT_PREPERATION_DECODER = 3,
        /// <summary> XAUDIO2 使用不能 </summary>
        XAUDIO2_FAILED = -1
    }

    /// <summary>
    /// 再生準備タイプ
    /// </summary>
    public enum PPREPARATION_TYPE : uint
    {
        /// <summary> ファイル変更 </summary>
        PREPARATION_TYPE_FILE_CHANGE = 0,
        /// <summary> 準備完了・デコード可（ファイル変更直後と同じ値） </summary>
        PREPARATION_TYPE_IDLE = PREPARATION_TYPE_FILE_CHANGE,
        /// <summary> 再生位置変更 </summary>
        PREPARATION_TYPE_POSITION_CHANGE = 1,
        /// <summary> ファイル変更エラー </summary>
        PREPARATION_TYPE_FILE_CHANGE_ERROR = 2,
        /// <summary> 再生位置変更エラー </summary>
        PREPARATION_TYPE_POSITION_CHANGE_ERROR = 3,
        /// <summary> 無効値 </summary>
        INVALID = 0xFFffFFff
    }

    /// <summary>
    /// 再生準備情報
    /// </summary>
    public struct PREPARATION_INFO
    {
        /// <summary> 準備タイプ </summary>
        public PPREPARATION_TYPE    type;
        /// <summary> チャンネル </summary>
        public uint     channel;
        /// <summary> サンプリングビット </summary>
        public uint     bitsPerSample;
        /// <summary> サンプリングレート </summary>
        public uint     samplingRate;
        /// <summary> 長さ </summary>
        public uint     duration;
    };

    /// <summary>
    /// プレイ状態
    /// </summary>
    public enum PLAY_STATUS
    {
        /// <summary> 再生 </summary>
        PLAY            = 0,
        /// <summary> サビ再生 </summary>
        SABI_PLAY       = 1,
        /// <summary> ポーズ </summary>
        PAUSE           = 2,
        /// <summary> ストップ </summary>
        STOP            = 3,
        /// <summary> 再生完了 </summary>
        END             = 4,
        /// <summary> 無効値 </summary>
        INVALID         = -1,
    };

    /// <summary> ボイス関数テーブル </summary>
    public struct IXAudio2Voice
    {
        /// <summary>
        /// The fields follow the native voice table slot by slot, starting at GetVoiceDetails
        /// because this table has no IUnknown methods ahead of it. Moving a field makes it receive
        /// another slot's function pointer.
        /// </summary>
        public _GetVoiceDetails GetVoiceDetails;
        public _SetOutputVoices SetOutputVoices;
        public _SetEffectChain SetEffectChain;
        public _EnableEffect EnableEffect;
        public _DisableEffect DisableEffect;
        public _GetEffectState GetEffectState;
        public _SetEffectParameters SetEffectParameters;
        public _GetEffectParameters GetEffectParameters;
        public _SetFilterParameters SetFilterParameters;
        public _GetFilterParameters GetFilterParameters;
        public _SetOutputFilterParameters SetOutputFilterParameters;
        public _GetOutputFilterParameters GetOutputFilterParameters;
        public _SetVolume SetVolume;
        public _GetVolume GetVolume;
        public _SetChannelVolumes SetChannelVolumes;
        public _GetChannelVolumes GetChannelVolumes;
        public _SetOutputMatrix SetOutputMatrix;
        public _GetOutputMatrix GetOutputMatrix;
        /// <summary>
        /// This is the last slot. Here the field name carries the underscore and the delegate type,
        /// DestroyVoice, does not, which is the reverse of every other slot.
        /// </summary>
        public DestroyVoice _DestroyVoice;

        /// <summary>
        /// Every delegate here is StdCall and takes me, the voice the call acts on. The int results
        /// are HRESULTs, where a negative value means failure.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void DestroyVoice(IntPtr me);
        /// <summary>
        /// EffectIndex is a position in the chain given to SetEffectChain. OperationSet 0 applies
        /// the change at once; any other value holds it until the engine commits that operation
        /// set.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _DisableEffect(IntPtr me, uint EffectIndex, uint OperationSet);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _EnableEffect(IntPtr me, uint EffectIndex, uint OperationSet);
        /// <summary>
        /// pVolumes must point to Channels floats that the caller allocates; the voice writes one
        /// volume into each.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void _GetChannelVolumes(IntPtr me, uint Channels, IntPtr pVolumes);
        /// <summary>
        /// pParameters points to a caller buffer of ParametersByteSize bytes, which receives the
        /// effect's parameter block.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _GetEffectParameters(IntPtr me, uint EffectIndex, IntPtr pParameters, uint ParametersByteSize);
        /// <summary>
        /// The flag is marshalled as a four-byte BOOL, which receives whether the effect at
        /// EffectIndex is enabled.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void _GetEffectState(IntPtr me, uint EffectIndex, [MarshalAs(UnmanagedType.Bool)] ref bool pEnable);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void _GetFilterParameters(IntPtr me, ref XAUDIO2_FILTER_PARAMETERS pParameters);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void _GetOutputFilterParameters(IntPtr me, ref IXAudio2Voice pDestinationVoice, ref XAUDIO2_FILTER_PARAMETERS pParameters);
        /// <summary>
        /// pLevelMatrix holds SourceChannels × DestinationChannels floats, one level per pair. For
        /// 2 source and 6 destination channels the buffer needs 12 floats, which is 48 bytes.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void _GetOutputMatrix(IntPtr me, ref IXAudio2Voice pDestinationVoice, uint SourceChannels, uint DestinationChannels, IntPtr pLevelMatrix);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void _GetVoiceDetails(IntPtr me, ref XAUDIO2_VOICE_DETAILS pVoiceDetails);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void _GetVolume(IntPtr me, ref float pVolume);
        /// <summary>
        /// pVolumes holds one float per channel, Channels in all, with the same meaning as the
        /// single value given to SetVolume.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _SetChannelVolumes(IntPtr me, uint Channels, IntPtr pVolumes, uint OperationSet);
        /// <summary>
        /// The EffectCount descriptors pointed to by pEffectChain replace the voice's whole chain.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _SetEffectChain(IntPtr me, ref XAUDIO2_EFFECT_CHAIN pEffectChain);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _SetEffectParameters(IntPtr me, uint EffectIndex, IntPtr pParameters, uint ParametersByteSize, uint OperationSet);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _SetFilterParameters(IntPtr me, ref XAUDIO2_FILTER_PARAMETERS pParameters, uint OperationSet);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _SetOutputFilterParameters(IntPtr me, ref IXAudio2Voice pDestinationVoice, ref XAUDIO2_FILTER_PARAMETERS pParameters, uint OperationSet);
        /// <summary>
        /// The matrix has the same shape as in GetOutputMatrix, and OperationSet works as it does
        /// for the effect calls.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _SetOutputMatrix(IntPtr me, ref IXAudio2Voice pDestinationVoice, uint SourceChannels, uint DestinationChannels, IntPtr pLevelMatrix, uint OperationSet);
        /// <summary>
        /// pSendList names the voices this voice outputs to, as a count plus an array of send
        /// descriptors.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _SetOutputVoices(IntPtr me, ref XAUDIO2_VOICE_SENDS pSendList);
        /// <summary>
        /// Volume multiplies amplitude: 1.0 leaves the signal unchanged, 0.5 halves it and 0
        /// silences it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _SetVolume(IntPtr me, float Volume, uint OperationSet);
    }

    /// <summary> ボイスコールバック関数テーブル </summary>
    public struct IXAudio2VoiceCallback
    {
        /// <summary>
        /// The callbacks are in native slot order, and XAudio2 calls them on its own processing
        /// thread. Each delegate must stay referenced from managed code for as long as the native
        /// side holds the table, or the garbage collector can collect it while native code still
        /// holds the pointer.
        /// </summary>
        public _OnVoiceProcessingPassStart OnVoiceProcessingPassStart;
        public _OnVoiceProcessingPassEnd OnVoiceProcessingPassEnd;
        /// <summary>
        /// This runs after the buffer flagged as end of stream has finished playing.
        /// </summary>
        public _OnStreamEnd OnStreamEnd;
        /// <summary>
        /// pBufferContext is the pContext of the XAUDIO2_BUFFER that is starting or ending, which
        /// is how a handler tells buffers apart. After OnBufferEnd, that buffer's audio memory may
        /// be released.
        /// </summary>
        public _OnBufferStart OnBufferStart;
        public _OnBufferEnd OnBufferEnd;
        public _OnLoopEnd OnLoopEnd;
        /// <summary>
        /// Error is the HRESULT of the failure raised while processing the buffer named by
        /// pBufferContext.
        /// </summary>
        public _OnVoiceError OnVoiceError;

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void _OnBufferEnd(IntPtr me, IntPtr pBufferContext);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void _OnBufferStart(IntPtr me, IntPtr pBufferContext);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void _OnLoopEnd(IntPtr me, IntPtr pBufferContext);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void _OnStreamEnd(IntPtr me);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void _OnVoiceError(IntPtr me, IntPtr pBufferContext, int Error);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void _OnVoiceProcessingPassEnd(IntPtr me);
        /// <summary>
        /// BytesRequired is how many bytes the voice still needs queued for this pass to avoid
        /// starving; 0 means enough data is already queued.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void _OnVoiceProcessingPassStart(IntPtr me, uint BytesRequired);
    }

    /// <summary>
    /// Pack = 2 keeps the struct at 18 bytes (2+2+4+4+2+2+2) with no tail padding. Default
    /// alignment would round it to 20 bytes and shift the fields that follow it in
    /// WAVEFORMATEXTENSIBLE.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct WAVEFORMATEX
    {
        public ushort wFormatTag;
        public ushort nChannels;
        public uint nSamplesPerSec;
        public uint nAvgBytesPerSec;
        /// <summary>
        /// For PCM, nBlockAlign = nChannels × wBitsPerSample / 8 and nAvgBytesPerSec =
        /// nSamplesPerSec × nBlockAlign. With 2 channels, 16 bits and 44100 Hz, these are 4 and
        /// 176400.
        /// </summary>
        public ushort nBlockAlign;
        public ushort wBitsPerSample;
        /// <summary>
        /// cbSize counts the bytes that follow this header: 0 for plain PCM, and 22 when the header
        /// starts a WAVEFORMATEXTENSIBLE.
        /// </summary>
        public ushort cbSize;
    }

    /// <summary>
    /// Format fills bytes 0–17, Samples starts at 18, dwChannelMask at 20 and SubFormat at 24,
    /// which gives 40 bytes in all. The header's cbSize must therefore be 40 − 18 = 22.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct WAVEFORMATEXTENSIBLE
    {
        public WAVEFORMATEX Format;
        public SAMPLES Samples;
        public uint dwChannelMask;
        public Guid SubFormat;

        /// <summary>
        /// All three fields share offset 0, so this is a two-byte union, and the format decides
        /// which name applies; for PCM it is wValidBitsPerSample.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct SAMPLES
        {
            [FieldOffset(0)]
            public ushort wValidBitsPerSample;
            [FieldOffset(0)]
            public ushort wSamplesPerBlock;
            [FieldOffset(0)]
            public ushort wReserved;
        }
    }

    public struct XAUDIO2_BUFFER
    {
        /// <summary>
        /// When the end-of-stream flag is set here, the voice reports OnStreamEnd after this
        /// buffer.
        /// </summary>
        public uint Flags;
        public uint AudioBytes;
        /// <summary>
        /// The memory must stay valid and must not move until OnBufferEnd reports this buffer, so a
        /// managed array given here has to stay pinned until then.
        /// </summary>
        public IntPtr pAudioData;
        /// <summary>
        /// PlayBegin and PlayLength count samples, not bytes; a PlayLength of 0 plays from
        /// PlayBegin to the end of the data.
        /// </summary>
        public uint PlayBegin;
        public uint PlayLength;
        public uint LoopBegin;
        public uint LoopLength;
        /// <summary>
        /// LoopBegin and LoopLength are also in samples, and a LoopCount of 0 means the buffer does
        /// not loop.
        /// </summary>
        public uint LoopCount;
        /// <summary>
        /// The voice hands this value back unchanged as pBufferContext in the buffer callbacks.
        /// </summary>
        public IntPtr pContext;
    }

    public struct XAUDIO2_BUFFER_WMA
    {
        /// <summary>
        /// This points to PacketCount uint values, each the cumulative decoded byte count up to the
        /// end of that packet.
        /// </summary>
        public IntPtr pDecodedPacketCumulativeBytes;
        public uint PacketCount;
    }

    public struct XAUDIO2_DEBUG_CONFIGURATION
    {
        public uint TraceMask;
        public uint BreakMask;
        /// <summary>
        /// Each flag is marshalled as a four-byte BOOL so that the field offsets match the native
        /// struct.
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)]
        public bool LogThreadID;
        [MarshalAs(UnmanagedType.Bool)]
        public bool LogFileline;
        [MarshalAs(UnmanagedType.Bool)]
        public bool LogFunctionName;
        [MarshalAs(UnmanagedType.Bool)]
        public bool LogTiming;
    }

    /// <summary>
    /// With CharSet.Unicode, each 256-char ByValArray is stored inline as 512 bytes. The text ends
    /// at the first '\0', so the arrays need trimming before use as strings.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct XAUDIO2_DEVICE_DETAILS
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public char[] DeviceID;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public char[] DisplayName;
        public XAUDIO2_DEVICE_ROLE Role;
        public WAVEFORMATEXTENSIBLE OutputFormat;
    }

    public enum XAUDIO2_DEVICE_ROLE : uint
    {
        NotDefaultDevice = 0x0,
        DefaultConsoleDevice = 0x1,
        DefaultMultimediaDevice = 0x2,
        DefaultCommunicationsDevice = 0x4,
        DefaultGameDevice = 0x8,
        /// <summary>
        /// GlobalDefaultDevice is 0xF, the OR of the four role bits 1|2|4|8.
        /// </summary>
        GlobalDefaultDevice = 0xF,
        /// <summary>
        /// 0xFFFFFFF0 is the complement of 0xF, so it sets every bit outside the four roles.
        /// </summary>
        InvalidDeviceRole = 0xFFFFFFF0,
    }

    public struct XAUDIO2_EFFECT_CHAIN
    {
        public uint EffectCount;
        /// <summary>
        /// This points to EffectCount contiguous XAUDIO2_EFFECT_DESCRIPTOR entries.
        /// </summary>
        public IntPtr pEffectDescriptors;
    }

    public struct XAUDIO2_EFFECT_DESCRIPTOR
    {
        /// <summary>
        /// The effect object crosses as an IUnknown interface pointer.
        /// </summary>
        [MarshalAs(UnmanagedType.IUnknown)]
        public object pEffect;
        [MarshalAs(UnmanagedType.Bool)]
        public bool InitialState;
        public uint OutputChannels;
    }

    public struct XAUDIO2_FILTER_PARAMETERS
    {
        public XAUDIO2_FILTER_TYPE Type;
        /// <summary>
        /// Frequency is not in Hz but the radian value 2·sin(π·f/sampleRate); 1000 Hz at 48000 Hz
        /// gives about 0.1308. OneOverQ is 1/Q, so a Q of 0.707 gives about 1.414.
        /// </summary>
        public float Frequency;
        public float OneOverQ;
    }

    public enum XAUDIO2_FILTER_TYPE
    {
        LowPassFilter = 0,
        BandPassFilter = 1,
        HighPassFilter = 2,
        NotchFilter = 3,
    }

    public struct XAUDIO2_PERFORMANCE_DATA
    {
        /// <summary>
        /// Dividing AudioCyclesSinceLastQuery by TotalCyclesSinceLastQuery gives the share of CPU
        /// time that audio used since the last query.
        /// </summary>
        public ulong AudioCyclesSinceLastQuery;
        public ulong TotalCyclesSinceLastQuery;
        public uint MinimumCyclesPerQuantum;
        public uint MaximumCyclesPerQuantum;
        public uint MemoryUsageInBytes;
        public uint CurrentLatencyInSamples;
        public uint GlitchesSinceEngineStarted;
        public uint ActiveSourceVoiceCount;
        public uint TotalSourceVoiceCount;
        public uint ActiveSubmixVoiceCount;
        public uint ActiveResamplerCount;
        public uint ActiveMatrixMixCount;
        public uint ActiveXmaSourceVoices;
        public uint ActiveXmaStreams;
    }

    /// <summary>
    /// ProcessorN is bit N−1, so Processor5 = 1 &lt;&lt; 4 = 0x10. XAUDIO2_ANY_PROCESSOR sets all
    /// 32 bits.
    /// </summary>
    public enum XAUDIO2_PROCESSOR : uint
    {
        Processor1 = 0x00000001,
        Processor2 = 0x00000002,
        Processor3 = 0x00000004,
        Processor4 = 0x00000008,
        Processor5 = 0x00000010,
        Processor6 = 0x00000020,
        Processor7 = 0x00000040,
        Processor8 = 0x00000080,
        Processor9 = 0x00000100,
        Processor10 = 0x00000200,
        Processor11 = 0x00000400,
        Processor12 = 0x00000800,
        Processor13 = 0x00001000,
        Processor14 = 0x00002000,
        Processor15 = 0x00004000,
        Processor16 = 0x00008000,
        Processor17 = 0x00010000,
        Processor18 = 0x00020000,
        Processor19 = 0x00040000,
        Processor20 = 0x00080000,
        Processor21 = 0x00100000,
        Processor22 = 0x00200000,
        Processor23 = 0x00400000,
        Processor24 = 0x00800000,
        Processor25 = 0x01000000,
        Processor26 = 0x02000000,
        Processor27 = 0x04000000,
        Processor28 = 0x08000000,
        Processor29 = 0x10000000,
        Processor30 = 0x20000000,
        Processor31 = 0x40000000,
        Processor32 = 0x80000000,
        XAUDIO2_ANY_PROCESSOR = 0xFFFFFFFF,
        XAUDIO2_DEFAULT_PROCESSOR = XAUDIO2_ANY_PROCESSOR,
    }

    public struct XAUDIO2_SEND_DESCRIPTOR
    {
        public uint Flags;
        /// <summary>
        /// This is the native pointer of the destination voice, not a managed voice struct.
        /// </summary>
        public IntPtr pOutputVoice;
    }

    public struct XAUDIO2_VOICE_DETAILS
    {
        public uint CreationFlags;
        public uint InputChannels;
        public uint InputSampleRate;
    }

    public struct XAUDIO2_VOICE_SENDS
    {
        /// <summary>
        /// pSends points to SendCount contiguous XAUDIO2_SEND_DESCRIPTOR entries.
        /// </summary>
        public uint SendCount;
        public IntPtr pSends;
    }

    public struct XAUDIO2_VOICE_STATE
    {
        /// <summary>
        /// pCurrentBufferContext is the pContext of the buffer now playing, BuffersQueued includes
        /// that buffer, and SamplesPlayed counts samples since the voice started.
        /// </summary>
        public IntPtr pCurrentBufferContext;
        public uint BuffersQueued;
        public ulong SamplesPlayed;
    }

    public struct XAudio2EngineCallback
    {
        /// <summary>
        /// A native object's first field is the pointer to its function table, so this struct is a
        /// one-field view of such an object and is one pointer in size: 8 bytes in a 64-bit
        /// process.
        /// </summary>
        public IntPtr lpVtbl;
    }

    /// <summary>
    /// These view structs share one layout and differ only in name, which keeps the engine, each
    /// kind of voice and the callbacks as distinct types.
    /// </summary>
    public struct XAudio2MasteringVoice
    {
        public IntPtr lpVtbl;
    }

    public struct XAudio2SourceVoice
    {
        public IntPtr lpVtbl;
    }

    public struct XAudio2SubmixVoice
    {
        public IntPtr lpVtbl;
    }

    public struct XAudio2Voice
    {
        public IntPtr lpVtbl;
    }

    public struct XAudio2VoiceCallback
    {
        public IntPtr lpVtbl;
    }
}
