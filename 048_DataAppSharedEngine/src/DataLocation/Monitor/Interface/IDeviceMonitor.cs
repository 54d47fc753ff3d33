using System;
using System.Collections.Generic;

namespace DataApp.Shared.Engine.DataLocation.Monitor.Interface
{
    /// <summary>
    /// Collects the folders of a location that changed since they were last asked for.
    /// </summary>
    public interface IDeviceMonitor
    {
        bool HasChanges { get; }

        event EventHandler ChangeDetected;

        /// <summary>
        /// The changed folders, relative to the location, and forgets them; null when none.
        /// </summary>
        List<string> GetChangedFolders();
    }
}
