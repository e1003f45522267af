using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Zalnodor.Music.Database.DAP;
using Zalnodor.Music.Types;
using Zalnodor.Utility;

namespace Zalnodor.Music.File.Sync
{
    /// <summary>
    /// One-way sync of sources (files, or keys a sync manager understands) into a base folder on the
    /// target. What was copied where is a record, source to destination, kept on the target in a .sync
    /// file: &lt;syncfile&gt;&lt;folder path="/dir/"&gt;&lt;file from="source" name="file"/&gt;; folder and name are
    /// relative to the base folder, so the record still holds when the drive letter changes.
    /// SyncDelete removes what is no longer wanted, then SyncCopy copies what is new or changed. Both
    /// change the record in place, so after a cancel or an error it still tells what is on the target.
    /// </summary>
    public class FileSynchronizer
    {
        public interface ISourceInfo
        {
            bool Exists { get; }
            DateTime LastWriteTime { get; }
            string FullName { get; }
        }

        public interface IDestInfo
        {
            bool Exists { get; }
            DateTime LastWriteTime { get; }
            string FullName { get; }
            string DirectoryName { get; }
        }

        /// <summary>
        /// A file; every property looks at the disk when read. FullName is the full path, as
        /// FileInfo.FullName gives it.
        /// </summary>
        public class FileDstInfo : IDestInfo, ISourceInfo
        {
            private readonly string _path;

            public FileDstInfo(string path)
            {
                _path = path;
            }

            public bool Exists
            {
                get { return System.IO.File.Exists(_path); }
            }

            public DateTime LastWriteTime
            {
                get { return System.IO.File.GetLastWriteTime(_path); }
            }

            public string FullName
            {
                get { return Path.GetFullPath(_path); }
            }

            public string DirectoryName
            {
                get { return Path.GetDirectoryName(_path); }
            }
        }

        public struct CountAndSize
        {
            public readonly long Count;
            public readonly long Size;

            public CountAndSize(long count, long size)
            {
                Count = count;
                Size = size;
            }
        }

        public interface ISyncManager
        {
            ISourceInfo CreateSourceInfo(string fullPath);
            IDestInfo CreateDestInfo(string fullPath);
            void Copy(ISourceInfo src, IDestInfo dst);
        }

        /// <summary>
        /// Files by default: the copy keeps the source's write time, which is what tells later syncs
        /// that the copy is up to date. Each part can be replaced.
        /// </summary>
        public class StandardSyncManager : ISyncManager
        {
            public FunctionDelegate<ISourceInfo, string> CreateSourceInfoImpl = delegate(string fullPath) { return new FileDstInfo(fullPath); };
            public FunctionDelegate<IDestInfo, string> CreateDestInfoImpl = delegate(string fullPath) { return new FileDstInfo(fullPath); };
            public SubDelegate<ISourceInfo, IDestInfo> CopyImpl = delegate(ISourceInfo src, IDestInfo dst)
            {
                FileInfo to = new FileInfo(dst.FullName);
                if (to.Exists && (to.Attributes & FileAttributes.ReadOnly) != 0)
                    to.Attributes &= ~FileAttributes.ReadOnly;
                System.IO.File.Copy(src.FullName, dst.FullName, true);
                System.IO.File.SetLastWriteTime(dst.FullName, src.LastWriteTime);
            };

            public ISourceInfo CreateSourceInfo(string fullPath)
            {
                return CreateSourceInfoImpl(fullPath);
            }

            public IDestInfo CreateDestInfo(string fullPath)
            {
                return CreateDestInfoImpl(fullPath);
            }

            public void Copy(ISourceInfo src, IDestInfo dst)
            {
                CopyImpl(src, dst);
            }
        }

        /// <summary>
        /// What SyncDelete hands on to SyncCopy.
        /// </summary>
        public interface ISyncCopyTicket
        {
        }

        private class Ticket : ISyncCopyTicket
        {
            public List<string> From;
            public IDictionary<string, string> Resolver;
            public IDictionary<string, string> Copied;
            public ProgressStatus Progress;
            public ISyncManager Manager;
            public FileSyncCallback Problem;
        }

        #region sync record (.sync file)

