/*
 * Code-behind for the Multi profile editor control, which casts its DataContext to
 * JobEditor_Profile_MultiModel. Unlike the other profile editors, it does not implement IJobEditor
 * and exposes no rule.
 */
using DataStream.Engine.Job;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Rules;
using DataStream.WPFGUI.EditorJob.Interface;
using WelmeLio.Core.Collections.List.Indexed;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using System.Windows;
using System.Windows.Controls;

namespace DataStream.WPFGUI.EditorJob.SourceProfile
{
    /// <summary>
    /// Interaction logic for JobEditor_Profile_Multi.xaml
    /// </summary>
    public partial class JobEditor_Profile_Multi : UserControl
    {
        public JobEditor_Profile_Multi()
        {
            InitializeComponent();
            // The handler removes itself when first called, so it handles one Unloaded only.
            this.Unloaded += Control_Unloaded;
        }

        public JobEditor_Profile_MultiModel ViewModel
        {
            // A non-matching DataContext type throws InvalidCastException; null returns null.
            get { return (JobEditor_Profile_MultiModel)this.DataContext; }
        }

        private void Control_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Unloaded -= Control_Unloaded;
        }
    }
}
