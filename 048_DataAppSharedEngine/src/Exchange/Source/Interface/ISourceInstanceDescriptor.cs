namespace DataApp.Shared.Engine.Exchange.Source.Interface
{
    /// <summary>
    /// How a source is read: the profile it is read with.
    /// </summary>
    public interface ISourceInstanceDescriptor
    {
        string ProfileID { get; }
    }
}
