using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using DataStream.Engine.Job.Rules;

namespace DataStream.WPFGUI.EditorJob.OutputFormat
{
    /// <summary>
    /// Interaction logic for JobEditor_Format_Multi.xaml
    /// </summary>
    public partial class JobEditor_Format_Multi : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="JobEditor_Format_Multi"/> class.
        /// </summary>
        public JobEditor_Format_Multi()
        {
            InitializeComponent();

            Unloaded += Control_Unloaded;
        }

        /// <summary>
        /// This control does not implement IJobEditor, so it exposes no Rule; the view model is
        /// reached only through this cast.
        /// </summary>
        public JobEditor_Format_MultiModel ViewModel => (JobEditor_Format_MultiModel)DataContext;

        /// <summary>
        /// Self-removal keeps the handler from running on later unloads.
        /// </summary>
        private void Control_Unloaded(object sender, RoutedEventArgs e) => Unloaded -= Control_Unloaded;
    }
}
