namespace DataApp.Shared.Engine.Exchange.Target.Interface
{
    public interface ITargetInstanceDescriptor
    {
    }
}
