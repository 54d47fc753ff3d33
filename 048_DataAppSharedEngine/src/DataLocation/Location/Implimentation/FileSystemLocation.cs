/*
 * Represents a location rooted at a folder path, with a change watcher made on first use.
 */
using System.IO;
using DataApp.Shared.Engine.DataLocation.Location.Interface;
using DataApp.Shared.Engine.DataLocation.Monitor;
using DataApp.Shared.Engine.DataLocation.Monitor.Interface;

namespace DataApp.Shared.Engine.DataLocation.Location.Implimentation
{
    /// <summary>
    /// A folder on a local or network drive.
    /// </summary>
    public class FileSystemLocation : ILocation
    {
        private FileSystemMonitor _monitor;

        public FileSystemLocation()
        {
        }

        public FileSystemLocation(string rootPath)
        {
            RootPath = rootPath;
        }

        public string RootPath { get; set; }

        /// <summary>
        /// The monitor is created once, for the root path at that moment; changing RootPath later
        /// does not rebuild it.
        /// </summary>
        public IDeviceMonitor Monitor => _monitor ??= new FileSystemMonitor(RootPath);

        /// <summary>
        /// Valid only while the path is set and the folder exists.
        /// </summary>
        public bool IsValid() => !string.IsNullOrEmpty(RootPath) && Directory.Exists(RootPath);

        public override string ToString() => RootPath;
    }
}
