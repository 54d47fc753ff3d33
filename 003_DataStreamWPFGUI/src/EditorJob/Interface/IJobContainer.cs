/*
 * Contract for an object that holds a job's rule set and can open a referenced cleaner for
 * editing.
 */
using DataStream.Engine.Job;
using DataStream.Engine.Job.CleanerManagement;
using DataStream.Engine.Job.Rules;
using System.Windows.Controls;

namespace DataStream.WPFGUI.EditorJob.Interface
{
    public interface IJobContainer
    {
        JobRules JobRules { get; }

        void EditCleaner(CleanerReference cleanerReference);
    }
}