        /// <summary>
        /// Reads a record written by SaveSyncXML; none yet gives an empty one.
        /// </summary>
        public static IDictionary<string, string> LoadSyncXML(string xmlPath, string baseDir)
        {
            Dictionary<string, string> ret = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (!System.IO.File.Exists(xmlPath))
                return ret;

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(xmlPath);
            foreach (XmlElement folder in doc.DocumentElement.SelectNodes("folder"))
            {
                foreach (XmlElement file in folder.SelectNodes("file"))
                {
                    string place = file.GetAttribute("name");
                    if (folder.HasAttribute("path"))
                        place = baseDir.TrimEnd('\\', '/') + (folder.GetAttribute("path") + place).Replace('/', '\\');

                    if (file.HasAttribute("from"))
                        ret[file.GetAttribute("from")] = place;
                    else
                        ret[place] = file.GetAttribute("to");
                }
            }
            return ret;
        }

        /// <summary>
        /// Writes the record. Each entry is stored at the side of it that lies in baseDir (the
        /// destination, or for a record keyed by destination the key), relative to baseDir; entries whose
        /// file is gone are left out. Returns the count and bytes of the files recorded, or throws
        /// DiskFullException with them when the target has no room for the record.
        /// </summary>
        public static CountAndSize SaveSyncXML(string xmlPath, string baseDir, IDictionary<string, string> files, FunctionDelegate<long, string> getFileSize)
        {
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
            XmlElement root = doc.CreateElement("syncfile");
            doc.AppendChild(root);
            Dictionary<string, XmlElement> folders = new Dictionary<string, XmlElement>(StringComparer.OrdinalIgnoreCase);
            long count = 0;
            long size = 0;

            List<string> keys = new List<string>(files.Keys);
            keys.Sort(StringComparer.OrdinalIgnoreCase);
            foreach (string key in keys)
            {
                string value = files[key];
                bool keyPlaced = !isUnder(value, baseDir) && isUnder(key, baseDir);
                string place = keyPlaced ? key : value;
                string folderPath = string.Empty;
                string name = place;
                if (isUnder(place, baseDir))
                {
                    if (!System.IO.File.Exists(place))
                        continue;
                    count++;
                    size += getFileSize(place);

                    string rel = norm(place).Substring(norm(baseDir).Length);
                    folderPath = rel.Substring(0, rel.LastIndexOf('/') + 1);
                    name = rel.Substring(folderPath.Length);
                }

                XmlElement folder;
                if (!folders.TryGetValue(folderPath, out folder))
                {
                    folder = doc.CreateElement("folder");
                    if (folderPath.Length != 0)
                        folder.SetAttribute("path", folderPath);
                    root.AppendChild(folder);
                    folders.Add(folderPath, folder);
                }
                XmlElement file = doc.CreateElement("file");
                file.SetAttribute(keyPlaced ? "to" : "from", keyPlaced ? value : key);
                file.SetAttribute("name", name);
                folder.AppendChild(file);
            }

            byte[] bytes;
            using (MemoryStream stream = new MemoryStream())
            {
                doc.Save(stream);
                bytes = stream.ToArray();
            }
            FileInfo xml = new FileInfo(xmlPath);
            if (freeSpace(xmlPath) < bytes.Length - (xml.Exists ? xml.Length : 0))
                throw new DiskFullException(count, size);
            try
            {
                Directory.CreateDirectory(xml.DirectoryName);
                System.IO.File.WriteAllBytes(xmlPath, bytes);
            }
            catch (IOException exception)
            {
                if (isDiskFull(exception))
                    throw new DiskFullException(count, size);
                throw;
            }
            return new CountAndSize(count, size);
        }

        #endregion

        #region paths

        /// <summary>
        /// Sorted without regard to case, so files are handled folder by folder.
        /// </summary>
        public static IEnumerable<string> SortPath(IEnumerable<string> paths)
        {
            List<string> ret = new List<string>(paths);
            ret.Sort(StringComparer.OrdinalIgnoreCase);
            return ret;
        }

