using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.FormatList;

namespace DataApp.Shared.Engine.Exchange.Source.Instance.Profile
{
    /// <summary>
    /// A source read through a data profile; the profile's name identifies it.
    /// </summary>
    public class SourceInstanceProfile : ISourceInstanceDescriptor
    {
        public SourceInstanceProfile(DataProfile profile)
        {
            Profile = profile;
        }

        public DataProfile Profile { get; }

        public string ProfileID => Profile?.Name;
    }
}
