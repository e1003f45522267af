/*
 * Data exception for a voice index record operation, carrying the database file, table name and an
 * ErrorType. Its nested ErrorType is a separate enum from the one in MusicRecordException, so
 * values cannot pass between the two without a cast.
 */
using System;
using System.Data;

namespace Zalnodor.Music.Types
{
    public class VoiceIndexRecordException : DataException
    {
        #region 変数宣言

        public enum ErrorType
        {
            /// <summary>不明な種類のエラー</summary>
            Other = 0,
            /// <summary>レコードが存在しない</summary>
            RecordNotFound = 1,

            /// <summary>レコードが存在する</summary>
            RecordExists,
       }
    
        /// <summary>
        /// Protected so subclasses can set them; the getters are read-only.
        /// </summary>
        protected string _databaseFile;
        protected ErrorType _errorType;
        protected string _tableName;

        #endregion  // 変数宣言
    
        /// <summary>
        /// Every constructor requires a message; an inner exception, when given, goes to
        /// DataException.
        /// </summary>
        public VoiceIndexRecordException(string databaseFile, string tableName, ErrorType errorType, string message) : base(message)
        {
            _databaseFile = databaseFile;
            _tableName = tableName;
            _errorType = errorType;
        }

        public VoiceIndexRecordException(string databaseFile, string tableName, ErrorType errorType, string message, Exception innterException) : base(message, innterException)
        {
            _databaseFile = databaseFile;
            _tableName = tableName;
            _errorType = errorType;
        }

        public string databaseFile
        {
            get
            {
                return _databaseFile;
            }
        }

        public ErrorType errorType
        {
            get
            {
                return _errorType;
            }
        }

        public string tableName
        {
            get
            {
                return _tableName;
            }
        }
    }
}