        /// <summary>
        /// Removes dir if it is empty, then each parent left empty, up to stopDir (which stays).
        /// </summary>
        public static void DeleteDirIfEmpty(DirectoryInfo dir, string stopDir)
        {
            for (DirectoryInfo d = dir; d != null && isUnder(d.FullName, stopDir); d = d.Parent)
            {
                try
                {
                    d.Refresh();
                    if (!d.Exists)
                        continue;
                    if (0 < d.GetFileSystemInfos().Length)
                        return;
                    d.Delete();
                }
                catch (IOException)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Gives each source its place in baseDir: the place it had in the record (with the source's own
        /// extension), or else its own file name, numbered "name(1).ext" etc. if that place is taken.
        /// </summary>
        public static IDictionary<string, string> CreateStandardSyncFilePathResolver<T>(string baseDir, IEnumerable<string> seqFromPath, IDictionary<string, T> copiedFiles)
        {
            Dictionary<string, string> ret = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, string> used = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            List<string> seq = new List<string>(seqFromPath);

            foreach (KeyValuePair<string, T> copied in copiedFiles)
            {
                string prev = (object)copied.Value as string;
                if (prev != null)
                    used[norm(reusePlace(prev, copied.Key))] = copied.Key;
            }
            foreach (string from in seq)
            {
                T value;
                string prev;
                if (!ret.ContainsKey(from) && copiedFiles.TryGetValue(from, out value) && (prev = (object)value as string) != null)
                    ret.Add(from, reusePlace(prev, from));
            }
            foreach (string from in seq)
            {
                if (ret.ContainsKey(from))
                    continue;
                string name = Path.GetFileNameWithoutExtension(from);
                string ext = Path.GetExtension(from);
                string dest = Path.Combine(baseDir, name + ext);
                for (int n = 1; used.ContainsKey(norm(dest)); n++)
                    dest = Path.Combine(baseDir, string.Format("{0}({1}){2}", name, n, ext));
                used.Add(norm(dest), from);
                ret.Add(from, dest);
            }
            return ret;
        }

        public static IDictionary<string, string> CreateStandardSyncFilePathResolver(string baseDir, IEnumerable<string> seqFromPath, IDictionary<string, string> copiedFiles)
        {
            return CreateStandardSyncFilePathResolver<string>(baseDir, seqFromPath, copiedFiles);
        }

        private static string reusePlace(string prev, string from)
        {
            return Path.Combine(Path.GetDirectoryName(prev), Path.GetFileNameWithoutExtension(prev) + Path.GetExtension(from));
        }

        private static string norm(string path)
        {
            return path.Replace('\\', '/').TrimEnd('/');
        }

        private static bool isUnder(string path, string baseDir)
        {
            return norm(path).StartsWith(norm(baseDir) + "/", StringComparison.OrdinalIgnoreCase);
        }

        #endregion

        #region sync

        /// <summary>
        /// Deletes from the target the recorded files whose source is no longer wanted or whose place
        /// changed, and drops them from the record. Returns what SyncCopy needs.
        /// </summary>
        public ISyncCopyTicket SyncDelete(IEnumerable<string> seqFromPath, string baseDir, IDictionary<string, string> resolver,
            IDictionary<string, string> copiedFiles, ProgressStatus progress, ISyncManager manager, FileSyncCallback problem)
        {
            Ticket ticket = new Ticket();
            ticket.From = new List<string>(seqFromPath);
            ticket.Resolver = resolver;
            ticket.Copied = copiedFiles;
            ticket.Progress = progress;
            ticket.Manager = manager;
            ticket.Problem = problem;

            List<string> stale = new List<string>();
            foreach (KeyValuePair<string, string> copied in copiedFiles)
            {
                string dest;
                if (!resolver.TryGetValue(copied.Key, out dest) || norm(dest) != norm(copied.Value))
                    stale.Add(copied.Key);
            }

            Dictionary<string, string> dirs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < stale.Count; i++)
            {
                string dest = copiedFiles[stale[i]];
                progress.UpdateProgress(ProgressStatus.Phase.DeleteFiles, i, stale.Count, dest);
                progress.CheckCancel();

                if (manager.CreateDestInfo(dest).Exists)
                {
                    if (!deleteFile(dest, problem))
                        continue;
                    dirs[Path.GetDirectoryName(dest)] = dest;
                }
                copiedFiles.Remove(stale[i]);
            }
            foreach (string dir in dirs.Keys)
                DeleteDirIfEmpty(new DirectoryInfo(dir), baseDir);

            return ticket;
        }

        /// <summary>
        /// Copies each wanted source that is not yet on the target, or whose copy is older or newer
        /// than it, and records it. A file at the place that the record does not know is overwritten
        /// only on the callback's Do. Returns the record.
        /// </summary>
        public IDictionary<string, string> SyncCopy(ISyncCopyTicket syncCopyTicket)
        {
            Ticket t = (Ticket)syncCopyTicket;
            for (int i = 0; i < t.From.Count; i++)
            {
                string from = t.From[i];
                t.Progress.UpdateProgress(ProgressStatus.Phase.CopyFiles, i, t.From.Count, from);
                t.Progress.CheckCancel();

                string dest;
                if (!t.Resolver.TryGetValue(from, out dest))
                    continue;
                ISourceInfo src = t.Manager.CreateSourceInfo(from);
                if (!src.Exists)
                    continue;
                IDestInfo dst = t.Manager.CreateDestInfo(dest);
                string prev;
                bool recorded = t.Copied.TryGetValue(from, out prev) && norm(prev) == norm(dest);
                if (dst.Exists)
                {
                    // FAT keeps write times to 2 seconds.
                    if (recorded && Math.Abs((dst.LastWriteTime - src.LastWriteTime).TotalSeconds) <= 2)
                        continue;
                    if (!recorded)
                    {
                        FileSyncAnswer answer = t.Problem(FileSyncProblem.Overwrite, from, dest, null);
                        if (answer == FileSyncAnswer.Stop)
                            throw new ErrorStopException(null);
                        if (answer != FileSyncAnswer.Do)
                            continue;
                    }
                }

                long free = freeSpace(dest);
                t.Progress.UpdateFreeSpace(free);
                if (free < fileLength(from) - fileLength(dest))
                    throw diskFull(t.Copied);

                try
                {
                    while (true)
                    {
                        try
                        {
                            Directory.CreateDirectory(dst.DirectoryName);
                            t.Manager.Copy(src, dst);
                            break;
                        }
                        catch (Exception exception)
                        {
                            if (exception is UserCancelException || exception is ErrorStopException || exception is DiskFullException)
                                throw;
                            if (isDiskFull(exception))
                                throw diskFull(t.Copied);
                            FileSyncAnswer answer = t.Problem(FileSyncProblem.CopyError, from, dest, exception);
                            if (answer == FileSyncAnswer.Stop)
                                throw new ErrorStopException(exception);
                            if (answer == FileSyncAnswer.Skip)
                                break;
                        }
                    }
                }
                finally
                {
                    // Whatever now lies at the place is ours: recorded, it is replaced or deleted later.
                    if (dst.Exists)
                        t.Copied[from] = dest;
                }
            }
            t.Progress.UpdateProgress(ProgressStatus.Phase.CopyFiles, t.From.Count, t.From.Count, string.Empty);
            t.Progress.CheckCancel();
            return t.Copied;
        }

        /// <summary>
        /// Deletes a file, asking the callback on failure: Do retries, Skip gives false, Stop throws.
        /// </summary>
        private static bool deleteFile(string path, FileSyncCallback problem)
        {
            while (true)
            {
                try
                {
                    FileInfo info = new FileInfo(path);
                    if ((info.Attributes & FileAttributes.ReadOnly) != 0)
                        info.Attributes &= ~FileAttributes.ReadOnly;
                    info.Delete();
                    return true;
                }
                catch (Exception exception)
                {
                    FileSyncAnswer answer = problem(FileSyncProblem.DeleteError, string.Empty, path, exception);
                    if (answer == FileSyncAnswer.Stop)
                        throw new ErrorStopException(exception);
                    if (answer == FileSyncAnswer.Skip)
                        return false;
                }
            }
        }

        private static long fileLength(string path)
        {
            FileInfo info = new FileInfo(path);
            return info.Exists ? info.Length : 0;
        }

        /// <summary>
        /// Free bytes of the drive the path is on; a path on no drive (a folder target) is not limited.
        /// </summary>
        private static long freeSpace(string path)
        {
            try
            {
                return new DriveInfo(path).AvailableFreeSpace;
            }
            catch (ArgumentException)
            {
                return long.MaxValue;
            }
        }

        /// <summary>
        /// ERROR_HANDLE_DISK_FULL or ERROR_DISK_FULL.
        /// </summary>
        private static bool isDiskFull(Exception exception)
        {
            int code = exception.HResult & 0xFFFF;
            return exception is IOException && (code == 0x27 || code == 0x70);
        }

        private static DiskFullException diskFull(IDictionary<string, string> copied)
        {
            long count = 0;
            long size = 0;
            foreach (string dest in copied.Values)
            {
                FileInfo info = new FileInfo(dest);
                if (info.Exists)
                {
                    count++;
                    size += info.Length;
                }
            }
            return new DiskFullException(count, size);
        }

        #endregion
    }
}
