using System;
using DataApp.Shared.Engine.DataClean;

namespace DataApp.Shared.Engine.AsyncOperations.JobExecution.Events
{
    /// <summary>
    /// Carries the tracker of the task that is starting or ending.
    /// </summary>
    public class DataCleanTaskEventEventArgs : EventArgs
    {
        public DataCleanTaskEventEventArgs(DataCleanTracker tracker)
        {
            Tracker = tracker;
        }

        public DataCleanTracker Tracker { get; }
    }
}
