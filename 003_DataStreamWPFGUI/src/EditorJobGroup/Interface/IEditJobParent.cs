using DataStream.Engine.Job;
using DataStream.Engine.Job.CleanerManagement;
using DataStream.Engine.Job.Rules;
using System.Windows.Controls;

namespace DataStream.WPFGUI.EditorJobGroup.Interface
{
    /// <summary>
    /// The parent of a job editor, which is told about changes.
    /// </summary>
    public interface IEditJobParent
    {
        /// <summary>
        /// Alert the containing parent, that the model has changed and needs its tree building
        /// </summary>
        void JobChanged(EditorJobModel editorCleanerModel);


        /// <summary>
        /// Asks the parent to open the referenced cleaner.
        /// </summary>
        void EditCleaner(CleanerReference cleanerReference);
    }
}
