/*
 * Background decoder that turns an ISongFile into chunks of PCM for the XAudio2 player. It runs
 * under DaemonThread's loop. WaitEvent polls the shared file and position values and treats each
 * timeout as a request to decode; the listeners then run in index order: file change, then seek,
 * then decode. Results go back through _preparationNotify, whose PREPARATION_INFO type gates
 * decoding, and through _pcmDataQueue, which is cleared on every file change or seek. Reading
 * happens only while a reader is open, the queue has room and the state is IDLE or
 * POSITION_CHANGE.
 */
using System;
using System.Threading;
using System.IO;
using Zalnodor.Music.Player.XAudio2;
using Zalnodor.Utility;
using Zalnodor.Music.Types;

namespace Zalnodor.Music.Player.XAudio2
{
	/// <summary>
	/// Carries the shared objects from the creating thread into the constructor; eventList holds
	/// the two wake-up handles that Initialize places after the critical event.
	/// </summary>
	class FileDecoderThreadParam
	{
		public ManualResetEvent critial;
		public ThreadSharedData<uint> decodePosition;
		public ThreadSharedData<ISongFile> fileInfo;
		public ThreadSharedData<PREPARATION_INFO> preparationNotify;
		public AutoResetEvent[] eventList;
		public ThreadSharedQueue<PCM_DATA_INFO> pcmDataQueue;
		public ThreadSharedData<bool> fatalErrorNotify;
		public FileDecoderThreadParam()
		{
			eventList = new AutoResetEvent[2];
		}
	};

	class FileDecoderThread : DaemonThread
	{
		// 優先順位が高い順
		private const UInt32 EVNET_FILE_INFO			= 0;
		private const UInt32 EVENT_DECODE_POSITION		= 1;
		private const UInt32 EVENT_FILE_DECODE			= 2;
		private const UInt32 EVENT_NUM					= 3;

		public ThreadSharedData<UInt32> _decodePosition;
		public ThreadSharedData<ISongFile> _fileInfo;
		public ThreadSharedData<PREPARATION_INFO> _preparationNotify;
		public ThreadSharedQueue<PCM_DATA_INFO> _pcmDataQueue;

		/// <summary>
		/// Local snapshots, each holding a value and a sequence number, of the shared values;
		/// WaitEvent refreshes them.
		/// </summary>
		SharedData<UInt32> _decodePositionData;
		SharedData<ISongFile> _fileInfoData;
		BinaryReader _reader;
		/// <summary>
		/// Reused read buffer, sized per file in actionFileInfoEvent; each queued chunk gets its
		/// own copy of the bytes read.
		/// </summary>
		byte[] _pcmBuffer;

		EVENT_LISTENER[] _eventListener = new EVENT_LISTENER[EVENT_NUM];
		bool[] _eventTable = new bool[EVENT_NUM];

		public FileDecoderThread(FileDecoderThreadParam parameter)
		{
			Initialize(parameter.critial, parameter.eventList, parameter.fatalErrorNotify);
			_decodePosition = parameter.decodePosition;
			_fileInfo = parameter.fileInfo;
			_preparationNotify = parameter.preparationNotify;
			_pcmDataQueue = parameter.pcmDataQueue;

			_decodePositionData.sequenceNumber = 0;
			_fileInfoData.sequenceNumber = 0;
			// Snapshots start from the current shared values with sequence number 0.
			_decodePositionData.data = _decodePosition.GetNoCheck();
			_fileInfoData.data = _fileInfo.GetNoCheck();

			_eventListener[EVNET_FILE_INFO] = actionFileInfoEvent;
			_eventListener[EVENT_DECODE_POSITION] = actionDecodePositionEvent;
			_eventListener[EVENT_FILE_DECODE] = actionFileDecodeEvent;
			for (int i = 0; i < _eventTable.Length; ++i)
			{
				_eventTable[i] = false;
			}
		}

		public override void Install()
		{
		}

