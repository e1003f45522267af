/*
 * Exposes audio from QTMLWrapper.Extract as a forward-only, stream-like object that can be used by
 * reference across a remoting boundary, since it derives from MarshalByRefObject. Open must be
 * called first: it starts the chunk enumerator, buffers the first non-empty chunk in a
 * MemoryStream and records Fs, Ch and Bits. Read then drains that stream and pulls later chunks as
 * needed. Seek skips forward by reading, and Dispose(true) releases the enumerator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Zalnodor.Music.File.QTML
{
    // リモート オブジェクトの定義
    public class QTMLRemoteObject : MarshalByRefObject
    {
        /// <summary>
        /// Milliseconds slept at the start of every Read call.
        /// </summary>
        private const int C_READ_DELAY = 2;
        public int Fs { get; private set; }
        public int Ch { get; private set; }
        public int Bits { get; private set; }
        private string _Url = null;
        private IEnumerator<Byte[]> _Enum = null;
        private byte[] _Buf = new byte[]{};
        private MemoryStream _Steram = null;
        /// <summary>
        /// Count of bytes handed out by Read, including bytes skipped by Seek; Position returns it.
        /// </summary>
        private int _Position;
        #region コンストラクタ
        public QTMLRemoteObject()
        {
        }
        #endregion コンストラクタ

        // クライアントから呼び出するメソッド
        public void Open(string url, int prm_fs, int prm_bits, int prm_ch)
        {
            _Url = url;

            QTMLWrapper q = new QTMLWrapper();
            _Enum = q.Extract(url, prm_fs, prm_bits, prm_ch).GetEnumerator();
            _Position = 0;

            // Empty chunks are skipped. If no chunk has data, _Buf stays the empty array and Read
            // returns 0.
            while (_Enum.MoveNext())
            {
                if (_Enum.Current.Length > 0)
                {
                    // Clone gives the stream its own copy of the chunk's bytes.
                    _Buf = (byte[])_Enum.Current.Clone();
                    break;
                }
            }
            _Steram = new MemoryStream(_Buf);
            // The format values are read only after the enumerator has been advanced and the first
            // chunk buffered.
            this.Ch = (int)q.Asbd.mChannelsPerFrame;
            this.Bits = (int)q.Asbd.mBitsPerChannel;
            this.Fs = (int)q.Asbd.mSampleRate;

        }
        #region FileStream member methods.
        
        //  Read は順次アクセスのみ対応
        //  Position は read only
        //  Seek は相対位置指定のみ対応

        #region property
        public long Position
        {
            get { return _Position; }
            set { throw new NotSupportedException(); }
        }
        #endregion property

        /// <summary>
        /// Sleeps, then fills buffer from the current chunk and keeps pulling non-empty chunks
        /// until count bytes are copied or the enumerator ends, so a short result means the end of
        /// data. For example, with 300 bytes left in the chunk and count 512, it takes 300 here and
        /// 212 from the next chunk.
        /// </summary>
        public int Read([Out]  byte[] buffer, int offset, int count)
        {
            System.Threading.Thread.Sleep(C_READ_DELAY);            

            int total = 0;
            int n = 0;
            n  = _Steram.Read(buffer, offset, count);
            total += n;
            _Position += n;
            while (total < count)
            {
                bool b = true;
                while ((b = _Enum.MoveNext()) == true)
                {
                    if (_Enum.Current.Length > 0)
                        break;
                }
                if (b == false)
                    break;
                
                _Buf = (byte[])_Enum.Current.Clone();
                _Steram = new MemoryStream(_Buf);
                n = _Steram.Read(buffer, offset + total, count - total);
                total += n;
                _Position += n;                
            }
            return total;
        }
 
        /// <summary>
        /// Only forward moves from the current position are supported. Skipping reads and discards
        /// up to 4096 bytes per pass, so offset 10000 reads 4096, 4096 and 1808, and it stops early
        /// at the end of data. Returns the resulting Position.
        /// </summary>
        public long Seek(long offset, SeekOrigin origin)
        {
            if (origin != SeekOrigin.Current || offset < 0) throw new NotSupportedException();
            while (0 < offset)
            {
                byte[]  dummy1 = new byte[4096];
                int len = (int)Math.Min(dummy1.Length, offset);
                int len_read = this.Read(dummy1, 0, len);
                if (len_read < len) break;
                offset -= len_read;
            }
            return Position;
        }
        #endregion FileStream member methods.
        #region IDisposable Member
        private bool bDisposed = false;

        /// <summary>
        /// When disposing is true, disposes the enumerator the first time only; every call marks
        /// the object as disposed.
        /// </summary>
        public void Dispose(bool disposing)
        {

            if (!this.bDisposed)
            {
              if (disposing == true)
              {
                  if(this._Enum != null)
                  {
                      this._Enum.Dispose();
                  }
                  _Enum = null;
              }
            }
            bDisposed = true;
        }
        #endregion

    }
}
