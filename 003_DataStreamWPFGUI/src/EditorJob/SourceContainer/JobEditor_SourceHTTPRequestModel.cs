/*
 * Editor model for an HTTP request source rule: the constructor hands the job container and the
 * rule to the general editor base, and disposal adds nothing beyond the base's.
 */
using DataStream.Engine.Job.Rules.SourceContainer.Containers;
using DataStream.WPFGUI.EditorJob.Interface;

namespace DataStream.WPFGUI.EditorJob.SourceContainer
{
    public class JobEditor_SourceHTTPRequestModel : JobEditorModel_Base<RuleSource_HTTPRequest>
    {
        public JobEditor_SourceHTTPRequestModel(IJobContainer jobContainer, RuleSource_HTTPRequest ruleEdit) : base(jobContainer, ruleEdit)
        {
        }

        protected override void DisposeObject()
        {
            base.DisposeObject();
        }
    }
}
