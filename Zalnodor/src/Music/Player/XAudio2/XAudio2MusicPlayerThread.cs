/*
 * Player thread that drives XAudio2 playback. WaitEvent polls shared channels from other threads
 * and sets flags in an event table, and each flag is handled by the listener stored at the same
 * EVENT index. A file info request is passed on to the decoder. The decoder's preparation notice
 * creates the source voice and puts the player into IDLE. After that, decoded PCM buffers are
 * moved one at a time from the shared queue into XAudio2, and the wrapper's buffer-end callback
 * asks for the next one. A timeout every 100 ticks while started updates the playing time, checks
 * for song and sabi end, runs the sabi fade, and publishes PLAY_INFO. Listeners return false when
 * they cannot act yet, and changePlayStatus writes the negation back into the event table so a
 * refused play operation stays pending.
 */
using System;
using Zalnodor.Music.Types;
using Zalnodor.Utility;
namespace Zalnodor.Music.Player.XAudio2
{
	internal class XAudio2MusicPlayerThread : global::Zalnodor.Utility.DaemonThread
	{
		/// <summary>
		/// Each value indexes both _eventTable and _eventListener; the eleven members before
		/// EVENT_NUM match the two arrays' length of 11.
		/// </summary>
		private enum EVENT
		{
			EVENT_XAUDIO2_ERROR,
			EVENT_PREPARATION,
			EVENT_MUTE_OPEARTION,
			EVENT_VOLUME,
			EVENT_FILE_INFO,
			EVENT_SABI_INFO,
			EVENT_QUEUE_SET,
			EVENT_BUFFER_OUTPOUT,
			EVENT_POSITION,
			EVENT_PLAY_OPERATION,
			EVENT_PLAY_INFO,
			EVENT_NUM
		}
		private XAudio2Wrapper _xaudio2 = new XAudio2Wrapper();
		private XAudio2MusicPlayerStatus _status = new XAudio2MusicPlayerStatus();
		private ThreadSharedData<PLAY_STATUS> _playOperation;
		private ThreadSharedData<bool> _muteOperation;
		private ThreadSharedData<SABI_INFO> _sabiInfo;
		private ThreadSharedData<uint> _volume;
		private ThreadSharedData<uint> _position;
		private ThreadSharedData<PLAY_INFO> _playingInfo;
		private ThreadSharedData<uint> _decodePosition;
		private ThreadSharedData<ISongFile> _fileInfoToPlayer;
		private ThreadSharedData<ISongFile> _fileInfoToDecoder;
		private ThreadSharedData<PREPARATION_INFO> _preparationNotify;
		private ThreadSharedData<bool> _bufferOutputNotify;
		private ThreadSharedData<bool> _xaudio2ErrorNotify;
		private ThreadSharedQueue<PCM_DATA_INFO> _pcmDataQueue;
		/// <summary>
		/// Local copies paired with the ThreadSharedData channels above: WaitEvent passes each copy
		/// by ref to Get, and the action methods then read the copy's data field rather than the
		/// channel.
		/// </summary>
		private SharedData<PLAY_STATUS> _playOperationData;
		private SharedData<bool> _muteOperationData;
		private SharedData<SABI_INFO> _sabiInfoData;
		private SharedData<uint> _volumeData;
		private SharedData<uint> _positionData;
		private PCM_DATA_INFO _pcmDataQueueData;
		private SharedData<uint> _decodePositionData;
		private SharedData<ISongFile> _fileInfoToPlayerData;
		private SharedData<PREPARATION_INFO> _preparationNotifyData;
		private SharedData<bool> _bufferOutputNotifyData;
		private SharedData<bool> _xaudio2ErrorNotifyData;
		/// <summary>
		/// Counts time since the last play-info refresh; GetTimeoutTime uses it to pace refreshes
		/// at 100 ticks.
		/// </summary>
		private SafeTick _tickCounter = new SafeTick();
		private bool[] _eventTable = new bool[11];
		private EVENT_LISTENER[] _eventListener = new EVENT_LISTENER[11];
		private VolumeControl _volumeControl = new VolumeControl();
		private PlayContext _playingContext = new PlayContext();
		/// <summary>
		/// Set when a sabi play seeks to the sabi start, and cleared only when actionPlay switches
		/// back to normal play.
		/// </summary>
		private bool _isSabiPlaying;
		private XAudio2PosControl _posControl = new XAudio2PosControl();
		/**受け取ったイベント*/
		public override EVENT_LISTENER[] EventListener { get { return _eventListener; } }
		/**イベント通知先*/
		public override bool[] EventTable { get { return _eventTable; } }
		/// <summary>
		/// パラメータコンストラクタ
		/// </summary>
		/// <param name="parameter">XAudio2MusicPlayerThreadの実行パラメータ</param>
		public XAudio2MusicPlayerThread(XAudio2MusicPlayerThreadParam parameter)
		{
			//継承するクラスの初期設定を行う
			Initialize(parameter.critial, parameter.eventList, parameter.fatalErrorNotify);
			_playOperation = parameter.playOperation;
			_muteOperation = parameter.muteOperation;
			_sabiInfo = parameter.sabiInfo;
			_volume = parameter.volume;
			_position = parameter.position;
			_playingInfo = parameter.playingInfo;
			_decodePosition = parameter.decodePosition;
			_fileInfoToPlayer = parameter.fileInfoToPlayer;
			_fileInfoToDecoder = parameter.fileInfoToDecoder;
			_preparationNotify = parameter.preparationNotify;
			_bufferOutputNotify = parameter.bufferOutputNotify;
			_pcmDataQueue = parameter.pcmDataQueue;
			_xaudio2ErrorNotify = parameter.xaudio2ErrorNotify;
			_playOperationData.sequenceNumber = 0;
			_muteOperationData.sequenceNumber = 0;
			_sabiInfoData.sequenceNumber = 0;
			_volumeData.sequenceNumber = 0;
			_positionData.sequenceNumber = 0;
			_decodePositionData.sequenceNumber = 0;
			_fileInfoToPlayerData.sequenceNumber = 0;
			_preparationNotifyData.sequenceNumber = 0;
			_bufferOutputNotifyData.sequenceNumber = 0;
			_xaudio2ErrorNotifyData.sequenceNumber = 0;
			_playOperationData.data = _playOperation.GetNoCheck();
			_muteOperationData.data = _muteOperation.GetNoCheck();
			_sabiInfoData.data = _sabiInfo.GetNoCheck();
			_volumeData.data = _volume.GetNoCheck();
			_positionData.data = _position.GetNoCheck();
			_decodePositionData.data = _decodePosition.GetNoCheck();
			_fileInfoToPlayerData.data = _fileInfoToPlayer.GetNoCheck();
			_preparationNotifyData.data = _preparationNotify.GetNoCheck();
			_bufferOutputNotifyData.data = _bufferOutputNotify.GetNoCheck();
			_pcmDataQueueData.pcmData = null;
			_pcmDataQueueData.position = 0;
			// The error copy starts false instead of being read from its channel, unlike the other
			// copies.
			_xaudio2ErrorNotifyData.data = false;
			for (int i = 0; i < _eventTable.Length; ++i)
			{
				_eventTable[i] = false;
			}
			_eventListener[(int)EVENT.EVENT_XAUDIO2_ERROR] = new EVENT_LISTENER(this.actionXAudio2ErrorEvent);
			_eventListener[(int)EVENT.EVENT_PREPARATION] = new EVENT_LISTENER(this.actionPreparationEvent);
			_eventListener[(int)EVENT.EVENT_MUTE_OPEARTION] = new EVENT_LISTENER(this.actionMuteOperationEvent);
			_eventListener[(int)EVENT.EVENT_VOLUME] = new EVENT_LISTENER(this.actionVolumeEvent);
			_eventListener[(int)EVENT.EVENT_FILE_INFO] = new EVENT_LISTENER(this.actionFileInfoEvent);
			_eventListener[(int)EVENT.EVENT_SABI_INFO] = new EVENT_LISTENER(this.actionSabiInfoEvent);
			_eventListener[(int)EVENT.EVENT_QUEUE_SET] = new EVENT_LISTENER(this.actionQueueSetEvent);
			_eventListener[(int)EVENT.EVENT_PLAY_OPERATION] = new EVENT_LISTENER(this.actionPlayOperationEvent);
			_eventListener[(int)EVENT.EVENT_BUFFER_OUTPOUT] = new EVENT_LISTENER(this.actionBufferOutputEvent);
			_eventListener[(int)EVENT.EVENT_POSITION] = new EVENT_LISTENER(this.actionPositionEvent);
			_eventListener[(int)EVENT.EVENT_PLAY_INFO] = new EVENT_LISTENER(this.actionPlayInfoEvent);
			PLAY_INFO initialData = _playingInfo.GetNoCheck();
			// Seeds the playing context from the PLAY_INFO already on the shared channel, so the
			// first notifyPlayingInfo repeats those values until playback changes them.
			_playingContext.initialize(initialData.playingTime, initialData.status, initialData.isMute, initialData.volume, initialData.duration, false);
		}
		/******************************************************
		 * Overrided functions
		 ******************************************************/
		public override void Install()
		{
			// The callbacks only set shared flags, so the real handling runs later on this thread
			// through WaitEvent.
			_xaudio2.initialize(this.OnCriticalError, this.OnBufferEnd);
			_status.Set(MUSIC_PLAYER_STATUS.WAIT_FIRST_FILE_INFO);
		}
		private void OnCriticalError(IntPtr me, int Error)
		{
			_xaudio2ErrorNotify.Set(true);
		}
		public override void Uninstall()
		{
			// sample/normal/voiceの解放がXAudio2のスレッドを止める)
			if (_status.isValid())
			{
				_xaudio2.finalize();
			}
		}
		/// <summary>
		/// Returns -1 until playback has started; once started it waits for whatever is left of 100
		/// ticks, e.g. 30 ticks elapsed gives 70 and 120 elapsed is clamped to 0.
		/// </summary>
		public override int GetTimeoutTime()
		{
			int waitTime = -1;
			if (_status.isStarted())
			{
				waitTime = 100 - _tickCounter.TickCount;
				if (waitTime < 0)
				{
					waitTime = 0;
				}
			}
			return waitTime;
		}
		public override void WaitEvent(EVENT_WAIT_RESULT waitResult)
		{
			// On timeout the play-info event is forced and the counter restarted, which produces
			// the periodic time and end-of-song checks.
			if (waitResult == EVENT_WAIT_RESULT.EVENT_WAIT_RESULT_TIMEOUT)
			{
				EventTable[(uint)EVENT.EVENT_PLAY_INFO] = true;
				_tickCounter.Reset();
			}
			// Flags are ORed so an event left pending by a listener that returned false is not
			// cleared by a poll that found no new change.
			EventTable[(uint)EVENT.EVENT_XAUDIO2_ERROR] |= _xaudio2ErrorNotify.Get(ref _xaudio2ErrorNotifyData);
			EventTable[(uint)EVENT.EVENT_PREPARATION] |= _preparationNotify.Get(ref _preparationNotifyData);
			EventTable[(uint)EVENT.EVENT_MUTE_OPEARTION] |= _muteOperation.Get(ref _muteOperationData);
			EventTable[(uint)EVENT.EVENT_VOLUME] |= _volume.Get(ref _volumeData);
			EventTable[(uint)EVENT.EVENT_FILE_INFO] |= _fileInfoToPlayer.Get(ref _fileInfoToPlayerData);
			EventTable[(uint)EVENT.EVENT_SABI_INFO] |= _sabiInfo.Get(ref _sabiInfoData);
			EventTable[(uint)EVENT.EVENT_PLAY_OPERATION] |= _playOperation.Get(ref _playOperationData);
			EventTable[(uint)EVENT.EVENT_BUFFER_OUTPOUT] |= _bufferOutputNotify.Get(ref _bufferOutputNotifyData);
			// The queue flag is raised while any PCM is stored, not only when something new
			// arrives.
			EventTable[(uint)EVENT.EVENT_QUEUE_SET] |= _pcmDataQueue.isStored();
			EventTable[(uint)EVENT.EVENT_POSITION] |= _position.Get(ref _positionData);
		}
		/******************************************************
		 * Action functions
		 ******************************************************/
		private bool actionXAudio2ErrorEvent()
		{
			// Resets the wrapper and drops back to waiting for a file, so playback restarts only
			// after the next file info.
			_xaudio2.reset();
			_status.Set(MUSIC_PLAYER_STATUS.WAIT_FIRST_FILE_INFO);
			return true;
		}
		private bool actionMuteOperationEvent()
		{
			if (!_xaudio2.IsReady)
			{
				return false;
			}
			if (!_status.isRunning())
			{
				return false;
			}
			// Mute changes the volume control's state, then the volume is recomputed for the
			// current playing time and requested volume and recorded for PLAY_INFO.
			_volumeControl.IsMute = _muteOperationData.data;
			_xaudio2.setVolume(_volumeControl.getVolume(_playingContext.PlayingTime, _volumeData.data));
			_playingContext.IsMute = _muteOperationData.data;
			return true;
		}
		private bool actionVolumeEvent()
		{
			if (!_xaudio2.IsReady)
			{
				return false;
			}
			if (!_status.isRunning())
			{
				return false;
			}
			_xaudio2.setVolume(_volumeControl.getVolume(_playingContext.PlayingTime, _volumeData.data));
			_playingContext.Volume = _volumeData.data;
			return true;
		}
		/// <summary>
		/// While XAudio2 cannot be made ready the request returns true and is dropped. While the
		/// decoder is being prepared it returns false and waits. Otherwise any running voice is
		/// deleted and the file is forwarded to the decoder.
		/// </summary>
		private bool actionFileInfoEvent()
		{
			// XAudio2が使用可能になるまでは処理をできないのでスルー
			if (!_xaudio2.IsReady)
			{
				// 無作動中は見殺し、作動中であればXAudio2の制御を待つ
				if (!_xaudio2.readyXAudio2())
				{
					return true;
				}
			}
			// Decoderが生成中はだめ
			if (_status.isWaiting())
			{
				return false;
			}
			// Voiceの削除(Decoderの生成中は削除してはいけない。
			//               Decoderの生成開始をノーティフィケーションイベントを
			//               検出することで削除処理完了が保障される)
			if (_status.isRunning())
			{
				_xaudio2.deleteVoice();
			}
			//曲終了待ちを初期化
			_playingContext.IsWaitSongEnd = false;
			// Decoderの生成を依頼する
			_fileInfoToDecoder.Set(_fileInfoToPlayerData.data);
			_status.Set(MUSIC_PLAYER_STATUS.WAIT_PREPERATION_DECODER);
			return true;
		}
		private bool actionSabiInfoEvent()
		{
			// ここでの処理は特にしない
			return true;
		}
		private bool actionPlayOperationEvent()
		{
			if (!_xaudio2.IsReady)
			{
				return true;
			}
			if (!_status.isRunning())
			{
				return false;
			}
			// Statuses not listed in the switch, such as END, leave result true, so the operation
			// is consumed with no action.
			bool result = true;
			switch (_playOperationData.data)
			{
				case PLAY_STATUS.PLAY:
					result = actionPlay();
					break;
				case PLAY_STATUS.PAUSE:
					result = actionPause();
					break;
				case PLAY_STATUS.SABI_PLAY:
					result = actionSabiPlay();
					break;
				case PLAY_STATUS.STOP:
					result = actionStop();
					break;
			}
			return result;
		}
		private bool actionPlay()
		{
			//「該当箇所再生」→「通常再生」の際の状態復帰処理
			if (_isSabiPlaying)
			{
				// Leaving sabi mode: the fade is cleared and the normal volume for the current
				// time is applied again.
				_volumeControl.resetFade();
				_xaudio2.setVolume(_volumeControl.getVolume(_playingContext.PlayingTime, _volumeData.data));
				_isSabiPlaying = false;
			}
			return doPlay(PLAY_STATUS.PLAY);
		}
		private bool doPlay(PLAY_STATUS status)
		{
			// Starting needs at least 4 buffers in XAudio2, unless the last buffer has already
			// been delivered. With 2 buffers and more to come it returns false and is retried;
			// with 2 buffers after the last one it starts.
			if ((!isEnoughPcmBufferInXAudio2()) &&
				(!_playingContext.IsWaitSongEnd))
			{
				return false;
			}
			_playingContext.PlayStatus = status;
			_xaudio2.setStart();
			return true;
		}
		private bool isValidSabiInfo()
		{
			// A start and duration of both zero means sabi detection has not produced a result
			// yet.
			return ((_sabiInfoData.data.Start != 0) ||
					(_sabiInfoData.data.Duration != 0));
		}
		private bool isEnoughPcmBufferInXAudio2()
		{
			// Buffer thresholds: 4 queued is enough to start, 6 is treated as full, and 0 means
			// the voice has drained.
			return (_xaudio2.getXAudio2BufferCount() >= 4);
		}
		private bool isFullPcmBufferInXAudio2()
		{
			return (_xaudio2.getXAudio2BufferCount() >= 6);
		}
		private bool isEmptyPcmBufferInXAudio2()
		{
			return (_xaudio2.getXAudio2BufferCount() == 0);
		}
		private bool actionPause()
		{
			_xaudio2.setPause();
			_playingContext.PlayStatus = PLAY_STATUS.PAUSE;
			return true;
		}
		private bool actionStop()
		{
			//「該当箇所再生」→「停止」の際は、該当箇所の検出が終わっておらず、
			//該当箇所の先頭まで戻る情報がない場合はアクションできない
			if (_isSabiPlaying &
				(!isValidSabiInfo()))
			{
				return false;
			}
			doStop(_isSabiPlaying ? _sabiInfoData.data.Start : 0, PLAY_STATUS.STOP);
			return true;
		}
		/// <summary>
		/// Seeks by stopping the voice, setting the new time, and asking the decoder to continue
		/// from position. Status goes back to WAIT_PREPERATION_DECODER so actionPreparationEvent
		/// completes the change and resumes according to status.
		/// </summary>
		private void doStop(uint position,
							PLAY_STATUS status)
		{
			_volumeControl.resetFade();
			_xaudio2.setStop();
			_playingContext.PlayStatus = status;
			_playingContext.PlayingTime = position;
			_playingContext.IsWaitSongEnd = false;
			_decodePosition.Set(position);
			//Xaudio2のバッファ吐き出しをもって準備完了とする
			_status.Set(MUSIC_PLAYER_STATUS.WAIT_PREPERATION_DECODER);
		}
		/// <summary>
		/// Works in two passes. The first call seeks to the sabi start through doStop with
		/// SABI_PLAY and sets _isSabiPlaying. After the decoder's preparation, changePlayStatus
		/// calls this again, and that call starts the fade, if enough buffers are queued, and
		/// starts playing.
		/// </summary>
		private bool actionSabiPlay()
		{
			bool result = true;
			// 該当箇所が検出が終わっていない場合はアクションできない
			if (!isValidSabiInfo())
			{
				return false;
			}
			// 今該当箇所の先頭へシークした直後か判別
			if (_isSabiPlaying)
			{
				// 該当箇所再生中の場合、該当箇所へ移動行う
				if (isEnoughPcmBufferInXAudio2())
				{
					_volumeControl.startFade(_sabiInfoData.data.Start,
											 _sabiInfoData.data.Duration,
											 _playingContext.Volume);
					// The one-argument getVolume gives the fade volume for the current time.
					_xaudio2.setVolume(_volumeControl.getVolume(_playingContext.PlayingTime));
				}
				result = doPlay(PLAY_STATUS.SABI_PLAY);
			}
			else
			{
				// 該当箇所先頭へ移動する
				// (ステータスは該当箇所再生にしておき、本関数が毎performanceで呼ばれるため、
				//  先頭の移動が終わった後にXaudio2のバッファ吐き出し処理で本関数が
				//  最初に呼ばれて再生が開始される)
				doStop(_sabiInfoData.data.Start, PLAY_STATUS.SABI_PLAY);
				_isSabiPlaying = true;
			}
			return result;
		}
		/// <summary>
		/// Buffer freed by XAudio2: one queued PCM buffer is moved in unless 6 are already queued.
		/// </summary>
		private bool actionBufferOutputEvent()
		{
			if (!_xaudio2.IsReady)
			{
				return true;
			}
			if (!_status.isRunning())
			{
				return false;
			}
			//XAudio2は満タンか？
			if (isFullPcmBufferInXAudio2())
			{
				//XAudio2s満タンの場合は、なにもしない
				return true;
			}
			return doSetPcm();
		}
		/// <summary>
		/// Moves exactly one queue entry per call; a false return means nothing was available, so
		/// the caller's event stays pending.
		/// </summary>
		private bool doSetPcm()
		{
			// Queueはたまってるか？
			if (!_pcmDataQueue.isStored())
			{
				//Queueがたまっていない場合は、Fillできないのでここまで
				return false;
			}
			PCM_DATA_INFO pcmDataInfo = new PCM_DATA_INFO();
			if (!_pcmDataQueue.Dequeue(ref pcmDataInfo))
			{
				//Queueから取り出せなかったら、Fillできないのでここまで
				return false;
			}
			//XAudio2にSetPcmする
			//コールバッククラスにQueueから取り出したデータを渡す
			_xaudio2.setPcm(pcmDataInfo.pcmData, pcmDataInfo.position);
			//曲終わり判定
			if (pcmDataInfo.isLast)
			{
				// The last buffer marks the song as waiting to end; actionPlayInfoEventSongEnd
				// stops once XAudio2 has no buffers queued.
				_playingContext.IsWaitSongEnd = true;
			}
			else
			{
				_playingContext.IsWaitSongEnd = false;
			}
			//時刻表示補正情報更新
			if (_posControl.isOffsetSetNeed())
			{
				// The position of the first buffer submitted after a position change becomes the
				// base time for timer correction.
				_posControl.setBaseTime(pcmDataInfo.position);
			}
			return true;
		}
		private bool actionQueueSetEvent()
		{
			if (!_xaudio2.IsReady)
			{
				return true;
			}
			if (!_status.isRunning())
			{
				return false;
			}
			//XAudio2は満タンか？
			if (isFullPcmBufferInXAudio2())
			{
				//Queueに、満タンだと言ってあるので、一個空くまでWaitする
				return false;
			}
			return doSetPcm();
		}
		private bool actionPositionEvent()
		{
			if (!_xaudio2.IsReady)
			{
				return true;
			}
			if (!_status.isRunning())
			{
				return false;
			}
			// A seek keeps the current play status, so changePlayStatus resumes playing after
			// preparation if it was playing.
			doStop(_positionData.data, _playingContext.PlayStatus);
			return true;
		}
		/// <summary>
		/// Handled only while waiting for the decoder. The file change and position change cases
		/// fall through to record SamplesPlayed as the base sample used by
		/// actionPlayInfoEventTimeCode. A position change returns false until XAudio2 has drained,
		/// so stale audio is not mixed in. Either error goes back to waiting for a file, and only
		/// the position error also deletes the voice.
		/// </summary>
		private bool actionPreparationEvent()
		{
			if (!_xaudio2.IsReady)
			{
				return true;
			}
			if (!_status.isWaiting())
			{
				return true;
			}
			switch (_preparationNotifyData.data.type)
			{
				case PPREPARATION_TYPE.PREPARATION_TYPE_FILE_CHANGE:
					_playingContext.Duration = _preparationNotifyData.data.duration;
					_xaudio2.createSourceVoice(_preparationNotifyData.data.channel,
											   _preparationNotifyData.data.bitsPerSample,
											   _preparationNotifyData.data.samplingRate);
					changePlayStatus(_playingContext.PlayStatus);
					break;
				case PPREPARATION_TYPE.PREPARATION_TYPE_POSITION_CHANGE:
					//XAudio2(Voice)が空っぽになっていることを確認する
					if (!isEmptyPcmBufferInXAudio2())
					{
						//まだ空っぽにならない場合は吐き出すまで待つので、ここでは何もしない
						return false;
					}
					changePlayStatus(_playingContext.PlayStatus);
					break;
				case PPREPARATION_TYPE.PREPARATION_TYPE_FILE_CHANGE_ERROR:
				case PPREPARATION_TYPE.PREPARATION_TYPE_POSITION_CHANGE_ERROR:
					if (_preparationNotifyData.data.type == PPREPARATION_TYPE.PREPARATION_TYPE_POSITION_CHANGE_ERROR)
					{
						_xaudio2.deleteVoice();
					}
					_status.Set(MUSIC_PLAYER_STATUS.WAIT_FIRST_FILE_INFO);
					return true;
				default:
					//意味不明な通知なケースは全部無視
					return true;
			}
			//	XAudio2のタイマー表示用情報を補正する
			//	同じファイル内で位置が変わた場合は、XAudio2もsamplesPlayedもリセットされないので、
			//	位置が変わる直近の配送で(検出終了直後の配送が消化するまではXAudio2が現状維持する)、
			//	XAudio2の現存値をベースとして記録しておき、位置が変わる直後のXAudio2の現存値とベース値を引いて
			//	求まる値に対し加算（正しい値かどうかは加算する値で決まる）を行う
			//	ここではセットできないので、次の位置変更フィードバックのキャプチャ時にセットを行う
			_posControl.setBaseSample((uint)(_xaudio2.getState().SamplesPlayed));
			return true;
		}
		/// <summary>
		/// Signals that XAudio2 finished a buffer; the value sent is not used, only the change it
		/// raises.
		/// </summary>
		private void OnBufferEnd(IntPtr me, System.IntPtr pBufferContext)
		{
			// data queue空き通知
			// 内容はダミーでよい
			_bufferOutputNotify.Set(true);
		}
		private void changePlayStatus(PLAY_STATUS status)
		{
			// Enters IDLE before replaying the pending operation, so actionPlayOperationEvent's
			// running check passes. A refused play, for example with too few buffers, leaves the
			// event flag set for a later pass.
			_status.Set(MUSIC_PLAYER_STATUS.IDLE);
			switch (status)
			{
				case PLAY_STATUS.PLAY:
				case PLAY_STATUS.SABI_PLAY:
					//Decoderが終わるのを待ってから、積んであったコマンドを無視なければいけない。
					EventTable[(uint)EVENT.EVENT_PLAY_OPERATION] = !actionPlayOperationEvent();
					break;
			}
		}
		/// <summary>
		/// The time code, song-end and fade steps run only while running, but PLAY_INFO is
		/// published on every call, through SetNoEvent.
		/// </summary>
		private bool actionPlayInfoEvent()
		{
			if (!_xaudio2.IsReady)
			{
				return true;
			}
			if (_status.isRunning())
			{
				actionPlayInfoEventTimeCode();
				if ((_playingContext.PlayStatus == PLAY_STATUS.PLAY) ||
					(_playingContext.PlayStatus == PLAY_STATUS.SABI_PLAY))
				{
					actionPlayInfoEventSongEnd();
				}
				if (_playingContext.PlayStatus == PLAY_STATUS.SABI_PLAY)
				{
					actionPlayInfoEventSabiFade();
				}
			}
			notifyPlayingInfo();
			return true;
		}
		private void notifyPlayingInfo()
		{
			PLAY_INFO playInfo = new PLAY_INFO();
			playInfo.isMute = _playingContext.IsMute;
			playInfo.volume = _playingContext.Volume;
			playInfo.playingTime = _playingContext.PlayingTime;
			playInfo.duration = _playingContext.Duration;
			playInfo.status = _playingContext.PlayStatus;
			_playingInfo.SetNoEvent(playInfo);
		}
		private void actionPlayInfoEventTimeCode()
		{
			XAUDIO2_VOICE_STATE state = _xaudio2.getState();
			if ((state.BuffersQueued > 0) &&
				(state.SamplesPlayed > 0))
			{
				uint posBase;
				uint posDelta = 0;
				// The current buffer's context value is taken as the position the buffer starts
				// at, and the time is that base plus the time for samples played. After a seek
				// within the same file SamplesPlayed is not reset, so BaseSample is subtracted
				// first, and the check above keeps that subtraction from wrapping.
				posBase = (uint)(int)state.pCurrentBufferContext;
				if (_posControl.isAdjustNeed(posBase))
				{
					if ((uint)state.SamplesPlayed >= _posControl.BaseSample)
					{
						posDelta = translateSampleToTime((uint)state.SamplesPlayed - _posControl.BaseSample);
					}
				}
				else
				{
					posDelta = translateSampleToTime((uint)(state.SamplesPlayed));
				}
				_playingContext.PlayingTime = posBase + posDelta;
			}
		}
		/// <summary>
		/// Converts samples to milliseconds after capping at one decode unit's sample count: 22050
		/// samples at 44100 Hz gives 500, assuming the cap is higher. A zero rate, bit depth or
		/// channel count yields 0 and avoids dividing by zero.
		/// </summary>
		private uint translateSampleToTime(uint samples)
		{
			if ((_preparationNotifyData.data.samplingRate == 0) ||
				(_preparationNotifyData.data.bitsPerSample == 0) ||
				(_preparationNotifyData.data.channel == 0))
			{
				return 0;
			}
			uint sampleForOneDecode = PlayerParameter.GetSampleForOneDecode(_preparationNotifyData.data.samplingRate);
			if (sampleForOneDecode < samples)
			{
				samples = sampleForOneDecode;
			}
			return samples * 1000 / _preparationNotifyData.data.samplingRate;
		}
		/// <summary>
		/// In sabi mode playback ends when the time reaches start plus duration, e.g. start 60000
		/// and duration 15000 ends at 75000, and it returns to the sabi start. Otherwise it ends
		/// once the last buffer was delivered and XAudio2 has none queued, stopping at 0, or at the
		/// sabi start in sabi mode. Either way the status becomes END.
		/// </summary>
		private void actionPlayInfoEventSongEnd()
		{
			bool isPlayEnd = false;
			uint endExtendTo = 0;
			if (_isSabiPlaying)
			{
				if (!isValidSabiInfo())
				{
					return;
				}
				endExtendTo = _sabiInfoData.data.Start;
				//該当箇所再生が終了したか判別
				if (_playingContext.PlayingTime >= _sabiInfoData.data.Start + _sabiInfoData.data.Duration)
				{
					isPlayEnd = true;
				}
			}
			//曲終了判別
			if (!isPlayEnd &&
				_playingContext.IsWaitSongEnd &&
				(_xaudio2.getState().BuffersQueued == 0))
			{
				isPlayEnd = true;
				_playingContext.IsWaitSongEnd = false;
			}
			if (isPlayEnd)
			{
				doStop(endExtendTo, PLAY_STATUS.END);
			}
		}
		/// <summary>
		/// Volume changes only while a fade is running or when the current time is the fade's start
		/// point, and never while muted.
		/// </summary>
		private void actionPlayInfoEventSabiFade()
		{
			if (!isValidSabiInfo())
			{
				return;
			}
			//全体ミュート中はアクションしない
			if (_volumeControl.IsMute)
			{
				return;
			}
			//音量変化中もしくは音量変化開始タイミングではない場合はアクションしない
			if (!_volumeControl.isFading())
			{
				if (!_volumeControl.isStart(_playingContext.PlayingTime))
				{
					return;
				}
			}
			_xaudio2.setVolume(_volumeControl.getVolume(_playingContext.PlayingTime));
		}
	}
}
