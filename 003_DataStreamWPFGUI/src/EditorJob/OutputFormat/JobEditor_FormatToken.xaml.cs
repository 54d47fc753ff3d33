using System.Windows;
using System.Windows.Controls;

using DataStream.Engine.Job.Rules;

using DataStream.WPFGUI.EditorJob.Interface;

namespace DataStream.WPFGUI.EditorJob.OutputFormat
{
    /// <summary>
    /// Interaction logic for JobEditor_FormatToken.xaml
    /// </summary>
    public partial class JobEditor_FormatToken : UserControl, IJobEditor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="JobEditor_FormatToken"/> class.
        /// </summary>
        public JobEditor_FormatToken()
        {
            InitializeComponent();

            Unloaded += Control_Unloaded;
        }

        /// <summary>
        /// DataContext is expected to be a JobEditor_FormatTokenModel; any other non-null context
        /// makes this cast throw, and a null context returns null.
        /// </summary>
        public JobEditor_FormatTokenModel ViewModel => (JobEditor_FormatTokenModel)DataContext;
        JobRule_Base IJobEditor.Rule => ViewModel.Rule;

        /// <summary>
        /// The handler only unsubscribes itself, so one unload leaves no subscription to this
        /// control.
        /// </summary>
        private void Control_Unloaded(object sender, RoutedEventArgs e) => Unloaded -= Control_Unloaded;
    }
}
