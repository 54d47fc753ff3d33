/*
 * Editor model for an XML format rule: the constructor hands the job container and the rule to the
 * shared format base unchanged, and disposal adds nothing beyond the base's.
 */
using DataStream.Engine.Job.Rules.OutputFormat.Formatters;
using DataStream.WPFGUI.EditorJob.Interface;

namespace DataStream.WPFGUI.EditorJob.OutputFormat
{
    public class JobEditor_FormatXMLModel : JobEditorModel_BaseFormat<RuleFormat_XML>
    {
        public JobEditor_FormatXMLModel(IJobContainer jobContainer, RuleFormat_XML ruleEdit) : base(jobContainer, ruleEdit)
        {
        }

        protected override void DisposeObject()
        {
            base.DisposeObject();
        }
    }
}
