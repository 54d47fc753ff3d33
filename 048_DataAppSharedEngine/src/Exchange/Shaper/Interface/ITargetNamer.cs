namespace DataApp.Shared.Engine.Exchange.Shaper.Interface
{
    public interface ITargetNamer
    {
    }
}
