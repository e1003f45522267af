/*
 * Wraps the XAudio2 COM engine for playing PCM: it creates the engine, one mastering voice and one
 * source voice, and feeds the source voice from a ring of six native buffers. The engine and voice
 * callbacks are hand-built native vtables, whose slots are marshalled delegates, placed in
 * unmanaged memory so that XAudio2 can call back into managed code. The call order is initialize,
 * then readyXAudio2, then createSourceVoice, then setPcm and setStart, with setPause, setStop and
 * getState usable while playing. Volume is kept in _volume and applied only once the voice has
 * started; finalize frees the native memory last.
 */
using System;
using System.Runtime.InteropServices;
using Zalnodor.Music.Types;
using Zalnodor.Utility;

namespace Zalnodor.Music.Player.XAudio2
{
	/// <summary>
	/// XAudio2こっち側ラッパー
	/// </summary>
	class XAudio2Wrapper
	{
		/// <summary>
		/// Engine COM object; null before setupXAudio2 and after resetXAudio2, which is what
		/// readyXAudio2 checks.
		/// </summary>
		private IXAudio2 _xaudio2;

		/// <summary>
		/// Native voice pointer, with _masterVoiceIF holding the vtable read from it; each call
		/// passes the pointer back as the "this" argument.
		/// </summary>
		private IntPtr _masterVoice = IntPtr.Zero;
		private IXAudio2MasteringVoice _masterVoiceIF;

		private IntPtr _sourceVoice = IntPtr.Zero;
		private IXAudio2SourceVoice _sourceVoiceIF;

		private IntPtr _sourceVoiceCallback = IntPtr.Zero;
		private IXAudio2VoiceCallback _sourceVoiceCallbackIf;

		private IntPtr _engineCallback = IntPtr.Zero;
		private IXAudio2EngineCallback _engineCallbackIf;

		/// <summary>
		/// Six native PCM slots used in rotation by setPcm, so up to six submitted buffers can stay
		/// queued at once without sharing memory.
		/// </summary>
		private IntPtr[] _pcmBuffer = new IntPtr[6];
		/// <summary>
		/// Bytes per slot; it is 0 until allocatePCMBuffer runs, so setPcm rejects all non-empty
		/// data before a source voice exists.
		/// </summary>
		private uint _pcmBufferSize = 0;
		private int  _bufferCounter = 0;

		public struct XAUDIO2_BUFFER_CONTEXT
		{
			public IntPtr   buffer;
			public uint position;
		}

		/// <summary>
		/// True only between a successful Start and a successful Stop; setVolume uses it to decide
		/// whether to apply a value now or leave it for setStart.
		/// </summary>
		private bool _isSourceVoiceStarting = false;
		/// <summary>
		/// Last requested volume on the 0 to 100 scale; values above 100 are clamped to 1.0 only
		/// when applied.
		/// </summary>
		private uint _volume = 0;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public XAudio2Wrapper() {}

		/// <summary>
		/// 初期化（メインスレッドで実行する
		/// </summary>
		public void initialize(IXAudio2EngineCallback._OnCriticalError onCriticalError, IXAudio2VoiceCallback._OnBufferEnd onBufferEnd)
		{
			// The callbacks must be built before setupXAudio2, because RegisterForCallbacks passes
			// _engineCallback, which would still be zero otherwise.
			setupEngineCallback(onCriticalError);
			setupSourceVoiceCallback(onBufferEnd);
			setupPcmBuffer();
			setupXAudio2();
		}

		/// <summary>
		/// XAudio2初期化
		/// </summary>
		private void setupXAudio2()
		{
			try{
				// A COMException is reported as a library import error and any other failure as
				// unknown, so callers can tell a missing runtime apart from other errors.
				_xaudio2 = new XAudio2Importer() as IXAudio2;
			}catch(COMException){
				throw new Types.PlayerException( "Importing of IXAudio2 failed", PlayerException.Reason.LIB_IMPORT_ERROR );
			}catch(Exception){
				throw new Types.PlayerException( "Importing of IXAudio2 failed", PlayerException.Reason.UNKNOWN_ERROR );
			}
			// Flags 0 with any processor; a failing HRESULT becomes a PlayerException rather than
			// a logged error, because nothing can play without the engine.
			int result = _xaudio2.Initialize( 0, XAUDIO2_PROCESSOR.XAUDIO2_ANY_PROCESSOR );
			if(!XAudio2Constants.IsSuccess(result)){
				throw new Types.PlayerException( "IXAudio2::Initialize()", PlayerException.Reason.OPERATION_ERROR );
			}
			result = _xaudio2.RegisterForCallbacks( _engineCallback );
			if(!XAudio2Constants.IsSuccess(result)){
				throw new Types.PlayerException( "IXAudio2::RegisterForCallbacks()", PlayerException.Reason.OPERATION_ERROR );
			}
		}

