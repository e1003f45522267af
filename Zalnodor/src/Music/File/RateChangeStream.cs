/*
 * Wraps a PCM source stream and presents a forward-only stream of converted samples. The
 * constructor checks the formats and sizes three buffers. Each refill in Read takes one block of
 * 320 input frames and converts bit depth and channel count in managed code into _cnvInBuf. When
 * the rates differ, it then calls the native SamplingRateChangeTo44100, which fills _outBuf with
 * 441 frames from 32000 Hz input or 294 frames from 48000 Hz input; both blocks cover 10 ms or
 * 6.67 ms of input respectively. Buffers are shared when a stage is not needed: _inBuf is
 * _cnvInBuf when the sample format is unchanged, and _outBuf is _cnvInBuf when the rate is
 * unchanged. Seek moves only forward, by reading and discarding, and _position counts output bytes
 * handed out.
 */
namespace Zalnodor.Music.File 
{
	using System;
	using System.IO;
	using System.Runtime.InteropServices;

	/// <summary>
	/// リサンプリングストリーム
	/// MFWavSinkのAPIを利用する
	/// 48000Hz/16bit/2ch=>44100Hz/16bit/2ch
	/// 48000Hz/24bit/2ch=>44100Hz/16bit/2ch
	/// 32000Hz/16bit/2ch=>44100Hz/16bit/2ch
	/// </summary>
	class RateChangeStream : System.IO.Stream
	{

		/// <summary>
		/// 入力サンプル数は320固定です。
		/// </summary>
		private const int C_INPUT_SAMPLE = 320;

		/// <summary>
		/// 出力サンプル数は441固定です。
		/// </summary>
		private const int C_OUTPUT_SAMPLE_320 = 441;

		/// <summary>
		/// 出力サンプル数は294固定です。
		/// </summary>
		private const int C_OUTPUT_SAMPLE_480 = 294;


		/// <summary>
		/// リサンプリング前のストリーム
		/// </summary>
		private Stream _baseStream;

		/// <summary>
		/// Sample widths are kept in bytes; for example, fromBits = 24 gives _fromBytes = 3.
		/// </summary>
		private int _fromFs;

		private int _fromBytes;

		private int _fromCh;

		private int _toFs;

		private int _toBytes;

		private int _toCh;

 		/// <summary>
		/// コンバート前のデータを格納します。
		/// </summary>
		private byte[] _inBuf;

		/// <summary>
		/// コンバート後のデータを格納します。
		/// </summary>
		private byte[] _cnvInBuf;
		
		/// <summary>
		/// コンバート後のデータを格納します。
		/// </summary>
		private byte[] _outBuf;
	
		/// <summary>
		/// ベースから読み込むデータが終了してしまったときEOFフラグを立てます。
		/// </summary>
		private bool _bEOF;

		private long _position;


		/// <summary>
		/// -1 means no rate change; 0 and 1 select 32000 Hz input with mono or stereo output, and 2
		/// and 3 do the same for 48000 Hz input.
		/// </summary>
		private int _convertType = -1;
		/// <summary>
		/// Starting past the end of any buffer makes the first Read treat the output as used up and
		/// refill at once.
		/// </summary>
		private int _outIndex = int.MaxValue;

