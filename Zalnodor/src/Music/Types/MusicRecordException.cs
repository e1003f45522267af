/*
 * Data exception for a single-record operation that records the database file, the table name and
 * an ErrorType such as record missing or already present. Both constructors require a message, and
 * any inner exception is passed on to DataException.
 */
using System;
using System.Data;

namespace Zalnodor.Music.Types
{
    public class MusicRecordException : DataException
    {
        #region 変数宣言

        /// <summary>
        /// RecordExists takes the implicit value 2.
        /// </summary>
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
        /// Protected so subclasses can set them; the public getters only read.
        /// </summary>
        protected string _databaseFile;
        protected ErrorType _errorType;
        protected string _tableName;
        #endregion  // 変数宣言
    
        public MusicRecordException(string databaseFile, string tableName, ErrorType errorType, string message) : base(message)
        {
            _databaseFile = databaseFile;
            _tableName = tableName;
            _errorType = errorType;
        }

        public MusicRecordException(string databaseFile, string tableName, ErrorType errorType, string message, Exception innterException) : base(message, innterException)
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
