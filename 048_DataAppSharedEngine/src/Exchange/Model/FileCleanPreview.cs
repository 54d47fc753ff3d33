using WelmeLio.Core.Collections.Interfaces;

namespace DataApp.Shared.Engine.Exchange.Model
{
    /// <summary>
    /// A source and target pair offered for preview, numbered for the preview list.
    /// </summary>
    public class FileCleanPreview : IIdenifiable<long>
    {
        public FileCleanPreview(long id, DescriptorPair descriptorPair)
        {
            ID = id;
            DescriptorPair = descriptorPair;
        }

        public long ID { get; }

        public DescriptorPair DescriptorPair { get; }
    }
}
