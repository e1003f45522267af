namespace Zalnodor.Utility
{
	using System;
	using System.Collections.Generic;
	using System.Text;
	using System.IO;

	/// <summary>
	/// 書き込む専用のリフォーマットストリーム
	/// </summary>
	public class RiffOutputStream : ProxyStream
	{
		/// <summary>
		/// チャンク座
		/// </summary>
		/// <param name="stream">ストリーム</param>
		/// <param name="chunkID">チャンクID</param>
		/// <param name="chunkPos">チャンクのデータブロックの位置</param>
		public delegate void ChunkDelegate(RiffOutputStream stream, string chunkID, long chunkPos);

		/// <summary>
		/// チャンクID=>データブロックの座標の対応
		/// </summary>
		private class ChunkPos
		{
			/// <summary>
			/// チャンクID
			/// </summary>
			public string chunkID;

			/// <summary>
			/// データブロックの座標
			/// </summary>
			public long chunkPos;

			/// <summary>
			/// コールバック
			/// </summary>
			public ChunkDelegate endChunkCallback;

			/// <summary>
			/// チャンク座
			/// </summary>
			public ChunkPos(string chunkID, long chunkPos, ChunkDelegate endChunkCallback)
			{
				this.chunkID = chunkID;
				this.chunkPos = chunkPos;
				this.endChunkCallback = endChunkCallback;
			}
		}

		/// <summary>
		/// チャンクの書き込み位置の記録
		/// </summary>
		private Stack<ChunkPos> posStack = new Stack<ChunkPos>();

		/// <summary>
		/// 書き込む専用のリフォーマットストリーム
		/// </summary>
		public RiffOutputStream(Stream baseStream)
			: base(baseStream)
		{
		}

		/// <summary>
		/// 文字列を出力する
		/// 日本語文字などは出力できないので注意すること
		/// </summary>
		public void WriteAscii(string str)
		{
			// Chunk IDs must be four ASCII characters so that the 8-byte header EndChunk assumes
			// holds. Other characters become '?'.
			byte[] buffer = Encoding.ASCII.GetBytes(str);
			Write(buffer, 0, buffer.Length);
		}

		/// <summary>
		/// uint型を出力する
		/// </summary>
		public void WriteUInt(uint n)
		{
			// BitConverter writes in machine byte order, which is little-endian on Windows, as
			// RIFF sizes require.
			byte[] buffer = BitConverter.GetBytes(n);
			Write(buffer, 0, buffer.Length);
		}

		/// <summary>
		/// チャンク出力開始
		/// </summary>
		/// <param name="chunkID">チャンクID</param>
		/// <param name="endChunkCallback">チャンク出力完了時に呼び出すコールバック</param>
		public void StartChunk(string chunkID, ChunkDelegate endChunkCallback)
		{
			// Records where the header starts so EndChunk can patch the size. Chunks nest on this
			// stack and must end in reverse order.
			posStack.Push(new ChunkPos(chunkID, this.Position, endChunkCallback));
			WriteAscii(chunkID);
			// Placeholder size, overwritten by EndChunk once the data length is known.
			WriteUInt(0);
		}

		/// <summary>
		/// チャンク出力開始
		/// </summary>
		/// <param name="chunkID">チャンクID</param>
		public void StartChunk(string chunkID)
		{
			StartChunk(chunkID, null);
		}

		/// <summary>
		/// チャンク出力終了
		/// </summary>
		public void EndChunk()
		{
			ChunkPos chunkPos = posStack.Pop();
			long savePos = Position;
			try
			{
				Seek(chunkPos.chunkPos + sizeof(uint), SeekOrigin.Begin);
				// The size excludes the 4-byte ID and the 4-byte size field. A chunk started at 12
				// with the stream now at 120 gets 100.
				WriteUInt((uint)(savePos - chunkPos.chunkPos - sizeof(uint) - sizeof(uint)));
			}
			finally
			{
				// Returns to the end of the written data even if patching fails, so later writes
				// append.
				Seek(savePos, SeekOrigin.Begin);
			}
			
			if (chunkPos.endChunkCallback != null)
			{
				// The callback sees the size already patched and the position restored.
				chunkPos.endChunkCallback(this, chunkPos.chunkID, chunkPos.chunkPos);
			}
		}

		/// <param name="disposing">Disposeメソッドから呼ばれた場合はtrue、ファイナライザから呼ばれた場合はfalse</param>
		protected override void Dispose(bool disposing)
		{
			// Ends any chunks still open so their sizes are written before the base stream is
			// closed.
			while (0 < posStack.Count)
			{
				EndChunk();
			}
			base.Dispose(disposing);
		}
	}
}
