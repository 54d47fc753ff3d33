using DataApp.Shared.Engine.Exchange.Source.Interface;

namespace DataApp.Shared.Engine.Exchange.Source.Instance.Profile
{
    /// <summary>
    /// A source held in memory; nothing is parsed.
    /// </summary>
    public class BufferSourceInstance : ISourceInstanceDescriptor
    {
        public string ProfileID => "Buffer";
    }
}
