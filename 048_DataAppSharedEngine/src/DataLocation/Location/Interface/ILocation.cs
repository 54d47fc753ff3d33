using DataApp.Shared.Engine.DataLocation.Monitor.Interface;

namespace DataApp.Shared.Engine.DataLocation.Location.Interface
{
    /// <summary>
    /// A folder whose files can be browsed; paths inside it are relative to RootPath.
    /// </summary>
    public interface ILocation
    {
        string RootPath { get; }

        /// <summary>
        /// Watches the location for changes.
        /// </summary>
        IDeviceMonitor Monitor { get; }

        /// <summary>
        /// False when the location can no longer be reached.
        /// </summary>
        bool IsValid();
    }
}
