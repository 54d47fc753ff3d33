using DataStream.WPFGUI.EditorJob.OutputFormat;
using System.Windows;
using System.Windows.Controls;

namespace DataStream.WPFGUI.EditorJob.OutputLogger
{
    /// <summary>
    /// Interaction logic for JobEditor_Logger_Multi.xaml
    /// </summary>
    public partial class JobEditor_Logger_Multi : UserControl
    {
        #region Startup

        /// <summary>
        /// The DataContext is expected to be a JobEditor_Format_MultiModel; the ViewModel cast
        /// throws for any other type.
        /// </summary>
        public JobEditor_Logger_Multi()
        {
            InitializeComponent();

            Unloaded += Control_Unloaded;
        }

        /// <summary>
        /// View Model 
        /// </summary>
        public JobEditor_Format_MultiModel ViewModel => (JobEditor_Format_MultiModel)DataContext;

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