		#region Dummy Handler for callback event
		private void dummyProcessingPassStart( IntPtr me )
		{
		}

		private void dummyProcessingPassEnd( IntPtr me )
		{
		}

		private void dummyVoiceProcessingPassStart( IntPtr me, UInt32 BytesRequired )
		{
		}

		private void dummyVoiceProcessingPassEnd( IntPtr me )
		{
		}

		private void dummyStreamEnd( IntPtr me )
		{
		}

		private void dummyBufferStart( IntPtr me, IntPtr pBufferContext )
		{
		}

		private void dummyLoopEnd( IntPtr me, IntPtr pBufferContext )
		{
		}

		private void dummyVoiceError( IntPtr me, IntPtr pBufferContext, int Error )
		{
		}
		#endregion

		/// <summary>
		/// エンジンコールバック設定
		/// </summary>
		private void setupEngineCallback( IXAudio2EngineCallback._OnCriticalError onCriticalError )
		{
			// コールバック関数用の領域確保
			_engineCallback = Marshal.AllocHGlobal( (IntPtr.Size + Marshal.SizeOf(typeof(IXAudio2EngineCallback))) );

			// コールバック関数ポインタ設定
			XAudio2EngineCallback cb;
			// Layout is one pointer-sized slot followed by the vtable struct; the slot points just
			// past itself, so native code sees an object whose first field is its vtable pointer,
			// and that object pointer comes back as the "me" argument.
			cb.lpVtbl = (IntPtr)_engineCallback + IntPtr.Size;
			// 配置
			Marshal.StructureToPtr( (object)cb, _engineCallback, false );

			// メソッドハンドラ設定
			_engineCallbackIf.OnProcessingPassStart = new IXAudio2EngineCallback._OnProcessingPassStart( dummyProcessingPassStart );
			// The delegates stay referenced from this field for as long as the wrapper is
			// reachable, which keeps the function pointers written into native memory backed by
			// live delegates.
			_engineCallbackIf.OnProcessingPassEnd   = new IXAudio2EngineCallback._OnProcessingPassEnd(   dummyProcessingPassEnd );
			_engineCallbackIf.OnCriticalError       = onCriticalError;
			// The vtable is written after all delegates are set, because StructureToPtr captures
			// the function pointers at this moment and later field changes do not reach native
			// memory.
			Marshal.StructureToPtr( _engineCallbackIf, (IntPtr)_engineCallback + IntPtr.Size, false );
		}

		private void freeEngineCallback()
		{
			if(_engineCallback != IntPtr.Zero){
				Marshal.FreeHGlobal( _engineCallback );
				_engineCallback = IntPtr.Zero;
			}
		}

