/*
 * Editor panel contract that exposes a single job rule through Rule.
 */
using DataStream.Engine.Job.Rules;

namespace DataStream.WPFGUI.EditorJob.Interface
{
    public interface IEditorPanelJob : IEditorPanel
    {
        JobRule_Base Rule { get; }

    }
}
