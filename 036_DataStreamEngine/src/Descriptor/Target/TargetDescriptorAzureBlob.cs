using System.IO;
using System.Text;
using Azure.Storage.Blobs;
using DataApp.Shared.Engine.Exchange.Target.Instance;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using DataApp.Shared.Engine.Exchange.Target.TableConsumer;
using WelmeLio.Core.Architecture.Logging.Interface;
using WelmeLio.Core.Text.Serialisation.Collections.ValueBag;
using DataApp.Shared.Engine.FormatList;
using DataApp.Shared.Engine.FormatList.Helper;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataStream.Engine.Descriptor.Target
{
    /// <summary>
    /// A blob of an Azure storage container, written (replaced) through a data profile.
    /// </summary>
    public class TargetDescriptorAzureBlob : ITargetDescriptor
    {
        private readonly BlobContainerClient _container;

        public TargetDescriptorAzureBlob(BlobContainerClient container, string blobName, DataProfile profile)
        {
            _container = container;
            Name = blobName;
            Profile = profile;
        }

        public string Name { get; }

        public string Location => $"{_container.Name}/{Name}";

        public string LocationName => _container.Name;

        public DataProfile Profile { get; }

        ITargetInstanceDescriptor ITargetDescriptor.Profile => new TargetInstanceProfile(Profile);

        public bool SupportPreview => false;

        public ITarget CreateTarget(string groupName, NameValueBagObject valueBag, ILogTarget logTarget)
        {
            return new TargetTableBuffer(WriteTable, groupName, valueBag, logTarget);
        }

        public void WriteTable(RecordTable table)
        {
            MemoryStream stream = new MemoryStream();
            StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false));
            DataProfileHelper.WriteTable(Profile, table, writer);
            writer.Flush();
            stream.Position = 0;
            _container.CreateIfNotExists();
            _container.GetBlobClient(Name).Upload(stream, true);
        }
    }
}
