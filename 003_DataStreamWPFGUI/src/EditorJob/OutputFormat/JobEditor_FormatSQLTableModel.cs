/*
 * Editor model for an SQL table format rule: the constructor hands the job container and the rule
 * to the shared format base unchanged, and disposal adds nothing beyond the base's.
 */
using DataStream.Engine.Job.Rules.OutputFormat.Formatters;
using DataStream.WPFGUI.EditorJob.Interface;

namespace DataStream.WPFGUI.EditorJob.OutputFormat
{
    public class JobEditor_FormatSQLTableModel : JobEditorModel_BaseFormat<RuleFormat_SQLTable>
    {
        public JobEditor_FormatSQLTableModel(IJobContainer jobContainer, RuleFormat_SQLTable ruleEdit) : base(jobContainer, ruleEdit)
        {
        }

        protected override void DisposeObject()
        {
            base.DisposeObject();
        }
    }
}
