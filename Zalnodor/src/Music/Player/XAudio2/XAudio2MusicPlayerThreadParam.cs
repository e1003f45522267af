namespace Zalnodor.Music.Player.XAudio2
{
	using System.Threading;
	using Zalnodor.Music.File;
	using Zalnodor.Music.Types;
	using Zalnodor.Utility;

	/// <summary>
	/// XA2SourceVoiceOperationのプライベートメンバにアクセスするためのメンバをまとめて格納
	/// </summary>
	class XAudio2MusicPlayerThreadParam
	{
		/// <summary>
		/// プレイヤーから他スレッドへ終了指示が出たことを伝える重要停止通知イベント
		/// </summary>
		public ManualResetEvent critial;

		/// <summary>
		/// プレイヤーから他のスレッドへの操作指令
		/// </summary>
		public ThreadSharedData<PLAY_STATUS> playOperation;

		/// <summary>
		/// プレイヤーから他のスレッドへの操作指令
		/// </summary>
		public ThreadSharedData<bool> muteOperation;

		/// <summary>
		/// プレイヤーから他のスレッドへの指令
		/// </summary>
		public ThreadSharedData<SABI_INFO> sabiInfo;

		/// <summary>
		/// プレイヤーから他のスレッドへの指令
		/// </summary>
		public ThreadSharedData<uint> volume;

		/// <summary>
		/// プレイヤーから他のスレッドへの指令
		/// </summary>
		public ThreadSharedData<uint> position;

		/// <summary>
		/// スレッドからプレイヤーへの再生状態
		/// </summary>
		public ThreadSharedData<PLAY_INFO> playingInfo;

		/// <summary>
		/// スレッドからプレイヤーへの再生状態
		/// </summary>
		public ThreadSharedData<uint> decodePosition;

		/// <summary>
		/// コントロールスレッドからプレイヤーへの情報通知
		/// </summary>
		public ThreadSharedData<ISongFile> fileInfoToPlayer;

		/// <summary>
		/// コントロールスレッドからデコードスレッドへの情報通知
		/// </summary>
		public ThreadSharedData<ISongFile> fileInfoToDecoder;

		/// <summary>
		/// スレッドからプレイヤーへの準備状態を通知する手段
		/// </summary>
		public ThreadSharedData<PREPARATION_INFO> preparationNotify;

		/// <summary>
		/// 出力バッファ出力依頼
		/// </summary>
		public ThreadSharedData<bool> bufferOutputNotify;

		/// <summary>
		/// デコードスレッドから出力する用の共有キュー
		/// </summary>
		public ThreadSharedQueue<PCM_DATA_INFO> pcmDataQueue;

		/// <summary>
		/// スレッドからプレイヤーへの致命的なエラーを通知する手段
		/// </summary>
		public ThreadSharedData<bool> fatalErrorNotify;

		/// <summary>
		/// スレッドからプレイヤーへのXAudio2のエラーを通知する手段
		/// </summary>
		public ThreadSharedData<bool> xaudio2ErrorNotify;

		/// <summary>
		/// 各スレッドで実行したい処理を管理
		/// </summary>
		public AutoResetEvent[] eventList = new AutoResetEvent[4];
	}
}
