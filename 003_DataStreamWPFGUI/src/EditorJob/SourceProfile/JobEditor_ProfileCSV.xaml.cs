/*
 * Holds the WPF control and the view model that edit a CSV source profile rule. The control takes
 * its view model from DataContext and hands the model's rule out through IJobEditor. The view
 * model wraps the rule's TextFile in a TextFileSourceModel for binding, and it narrows the offered
 * source containers to directory, Azure Blob and HTTP request kinds. DataContext must hold a
 * JobEditor_ProfileCSVModel before ViewModel or the rule is read.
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
    /// Interaction logic for JobEditor_ProfileCSV.xaml
    /// </summary>
    public partial class JobEditor_ProfileCSV : UserControl, IJobEditor
    {
        public JobEditor_ProfileCSV()
        {
            InitializeComponent();
            // The handler detaches itself on the first Unloaded, so it runs at most once per
            // control instance.
            this.Unloaded += Control_Unloaded;
        }

        public JobEditor_ProfileCSVModel ViewModel
        {
            // This is a direct cast, so a DataContext of another type throws InvalidCastException.
            // A null DataContext returns null, and reading Rule then throws.
            get { return (JobEditor_ProfileCSVModel)this.DataContext; }
        }

        JobRule_Base IJobEditor.Rule
        {
            get { return ViewModel.Rule; }
        }

        private void Control_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Unloaded -= Control_Unloaded;
        }
    }

    /// <summary>
    /// The generic argument types the base Rule as RuleProfile_CSV.
    /// </summary>
    public class JobEditor_ProfileCSVModel : JobEditorModel_BaseProcess<DataStream.Engine.Job.Rules.SourceProfile.Profiles.RuleProfile_CSV>
    {
        private readonly WPFGUI.Component.ViewModel.TextFileSourceModel _fileSourceModel;

        #region Constructor

        public JobEditor_ProfileCSVModel(IJobContainer jobContainer, DataStream.Engine.Job.Rules.SourceProfile.Profiles.RuleProfile_CSV ruleEdit)
            : base(jobContainer, ruleEdit)
        {
            // Created once from the rule's TextFile and held for the model's lifetime; the base
            // constructor has already run at this point.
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
