/*
 * Holds one registered target's settings in plain fields and derives its system, database, song
 * and video paths from TargetFolder. The static factory builds a removable-drive target whose ID
 * comes from its folder's volume serial. All derived paths go through one helper that appends a
 * relative part to the root's managed path. Clone makes a shallow copy, so that settings can be
 * edited apart from the original.
 */
using System;
using Zalnodor.Common;

namespace Zalnodor.Music.Types
{
    /// <summary>
    /// A registered target. Serializable: the registration writes it to the device's
    /// zalnodor.dap\config.settings (ConfigSettingsFormatter), which is how the device is recognised.
    /// The folders on the device follow from TargetFolder, the managed path of the device root.
    /// </summary>
    [Serializable]
    public abstract class StandardTargetDevice : ITargetDevice
    {
        private uint _targetID;
        private TargetKind _targetKind;
        private IManagedFilePath _targetFolder = new ManagedFilePath();
        private IPictureContents _icon;
        private string _targetName = string.Empty;
        private uint _targetSize;
        private string _targetPlayer = string.Empty;
        private FileMask _fileMask = FileMask.All;
        private bool _isTransferPicture;
        private string _extendProperty = string.Empty;

        /// <summary>
        /// A removable-drive target. Its ID is the serial of its managed path, which is also what
        /// ManagedPathContext takes from config.settings to find the device again.
        /// </summary>
        public static ITargetDevice CreateUSBDevice(string targetName, IManagedFilePath targetFolder, uint targetSizeMB, IPictureContents icon, FileMask fileMask)
        {
            StandardUSBDevice dev = new StandardUSBDevice();
            // VolumeSerial parses the part after '#' as hex, so "<#1A2B>/" gives 6699. A folder
            // that is not of removable kind gives 0, so the target then gets ID 0.
            dev.TargetID = targetFolder.VolumeSerial;
            dev.TargetKind = TargetKind.PortableDevide;
            dev.TargetFolder = targetFolder;
            dev.TargetName = targetName;
            dev.TargetSize = targetSizeMB;
            dev.Icon = icon;
            dev.FileMask = fileMask;
            return dev;
        }

        public uint TargetID
        {
            get { return _targetID; }
            set { _targetID = value; }
        }

        public TargetKind TargetKind
        {
            get { return _targetKind; }
            set { _targetKind = value; }
        }

        public IManagedFilePath TargetFolder
        {
            get { return _targetFolder; }
            set { _targetFolder = value; }
        }

        public IPictureContents Icon
        {
            get { return _icon; }
            set { _icon = value; }
        }

        public string TargetName
        {
            get { return _targetName; }
            set { _targetName = value; }
        }

        /// <summary>In MB.</summary>
        public uint TargetSize
        {
            get { return _targetSize; }
            set { _targetSize = value; }
        }

        public string TargetPlayer
        {
            get { return _targetPlayer; }
            set { _targetPlayer = value; }
        }

        public FileMask FileMask
        {
            get { return _fileMask; }
            set { _fileMask = value; }
        }

        public bool IsTransferPicture
        {
            get { return _isTransferPicture; }
            set { _isTransferPicture = value; }
        }

        /// <summary>
        /// The device takes the picture's encoded bytes as they are.
        /// </summary>
        public byte[] ConvertPicture(IPictureContents pict)
        {
            // No conversion is done: the result is whatever Bytes returns, and a null pict throws.
            return pict.Bytes;
        }

        public string ExtendProperty
        {
            get { return _extendProperty; }
            set { _extendProperty = value; }
        }

        public IManagedFilePath SystemFolder
        {
            // Each derived path is built anew on every read, so it follows any later change to
            // TargetFolder.
            get { return under(TargetDeviceSettingDefines.ManagementFolderName + "/"); }
        }

        public IManagedFilePath DatabaseFile
        {
            get { return under(TargetDeviceSettingDefines.ManagementFolderName + "/" + TargetDeviceSettingDefines.DAPDataBaseFileName); }
        }

        public IManagedFilePath SongFolder
        {
            get { return under(TargetDeviceSettingDefines.MusicFolderName + "/"); }
        }

        public IManagedFilePath VideoFolder
        {
            get { return under("MyVideo/"); }
        }

        private IManagedFilePath under(string relative)
        {
            string root = _targetFolder.ManagedPath;
            // Exactly one slash joins root and relative part. Roots "<#1A2B>" and "<#1A2B>/" both
            // give "<#1A2B>/MyVideo/", and an empty root gives "/MyVideo/". A null TargetFolder
            // throws here.
            return new ManagedFilePath(root.EndsWith("/") ? root + relative : root + "/" + relative);
        }

        public object Clone()
        {
            // MemberwiseClone copies references, so the clone shares the original's TargetFolder
            // and Icon objects. Replacing them on the clone leaves the original alone, but
            // changing them in place changes both.
            return MemberwiseClone();
        }
    }
}
