/*
 * Starts a player thread and a file decoder thread in the background, and exposes properties
 * through which a GUI talks to them. Every request or notice travels in a ThreadSharedData slot
 * built with the AutoResetEvent of the thread that waits on it. GUI requests wake the player,
 * player requests wake the decoder, and decoder and engine notices wake the player. Decoded PCM
 * moves between the two threads in a ThreadSharedQueue. Getters poll PLAY_INFO published by the
 * player without waiting. Dispose signals one ManualResetEvent shared by both threads and then
 * joins them.
 */
using Zalnodor.Music.File;
using Zalnodor.Music.Types;
using Zalnodor.Utility;
using System;
using System.Linq;
using System.Text;
using System.Threading;

namespace Zalnodor.Music.Player.XAudio2
{
    /// <summary>
    /// XAudio2再生スレッド起動準備
    /// </summary>
    class XAudio2Control : IDisposable
    {
        /// <summary>
        /// Handed to both threads as critial and set only in Dispose. Being manual-reset, it stays
        /// signalled once set, so both threads can observe it.
        /// </summary>
        private ManualResetEvent _critical;
        #region イベント
        /// <summary>
        /// Indexed by the constants below. EVENT_NUM sizes the array, so a new event needs a new
        /// index and a larger EVENT_NUM.
        /// </summary>
        private AutoResetEvent[] _event = new AutoResetEvent[EVENT_NUM];
        private const int GUI_to_PLAYER = 0;            // GUI ---> Player
        private const int PLAYER_to_DECODER = 1;        // Player ---> Decoder
        private const int DECODER_to_PLAYER = 2;        // Decode ---> Player
        private const int ENGINE_to_PLAYER = 3;         // Engine ---> Player
        /// <summary>
        /// Passed to the queue and to the decoder thread.
        /// </summary>
        private const int QUEUE_for_DEQUEUE = 4;
        /// <summary>
        /// Passed to the queue and to the player thread.
        /// </summary>
        private const int QUEUE_for_ENQUEUE = 5;
        private const int EVENT_NUM = 6;
        #endregion // #イベント
        #region 内部データ
        /// <summary>
        /// プレイヤーへの処理要求情報
        /// 　GUI、ディコーダー ---> プレーヤ
        /// </summary>
        private ThreadSharedData<PLAY_STATUS> _playOperation;
        private ThreadSharedData<bool> _muteOperation;
        private ThreadSharedData<SABI_INFO> _sabiInfo;
        private ThreadSharedData<uint> _volume;
        private ThreadSharedData<uint> _position;

        /// <summary>
        /// プレイヤーの稼動情報
        /// 　プレーヤー ---> GUI、ディコーダー
        /// </summary>
        private ThreadSharedData<PLAY_INFO> _playingInfo;
        private ThreadSharedData<uint> _decodePosition;
        private ThreadSharedData<ISongFile> _fileInfoToPlayer;
        private ThreadSharedData<ISongFile> _fileInfoToDecoder;
        private ThreadSharedData<PREPARATION_INFO> _preparationNotify;
        /// <summary>
        /// Index 0 is given to the player thread and index 1 to the decoder. CheckError polls both.
        /// </summary>
        private ThreadSharedData<bool>[] _fatalErrorNotify = new ThreadSharedData<bool>[2];
        #endregion // 内部データ
        #region ディコード情報
        /// <summary>
        /// ディコードデータ
        /// プレイヤー <==> ディコーダー
        /// </summary>
        private ThreadSharedQueue<PCM_DATA_INFO> _pcmDataQueue;
        #endregion // ディコード情報
        #region XAudio2再生情報
        /// <summary>
        /// XAudio2コールバックからのデータ出力準備
        /// </summary>
        private ThreadSharedData<bool> _bufferOutputNotify;
        /// <summary>
        /// XAudio2エラー
        /// 　１、XAudio2ThreadのLateサンプリング
        /// </summary>
        private ThreadSharedData<bool> _xaudio2ErrorNotify;
        #endregion // XAudio2再生情報
        #region スレッド数
        /// <summary>
        /// Index 0 runs the player and index 1 runs the decoder.
        /// </summary>
        private Thread[] _threads = new Thread[2];
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public XAudio2Control()
        {
            // Must run first, because initializeThreads copies the shared-object references into
            // the thread parameters.
            initializeSharedData();
            initializeThreads();
        }

