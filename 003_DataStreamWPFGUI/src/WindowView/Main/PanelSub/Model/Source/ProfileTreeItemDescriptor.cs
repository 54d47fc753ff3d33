/*
 * Leaf node wrapping one source descriptor: its name is the descriptor's name, and resolving its
 * sources yields only that descriptor.
 */
using System.Collections.Generic;
using DataApp.Shared.Engine.Exchange.Source.Interface;

namespace DataStream.WPFGUI.WindowView.Main.PanelSub.Model.Source
{
    /// <summary>
    /// A source file found for a profile.
    /// </summary>
    public class ProfileTreeItemDescriptor : ProfileTreeItem
    {
        private readonly ISourceDescriptor _sourceDescriptor;

        protected internal ProfileTreeItemDescriptor(ISourceDescriptor sourceDescriptor)
        {
            _sourceDescriptor = sourceDescriptor;
        }

        public ISourceDescriptor SourceDescriptor => _sourceDescriptor;

        public override string Name => _sourceDescriptor.Name;

        public override IEnumerable<ISourceDescriptor> ResolveSources()
        {
            // Yields the single descriptor lazily, when the sequence is enumerated.
            yield return _sourceDescriptor;
        }
    }
}
