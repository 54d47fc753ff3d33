namespace DataApp.Shared.Engine.AsyncOperations.JobExecution.Events
{
    /// <summary>
    /// Signature of the manager's TaskStarting and TaskComplete events.
    /// </summary>
    public delegate void DataCleanTaskEventDelegate(JobExecuteManager sender, DataCleanTaskEventEventArgs args);
}
