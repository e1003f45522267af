/*
 * Keeps a case-insensitive cache of each listed file's existence and size, and refreshes only the
 * paths it has not seen before. UpdateFileList cancels outstanding requests, drops cached paths
 * that are no longer listed, rebuilds the count and size summary from the entries it keeps, and
 * queues one request per new path. CollectTask stats the file and leaves the result in the
 * request's holder. The task manager's state-change event then moves that result into the cache,
 * adds it to the summary and raises Collect. Complete is raised once no requests are pending, and
 * Completed is false from UpdateFileList until then.
 */
using Zalnodor.Utility;
using System;
using System.Collections.Generic;
using System.IO;

namespace Zalnodor.Music.File
{
  public class FileInfoCollector
  {
    private IBackgroundTaskManager _taskMan = (IBackgroundTaskManager) new DelegateBackgroundTaskManagerImpl(1);
    /// <summary>
    /// Paths differing only in case share one entry, so "A.MP3" and "a.mp3" are collected once.
    /// </summary>
    private Dictionary<string, FileInfoCollector.CollectFileInfo> _fileInfo = new Dictionary<string, FileInfoCollector.CollectFileInfo>((IEqualityComparer<string>) StringComparer.InvariantCultureIgnoreCase);
    /// <summary>
    /// Each change builds a new summary object because its fields are readonly.
    /// </summary>
    private FileInfoCollector.CollectFileSummary _summary = new FileInfoCollector.CollectFileSummary(0, 0L);

    public event SubDelegate<FileInfoCollector> Complete = o => { };

    public event SubDelegate<FileInfoCollector, FileInfoCollector.CollectFileInfo> Collect = (o, a) => { };

    public FileInfoCollector()
    {
      // Starts true so that a collector with no list yet reports itself as finished.
      this.Completed = true;
      this._taskMan.TaskStateChangeEvent += new TaskStateChangeEventHandler(this._taskMan_TaskStateChangeEvent);
    }

    private void _taskMan_TaskStateChangeEvent(ITaskStateChangeArgs args)
    {
      switch (args.TaskState)
      {
        case TaskState.Failed:
        case TaskState.Complete:
        // Canceled requests and the no-op request, whose params are null, leave the cache and
        // summary untouched.
        if (!args.TaskCanceled && args.UserParams != null)
        {
          FileInfoCollector.CollectFileInfoHolder fileInfoHolder = (FileInfoCollector.CollectFileInfoHolder) args.UserParams;
          // If CollectTask never stored a result, for example when the task failed, the path is
          // recorded as missing with length 0.
          FileInfoCollector.CollectFileInfo collectFileInfo = fileInfoHolder.info ?? new FileInfoCollector.CollectFileInfo(fileInfoHolder.path, false, 0L);
          // This path was not cached when it was queued, because UpdateFileList queues only
          // uncached paths and removes duplicates first.
          this._fileInfo.Add(fileInfoHolder.path, collectFileInfo);
          // For example, a summary of (2, 300) plus a 100-byte file becomes (3, 400).
          this._summary = new FileInfoCollector.CollectFileSummary(this._summary.Count + 1, this._summary.Size + collectFileInfo.Length);
          this.Collect.Invoke(this, collectFileInfo);
        }
        if (this._taskMan.PendingRequestCount >= 1)
          break;
        this.Completed = true;
        this.Complete.Invoke(this);
        break;
      }
    }

    public bool Completed { get; private set; }

    public void UpdateFileList(IList<string> filePath)
    {
      // Holds the set of wanted paths. Matching is case-insensitive, so repeated paths in the
      // input count once.
      Dictionary<string, string> dictionary1 = new Dictionary<string, string>((IEqualityComparer<string>) StringComparer.InvariantCultureIgnoreCase);
      List<string> stringList = new List<string>();
      int num1 = 0;
      long num2 = 0;
      // Cancels leftover requests from an earlier list so that their results are not added to the
      // rebuilt cache.
      this._taskMan.CalcelAll();
      using (IEnumerator<string> enumerator = filePath.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          string current = enumerator.Current;
          if (!dictionary1.ContainsKey(current))
          {
            if (!this._fileInfo.ContainsKey(current))
              stringList.Add(current);
            dictionary1.Add(current, current);
          }
        }
      }
      // Walks a copy of the keys because entries are removed from the cache inside the loop.
      using (List<string>.Enumerator enumerator = new List<string>(CastUtility.Cast<string>((System.Collections.IEnumerable) this._fileInfo.Keys)).GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          string current = enumerator.Current;
          if (dictionary1.ContainsKey(current))
          {
            FileInfoCollector.CollectFileInfo collectFileInfo = this._fileInfo[current];
            ++num1;
            num2 += collectFileInfo.Length;
          }
          else
            this._fileInfo.Remove(current);
        }
      }
      // At this point the summary covers only the cached entries that were kept, and new files are
      // added as their requests finish.
      this._summary = new FileInfoCollector.CollectFileSummary(num1, num2);
      this.Completed = false;
      if (0 < stringList.Count)
      {
        foreach (string param in stringList)
          this._taskMan.AddRequest((TaskMethodHandler) ((taskID, oParam) => FileInfoCollector.CollectTask(taskID, oParam)), (object) new FileInfoCollector.CollectFileInfoHolder(param));
      }
      else
        this._taskMan.AddRequest((TaskMethodHandler) ((taskID, oParam) => FileInfoCollector.NullTask(taskID, oParam)), (object) null);
    }

    /// <summary>
    /// A file that does not exist is recorded with length 0. The holder carries the result back to
    /// the state-change handler.
    /// </summary>
    private static void CollectTask(int taskID, object oParam)
    {
      FileInfoCollector.CollectFileInfoHolder fileInfoHolder = (FileInfoCollector.CollectFileInfoHolder) oParam;
      FileInfo fileInfo = new FileInfo(fileInfoHolder.path);
      bool exists = fileInfo.Exists;
      fileInfoHolder.info = new FileInfoCollector.CollectFileInfo(fileInfoHolder.path, exists, exists ? fileInfo.Length : 0L);
    }

    private static void NullTask(int taskID, object oParam)
    {
    }

    public FileInfoCollector.CollectFileSummary GetSummary()
    {
      return this._summary;
    }

    public IDictionary<string, FileInfoCollector.CollectFileInfo> GetResult()
    {
      // Returns a copy that keeps the case-insensitive comparer, so callers cannot change the
      // cache.
      return (IDictionary<string, FileInfoCollector.CollectFileInfo>) new Dictionary<string, FileInfoCollector.CollectFileInfo>((IDictionary<string, FileInfoCollector.CollectFileInfo>) this._fileInfo, this._fileInfo.Comparer);
    }

    /// <summary>
    /// Carries the path into the task and the collected result back out.
    /// </summary>
    private class CollectFileInfoHolder
    {
      public readonly string path;
      public FileInfoCollector.CollectFileInfo info;

      public CollectFileInfoHolder(string path)
      {
        this.path = path;
      }
    }

    public class CollectFileInfo
    {
      public readonly string Path;
      public readonly bool Exists;
      public readonly long Length;

      public CollectFileInfo(string path, bool exists, long length)
      {
        this.Path = path;
        this.Exists = exists;
        this.Length = length;
      }
    }

    public class CollectFileSummary
    {
      public readonly int Count;
      public readonly long Size;

      public CollectFileSummary(int count, long size)
      {
        this.Count = count;
        this.Size = size;
      }
    }
  }
}
