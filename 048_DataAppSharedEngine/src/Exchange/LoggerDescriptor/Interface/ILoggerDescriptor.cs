namespace DataApp.Shared.Engine.Exchange.LoggerDescriptor.Interface
{
    /// <summary>
    /// Logs each target written.
    /// </summary>
    public interface ILoggerDescriptor
    {
        void WriteLog(string targetName);
    }
}
