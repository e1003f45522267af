namespace Zalnodor.Utility
{
	using System.IO;

	/// <summary>
	/// 機能拡張されたStream
	/// </summary>
	public abstract class ProxyStream : Stream
	{
		/// <summary>
		/// 元のStream
		/// </summary>
		protected Stream _baseStream;

		/// <summary>
		/// 機能拡張されたStream
		/// </summary>
		public ProxyStream(Stream baseStream)
		{
			// Every member forwards to this stream. Only Flush and Dispose check it for null, so
			// other members throw once it is gone.
			_baseStream = baseStream;
		}

		/// <summary>
		/// Streamからの読み込みをサポートするかどうか
		/// </summary>
		/// <returns>サポートするかどうかを示す値。</returns>
		public override bool CanRead
		{
			get { return _baseStream.CanRead; }
		}

		/// <summary>
		/// Streamのシークをサポートするかどうか
		/// </summary>
		/// <returns>サポートするかどうかを示す値。</returns>
		public override bool CanSeek
		{
			get { return _baseStream.CanSeek; }
		}

		/// <summary>
		/// Streamへの書き込みをサポートするかどうか
		/// </summary>
		/// <returns>サポートするかどうかを示す値。</returns>
		public override bool CanWrite
		{
			get { return _baseStream.CanWrite; }
		}

		/// <summary>
		/// Streamがフラッシュデータすべてを下層のストアにクリアする
		/// </summary>
		public override void Flush()
		{
			// Also works after Dispose, which sets the base to null.
			if (_baseStream != null) _baseStream.Flush();
		}

		/// <summary>
		/// Streamのバイト単位の長さ
		/// </summary>
		/// <returns>足りないストリームをによって占められる可能性がある統合されたバイト数。</returns>
		public override long Length
		{
			get { return _baseStream.Length; }
		}

		/// <summary>
		/// Streamの現在の位置
		/// </summary>
		/// <returns>終えたすべてのバイトを読み書きした場合のストリーム内のバイト数位置。</returns>
		public override long Position
		{
			get { return _baseStream.Position; }
			set { _baseStream.Position = value; }
		}

		/// <summary>
		/// バックアップストアからStreamバイトのシーケンスを読み込む
		/// </summary>
		public override int Read(byte[] buffer, int offset, int count)
		{
			return _baseStream.Read(buffer, offset, count);
		}

		/// <summary>
		/// Streamからのストリーム内の位置
		/// </summary>
		public override long Seek(long offset, SeekOrigin origin)
		{
			return _baseStream.Seek(offset, origin);
		}

		/// <summary>
		/// Streamの長さを設定する
		/// </summary>
		public override void SetLength(long value)
		{
			_baseStream.SetLength(value);
		}

		/// <summary>
		/// ストリームを使用してバックアップストアにシーケンスを書
		/// </summary>
		public override void Write(byte[] buffer, int offset, int count)
		{
			_baseStream.Write(buffer, offset, count);
		}

		/// <param name="disposing">Disposeメソッドから呼ばれた場合はtrue、ファイナライザから呼ばれた場合はfalse</param>
		protected override void Dispose(bool disposing)
		{
			// The base stream is owned by this proxy and closed with it. The reference is dropped
			// in both paths, so later calls to members other than Flush fail.
			if (disposing && _baseStream != null) _baseStream.Dispose();
			_baseStream = null;
		}
	}
}
