using System.Windows;
using System.Windows.Controls;

using DataStream.Engine.Job.Rules;

using DataStream.WPFGUI.EditorJob.Interface;


namespace DataStream.WPFGUI.EditorJob.OutputFormat
{
    /// <summary>
    /// Interaction logic for JobEditor_FormatXML.xaml
    /// </summary>
    public partial class JobEditor_FormatXML : UserControl, IJobEditor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="JobEditor_FormatXML"/> class.
        /// </summary>
        public JobEditor_FormatXML()
        {
            InitializeComponent();

            Unloaded += Control_Unloaded;
        }

        /// <summary>
        /// The cast throws if the DataContext is not a JobEditor_FormatXMLModel, and
        /// IJobEditor.Rule then throws too.
        /// </summary>
        public JobEditor_FormatXMLModel ViewModel => (JobEditor_FormatXMLModel)DataContext;
        JobRule_Base IJobEditor.Rule => ViewModel.Rule;

        /// <summary>
        /// Removing the handler on first unload means a reloaded control gets no further unload
        /// callback.
        /// </summary>
        private void Control_Unloaded(object sender, RoutedEventArgs e) => Unloaded -= Control_Unloaded;
    }

}
