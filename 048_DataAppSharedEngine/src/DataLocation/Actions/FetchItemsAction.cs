/*
 * Lists the entries of one folder of a location, without going into its subfolders, as an async
 * action run under a monitor. Subfolders are listed whether or not a filter is set, files only
 * when there is no filter or the filter accepts their name, and each entry becomes a FileRecord
 * whose folder is the relative path asked for.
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
    public class FetchItemsParams
    {
        public ILocation Location { get; set; }

        /// <summary>
        /// The folder to list, relative to the location.
        /// </summary>
        public string RootPath { get; set; }

        public FilterAcceptReject Filter { get; set; }
    }

    public class FetchItemsResult
    {
        public ILocation Location { get; set; }

        public string RootPath { get; set; }

        public List<FileRecord> Items { get; set; }
    }

    /// <summary>
    /// Lists the subfolders of a folder of a location and the files in it that the filter accepts.
    /// </summary>
    public class FetchItemsAction : IAsynAction<FetchItemsParams, FetchItemsResult>
    {
        public void Initialise(Monitor<FetchItemsParams, FetchItemsResult> monitor)
        {
        }

        public void Execute(Monitor<FetchItemsParams, FetchItemsResult> monitor)
        {
            var items = new List<FileRecord>();
            // A null root path means the location's own folder; the same relative value is stored
            // on each record and on the result.
            string relative = monitor.Parameter.RootPath ?? string.Empty;
            var folder = new DirectoryInfo(LocationPaths.Combine(monitor.Parameter.Location, relative));

            foreach (FileSystemInfo info in folder.EnumerateFileSystemInfos())
            {
                // When the monitor stops, the listing ends early and the partial list is still set
                // as the result.
                if (!monitor.Running)
                    break;

                if (info is DirectoryInfo || monitor.Parameter.Filter == null || monitor.Parameter.Filter.TestFile(info.Name))
                    items.Add(new FileRecord(info, relative));
            }

            monitor.Result = new FetchItemsResult { Location = monitor.Parameter.Location, RootPath = relative, Items = items };
        }

        public void Abandon()
        {
        }
    }
}
