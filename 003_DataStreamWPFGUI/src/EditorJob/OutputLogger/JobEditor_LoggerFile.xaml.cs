using System.Windows;
using System.Windows.Controls;
using DataStream.Engine.Job.Rules;
using DataStream.WPFGUI.EditorJob.Interface;

namespace DataStream.WPFGUI.EditorJob.OutputLogger
{
    /// <summary>
    /// Interaction logic for JobEditor_LoggerFile.xaml
    /// </summary>
    public partial class JobEditor_LoggerFile : UserControl, IJobEditor
    {
        #region Startup

        /// <summary>
        /// The DataContext is expected to be a JobEditor_LoggerFileModel; the ViewModel cast throws
        /// for any other type.
        /// </summary>
        public JobEditor_LoggerFile()
        {
            InitializeComponent();

            Unloaded += Control_Unloaded;
        }

        /// <summary>
        /// View Model 
        /// </summary>
        public JobEditor_LoggerFileModel ViewModel => (JobEditor_LoggerFileModel)DataContext;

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
