using DataStream.Engine.Job.Rules.OutputFormat.Shared;
using DataStream.WPFGUI.EditorJob.Interface;

namespace DataStream.WPFGUI.EditorJob.OutputLogger
{
    /// <summary>
    /// Rule Editor Model for editing several rules at once 
    /// </summary>
    public class JobEditor_Logger_MultiModel : JobEditorModel_BaseMulti<RuleFormat_Base>
    {
        #region Startup

        /// <summary>
        /// All edited rules share the RuleFormat_Base type so one panel can edit their common
        /// settings together.
        /// </summary>
        public JobEditor_Logger_MultiModel(IJobContainer jobContainer, RuleFormat_Base[] rulesEdit) : base(jobContainer, rulesEdit)
        {
        }


        /// <summary>
        /// Dispose Managed Objects 
        /// </summary>
        protected override void DisposeObject()
        {
            base.DisposeObject();
        }

        #endregion
    }
}
