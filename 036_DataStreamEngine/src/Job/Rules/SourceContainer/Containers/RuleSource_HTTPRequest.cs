using System;
using System.Collections.Generic;
using System.IO;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.FormatList;
using DataStream.Engine.Descriptor.Source;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Rules.SourceContainer.Shared;

namespace DataStream.Engine.Job.Rules.SourceContainer.Containers
{
    /// <summary>
    /// One file fetched from a URL, read through the data profile of the URL's extension (under a
    /// profile, else the CSV one).
    /// </summary>
    public class RuleSource_HTTPRequest : RuleSource_Base
    {
        private string _url = string.Empty;

        public string Url { get => _url; set => SetAndNotify(ref _url, value); }

        public override IEnumerable<ISourceDescriptor> FindSources(IJobEnvironment environment)
        {
            Uri uri = new Uri(Url);
            DataProfile profile = environment.ResolveProfile(Path.GetExtension(uri.AbsolutePath));
            if (profile != null)
            {
                yield return new SourceDescriptorHTTP(uri, profile);
            }
        }
    }
}
