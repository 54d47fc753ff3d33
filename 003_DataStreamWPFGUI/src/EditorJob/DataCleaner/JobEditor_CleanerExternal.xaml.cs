/*
 * Hosts the view for a cleaner kept in a separate file: it loads its markup, removes its Unloaded
 * handler on the first unload and casts its DataContext to JobEditor_CleanerExternalModel.
 */
using WelmeLio.Core.Architecture;
using System.Windows;
using System.Windows.Controls;

namespace DataStream.WPFGUI.EditorJob.DataCleaner
{
    public partial class JobEditor_CleanerFile : UserControl
    {
        public JobEditor_CleanerFile()
        {
            InitializeComponent();
            Unloaded += Control_Unloaded;
        }

        public JobEditor_CleanerExternalModel ViewModel => (JobEditor_CleanerExternalModel)DataContext;

        private void Control_Unloaded(object sender, RoutedEventArgs e)
        {
            Unloaded -= Control_Unloaded;
        }
    }
}
