namespace DataApp.Shared.Engine.AsyncOperations.JobExecution.Events
{
    public class DataCleanTaskEventEventArgs : System.EventArgs
    {
    }
}
