using DataApp.Shared.Engine.Exchange.Target.Interface;
using DataApp.Shared.Engine.FormatList;

namespace DataApp.Shared.Engine.Exchange.Target.Instance
{
    /// <summary>
    /// A target written through a data profile; the profile's name identifies it.
    /// </summary>
    public class TargetInstanceProfile : ITargetInstanceDescriptor
    {
        public TargetInstanceProfile(DataProfile profile)
        {
            DataProfile = profile;
        }

        public DataProfile DataProfile { get; }

        public string ProfileID => DataProfile?.Name;
    }
}
