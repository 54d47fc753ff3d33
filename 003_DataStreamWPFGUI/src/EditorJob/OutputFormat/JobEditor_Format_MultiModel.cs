/*
 * Editor model for several format rules edited together: the constructor passes the job container
 * and the rule array to the multi-rule base, and disposal adds nothing beyond the base's.
 */
using DataStream.Engine.Job.Rules.OutputFormat.Shared;
using DataStream.WPFGUI.EditorJob.Interface;

namespace DataStream.WPFGUI.EditorJob.OutputFormat
{
    public class JobEditor_Format_MultiModel : JobEditorModel_BaseMulti<RuleFormat_Base>
    {
        public JobEditor_Format_MultiModel(IJobContainer jobContainer, RuleFormat_Base[] rulesEdit) : base(jobContainer, rulesEdit)
        {
        }

        protected override void DisposeObject()
        {
            base.DisposeObject();
        }
    }
}
