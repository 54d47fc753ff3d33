namespace DataApp.Shared.Engine.Exchange.Target.Interface
{
    /// <summary>
    /// How a target is written: the profile it is written with.
    /// </summary>
    public interface ITargetInstanceDescriptor
    {
        string ProfileID { get; }
    }
}