		/// <summary>
		/// ソースボイスコールバック設定
		/// </summary>
		private void setupSourceVoiceCallback( IXAudio2VoiceCallback._OnBufferEnd onBufferEnd )
		{
			// コールバック関数用の領域確保
			_sourceVoiceCallback = Marshal.AllocHGlobal( (IntPtr.Size + Marshal.SizeOf(typeof(IXAudio2VoiceCallback))) );

			// コールバック関数ポインタ設定
			XAudio2VoiceCallback cb;
			// Same self-pointing layout as the engine callback; only OnBufferEnd is supplied by
			// the caller and every other slot is a no-op.
			cb.lpVtbl = (IntPtr)_sourceVoiceCallback + IntPtr.Size;
			// 配置
			Marshal.StructureToPtr( (object)cb, _sourceVoiceCallback, false );

			// メソッドハンドラ設定
			_sourceVoiceCallbackIf.OnVoiceProcessingPassStart = new IXAudio2VoiceCallback._OnVoiceProcessingPassStart(	dummyVoiceProcessingPassStart );
			_sourceVoiceCallbackIf.OnVoiceProcessingPassEnd   = new IXAudio2VoiceCallback._OnVoiceProcessingPassEnd(	dummyVoiceProcessingPassEnd );
			_sourceVoiceCallbackIf.OnStreamEnd                = new IXAudio2VoiceCallback._OnStreamEnd(					dummyStreamEnd );
			_sourceVoiceCallbackIf.OnBufferStart              = new IXAudio2VoiceCallback._OnBufferStart(				dummyBufferStart );
			_sourceVoiceCallbackIf.OnLoopEnd                  = new IXAudio2VoiceCallback._OnLoopEnd(					dummyLoopEnd );
			_sourceVoiceCallbackIf.OnVoiceError               = new IXAudio2VoiceCallback._OnVoiceError(				dummyVoiceError );
			_sourceVoiceCallbackIf.OnBufferEnd                = onBufferEnd;
			Marshal.StructureToPtr( _sourceVoiceCallbackIf, (IntPtr)_sourceVoiceCallback + IntPtr.Size, false );
		}

		private void freeSourceVoiceCallback()
		{
			if(_sourceVoiceCallback != IntPtr.Zero){
				Marshal.FreeHGlobal( _sourceVoiceCallback );
				_sourceVoiceCallback = IntPtr.Zero;
			}
		}

		/// <summary>
		/// 再生PCM出力用バッファを確保
		/// </summary>
		private void setupPcmBuffer()
		{
			// Only clears the slots; real allocation waits for createSourceVoice, once the format
			// fixes the size.
			for(int i=0; i<_pcmBuffer.Length; i++){
				_pcmBuffer[i] = IntPtr.Zero;
			}
			_pcmBufferSize = 0;
		}

		private void freePCMBuffer()
		{
			for(int i=0; i<_pcmBuffer.Length; i++){
				if(_pcmBuffer[i] != IntPtr.Zero){
					Marshal.FreeHGlobal( _pcmBuffer[i] );
					_pcmBuffer[i] = IntPtr.Zero;
				}
			}
			_pcmBufferSize = 0;
		}

		private void allocatePCMBuffer( uint size )
		{
			for(int i=0; i<_pcmBuffer.Length; i++){
				// Every slot gets the same size, so a single _pcmBufferSize check in setPcm covers
				// whichever slot is current.
				_pcmBuffer[i] = Marshal.AllocHGlobal( (int)size );
			}
			_pcmBufferSize = size;
		}

		/// <summary>
		/// 終了処理
		/// </summary>
		public void finalize()
		{
			// Teardown runs first because resetXAudio2 unregisters _engineCallback and destroys
			// the source voice that uses _sourceVoiceCallback; freeing those blocks earlier would
			// hand the engine freed memory.
			resetXAudio2();
			freeEngineCallback();
			freeSourceVoiceCallback();
			freePCMBuffer();
		}
		private void resetXAudio2()
		{
			// Voices are destroyed before the engine is stopped and released, source before
			// mastering.
			deleteVoice();
			if(_masterVoice != IntPtr.Zero){
				_masterVoiceIF.DestroyVoice( _masterVoice );
				_masterVoice = IntPtr.Zero;
			}
			if(_xaudio2 != null){
				_xaudio2.StopEngine();
				_xaudio2.UnregisterForCallbacks( _engineCallback );

				int count = 0;
				while(true){
					// Releases repeatedly until the runtime wrapper's count reaches 0, giving up
					// after 100 calls.
					if(Marshal.ReleaseComObject( _xaudio2 ) == 0){
						break;
					}
					count++;
					if(count >= 100){
						break;
					}
				}
				_xaudio2 = null;
			}

		}
		/// <summary>
		/// リセット
		/// </summary>
		public void reset()
		{
			// The callback memory and PCM buffers survive, but both voices are destroyed, so
			// IsReady becomes false and readyXAudio2 and createSourceVoice have to run again.
			resetXAudio2();
			setupXAudio2();
		}

