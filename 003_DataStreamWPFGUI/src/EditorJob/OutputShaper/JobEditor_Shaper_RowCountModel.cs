/*
 * Editor model for a row count shaper rule: the constructor hands the job container and the rule
 * to the general editor base, and disposal adds nothing beyond the base's.
 */
using DataStream.Engine.Job.Rules.OutputShaper.Shapers;
using DataStream.WPFGUI.EditorJob.Interface;

namespace DataStream.WPFGUI.EditorJob.OutputShaper
{
    public class JobEditor_Shaper_RowCountModel : JobEditorModel_Base<RuleShaper_RowCount>
    {
        public JobEditor_Shaper_RowCountModel(IJobContainer jobContainer, RuleShaper_RowCount ruleEdit) : base(jobContainer, ruleEdit)
        {
        }

        protected override void DisposeObject()
        {
            base.DisposeObject();
        }
    }
}
