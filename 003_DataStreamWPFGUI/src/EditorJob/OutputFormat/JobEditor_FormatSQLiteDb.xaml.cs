/*
 * WPF user control code-behind that serves as a job editor. The rule it reports through IJobEditor
 * is read from the view model in DataContext, and its Unloaded handler unsubscribes itself.
 */
using DataStream.Engine.Job.Rules;
using DataStream.WPFGUI.EditorJob.Interface;
using System.Windows;
using System.Windows.Controls;

namespace DataStream.WPFGUI.EditorJob.OutputFormat
{
    /// <summary>
    /// JobEditor_FormatSQLiteDb.xaml 的交互逻辑
    /// </summary>
    public partial class JobEditor_FormatSQLiteDb : UserControl, IJobEditor
    {
        public JobEditor_FormatSQLiteDb()
        {
            InitializeComponent();

            Unloaded += Control_Unloaded;
        }
        /// <summary>
        /// The cast runs on every read. A null DataContext returns null, and a DataContext of any
        /// other type throws InvalidCastException.
        /// </summary>
        public JobEditor_FormatSQLiteDbModel ViewModel => (JobEditor_FormatSQLiteDbModel)DataContext;

        /// <summary>
        /// This member is visible only through IJobEditor. It throws NullReferenceException if read
        /// before a DataContext is assigned.
        /// </summary>
        JobRule_Base IJobEditor.Rule => ViewModel.Rule;

        void Control_Unloaded(object sender, RoutedEventArgs e)
        {
            // The handler unsubscribes itself, so it runs once per subscription.
            Unloaded -= Control_Unloaded;
        }
    }
}
