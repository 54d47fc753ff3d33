/*
 * Editor model for an HTML format rule: the constructor hands the job container and the rule to
 * the shared format base unchanged, and disposal adds nothing beyond the base's.
 */
using DataStream.Engine.Job.Rules.OutputFormat.Formatters;
using DataStream.WPFGUI.EditorJob.Interface;

namespace DataStream.WPFGUI.EditorJob.OutputFormat
{
    public class JobEditor_FormatHTMLModel : JobEditorModel_BaseFormat<RuleFormat_HTML>
    {
        public JobEditor_FormatHTMLModel(IJobContainer jobContainer, RuleFormat_HTML ruleEdit) : base(jobContainer, ruleEdit)
        {
        }

        protected override void DisposeObject()
        {
            base.DisposeObject();
        }
    }
}
