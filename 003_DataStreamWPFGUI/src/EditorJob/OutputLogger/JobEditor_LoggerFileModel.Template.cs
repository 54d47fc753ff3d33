namespace DataStream.WPFGUI.EditorJob.OutputLogger
{
    public partial class JobEditor_LoggerFileModel
    {
        /// <summary>
        /// Starts the template from the default log line, to be edited.
        /// </summary>
        private void ActionEditTemplate(object objParam)
        {
            Rule.Template = DataStream.Engine.Job.Rules.OutputLogger.Loggers.RuleLogger_File.DefaultTemplate;
        }
    }
}
