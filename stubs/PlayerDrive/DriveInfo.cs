/*
 * Stand-in for System.IO.DriveInfo as Windows answers it, for the player's drive: a folder on this
 * machine presented as removable FAT32 drive X:. It is attached by an entry named "X:" (the folder,
 * or a symbolic link to it) in the drives folder, $ZALNODOR_DRIVES or else ~/.zalnodor/drives, and
 * detached by removing that entry. A file "X:.size" beside the entry holding a number of bytes makes
 * that the drive's size, its free space being the size less the files in the folder; without it
 * the drive has the size and free space of the file system the drives folder is on.
 * In namespace Zalnodor it is the DriveInfo the program's code finds. Its RootDirectory is the
 * folder ".../X:", so RootDirectory.Name[0] is the letter, as with "X:\" on Windows, and paths
 * built on RootDirectory.FullName reach the folder.
 * winvolume.c answers the volume calls to kernel32/setupapi (serial, short names); DeviceChange.cs
 * tells the open windows when a drive comes or goes.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Zalnodor
{
    public sealed class DriveInfo
    {
        private readonly char _letter;

        static DriveInfo()
        {
            DeviceChange.Start();
        }

        /// <summary>
        /// A letter ("E", "E:", "E:\..."), or a path inside an attached drive's folder.
        /// </summary>
        public DriveInfo(string driveName)
        {
            if (driveName == null)
                throw new ArgumentNullException("driveName");
            if (driveName.Length != 0 && char.IsLetter(driveName[0]) && (driveName.Length == 1 || driveName[1] == ':'))
            {
                _letter = char.ToUpperInvariant(driveName[0]);
                return;
            }
            string full = norm(Path.GetFullPath(driveName.Replace('\\', '/')));
            foreach (DriveInfo drive in GetDrives())
            {
                string root = norm(drive.rootPath);
                if (full == root || full.StartsWith(root + "/", StringComparison.Ordinal))
                {
                    _letter = drive._letter;
                    return;
                }
            }
            throw new ArgumentException("The drive name does not exist", "driveName");
        }

        private DriveInfo(char letter)
        {
            _letter = letter;
        }

        public static DriveInfo[] GetDrives()
        {
            List<DriveInfo> drives = new List<DriveInfo>();
            foreach (string name in entries())
                drives.Add(new DriveInfo(char.ToUpperInvariant(name[0])));
            drives.Sort(delegate(DriveInfo a, DriveInfo b) { return a._letter.CompareTo(b._letter); });
            return drives.ToArray();
        }

        public string Name
        {
            get { return _letter + ":\\"; }
        }

        public DirectoryInfo RootDirectory
        {
            get { return new DirectoryInfo(rootPath); }
        }

        public bool IsReady
        {
            get { return Directory.Exists(rootPath); }
        }

        public DriveType DriveType
        {
            get { return entryName() != null ? DriveType.Removable : DriveType.NoRootDirectory; }
        }

        public string DriveFormat
        {
            get { ready(); return "FAT32"; }
        }

        /// <summary>
        /// The label the volume calls give the drive (winvolume.c: the folder's name).
        /// </summary>
        public string VolumeLabel
        {
            get { ready(); return Zalnodor.Utility.FileUtil.GetVolumeInfo(Name).volumeName; }
        }

        public long TotalSize
        {
            get
            {
                ready();
                long size = capacity();
                return 0 <= size ? size : fileSystem().TotalSize;
            }
        }

        public long TotalFreeSpace
        {
            get { return AvailableFreeSpace; }
        }

        public long AvailableFreeSpace
        {
            get
            {
                ready();
                long size = capacity();
                if (size < 0)
                    return fileSystem().AvailableFreeSpace;
                long used = 0;
                foreach (FileInfo file in RootDirectory.GetFiles("*", SearchOption.AllDirectories))
                    used += file.Length;
                return Math.Max(0, size - used);
            }
        }

        public override bool Equals(object obj)
        {
            DriveInfo other = obj as DriveInfo;
            return other != null && other._letter == _letter;
        }

        public override int GetHashCode()
        {
            return _letter.GetHashCode();
        }

        public override string ToString()
        {
            return Name;
        }

        private static string drivesFolder
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("ZALNODOR_DRIVES");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".zalnodor"), "drives");
                return dir;
            }
        }

        /// <summary>
        /// The "X:" entries of the drives folder.
        /// </summary>
        private static List<string> entries()
        {
            List<string> ret = new List<string>();
            if (Directory.Exists(drivesFolder))
            {
                foreach (string entry in Directory.GetFileSystemEntries(drivesFolder))
                {
                    string name = Path.GetFileName(entry);
                    if (name.Length == 2 && name[1] == ':' && 'A' <= char.ToUpperInvariant(name[0]) && char.ToUpperInvariant(name[0]) <= 'Z')
                        ret.Add(name);
                }
            }
            return ret;
        }

        private string rootPath
        {
            get { return Path.Combine(drivesFolder, entryName() ?? _letter + ":"); }
        }

        private string entryName()
        {
            foreach (string name in entries())
            {
                if (char.ToUpperInvariant(name[0]) == _letter)
                    return name;
            }
            return null;
        }

        private void ready()
        {
            if (!IsReady)
                throw new IOException("The device is not ready.");
        }

        /// <summary>
        /// The size in "X:.size", or -1.
        /// </summary>
        private long capacity()
        {
            string file = rootPath + ".size";
            long size;
            if (System.IO.File.Exists(file) && long.TryParse(System.IO.File.ReadAllText(file).Trim(), out size))
                return size;
            return -1;
        }

        /// <summary>
        /// The mounted file system the drives folder is on.
        /// </summary>
        private static System.IO.DriveInfo fileSystem()
        {
            string full = norm(Path.GetFullPath(drivesFolder)) + "/";
            System.IO.DriveInfo best = null;
            foreach (System.IO.DriveInfo mount in System.IO.DriveInfo.GetDrives())
            {
                string root = norm(mount.RootDirectory.FullName) + "/";
                if (full.StartsWith(root, StringComparison.Ordinal) && (best == null || norm(best.RootDirectory.FullName).Length + 1 < root.Length))
                    best = mount;
            }
            return best;
        }

        private static string norm(string path)
        {
            return path.Replace('\\', '/').TrimEnd('/');
        }
    }
}
