/*
 * Holds the WPF control and the view model that edit an HTML table source profile rule. The
 * control casts DataContext to its view model and exposes that model's rule through IJobEditor.
 * The view model builds a TextFileSourceModel over the rule's TextFile for binding and keeps only
 * directory, Azure Blob and HTTP request containers as source choices. ViewModel and the rule can
 * be read only once DataContext holds a JobEditor_ProfileHTMLTableModel.
 */
using DataStream.Engine.Job.Rules;
using DataStream.WPFGUI.EditorJob.Interface;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DataStream.WPFGUI.EditorJob.SourceProfile
{
    /// <summary>
    /// Interaction logic for JobEditor_ProfileHTMLTable.xaml
    /// </summary>
    public partial class JobEditor_ProfileHTMLTable : UserControl, IJobEditor
    {
        public JobEditor_ProfileHTMLTable()
        {
            InitializeComponent();
            // Self-removing subscription: the first Unloaded unhooks the handler, so later
            // Unloaded events on this instance do not reach it.
            this.Unloaded += Control_Unloaded;
        }

        public JobEditor_ProfileHTMLTableModel ViewModel
        {
            // A DataContext of the wrong type throws InvalidCastException; a null DataContext
            // yields null.
            get { return (JobEditor_ProfileHTMLTableModel)this.DataContext; }
        }

        JobRule_Base IJobEditor.Rule
        {
            // This is an explicit interface member, visible only through an IJobEditor reference,
            // and it fails if ViewModel is null.
            get { return ViewModel.Rule; }
        }

        private void Control_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Unloaded -= Control_Unloaded;
        }
    }

    public class JobEditor_ProfileHTMLTableModel : JobEditorModel_BaseProcess<DataStream.Engine.Job.Rules.SourceProfile.Profiles.RuleProfile_HTMLTable>
    {
        private readonly WPFGUI.Component.ViewModel.TextFileSourceModel _fileSourceModel;

        #region Constructor

        public JobEditor_ProfileHTMLTableModel(IJobContainer jobContainer, DataStream.Engine.Job.Rules.SourceProfile.Profiles.RuleProfile_HTMLTable ruleEdit)
            : base(jobContainer, ruleEdit)
        {
            // Built once from ruleEdit.TextFile and never replaced, since the field is readonly.
            _fileSourceModel = new WPFGUI.Component.ViewModel.TextFileSourceModel(ruleEdit.TextFile);

            // Sets containers that can be used as sources.
            UpdateContainers(JobRules.SourceContainers.Where(cont => cont is DataStream.Engine.Job.Rules.SourceContainer.Containers.RuleSource_Directory ||
                                                                     cont is DataStream.Engine.Job.Rules.SourceContainer.Containers.RuleSource_AzureBlob ||
                                                                     cont is DataStream.Engine.Job.Rules.SourceContainer.Containers.RuleSource_HTTPRequest));
        }

        protected override void DisposeObject()
        {
            base.DisposeObject();
        }

        #endregion Constructor

        #region ViewModel Properties

        public WPFGUI.Component.ViewModel.TextFileSourceModel FileSourceModel
        {
            get { return _fileSourceModel; }
        }

        #endregion ViewModel Properties
    }
}
