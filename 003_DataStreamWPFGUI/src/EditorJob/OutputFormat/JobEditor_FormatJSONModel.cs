/*
 * Editor model for a JSON format rule: the constructor hands the job container and the rule to the
 * shared format base unchanged, and disposal adds nothing beyond the base's.
 */
using DataStream.Engine.Job.Rules.OutputFormat.Formatters;
using DataStream.WPFGUI.EditorJob.Interface;

namespace DataStream.WPFGUI.EditorJob.OutputFormat
{
    public class JobEditor_FormatJSONModel : JobEditorModel_BaseFormat<RuleFormat_JSON>
    {
        public JobEditor_FormatJSONModel(IJobContainer jobContainer, RuleFormat_JSON ruleEdit) : base(jobContainer, ruleEdit)
        {
        }

        protected override void DisposeObject()
        {
            base.DisposeObject();
        }
    }
}
