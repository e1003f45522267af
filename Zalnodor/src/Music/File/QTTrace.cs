using System;

using Zalnodor.Utility;

namespace Zalnodor.Music.File {
    /// <summary>
    /// トレース機能クラス
    /// </summary>
    class QTTrace {

        #region static メンバ

        private static SubDelegate my;

        /// <summary>
        /// トレースを開始する
        /// </summary>
        /// <returns></returns>
        public static IDisposable AutoTrace() {
            // Calls without a message pass string.Empty, so both overloads go through the same
            // core.
            return _AutoTraceCore(string.Empty);
        }

        /// <summary>
        /// トレースを開始する
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static IDisposable AutoTrace(string message) {
            return _AutoTraceCore(message);
        }

        /// <summary>
        /// トレースを前提にした using ブロックを返す
        /// </summary>
        /// <param name="message"></param>
        private static IDisposable _AutoTraceCore(string message) {
            // The delegate does nothing, so disposing the returned object has no effect, and the
            // message is never used. The scope only keeps the using-block shape at call sites.
            SubDelegate dlg = delegate {
                return;
            };
            // A new disposer is made on every call, so each using block owns its own object.
            return new InstantDisposer(dlg);
        }
        #endregion
    }
}
