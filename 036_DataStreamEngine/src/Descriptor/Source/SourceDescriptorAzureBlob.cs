/*
 * Describes one blob in an Azure storage container as a text source. It downloads the blob only
 * when OpenText or ReadTable is called. ReadTable opens the text and lets DataProfileHelper parse
 * it with the descriptor's DataProfile. Location is the container name, and Name is the blob name.
 */
using System.IO;
using System.Text;
using Azure.Storage.Blobs;
using DataApp.Shared.Engine.Exchange.Source.Instance.Profile;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.FormatList;
using DataApp.Shared.Engine.FormatList.Helper;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataStream.Engine.Descriptor.Source
{
    /// <summary>
    /// A blob of an Azure storage container, downloaded when read.
    /// </summary>
    public class SourceDescriptorAzureBlob : ISourceDescriptorText
    {
        private readonly BlobContainerClient _container;

        public SourceDescriptorAzureBlob(BlobContainerClient container, string blobName, DataProfile profile)
        {
            _container = container;
            Name = blobName;
            Profile = profile;
        }

        public string Name { get; }

        public string Location => _container.Name;

        /// <summary>
        /// A new SourceInstanceProfile is built on every read of Instance, wrapping the same
        /// Profile.
        /// </summary>
        public ISourceInstanceDescriptor Instance => new SourceInstanceProfile(Profile);

        public DataProfile Profile { get; }

        public Encoding Encoding { get; set; } = Encoding.UTF8;

        /// <summary>
        /// The reader closes the blob's stream.
        /// </summary>
        public TextReader OpenText()
        {
            // With detectEncodingFromByteOrderMarks set to true, a byte order mark in the blob
            // takes precedence over the Encoding property, which applies only when there is no
            // mark.
            return new StreamReader(_container.GetBlobClient(Name).OpenRead(), Encoding, true);
        }

        public RecordTable ReadTable()
        {
            return DataProfileHelper.ReadTable(Profile, OpenText());
        }
    }
}