		public RateChangeStream(Stream inputStream, int fromFs, int fromBits, int fromCh, int toFs, int toBits, int toCh)
		{
			try
			{
				_baseStream = inputStream;
				_fromFs = fromFs;
				_fromBytes = fromBits / 8;
				_fromCh = fromCh;
				_toFs = toFs;
				_toBytes = toBits / 8;
				_toCh = toCh;

				switch (fromFs)
				{
					case 32000:
					case 44100:
					case 48000:
						// FS OK
						break;
					default:
						// FS NG
						throw new System.ApplicationException("invalid condition");
				}
				switch (fromBits)
				{
					case 8:
					case 16:
					case 24:
						// BITS OK
						break;
					default:
						// BITS
						throw new System.ApplicationException("invalid condition");
				}
				if ((fromCh != 1) && (fromCh != 2))
				{
					// CH
					throw new System.ApplicationException("invalid condition");
				}
				// A differing rate requires a 44100 Hz target, so only 32000 or 48000 Hz input can
				// reach the resampling cases set up below.
				if (fromFs != toFs)
				{
					if ((toBits != 16) || (toFs != 44100) || ((toCh != 1) && (toCh != 2)))
					{
						// NG
						throw new System.ApplicationException("invalid condition");
					}
				}
				else
				{
					switch (toFs)
					{
						case 32000:
						case 44100:
						case 48000:
							// FS OK
							break;
						default:
							// FS NG
							throw new System.ApplicationException("invalid condition");
					}
					switch (toBits)
					{
						case 8:
						case 16:
						case 24:
							// BITS OK
							break;
						default:
							// BITS
							throw new System.ApplicationException("invalid condition");
					}
					if ((toCh != 1) && (toCh != 2))
					{
						// CH
						throw new System.ApplicationException("invalid condition");
					}
				}

				// Holds one block in the output format; for example, 16-bit stereo gives 2 * 2 *
				// 320 = 1280 bytes.
				_cnvInBuf = new byte[_toBytes * _toCh * C_INPUT_SAMPLE];
				// A separate input buffer is needed only when the width or channel count changes;
				// otherwise the raw bytes are already in output format.
				if ((_fromCh != _toCh) || (_fromBytes != _toBytes))
				{
					_inBuf = new byte[_fromBytes * _fromCh * C_INPUT_SAMPLE];
				}
				else
				{
					_inBuf = _cnvInBuf;
				}
				_outBuf = _cnvInBuf;
				_convertType = -1;
				if (_fromFs != _toFs)
				{
					switch (_fromFs)
					{
						case 32000:
							if (_toCh == 1)
							{
								_convertType = 0;
							}
							else
							{
								_convertType = 1;
							}
							// For example, 16-bit stereo gives 2 * 2 * 441 = 1764 bytes per output
							// block.
							_outBuf = new byte[_toBytes * _toCh * C_OUTPUT_SAMPLE_320];
							break;
						case 48000:
							if (_toCh == 1)
							{
								_convertType = 2;
							}
							else
							{
								_convertType = 3;
							}
							// For example, 16-bit stereo gives 2 * 2 * 294 = 1176 bytes per output
							// block.
							_outBuf = new byte[_toBytes * _toCh *C_OUTPUT_SAMPLE_480];
							break;
					}
				}

			}
			catch (Exception)
			{
				// The caller passed ownership of the source stream, so it is closed before the
				// exception is rethrown.
				if (_baseStream != null) _baseStream.Close();
				throw;
			}
		}

		/// <summary>
		/// Streamから読み込み可能
		/// </summary>
		public override bool CanRead
		{
			get { return _baseStream.CanRead; }
		}

		/// <summary>
		/// Streamへのシーク可能
		/// </summary>
		public override bool CanSeek
		{
			// Reported as seekable, but Seek accepts only forward moves.
			get { return true; }
		}

		/// <summary>
		/// Streamへの書き込み可能
		/// </summary>
		public override bool CanWrite
		{
			get { return _baseStream.CanWrite; }
		}

		/// <summary>
		/// Streamのフラッシュ
		/// </summary>
		public override void Flush()
		{
			_baseStream.Flush();
		}

		/// <summary>
		/// Streamの長さ
		/// </summary>
		public override long Length
		{
			// Counts whole input blocks plus one zero-padded final block, which matches how many
			// blocks Read produces from the start. For example, a 10000-byte source with 1280-byte
			// blocks gives (7 + 1) * 1764 = 14112.
			get { return (_baseStream.Length / _inBuf.Length + 1) * _outBuf.Length; }
		}

