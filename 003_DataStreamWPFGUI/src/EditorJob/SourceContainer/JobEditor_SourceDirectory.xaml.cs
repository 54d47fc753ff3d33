/*
 * Code-behind for the source-directory editor view: it reads its model from DataContext and
 * answers IJobEditor.Rule from that model.
 */
using DataStream.Engine.Job.Rules;
using DataStream.WPFGUI.EditorJob.Interface;
using System.Windows;
using System.Windows.Controls;
using WelmeLio.Core.Text.Serialisation;

namespace DataStream.WPFGUI.EditorJob.SourceContainer
{
    /// <summary>
    /// Interaction logic for JobEditor_SourceDirectory.xaml
    /// </summary>
    public partial class JobEditor_SourceDirectory : UserControl, IJobEditor
    {
        public JobEditor_SourceDirectory()
        {
            InitializeComponent();

            Unloaded += Control_Unloaded;
        }

        public JobEditor_SourceDirectoryModel ViewModel
        {
            // The cast throws if DataContext holds another type and returns null if DataContext is
            // unset.
            get { return (JobEditor_SourceDirectoryModel)DataContext; }
        }

        JobRule_Base IJobEditor.Rule
        {
            // Throws a NullReferenceException if DataContext is still null.
            get { return ViewModel.Rule; }
        }

        private void Control_Unloaded(object sender, RoutedEventArgs e)
        {
            // The handler removes itself on the first unload, so it runs once.
            Unloaded -= Control_Unloaded;
        }
    }
}
