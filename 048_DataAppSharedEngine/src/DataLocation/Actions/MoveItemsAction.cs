/*
 * Moves or renames a single file or folder of a location as an async action; both paths are
 * relative to the location and joined to its root before the move, and the result carries the new
 * relative path so a caller can find the item again.
 */
using System.IO;
using DataApp.Shared.Engine.DataLocation.Location.Interface;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;

namespace DataApp.Shared.Engine.DataLocation.Actions
{
    public class MoveItemsParams
    {
        public ILocation Location { get; set; }

        /// <summary>
        /// The paths, relative to the location.
        /// </summary>
        public string PathFrom { get; set; }

        public string PathTo { get; set; }

        public bool IsDirectory { get; set; }
    }

    public class MoveItemsResult
    {
        public ILocation Location { get; set; }

        public string PathTo { get; set; }
    }

    /// <summary>
    /// Moves or renames a file or folder inside a location.
    /// </summary>
    public class MoveItemsAction : IAsynAction<MoveItemsParams, MoveItemsResult>
    {
        public void Initialise(Monitor<MoveItemsParams, MoveItemsResult> monitor)
        {
        }

        public void Execute(Monitor<MoveItemsParams, MoveItemsResult> monitor)
        {
            var parameters = monitor.Parameter;
            // An empty or null relative path stands for the location's root itself.
            string pathFrom = LocationPaths.Combine(parameters.Location, parameters.PathFrom);
            string pathTo = LocationPaths.Combine(parameters.Location, parameters.PathTo);

            // The caller's IsDirectory flag alone picks between a folder move and a file move;
            // what is at the path is not checked here.
            if (parameters.IsDirectory)
                Directory.Move(pathFrom, pathTo);
            else
                File.Move(pathFrom, pathTo);

            monitor.Result = new MoveItemsResult { Location = parameters.Location, PathTo = parameters.PathTo };
        }

        public void Abandon()
        {
        }
    }
}
