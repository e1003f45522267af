using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace Zalnodor.Music.Types
{
    /// <summary>
    /// A path in the managed form built by ManagedPathContext: "&lt;#serial&gt;/path" for a removable
    /// volume, "&lt;//machine&gt;C:/path" for a local drive, or a plain path (UNC "//server/share/...").
    /// </summary>
    [Serializable]
    public class ManagedFilePath : IManagedFilePath
    {
        private string _managedPath = "";

        public ManagedFilePath() { }

        public ManagedFilePath(string managedPath)
        {
            this.ManagedPath = managedPath;
        }

        public string ManagedPath
        {
            get { return _managedPath; }
            set { _managedPath = value ?? ""; }
        }

        private Match Parse()
        {
            return Regex.Match(_managedPath, @"^<(//|#)([^>]+)>");
        }

        public ManagedPathKind ManagedPathKind
        {
            get
            {
                if (_managedPath.Length == 0) return ManagedPathKind.Empty;
                Match m = Parse();
                if (m.Success) return (m.Groups[1].Value == "#") ? ManagedPathKind.Removable : ManagedPathKind.Local;
                if (_managedPath.StartsWith("//")) return ManagedPathKind.UNC;
                return ManagedPathKind.Unknown;
            }
        }

        /// <summary>
        /// Same managed path (ignoring case) gives the same ID: the MD5 of the lower-cased path in
        /// the 36-character GUID form that T_SONG_MASTER splits into _SONG_ID_01..36.
        /// </summary>
        public string UniqueID
        {
            get
            {
                using (MD5 md5 = MD5.Create())
                {
                    byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(_managedPath.ToLowerInvariant()));
                    return new Guid(hash).ToString();
                }
            }
        }

        /// <summary>
        /// The serial of a removable-volume path; 0 for any other kind.
        /// </summary>
        public uint VolumeSerial
        {
            get
            {
                Match m = Parse();
                uint serial = 0;
                if (m.Success && m.Groups[1].Value == "#")
                    uint.TryParse(m.Groups[2].Value, System.Globalization.NumberStyles.HexNumber, null, out serial);
                return serial;
            }
        }

        /// <summary>
        /// The machine of a local-drive path, the server of a UNC path, else "".
        /// </summary>
        public string ComputerName
        {
            get
            {
                Match m = Parse();
                if (m.Success) return (m.Groups[1].Value == "//") ? m.Groups[2].Value : "";
                if (_managedPath.StartsWith("//"))
                {
                    int end = _managedPath.IndexOf('/', 2);
                    return (end < 0) ? _managedPath.Substring(2) : _managedPath.Substring(2, end - 2);
                }
                return "";
            }
        }

        public override string ToString()
        {
            return _managedPath;
        }
    }
}