		public override void Uninstall()
		{
			if (_reader != null)
			{
				_reader.Close();
			}
		}

		public override int GetTimeoutTime()
		{
			if (_reader == null)
			{
				// With no reader there is nothing to decode, so the thread sleeps until an event
				// arrives; with a reader open, each 125 ms timeout arms a decode step.
				return Timeout.Infinite;
			}
			return 125;
		}

		public override void WaitEvent(EVENT_WAIT_RESULT waitResult)
		{
			if (EVENT_WAIT_RESULT.EVENT_WAIT_TIMEOUT == waitResult)
			{
				_eventTable[EVENT_FILE_DECODE] = true;
			}

			// The result is ORed in so that a flag still pending is not cleared; the shared values
			// are checked on every wake-up, whatever woke the thread.
			_eventTable[EVNET_FILE_INFO] |= _fileInfo.Get(ref _fileInfoData);
			_eventTable[EVENT_DECODE_POSITION] |= _decodePosition.Get(ref _decodePositionData);
		}

		public override bool[] EventTable
		{
			get
			{
				return _eventTable;
			}
		}

		public override EVENT_LISTENER[] EventListener
		{
			get
			{
				return _eventListener;
			}
		}

		private bool actionFileInfoEvent()
		{
			// Drops chunks of the previous file before switching.
			_pcmDataQueue.Clear();
			if (_reader != null)
			{
				_reader.Close();
			}

			PREPARATION_INFO preparationInfo = new PREPARATION_INFO();
			// Starts as the error type so that, if opening fails, the finally block still
			// publishes an error.
			preparationInfo.type = PPREPARATION_TYPE.PREPARATION_TYPE_FILE_CHANGE_ERROR;
			try
			{
				_reader = _fileInfoData.data.getPCMReader();

				ISongInfo info = _fileInfoData.data.readSongInfo();
				// getPCMReader itself returns null for unplayable files, so a null reader and null
				// info both end up at this throw.
				if (info == null)
				{
					throw new MusicFileException(_fileInfoData.data.filePath, MusicFileException.ErrorType.UnsupportedFormat);
				}
				
				preparationInfo.type = PPREPARATION_TYPE.PREPARATION_TYPE_FILE_CHANGE;
				preparationInfo.channel = (uint)info.SAMPLE_CH;
				preparationInfo.bitsPerSample = (uint)info.SAMPLE_BIT;
				// The duration is published in milliseconds: a DURATION of 215 becomes 215000.
				preparationInfo.duration = (uint)(info.DURATION * 1000);
				preparationInfo.samplingRate = (uint)info.SAMPLE_RATE;
				_pcmBuffer = new byte[PlayerParameter.GetSizeForOneDecode(preparationInfo.channel, preparationInfo.bitsPerSample, preparationInfo.samplingRate)];
			}
			catch (MusicFileException e)
			{
				ExceptionLog.Write(e, "FileDecoderThread::actionFileInfoEvent");
				if (_reader != null)
				{
					_reader.Close();
					_reader = null;
				}
			}
			finally
			{
				_preparationNotify.Set(preparationInfo);
			}

			// Always returns true, so the flag is cleared even after a failure.
			return true;
		}

