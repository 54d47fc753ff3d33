/*
 * Wraps another text source so it is read through a text profile of the Job. It passes Name,
 * Location, Profile, Instance and OpenText straight through. It replaces only ReadTable, which
 * parses the wrapped source's text with the RuleProfile_Text.
 */
using System.IO;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.FormatList;
using DataStream.Engine.Job.Rules.SourceProfile.Shared;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataStream.Engine.Descriptor.Source
{
    /// <summary>
    /// A text source read through a profile of the Job (CSV, token, JSON, XML, HTML table).
    /// </summary>
    public class SourceDescriptorProfile : ISourceDescriptorText
    {
        private readonly ISourceDescriptorText _source;
        private readonly RuleProfile_Text _profile;

        public SourceDescriptorProfile(ISourceDescriptorText source, RuleProfile_Text profile)
        {
            _source = source;
            _profile = profile;
        }

        public string Name => _source.Name;

        public string Location => _source.Location;

        public DataProfile Profile => _source.Profile;

        public ISourceInstanceDescriptor Instance => _source.Instance;

        public TextReader OpenText() => _source.OpenText();

        public RecordTable ReadTable()
        {
            // The reader is disposed here once the profile has read the table, whereas a reader
            // from OpenText is left for the caller to close.
            using (TextReader textReader = _source.OpenText())
            {
                // The wrapped source's DataProfile goes along with the text, so the rule profile
                // can use it while parsing.
                return _profile.ReadTable(textReader, _source.Profile);
            }
        }
    }
}
