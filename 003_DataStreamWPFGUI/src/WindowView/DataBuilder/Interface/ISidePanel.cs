/*
 * Base side panel contract with a settable link to its builder container, which can be assigned
 * after the panel exists.
 */
using DataStream.Engine.Job;

namespace DataStream.WPFGUI.WindowView.DataBuilder.Interface
{
    public interface ISidePanel
    {
        IBuilderContainer Container { get; set; }
    }
}
