namespace DataStream.WPFGUI.EditorJob.OutputLogger
{
    public partial class JobEditor_LoggerFileModel
    {
        /// <summary>
        /// The log line written for each target when no template is given.
        /// </summary>
        private const string DefaultTemplate = "<%Source.Name%> - <%Target.Name%>";

        /// <summary>
        /// Starts the template from the default log line, to be edited.
        /// </summary>
        private void ActionEditTemplate(object objParam)
        {
            Rule.Template = DefaultTemplate;
        }
    }
}
