using System;
using System.IO;

namespace Zalnodor.Music.Types
{
    /// <summary>
    /// ミュージックファイル操作における例外
    /// </summary>
    public class MusicFileException : IOException
    {
        /// <summary>
        /// エラータイプ
        /// </summary>
        public enum ErrorType
        {
            /// <summary>不明な種類のエラー</summary>
            Other = 0,
            /// <summary>ディレクトリが存在しない</summary>
            DirectoryNotFound = 1,
            /// <summary>ファイルが存在しない</summary>
            FileNotFound,
            /// <summary>フォーマット不明</summary>
            UnsupportedFormat,
            /// <summary>プロテクトされているファイル</summary>
            Protected,
            /// <summary>FLAC内部エラー</summary>
            FLAC_InternalError,
            /// <summary>SounDecoder内部エラー</summary>
            SounDecoder_InternalError,
        }

        /// <summary>
        /// 操作対象のミュージックファイル
        /// </summary>
        protected string _musicFile;
        /// <summary>
        /// エラータイプ
        /// </summary>
        protected MusicFileException.ErrorType _errorType;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="musicFile">操作対象のミュージックファイル</param>
        /// <param name="errorType">エラータイプ</param>
        public MusicFileException(string musicFile, ErrorType errorType) : base()
        {
            // Derives from IOException, so handlers for IOException also catch it. ErrorType
            // counts on from DirectoryNotFound = 1, making UnsupportedFormat 3 and
            // SounDecoder_InternalError 6.
            _musicFile = musicFile;
            _errorType = errorType;
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="musicFile">操作対象のミュージックファイル</param>
        /// <param name="errorType">エラータイプ</param>
        /// <param name="message">メッセージ</param>
        public MusicFileException(string musicFile, ErrorType errorType, string message) : base(message)
        {
            // The message goes to the base class; musicFile is kept apart and is not added to
            // Message.
            _musicFile = musicFile;
            _errorType = errorType;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="musicFile">操作対象のミュージックファイル</param>
        /// <param name="errorType">エラータイプ</param>
        /// <param name="message">メッセージ</param>
        /// <param name="innterException">内部例外</param>
        public MusicFileException(string musicFile, ErrorType errorType, string message, Exception innterException) : base(message, innterException)
        {
            // The inner exception stays reachable through InnerException for callers that need the
            // underlying cause.
            _musicFile = musicFile;
            _errorType = errorType;
        }

        /// <summary>
        /// 操作対象のミュージックファイル
        /// </summary>
        /// <returns>操作対象のミュージックファイル</returns>
        public string musicFile
        {
            // Returns the path exactly as given to the constructor, which may be null.
            get
            {
                return _musicFile;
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
