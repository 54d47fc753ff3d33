/*
 * Code-behind for the text template format editor view, whose rule comes from the
 * JobEditor_FormatTextTemplateModel set as its DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using DataStream.Engine.Job.Rules;
using DataStream.WPFGUI.EditorJob.Interface;

namespace DataStream.WPFGUI.EditorJob.OutputFormat
{
    /// <summary>
    /// Interaction logic for JobEditor_FormatTextTemplate.xaml
    /// </summary>
    public partial class JobEditor_FormatTextTemplate : UserControl, IJobEditor
    {
        public JobEditor_FormatTextTemplate()
        {
            InitializeComponent();

            Unloaded += Control_Unloaded;
        }

        /// <summary>
        /// The cast throws if DataContext holds another type and gives null if it is unset, so
        /// IJobEditor.Rule needs the model set first.
        /// </summary>
        public JobEditor_FormatTextTemplateModel ViewModel => (JobEditor_FormatTextTemplateModel)DataContext;

        JobRule_Base IJobEditor.Rule => ViewModel.Rule;

        private void Control_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaches itself, so the handler runs only on the first unload.
            Unloaded -= Control_Unloaded;
        }
    }
}
