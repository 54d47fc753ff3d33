/*
 * Provides the view and the model used when several output rules are edited at once. The control
 * loads its markup and removes its Unloaded handler on the first unload. The model passes the job
 * container and the array of rules to JobEditorModel_BaseMulti and adds nothing of its own.
 */
using DataStream.Engine.Job.Rules.OutputContainer.Shared;
using DataStream.WPFGUI.EditorJob.Interface;
using WelmeLio.Core.Architecture;
using System.Windows;
using System.Windows.Controls;

namespace DataStream.WPFGUI.EditorJob.OutputContainer
{
    public partial class JobEditor_Output_Multi : UserControl
    {
        public JobEditor_Output_Multi()
        {
            InitializeComponent();
            Unloaded += Control_Unloaded;
        }

        public JobEditor_Output_MultiModel ViewModel => (JobEditor_Output_MultiModel)DataContext;

        private void Control_Unloaded(object sender, RoutedEventArgs e)
        {
            Unloaded -= Control_Unloaded;
        }
    }

    public class JobEditor_Output_MultiModel : JobEditorModel_BaseMulti<RuleOutput_Base>
    {
        public JobEditor_Output_MultiModel(IJobContainer jobContainer, RuleOutput_Base[] rulesEdit)
        : base(jobContainer, rulesEdit) { }

        protected override void DisposeObject()
        {
            base.DisposeObject();
        }
    }
}
