using System;

namespace Zalnodor.Music.Player.XAudio2
{
    /// <summary>
    /// XAudio2のインターフェースで使う定数
    /// </summary>
    public class XAudio2Constants
    {
        /// <summary>
        /// Limits and flags mirror the native XAudio2 header values, so they must match it exactly
        /// when passed through interop.
        /// </summary>
        public const uint XAUDIO2_MAX_BUFFER_BYTES = 0x80000000;                // sizeof(BYTE)
        public const uint XAUDIO2_MAX_QUEUED_BUFFERS = 64;                      // Maximum submitted buffers/voice
        public const uint XAUDIO2_MAX_BUFFERS_SYSTEM = 2;                       // Maximum buffers allowed for system threads (Xbox 360 only)
        public const uint XAUDIO2_MAX_AUDIO_CHANNELS = 64;                      // Maximum channels in an audio stream, so we can avoid memory allocations
        public const uint XAUDIO2_MIN_SAMPLE_RATE = 1000;                       // Minimum audio sample rate supported
        public const uint XAUDIO2_MAX_SAMPLE_RATE = 200000;                     // Maximum audio sample rate supported
        public const float XAUDIO2_MAX_VOLUME_LEVEL = 16777216.0f;              // Maximum acceptable volume level (2^24)
        public const float XAUDIO2_MIN_FREQ_RATIO = (1 / 1024.0f);              // Minimum SetFrequencyRatio argument
        public const float XAUDIO2_MAX_FREQ_RATIO = 1024.0f;                    // Maximum MaxFrequencyRatio argument
        public const float XAUDIO2_DEFAULT_FREQ_RATIO = 2.0f;                   // Default MaxFrequencyRatio argument     
        public const float XAUDIO2_MAX_FILTER_ONEOVERQ = 1.5f;                  // Maximum XAUDIO2_FILTER_PARAMETERS.OneOverQ
        public const float XAUDIO2_MAX_FILTER_FREQUENCY = 1.0f;                 // Maximum XAUDIO2_FILTER_PARAMETERS.Frequency
        public const uint XAUDIO2_MAX_LOOP_COUNT = 254;                         // Maximum non-infinite XAUDIO2_BUFFER.LoopCount
        public const uint XAUDIO2_MAX_INSTANCES = 8;
        public const uint XAUDIO2_MAX_RATIO_TIMES_RATE_XMA_MONO = 600000;       // Max cumulative frequency ratio product for XMA mono
        public const uint XAUDIO2_MAX_RATIO_TIMES_RATE_XMA_MULTICHANNEL = 300000; // Max XMA MaxFrequencyRatio
        /// <summary>
        /// COMMIT_NOW and COMMIT_ALL share the value 0 but belong to different calls.
        /// </summary>
        public const uint XAUDIO2_COMMIT_NOW = 0;                               // Used in IXAudio2::CommitChanges
        public const uint XAUDIO2_COMMIT_ALL = 0;                               // Used in IXAudio2Voice::CommitChanges
        public const uint XAUDIO2_INVALID_OPSET = 0xFFFFFFFF;                   // Not allowed for OperationSet arguments
        public const uint XAUDIO2_NO_LOOP_REGION = 0;                           // Used in XAUDIO2_BUFFER.LoopCount
        /// <summary>
        /// 255 means loop forever; finite loop counts stop at XAUDIO2_MAX_LOOP_COUNT (254).
        /// </summary>
        public const uint XAUDIO2_LOOP_INFINITE = 255;                          // Used in XAUDIO2_BUFFER.LoopCount
        public const uint XAUDIO2_DEFAULT_CHANNELS = 0;                         // Used in CreateMasteringVoice
        public const uint XAUDIO2_DEFAULT_SAMPLERATE = 0;                       // Used in CreateMasteringVoice
        public const uint XAUDIO2_DEBUG_ENGINE = 0x0001;                        // Used in XAudio2Create
        public const uint XAUDIO2_VOICE_NOPITCH = 0x0002;                       // Used in IXAudio2::CreateSourceVoice
        public const uint XAUDIO2_VOICE_NOSRC = 0x0004;                         // Used in IXAudio2::CreateSourceVoice
        public const uint XAUDIO2_VOICE_USEFILTER = 0x0008;                     // Used in IXAudio2::CreateSource/SubmixVoice
        public const uint XAUDIO2_VOICE_MUSIC = 0x0010;
        public const uint XAUDIO2_PLAY_TAILS = 0x0020;                          // Used in IXAudio2SourceVoice::Stop
        public const uint XAUDIO2_END_OF_STREAM = 0x0040;                       // Used in XAUDIO2_VOICE_SENDS.Flags
        public const uint XAUDIO2_SEND_USEFILTER = 0x0080;                      // Used in XAUDIO2_VOICE_SENDS.Flags
        public const uint XAUDIO2_DEFAULT_FILTER_TYPE = 0;                      // Used in XAUDIO2_FILTER_PARAMETERS.Type
        public const float XAUDIO2_DEFAULT_FILTER_FREQUENCY = 1.0f;             // Used when setting XAUDIO2_FILTER_PARAMETERS directly
        public const float XAUDIO2_DEFAULT_FILTER_ONEOVERQ = 1.0f;              // Used when setting XAUDIO2_FILTER_PARAMETERS directly
        public const uint XAUDIO2_QUANTUM_NUMERATOR = 1;                        // Used in IXAudio2::GetPerformanceData
        public const uint XAUDIO2_QUANTUM_DENOMINATOR = 100;                    // Used in IXAudio2::GetPerformanceData
        /// <summary>
        /// Derived value: 1000 * 1 / 100 gives a quantum of 10 ms.
        /// </summary>
        public const float XAUDIO2_QUANTUM_MS = (1000.0f * XAUDIO2_QUANTUM_NUMERATOR / XAUDIO2_QUANTUM_DENOMINATOR); // Length of an audio quantum in ms
        public const uint FACILITY_XAUDIO2 = 0x896;
        /// <summary>
        /// HRESULT layout: severity bit 0x80000000, facility 0x896 shifted into bits 16 and up,
        /// then the code; this one yields 0x88960001.
        /// </summary>
        public const uint XAUDIO2_E_INVALID_CALL = (0x80000000 | (uint)((int)FACILITY_XAUDIO2 << 16) | 0x001); // An API call or one of its arguments was illegal
        public const uint XAUDIO2_E_XMA_DECODER_ERROR = (0x80000000 | (uint)((int)FACILITY_XAUDIO2 << 16) | 0x002); // The XMA hardware suffered an unrecoverable error
        public const uint XAUDIO2_E_XAPO_CREATION_FAILED = (0x80000000 | (uint)((int)FACILITY_XAUDIO2 << 16) | 0x003); // XAudio2 couldn't create a XAPO effect
        public const uint XAUDIO2_E_DEVICE_INVALIDATED = (0x80000000 | (uint)((int)FACILITY_XAUDIO2 << 16) | 0x004); // An audio device became unusable

