using System;

namespace Zalnodor.Music.Types
{
    /// <summary>
    /// 致命的なエラー
    /// </summary>
    public class FatalException : Exception
    {
        /// <summary>発生源</summary>
        public enum ExceptionSource
        {
            /// <summary>XAudio2</summary>
            XAudio2
        }


        /// <summary>
        /// ExceptionSource holds a single value, XAudio2.
        /// </summary>
        private ExceptionSource _type;
        private int _error;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="type">発生源</param>
        /// <param name="error">エラーコード</param>
        public FatalException(string message, ExceptionSource type, int error) : base(message)
        {
            // The error code is stored as a raw int without checking; how to read it depends on
            // Type.
            _type = type;
            _error = error;
        }

        /// <summary>
        /// 発生源
        /// </summary>
        /// <returns>発生源</returns>
        public ExceptionSource Type
        {
            get{ return _type;}
        }

        /// <summary>
        /// エラーコード
        /// </summary>
        /// <returns>エラーコード</returns>
        public int ErrorCode
        {
            get{ return _error;}
        }
    }
}
