using WelmeLio.Core.Architecture.Logging.Interface;
using WelmeLio.Core.Text.Serialisation.Collections.ValueBag;

namespace DataApp.Shared.Engine.Exchange.Target.Interface
{
    public interface ITargetDescriptor
    {
        string Name { get; }

        string Location { get; }

        string LocationName { get; }

        /// <summary>
        /// How the target is written (its profile), or null.
        /// </summary>
        ITargetInstanceDescriptor Profile { get; }

        /// <summary>
        /// True when the target can show what it would write (a preview) without writing it.
        /// </summary>
        bool SupportPreview { get; }

        /// <summary>
        /// A writer for the target (or for one group of it); valueBag and logTarget may be null.
        /// </summary>
        ITarget CreateTarget(string groupName, NameValueBagObject valueBag, ILogTarget logTarget);
    }
}
