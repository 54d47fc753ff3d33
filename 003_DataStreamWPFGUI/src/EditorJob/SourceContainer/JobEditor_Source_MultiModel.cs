/*
 * Editor model for several source rules edited together: the constructor passes the job container
 * and the rule array to the multi-rule base, and disposal adds nothing beyond the base's.
 */
using DataStream.Engine.Job.Rules.SourceContainer.Shared;
using DataStream.WPFGUI.EditorJob.Interface;

namespace DataStream.WPFGUI.EditorJob.SourceContainer
{
    public class JobEditor_Source_MultiModel : JobEditorModel_BaseMulti<RuleSource_Base>
    {
        public JobEditor_Source_MultiModel(IJobContainer jobContainer, RuleSource_Base[] rulesEdit) : base(jobContainer, rulesEdit)
        {
        }

        protected override void DisposeObject()
        {
            base.DisposeObject();
        }
    }
}