		#region MasteringVoice設定
		/// <summary>
		/// MASTERING VOICEが出来上がってるかどうか
		/// </summary>
		public bool IsReady
		{
			get{
				return _masterVoice != IntPtr.Zero;
			}
		}

		/// <summary>
		/// XAudio2の準備（メインスレッドで実行する
		/// </summary>
		public bool readyXAudio2()
		{
			if(_xaudio2 == null){
				throw new Types.PlayerException( "readyXAudio2() XAudio2 object is null", PlayerException.Reason.STATUS_ERROR );
			}

			// Repeated calls are harmless: once a mastering voice exists, nothing is recreated.
			if(IsReady){
				return true;
			}
	
			// マスタリングボイス作成
			int result = _xaudio2.CreateMasteringVoice( ref _masterVoice, 0, 0, 0, 0, IntPtr.Zero );
			if(!XAudio2Constants.IsSuccess(result)){
				return false;
			}

			// マスタリングボイスのインターフェース取得
			XAudio2MasteringVoice mv = (XAudio2MasteringVoice)Marshal.PtrToStructure( _masterVoice, typeof( XAudio2MasteringVoice ) );
			// The voice pointer's first field is its vtable pointer, so the vtable struct is read
			// from there and kept for later calls.
			_masterVoiceIF = (IXAudio2MasteringVoice)Marshal.PtrToStructure( mv.lpVtbl, typeof( IXAudio2MasteringVoice ) );

			// Volumeの設定
			primitiveSetVolume( 0 );

			return true;
		}
		public void setVolume( uint volume )
		{
			// With no mastering voice the request is dropped, not stored.
			if(_masterVoice == IntPtr.Zero){
				return;
			}

			// Volume設定は 再生開始した後に設定しないと操作が有効にならず怒られる
			// なのでメインスレッドとは別に設定が実行されるのを待っておいて、 再生開始してから設定を有効にする
			if(_isSourceVoiceStarting){
				primitiveSetVolume( volume );
			}
			_volume = volume;
		}
		private void primitiveSetVolume( uint volume )
		{
			// SetVolume failures are only logged, so playback continues at the previous level.
			float xVolume = translateVolumeKMEtoXAudio2( volume );
			int result = _masterVoiceIF.SetVolume( _masterVoice, xVolume, 0 );
			if(!XAudio2Constants.IsSuccess(result)){
				ExceptionLog.Write("IXAudio2MasteringVoice::SetVolume failed: "+result.ToString());
			}
		}
		/// <summary>
		/// KME音量値ーXAudio2音量値変換
		/// </summary>
		/// <param name="solbetorVolume">KME音量値(0～100</param>
		/// <returns>XAudio2制御用音量値(0～1.0</returns>
		private float translateVolumeKMEtoXAudio2( uint solbetorVolume )
		{
			// Clamps, then scales linearly: 75 gives 0.75, 150 gives 1.0 and 0 gives silence.
			if(solbetorVolume > 100){
				solbetorVolume = 100;
			}

			float ret = solbetorVolume/100f;
			return ret;
		}
		#endregion

		#region ソースボイス制御
		/// <summary>
		/// ソースボイス削除
		/// </summary>
		public void deleteVoice()
		{
			if(_sourceVoice == IntPtr.Zero){
				return;
			}

			// Stopped and flushed before destruction, so no queued buffer is still referenced when
			// the voice goes away.
			_sourceVoiceIF.Stop( _sourceVoice, 0, 0 );
			_sourceVoiceIF.FlushSourceBuffers( _sourceVoice );
			_sourceVoiceIF.DestroyVoice( _sourceVoice );
			_sourceVoice = IntPtr.Zero;
		}

		/// <summary>
		/// PCM再生開始
		/// </summary>
		public void setStart()
		{
			if(_sourceVoice == IntPtr.Zero){
				return;
			}

			// Volume設定
			primitiveSetVolume( _volume );

			int result = _sourceVoiceIF.Start( _sourceVoice, 0, 0 );
			if(!XAudio2Constants.IsSuccess(result)){
				ExceptionLog.Write("IXAudio2::SourceVoice::Start failed: "+result.ToString());
				return;
			}
			_isSourceVoiceStarting = true;
		}