		/// <summary>
		/// ストリーム位置
		/// </summary>
		public override long Position
		{
			get
			{
				return _position;
			}
			set
			{
				// Setting the position goes through Seek, so it can only move forward from the
				// current position.
				Seek(value, SeekOrigin.Begin);
			}
		}

		/// <summary>
		/// Streamから読み込む
		/// </summary>
		public override int Read(byte[] buffer, int offset, int count)
		{


			int ret = count;

			while (0 < count)
			{
				if (_outBuf.Length <= _outIndex)
				{
					if (_bEOF)
					{
						// Returns the bytes copied so far, which is 0 once everything has been
						// drained.
						return ret - count;
					}
					_outIndex = 0;

					//バッファを全部埋まるまでソースデータを読み込む
					int readed = 0;
					while ((!_bEOF) && (readed < _inBuf.Length))
					{
						// This always works out to the bytes still missing from the input block.
						int n = System.Math.Min(_inBuf.Length, _inBuf.Length - readed);
						int resize = _baseStream.Read(_inBuf, readed, n);
						// A read of zero ends the input: the loop stops, and the next refill
						// returns.
						if (resize <= 0)
						{
							_bEOF = true;
						}
						readed += resize;
					}

					//端数をゼロ埋め
					if (readed < _inBuf.Length)
					{
						// The unfilled tail of the last block becomes zeros.
						Array.Clear(_inBuf, readed, _inBuf.Length - readed);
					}

					if (_inBuf != _cnvInBuf)
					{
						// Holds one frame: a row per channel, with bytes stored least significant
						// first.
						byte[,] bitsExp = new byte[2, _toBytes];

						//コンバート
						int sourcePos = 0;
						int destPos = 0;
						for (int index = 0; index < C_INPUT_SAMPLE; index++)
						{
							//入力１サンプルから出力１サンプルを作る
							for (int cs = 0; cs < _fromCh; cs++)
							{
								//指数拡張
								for (int source = _fromBytes - 1, dest = _toBytes - 1; 0 <= dest; --dest)
								{
									// Bytes are matched from the most significant end. For 24 to
									// 16 bits, source bytes 2 and 1 fill dest 1 and 0 and byte 0
									// is dropped; for 16 to 24 bits, the lowest dest byte becomes
									// 0.
									if (0 <= source)
									{
										bitsExp[cs, dest] = _inBuf[sourcePos + source];
										// 8-bit samples are unsigned; subtracting 128 with byte
										// wraparound turns them into signed, so 128 (silence)
										// becomes 0.
										if (_fromBytes == 1)
										{
											//8bit WAVE は 0～255
											// Lib Music用に
											//									short : -32768～32767
											//									char  :   -128～127
											//128を引く
											bitsExp[cs, dest] -= 128;
										}
									}
									else
									{
										//decrease bits
										bitsExp[cs, dest] = 0;
									}
									source--;
								}
								sourcePos += _fromBytes;
							}

							//monoral = copy ch0 to ch1
							if (_fromCh == 1)
							{
								// Mono input is copied into the second channel, so the packing
								// loop can read either row.
								for (int dest = 0; dest < _toBytes; dest++)
								{
									bitsExp[1, dest] = bitsExp[0, dest];
								}
							}
							//stereo and mono
							if (_fromCh == 2 && _toCh == 1)
							{
								// Each channel is sign-extended into a long by starting from -1
								// when the top byte has 0x80 set. For 16-bit bytes {0x00, 0xFF}
								// this gives -256; the average of -256 and 256 is 0.
								long[] su = new long[2];
								long total = 0;
								for (int cs = 0; cs < 2; cs++)
								{
									int digit = _toBytes - 1;
									if ((bitsExp[cs, digit] & 0x80) != 0)
									{
										//sign compress
										su[cs] = unchecked((long)-1);
									}
									else
									{
										su[cs] = 0;
									}
									while (0 <= digit)
									{
										su[cs] <<= 8;
										su[cs] |= bitsExp[cs, digit];
										digit--;
									}
								}
								total = (su[0] + su[1]) / 2;
								//return to array
								for (int dest = 0; dest < _toBytes; dest++)
								{
									// The average is written back into both rows one low byte at a
									// time, and the packing loop reads only row 0 for mono output.
									bitsExp[0, dest] = bitsExp[1, dest] = (byte)(total & 255);
									total >>= 8;
								}
							}

							//bit統合
							for (int cs = 0; cs < _toCh; cs++)
							{
								for (int bytes = 0; bytes < _toBytes; bytes++)
								{
									_cnvInBuf[destPos] = bitsExp[cs, bytes];
									// 8-bit output goes back to unsigned; with byte wraparound,
									// subtracting 128 is the same as adding it.
									if (_toBytes == 1)
									{
										//-128～127
										_cnvInBuf[destPos] -= 128;
									}
									destPos++;
								}
							}
						}
					}
					if (_cnvInBuf != _outBuf)
					{
						// Both lengths are in bytes, and a nonzero return stops the read with an
						// IOException.
						int err = SamplingRateChangeTo44100(_convertType, _outBuf, _outBuf.Length, _cnvInBuf, _cnvInBuf.Length);
						if (err != 0)
						{
							throw new IOException(String.Format("Down sampling error code={0}", err));
						}
					}
				}

				int resized = System.Math.Min(count, _outBuf.Length - _outIndex);
				Array.Copy(_outBuf, _outIndex, buffer, offset, resized);
				count -= resized;
				offset += resized;
				_outIndex += resized;
				_position += resized;
			}
			return ret;
		}

