using DataApp.Shared.Engine.DataClean;
using WelmeLio.Core.Architecture.Interface;

namespace DataApp.Shared.Engine.AsyncOperations.JobExecution.Interface
{
    /// <summary>
    /// A task the job manager runs on its own (an operation that reads and writes its files
    /// itself): it watches the tracker for cancel, reports progress to the monitor and the tracker
    /// and returns the number of rows done.
    /// </summary>
    public interface IDataCleanTask
    {
        string Name { get; }

        int Execute(DataCleanTracker tracker, IMonitor monitor);
    }
}
