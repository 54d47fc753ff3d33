/*
 * Editor model for a text template format rule: the constructor hands the job container and the
 * rule to the shared format base unchanged, and disposal adds nothing beyond the base's.
 */
using DataStream.Engine.Job.Rules.OutputFormat.Formatters;
using DataStream.WPFGUI.EditorJob.Interface;

namespace DataStream.WPFGUI.EditorJob.OutputFormat
{
    public class JobEditor_FormatTextTemplateModel : JobEditorModel_BaseFormat<RuleFormat_TextTemplate>
    {
        public JobEditor_FormatTextTemplateModel(IJobContainer jobContainer, RuleFormat_TextTemplate ruleEdit) : base(jobContainer, ruleEdit)
        {
        }

        protected override void DisposeObject()
        {
            base.DisposeObject();
        }
    }
}
