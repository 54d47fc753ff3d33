using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.FormatList;
using DataStream.Engine.Descriptor.Source;
using DataStream.Engine.Job.Constant;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Processors.Interface;
using DataStream.Engine.Job.Rules.SourceProfile.Shared;
using static WelmeLio.Core.Text.TextFile.TextFileEncoding;

namespace DataStream.Engine.Job.Rules.SourceContainer.Shared
{
    public abstract class RuleSource_Base : JobRule_Base, ISourceContainer
    {
        public override JobClass JobClass => JobClass.SourceContainer;

        /// <summary>
        /// The sources, each read in the data profile of its extension (a Job without a profile).
        /// </summary>
        public abstract IEnumerable<ISourceDescriptor> FindSources(IJobEnvironment environment);

        /// <summary>
        /// The sources read through a profile of this container, each in the data profile of its
        /// extension, else the CSV one (as a folder's files): a text profile reads the text of each
        /// source, in its encoding (UTF-8 when it names none); other sources are read as they are.
        /// </summary>
        public virtual IEnumerable<ISourceDescriptor> FindSources(IJobEnvironment environment, RuleProfile_Base profile)
        {
            return FindSources(new JobEnvironmentOrCSV(environment)).Select(source => source is ISourceDescriptorText sourceText && profile is RuleProfile_Text profileText ? new SourceDescriptorProfile(InEncoding(sourceText, profileText), profileText) : source);
        }

        private static ISourceDescriptorText InEncoding(ISourceDescriptorText source, RuleProfile_Text profile)
        {
            Encoding encoding = CreateEncoding(profile.TextFile.Encoding ?? EncodingSupported.UTF8, true) ?? Encoding.UTF8;
            if (source is SourceDescriptorHTTP sourceHTTP)
                sourceHTTP.Encoding = encoding;
            if (source is SourceDescriptorAzureBlob sourceBlob)
                sourceBlob.Encoding = encoding;
            return source;
        }

        /// <summary>
        /// The environment's data profile of an extension, else its CSV one.
        /// </summary>
        private class JobEnvironmentOrCSV : IJobEnvironment
        {
            private readonly IJobEnvironment _environment;

            public JobEnvironmentOrCSV(IJobEnvironment environment)
            {
                _environment = environment;
            }

            public Func<string, DataProfile> ResolveProfile => extension => _environment.ResolveProfile(extension) ?? _environment.ResolveProfile(".csv");
        }
    }
}
