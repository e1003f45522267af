/*
 * Collects interop constants for Windows media work: GUIDs for an ASF media subtype, a Windows
 * Media audio profile and two DirectShow pin categories, plus integer codes for a graph
 * notification window message, DirectShow events, HRESULT results and Windows Media Format status
 * values. None of these classes hold logic; they only give names to values passed to or received
 * from native media APIs.
 */
namespace Zalnodor.Music.File
{
	using System;
	using System.Runtime.InteropServices;
    using System.Windows.Forms;

    public static class MEDIASUBTYPE
    {
        public static readonly Guid Asf = new Guid("{3DB80F90-9412-11d1-ADED-0000F8754B99}");
    }

    public static class WMProfile
    {
        public static readonly Guid V80_128StereoAudio = new Guid("{407B9450-8BDC-4ee5-88B8-6F527BD941F2}");
    }

    public class PIN_CATEGORY
    {
        /// <summary>
        /// Built with the Guid constructor that takes one int, two shorts and eight bytes; Capture
        /// and Preview differ only in the first field.
        /// </summary>
        public static readonly Guid Capture = new Guid(0xfb6c4281, 0x0353, 0x11d1, 0x90, 0x5f, 0x00, 0x00, 0xc0, 0xcc, 0x16, 0xba);
        public static readonly Guid Preview = new Guid(0xfb6c4282, 0x0353, 0x11d1, 0x90, 0x5f, 0x00, 0x00, 0xc0, 0xcc, 0x16, 0xba);
    }

    public class WindowsMessageId
    {
        /// <summary>
        /// 0x8001 lies in the application-defined message range that starts at WM_APP (0x8000), so
        /// it cannot clash with system window messages.
        /// </summary>
        public const int WM_GRAPHNOTIFY = 0x8001;
    }

    public class EventCode
    {
        /// <summary>
        /// Only the values matter when matching a reported event code; the listing order here is
        /// not numeric.
        /// </summary>
        public const int EC_COMPLETE = 1;
        public const int EC_USERABORT = 2;
        public const int EC_ERRORABORT = 3;
        public const int EC_PAUSED = 14;
        public const int EC_STREAM_CONTROL_STARTED = 27;
        public const int EC_STREAM_CONTROL_STOPPED = 26;
        public const int EC_WMT_INDEX_EVENT = 593;
    }

    public class HRESULT
    {
        public const int S_OK = 0;
        public const int S_FALSE = 1;
        /// <summary>
        /// Stored as a signed int so it compares directly with HRESULTs returned as int; failure
        /// codes have the high bit set and so read as negative.
        /// </summary>
        public const int E_ABORT = -2147467260;
    }

    public class WMT_STATUS
    {
        /// <summary>
        /// Status codes run from 0 to 51, with one value listed under two names.
        /// </summary>
        public const int WMT_ERROR = 0;
        public const int WMT_OPENED = 1;
        public const int WMT_BUFFERING_START = 2;
        public const int WMT_BUFFERING_STOP = 3;
        public const int WMT_EOF = 4;
        /// <summary>
        /// Same value as WMT_EOF, so a switch statement cannot list both as case labels, because C#
        /// rejects duplicate constant cases.
        /// </summary>
        public const int WMT_END_OF_FILE = 4;
        public const int WMT_END_OF_SEGMENT = 5;
        public const int WMT_END_OF_STREAMING = 6;
        public const int WMT_LOCATING = 7;
        public const int WMT_CONNECTING = 8;
        public const int WMT_NO_RIGHTS = 9;
        public const int WMT_MISSING_CODEC = 10;
        public const int WMT_STARTED = 11;
        public const int WMT_STOPPED = 12;
        public const int WMT_CLOSED = 13;
        public const int WMT_STRIDING = 14;
        public const int WMT_TIMER = 15;
        public const int WMT_INDEX_PROGRESS = 16;
        public const int WMT_SAVEAS_START = 17;
        public const int WMT_SAVEAS_STOP = 18;
        public const int WMT_NEW_SOURCEFLAGS = 19;
        public const int WMT_NEW_METADATA = 20;
        public const int WMT_BACKUPRESTORE_BEGIN = 21;
        public const int WMT_SOURCE_SWITCH = 22;
        public const int WMT_ACQUIRE_LICENSE = 23;
        public const int WMT_INDIVIDUALIZE = 24;
        public const int WMT_NEEDS_INDIVIDUALIZATION = 25;
        public const int WMT_NO_RIGHTS_EX = 26;
        public const int WMT_BACKUPRESTORE_END = 27;
        public const int WMT_BACKUPRESTORE_CONNECTING = 28;
        public const int WMT_BACKUPRESTORE_DISCONNECTING = 29;
        public const int WMT_ERROR_WITHURL = 30;
        public const int WMT_RESTRICTED_LICENSE = 31;
        public const int WMT_CLIENT_CONNECT = 32;
        public const int WMT_CLIENT_DISCONNECT = 33;
        public const int WMT_NATIVE_OUTPUT_PROPS_CHANGED = 34;
        public const int WMT_RECONNECT_START = 35;
        public const int WMT_RECONNECT_END = 36;
        public const int WMT_CLIENT_CONNECT_EX = 37;
        public const int WMT_CLIENT_DISCONNECT_EX = 38;
        public const int WMT_SET_FEC_SPAN = 39;
        public const int WMT_PREROLL_READY = 40;
        public const int WMT_PREROLL_COMPLETE = 41;
        public const int WMT_CLIENT_PROPERTIES = 42;
        public const int WMT_LICENSEURL_SIGNATURE_STATE = 43;
        public const int WMT_INIT_PLAYLIST_BURN = 44;
        public const int WMT_TRANSCRYPTOR_INIT = 45;
        public const int WMT_TRANSCRYPTOR_SEEKED = 46;
        public const int WMT_TRANSCRYPTOR_READ = 47;
        public const int WMT_TRANSCRYPTOR_CLOSED = 48;
        public const int WMT_PROXIMITY_RESULT = 49;
        public const int WMT_PROXIMITY_COMPLETED = 50;
        public const int WMT_CONTENT_ENABLER = 51;
    }
}
