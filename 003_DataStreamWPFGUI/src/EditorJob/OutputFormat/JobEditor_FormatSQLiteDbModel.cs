/*
 * Editor model for an SQLite database format rule: the constructor hands the job container and the
 * rule to the shared format base unchanged, and disposal adds nothing beyond the base's.
 */
using DataStream.Engine.Job.Rules.OutputFormat.Formatters;
using DataStream.WPFGUI.EditorJob.Interface;

namespace DataStream.WPFGUI.EditorJob.OutputFormat
{
    public class JobEditor_FormatSQLiteDbModel : JobEditorModel_BaseFormat<RuleFormat_SQLiteDb>
    {
        public JobEditor_FormatSQLiteDbModel(IJobContainer jobContainer, RuleFormat_SQLiteDb ruleEdit) : base(jobContainer, ruleEdit)
        {
        }

        protected override void DisposeObject()
        {
            base.DisposeObject();
        }
    }
}
