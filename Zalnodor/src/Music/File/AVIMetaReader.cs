/*
 * Opens a file, checks that it is a RIFF container with form type "AVI ", and walks its chunk tree
 * to collect the main header and every stream header. The constructor reads the outer header and
 * passes the end offset of the RIFF body to readChunk. readChunk loops over chunks up to that
 * limit and recurses into "hdrl" and "strl" lists, using each list's own end as the new limit.
 * readStruct turns a fixed-size run of bytes into a sequential-layout class, and readString reads
 * fixed-length ASCII tags; the file is closed before the constructor returns.
 */
namespace Zalnodor.Music.File
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Text;

	/// <summary>
	/// Aviファイルのヘッダーを見るときに使用するリーダー
	/// </summary>
	public class AVIMetaReader
	{
		/// <summary>
		/// チャンクヘッダー用の共通ヘッダー
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private class ChunkHeader
		{
			/// <summary>
			/// With the default ANSI character set each char marshals as one byte, so this header
			/// takes eight bytes: a four-byte tag followed by the 32-bit size.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
			public char[] fcc = new char[4];
			/// <summary>
			/// Size of the chunk's data only, not counting these eight header bytes; readChunk adds
			/// it to the position just after the header.
			/// </summary>
			public UInt32 cb;
		}

		/// <summary>
		/// avihチャンクの内容
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public class AVIMAINHEADER
		{
			/// <summary>
			/// readStruct copies raw bytes in declaration order, so the order and width of these
			/// fields must match the avih layout byte for byte.
			/// </summary>
			public UInt32 dwMicroSecPerFrame;
			public UInt32 dwMaxBytesPerSec;
			public UInt32 dwPaddingGranularity;
			public UInt32 dwFlags;
			public UInt32 dwTotalFrames;
			public UInt32 dwInitialFrames;
			public UInt32 dwStreams;
			public UInt32 dwSuggestedBufferSize;

			public UInt32 dwWidth;
			public UInt32 dwHeight;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
			public UInt32[] dwReserved = new UInt32[4];
		}

		/// <summary>
		/// strhチャンクの内容
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public class AVISTREAMHEADER
		{
			/// <summary>
			/// Same rule as the main header: field order and widths decide which file bytes land in
			/// which field.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
			public char[] fccType = new char[4];	// 'vids' 'auds' 'txts'

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
			public char[] fccHandler = new char[4];	// video - fccHandler
			// audio - must be zero
			public uint dwFlags;	// Contains AVITF_* flags

			public UInt16 wPriority;
			public UInt16 wLanguage;

			public uint dwInitialFrames;
			public uint dwScale;
			public uint dwRate;	// dwRate / dwScale == samples/second
			public uint dwStart;
			public uint dwLength;	// In units above...

			public uint dwSuggestedBufferSize;
			public UInt32 dwQuality;
			public UInt32 dwSampleSize;
			public Int16 rcFrame_left;
			public Int16 rcFrame_top;
			public Int16 rcFrame_right;
			public Int16 rcFrame_bottom;
		}

		/// <summary>
		/// ファイルサイズ
		/// </summary>
		public long fileSize;

		/// <summary>
		/// avifヘッダのメインヘッダ
		/// </summary>
		public AVIMAINHEADER mainHeader = new AVIMAINHEADER();

		/// <summary>
		/// avifヘッダのs区切りのヘッダ
		/// </summary>
		public List<AVISTREAMHEADER> streamHeader = new List<AVISTREAMHEADER>();

		/// <summary>
		/// オブジェクトの初期化
		/// </summary>
		/// <param name="fileName">ファイル名</param>
		public AVIMetaReader(string fileName)
		{
			using (Stream strm = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				//ストリームの長さ
				fileSize = strm.Length;
				//共通ヘッダーを読む
				ChunkHeader commonHeader = readStruct<ChunkHeader>(strm);
				//ファイルフォーマット確認
				if (new string(commonHeader.fcc) != "RIFF")
				{
					// Not Supported
					throw new InvalidDataException("not RIFF");
				}

				//格納場所計算用の座標
				long dataOfs = strm.Position + commonHeader.cb;
				//ファイルフォーマットフォーマット確認
				string temp = readString(strm, 4);
				if (temp != "AVI ")
				{
					// Not Supported
					throw new InvalidDataException("not AVI");
				}
				// dataOfs was taken before the form type was read, because the RIFF size counts
				// that tag; for example, cb = 1000 after the 8-byte header gives dataOfs = 1008,
				// and chunk parsing starts at offset 12.
				readChunk(strm, dataOfs);
			}
		}

		/// <summary>
		/// チャンクを読む再帰関数
		/// </summary>
		/// <param name="stream">ストリーム</param>
		/// <param name="posAllEnd">読み込み終了位置</param>
		private void readChunk(Stream stream, long posAllEnd)
		{
			while (stream.Position < posAllEnd)
			{
				ChunkHeader header = readStruct<ChunkHeader>(stream);
				// End of this chunk's data, before any pad byte.
				long posDataEnd = stream.Position + header.cb;

				switch (new string(header.fcc))
				{
					case "LIST":
						// Reading the list type uses four bytes of the payload; list types other
						// than the two below, such as "movi", are skipped by the seek after the
						// switch.
						string type = readString(stream, 4);
						//LISTタイプ確認
						switch (type)
						{
							// その他のチャンクは読まない
							case "hdrl":
							// "hdrl" holds avih and the "strl" lists, and each "strl" holds a
							// strh, so recursing with the list's end keeps the nested reads inside
							// the list.
							case "strl":
								// 再帰呼び出し
								readChunk(stream, posDataEnd);
								break;
						}
						break;

					case "avih":
						// メインヘッダー
						this.mainHeader = readStruct<AVIMAINHEADER>(stream);
						break;

					case "strh":
						// 必要な文だけ読み込む
						this.streamHeader.Add(readStruct<AVISTREAMHEADER>(stream));
						break;
				}

				//ヘッダ拡張
				if (posDataEnd < posAllEnd && (posDataEnd % 2) != 0)
					posDataEnd++;

				// An odd-sized chunk is followed by one pad byte unless that would pass the
				// enclosing limit; for example, data starting at 20 with cb = 5 ends at 25, and
				// the next header is read at 26. A short read is fixed by seeking, while reading
				// past the end, such as a struct larger than cb, throws.
				if (stream.Position < posDataEnd)
				{
					//指定の長さ分読まずにパスしてしまった場合は、ここで再生のために移動する
					stream.Seek(posDataEnd, SeekOrigin.Begin);
				}
				else if (posDataEnd < stream.Position)
				{
					//指定の長さ分読んだり、mallocしていた場合
					throw new InvalidDataException("データサイズが計算と合いません。");
				}
			}
		}


		/// <summary>
		/// 構造体読み込み
		/// </summary>
		private static T readStruct<T>(Stream stream)
		{
			IntPtr ptr = IntPtr.Zero;
			try
			{
				int structSize = Marshal.SizeOf(typeof(T));
				byte[] buffer = new byte[structSize];

				int readed = stream.Read(buffer, 0, buffer.Length);
				// A short read throws, so a partly filled struct is never returned.
				if (readed != buffer.Length) throw new EndOfStreamException();

				ptr = Marshal.AllocHGlobal(structSize);
				Marshal.Copy(buffer, 0, ptr, structSize);


				// The bytes go through unmanaged memory so that PtrToStructure can build a new
				// instance using the marshaling layout.
				T t = (T)Marshal.PtrToStructure(ptr, typeof(T));

				return t;
			}
			finally
			{
				if (ptr != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(ptr);
					ptr = IntPtr.Zero;
				}
			}
		}

		/// <summary>
		/// 文字列読み込み
		/// </summary>
		private static string readString(Stream stream, int size)
		{
			byte[] bytes = new byte[size];
			int readed = stream.Read(bytes, 0, size);
			if (readed != size) throw new EndOfStreamException();
			return Encoding.ASCII.GetString(bytes);
		}

	}
}