        /// <summary>
        /// Log levels are single bits so they can be OR-combined into one mask.
        /// </summary>
        public const uint XAUDIO2_LOG_ERRORS = 0x0001;                          // For handled errors with serious effects.
        public const uint XAUDIO2_LOG_WARNINGS = 0x0002;                        // For handled errors that may be recoverable.
        public const uint XAUDIO2_LOG_INFO = 0x0004;                            // Informational chit-chat (e.g. state changes).
        public const uint XAUDIO2_LOG_DETAIL = 0x0008;                          // More detailed chit-chat.
        public const uint XAUDIO2_LOG_API_CALLS = 0x0010;                       // Public API function entries and exits.
        public const uint XAUDIO2_LOG_FUNC_CALLS = 0x0020;                      // Internal function entries and exits.
        public const uint XAUDIO2_LOG_TIMING = 0x0040;                          // Delays detected and other timing data.
        public const uint XAUDIO2_LOG_LOCKS = 0x0080;                           // Usage of critical sections and mutexes.
        public const uint XAUDIO2_LOG_MEMORY = 0x0100;                          // Memory heap usage information.
        public const uint XAUDIO2_LOG_STREAMING = 0x1000;                       // Audio streaming information.
        
        public const ushort WAVE_FORMAT_PCM = 0x0001;                           // Pulse Code Modulation
        public const ushort WAVE_FORMAT_EXTENSIBLE = 0xFFFE;                    // Extensible

        #region Public関数
        /// <summary>
        /// 処理成功の判定
        /// </summary>
        /// <param name="result">処理結果</param>
        /// <returns>true：成功、false：失敗</returns>
        public static bool IsSuccess(int result)
        {
            // HRESULT convention: zero and positive values (including S_FALSE) count as success,
            // only negative values with the high bit set are failures.
            return result >= 0;
        }
        #endregion // Public関数

    }
}
