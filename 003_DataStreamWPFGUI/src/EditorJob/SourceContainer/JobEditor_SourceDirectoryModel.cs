/*
 * Editor model for a directory source rule: the constructor hands the job container and the rule
 * to the general editor base, and disposal adds nothing beyond the base's.
 */
using DataStream.Engine.Job.Rules.SourceContainer.Containers;
using DataStream.WPFGUI.EditorJob.Interface;

namespace DataStream.WPFGUI.EditorJob.SourceContainer
{
    public class JobEditor_SourceDirectoryModel : JobEditorModel_Base<RuleSource_Directory>
    {
        public JobEditor_SourceDirectoryModel(IJobContainer jobContainer, RuleSource_Directory ruleEdit) : base(jobContainer, ruleEdit)
        {
        }

        protected override void DisposeObject()
        {
            base.DisposeObject();
        }
    }
}
