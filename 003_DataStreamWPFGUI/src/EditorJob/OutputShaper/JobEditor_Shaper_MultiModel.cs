/*
 * Editor model for several shaper rules edited together: the constructor passes the job container
 * and the rule array to the multi-rule base, and disposal adds nothing beyond the base's.
 */
using DataStream.Engine.Job.Rules.OutputShaper.Shared;
using DataStream.WPFGUI.EditorJob.Interface;

namespace DataStream.WPFGUI.EditorJob.OutputShaper
{
    public class JobEditor_Shaper_MultiModel : JobEditorModel_BaseMulti<RuleShaper_Base>
    {
        public JobEditor_Shaper_MultiModel(IJobContainer jobContainer, RuleShaper_Base[] rulesEdit) : base(jobContainer, rulesEdit)
        {
        }

        protected override void DisposeObject()
        {
            base.DisposeObject();
        }
    }
}
