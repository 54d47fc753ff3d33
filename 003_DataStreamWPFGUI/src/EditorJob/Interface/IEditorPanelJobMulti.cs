/*
 * Editor panel contract that exposes several job rules as an array.
 */
using DataStream.Engine.Job.Rules;

namespace DataStream.WPFGUI.EditorJob.Interface
{
    public interface IEditorPanelJobMulti : IEditorPanel
    {
        JobRule_Base[] Rules { get; }

    }
}
