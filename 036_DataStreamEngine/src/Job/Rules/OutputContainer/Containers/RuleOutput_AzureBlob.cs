/*
 * Output rule that writes to an Azure blob container. Both overloads build a new
 * BlobContainerClient from ConnectionString and ContainerName on each call. The profile overload
 * keeps the source's name, while the format overload takes only text formats: it swaps the
 * extension and hands over the format's WriteTable together with the shaper and logger. Any other
 * format gets null, meaning the container can't hold it. Example: source "data.txt" with CSV is
 * written as "data.csv".
 */
using System.IO;
using Azure.Storage.Blobs;
using DataApp.Shared.Engine.Exchange.LoggerDescriptor.Interface;
using DataApp.Shared.Engine.Exchange.Shaper.Interface;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using DataStream.Engine.Descriptor.Target;
using DataStream.Engine.Job.Rules.OutputContainer.Shared;
using DataStream.Engine.Job.Rules.OutputFormat.Shared;

namespace DataStream.Engine.Job.Rules.OutputContainer.Containers
{
    /// <summary>
    /// Writes each source to a blob of the same name in an Azure storage container: in the
    /// source's data profile, or in a text format with the format's extension.
    /// </summary>
    public class RuleOutput_AzureBlob : RuleOutput_Base
    {
        private string _connectionString = string.Empty;
        private string _containerName = string.Empty;

        public string ConnectionString { get => _connectionString; set => SetAndNotify(ref _connectionString, value); }

        public string ContainerName { get => _containerName; set => SetAndNotify(ref _containerName, value); }

        public override ITargetDescriptor CreateTarget(ISourceDescriptor source)
        {
            return new TargetDescriptorAzureBlob(new BlobContainerClient(ConnectionString, ContainerName), source.Name, source.Profile);
        }

        protected override ITargetDescriptor CreateTarget(ISourceDescriptor source, RuleFormat_Base format, ITargetNamer shaper, ILoggerDescriptor logger)
        {
            if (!(format is RuleFormat_Text formatText))
                return null;
            return new TargetDescriptorAzureBlob(new BlobContainerClient(ConnectionString, ContainerName), Path.GetFileNameWithoutExtension(source.Name) + format.Extension, formatText.WriteTable, shaper, logger);
        }
    }
}
