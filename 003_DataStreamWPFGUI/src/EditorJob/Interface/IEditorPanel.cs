/*
 * Memberless marker type for the panels EditorJobModel shows as CurrentPanel.
 */
namespace DataStream.WPFGUI.EditorJob.Interface
{
    public interface IEditorPanel
    {
    }
}
