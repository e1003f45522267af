using System;

namespace Zalnodor.Music.Types
{
    /// <summary>
    /// プレイヤが発行する例外
    /// </summary>
    public class PlayerException : ApplicationException
    {
        /// <summary>
        /// エラー理由
        /// </summary>
        public enum Reason {LIB_IMPORT_ERROR = 0, OPERATION_ERROR = 1, STATUS_ERROR = 2, UNKNOWN_ERROR = -1}
    
        /// <summary>
        /// Defaults to UNKNOWN_ERROR (-1), so the message-only and inner-exception constructors
        /// report -1 rather than 0, which would read as LIB_IMPORT_ERROR.
        /// </summary>
        private Reason _errorReason = Reason.UNKNOWN_ERROR;
    
        /// <summary>エラー理由</summary>
        public Reason ErrorReason { get { return _errorReason; } }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="message">メッセージ</param>
        public PlayerException(string message) : base(message) {}

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="message">メッセージ</param>
        /// <param name="reason">エラー理由</param>
        public PlayerException(string message, Reason reason) : base(message) 
        {
            // Only this constructor sets a reason; it cannot be combined with an inner exception.
            _errorReason = reason;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="message">メッセージ</param>
        /// <param name="e">発生元Exception</param>
        public PlayerException(string message, Exception e) : base(message, e) {}
    }
}
