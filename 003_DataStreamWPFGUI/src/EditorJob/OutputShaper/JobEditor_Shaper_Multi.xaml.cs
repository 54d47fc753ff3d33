using System.Windows;
using System.Windows.Controls;

namespace DataStream.WPFGUI.EditorJob.OutputShaper
{
    /// <summary>
    /// Interaction logic for JobEditor_Shaper_Multi.xaml
    /// </summary>
    public partial class JobEditor_Shaper_Multi : UserControl
    {
        public JobEditor_Shaper_Multi()
        {
            InitializeComponent();

            Unloaded += Control_Unloaded;
        }

        public JobEditor_Shaper_MultiModel ViewModel => (JobEditor_Shaper_MultiModel)DataContext;

        private void Control_Unloaded(object sender, RoutedEventArgs e)
        {
            Unloaded -= Control_Unloaded;
        }
    }
}
