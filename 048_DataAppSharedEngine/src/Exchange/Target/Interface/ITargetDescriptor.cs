using DataApp.Shared.Engine.Exchange.Shaper.Interface;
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
        /// Splits the rows into groups, each written as a target of its own; null writes them all
        /// to the target.
        /// </summary>
        ITargetNamer Shaper { get; }

        /// <summary>
        /// A writer for the target, or for the group of it that groupName names (empty for the
        /// target itself); valueBag and logTarget may be null.
        /// </summary>
        ITarget CreateTarget(string groupName, NameValueBagObject valueBag, ILogTarget logTarget);
    }
}
