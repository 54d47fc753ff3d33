using DataApp.Shared.Engine.Exchange.Constant;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Target.Interface;

namespace DataApp.Shared.Engine.Exchange.Model
{
    /// <summary>
    /// One source with the target it is written to (null when the Job has no output).
    /// </summary>
    public class DescriptorPair
    {
        public DescriptorPair(ISourceDescriptor source, ITargetDescriptor target)
        {
            Source = source;
            Target = target;
        }

        public ISourceDescriptor Source { get; }

        public ITargetDescriptor Target { get; }

        public ConflictState StateConflict { get; set; } = ConflictState.Clear;
    }
}
