using System.IO;

namespace DataApp.Shared.Engine.Exchange.Source.Interface
{
    /// <summary>
    /// A source that can also be read as plain text.
    /// </summary>
    public interface ISourceDescriptorText : ISourceDescriptor
    {
        TextReader OpenText();
    }
}