		private bool actionDecodePositionEvent()
		{
			// Starts from the last published state; unless a branch changes the type, the same
			// info is republished.
			PREPARATION_INFO info = _preparationNotify.GetNoCheck();
			try
			{
				_pcmDataQueue.Clear();
				if (_reader == null)
				{
					info.type = PPREPARATION_TYPE.PREPARATION_TYPE_POSITION_CHANGE_ERROR;
				}
				else if (PPREPARATION_TYPE.PREPARATION_TYPE_IDLE == info.type || PPREPARATION_TYPE.PREPARATION_TYPE_POSITION_CHANGE == info.type)
				{
					// Seeks only in IDLE or POSITION_CHANGE. In any other state, for example just
					// after FILE_CHANGE, nothing moves and the info goes out unchanged.
					_reader.BaseStream.Seek(translateMsecToByte(_decodePositionData.data, info), SeekOrigin.Begin);

					info.type = PPREPARATION_TYPE.PREPARATION_TYPE_POSITION_CHANGE;
				}
			}
			catch (IOException e)
			{
				ExceptionLog.Write(e, "FileDecoderThread::actionDecodePositionEvent");
				// After a failed seek the reader is closed and dropped, so decoding stops until
				// the next file change opens another one.
				_reader.Close();
				_reader = null;
				info.type = PPREPARATION_TYPE.PREPARATION_TYPE_POSITION_CHANGE_ERROR;
			}
			catch (Exception)
			{
				// Any other exception marks the error, which the finally block publishes; the
				// exception is then rethrown, ending the thread loop and raising the fatal error
				// flag.
				info.type = PPREPARATION_TYPE.PREPARATION_TYPE_POSITION_CHANGE_ERROR;
				throw;
			}
			finally
			{
				_preparationNotify.Set(
					info
				);
			}
			return true;
		}

		private UInt32 translateMsecToByte(UInt32 msec, PREPARATION_INFO info)
		{
			// Byte offset = whole frames (msec × rate / 1000) × bytes per sample × channels. For example, 1500 ms
			// at 44100 Hz, 16-bit stereo gives 264600. The product is computed in 64 bits before
			// narrowing to uint.
			return (uint)(((UInt64)msec) * info.samplingRate / 1000 * (info.bitsPerSample / 8) * info.channel);
		}

		private bool actionFileDecodeEvent()
		{
			if (_reader == null)
			{
				return true;
			}
			if (_pcmBuffer == null)
			{
				return true;
			}
			// A full queue skips this turn; the next timeout tries again.
			if (_pcmDataQueue.isFull())
			{
				return true;
			}

			PCM_DATA_INFO decodedData = new PCM_DATA_INFO();
			PREPARATION_INFO info = _preparationNotify.GetNoCheck();
			if (PPREPARATION_TYPE.PREPARATION_TYPE_IDLE == info.type || PPREPARATION_TYPE.PREPARATION_TYPE_POSITION_CHANGE == info.type)
			{
				try
				{
					// The chunk's timestamp is the stream position before reading. For example,
					// 264600 bytes at 44100 Hz, 16-bit stereo gives 264600 / 2 / 2 × 1000 / 44100
					// = 1500 ms.
					decodedData.position = translateByteToMsec((uint)_reader.BaseStream.Position, info);

				    uint size = (uint)_reader.Read(_pcmBuffer, 0, _pcmBuffer.Length);
				    // Nothing read means the end of the stream, and nothing is queued.
				    if (size == 0) return true;
					decodedData.pcmData = new byte[size];
					Array.Copy(_pcmBuffer, 0, decodedData.pcmData, 0, (long)size);

	                // A short read, or a position at the stream end, marks the final chunk.
	                if( size < _pcmBuffer.Length || _reader.BaseStream.Position >= _reader.BaseStream.Length )
		            {
			            decodedData.isLast = true;
				    }
					else
					{
						decodedData.isLast = false;
					}
				    _pcmDataQueue.Enqueue(decodedData);
				}
				catch (IOException e)
				{
					ExceptionLog.Write(e, "FileDecoderThread::Read");
					_reader.Close();
					_reader = null;
				}
			}
			return true;
		}

		private UInt32 translateByteToMsec(uint bytePosition, PREPARATION_INFO info)
		{
			// A zero format field would cause a division by zero, so 0 ms is returned instead.
			if (info.bitsPerSample == 0 || info.channel == 0 || info.samplingRate == 0)
			{
				return 0;
			}
			return (uint)(((UInt64)bytePosition) / (info.bitsPerSample / 8) / info.channel * 1000 / info.samplingRate);
		}

	}
}