        /// <summary>
        /// 共有データの初期化
        /// </summary>
        private void initializeSharedData()
        {
            _critical = new ManualResetEvent(false);

            for (int i = 0; i < _event.Length; i++)
            {
                _event[i] = new AutoResetEvent(false);
            }

            SABI_INFO sabiInfo;
            sabiInfo.Start = 0;
            sabiInfo.Duration = 0;

            PLAY_INFO playingInfo;
            playingInfo.playingTime = 0;
            playingInfo.duration = 0;
            playingInfo.isMute = false;
            playingInfo.volume = 0;
            playingInfo.status = PLAY_STATUS.INVALID;

            PREPARATION_INFO prepInfo;
            prepInfo.type = PPREPARATION_TYPE.INVALID;
            prepInfo.bitsPerSample = 0;
            prepInfo.channel = 0;
            prepInfo.samplingRate = 0;
            prepInfo.duration = 0;

            // These six GUI-side slots share one event, so a single wake of the player can stand
            // for a change in any of them.
            _playOperation = new ThreadSharedData<PLAY_STATUS>(PLAY_STATUS.INVALID, _event[GUI_to_PLAYER]);
            _muteOperation = new ThreadSharedData<bool>(false, _event[GUI_to_PLAYER]);
            _sabiInfo = new ThreadSharedData<SABI_INFO>(sabiInfo, _event[GUI_to_PLAYER]);
            _volume = new ThreadSharedData<uint>(0, _event[GUI_to_PLAYER]);
            _position = new ThreadSharedData<uint>(0, _event[GUI_to_PLAYER]);
            _fileInfoToPlayer = new ThreadSharedData<ISongFile>(null, _event[GUI_to_PLAYER]);

            // Built with no event: the player publishes here and the GUI-facing getters poll it,
            // so writing it wakes nobody.
            _playingInfo = new ThreadSharedData<PLAY_INFO>(playingInfo, null);
            // Both player-to-decoder slots signal PLAYER_to_DECODER, which is the decoder's
            // eventList[0].
            _decodePosition = new ThreadSharedData<uint>(0, _event[PLAYER_to_DECODER]);
            _fileInfoToDecoder = new ThreadSharedData<ISongFile>(null, _event[PLAYER_to_DECODER]);
            // Signals DECODER_to_PLAYER, which is the player's eventList[1], even though both
            // threads receive this slot.
            _preparationNotify = new ThreadSharedData<PREPARATION_INFO>(prepInfo, _event[DECODER_to_PLAYER]);

            // Buffer-ready and engine-error notices share ENGINE_to_PLAYER, the player's
            // eventList[2].
            _bufferOutputNotify = new ThreadSharedData<bool>(false, _event[ENGINE_to_PLAYER]);
            _xaudio2ErrorNotify = new ThreadSharedData<bool>(false, _event[ENGINE_to_PLAYER]);

            _pcmDataQueue = new ThreadSharedQueue<PCM_DATA_INFO>(2, _event[QUEUE_for_DEQUEUE], _event[QUEUE_for_ENQUEUE]);

            // Built with no event, so setting a fatal error wakes no thread and is only seen when
            // CheckError polls.
            _fatalErrorNotify[0] = new ThreadSharedData<bool>(false, null);
            _fatalErrorNotify[1] = new ThreadSharedData<bool>(false, null);
        }

        /// <summary>
        /// スレッド生成と初期化
        /// </summary>
        /// <returns></returns>
        private void initializeThreads()
        {
            // Player parameters: eventList holds, in order, GUI_to_PLAYER, DECODER_to_PLAYER,
            // ENGINE_to_PLAYER and QUEUE_for_ENQUEUE.
            XAudio2MusicPlayerThreadParam param = new XAudio2MusicPlayerThreadParam();

            param.critial                   = _critical;
            param.eventList[0]              = _event[GUI_to_PLAYER];
            param.eventList[1]              = _event[DECODER_to_PLAYER];
            param.eventList[2]              = _event[ENGINE_to_PLAYER];
            param.eventList[3]              = _event[QUEUE_for_ENQUEUE];
            param.playOperation             = _playOperation;
            param.muteOperation             = _muteOperation;
            param.sabiInfo                  = _sabiInfo;
            param.volume                    = _volume;
            param.position                  = _position;
            // Internal
            param.playingInfo               = _playingInfo;
            param.decodePosition            = _decodePosition;
            param.fileInfoToPlayer          = _fileInfoToPlayer;
            param.fileInfoToDecoder         = _fileInfoToDecoder;
            param.preparationNotify         = _preparationNotify;
            param.bufferOutputNotify        = _bufferOutputNotify;
            param.xaudio2ErrorNotify        = _xaudio2ErrorNotify;
            // Share
            param.pcmDataQueue              = _pcmDataQueue;
            param.fatalErrorNotify          = _fatalErrorNotify[0];

            // Decoder parameters: it waits on PLAYER_to_DECODER and QUEUE_for_DEQUEUE, and it
            // shares the same queue object with the player.
            FileDecoderThreadParam param2 = new FileDecoderThreadParam();
            param2.critial                  = _critical;
            param2.eventList[0]             = _event[PLAYER_to_DECODER];
            param2.eventList[1]             = _event[QUEUE_for_DEQUEUE ];
            // Interal
            param2.decodePosition           = _decodePosition;
            param2.fileInfo                 = _fileInfoToDecoder;
            param2.preparationNotify        = _preparationNotify;
            param2.pcmDataQueue             = _pcmDataQueue;
            param2.fatalErrorNotify         = _fatalErrorNotify[1];

            // プレイヤースレッド
            _threads[0] = new Thread((new XAudio2MusicPlayerThread(param)).Run);
            _threads[0].Name = typeof(XAudio2MusicPlayerThread).Name;
            // Background threads do not keep the process alive when Dispose is never called.
            _threads[0].IsBackground = true;

            // ファイルディコード
            _threads[1] = new Thread((new FileDecoderThread(param2)).Run);
            _threads[1].Name = typeof(FileDecoderThread).Name;
            _threads[1].IsBackground = true;

            // Both threads start only after both parameter objects are complete.
            _threads[0].Start();
            _threads[1].Start();
        }

