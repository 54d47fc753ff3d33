using System.Windows;
using System.Windows.Controls;
using DataStream.Engine.Job.Rules;
using DataStream.WPFGUI.EditorJob.Interface;

namespace DataStream.WPFGUI.EditorJob.OutputFormat
{
    /// <summary>
    /// Interaction logic for JobEditor_FormatHTML.xaml
    /// </summary>
    public partial class JobEditor_FormatHTML : UserControl, IJobEditor
    {
        #region Startup

        /// <summary>
        /// The DataContext is expected to be a JobEditor_FormatHTMLModel; ViewModel and
        /// IJobEditor.Rule cast it and throw for any other type.
        /// </summary>
        public JobEditor_FormatHTML()
        {
            InitializeComponent();

            Unloaded += Control_Unloaded;
        }

        /// <summary>
        /// View Model 
        /// </summary>
        public JobEditor_FormatHTMLModel ViewModel => (JobEditor_FormatHTMLModel)DataContext;

        /// <summary>
        /// Get Job Rule
        /// </summary>
        JobRule_Base IJobEditor.Rule => ViewModel.Rule;

        /// <summary>
        /// Control is unloaded 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_Unloaded(object sender, RoutedEventArgs e)
        {
            // The handler removes itself so the control keeps no subscription to its own Unloaded
            // event.
            Unloaded -= Control_Unloaded;
        }

        #endregion
    }
}
