/*
 * Deletes the given files, then the given folders with everything in them, as an async action run
 * under a monitor, and reports how many items it removed. The parameters hold full paths, not
 * paths relative to the location; the location is only passed through to the result.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataApp.Shared.Engine.DataLocation.Location.Interface;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;

namespace DataApp.Shared.Engine.DataLocation.Actions
{
    public class DeleteItemsParams
    {
        public ILocation Location { get; set; }

        /// <summary>
        /// Full paths of the files to delete.
        /// </summary>
        public IEnumerable<string> FilePaths { get; set; }

        /// <summary>
        /// Full paths of the folders to delete with their content.
        /// </summary>
        public IEnumerable<string> FolderPaths { get; set; }
    }

    public class DeleteItemsResult
    {
        public ILocation Location { get; set; }

        public int DeleteCount { get; set; }
    }

    /// <summary>
    /// Deletes files and folders of a location.
    /// </summary>
    public class DeleteItemsAction : IAsynAction<DeleteItemsParams, DeleteItemsResult>
    {
        public void Initialise(Monitor<DeleteItemsParams, DeleteItemsResult> monitor)
        {
        }

        public void Execute(Monitor<DeleteItemsParams, DeleteItemsResult> monitor)
        {
            int count = 0;
            // A null list is treated as empty, so either list may be left unset.
            foreach (string filePath in monitor.Parameter.FilePaths ?? Enumerable.Empty<string>())
            {
                // Stopping the monitor ends the loop before the next item; items already deleted
                // stay deleted and are still counted in the result.
                if (!monitor.Running)
                    break;
                File.Delete(filePath);
                count++;
            }

            foreach (string folderPath in monitor.Parameter.FolderPaths ?? Enumerable.Empty<string>())
            {
                if (!monitor.Running)
                    break;
                // The folder's content is deleted with it, and each folder counts as one item
                // however much it held.
                Directory.Delete(folderPath, true);
                count++;
            }

            monitor.Result = new DeleteItemsResult { Location = monitor.Parameter.Location, DeleteCount = count };
        }

        public void Abandon()
        {
        }
    }
}
