/*
 * Lists the blobs of one Azure storage container and yields a source descriptor for each blob
 * whose extension the Job environment resolves to a data profile. The method is an iterator, so
 * the client is created and the blobs are listed only when the caller enumerates it. Every
 * descriptor it yields shares that one container client.
 */
using System.Collections.Generic;
using System.IO;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.FormatList;
using DataStream.Engine.Descriptor.Source;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Rules.SourceContainer.Shared;

namespace DataStream.Engine.Job.Rules.SourceContainer.Containers
{
    /// <summary>
    /// The blobs of an Azure storage container whose extension has a data profile (under a profile,
    /// every blob).
    /// </summary>
    public class RuleSource_AzureBlob : RuleSource_Base
    {
        private string _connectionString = string.Empty;
        private string _containerName = string.Empty;

        public string ConnectionString { get => _connectionString; set => SetAndNotify(ref _connectionString, value); }

        public string ContainerName { get => _containerName; set => SetAndNotify(ref _containerName, value); }

        public override IEnumerable<ISourceDescriptor> FindSources(IJobEnvironment environment)
        {
            // ConnectionString and ContainerName are used as stored; nothing here checks that the
            // container exists before listing.
            BlobContainerClient container = new BlobContainerClient(ConnectionString, ContainerName);
            foreach (BlobItem blob in container.GetBlobs())
            {
                // Path.GetExtension keeps the dot and works on the blob's full name, so
                // "in/sales.csv" asks for ".csv".
                DataProfile profile = environment.ResolveProfile(Path.GetExtension(blob.Name));
                // A blob whose extension has no profile is skipped without notice.
                if (profile != null)
                {
                    yield return new SourceDescriptorAzureBlob(container, blob.Name, profile);
                }
            }
        }
    }
}
