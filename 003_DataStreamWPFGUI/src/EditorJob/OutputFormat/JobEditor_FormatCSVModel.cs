/*
 * Editor model for a CSV format rule: the constructor hands the job container and the rule to the
 * shared format base unchanged, and disposal adds nothing beyond the base's.
 */
using DataStream.Engine.Job.Rules.OutputFormat.Formatters;
using DataStream.WPFGUI.EditorJob.Interface;

namespace DataStream.WPFGUI.EditorJob.OutputFormat
{
    public class JobEditor_FormatCSVModel : JobEditorModel_BaseFormat<RuleFormat_CSV>
    {
        public JobEditor_FormatCSVModel(IJobContainer jobContainer, RuleFormat_CSV ruleEdit) : base(jobContainer, ruleEdit)
        {
        }

        protected override void DisposeObject()
        {
            base.DisposeObject();
        }
    }
}
