/*
 * Code-behind for the Azure Blob source editor view, whose rule comes from the
 * JobEditor_SourceAzureBlobModel set as its DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using DataStream.Engine.Job.Rules;
using DataStream.WPFGUI.EditorJob.Interface;

namespace DataStream.WPFGUI.EditorJob.SourceContainer
{
    /// <summary>
    /// Interaction logic for JobEditor_SourceAzureBlob.xaml
    /// </summary>
    public partial class JobEditor_SourceAzureBlob : UserControl, IJobEditor
    {
        public JobEditor_SourceAzureBlob()
        {
            InitializeComponent();

            Unloaded += Control_Unloaded;
        }

        /// <summary>
        /// The cast throws if DataContext holds another type and gives null if it is unset, so
        /// IJobEditor.Rule needs the model set first.
        /// </summary>
        public JobEditor_SourceAzureBlobModel ViewModel => (JobEditor_SourceAzureBlobModel)DataContext;

        JobRule_Base IJobEditor.Rule => ViewModel.Rule;

        private void Control_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaches itself, so the handler runs only on the first unload.
            Unloaded -= Control_Unloaded;
        }
    }
}
