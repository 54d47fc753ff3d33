/*
 * Editor panel contract whose only addition is a request to refresh its cleaner.
 */
using DataStream.Engine.Job.CleanerManagement;

namespace DataStream.WPFGUI.EditorJob.Interface
{
    public interface IEditorPanelCleanerRef : IEditorPanel
    {
        void RefreshCleaner();
    }
}
