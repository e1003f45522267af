using System.Data;

namespace Zalnodor.Music.Types
{
    /// <summary>
    /// ミュージックデータベース操作における例外
    /// </summary>
    public class MusicDatabaseException : DataException
    {
        /// <summary>
        /// エラータイプ
        /// </summary>
        public enum ErrorType
        {
            /// <summary>不明な種類のエラー</summary>
            Other = 0,
            /// <summary>ファイルが存在しない</summary>
            FileNotFound,
            /// <summary>不正なDBファイルフォーマット</summary>
            BadDBFileFormat,
            /// <summary>DBファイルが開けない</summary>
            DBNotOpen,
            /// <summary>不正なスキーマ</summary>
            InvalidSchema,
            /// <summary>不正なデータバージョン</summary>
            InvalidDataVersion,
            /// <summary>データベースが開けない</summary>
            DatabaseOpenError,
        }
    
        /// <summary>
        /// 操作対象のデータベースファイル
        /// </summary>
        protected string _databaseFile;

        /// <summary>
        /// エラータイプ
        /// </summary>
        protected ErrorType _errorType;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="databaseFile">操作対象のデータベースファイル</param>
        /// <param name="errorType">エラータイプ</param>
        public MusicDatabaseException(string databaseFile, ErrorType errorType) : base()
        {
            // Derives from System.Data.DataException. Here FileNotFound is 1 and DatabaseOpenError
            // 6, while MusicFileException.ErrorType.FileNotFound is 2, so numeric values must not
            // be compared across the two enums.
            _databaseFile = databaseFile;
            _errorType = errorType;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="databaseFile">操作対象のデータベースファイル</param>
        /// <param name="errorType">エラータイプ</param>
        /// <param name="message">メッセージ</param>
        public MusicDatabaseException(string databaseFile, ErrorType errorType, string message) : base(message)
        {
            // The message goes to DataException; databaseFile is kept apart and is not added to
            // Message.
            _databaseFile = databaseFile;
            _errorType = errorType;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="databaseFile">操作対象のデータベースファイル</param>
        /// <param name="errorType">エラータイプ</param>
        /// <param name="message">メッセージ</param>
        /// <param name="innterException">内部例外</param>
        public MusicDatabaseException(string databaseFile, ErrorType errorType, string message, System.Exception innterException) : base(message, innterException)
        {
            // Use this form when wrapping a lower-level error so it stays reachable through
            // InnerException.
            _databaseFile = databaseFile;
            _errorType = errorType;
        }

        /// <summary>
        /// 操作対象のデータベースファイル
        /// </summary>
        /// <returns>操作対象のデータベースファイル</returns>
        public string databaseFile
        {
            // Returns the path exactly as passed in, which may be null.
            get
            {
                return _databaseFile;
            }
        }

        /// <summary>
        /// エラータイプ
        /// </summary>
        /// <returns>エラータイプ</returns>
        public ErrorType errorType
        {
            get
            {
                return _errorType;
            }
        }
    }
}
