/*
 * Preview side panel contract exposing the job page model, its job rules and the current file
 * clean handle.
 */
using DataStream.Engine.Job;
using DataStream.Engine.Job.CleanerManagement;
using DataStream.WPFGUI.Model;
using DataStream.WPFGUI.WindowView.Main.Page.EditJob;

namespace DataStream.WPFGUI.WindowView.Main.Interface
{
    public interface ISidePanelPreviewContainer : ISidePanel
    {
        PageEditorJobModel JobContainer { get; }

        JobRules JobRules { get; }
        FileCleanHandle CurrentDescriptor { get; }

    }
}
