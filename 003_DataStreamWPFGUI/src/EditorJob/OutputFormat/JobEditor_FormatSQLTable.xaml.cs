/*
 * WPF user control code-behind that serves as a job editor. Its IJobEditor rule comes from the
 * view model held in DataContext, and its Unloaded handler unsubscribes itself.
 */
using DataStream.Engine.Job.Rules;
using DataStream.WPFGUI.EditorJob.Interface;
using System.Windows;
using System.Windows.Controls;

namespace DataStream.WPFGUI.EditorJob.OutputFormat
{
    /// <summary>
    /// JobEditor_FormatSQLTable.xaml 的交互逻辑
    /// </summary>
    public partial class JobEditor_FormatSQLTable : UserControl, IJobEditor
    {
        public JobEditor_FormatSQLTable()
        {
            InitializeComponent();

            Unloaded += Control_Unloaded;
        }
        /// <summary>
        /// The DataContext is recast on each access. A null DataContext gives null, and a
        /// mismatched type throws InvalidCastException.
        /// </summary>
        public JobEditor_FormatSQLTableModel ViewModel => (JobEditor_FormatSQLTableModel)DataContext;

        /// <summary>
        /// This explicit IJobEditor member passes through the view model's Rule. It fails with
        /// NullReferenceException when no DataContext is set.
        /// </summary>
        JobRule_Base IJobEditor.Rule => ViewModel.Rule;

        void Control_Unloaded(object sender, RoutedEventArgs e)
        {
            // The handler removes itself on the first Unloaded event.
            Unloaded -= Control_Unloaded;
        }
    }
}
