/*
 * Leaf of the output tree that pairs the source descriptor it came from with one target
 * descriptor. Its name and extension come from the target, and it resolves to exactly that one
 * pair.
 */
using System.Collections.Generic;
using System.IO;
using DataApp.Shared.Engine.Exchange.Model;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using DataStream.WPFGUI.WindowView.Main.PanelSub.Model.Interface;
using WelmeLio.Core.Common;

namespace DataStream.WPFGUI.WindowView.Main.PanelSub.Model.Target
{
    public class OutputTreeItemDescriptor : OutputTreeItem
    {
        private readonly ISourceDescriptor _sourceDescriptor;
        private readonly ITargetDescriptor _targetDescriptor;

        private string _strExtension;

        protected internal OutputTreeItemDescriptor(ISourceDescriptor sourceDescriptor, ITargetDescriptor targetDescriptor)
        {
            _sourceDescriptor = sourceDescriptor;
            _targetDescriptor = targetDescriptor;
        }

        public ISourceDescriptor SourceDescriptor => _sourceDescriptor;
        public ITargetDescriptor TargetDescriptor => _targetDescriptor;

        public override string Name => _targetDescriptor.Name;

        public string Extension
        {
            get
            {
                // Computed once from the target name on first read and then cached, so
                // "report.csv" gives ".csv".
                if (_strExtension == null)
                    _strExtension = Path.GetExtension(_targetDescriptor.Name);

                return _strExtension;
            }
        }

        /// <summary>
        /// Yields the same pair shape that a directory's recursion gathers from its descriptor
        /// children.
        /// </summary>
        public override IEnumerable<DescriptorPair> ResolveDescriptors()
        {
            yield return new DescriptorPair(SourceDescriptor, TargetDescriptor);
        }
    }
}
