/*
 * Internal contract for models that produce a sequence of source descriptors, the source-only
 * counterpart of IDescriptorPairContainer.
 */
using DataApp.Shared.Engine.Exchange.Model;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using System.Collections.Generic;

namespace DataStream.WPFGUI.WindowView.Main.PanelSub.Model.Interface
{
    internal interface ISourceDescriptorContainer
    {
        IEnumerable<ISourceDescriptor> ResolveSources();

    }
}