		public UInt32 getXAudio2BufferCount()
		{
			if(_sourceVoice == IntPtr.Zero){
				return 0;
			}
			XAUDIO2_VOICE_STATE vs;
			vs.BuffersQueued       = 0;
			vs.SamplesPlayed       = 0;
			vs.pCurrentBufferContext = IntPtr.Zero;
			// BuffersQueued counts buffers submitted but not yet finished, so a caller can tell
			// how many ring slots are still in use.
			_sourceVoiceIF.GetState( _sourceVoice, ref vs );
			return vs.BuffersQueued;
		}

		/// <summary>
		/// PCM再生中断
		///  再生開始したまま置いておくと（PCMバッファがなくなってても
		///  CPUを馬鹿みたいに食うので一時停止させておく
		/// </summary>
		public void setPause()
		{
			if(_sourceVoice == IntPtr.Zero){
				return;
			}

			// Volumeを下げておく
			primitiveSetVolume( 0 );
			System.Threading.Thread.Sleep(10);

			int result = _sourceVoiceIF.Stop( _sourceVoice, 0, 0 );
			if(!XAudio2Constants.IsSuccess(result)){
				// If Stop fails, _isSourceVoiceStarting stays true, so later setVolume calls still
				// apply immediately.
				ExceptionLog.Write("IXAudio2::SourceVoice::Stop failed: "+result.ToString());
				return;
			}

			_isSourceVoiceStarting = false;
		}

		/// <summary>
		/// PCM再生停止
		/// </summary>
		public void setStop()
		{
			if(_sourceVoice == IntPtr.Zero){
				return;
			}
			setPause();

			// After pausing, any buffers still queued are discarded, so a later setStart does not
			// replay old audio.
			int result = _sourceVoiceIF.FlushSourceBuffers( _sourceVoice );
			if(!XAudio2Constants.IsSuccess(result)){
				ExceptionLog.Write("IXAudio2::SourceVoice::FlushSourceBuffers failed: "+result.ToString());
			}
		}
		#endregion

		/// <summary>
		/// PCM設定
		/// </summary>
		/// <param name="pcmData">PCMデータへの参照</param>
		public void setPcm( byte[] pcmData, uint position )
		{
			if(pcmData == null){
				return;
			}

			if(_sourceVoice == IntPtr.Zero){
				return;
			}
			// Data larger than one slot is silently ignored, as is data arriving before
			// createSourceVoice has allocated the slots.
			if(pcmData.Length > _pcmBufferSize){
				return;
			}
			if(_pcmBuffer[_bufferCounter] == IntPtr.Zero){
				return;
			}

			// PCM送出
			Marshal.Copy( pcmData, 0, _pcmBuffer[_bufferCounter], pcmData.Length );
			XAUDIO2_BUFFER buf;
			// Every buffer is marked as end of stream, so each submission is played as a complete
			// piece on its own.
			buf.Flags       = XAudio2Constants.XAUDIO2_END_OF_STREAM; // 常に終了（一発出力） BeginEndならば EndOfStreamのみでOK
			buf.AudioBytes  = (UInt32)pcmData.Length;                 // 再生AudioDataのバイトサイズ
			buf.pAudioData  = _pcmBuffer[_bufferCounter];             // 再生AudioDataへのポインタ
			buf.PlayBegin   = 0;                                      // Flag設定で決定
			buf.PlayLength  = 0;                                      // Flag設定で決定
			buf.LoopBegin   = 0;                                      // Flag設定で決定
			buf.LoopLength  = 0;                                      // Flag設定で決定
			buf.LoopCount   = 0;                                      // Flag設定で決定
			// The position travels as the buffer context pointer, so the OnBufferEnd handler
			// receives it as pBufferContext.
			buf.pContext    = (IntPtr)position;                       // Callbackにて取得したいデータを指定

			// Advances before submitting, so a failed submit still moves to the next slot; for
			// example, after slot 5 comes (5+1)%6 = 0.
			_bufferCounter = (_bufferCounter+1) % _pcmBuffer.Length;

			int result = _sourceVoiceIF.SubmitSourceBuffer( _sourceVoice, ref buf, IntPtr.Zero );
			if(!XAudio2Constants.IsSuccess(result)){
				ExceptionLog.Write("IXAudio2::SourceVoice::SubmitSourceBuffer failed: "+result.ToString());
			}
		}

