/*
 * Walks every folder below a starting folder of a location, depth first with an explicit stack
 * rather than recursion, and collects the files whose names the filter accepts, or all files when
 * no filter is set. Folders themselves are not returned; each file record carries the path of its
 * folder relative to the location.
 */
using System.Collections.Generic;
using System.IO;
using DataApp.Shared.Engine.DataLocation.Container.Model;
using DataApp.Shared.Engine.DataLocation.Location.Interface;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.IO.FileSystem.DeviceFilter;

namespace DataApp.Shared.Engine.DataLocation.Actions
{
    public class FetchTreeParams
    {
        public ILocation Location { get; set; }

        /// <summary>
        /// The folder to search, relative to the location.
        /// </summary>
        public string RootPath { get; set; }

        public FilterAcceptReject Filter { get; set; }
    }

    public class FetchTreeResult
    {
        public ILocation Location { get; set; }

        public List<FileRecord> Items { get; set; }
    }

    /// <summary>
    /// Finds every file below a folder of a location that the filter accepts.
    /// </summary>
    public class FetchTreeAction : IAsynAction<FetchTreeParams, FetchTreeResult>
    {
        public void Initialise(Monitor<FetchTreeParams, FetchTreeResult> monitor)
        {
        }

        public void Execute(Monitor<FetchTreeParams, FetchTreeResult> monitor)
        {
            var items = new List<FileRecord>();
            string rootPath = LocationPaths.Combine(monitor.Parameter.Location, monitor.Parameter.RootPath);
            // Folders still to be read; each subfolder is pushed as it is found, so the last one
            // found is read next.
            var folders = new Stack<string>();
            folders.Push(rootPath);

            // Stopping the monitor ends the walk between folders, and what was found so far is
            // returned.
            while (folders.Count > 0 && monitor.Running)
            {
                var folder = new DirectoryInfo(folders.Pop());
                string relative = LocationPaths.MakeRelative(monitor.Parameter.Location, folder.FullName);
                // A folder that cannot be read is skipped together with everything below it and
                // the walk goes on; other exceptions leave Execute.
                try
                {
                    foreach (FileSystemInfo info in folder.EnumerateFileSystemInfos())
                    {
                        if (info is DirectoryInfo)
                            folders.Push(info.FullName);
                        else if (monitor.Parameter.Filter == null || monitor.Parameter.Filter.TestFile(info.Name))
                            items.Add(new FileRecord(info, relative));
                    }
                }
                catch (System.UnauthorizedAccessException)
                {
                }
            }

            monitor.Result = new FetchTreeResult { Location = monitor.Parameter.Location, Items = items };
        }

        public void Abandon()
        {
        }
    }
}
