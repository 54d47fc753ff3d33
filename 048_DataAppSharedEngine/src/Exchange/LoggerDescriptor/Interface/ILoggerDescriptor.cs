namespace DataApp.Shared.Engine.Exchange.LoggerDescriptor.Interface
{
    public interface ILoggerDescriptor
    {
    }
}
