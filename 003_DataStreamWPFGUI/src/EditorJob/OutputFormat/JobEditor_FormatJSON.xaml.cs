/*
 * WPF user control code-behind that serves as a job editor. It reads the job rule from the view
 * model set as its DataContext and exposes it through IJobEditor.
 */
using DataStream.Engine.Job.Rules;
using DataStream.WPFGUI.EditorJob.Interface;
using System.Windows;
using System.Windows.Controls;

namespace DataStream.WPFGUI.EditorJob.OutputFormat
{
    /// <summary>
    /// JobEditor_FormatJSON.xaml 的交互逻辑
    /// </summary>
    public partial class JobEditor_FormatJSON : UserControl, IJobEditor
    {
        public JobEditor_FormatJSON()
        {
            InitializeComponent();

            Unloaded += Control_Unloaded;
        }
        /// <summary>
        /// The DataContext is cast on every read. A null DataContext yields null, and a DataContext
        /// of any other type throws InvalidCastException.
        /// </summary>
        public JobEditor_FormatJSONModel ViewModel => (JobEditor_FormatJSONModel)DataContext;

        /// <summary>
        /// Because this is an explicit interface member, it is reachable only through IJobEditor.
        /// It throws NullReferenceException while DataContext is null.
        /// </summary>
        JobRule_Base IJobEditor.Rule => ViewModel.Rule;

        void Control_Unloaded(object sender, RoutedEventArgs e)
        {
            // The handler detaches itself, so it runs at most once per subscription.
            Unloaded -= Control_Unloaded;
        }
    }
}