        /// <summary>
        /// オブジェクト破棄
        /// </summary>
        void IDisposable.Dispose()
        {
            // The stop event is set before joining, so the threads are told to end before Join
            // waits for them.
            _critical.Set();

            _threads[0].Join();
            _threads[1].Join();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <returns></returns>
        public bool initialize()
        {
            // Returns true when neither thread has flagged a fatal error. Because CheckError
            // clears the flags, each error is reported only once.
            return (CheckError == false);
        }

        /// <summary>
        /// 再生位置の取得・設定
        /// </summary>
        public uint Position
        {
            // Reads the time published by the player but writes a request, so a read right after a
            // set can still show the old position.
            get { return _playingInfo.GetNoCheck().playingTime; }
            set { _position.Set(value); }
        }
        /// <summary>
        /// 再生時間の取得
        /// </summary>
        public uint Duration
        {
            get { return _playingInfo.GetNoCheck().duration; }
        }
        /// <summary>
        /// サビ再生中ならtrue
        /// </summary>
        public bool IsSabi
        {
            get { return (_playingInfo.GetNoCheck().status == PLAY_STATUS.SABI_PLAY); }
        }
        /// <summary>
        /// 音量の取得・設定
        /// </summary>
        public uint Volume
        {
            // Unlike the other getters, this reads back the requested value rather than the
            // player's reported PLAY_INFO.volume.
            get { return _volume.GetNoCheck(); }
            set { _volume.Set(value); }
        }
        /// <summary>
        /// ボリュームミュートの取得・設定
        /// </summary>
        public bool IsVolumeMute
        {
            // Reports the player's published state, which can lag behind a value just written to
            // _muteOperation.
            get { return _playingInfo.GetNoCheck().isMute; }
            set { _muteOperation.Set(value); }
        }
        /// <summary>
        /// 再生状態の取得・設定
        /// </summary>
        public PLAY_STATUS PlayStatus
        {
            get { return _playingInfo.GetNoCheck().status; }
            set { _playOperation.Set(value); }
        }
        /// <summary>
        /// サビ情報の取得・設定
        /// </summary>
        public SABI_INFO SabiInfo
        {
            get { return _sabiInfo.GetNoCheck(); }
            set { _sabiInfo.Set(value); }
        }
        /// <summary>
        /// ファイル情報の設定
        /// </summary>
        public string FilePath
        {
            // Each assignment wraps the path in a new NativeFlacSongFile and hands it to the
            // player, never directly to the decoder.
            set { _fileInfoToPlayer.Set(new NativeFlacSongFile(value)); }
        }

        /// <summary>
        /// エラーの確認
        /// </summary>
        public bool CheckError
        { get {
                // Reads both flags and then clears them with SetNoEvent, so no thread is woken.
                // For example, player true and decoder false returns true, and the next call
                // returns false unless a flag is set again.
                bool player = _fatalErrorNotify[0].GetNoCheck();
                bool decoder = _fatalErrorNotify[1].GetNoCheck();
                _fatalErrorNotify[0].SetNoEvent(false);
                _fatalErrorNotify[1].SetNoEvent(false);
                return (player || decoder) ? true : false; 
        } }
    }
}
