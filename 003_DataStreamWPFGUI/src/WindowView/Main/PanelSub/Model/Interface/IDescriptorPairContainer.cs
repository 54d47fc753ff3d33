/*
 * Internal contract for models that produce a sequence of descriptor pairs.
 */
using DataApp.Shared.Engine.Exchange.Model;
using System.Collections.Generic;

namespace DataStream.WPFGUI.WindowView.Main.PanelSub.Model.Interface
{
    internal interface IDescriptorPairContainer
    {
        IEnumerable<DescriptorPair> ResolveDescriptors();

    }
}
