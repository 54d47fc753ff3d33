using System;
using System.IO;
using System.Text;
using Azure.Storage.Blobs;
using DataApp.Shared.Engine.Exchange.LoggerDescriptor.Interface;
using DataApp.Shared.Engine.Exchange.Shaper.Interface;
using DataApp.Shared.Engine.FormatList;
using DataApp.Shared.Engine.FormatList.Helper;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataStream.Engine.Descriptor.Target
{
    /// <summary>
    /// A blob of an Azure storage container, written (replaced) as text: through a data profile,
    /// or in a text format. Its text can be previewed.
    /// </summary>
    public class TargetDescriptorAzureBlob : TargetDescriptorFormat
    {
        private readonly BlobContainerClient _container;
        private readonly Action<RecordTable, TextWriter> _writeText;

        public TargetDescriptorAzureBlob(BlobContainerClient container, string blobName, DataProfile profile)
            : this(container, blobName, (table, textWriter) => DataProfileHelper.WriteTable(profile, table, textWriter), null, null)
        {
        }

        public TargetDescriptorAzureBlob(BlobContainerClient container, string blobName, Action<RecordTable, TextWriter> writeText, ITargetNamer shaper, ILoggerDescriptor logger)
            : base(blobName, container.Name, shaper, logger)
        {
            _container = container;
            _writeText = writeText;
        }

        public override string Location => $"{LocationName}/{Name}";

        public override bool SupportPreview => true;

        protected override void WriteTable(string targetName, RecordTable table)
        {
            // The writer may close the stream (a data profile's writer does), so its bytes are
            // taken after it is closed.
            MemoryStream stream = new MemoryStream();
            using (StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false)))
            {
                _writeText(table, writer);
            }
            _container.CreateIfNotExists();
            _container.GetBlobClient(targetName).Upload(new MemoryStream(stream.ToArray()), true);
        }

        protected override void WriteText(RecordTable table, TextWriter textWriter)
        {
            _writeText(table, textWriter);
        }
    }
}