		/// <summary>
		/// XAudio2でPCM再生を行う機構の設定
		/// </summary>
		public void createSourceVoice( uint channel, uint bitsPerSample, uint  samplingRate )
		{
			// Any existing voice is destroyed first, since its queued buffers point into the slots
			// that are freed and reallocated next.
			if(_sourceVoice != IntPtr.Zero){
				deleteVoice();
			}

			// 入出力バッファの初期化
			freePCMBuffer();
			allocatePCMBuffer( PlayerParameter.GetSizeForOneDecode( channel, bitsPerSample, samplingRate ) );

			// WaveFormat chunk設定
			WAVEFORMATEXTENSIBLE fmt = new WAVEFORMATEXTENSIBLE();
			setWaveFormatParameter(ref fmt, channel, bitsPerSample, samplingRate);

			// ソースボイス作成
			int result = _xaudio2.CreateSourceVoice(ref _sourceVoice, ref fmt, 0, 2.0f, _sourceVoiceCallback, IntPtr.Zero, IntPtr.Zero );
			if(!XAudio2Constants.IsSuccess(result)){
				ExceptionLog.Write("IXAudio2::IXAudio2::CreateSourceVoice failed: "+result.ToString());
				return;
			}

			// ソースボイスインターフェース取得
			XAudio2SourceVoice origSrcVoice = (XAudio2SourceVoice)Marshal.PtrToStructure( _sourceVoice, typeof(XAudio2SourceVoice) );
			_sourceVoiceIF = (IXAudio2SourceVoice)Marshal.PtrToStructure( origSrcVoice.lpVtbl, typeof( IXAudio2SourceVoice ) );
		}

		private void setWaveFormatParameter( ref WAVEFORMATEXTENSIBLE format, uint channel, uint bitsPerSample, uint  samplingRate )
		{
			format.Format.nChannels      = (UInt16)channel;
			format.Format.wBitsPerSample = (UInt16)bitsPerSample;
			format.Format.nSamplesPerSec = samplingRate;
			// Integer division per sample; for example, 2 channels at 16 bits give 2*2 = 4 bytes
			// per frame, and at 44100 Hz that is 176400 bytes per second.
			format.Format.nBlockAlign    = (UInt16)((format.Format.wBitsPerSample/8)*format.Format.nChannels);	// (BitsPerSample/8)*Channels
			format.Format.nAvgBytesPerSec= format.Format.nSamplesPerSec*format.Format.nBlockAlign;

			// Mono and stereo use the plain PCM tag with no extra bytes; more channels switch to
			// the extensible layout, whose cbSize is the size difference between the two
			// marshalled structs.
			if(2 >= format.Format.nChannels){
				format.Format.wFormatTag          = XAudio2Constants.WAVE_FORMAT_PCM;                                                      // For normal format, WAVE_FORMAT_PCM.
				format.Format.cbSize              = 0;
			}
			else{
				format.Format.wFormatTag          = XAudio2Constants.WAVE_FORMAT_EXTENSIBLE;                                               // For multi-channel, must be WAVE_FORMAT_EXTENSIBLE.
				format.Format.cbSize              = (UInt16)(Marshal.SizeOf( typeof(WAVEFORMATEXTENSIBLE) ) - Marshal.SizeOf( typeof(WAVEFORMATEX) ));
				format.Samples.wValidBitsPerSample= format.Format.wBitsPerSample;
				format.dwChannelMask              = 0;
				format.SubFormat                  = new Guid( "{00000001-0000-0010-8000-00aa00389b71}" );
			}
		}

		public XAUDIO2_VOICE_STATE getState()
		{
			// Zeroed first so that, with no source voice, the caller gets zero queued buffers and
			// zero samples played.
			XAUDIO2_VOICE_STATE state;
			state.BuffersQueued = 0;
			state.pCurrentBufferContext = IntPtr.Zero;
			state.SamplesPlayed = 0;
			if(_sourceVoice == IntPtr.Zero){
				return state;
			}
			_sourceVoiceIF.GetState( _sourceVoice, ref state );
			return state;
		}
	}
}
