/*
 * Records which folders under a root have had entries created, deleted or renamed, and raises
 * ChangeDetected for each such event. Watcher events arrive on other threads, so the set of
 * changed folders is shared under a lock; GetChangedFolders hands the set over and empties it, so
 * each change is reported once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataApp.Shared.Engine.DataLocation.Monitor.Interface;

namespace DataApp.Shared.Engine.DataLocation.Monitor
{
    /// <summary>
    /// Watches a folder and its subfolders with a FileSystemWatcher.
    /// </summary>
    public class FileSystemMonitor : IDeviceMonitor, IDisposable
    {
        private readonly object _sync = new object();
        private readonly string _rootPath;
        /// <summary>
        /// Folder paths relative to the root, compared without case, so a folder changed many times
        /// is listed once.
        /// </summary>
        private readonly HashSet<string> _changedFolders = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private FileSystemWatcher _watcher;

        public FileSystemMonitor(string rootPath)
        {
            _rootPath = rootPath;
            // If the root does not exist no watcher is made, and the monitor never reports a
            // change.
            if (Directory.Exists(rootPath))
            {
                _watcher = new FileSystemWatcher(rootPath) { IncludeSubdirectories = true };
                _watcher.Created += Watcher_Changed;
                _watcher.Deleted += Watcher_Changed;
                _watcher.Renamed += Watcher_Changed;
                _watcher.EnableRaisingEvents = true;
            }
        }

        public bool HasChanges
        {
            get
            {
                lock (_sync)
                    return _changedFolders.Count > 0;
            }
        }

        public event EventHandler ChangeDetected;

        public List<string> GetChangedFolders()
        {
            lock (_sync)
            {
                if (_changedFolders.Count == 0)
                    return null;

                var result = _changedFolders.ToList();
                _changedFolders.Clear();
                return result;
            }
        }

        public void Dispose()
        {
            _watcher?.Dispose();
            _watcher = null;
        }

        private void Watcher_Changed(object sender, FileSystemEventArgs e)
        {
            string folder = Path.GetDirectoryName(e.FullPath) ?? _rootPath;
            // For root C:\Data and a change at C:\Data\In\a.csv, the folder is C:\Data\In and the
            // stored value is In; a change directly in the root is stored as an empty string.
            string relative = folder.Length > _rootPath.Length ? folder.Substring(_rootPath.Length).TrimStart('\\', '/') : string.Empty;

            lock (_sync)
                _changedFolders.Add(relative);

            // The event is raised after the lock is released, so a slow handler does not hold up
            // other watcher events or readers.
            ChangeDetected?.Invoke(this, EventArgs.Empty);
        }
    }
}
