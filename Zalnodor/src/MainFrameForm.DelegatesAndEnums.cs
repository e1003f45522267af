using System;
using System.Windows.Forms;

namespace Zalnodor
{
    /// <summary>
    /// Main Frame Form Class
    /// </summary>
    public partial class MainFrameForm : Form, IMessageFilter
    {
        //
        // Delegate
        //
        /// <summary>
        /// Delegate of Asynchronous import Playlist.
        /// </summary>
        /// <param name="targetId">Target Id.</param>
        /// <param name="playlistPath">Playlist path.</param>
        private delegate void AsyncImportPlaylistDelegate(uint targetId, string playlistPath);

        /// <summary>
        /// Delegate for CancelLabelEdit.
        /// </summary>
        /// <param name="view">TreeView.</param>
        /// <param name="editNodeText">Add/Edit Node.</param>
        private delegate void CancelLabelEditHandler(TreeView view, string editNodeText);

        /// <summary>
        /// Delegate for Flash All Update execution.
        /// </summary>
        /// <param name="node"> IXDAVOLibrary device node.</param>
        /// <returns> False when a process was cancelled.</returns>
        private delegate bool ConfirmFalshUpdateFormDisplayDelegate(Zalnodor.Controls.IxdavoLibraryTargetTreeNode node);

        /// <summary>
        /// DelegateNextPlaybackSong.
        /// </summary>
        private delegate void DelegateNextPlaybackSong();

        #region "Enum, Const"

        /// <summary>
        /// SongReady Enum.
        /// </summary>
        public enum PlaybackSongReady
        {
            /// <summary>Ok.</summary>
            Ok,

            /// <summary>No Song.</summary>
            NoSong,

            /// <summary>File Not Fount.</summary>
            FileNotFount,

            /// <summary>Cant Play.</summary>
            CantPlay,
        }

        /// <summary>
        /// PlaybackSearch Direction.
        /// </summary>
        public enum PlaybackSearchDirection
        {
            /// <summary>None.</summary>
            None,

            /// <summary>Forward.</summary>
            Forward,

            /// <summary>Backward.</summary>
            Backward,
        }

        /// <summary>
        /// Music Sommelier Data Type.
        /// </summary>
        public enum MusicSommelierDataType
        {
            /// <summary>None.</summary>
            None,

            /// <summary>MSAP2 Original New Format
            /// MSC   <- MusicSommelier
            /// MSF.Old <- UserData.Old
            /// MSI   <- PlaybackTimeData .</summary>
            MusicSommelier,

            /// <summary>MSAP2 Original Old Format
            /// MSC + MSF.Old <- UserData
            /// MSI <- PlaybackTimeData .</summary>
            UserData,

            /// <summary>A2DB
            /// MSC + MSF.New <- MusicSommelier .UserData.Old
            /// MSI <- PlaybackTimeData .</summary>
            PlaybackTimeData,
        }

        /// <summary>
        /// Arguments of SyncProcWorkerThread.
        /// </summary>
        [Serializable]
        public struct SyncProcWorkerThreadArgs
        {
            /// <summary>Target Id.</summary>
            public uint TargetId;
        }

        /// <summary>
        /// Progress Data in SyncProcWorkerThread.
        /// </summary>
        [Serializable]
        public struct SyncProcWorkerThreadProgressResult
        {
            /// <summary>The present value.</summary>
            public Int32 Now;

            /// <summary>The maximum value.</summary>
            public Int32 Max;
        }
        #endregion
    }
}