		[DllImport("MFWavSink")]
		public static extern int SamplingRateChangeTo44100(int type, byte[] pOut, int cbOut, byte[] pIn, int cbIn);

		/// <summary>
		/// Streamをシークする
		/// </summary>
		public override long Seek(long offset, SeekOrigin origin)
		{
			long ofs = 0;
			switch (origin)
			{
				case SeekOrigin.Begin:
					// Begin is turned into a move relative to the current position, so any target
					// behind it becomes negative and is rejected.
					offset -= this.Position;
					break;
				case SeekOrigin.Current:
					break;
				case SeekOrigin.End:
					throw new System.NotSupportedException("SeekOrigin.End was not supported.");
				default:
					throw new System.NotSupportedException("Unknownd SeekOrigin");
			}

			//この実装では、後戻りはしない
			if (offset < 0) throw new System.NotSupportedException("Seek back was not supported.");

			ofs = offset;

			//読んだフリ
			byte[] buf = new byte[4096];
			while (0 < ofs)
			{
				int n = (int)System.Math.Min(buf.Length, ofs);
				// Skipped bytes go through full conversion; at the end of the stream the loop
				// stops early, so the returned position can be short of the target.
				int result = Read(buf, 0, n);
				if (result <= 0) break;

				ofs -= result;
			}
			return this.Position;
		}

		/// <summary>
		/// ストリームの長さを変更する
		/// </summary>
		public override void SetLength(long value)
		{
			// SetLength and Write act on the source stream directly and bypass the conversion
			// buffers.
			_baseStream.SetLength(value);
		}

		/// <summary>
		/// Streamへ書き込み
		/// </summary>
		public override void Write(byte[] buffer, int offset, int count)
		{
			_baseStream.Write(buffer, offset, count);
		}

		/// <summary>
		/// 元のストリームを解放する
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Disposing this stream also disposes the source stream it wraps.
			if (_baseStream != null) _baseStream.Dispose();
		}
		/// <summary>
		/// リサンプリングStreamを実装する上で発生する可能性のある例外チェック
		/// </summary>
		private class RateChangeException : System.ApplicationException
		{
		}
	}

}
