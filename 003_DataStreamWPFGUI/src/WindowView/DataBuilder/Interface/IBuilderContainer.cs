/*
 * Contract for the data builder's container, through which side panels reach its job rules, file
 * clean handle and cleaner items.
 */
using DataStream.Engine.Job;
using DataStream.WPFGUI.Model;
using DataStream.WPFGUI.WindowView.DataBuilder.Model;

namespace DataStream.WPFGUI.WindowView.DataBuilder.Interface
{
    public interface IBuilderContainer
    {
        JobRules JobRules { get; }

        FileCleanHandle BuilderDescriptor { get; }



        CleanerItemCollection CleanerItems { get; }

    }
}
